/*
 * Fills one combo list row from the combo data table. The row shows the combo name, up to two
 * percentage effect bonuses, and a series of holders that each show an attribute icon and a
 * skill-type icon. The data lists must be long enough for the indexes read: two effect entries,
 * plus one attribute and one type entry per holder.
 */
using UnityEngine;

public class UIComboItem : MonoBehaviour
{
    [System.Serializable]
    public struct ComboHolder
    {
        public GameObject holder;
        public UISprite attributeIcon;
        public UISprite typeIcon;
    }
    public UILabel _NameLabel;
    /// <summary>
    /// Assigned in the inspector; its length sets how many combo requirement slots are filled and
    /// how many attribute and type entries are read.
    /// </summary>
    public ComboHolder[] _ComboHolderList;
    public GameObject _RiseValueNode1;
    public GameObject _RiseValueNode2;
    public UILabel _RiseValueLabel1;
    public UILabel _RiseValueLabel2;

    public void SetCombo(int comboId)
    {
        var dtCombo = DataManager.GetDTCombo(comboId);
        _NameLabel.text = dtCombo.Name;

        // An effect line is shown only when its effect is not None and its value is above zero; a
        // value of 0 hides it.
        if (dtCombo.ComboEffectList[0] != eComboEffect.None && 0.0f < dtCombo.ComboEffectValueList[0])
        {
            _RiseValueNode1.SetActive(true);
            _RiseValueLabel1.text = getComboRiseValueString(dtCombo, 0);
        }
        else
        {
            _RiseValueNode1.SetActive(false);
        }

        if (dtCombo.ComboEffectList[1] != eComboEffect.None && 0.0f < dtCombo.ComboEffectValueList[1])
        {
            _RiseValueNode2.SetActive(true);
            _RiseValueLabel2.text = getComboRiseValueString(dtCombo, 1);
        }
        else
        {
            _RiseValueNode2.SetActive(false);
        }

        for (int i = 0; i < _ComboHolderList.Length; ++i)
        {
            // A holder is hidden when either its attribute or its skill type is None.
            if (dtCombo.ComboAttributeList[i] == eComboAttribute.None || dtCombo.ComboSkillTypeList[i] == eComboSkillType.None)
            {
                _ComboHolderList[i].holder.SetActive(false);
            }
            else
            {
                _ComboHolderList[i].holder.SetActive(true);

                // Re-enabled on every fill because the All case below disables it; a reused item
                // would otherwise keep a hidden icon.
                _ComboHolderList[i].attributeIcon.enabled = true;

                switch (dtCombo.ComboAttributeList[i])
                {
                    // All hides the attribute icon but keeps the holder visible; each other value
                    // maps to a fixed sprite name.
                    case eComboAttribute.All:
                        _ComboHolderList[i].attributeIcon.enabled = false;
                        break;
                    case eComboAttribute.Fire:
                        _ComboHolderList[i].attributeIcon.spriteName = "PZ_EF_SKILL_1";
                        break;
                    case eComboAttribute.Water:
                        _ComboHolderList[i].attributeIcon.spriteName = "PZ_EF_SKILL_2";
                        break;
                    case eComboAttribute.Wood:
                        _ComboHolderList[i].attributeIcon.spriteName = "PZ_EF_SKILL_3";
                        break;
                    case eComboAttribute.Metal:
                        _ComboHolderList[i].attributeIcon.spriteName = "PZ_EF_SKILL_4";
                        break;
                    case eComboAttribute.Earth:
                        _ComboHolderList[i].attributeIcon.spriteName = "PZ_EF_SKILL_5";
                        break;
                }

                _ComboHolderList[i].typeIcon.enabled = true;

                switch (dtCombo.ComboSkillTypeList[i])
                {
                    // Skill type follows the same rule: All hides the type icon.
                    case eComboSkillType.All:
                        _ComboHolderList[i].typeIcon.enabled = false;
                        break;
                    case eComboSkillType.SkillAttack:
                        _ComboHolderList[i].typeIcon.spriteName = "txt_attack";
                        break;
                    case eComboSkillType.Buff:
                        _ComboHolderList[i].typeIcon.spriteName = "txt_buff";
                        break;
                    case eComboSkillType.DeBuff:
                        _ComboHolderList[i].typeIcon.spriteName = "txt_debuff";
                        break;
                    case eComboSkillType.Heal:
                        _ComboHolderList[i].typeIcon.spriteName = "txt_heal";
                        break;
                }
            }
        }
    }

    string getComboRiseValueString(DTCombo dtCombo, int index)
    {
        var comboEffectValue = dtCombo.ComboEffectValueList[index];
        // The value is a fraction. 0.2 becomes RoundToInt(20.0) = 20, giving the effect enum
        // member's name followed by " +20%".
        var comboEffectValueByPercent = Mathf.RoundToInt(comboEffectValue * 100.0f);
        return string.Format("{0} +{1}%", dtCombo.ComboEffectList[index].ToString(), comboEffectValueByPercent);
    }
}
