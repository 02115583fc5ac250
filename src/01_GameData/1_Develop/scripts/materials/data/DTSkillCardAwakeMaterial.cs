/*
 * Holds one awakening cost row keyed by ID: a gold amount plus up to six material IDs, each with a
 * matching count.
 */
using UnityEngine;

[System.Serializable]
public class DTSkillCardAwakeMaterial : Data
{
    public const int MAX_SKILLCARD_PROMOTION_MATERIAL_COUNT = 6;

    public int ID;

    public int Gold;

    public int[] MaterialList;
    public int[] MaterialCountList;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID"); 

        Gold = IntParse("Gold");

        MaterialList = new int[MAX_SKILLCARD_PROMOTION_MATERIAL_COUNT];
        MaterialCountList = new int[MAX_SKILLCARD_PROMOTION_MATERIAL_COUNT];

        // Slot i reads Material_{i+1} and Material_{i+1}_Count, so index 0 maps to Material_1.
        // Both arrays always have length 6 and keep the same order.
        for (int i = 0; i < MAX_SKILLCARD_PROMOTION_MATERIAL_COUNT; i++)
        {
            MaterialList[i] = IntParse(string.Format("Material_{0}", i + 1));
            MaterialCountList[i] = IntParse(string.Format("Material_{0}_Count", i + 1)); ;
        }
    }

    public override void ParseLocalText()
    {
    }
}
