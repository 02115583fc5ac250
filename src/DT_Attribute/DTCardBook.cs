/*
 * Reads one card-book row: the five numbered Card columns fill CardList in order, so CardList[0]
 * comes from Card1. RewardCost goes to RewardLua, and only Name is replaced by localized text.
 */
using System;


[Serializable]
public class DTCardBook : Data
{
    public int ID; // ID
    public string Name; // 이름
    public string Desc; // 설명
    public int[] CardList;
    public int RewardLua;

    public static int MAX_CARD_COUNT = 5;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        Name = StringParse("Name");
        Desc = StringParse("Desc");

        CardList = new int[MAX_CARD_COUNT];

        for (int i = 0; i < MAX_CARD_COUNT; i++)
        {
            CardList[i] = IntParse($"Card{i + 1}");
        }

        RewardLua = IntParse("RewardCost");
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Name", ref Name);
    }
}
