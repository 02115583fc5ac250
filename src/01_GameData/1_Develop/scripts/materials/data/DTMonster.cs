/*
 * Holds one monster row keyed by ID: prefab, attribute, size, three skill IDs, a passive modifier,
 * base HP, ATT and DEF with matching Rise values, eight float stats, and experience, gold and item
 * rewards, each reward with a Rise value. Parse only copies these values; nothing here combines a
 * base value with its Rise. ParseLocalText is empty, so MonsterName stays as parsed.
 */
using UnityEngine;

[System.Serializable]
public class DTMonster : Data
{
    public int ID;

    public string MonsterName;
    public string Prefab;
    public eAttribute Attribute;
    public eMonsterSizeType SizeType;

    public int DefaultSkillID;
    public int SkillID1;
    public int SkillID2;

    /// <summary>
    /// The modifier type is read from the PassiveEffect column and its rate from PassiveEffectRate,
    /// so the field names differ from the data names.
    /// </summary>
    public ePassiveModifierType PassiveModifierType;
    public float PassiveModifierRate;

    public int HP;
    public int ATT;
    public int DEF;

    public int HPRise;
    public int ATTRise;
    public int DEFRise;
    
    public float DEX;
    public float AGI;
    public float LUK;
    public float CRI;
    public float BLO;
    public float GUA;
    public float ELE;
    public float RES;
    
    public int RewardExp;
    public int RewardExpRise;
    public int RewardGold;
    public int RewardGoldRise;

    /// <summary>
    /// RewardItemProp and its Rise are floats paired with the single RewardItemID; this class
    /// neither rolls nor scales them.
    /// </summary>
    public int RewardItemID;
    public float RewardItemProp;
    public float RewardItemPropRise;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID              = IntParse("ID");

        MonsterName     = StringParse("MonsterName");
        Prefab          = StringParse("Prefab");
        Attribute       = EnumParse<eAttribute>("Attribute");
        // The SizeType enum is read from a column named Size.
        SizeType        = EnumParse<eMonsterSizeType>("Size");

        DefaultSkillID  = IntParse("DefaultSkillID");
        SkillID1        = IntParse("SkillID1");
        SkillID2        = IntParse("SkillID2");
        
        PassiveModifierType = EnumParse<ePassiveModifierType>("PassiveEffect");
        PassiveModifierRate = FloatParse("PassiveEffectRate");

        HP              = IntParse("HP");
        ATT             = IntParse("ATT");
        DEF             = IntParse("DEF");
        HPRise          = IntParse("HPRise");
        ATTRise         = IntParse("ATTRise");
        DEFRise         = IntParse("DEFRise");
        DEX             = FloatParse("DEX");
        AGI             = FloatParse("AGI");
        LUK             = FloatParse("LUK");
        CRI             = FloatParse("CRI");
        BLO             = FloatParse("BLO");
        GUA             = FloatParse("GUA");
        ELE             = FloatParse("ELE");
        RES             = FloatParse("RES");

        RewardExp       = IntParse("RewardExp");
        RewardExpRise   = IntParse("RewardExpRise");
        RewardGold      = IntParse("RewardGold");
        RewardGoldRise  = IntParse("RewardGoldRise");
        
        RewardItemID        = IntParse("RewardItemID");
        RewardItemProp      = FloatParse("RewardItemProp");
        RewardItemPropRise  = FloatParse("RewardItemPropRise");
    }
    
    public override void ParseLocalText()
    {
    }
}
