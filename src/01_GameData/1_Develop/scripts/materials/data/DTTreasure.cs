/*
 * Holds one treasure row keyed by ID: a prefab, gold and Lua rewards each with a rate, and two
 * item lists and two gear lists each with one rate. Parse only copies these values; nothing here
 * rolls the rates or picks from the lists, and no text is localized.
 */
using UnityEngine;

[System.Serializable]
public class DTTreasure : Data {

    public int ID;

    public string Prefab;

    public int RewardGold;
    public float RewardGoldRate;

    public int RewardLua;
    public float RewardLuaRate;

    public int[] RewardItemList1;
    public float RewardItemRate1;

    public int[] RewardItemList2;
    public float RewardItemRate2;

    /// <summary>
    /// The gear rates are read from Gear1Rate and Gear2Rate into fields spelled RewardIGearRate1
    /// and RewardIGearRate2, and callers must use those names as they stand.
    /// </summary>
    public int[] RewardGearList1;
    public float RewardIGearRate1;

    public int[] RewardGearList2;
    public float RewardIGearRate2;


    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {        
        ID                  = IntParse("ID");

        Prefab              = StringParse("Prefab");

        RewardGold          = IntParse("RewardGold");
        RewardGoldRate      = FloatParse("GoldRate");

        RewardLua           = IntParse("RewardLua");
        RewardLuaRate       = FloatParse("LuaRate");
        
        RewardItemList1     = IntArrayParse("ItemList1");
        RewardItemRate1     = FloatParse("Item1Rate");
        
        RewardItemList2     = IntArrayParse("ItemList2");
        RewardItemRate2     = FloatParse("Item2Rate");
        
        RewardGearList1     = IntArrayParse("GearList1");
        RewardIGearRate1    = FloatParse("Gear1Rate");
        
        RewardGearList2     = IntArrayParse("GearList2");
        RewardIGearRate2    = FloatParse("Gear2Rate");
    }

    public override void ParseLocalText()
    {
    }

}
