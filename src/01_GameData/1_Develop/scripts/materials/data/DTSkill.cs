/*
 * Holds one active skill row keyed by ID: names, prefab, power stat, skill and target types, two
 * modifiers each with a rate and a per-level add, a shared modifier lifetime, power with its add,
 * and a cooldown. ParseLocalText replaces SkillName and SkillExplain with localized text, and
 * GetSkillExplain then scales the rates for a level and fills them into SkillExplain. BattleName,
 * read from UIName, is not localized here.
 */
using UnityEngine;

[System.Serializable]
public class DTSkill : Data {
    public int          ID;

    public string       BattleName;
    public string       SkillName;
    public string       SkillExplain;
    
    public string       UnitSkillPrefab;

    public eStat        SkillPowerStat;

    public eSkillType   SkillType;
    public eTargetType  TargetType;
    public eModifierType ModifierType1;
    public float        ModifierApplyPercent1;
    public float        ModifierApplyPercentAdd1;
    public eModifierType ModifierType2;
    public float        ModifierApplyPercent2;
    public float        ModifierApplyPercentAdd2;
    public float        ModifierLifeTime;

    public float        SkillPower;
    public float        SkillPowerAdd;
    public float        CoolTime;

    public override int GetKey()
    {
        return ID;
    }
    
    public override void Parse()
    {
        ID                          = IntParse("ID");       

        BattleName                  = StringParse("UIName");

        SkillName                   = StringParse("SkillName");
        UnitSkillPrefab             = StringParse("UnitSkillPrefab");
        SkillExplain                = StringParse("SkillExplain");
        SkillPowerStat              = EnumParse<eStat>("SkillStat");

        SkillType                   = EnumParse<eSkillType>("SkillType");
        TargetType                  = EnumParse<eTargetType>("SkillTarget");

        ModifierType1               = EnumParse<eModifierType>("SpecialEffect1");
        ModifierApplyPercent1       = FloatParse("Special1");
        ModifierApplyPercentAdd1    = FloatParse("SpecialAdd1");
        
        ModifierType2               = EnumParse<eModifierType>("SpecialEffect2");
        ModifierApplyPercent2       = FloatParse("Special2");
        ModifierApplyPercentAdd2    = FloatParse("SpecialAdd2");
        ModifierLifeTime            = FloatParse("KeepTime");

        SkillPower                  = FloatParse("StatBase");
        SkillPowerAdd               = FloatParse("StatAdd");

        CoolTime                    = FloatParse("CoolTime");
    }
    
    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "SkillName", ref SkillName);
        LocalTextParse(GetType(), ID, "SkillExplain", ref SkillExplain);
    }

    /// <summary>
    /// skillPointLevel is skillLevel minus one, so level 1 shows the base rates. Each rate becomes
    /// a percent: SkillPower 1.5 with SkillPowerAdd 0.1 at level 4 gives 150 + 3*10 = 180 for {0}.
    /// {1} and {2} follow the same rule for the two modifiers, while {3} is ModifierLifeTime
    /// unscaled. The text may use placeholders only up to {3}, otherwise string.Format throws.
    /// </summary>
    public string GetSkillExplain(int skillLevel)
    {
        int skillPointLevel = skillLevel - 1;
        float skillPowerPercent = SkillPower * 100 + skillPointLevel * SkillPowerAdd * 100;
        float modifierApplyPercent1 = ModifierApplyPercent1 * 100 + skillPointLevel * ModifierApplyPercentAdd1 * 100;
        float modifierApplyPercent2 = ModifierApplyPercent2 * 100 + skillPointLevel * ModifierApplyPercentAdd2 * 100;

        if (SkillExplain == null || SkillExplain == "0")
            return string.Empty;

        return string.Format(SkillExplain, skillPowerPercent, modifierApplyPercent1, modifierApplyPercent2, ModifierLifeTime);
    }
}
