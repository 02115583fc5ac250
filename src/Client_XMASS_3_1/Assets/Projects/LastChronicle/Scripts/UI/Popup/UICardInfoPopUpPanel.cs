/*
 * Shows details of one skill card: image, frame, level, name, attribute, its skill and passive,
 * and a combination passive when one applies. Open(params) takes args[0] as the owning
 * UIMainCardPanel, which may be null, and args[1] as the card data ID, and stores the owned
 * SkillCard, its level and the data ID for the later handlers. OnClickExpand redraws the card in a
 * larger holder from those stored values, and OnClickCloseExpand returns to the normal one. The
 * awake button appears only with both an owner and an owned card; pressing it closes this panel,
 * then asks the owner for the awake popup.
 */
using UnityEngine;

public class UICardInfoPopUpPanel : UIBasePanel
{
	public GameObject _NormalHolder;
	public GameObject _ExpandHolder;

	public UITexture	_CardTexture;
	public UILabel		_CardLevelLabel;
	public UILabel		_CardNameLabel;
	public UISprite		_CardAttributeIcon;
	public UISprite		_CardFrame;

	public UITexture	_ExpandCardTexture;
	public UILabel		_ExpandCardLevelLabel;
	public UILabel		_ExpandCardNameLabel;
	public UISprite		_ExpandCardAttributeIcon;
	public UISprite		_ExpandCardFrame;

	public UILabel		_SkillNameLabel;
	public UILabel		_SkillDescLabel;
	public UILabel		_PassiveNameLabel;
	public UILabel		_PassiveDescLabel;

	public GameObject	_NoneCombinationNode;
	public GameObject	_CombinationNode;
	public UILabel		_CombinationPassiveNameLabel;
	public UILabel		_CombinationPassiveDescLabel;

	public GameObject _AwakeBtn;

	UIMainCardPanel _ownerPanel;
	SkillCard		_skillCard;

	int				_skillCardLevel;
	int				_skillCardDataID;

	public override void Open()
	{
	}

	public override void Close()
	{
	}

	public override void Open(params object[] args)
	{
		// The casts throw if args has fewer than two items or args[1] is not an int; a null
		// args[0] casts to null.
		_ownerPanel = (UIMainCardPanel)args[0];
		int skillCardID = (int)args[1];

		gameObject.SetActive(true);

		User user = World.Inst.GetUser();

		_skillCardDataID = skillCardID;
		_skillCard = user.GetSkillCard(skillCardID);
		// Unowned cards are described at level 1, so skill and passive text use level-1 values.
		_skillCardLevel = 1;
		if (_skillCard != null)
		{
			_skillCardLevel = user.GetSkillCard(skillCardID).GetLevel();
		}

		DTSkillCard dtSkillCard = DataManager.GetDTSkillCard(skillCardID);
		DTSkill dtSkill = DataManager.GetDTSkill(dtSkillCard.SkillID);
		DTPassiveSkill dtPassiveSkill = DataManager.GetDTPassiveSkill(dtSkillCard.PassiveSkillID);

		_NormalHolder.SetActive(true);
		_ExpandHolder.SetActive(false);

		_CardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
		_CardFrame.spriteName = ContentsHelper.GetCardFrame(dtSkillCard.CardRankType);
		_CardLevelLabel.text = string.Format("LV.{0}", _skillCardLevel);
		_CardNameLabel.text = dtSkillCard.CardName;
		_CardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtSkillCard.Attribute);

		_SkillNameLabel.text = dtSkill.SkillName;
		_SkillDescLabel.text = dtSkill.GetSkillExplain(_skillCardLevel);
		_PassiveNameLabel.text = dtPassiveSkill.Name;
		_PassiveDescLabel.text = dtPassiveSkill.GetPassiveExplain(_skillCardLevel);

		DTPassiveSkill dtCombinationPassiveSkill = null;
		// Only an owned card can supply a combination passive; otherwise the node for no
		// combination is shown.
		if (_skillCard != null)
		{
			dtCombinationPassiveSkill = _skillCard.GetDTCombinationPassiveSkill();
		}

		if (dtCombinationPassiveSkill == null)
		{
			_NoneCombinationNode.SetActive(true);
			_CombinationNode.SetActive(false);
		}
		else
		{
			_NoneCombinationNode.SetActive(false);
			_CombinationNode.SetActive(true);
			_CombinationPassiveNameLabel.text = dtCombinationPassiveSkill.Name;
			// The combination passive text uses the card's own combination level, not the card
			// level.
			_CombinationPassiveDescLabel.text = dtCombinationPassiveSkill.GetPassiveExplain(_skillCard.GetCombinationPassiveSkillLevel());
		}

		if (null == _ownerPanel || _skillCard == null)
		{
			_AwakeBtn.SetActive(false);
		}
		else
		{
			_AwakeBtn.SetActive(true);
		}
	}

	public void OnClickAwakeCard()
	{
		// Closes first; the stored owner and card stay set, so the check below still works after
		// closing.
		OnClickCloseBtn ();

		if (null == _ownerPanel || _skillCard == null)
		{
			return;
		}

		_ownerPanel.ShowCardAwakePopUp(_skillCard);
	}

	public void OnClickExpand()
	{
		User user = World.Inst.GetUser();

		_NormalHolder.SetActive(false);
		_ExpandHolder.SetActive(true);

		// Reloads data by the stored ID and reuses the stored level, so it matches what Open
		// showed.
		DTSkillCard dtSkillCard = DataManager.GetDTSkillCard(_skillCardDataID);
		DTSkill dtSkill = DataManager.GetDTSkill(dtSkillCard.SkillID);
		DTPassiveSkill dtPassiveSkill = DataManager.GetDTPassiveSkill(dtSkillCard.PassiveSkillID);

		_ExpandCardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
		_ExpandCardFrame.spriteName = ContentsHelper.GetCardFrame(dtSkillCard.CardRankType);
		_ExpandCardLevelLabel.text = string.Format("LV.{0}", _skillCardLevel);
		_ExpandCardNameLabel.text = dtSkillCard.CardName;
		_ExpandCardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtSkillCard.Attribute);
	}

	public void OnClickCloseExpand()
	{
		_NormalHolder.SetActive(true);
		_ExpandHolder.SetActive(false);
	}

	public override void OnClickCloseBtn()
	{
		UIManager.Inst.CloseEventPanel();
	}
}
