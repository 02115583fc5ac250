/*
 * Shows one unit's card and stats in a popup, picked by the unit data id passed to Open. If the
 * user owns the unit, the stats and level come from that owned unit and the equip and property
 * buttons are shown. Otherwise the stats come from the table data, the level shows as 1 and both
 * buttons are hidden. Open stores the id and level, and the expand view and the equip and property
 * handlers later reuse them.
 */
using System;
using UnityEngine;

public class UIUnitInfoPopUpPanel : UIBasePanel
{
	public GameObject _NormalHolder;
	public GameObject _ExpandHolder;

	public GameObject _UnitEquipBtnNode;
	public GameObject _UnitPropertyBtnNode;

	// normal view
	public UITexture _UnitCardTexture;
	public UILabel _UnitCardLevelLabel;
	public UILabel _UnitCardNameLabel;
	public UISprite _UnitAttributeIcon;
	public UISprite _UnitAttackStyleIcon;

	// expand view
	public UITexture _ExpandUnitCardTexture;
	public UILabel _ExpandUnitCardLevelLabel;
	public UILabel _ExpandUnitCardNameLabel;
	public UISprite _ExpandUnitAttributeIcon;

	// commoin
	public UILabel _HpValueLabel;
	public UILabel _ATTValueLabel;
	public UILabel _DEFValueLabel;
	public UILabel _HpAddValueLabel;
	public UILabel _ATTAddValueLabel;
	public UILabel _DEFAddValueLabel;
	public UILabel _DEXValueLabel;
	public UILabel _AGIValueLabel;
	public UILabel _LUKValueLabel;
	public UILabel _CRIValueLabel;
	public UILabel _BLOValueLabel;
	public UILabel _GUAValueLabel;
	public UILabel _ELEValueLabel;
	public UILabel _RESValueLabel;

	/// <summary>
	/// Set by Open(params) and read by OnClickEquip, OnClickProperty and OnClickExpand, so those
	/// handlers act on the unit shown by the last Open.
	/// </summary>
	private int _curUnitDataId;
	/// <summary>
	/// Shown on both the normal and the expanded card; it stays 1 when the user does not own the
	/// unit.
	/// </summary>
	private int _curUnitLevel;

	/// <summary>
	/// These overrides do nothing, so the panel fills only through the overload that takes the id.
	/// </summary>
	public override void Open() { }
	public override void Close() { }

	public override void Open(params object[] args)
	{
		// args[0] must be a boxed int; a missing argument or another type throws before anything
		// is shown.
		int id = (int)args[0];
		_curUnitDataId = id;

		gameObject.SetActive(true);
		User user = World.Inst.GetUser();
		DTUnit dt = DataManager.GetDTUnit(id);
		// Null when the user does not own this unit, which selects the table-data branch below.
		Unit unit = user.GetUnit(id);

		Stat status = new Stat();
		_curUnitLevel = 1;
		if (unit != null)
		{
			status.InitializeUnitStat(unit);
			_curUnitLevel = unit.GetLevel();

			_UnitEquipBtnNode.SetActive(true);
			_UnitPropertyBtnNode.SetActive(true);
		}
		else
		{
			status.InitializeUnitStat(dt);

			_UnitEquipBtnNode.SetActive(false);
			_UnitPropertyBtnNode.SetActive(false);
		}

		// Resets to the normal view on every open, so an expanded view left open before is not
		// kept.
		_NormalHolder.SetActive(true);
		_ExpandHolder.SetActive(false);

		// normal view
		_UnitCardTexture.mainTexture = GameManager.Inst.LoadUnitCardTexure(dt.Image);
		_UnitCardLevelLabel.text = string.Format("LV.{0}", _curUnitLevel);
		_UnitCardNameLabel.text = dt.UnitName;
		_UnitAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dt.Attribute);
		_UnitAttackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon(dt.AttackStyle);

		// common
		_HpValueLabel.text = string.Format("{0}", status.BASE_HPMAX);
		_ATTValueLabel.text = string.Format("{0}", status.BASE_ATT);
		_DEFValueLabel.text = string.Format("{0}", status.BASE_DEF);
		_HpAddValueLabel.text = string.Format("+{0}", status.ADD_HPMAX);
		_ATTAddValueLabel.text = string.Format("+{0}", status.ADD_ATT);
		_DEFAddValueLabel.text = string.Format("+{0}", status.ADD_DEF);
		// Rate stats are fractions scaled to a percent with one decimal, e.g. 0.125 shows as
		// "12.5%".
		_DEXValueLabel.text = string.Format("{0:F1}%", status.DEX * 100.0f);
		_AGIValueLabel.text = string.Format("{0:F1}%", status.AGI * 100.0f);
		_LUKValueLabel.text = string.Format("{0:F1}%", status.LUK * 100.0f);
		_CRIValueLabel.text = string.Format("{0:F1}%", status.CRI * 100.0f);
		_BLOValueLabel.text = string.Format("{0:F1}%", status.BLO * 100.0f);
		_GUAValueLabel.text = string.Format("{0:F1}%", status.GUA * 100.0f);
		_ELEValueLabel.text = string.Format("{0:F1}%", status.ELE * 100.0f);
		_RESValueLabel.text = string.Format("{0:F1}%", status.RES * 100.0f);
	}

	public void OnClickEquip()
	{
		GameSceneManager.Inst._UIMainPanel.ShowUnitGearPanel(_curUnitDataId);
	}

	public void OnClickProperty()
	{
		GameSceneManager.Inst._UIMainPanel.ShowUnitPropertyPanel(_curUnitDataId);
	}

	public override void OnClickCloseBtn()
	{
		UIManager.Inst.CloseEventPanel();
	}

	public void OnClickExpand()
	{
		// Reads the table row again by the stored id; the expanded card has no attack style icon.
		DTUnit dt = DataManager.GetDTUnit(_curUnitDataId);

		_NormalHolder.SetActive(false);
		_ExpandHolder.SetActive(true);

		_ExpandUnitCardTexture.mainTexture = GameManager.Inst.LoadUnitCardTexure(dt.Image);
		_ExpandUnitCardLevelLabel.text = string.Format("LV.{0}", _curUnitLevel);
		_ExpandUnitCardNameLabel.text = dt.UnitName;
		_ExpandUnitAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dt.Attribute);
	}

	/// <summary>
	/// The normal view labels were filled in Open and are not refreshed here.
	/// </summary>
	public void OnClickCloseExpand()
	{
		_NormalHolder.SetActive(true);
		_ExpandHolder.SetActive(false);
	}
}
