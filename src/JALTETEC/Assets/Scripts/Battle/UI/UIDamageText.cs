/*
 * Shows a floating number for one hit at a given position. Heal skills use the heal label; other
 * hits use a label chosen by damage attribute. Critical, guard and overkill markers are then
 * switched on or off. Each SetDamage call resets the four number labels, so only one number is
 * visible at a time.
 */
using UnityEngine;

/// <summary>
/// DamageText
/// </summary>
public class UIDamageText : MonoBehaviour
{
    public UILabel      _NormalDamageText;

    public UILabel      _PositiveDamageText;

    public UILabel      _NegativeDamageText;

    public UILabel      _HealText;

    public GameObject   _CriticalNode;

    public GameObject   _GuardNode;

    public GameObject _OverKillNode;

    public void SetDamage(DamageInfo damageInfo, Vector3 targetPos, BattleActor ownerActor)
    {
        transform.position = targetPos;

        // All four labels are hidden first, so a reused instance never shows a leftover number.
        _NormalDamageText.gameObject.SetActive(false);
        _PositiveDamageText.gameObject.SetActive(false);
        _NegativeDamageText.gameObject.SetActive(false);
        _HealText.gameObject.SetActive(false);

        if (eSkillType.Heal == damageInfo.skillType)
        {
            _HealText.gameObject.SetActive(true);
            _HealText.text = damageInfo.damage.ToString();
        }
        else
        {
            switch (damageInfo.damageAttributeType)
            {
                case eDamageAttributeType.Default_Damage:
                // Default and same-attribute damage share the normal label; an attribute value
                // with no case leaves every label hidden.
                case eDamageAttributeType.SameAttritbute_Damage:
                    {
                        _NormalDamageText.gameObject.SetActive(true);
                        _NormalDamageText.text = damageInfo.damage.ToString();
                        break;
                    }
                case eDamageAttributeType.Positive_Damage:
                    {
                        _PositiveDamageText.gameObject.SetActive(true);
                        _PositiveDamageText.text = damageInfo.damage.ToString();
                        break;
                    }
                case eDamageAttributeType.Negative_Damage:
                    {
                        _NegativeDamageText.gameObject.SetActive(true);
                        _NegativeDamageText.text = damageInfo.damage.ToString();
                        break;
                    }
            }

            // The overkill marker shows when the owner reports IsReserveDead; a null owner hides
            // it.
            if (null != ownerActor && ownerActor.IsReserveDead())
            {
                _OverKillNode.SetActive(true);
            }
            else
            {
                _OverKillNode.SetActive(false);
            }
        }

        if (damageInfo.isCritical)
        {
            _CriticalNode.SetActive(true);
        }
        else
        {
            _CriticalNode.SetActive(false);
        }

        if (damageInfo.isGuard)
        {
            // A guarded hit also plays the guard sound on every call.
            SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_Guard");

            _GuardNode.SetActive(true);
        }
        else
        {
            _GuardNode.SetActive(false);
        }
    }
}
