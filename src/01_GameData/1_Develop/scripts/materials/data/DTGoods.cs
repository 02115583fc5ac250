/*
 * Describes one shop goods row, keyed by ID: store product IDs, display text, flags, reward lists,
 * and gold, Lua and KR costs. ParseLocalText looks up the localized Name and Desc by the parsed ID
 * and overwrites them, so Parse must run first.
 */
using UnityEngine;

[System.Serializable]
public class DTGoods : Data
{
    public int ID;
    public string GoogleID;
    public string AppleID;
    public string OneStoreID;
    public eGoodsType GoodsType;
    public string Icon;
    public string Name;
    public string Desc;
    public int Order;
    public bool Use;
    public bool Once;
    public int RewardOpenInvenSlot;
    public int[] RewardUnitList;
    public int[] RewardCardList;
    public int RewardCardLevel;
    public int[] RewardItemList;
    public int RewardLua;
    public int RewardGold;

    public int CostGold;
    public int CostLua;
    public int CostKR;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        GoogleID = StringParse("GoogleID");
        AppleID = StringParse("AppleID");
        OneStoreID = StringParse("OneStoreID");
        GoodsType = EnumParse<eGoodsType>("Type");
        Icon = StringParse("Icon");
        Name = StringParse("Name");
        Desc = StringParse("Desc");
        Order = IntParse("Order");
        // For both Use and Once, any nonzero value counts as true, not just 1.
        Use = IntParse("Use") == 0 ? false : true;
        Once = IntParse("Once") == 0 ? false : true;
        RewardOpenInvenSlot = IntParse("OpenSlot");
        RewardUnitList = IntArrayParse("GetUnit");
        RewardCardList = IntArrayParse("GetCard");
        RewardCardLevel = IntParse("GetCardLevel");
        RewardItemList = IntArrayParse("GetItem");
        RewardGold = IntParse("GetGold");
        RewardLua = IntParse("GetLua");

        CostGold = IntParse("Cost_Gold");
        CostLua = IntParse("Cost_Lua");
        CostKR = IntParse("Cost_KR");
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Name", ref Name);
        LocalTextParse(GetType(), ID, "Desc", ref Desc);
    }

    /// <summary>
    /// Decides in-app status from GoogleID alone. Any value other than the string "0" returns true,
    /// and that includes null; AppleID and OneStoreID are not consulted.
    /// </summary>
    public bool IsInAppGoods()
    {
        if (GoogleID != "0")
        {
            return true;
        }

        return false;
    }
}
