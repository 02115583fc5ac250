/*
 * Holds one item row keyed by ID, with icon, type, attribute and GearCompose values. Only Name is
 * localized: ParseLocalText looks it up by the ID that Parse sets, so Parse has to run first.
 */
using UnityEngine;


[System.Serializable]
public class DTItem : Data
{
    public int   ID;
    public string Name;
    public string Icon;
    public eItemType ItemType;
    public eAttribute Attribute;
    public int GearCompose;
    public int TypeValue; // int value that has differente meaning by eItemType

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        Name = StringParse("Name");
        Icon = StringParse("Icon");
        ItemType = EnumParse<eItemType>("Type");
        Attribute = EnumParse<eAttribute>("Attribute");
        GearCompose = IntParse("GearCompose");
        TypeValue = IntParse("TypeValue");
    }

    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Name", ref Name); 
    }
}
