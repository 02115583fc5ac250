/*
 * Shows the promotion screen for one selected gear: its icon, rank, enchant count and added stats,
 * the five essence costs, the gold cost and the expected bonuses. Costs are tinted red when the
 * user lacks them. Show and UpdateContents both run the same three refresh steps, and all of them
 * read _selectedGear. OnClickPromotion checks that the promotion is allowed and saves the gear's
 * id, rank and enchant count before the request. On success it opens the complete popup, which
 * later calls back into this class to refresh it or close it. Closing plays the close animation in
 * a coroutine and then deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIGearPromotionPopUp : UIBase
{
#region SERIALIZE
	public UIMainGearPanel					_OwnerPanel;
	public Transform						_GearHolderNode;

	/// <summary>
	/// 완성 팝업
	/// </summary>
	public UIGearPromotionCompletePopUp		_CompletePopUp;

	public Animation						_PopUpAnim;
	public UILabel							_ConsumeEssenceFireLabel;
	public UILabel							_ConsumeEssenceWaterLabel;
	public UILabel							_ConsumeEssenceWoodLabel;
	public UILabel							_ConsumeEssenceMetalLabel;
	public UILabel							_ConsumeEssenceEarthLabel;
	public UILabel							_PromotionCostLabel;
	public UILabel							_PromotionMainBonusLabel;
	public UILabel							_PromotionSubBonusLabel;
#endregion // SERIALIZE

#region FIELD
	/// <summary>
	/// Cached UI references filled once in Awake. Index 0 of each stat array is the main stat and
	/// indices 1 to 3 are the sub stats.
	/// </summary>
	public struct GearHolder
	{
		public GameObject gearIconHolder;
		public UISprite gearIcon;
		public UISprite rankIcon;
		public UILabel enchantCountLabel;
		public GameObject statHolder;
		public UILabel[] statNameLabelList;
		public UILabel[] statValueLabelList;
	}

	public struct PrevPromotionGearInfo
	{
		public eStat[] statList;
		public float[] statValueList;
	}

	GearHolder		_selectedGearHolder;
	Gear			_selectedGear;

#endregion // FIELD

#region BASE
	void Awake()
	{
		bindGearHolder(_GearHolderNode, ref _selectedGearHolder);
	}
#endregion // BASE

#region FUNC
	/// <summary>
	/// The struct is passed by ref so the lookups land in _selectedGearHolder and not in a copy.
	/// </summary>
	void bindGearHolder(Transform holderNode, ref GearHolder gearHolder)
	{
		gearHolder.gearIconHolder = holderNode.FindChild("GearCard").gameObject;
		Transform gearIconHolderTransform = gearHolder.gearIconHolder.transform;
		// The name "GearCard" is looked up twice. The outer match is the card holder, and the
		// nested child of the same name carries the icon sprite.
		gearHolder.gearIcon = gearIconHolderTransform.FindChild("GearCard").gameObject.GetComponent<UISprite>();
		gearHolder.rankIcon = gearIconHolderTransform.FindChild("GradeIcon").gameObject.GetComponent<UISprite>();
		gearHolder.enchantCountLabel = gearIconHolderTransform.FindChild("upgradecount").gameObject.GetComponent<UILabel>();

		gearHolder.statHolder = holderNode.FindChild("Stat").gameObject;
		Transform statHolderTransform = gearHolder.statHolder.transform;
		gearHolder.statNameLabelList = new UILabel[4];
		gearHolder.statNameLabelList[0] = statHolderTransform.FindChild("MainStatName").GetComponent<UILabel>();
		gearHolder.statNameLabelList[1] = statHolderTransform.FindChild("SubStatName1").GetComponent<UILabel>();
		gearHolder.statNameLabelList[2] = statHolderTransform.FindChild("SubStatName2").GetComponent<UILabel>();
		gearHolder.statNameLabelList[3] = statHolderTransform.FindChild("SubStatName3").GetComponent<UILabel>();
		gearHolder.statValueLabelList = new UILabel[4];
		gearHolder.statValueLabelList[0] = statHolderTransform.FindChild("MainStatValue").GetComponent<UILabel>();
		gearHolder.statValueLabelList[1] = statHolderTransform.FindChild("SubStatValue1").GetComponent<UILabel>();
		gearHolder.statValueLabelList[2] = statHolderTransform.FindChild("SubStatValue2").GetComponent<UILabel>();
		gearHolder.statValueLabelList[3] = statHolderTransform.FindChild("SubStatValue3").GetComponent<UILabel>();
	}
//------------------------------------------------------------------------------
	public void Show(Gear selectedGear)
	{
		gameObject.SetActive(true);
		_PopUpAnim.Play("gear_promote_open");
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Panel");
		
		// Hiding the complete popup on every Show clears any result view and pooled effects left
		// over from an earlier promotion.
		_CompletePopUp.Hide();

		// The selection is stored before the three updates because they all read it. The essence
		// and promotion updates dereference it without a null check, so Show needs a non-null
		// gear.
		_selectedGear = selectedGear;
		updateGearHolder();
		updateConsumeEssence();
		updatePromotionHolder();
	}
//------------------------------------------------------------------------------
	public void Hide()
	{
		gameObject.SetActive(false);
	}
//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
	void updateGearHolder()
	{
		if (_selectedGear == null)
		{
			return;
		}

		// 선택 장비
		_selectedGearHolder.gearIconHolder.SetActive(true);
		DTGear gearData = _selectedGear.GetDTGear();
		_selectedGearHolder.gearIcon.spriteName = gearData.Icon;
		_selectedGearHolder.rankIcon.spriteName = ContentsHelper.GetGearRankIcon(gearData.Rank);
		_selectedGearHolder.enchantCountLabel.text = string.Format("+{0}", _selectedGear.GetEnchantCount());

		_selectedGearHolder.statHolder.SetActive(true);
		for (int i=0; i<_selectedGearHolder.statNameLabelList.Length; ++i)
		{
			eStat statType = _selectedGear.GetAddStatType(i);
			if (eStat.NONE == statType)
			{
				_selectedGearHolder.statNameLabelList[i].enabled = false;
				_selectedGearHolder.statValueLabelList[i].enabled = false;
			}
			else
			{
				_selectedGearHolder.statNameLabelList[i].enabled = true;
				_selectedGearHolder.statValueLabelList[i].enabled = true;

				_selectedGearHolder.statNameLabelList[i].text = ContentsHelper.GetStatName(statType);

				if (i == 0)
				{
					// The formatting matches the complete popup. The main stat is truncated to an
					// integer, and sub stat fractions are shown as percents with one decimal, so
					// 0.2 shows as "+20.0%".
					_selectedGearHolder.statValueLabelList[i].text = string.Format("+{0}", (int)(_selectedGear.GetAddStatValue(i)));
				}
				else
				{
					_selectedGearHolder.statValueLabelList[i].text = string.Format("+{0:F1}%", _selectedGear.GetAddStatValue(i) * 100);
				}
			}
		}
	}
//------------------------------------------------------------------------------
	void updateConsumeEssence()
	{
		// 필요 정보 확보
		DTGear gearData				= _selectedGear.GetDTGear();
		DTGearPromotion promotionData = DataManager.GetDTGearPromotion(gearData.Rank, gearData.Attribute);

		User user					= World.Inst.GetUser();

		// Every essence label is reset to white first, so a red tint from a previously selected
		// gear does not remain.
		_ConsumeEssenceFireLabel.color = Color.white;
		_ConsumeEssenceWaterLabel.color = Color.white;
		_ConsumeEssenceWoodLabel.color = Color.white;
		_ConsumeEssenceMetalLabel.color = Color.white;
		_ConsumeEssenceEarthLabel.color = Color.white;

		// Below max enchant, all five costs show "0" and stay white. Real costs are shown only at
		// max enchant.
		if (!_selectedGear.IsMaxEnchant())
		{
			_ConsumeEssenceFireLabel.text = "0";
			_ConsumeEssenceWaterLabel.text = "0";
			_ConsumeEssenceWoodLabel.text = "0";
			_ConsumeEssenceMetalLabel.text = "0";
			_ConsumeEssenceEarthLabel.text = "0";
			return;
		}

		_ConsumeEssenceFireLabel.text = string.Format("{0}", promotionData.NeedFireEssence);
		_ConsumeEssenceWaterLabel.text = string.Format("{0}", promotionData.NeedWaterEssence);
		_ConsumeEssenceWoodLabel.text = string.Format("{0}", promotionData.NeedWoodEssence);
		_ConsumeEssenceMetalLabel.text = string.Format("{0}", promotionData.NeedMetalEssence);
		_ConsumeEssenceEarthLabel.text = string.Format("{0}", promotionData.NeedEarthEssence);

		_ConsumeEssenceFireLabel.color = Color.white;
		_ConsumeEssenceWaterLabel.color = Color.white;
		_ConsumeEssenceWoodLabel.color = Color.white;
		_ConsumeEssenceMetalLabel.color = Color.white;
		_ConsumeEssenceEarthLabel.color = Color.white;
		// Each essence is checked on its own. For example, with 30 fire essence against a need of
		// 50, only the fire label turns red.
		if (user.EssenceFire < promotionData.NeedFireEssence)
		{
			_ConsumeEssenceFireLabel.color = Color.red;
		}
		if (user.EssenceWater < promotionData.NeedWaterEssence)
		{
			_ConsumeEssenceWaterLabel.color = Color.red;
		}
		if (user.EssenceWood < promotionData.NeedWoodEssence)
		{
			_ConsumeEssenceWoodLabel.color = Color.red;
		}
		if (user.EssenceMetal < promotionData.NeedMetalEssence)
		{
			_ConsumeEssenceMetalLabel.color = Color.red;
		}
		if (user.EssenceEarth < promotionData.NeedEarthEssence)
		{
			_ConsumeEssenceEarthLabel.color = Color.red;
		}
	}
//------------------------------------------------------------------------------
	void updatePromotionHolder()
	{
		// 필요 정보 확보
		DTGear gearData				= _selectedGear.GetDTGear();
		DTGearPromotion promotionData = DataManager.GetDTGearPromotion(gearData.Rank, gearData.Attribute);

		User user					= World.Inst.GetUser();

		// When the gear cannot be promoted, this returns before touching the labels, so the gold
		// cost and bonus labels keep their earlier text and colour.
		if (!_selectedGear.CanPromotion())
		{
			return;
		}

		// The gold check works like the essence checks: 900 gold against a need of 1000 turns the
		// cost label red.
		if (user.Gold < promotionData.NeedGold)
		{
			_PromotionCostLabel.color = Color.red;
		}
		else
		{
			_PromotionCostLabel.color = Color.white;
		}
		_PromotionCostLabel.text = string.Format("{0}", promotionData.NeedGold);

		_PromotionMainBonusLabel.text = string.Format("+{0}", gearData.PromotionMainValue);

		// Outout데이터에서 서브 스탯이 올랐으면 노출
		DTGear nextGearData			= DataManager.GetDTGear(gearData.PromotionOutputID);
		// The gear data for PromotionOutputID is the gear this one becomes. The sub bonus label
		// shows only if that gear has more sub stats, for example when the count goes from 1 to 2.
		if (gearData.SubStatCount < nextGearData.SubStatCount)
		{
			_PromotionSubBonusLabel.enabled = true;
		}
		else
		{
			_PromotionSubBonusLabel.enabled = false;
		}
	}
//------------------------------------------------------------------------------
	public void OnClickHide()
	{
		// ClosePopUp is started by name. The owner panel is refreshed at once and does not wait
		// for the close animation.
		StartCoroutine("ClosePopUp");
		_OwnerPanel.UpdateContents();
	}
//------------------------------------------------------------------------------
	public void OnHidePromotionConfirmPopUp(bool isPromotion, eGearType gearType)
	{
		StartCoroutine("ClosePopUp");
		_OwnerPanel.UpdateContents();

		// The gear effect plays only when a promotion is kept. The complete popup's OK path passes
		// true.
		if (isPromotion)
		{
			_OwnerPanel.PlayPromotionGearEffect(gearType);
		}
	}
//------------------------------------------------------------------------------
	public void OnClickPromotion()
	{
		// Only None falls through to the request. The two shortage results show a notice and
		// return, and any other result returns silently.
		switch (_selectedGear.CheckRequestPromotion())
		{
		case Gear.eCheckGearPromotion.None:
			break;
		case Gear.eCheckGearPromotion.NotEnoughGold:
			{
				// 재화 모자름 알림
				SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
			}
			return;
		case Gear.eCheckGearPromotion.NotEnoughEssence:
			{
				// 재료 모자름
				SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackelement");
			}
			return;
		default:
			return;
		}

		// 필요하면 스탯 값이나 틀 등 비교 정보를 다시 UI에 값을 넣어준다.
		int prevGearDataId = _selectedGear.GetDataID();
		eGearRank prevRank = _selectedGear.GetDTGear().Rank;
		int prevEnchantCount = _selectedGear.GetEnchantCount();

		// A false result leaves everything unchanged. On success, this popup, the owner panel and
		// the main panel's user info are refreshed so the new gold and essence balances are shown.
		if (_selectedGear.RequestPromotion())
		{
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearOk");

			_CompletePopUp.Show(_selectedGear, prevGearDataId, prevRank, prevEnchantCount);
			UpdateContents();
			_OwnerPanel.UpdateContents();

			SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
		}
	}
//------------------------------------------------------------------------------
	public void UpdateContents()
	{
		updateGearHolder();
		updateConsumeEssence();
		updatePromotionHolder();
	}
//------------------------------------------------------------------------------
	public IEnumerator ClosePopUp()
	{
		// Without an Animation component, the popup hides at once.
		if (_PopUpAnim != null)
		{
			_PopUpAnim.Play("gear_promote_close");
			yield return new WaitForSeconds(_PopUpAnim["gear_promote_close"].length);
		}
		Hide();
	}
#endregion // FUNC
}
