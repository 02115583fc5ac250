/*
 * Holds the NeedExp amount for one level, keyed by the level number itself rather than an ID;
 * nothing is localized.
 */
using UnityEngine;

[System.Serializable]
public class DTUnitExp : Data
{
    public int Level;
    public int NeedExp;
    
    public override int GetKey()
    {
        return Level;
    }

    public override void Parse()
    {
        Level       = IntParse("Level"); 
        NeedExp     = IntParse("NeedExp");
    }

    public override void ParseLocalText()
    {
    }
}
