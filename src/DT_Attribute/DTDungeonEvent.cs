/*
 * Reads one dungeon-event row whose columns are named differently from their fields. EventName,
 * EventPrefab and EverntType feed Name, Prefab and DungeonEventType. EffectType, EffectRate and
 * KeepTime feed ModifierType, ModifierApplyPercent and ModifierLifeTime. No text is localized.
 */
using System;

[Serializable]
public class DTDungeonEvent : Data
{
    public int ID;                                      // 이벤트 ID
    public string Name;                                 // 이벤트 이름
    public string Prefab;                               // 이벤트 프리팹 이름
    public eDungeonEventType DungeonEventType;          // 던젼 이벤트 타입
    public eAttribute Attribute;                        // 속성
    public int EventValue;                  // 이벤트 값
    public float EffectValue;               // 이펙트 값
    public eModifierType ModifierType;                  // 스탯 종류
    public float ModifierApplyPercent;      // 스탯 적용 비 %
    public float ModifierLifeTime;          // 모디파이어 지속시간

    public override int GetKey() { return ID; }
    public override void Parse()
    {
        ID = IntParse("ID");
        Name = StringParse("EventName");
        Prefab = StringParse("EventPrefab");
        DungeonEventType = EnumParse<eDungeonEventType>("EverntType");
        Attribute = EnumParse<eAttribute>("Attribute");
        EventValue = IntParse("EventValue");
        EffectValue = FloatParse("EffectValue");
        ModifierType = EnumParse<eModifierType>("EffectType");
        ModifierApplyPercent = FloatParse("EffectRate");
        ModifierLifeTime = FloatParse("KeepTime");
    }

    /// <summary>
    /// Left empty, so Name stays as read from the EventName column.
    /// </summary>
    public override void ParseLocalText()
    {
    }
}
