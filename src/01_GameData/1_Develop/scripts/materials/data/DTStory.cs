/*
 * Holds one story line keyed by ID: the speaker's name, prefab, emotion, texture and screen
 * location, the script text, and an event texture and BGM. ParseLocalText replaces SpeakerName and
 * Script with localized text using the parsed ID, so it must follow Parse; the other strings stay
 * as read.
 */
using UnityEngine;

[System.Serializable]
public class DTStory : Data
{
    // Row
    public int ID;

    public string SpeakerName;
    public string SpeakerPrefab;
    public string SpeakerEmotion;
    public string SpeakerTexture;
    public eStorySpeakerLocation SpeakerLocation;

    public string Script;

    public string EventTexture;
    public string EventBGM;


    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID              = IntParse("ID");
        SpeakerName     = StringParse("SpeakerName");
        SpeakerPrefab   = StringParse("SpeakerPrefab");
        SpeakerEmotion  = StringParse("SpeakerEmotion");
        SpeakerTexture  = StringParse("SpeakerTexture");
        SpeakerLocation = EnumParse<eStorySpeakerLocation>("Location");

        Script          = StringParse("Script");

        EventTexture    = StringParse("EventTexture");
        EventBGM        = StringParse("EventBGM");

    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "SpeakerName", ref SpeakerName);
        LocalTextParse(GetType(), ID, "Script", ref Script);
    }
}
