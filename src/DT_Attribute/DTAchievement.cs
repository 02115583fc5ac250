/*
 * Maps one achievement row onto fields. Parse reads the scalar columns, then fills two
 * fixed-length arrays from the numbered Goal and RewardCost columns. ParseLocalText then swaps
 * Name and Desc for localized text keyed by the row's type and ID.
 */
using System;

[Serializable]
public class DTAchievement : Data
{
    public int ID; // 업적ID
    public string Icon; // 아이콘
    public string Name; // 업적명
    public string Desc; // 업적설명
    public bool Use; // 사용여부
    public string Google; // Google
    public eAchievementType AchievementType; // 업적타입
    public int Param; // 기본 첨자
    public int[] ParamList;
    public int[] GoalValueList;
    public int[] RewardLuaList;

    public static int MAX_GOAL_COUNT = 5;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        Icon = StringParse("Icon");
        Name = StringParse("Name");
        Desc = StringParse("Desc");
        // Any nonzero value counts as enabled, so 2 gives true and only 0 gives false.
        Use = (IntParse("Use") != 0) ? true : false;
        Google = StringParse("Google");
        AchievementType = EnumParse<eAchievementType>("Type");
        Param = IntParse("Param");
        ParamList = IntArrayParse("ParamList");

        GoalValueList = new int[MAX_GOAL_COUNT];
        RewardLuaList = new int[MAX_GOAL_COUNT];

        // Index i holds column i+1. GoalValueList[0] comes from Goal1 and pairs with
        // RewardLuaList[0] from RewardCost1.
        for (int i = 0; i < MAX_GOAL_COUNT; i++)
        {
            GoalValueList[i] = IntParse($"Goal{i + 1}");
            RewardLuaList[i] = IntParse($"RewardCost{i + 1}");
        }
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Name", ref Name);
        LocalTextParse(GetType(), ID, "Desc", ref Desc);
    }
}
