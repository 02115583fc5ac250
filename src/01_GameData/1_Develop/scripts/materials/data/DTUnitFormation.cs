/*
 * Holds one formation bonus keyed by the integer value of its formation type: the stat it boosts,
 * a Value and a ValueRise, which this class stores without applying.
 */
using UnityEngine;

[System.Serializable]
public class DTUnitFormation : Data
{
    public eUnitFormationType Type;
    public eStat BonusStat;
    public float Value;
    public float ValueRise;

    public override int GetKey()
    {
        return (int)Type;
    }

    public override void Parse()
    {
        Type            = EnumParse<eUnitFormationType>("Type");
        BonusStat       = EnumParse<eStat>("Stat"); 
        Value           = FloatParse("Value");
        ValueRise       = FloatParse("ValueRise");
    }

    public override void ParseLocalText()
    {
    }
}
