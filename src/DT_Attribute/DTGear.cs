using System;

/// <summary>
/// One gear row. Main stat values are ints and sub stat values are floats, and each has a base
/// range plus enchant gain bounds.
/// </summary>
[Serializable]
public class DTGear : Data
{
    public int ID;                              // ID
    public string Icon;                         // 아이콘
    public eAttribute Attribute;                // 속성
    public eGearRank Rank;                      // 랭크
    public eGearType GearType;                  // 장비 종류

    public eStat BaseMainStat;                  // 메인 스탯 타입
    public int BaseMainStatMinValue;            // 메인 스탯 초기 최소값
    public int BaseMainStatMaxValue;            // 메인 스탯 초기 최대값
    public int MainStatEnchantMinValue;         // 인첸시 메인 스탯 최소 증가량
    public int MainStatLuaEnchantMinValue;      // 루아 인첸시 메인 스탯 최소 증가량
    public int MainStatEnchantMaxValue;         // 인첸시 메인 스탯 최대 증가량

    /// <summary>
    /// This list comes from one column through EnumArrayParse. SubStatCount is read from its own
    /// column, and Parse does not tie it to the list length.
    /// </summary>
    public eStat[] BaseSubStatList;             // 서브 스탯 리스트
    public int SubStatCount;                    // 서브 스탯 갯수
    public float BaseSubStatMinValue;           // 서브 스탯 초기 최소값
    public float BaseSubStatMaxValue;           // 서브 스탯 초기 최대값
    public float SubStatEnchantMinValue;        // 인첸시 서브 스탯 최소 증가량
    public float SubStatLuaEnchantMinValue;     // 루아 인첸시 서브 스탯 최소 증가량
    public float SubStatEnchantMaxValue;        // 인첸시 서브 스탯 최대 증가량

    // 합성/승급 재료 아이템 ID및 합성/승급 후 메인스텟값
    public int PromotionOutputID;
    public int PromotionMainValue;                      // 승급 후 메인스텟값
    public int ComposeOutputID;                         // 합성 아이템 cost 및 결과 출력 매핑 ID
    public int ComposeMainValue;                        // 합성 후 메인스텟값
    public int SellPrice;                               // 판매 가격

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        Icon = StringParse("EQIcon");
        Attribute = EnumParse<eAttribute>("Attribute");
        Rank = EnumParse<eGearRank>("EQRank");
        GearType = EnumParse<eGearType>("EQType");
        BaseMainStat = EnumParse<eStat>("BaseMainStat");
        BaseMainStatMinValue = IntParse("MinMain");
        BaseMainStatMaxValue = IntParse("MaxMain");
        // The enchant gain columns are named MinLevelMain, LuaMinLevelMain and MaxLevelMain. The
        // Sub fields follow the same pattern.
        MainStatEnchantMinValue = IntParse("MinLevelMain");
        MainStatLuaEnchantMinValue = IntParse("LuaMinLevelMain");
        MainStatEnchantMaxValue = IntParse("MaxLevelMain");
        BaseSubStatList = EnumArrayParse<eStat>("BaseSubStat");
        SubStatCount = IntParse("SubStatCount");
        BaseSubStatMinValue = FloatParse("MinSub");
        BaseSubStatMaxValue = FloatParse("MaxSub");
        SubStatEnchantMinValue = FloatParse("MinLevelSub");
        SubStatLuaEnchantMinValue = FloatParse("LuaMinLevelSub");
        SubStatEnchantMaxValue = FloatParse("MaxLevelSub");
        // Promotion and compose each read an output ID and a main stat value after the change,
        // from separate columns.
        PromotionOutputID = IntParse("PromotionOutputID");
        PromotionMainValue = IntParse("PromotionMain");
        ComposeOutputID = IntParse("ComposeOutputID");
        ComposeMainValue = IntParse("ComposeMain");
        SellPrice = IntParse("SellPrice");
    }

    /// <summary>
    /// Nothing is localized here. Icon is kept as parsed.
    /// </summary>
    public override void ParseLocalText()
    {
    }
}
