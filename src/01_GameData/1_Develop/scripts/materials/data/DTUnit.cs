/*
 * Holds one playable unit row keyed by ID: name, attribute, attack style, default skill, five art
 * references, base HP, ATT and DEF with rise values, three sound SIDs, and property group IDs with
 * a group name. Only UnitName is localized, by ID, so ParseLocalText must follow Parse.
 */
using UnityEngine;

[System.Serializable]
public class DTUnit : Data
{
    public int ID;
    public string UnitName;

    public eAttribute Attribute;
    public eAttackStyle AttackStyle;
    public int DefaultSkillID;

    public string Prefab;
    public string BattlePrefab;
    public string Icon;
    public string Image;
    public string UITexture;

    public int HP;
    public int ATT;
    public int DEF;

    public int HPRise;
    public int ATTRise;
    public int DEFRise;
    
    public string AttackSoundSID;
    public string SkillSoundSID;
    public string DeathSoundSID;

    public int[] PropertyGroupList;
    public string PropertyGroupName;

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID                  = IntParse("ID");       
        UnitName            = StringParse("UnitName");

        Attribute           = EnumParse<eAttribute>("Attribute");
        AttackStyle         = EnumParse<eAttackStyle>("AttackStyle");
        DefaultSkillID      = IntParse("DefaultSkillID");

        Prefab              = StringParse("Prefab");
        BattlePrefab        = StringParse("BattlePrefab");
        Icon                = StringParse("Icon");
        Image               = StringParse("Image");
        UITexture           = StringParse("UITexture");

        HP                  = IntParse("HP");
        ATT                 = IntParse("ATT");
        DEF                 = IntParse("DEF");

        // The rise fields come from columns named LevelHP, LevelATT and LevelDEF, not from names
        // ending in Rise.
        HPRise              = IntParse("LevelHP");
        ATTRise             = IntParse("LevelATT");
        DEFRise             = IntParse("LevelDEF");

        AttackSoundSID      = StringParse("AttackSound");
        SkillSoundSID       = StringParse("SkillSound");
        DeathSoundSID       = StringParse("DeathSound");

        // The array length comes from ContentsHelper.MAX_UNIT_PROPERTY_GROUP_COUNT. Slot i reads
        // PropGroup{i+1}, so slot 0 holds PropGroup1 and each extra slot reads the next numbered
        // column.
        PropertyGroupList   = new int[ContentsHelper.MAX_UNIT_PROPERTY_GROUP_COUNT];

        for (int i = 0; i < PropertyGroupList.Length; i++)
        {
            PropertyGroupList[i] = IntParse(string.Format("PropGroup{0}", i + 1));   
        }

        PropertyGroupName   = StringParse("PropGroupName");
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "UnitName", ref UnitName);
    }
}
