/*
 * Reads one combo row into parallel arrays. Four slots pair an attribute from ComboAttriN with a
 * skill type from ComboTypeN. Two slots pair an effect from ComboEffectN with its float from
 * EffectValueN, and slot i always takes column i+1.
 */
using System;

[Serializable]
public class DTCombo : Data
{
    public int ID; // ID
    public string Name; // 이름
    public eComboAttribute[] ComboAttributeList;
    public eComboSkillType[] ComboSkillTypeList;
    public eComboEffect[] ComboEffectList;
    public float[] ComboEffectValueList;

    /// <summary>
    /// Changing these counts changes both the array lengths and how many numbered columns Parse
    /// reads.
    /// </summary>
    public static int MAX_COMBO_COUNT = 4;
    public static int MAX_COMBO_EFFECT_COUNT = 2;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        Name = StringParse("Name");

        ComboAttributeList = new eComboAttribute[MAX_COMBO_COUNT];
        ComboSkillTypeList = new eComboSkillType[MAX_COMBO_COUNT];

        for (int i = 0; i < MAX_COMBO_COUNT; i++)
        {
            ComboAttributeList[i] = EnumParse<eComboAttribute>($"ComboAttri{i + 1}");
            ComboSkillTypeList[i] = EnumParse<eComboSkillType>($"ComboType{i + 1}");
        }

        ComboEffectList = new eComboEffect[MAX_COMBO_EFFECT_COUNT];
        ComboEffectValueList = new float[MAX_COMBO_EFFECT_COUNT];

        for (int i = 0; i < MAX_COMBO_EFFECT_COUNT; i++)
        {
            ComboEffectList[i] = EnumParse<eComboEffect>($"ComboEffect{i + 1}");
            ComboEffectValueList[i] = FloatParse($"EffectValue{i + 1}");
        }
    }

    /// <summary>
    /// Left empty, so Name keeps the text that Parse read.
    /// </summary>
    public override void ParseLocalText()
    {
    }
}
