using UnityEngine;

/// <summary> 피해/회복 정보 (heal 도 같은 구조: skillType = Heal) </summary>
public struct DamageInfo
{
    public int                      damage;                 //피해량 (회복량)
    public BattleActor              attacker;               //공격자 (함정, 포션은 null)
    public eSkillType               skillType;
    public eDamageAttributeType     damageAttributeType;    //속성 상성
    public bool                     isCritical;
    public bool                     isGuard;
    public bool                     isSmite;
    public ComboResult              comboResult;
}
