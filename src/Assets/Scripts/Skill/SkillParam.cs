using UnityEngine;

/// <summary> 스킬 재생 정보 (Skill.Play 에 ref 로 전달) </summary>
public struct SkillParam
{
    public DTSkillCard      dtSkillCard;
    public DTSkill          dtSkill;
    public int              skillLevel;
    public ComboResult      comboResult;
}
