/*
 * Lets the player pick unequipped gear and sell or disassemble it in bulk. Show and refresh clear
 * the selection, rebuild the gear list sorted by ID and recreate one item widget per gear, then
 * draw the widgets and totals. The widget list and gear list stay matched by index, which is how a
 * click finds its gear. Selection is held as gear IDs. After a sell or disassemble, the owner
 * panel and the main panel's user info are updated too.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> 장비 인벤 정리 팝업 : 장착하지 않은 장비를 골라 판매 / 분해 </summary>
public class UIGearOptionPopUp : UIBase
{
	public UIMainGearPanel _ownerPanel;

	public GameObject _UIGearItemRes;
	public Animation _PopUpAnim;
	public UIScrollView _ScrollView;
	public UIGrid _Grid;

	public UILabel _GearCountLabel;			// 보유 장비 / 인벤 슬롯
	public UILabel _SelectCountLabel;		// 선택 개수
	public UILabel _SellGoldLabel;			// 판매 금액 합
	public UILabel _DisassembleGoldLabel;	// 분해 비용 합

	public GameObject _DisassembleEffectRes;	// UIGearDisassembleEffect
	public Transform _DisassembleEffectTarget;	// 정수 표시 위치

	List<UIGearItem> _uiGearItemList = new List<UIGearItem>();
	List<Gear> _curGearList = new List<Gear>();
	/// <summary>
	/// Gear IDs of the picked items; the highlights and gold totals are all computed from this
	/// list.
	/// </summary>
	List<long> _selectedGearIdList = new List<long>();

	#region public method

	public void Show()
	{
		gameObject.SetActive(true);

		if (null != _PopUpAnim)
		{
			_PopUpAnim.Play();
		}

		SoundManager.Inst.PlaySound("UI_Panel");

		_selectedGearIdList.Clear();

		updateCurGearList();
		createGearItem();
		updateGearItemList();
		updateLabel();

		_ScrollView.ResetPosition();
		_Grid.repositionNow = true;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	#endregion

	#region private method

	// 장착하지 않은 장비만, 획득순
	private void updateCurGearList()
	{
		User user = World.Inst.GetUser();
		List<Gear> list = user.GetGearList();

		_curGearList.Clear();
		for (int i = 0; i < list.Count; ++i)
		{
			// Gear with an equip unit data ID of 0 or less counts as not equipped.
			if (list[i].GetEquipUnitDataId() <= 0)
			{
				_curGearList.Add(list[i]);
			}
		}

		_curGearList.Sort((lhs, rhs) => lhs.GetID().CompareTo(rhs.GetID()));
	}

	private void createGearItem()
	{
		for (int i = 0; i < _uiGearItemList.Count; i++)
		{
			// Old widgets are destroyed rather than reused, so after this call the widget count
			// equals the gear count.
			Destroy(_uiGearItemList[i].gameObject);
		}

		_uiGearItemList.Clear();

		for (int i = 0; i < _curGearList.Count; ++i)
		{
			UIGearItem uiGearItem		= NGUITools.AddChild(_Grid.gameObject, _UIGearItemRes).GetComponent<UIGearItem>();
			// Names are two-digit indexes; for example, the first item is 01 and the twelfth is
			// 12.
			uiGearItem.gameObject.name	= string.Format("{0:D2}", i + 1);

			uiGearItem.gameObject.GetComponent<UIAction>().SetParentBase(this);
			uiGearItem.gameObject.GetComponent<UIAction>().panel = _ScrollView.panel;

			_uiGearItemList.Add(uiGearItem);
		}
	}

	private void updateGearItemList()
	{
		for (int i = 0; i < _uiGearItemList.Count; ++i)
		{
			if (_curGearList.Count <= i)
			{
				_uiGearItemList[i].gameObject.SetActive(false);
				continue;
			}

			Gear gear = _curGearList[i];
			DTGear dtGear = gear.GetDTGear();

			_uiGearItemList[i]._Icon.spriteName			= dtGear.Icon;
			_uiGearItemList[i]._RankIcon.spriteName		= ContentsHelper.GetGearRankIcon(dtGear.Rank);
			_uiGearItemList[i]._EnchantCountLabel.text	= string.Format("+{0}", gear.GetEnchantCount());
			_uiGearItemList[i]._AttribueBonusLabel.enabled = false;
			_uiGearItemList[i]._EquipedImgHolder.SetActive(false);
			_uiGearItemList[i]._OtherEquipedImgHolder.SetActive(false);
			_uiGearItemList[i]._NewImgHolder.SetActive(false);
			// The highlight follows the selected IDs, so toggling one item only needs this redraw.
			_uiGearItemList[i]._SelectedImgHolder.SetActive(_selectedGearIdList.Contains(gear.GetID()));
		}
	}

	private int getSellGold()
	{
		User user = World.Inst.GetUser();
		int gold = 0;
		for (int i = 0; i < _selectedGearIdList.Count; ++i)
		{
			Gear gear = user.GetGear(_selectedGearIdList[i]);
			if (null != gear)
				gold += gear.GetDTGear().SellPrice;
		}
		return gold;
	}

	private int getDisassembleGold()
	{
		User user = World.Inst.GetUser();
		int gold = 0;
		for (int i = 0; i < _selectedGearIdList.Count; ++i)
		{
			Gear gear = user.GetGear(_selectedGearIdList[i]);
			if (null == gear)
				continue;

			DTGear dtGear = gear.GetDTGear();
			// The cost comes from the table row for the gear's rank, attribute and enchant count.
			// A missing row or a missing gear adds nothing.
			DTGearDisassemble dtGearDisassemble = DataManager.GetDTGearDisassemble(dtGear.Rank, dtGear.Attribute, gear.GetEnchantCount());
			if (null != dtGearDisassemble)
				gold += dtGearDisassemble.NeedGold;
		}
		return gold;
	}

	private void updateLabel()
	{
		User user = World.Inst.GetUser();

		// Counts all of the user's gear, equipped gear included, against the inventory slots.
		_GearCountLabel.text		= string.Format("{0}/{1}", user.GetGearList().Count, user.GetGearInventorySlotCount());
		_SelectCountLabel.text		= _selectedGearIdList.Count.ToString();
		_SellGoldLabel.text			= getSellGold().ToString();
		_DisassembleGoldLabel.text	= getDisassembleGold().ToString();
	}

	private void playDisassembleEffect()
	{
		if (null == _DisassembleEffectRes || null == _DisassembleEffectTarget)
			return;

		for (int i = 0; i < _uiGearItemList.Count && i < _curGearList.Count; ++i)
		{
			if (false == _selectedGearIdList.Contains(_curGearList[i].GetID()))
				continue;

			GameObject effectObj = NGUITools.AddChild(gameObject, _DisassembleEffectRes);
			UIGearDisassembleEffect effect = effectObj.GetComponent<UIGearDisassembleEffect>();
			float lifeTime = 1.0f;
			if (null != effect)
			{
				effect.Init(_uiGearItemList[i].transform.position, _DisassembleEffectTarget.position);
				lifeTime = effect._MoveDuration;
			}
			// Without an effect component, the clone is removed after 1 second; otherwise it is
			// removed after its move duration.
			Destroy(effectObj, lifeTime);
		}
	}

	private void refresh()
	{
		_selectedGearIdList.Clear();

		updateCurGearList();
		createGearItem();
		updateGearItemList();
		updateLabel();

		_Grid.repositionNow = true;

		if (null != _ownerPanel)
			_ownerPanel.UpdateContents();
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
	}

	#endregion

	#region Event

	public void OnClickGearItem(object objParam)
	{
		UIAction objAction = objParam as UIAction;
		if (null == objAction)
			return;

		for (int i = 0; i < _uiGearItemList.Count && i < _curGearList.Count; ++i)
		{
			// The widget's index is used directly in the gear list, which relies on both lists
			// being built in the same order.
			if (_uiGearItemList[i].gameObject == objAction.gameObject)
			{
				long gearId = _curGearList[i].GetID();
				if (_selectedGearIdList.Contains(gearId))
					_selectedGearIdList.Remove(gearId);
				else
					_selectedGearIdList.Add(gearId);

				updateGearItemList();
				updateLabel();
				break;
			}
		}
	}

	public void OnClickSell()
	{
		if (_selectedGearIdList.Count <= 0)
			return;

		User user = World.Inst.GetUser();
		// If the request returns false, the selection and the list are left as they are.
		if (false == user.RequestGearSell(_selectedGearIdList))
			return;

		SoundManager.Inst.PlaySound("UI_Get_Gold");

		refresh();
	}

	public void OnClickDisassemble()
	{
		if (_selectedGearIdList.Count <= 0)
			return;

		User user = World.Inst.GetUser();
		// Checked first, so a lack of gold shows the notice instead of calling the request.
		if (user.Gold < getDisassembleGold())
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
			return;
		}

		if (false == user.RequestGearDisassemble(_selectedGearIdList))
			return;

		// Must run before refresh, which clears the selection and destroys the widgets whose
		// positions the effects start from.
		playDisassembleEffect();

		refresh();
	}

	public void OnClickHide()
	{
		Hide();

		// Closing also updates the owner panel.
		if (null != _ownerPanel)
			_ownerPanel.UpdateContents();
	}

	#endregion
}
