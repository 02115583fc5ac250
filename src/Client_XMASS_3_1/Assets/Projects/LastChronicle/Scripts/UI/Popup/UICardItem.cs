/*
 * Fills one card slot from a SkillCard: icon from its data, skill type and target area icons (area
 * variant 0), "LV.n" level text, and an equip marker shown only when the card's equipped unit data
 * ID is above 0. The card stays in _SkillCard for callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICardItem : MonoBehaviour
{
	public UISprite _Icon;
	public UILabel _LevelLabel;
	public UISprite _TypeIcon;
	public UISprite _AreaIcon;
	public GameObject _EquipConditionNode;

	public SkillCard	_SkillCard;

	public void SetCard(SkillCard skillCard)
	{
		User user = World.Inst.GetUser();

		_SkillCard = skillCard;
		DTSkillCard dtSkillCard = _SkillCard.GetDTSkillCard();
		_Icon.spriteName = dtSkillCard.CardIcon;
		_TypeIcon.spriteName = ContentsHelper.GetSkillTypeIcon(skillCard.GetDTSkill().SkillType);
		_AreaIcon.spriteName = ContentsHelper.GetSkillTargetAreaIcon(skillCard.GetDTSkill().TargetType, 0);

		_LevelLabel.text = string.Format("LV.{0}", skillCard.GetLevel());

		_EquipConditionNode.SetActive(0 < _SkillCard.GetEquipUnitDataId());
	}
}
