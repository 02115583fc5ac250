/*
 * Holds one disassembly row: the gold cost and the five essence amounts gained for a gear rank,
 * attribute and enchant value. Parse fills the fields. GetKey packs rank, attribute and enchant
 * value into one int, and a caller holding only those three values can build the same key with the
 * static overload.
 */
using UnityEngine;


[System.Serializable]
public class DTGearDisassemble : Data
{
    public eGearRank Rank;
    public eAttribute Attribute;
    public int EnchantValue;
    public int NeedGold;
    public int AcquireFireEssence;
    public int AcquireWaterEssence;
    public int AcquireWoodEssence;
    public int AcquireMetalEssence;
    public int AcquireEarthEssence;

    public override int GetKey()
    {
        return GetKey( Rank, Attribute, EnchantValue);
    }
    /// <summary>
    /// Each part is cast to sbyte before shifting. For rank 2, attribute 3 and enchant 5 the key is
    /// (2&lt;&lt;24)+(3&lt;&lt;16)+5 = 33751045.
    /// </summary>
    public static int GetKey(eGearRank rank, eAttribute attribute, int enchantValue)
    {
        int key = (((sbyte)rank) << 24) + (((sbyte)attribute) << 16) + (sbyte)enchantValue;
        return key;
    }

    public override void Parse()
    {
        Rank = EnumParse<eGearRank>("Rank");
        Attribute = EnumParse<eAttribute>("Attribute");
        EnchantValue = IntParse("Enchant");
        NeedGold = IntParse("NeedGold");
        AcquireFireEssence = IntParse("AcquireFireEssence");
        AcquireWaterEssence = IntParse("AcquireWaterEssence");
        AcquireWoodEssence = IntParse("AcquireWoodEssence");
        AcquireMetalEssence = IntParse("AcquireMetalEssence");
        AcquireEarthEssence = IntParse("AcquireEarthEssence");
    }

    public override void ParseLocalText()
    {
    }

}
