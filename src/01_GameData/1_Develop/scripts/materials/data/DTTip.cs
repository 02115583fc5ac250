/*
 * Holds one tip text keyed by ID; ParseLocalText swaps Text for its localized version using that
 * ID.
 */
using UnityEngine;
[System.Serializable]
public class DTTip : Data {
    public int ID;
    public string Text;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID      = IntParse("ID");
        Text    = StringParse("Text");
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Text", ref Text);
    }
}
