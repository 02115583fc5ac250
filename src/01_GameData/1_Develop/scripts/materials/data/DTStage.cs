/*
 * Holds one stage row keyed by ID: type, name, normal and hard dungeon lists, ruin and maze lists,
 * forbidden units, opening and closing story ranges, a prerequisite stage, and three explore
 * reward lists. After Parse, ParseLocalText localizes Name by ID. The two index methods report
 * where a dungeon ID sits in the normal or hard list.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DTStage : Data
{
    public int ID;
    public eStageType StageType;

    public string Name;

    public int[] DungeonIDList;
    public int[] HardDungeonIDList;
    public int[] RuinIDList;
    public int[] MazeIDList;

    public int[] ForbidUnitList;

    public int OpenStoryStartID;
    public int OpenStoryEndID;
    public int CloseStoryStartID;
    public int CloseStoryEndID;

    public int PrerequisiteStageID;

    public int[] ExploreSpecialRewardList;
    public int[] ExploreRareRewardList;
    public int[] ExploreNormalRewardList;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {        
        ID                      = IntParse("ID");
        StageType               = EnumParse<eStageType>("Type");
        Name                    = StringParse("Name");

        DungeonIDList           = IntArrayParse("DungeonList");
        HardDungeonIDList       = IntArrayParse("HardDungeonList");
        RuinIDList              = IntArrayParse("RuinList");
        MazeIDList              = IntArrayParse("MazeList");
        ForbidUnitList          = IntArrayParse("ForbidUnitList");

        OpenStoryStartID        = IntParse("OpenStoryStartID");
        OpenStoryEndID          = IntParse("OpenStoryEndID");
        CloseStoryStartID       = IntParse("CloseStoryStartID");
        CloseStoryEndID         = IntParse("CloseStoryEndID");

        PrerequisiteStageID     = IntParse("PrerequisiteStage");

        ExploreSpecialRewardList = IntArrayParse("ExploreSpecialRewardList");
        ExploreRareRewardList   = IntArrayParse("ExploreRareRewardList");
        ExploreNormalRewardList = IntArrayParse("ExploreNormalRewardList");
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Name", ref Name);
    }

    /// <summary>
    /// Scans DungeonIDList in order and returns the first matching position, or -1 when the ID is
    /// absent. It expects Parse to have set the list.
    /// </summary>
    public int GetDungeonIndex(int dungeonDataID)
    {
        for (int i = 0; i < DungeonIDList.Length; i++)
        {
            if (DungeonIDList[i] == dungeonDataID)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Runs the same search over HardDungeonIDList. An ID present in both lists can get different
    /// indexes from the two methods.
    /// </summary>
    public int GetHardDungeonIndex(int dungeonDataID)
    {
        for (int i = 0; i < HardDungeonIDList.Length; i++)
        {
            if (HardDungeonIDList[i] == dungeonDataID)
            {
                return i;
            }
        }

        return -1;
    }

}
