/*
 * Holds one promotion cost row, made of gold and five essence amounts, keyed only by gear rank and
 * attribute; enchant value plays no part.
 */
using UnityEngine;


[System.Serializable]
public class DTGearPromotion : Data
{
    public eGearRank Rank;
    public eAttribute Attribute;
    public int NeedGold;
    public int NeedFireEssence;
    public int NeedWaterEssence;
    public int NeedWoodEssence;
    public int NeedMetalEssence;
    public int NeedEarthEssence;

    public override int GetKey()
    {
        return GetKey( Rank, Attribute);
    }
    /// <summary>
    /// Rank is shifted 16 bits and attribute is added in the low bits, both narrowed to sbyte. Rank
    /// 2 with attribute 3 gives (2&lt;&lt;16)+3 = 131075.
    /// </summary>
    public static int GetKey(eGearRank rank, eAttribute attribute)
    {
        int key = (((sbyte)rank) << 16) + ((sbyte)attribute);
        return key;
    }

    public override void Parse()
    {
        Rank = EnumParse<eGearRank>("Rank");
        Attribute = EnumParse<eAttribute>("Attribute");
        NeedGold = IntParse("NeedGold");
        NeedFireEssence = IntParse("NeedFireEssence");
        NeedWaterEssence = IntParse("NeedWaterEssence");
        NeedWoodEssence = IntParse("NeedWoodEssence");
        NeedMetalEssence = IntParse("NeedMetalEssence");
        NeedEarthEssence = IntParse("NeedEarthEssence");
    }

    public override void ParseLocalText()
    {
    }

}
