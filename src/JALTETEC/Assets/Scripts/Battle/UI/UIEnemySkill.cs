/*
 * Puts a label at a world position and sets its text to a skill's battle name.
 */
using UnityEngine;

/// <summary>
/// UIEnemySkill
/// </summary>
public class UIEnemySkill : MonoBehaviour
{
    public UILabel  _skillNameLabel;

    public void ShowSkillName(DTSkill dtSkill, Vector3 targetPos)
    {
        transform.position = targetPos;
        _skillNameLabel.text = dtSkill.BattleName;
    }
}
