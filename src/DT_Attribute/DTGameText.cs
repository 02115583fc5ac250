/*
 * Holds one text entry keyed by its string SID rather than an integer ID. ParseLocalText replaces
 * CONTENTS with the localized text looked up by that SID.
 */
using System;

[Serializable]
public class DTGameText : Data
{
    public string SID;                  // SID
    public string CONTENTS;             // 내용

    public override string GetStringKey() { return SID; }

    public override void Parse()
    {
        SID = StringParse("SID");
        CONTENTS = StringParse("CONTENTS");
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), SID, "CONTENTS", ref CONTENTS);
    }
}
