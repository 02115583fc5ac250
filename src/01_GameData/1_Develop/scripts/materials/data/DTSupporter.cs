/*
 * Holds one supporter row keyed by the string GoogleID: a Lua amount and five goods IDs, read from
 * Goods1 to Goods5 into slots 0 to 4.
 */
using UnityEngine;

[System.Serializable]
public class DTSupporter : Data
{
    public string GoogleID;

    public int Lua;

    public int[] GoodsList;

    public override string GetStringKey()
    {
        return GoogleID;
    }

    public override void Parse()
    {
        GoogleID = StringParse("GoogleID");
        Lua = IntParse("Lua");

        GoodsList = new int[5];

        for (int i = 0; i < GoodsList.Length; i++)
        {
            GoodsList[i] = IntParse(string.Format("Goods{0}", i + 1));
        }
    }

    public override void ParseLocalText()
    {
    }
}
