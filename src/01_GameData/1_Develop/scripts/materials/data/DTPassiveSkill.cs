/*
 * Holds one passive skill row keyed by ID: the stats it affects, a stat percent with a per-level
 * add, and a modifier type with its own rate and add. GetPassiveExplain turns those rates into
 * percents for a given skill level and formats them into the explanation text. ParseLocalText must
 * run before it for that text to be the translated one.
 */
using UnityEngine;

[System.Serializable]
public class DTPassiveSkill : Data
{
    public int ID;

    public string Name;
    public string PassiveExplain;

    public eStat[] PassiveStatList;
    public float PassiveStatBasePercent;
    public float PassiveStatAddPercent;
    public ePassiveModifierType PassiveModifierType;
    public float PassiveModifierApplyPercent;
    public float PassiveModifierApplyAddPercent;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID                              = IntParse("ID");

        Name                            = StringParse("PassiveName");
        PassiveExplain                  = StringParse("PassiveExplain");

        PassiveStatList                 = EnumArrayParse<eStat>("PassiveStat");
        PassiveStatBasePercent          = FloatParse("StatBase");
        PassiveStatAddPercent           = FloatParse("StatAdd");
        PassiveModifierType             = EnumParse<ePassiveModifierType>("PassiveEffect");
        PassiveModifierApplyPercent     = FloatParse("EffectRate");
        PassiveModifierApplyAddPercent  = FloatParse("RateAdd");
    }
    
    /// <summary>
    /// Level 1 uses the base rates alone, and each level above adds one step. With StatBase 0.1,
    /// StatAdd 0.02 and level 3, {0} becomes 10 + 2*2 = 14; {1} is built the same way from the
    /// modifier rates. A null or "0" text returns an empty string.
    /// </summary>
    public string GetPassiveExplain(int skillLevel)
    {
        int skillPointLevel = skillLevel - 1;
        float passiveStatBasePercent = PassiveStatBasePercent * 100 + skillPointLevel * PassiveStatAddPercent * 100;
        float passiveModifierApplyPercent = PassiveModifierApplyPercent * 100 + skillPointLevel * PassiveModifierApplyAddPercent * 100;

        if (PassiveExplain == null || PassiveExplain == "0")
            return string.Empty;

        return string.Format(PassiveExplain, passiveStatBasePercent, passiveModifierApplyPercent);
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "PassiveName", ref Name);
        LocalTextParse(GetType(), ID, "PassiveExplain", ref PassiveExplain);
    }
}
