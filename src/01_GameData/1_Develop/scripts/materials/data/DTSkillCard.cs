/*
 * Holds one skill card row keyed by ID, linking to an active and a passive skill, with art, a
 * rank, one stat with base and rise values, and awakening links. Parse fills every field from data
 * except OriginCardID, which it sets to 0. Only CardName is localized.
 */
using UnityEngine;

[System.Serializable]
public class DTSkillCard : Data {
    public int ID;
    public string CardName;

    public int SkillID;
    public int PassiveSkillID;
    
    public eAttribute Attribute;
    public string CardImage;
    public string CardIcon;
    
    public eRank CardRankType;
    
    public eStat CardStatType;
    public float CardStatBaseValue;
    public float CardStatRiseValue;

    /// <summary>
    /// AwakeMaterialID and AwakeCardID are stored as plain IDs; this class does not look them up.
    /// </summary>
    public int AwakeMaterialID;
    public int AwakeCardID;
    public int OriginCardID;

    public bool IsGatchaCard;
    public bool UseCombinationMaterial;

    public override int GetKey()
    {
        return ID;
    }
    
    public override void Parse()
    {
        ID                  = IntParse("ID");
        CardName            = StringParse("CardName");

        SkillID             = IntParse("SkillID");
        PassiveSkillID      = IntParse("PassiveSkillID");

        Attribute           = EnumParse<eAttribute>("Attribute");
        // CardImage is read from the CardIdx column.
        CardImage           = StringParse("CardIdx");
        CardIcon            = StringParse("CardIcon");
        
        CardRankType        = EnumParse<eRank>("CardRank");
        
        CardStatType        = EnumParse<eStat>("CardStat");
        CardStatBaseValue   = FloatParse("BaseValue");
        CardStatRiseValue   = FloatParse("AddValue");

        AwakeMaterialID     = IntParse("AwakeMaterialID");
        AwakeCardID         = IntParse("AwakeCard");
        OriginCardID        = 0;
        // Only an exact 1 sets IsGatchaCard or UseCombinationMaterial; any other value, including
        // 2, gives false.
        IsGatchaCard        = IntParse("Gatcha") == 1 ? true : false;

        UseCombinationMaterial = IntParse("UseCombinationMaterial") == 1 ? true : false;
    }       

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "CardName", ref CardName); 
    } 
}
