/*
 * Holds one tutorial step whose key is its TutorialType, not its ID, so two rows with the same
 * type share a key. ParseLocalText still uses ID to localize Text. AutoProgress is true for any
 * nonzero value.
 */
using UnityEngine;

[System.Serializable]
public class DTTutorial : Data
{
    public int ID;
    public eTutorialType TutorialType;
    public string Text;
    public bool AutoProgress;

    public override int GetKey()
    {
        return (int)TutorialType;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        TutorialType = EnumParse<eTutorialType>("TutorialType");
        Text = StringParse("Text");
        AutoProgress = IntParse("AutoProgress") == 0 ? false : true;
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Text", ref Text);
    }
}
