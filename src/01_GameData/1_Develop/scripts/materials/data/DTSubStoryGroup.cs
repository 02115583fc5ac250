/*
 * Holds one sub-story group keyed by ID: its list of sub-story IDs plus pre, continue and
 * prerequisite story IDs; nothing is localized.
 */
using UnityEngine;

[System.Serializable]
public class DTSubStoryGroup : Data
{
    public int ID;    
    public int[] SubStoryList;

    public int PreStory;
    public int ContinueStory;

    public int PrerequisiteStory;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");

        SubStoryList = IntArrayParse("SubStoryList");

        PreStory = IntParse("PreStory");
        ContinueStory = IntParse("ContinueStory");

        PrerequisiteStory = IntParse("PrerequisiteStory");
    }

    /// <summary>
    /// Returns the first position of the given ID in SubStoryList, or -1 when it is absent.
    /// </summary>
    public int GetSubStoryGroupIndex(int SubStodyStageID)
    {
        for (int i = 0; i < SubStoryList.Length; i++)
        {
            if (SubStodyStageID == SubStoryList[i])
            {
                return i;
            }
        }

        return -1;
    }


    public override void ParseLocalText()
    {
    }

}
