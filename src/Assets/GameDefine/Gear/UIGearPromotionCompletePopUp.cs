/*
 * Shows the result of a gear promotion and lets the player keep it or undo it. The view compares
 * the gear as it was before, which the caller passes to Show, with the promoted gear's current
 * icon, rank, enchant count and added stats, and it tints the bonus stats with _BonusColor. The OK
 * path confirms the promotion, hides the view and hands the gear type back to the owner popup. The
 * cancel path runs as a coroutine: it requests the cancel, waits out the cancel animation, then
 * refreshes the owner and hides. Pooled OK and cancel effects are held in fields and returned to
 * the pool whenever the view hides or an effect is shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIGearPromotionCompletePopUp : UIBase
{
#region SERIALIZE
	public UIGearPromotionPopUp	_OwnerPopup;
	public Transform			_GearHolderNode;
	public Color				_BonusColor;
	public UISprite				_ResultGearIcon;
	public UISprite				_ResultRankIcon;
	public UILabel				_ResultEnchantCountLabel;
	public UISprite				_PrevGearIcon;
	public UISprite				_PrevRankIcon;
	public UILabel				_PrevEnchantCountLabel;
	public Transform			_OkEffectNode;
	public Transform			_CancelEffectNode;
#endregion // SERIALIZE

#region FIELD
	/// <summary>
	/// Cached label references for the stat block. Index 0 is the main stat and indices 1 to 3 are
	/// the sub stats, in the same order in both arrays.
	/// </summary>
	public struct ResultInfoHolder
	{
		public GameObject statHolder;
		public UILabel[] statNameLabelList;
		public UILabel[] statValueLabelList;
		public UILabel mainStatBonusLabel;
	}

	ResultInfoHolder _promotionInfoHolder;
	Gear _promotionGear;
	Animation _anim;
	/// <summary>
	/// These three values are supplied by the caller, because the gear passed to Show describes the
	/// promoted result, not the gear as it was before.
	/// </summary>
	int _prevGearDataId;
	eGearRank _prevGearRank;
	int _prevGearEnchatCount;
	PoolObject _promoteOkEffect;
	PoolObject _promoteCancelEffect;

#endregion // FIELD

#region BASE
	void Awake()
	{
		_anim = GetComponent<Animation>();
		// Binding runs once. It needs the child names used in bindGearHolder to exist under
		// _GearHolderNode.
		bindGearHolder(_GearHolderNode, ref _promotionInfoHolder);
	}
#endregion // BASE

#region FUNC
	/// <summary>
	/// ResultInfoHolder is a struct, so it is passed by ref. Otherwise the lookups would fill a
	/// copy and leave the field empty.
	/// </summary>
	void bindGearHolder(Transform holderNode, ref ResultInfoHolder infoHolder)
	{
		infoHolder.statHolder = holderNode.FindChild("Stat").gameObject;
		Transform statHolderTransform = infoHolder.statHolder.transform;
		infoHolder.statNameLabelList = new UILabel[4];
		infoHolder.statNameLabelList[0] = statHolderTransform.FindChild("MainStatName").GetComponent<UILabel>();
		infoHolder.statNameLabelList[1] = statHolderTransform.FindChild("SubStatName1").GetComponent<UILabel>();
		infoHolder.statNameLabelList[2] = statHolderTransform.FindChild("SubStatName2").GetComponent<UILabel>();
		infoHolder.statNameLabelList[3] = statHolderTransform.FindChild("SubStatName3").GetComponent<UILabel>();
		infoHolder.statValueLabelList = new UILabel[4];
		infoHolder.statValueLabelList[0] = statHolderTransform.FindChild("MainStatValue").GetComponent<UILabel>();
		infoHolder.statValueLabelList[1] = statHolderTransform.FindChild("SubStatValue1").GetComponent<UILabel>();
		infoHolder.statValueLabelList[2] = statHolderTransform.FindChild("SubStatValue2").GetComponent<UILabel>();
		infoHolder.statValueLabelList[3] = statHolderTransform.FindChild("SubStatValue3").GetComponent<UILabel>();
		infoHolder.mainStatBonusLabel = statHolderTransform.FindChild("MainStatRiseValue").GetComponent<UILabel>();
	}
//------------------------------------------------------------------------------
	public void Show(Gear promotionGear, 
					 int prevGearDataId, 
					 eGearRank prevGearRank, 
					 int prevGearEnchantCount)
	{
		// showOKEffect returns any effect still held before it pops a new one, so calling Show
		// twice does not leave two effects alive.
		showOKEffect();
		gameObject.SetActive(true);

		_promotionGear				= promotionGear;
		_prevGearDataId				= prevGearDataId;
		_prevGearRank				= prevGearRank;
		_prevGearEnchatCount		= prevGearEnchantCount;

		// If the gear is null or has no bonus info, this returns early and leaves the labels from
		// the previous Show on screen.
		updateGearHolder();
		_anim.Play("PromoteCompletePopUp_open");
	}
//------------------------------------------------------------------------------
	public void Hide()
	{
		hideOKEffect();
		hideCancelEffect();
		gameObject.SetActive(false);
	}
//------------------------------------------------------------------------------
	void updateGearHolder()
	{
		if (_promotionGear == null)
		{
			return;
		}

		Gear.BonusStatInfoByPromotion bonusInfo = _promotionGear.GetLastBonusStatInfoByPromotion();
		if (bonusInfo == null)
		{
			return;
		}

		// 합성 전 쎈놈..
		DTGear prevGearData			= DataManager.GetDTGear(_prevGearDataId);
		DTGear curGearData			= _promotionGear.GetDTGear();

		// 합성 결과
		_ResultGearIcon.spriteName		= curGearData.Icon;
		_ResultRankIcon.spriteName		= ContentsHelper.GetGearRankIcon(curGearData.Rank);
		_ResultEnchantCountLabel.text	= string.Format("+{0}", _promotionGear.GetEnchantCount());

		// 쎈놈
		_PrevGearIcon.spriteName		= prevGearData.Icon;
		// The old icon comes from the data table entry for the saved id, but the old rank comes
		// from the saved _prevGearRank rather than from that table entry.
		_PrevRankIcon.spriteName		= ContentsHelper.GetGearRankIcon(_prevGearRank);
		_PrevEnchantCountLabel.text		= string.Format("+{0}", _prevGearEnchatCount);

		// 합성 보너스 등의 정보는 결과 쪽만
		_promotionInfoHolder.statHolder.SetActive(true);
		// Four slots are filled. A slot whose type is NONE has both of its labels disabled. Both
		// labels are reset to white first, so a bonus tint from an earlier result does not carry
		// over.
		for (int i=0; i<_promotionInfoHolder.statNameLabelList.Length; ++i)
		{
			eStat statType = _promotionGear.GetAddStatType(i);
			if (eStat.NONE == statType)
			{
				_promotionInfoHolder.statNameLabelList[i].enabled = false;
				_promotionInfoHolder.statValueLabelList[i].enabled = false;
			}
			else
			{
				_promotionInfoHolder.statNameLabelList[i].enabled = true;
				_promotionInfoHolder.statValueLabelList[i].enabled = true;
				// 일단 기본색으로
				_promotionInfoHolder.statNameLabelList[i].color = Color.white;
				_promotionInfoHolder.statValueLabelList[i].color = Color.white;

				_promotionInfoHolder.statNameLabelList[i].text = ContentsHelper.GetStatName(statType);

				if (i == 0)
				{
					_promotionInfoHolder.statValueLabelList[i].text = string.Format("+{0}", (int)(_promotionGear.GetAddStatValue(i)));
				}
				else
				{
					// Slot 0 is truncated to an integer, so 12.7 shows as "+12". Sub stats are
					// fractions shown as percents, so 0.035 shows as "+3.5%".
					_promotionInfoHolder.statValueLabelList[i].text = string.Format("+{0:F1}%", _promotionGear.GetAddStatValue(i) * 100);
				}
			}
		}

		// A bonus of zero or less hides the label. A value of 5 shows as "(+5)".
		if (bonusInfo.BonusMainStatValue <= 0.0m)
		{
			_promotionInfoHolder.mainStatBonusLabel.enabled = false;
		}
		else
		{
			_promotionInfoHolder.mainStatBonusLabel.enabled = true;
			_promotionInfoHolder.mainStatBonusLabel.text = string.Format("(+{0})", bonusInfo.BonusMainStatValue);
		}

		for (int i=0; i<bonusInfo.BonusAddStatIndexList.Count; ++i)
		{
			// The entries are slot indices from 0 to 3. This loop must run after the white reset
			// above, or the tint would be overwritten.
			_promotionInfoHolder.statNameLabelList[bonusInfo.BonusAddStatIndexList[i]].color = _BonusColor;
			_promotionInfoHolder.statValueLabelList[bonusInfo.BonusAddStatIndexList[i]].color = _BonusColor;
		}
	}
//------------------------------------------------------------------------------
	public void OnClickCancel()
	{
		StartCoroutine(playCancelPromotion());
	}
//------------------------------------------------------------------------------
	IEnumerator playCancelPromotion()
	{
		showCancelEffect();
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearCancel");
		_promotionGear.RequestPromotionCancel();
		_anim.Play("PromoteCompletePopUp_cancel");
		// The coroutine waits for the full length of the cancel clip, so the owner refresh and the
		// Hide call happen only after the animation ends.
		yield return new WaitForSeconds(_anim["PromoteCompletePopUp_cancel"].length);
		_OwnerPopup.UpdateContents();
		Hide();
	}
//------------------------------------------------------------------------------
	public void OnClickOk()
	{
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearOk");
		// Confirm is requested before Hide, and Hide also returns the effects. The owner is
		// notified last, and it closes its own popup and may play the gear effect.
		_promotionGear.RequestPromotionConfirm();
		Hide();
		_OwnerPopup.OnHidePromotionConfirmPopUp(true, _promotionGear.GetDTGear().GearType);
	}
//------------------------------------------------------------------------------
	void hideOKEffect()
	{
		if (_promoteOkEffect != null)
		{
			_promoteOkEffect.Return();
			// The field is cleared after the effect is returned, so later hide calls do nothing
			// and the same pooled object is never returned twice.
			_promoteOkEffect = null;
		}
	}
//------------------------------------------------------------------------------
	void showOKEffect()
	{
		hideOKEffect();
		_promoteOkEffect = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/effect/gear_promote_complete_ok", _OkEffectNode);
	}
//------------------------------------------------------------------------------
	void hideCancelEffect()
	{
		if (_promoteCancelEffect != null)
		{
			_promoteCancelEffect.Return();
			_promoteCancelEffect = null;
		}
	}
//------------------------------------------------------------------------------
	void showCancelEffect()
	{
		hideCancelEffect();
		// The cancel effect is parented under _CancelEffectNode. It stays alive until Hide runs at
		// the end of the cancel coroutine.
		_promoteCancelEffect = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/effect/gear_promote_complete_cancel", _CancelEffectNode);
	}
#endregion // FUNC
}
