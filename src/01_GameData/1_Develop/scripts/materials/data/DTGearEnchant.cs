/*
 * Holds one enchant cost row: the gold, Lua and five essence amounts needed for a gear rank,
 * attribute and enchant value. GetKey packs those three values the same way the disassembly row
 * does, so a caller can build the key with the static overload before a lookup.
 */
using UnityEngine;


[System.Serializable]
public class DTGearEnchant : Data
{
    public eGearRank Rank;
    public eAttribute Attribute;
    public int EnchantValue;
    public int NeedGold;
    public int NeedLua;
    public int NeedFireEssence;
    public int NeedWaterEssence;
    public int NeedWoodEssence;
    public int NeedMetalEssence;
    public int NeedEarthEssence;

    public override int GetKey()
    {
        return GetKey( Rank, Attribute, EnchantValue);
    }
    /// <summary>
    /// Rank takes the top byte, attribute the next byte and enchant value the low byte, each first
    /// narrowed to sbyte.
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
        NeedLua = IntParse("NeedLua");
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
