/*
 * Maps a string SID, returned by GetStringKey, to a sound file name and a sound type; no text is
 * localized.
 */
using UnityEngine;

[System.Serializable]
public class DTSound : Data
{
    public string SID;

    public string FileName;

    public eSoundType SoundType;

    public override string GetStringKey()
    {
        return SID;
    }

    public override void Parse()
    {
        SID = StringParse("SID");
        FileName = StringParse("FileName");
        SoundType = EnumParse<eSoundType>("Type");
    }

    public override void ParseLocalText()
    {
    }
}
