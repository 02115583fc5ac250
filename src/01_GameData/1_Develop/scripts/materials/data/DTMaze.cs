/*
 * Holds one maze row keyed by ID: a name, start and end dungeon IDs, gold, silver and bronze
 * treasure IDs with a matching stage ID list for each tier, and a stamina value. Parse fills every
 * field. ParseLocalText then swaps Name for its localized text using that ID, so it depends on
 * Parse having run.
 */
using UnityEngine;

[System.Serializable]
public class DTMaze : Data {

    public int ID;
    public string Name;

    public int StartDungeonID;
    public int EndDungeonID;

    public int GoldTreasureID;
    public int SilverTreasureID;
    public int BronzeTreasureID;

    public int[] GoldStageList;
    public int[] SilverStageList;
    public int[] BronzeStageList;

    public int Stamina;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID                  = IntParse("ID"); 
        Name                = StringParse("Name");
        StartDungeonID      = IntParse("StartDungeonID");
        EndDungeonID        = IntParse("EndDungeonID");
        GoldTreasureID      = IntParse("GoldTreasureID");
        SilverTreasureID    = IntParse("SilverTreasureID");
        BronzeTreasureID    = IntParse("BronzeTreasureID");
        GoldStageList       = IntArrayParse("GoldStageList");
        SilverStageList     = IntArrayParse("SilverStageList");
        BronzeStageList     = IntArrayParse("BronzeStageList");
        Stamina             = IntParse("Stamina");
    }
    
    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Name", ref Name);
    }
}
