/*
 * Holds one localized string keyed by the string SID through GetStringKey rather than an int key;
 * its ParseLocalText does nothing.
 */
using UnityEngine;

[System.Serializable]
public class DTLocalText : Data {

    public string SID;
    public string LocalText;

    public override string GetStringKey()
    {
        return SID;
    }

    public override void Parse()
    {
        SID         = StringParse("SID");
        LocalText   = StringParse("LocalizeText");
        
    }
    
    public override void ParseLocalText()
    {
        
    }

}
