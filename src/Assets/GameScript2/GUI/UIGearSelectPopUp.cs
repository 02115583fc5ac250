/*
 * Popup that lists the owned gear of one gear type for the unit picked in the owner panel. The
 * player can pick an entry, compare it with the gear that unit already wears, and equip or unequip
 * it. Show filters the user's gear into _curGearList, sorts it, builds one UIGearItem widget per
 * entry, and then runs the refresh methods. Clicks and sort buttons change the selected position
 * or the sort order and rerun the same refreshes. _curGearList and _uiGearItemList are parallel by
 * position, and _selectedGearItemIndex is a position into both, so any reorder must reset the
 * selection. Closing plays an animation in a coroutine before the object is deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIGearSelectPopUp : UIBase
{
	/// <summary>
	/// Order applied to _curGearList; None is only the reset value that lets the next sort run, and
	/// it lights no sort button.
	/// </summary>
	public enum SortType
	{
		None,
		Recent,
		Grade,
		Attribute
	}

    /// <summary>
    /// Panel that opened the popup; it supplies the selected unit's data ID on Show and is told to
    /// refresh its contents on close.
    /// </summary>
    public UIMainGearPanel _ownerPanel;

	public Transform _CurGearNode;
	public Transform _CurGearComposeNode;
	public Transform _SelectedGearNode;
	public Transform _SelectedGearComposeNode;
	public GameObject _UIGearItemRes;
	public Animation _PopUpAnim;
	public UILabel _TitleLabel;

	public UIScrollView _ScrollView;
	public UIGrid _Grid;
	public UISprite _UnEquipEnableSprite;
	public UISprite _EquipEnableSprite;

	public UISprite _SortRecentSprite;
	public UISprite _SortGradeSprite;
	public UISprite _SortAttributeSprite;

	/// <summary>
	/// Cached references into one gear card and its stat block, filled by bindGearHolder; each
	/// label array holds four entries, index 0 for the main stat and 1 to 3 for sub stats.
	/// </summary>
	public struct GearHolder
	{
		public GameObject	gearIconHolder;
		public UISprite		gearIcon;
		public UISprite		rankIcon;
		public UILabel		enchantCountLabel;
		public UILabel		AttribueBonusLabel;
		public GameObject	statHolder;
		public UILabel[]	statNameLabelList;
		public UILabel[]	statValueLabelList;
	}

	/// <summary>
	/// Cached icon and two stat lines of the compose item attached to a gear, filled by
	/// bindComposeItemHolder.
	/// </summary>
	public struct ComposeItemHolder
	{
		public UISprite		itemIcon;
		public UILabel[]	statNameLabelList;
		public UILabel[]	statValueLabelList;
	}

	/// <summary>
	/// The cur pair shows the gear the selected unit already wears in the current slot type, and
	/// the selected pair shows the list entry the player picked.
	/// </summary>
	private GearHolder				_curGearHolder;
	private ComposeItemHolder		_curGearComposeHolder;
	private GearHolder				_selectedGearHolder;
	private ComposeItemHolder		_selectedGearComposeHolder;

	private eGearType				_curGearType;
	/// <summary>
	/// Position into _curGearList and _uiGearItemList; -1 means nothing is picked, and every lookup
	/// by this value is range-checked first.
	/// </summary>
	private int						_selectedGearItemIndex;
	private Unit					_selectedUnit;

	/// <summary>
	/// Last sort applied; sortCurGearList does nothing when asked for this same value.
	/// </summary>
	private SortType				_curSortType	= SortType.None;
	/// <summary>
	/// Widget i displays _curGearList[i]; widgets past the list length are left in place but hidden
	/// by updateGearItem.
	/// </summary>
	List<UIGearItem> _uiGearItemList		= new List<UIGearItem>();
	List<Gear> _curGearList				= new List<Gear>();

	/// <summary>
	/// Resolves all holder references once. Every child name looked up in the bind methods must
	/// exist under the assigned nodes, because FindChild returns null and the member access that
	/// follows would throw.
	/// </summary>
	void Awake()
	{
		_selectedUnit	= null;

		bindGearHolder(_CurGearNode, ref _curGearHolder);
		bindGearHolder(_SelectedGearNode, ref _selectedGearHolder);

		bindComposeItemHolder(_CurGearComposeNode, ref _curGearComposeHolder);
		bindComposeItemHolder(_SelectedGearComposeNode, ref _selectedGearComposeHolder);
	}

	private void bindGearHolder(Transform holderNode, ref GearHolder gearHolder)
	{
		// The card node is itself named GearCard and holds a sprite child with the same name, so
		// the lookup runs twice: once from holderNode and once from the card.
		gearHolder.gearIconHolder	= holderNode.FindChild("GearCard").gameObject;
		Transform gearIconNode		= gearHolder.gearIconHolder.transform;
		gearHolder.gearIcon			= gearIconNode.FindChild("GearCard").gameObject.GetComponent<UISprite>();
		gearHolder.rankIcon			= gearIconNode.FindChild("GradeIcon").gameObject.GetComponent<UISprite>();
		gearHolder.enchantCountLabel	= gearIconNode.FindChild("upgradecount").gameObject.GetComponent<UILabel>();
		gearHolder.AttribueBonusLabel	= gearIconNode.FindChild("bonusvalue").gameObject.GetComponent<UILabel>();

		gearHolder.statHolder			= holderNode.FindChild("Stat").gameObject;
		Transform statholderNode		= gearHolder.statHolder.transform;
		// Arrays are sized four to match the loop in updateGearHolder, which asks the gear for
		// stat types 0 to 3 by position.
		gearHolder.statNameLabelList	= new UILabel[4];
		gearHolder.statNameLabelList[0]	= statholderNode.FindChild("MainStatName").GetComponent<UILabel>();
		gearHolder.statNameLabelList[1] = statholderNode.FindChild("SubStatName1").GetComponent<UILabel>();
		gearHolder.statNameLabelList[2] = statholderNode.FindChild("SubStatName2").GetComponent<UILabel>();
		gearHolder.statNameLabelList[3] = statholderNode.FindChild("SubStatName3").GetComponent<UILabel>();

		gearHolder.statValueLabelList	= new UILabel[4];
		gearHolder.statValueLabelList[0] = statholderNode.FindChild("MainStatValue").GetComponent<UILabel>();
		gearHolder.statValueLabelList[1] = statholderNode.FindChild("SubStatValue1").GetComponent<UILabel>();
		gearHolder.statValueLabelList[2] = statholderNode.FindChild("SubStatValue2").GetComponent<UILabel>();
		gearHolder.statValueLabelList[3] = statholderNode.FindChild("SubStatValue3").GetComponent<UILabel>();
	}

	private void bindComposeItemHolder(Transform holderNode, ref ComposeItemHolder composeItemHolder)
	{
		composeItemHolder.itemIcon				= holderNode.FindChild("MonPiece").GetComponent<UISprite>();
		composeItemHolder.statNameLabelList		= new UILabel[2];
		composeItemHolder.statNameLabelList[0]	= holderNode.FindChild("MainStatName1").GetComponent<UILabel>();
		composeItemHolder.statNameLabelList[1]	= holderNode.FindChild("MainStatName2").GetComponent<UILabel>();
		composeItemHolder.statValueLabelList	= new UILabel[2];
		composeItemHolder.statValueLabelList[0] = holderNode.FindChild("MainStatValue1").GetComponent<UILabel>();
		composeItemHolder.statValueLabelList[1] = holderNode.FindChild("MainStatValue2").GetComponent<UILabel>();

	}

	#region iclude public method

	/// <summary>
	/// Rebuilds the whole popup for one gear type: filters, sorts, recreates widgets, sets the
	/// title, then refreshes every display part.
	/// </summary>
	public void Show(eGearType gearType)
	{
		gameObject.SetActive(true);

		_PopUpAnim.Play("gear_select_open");

		SoundManager.Inst.PlaySound("UI_Panel");

		User user					= World.Inst.GetUser();
		_curGearType				= gearType;
		_selectedUnit				= user.GetUnit(_ownerPanel.GetSelectedUnitDataID());
		_selectedGearItemIndex		= -1;
		// Resetting to None is what forces the Recent sort below to run; otherwise, after an
		// earlier Show, the same-type guard in sortCurGearList would skip it.
		_curSortType = SortType.None;

		List<Gear> list = user.GetGearList();
		// Cleared and refilled on every Show, keeping only gear whose table entry has the
		// requested type.
		_curGearList.Clear();

		for (int i = 0; i < list.Count; ++i)
		{
			if( _curGearType == list[i].GetDTGear().GearType)
			{
				_curGearList.Add(list[i]);
			}
		}

		// The sort that follows changes which gear sits at position 0, so this preselection lands
		// on the first sorted entry, not the first owned one.
		if (0 < _curGearList.Count)
		{
			_selectedGearItemIndex		= 0;
		}

		sortCurGearList(SortType.Recent);

		// Widgets are created before the refresh steps because updateGearItemList fills them by
		// position.
		createGearItem();
		
		// Gear types not listed here keep the title text from the previous show.
		switch (gearType)
		{
			case eGearType.Weapon:
				_TitleLabel.text			= DataManager.GetGameText("txt_gear_weapon");
				break;
				
			case eGearType.Summon:
				_TitleLabel.text			= DataManager.GetGameText("txt_gear_sumon");
				break;
				
			case eGearType.Rune:
				_TitleLabel.text			= DataManager.GetGameText("txt_gear_rune");
				break;
				
			case eGearType.Pet:
				_TitleLabel.text			= DataManager.GetGameText("txt_gear_ming"); 
				break;
		}

		updateGearItemList();
		updateBtn();
		updateGearHolder();
		updateSortBtn();

		// Scrolls back to the start and asks the grid to lay out the new children on its next
		// update.
		_ScrollView.ResetPosition();
		_Grid.repositionNow			= true;
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	#endregion

	#region include private method
	/// <summary>
	/// Sorts _curGearList in place with one of the comparers below and records the order; for None
	/// it only records the type.
	/// </summary>
	private void sortCurGearList(SortType sortType)
	{
		if (_curSortType == sortType)
		{
			return;
		}

		switch (sortType)
		{
			case SortType.Recent:
				_curGearList.Sort(SortGearByRecent);
			break;

			case SortType.Grade:
				_curGearList.Sort(SortGearByGrade);
			break;

			case SortType.Attribute:
				_curGearList.Sort(SortGearByAttribute);
			break;
		}

		_curSortType = sortType;
	}
	
	/// <summary>
	/// Destroys the old widgets and adds one per list entry. When the list is empty it returns
	/// before destroying, so widgets from an earlier Show stay alive; updateGearItem then hides
	/// them because their index is past the list end.
	/// </summary>
	private void createGearItem()
	{
		if(_curGearList == null || _curGearList.Count <= 0)
		{
			return;
		}

		for (int i = 0; i < _uiGearItemList.Count; i++)
		{
			Destroy(_uiGearItemList[i].gameObject);
		}

		_uiGearItemList.Clear();

		for(int i = 0; i < _curGearList.Count; ++i)
		{
			UIGearItem uiGearItem 		= NGUITools.AddChild(_Grid.gameObject, _UIGearItemRes).GetComponent<UIGearItem>();
			// The name is the 1-based position padded to two digits: i = 0 gives "01" and i = 11
			// gives "12".
			uiGearItem.gameObject.name 	= string.Format("{0:D2}", i + 1);
			
			// Routes the widget's click and hold events back to this popup and ties the widget to
			// the scroll view's panel.
			uiGearItem.gameObject.GetComponent<UIAction>().SetParentBase(this);
			uiGearItem.gameObject.GetComponent<UIAction>().panel = _ScrollView.panel;
			
			_uiGearItemList.Add(uiGearItem);
		}
	}

	private void updateGearItemList()
	{
		if(_uiGearItemList == null || _curGearList == null)
			return;

		for(int i = 0; i < _uiGearItemList.Count; ++i)
		{
			updateGearItem(i);
		}
	}

	/// <summary>
	/// Fills widget index from _curGearList[index]: icon, rank, enchant count, attribute bonus,
	/// equip marks, selection highlight and new-item mark.
	/// </summary>
	private void updateGearItem(int index)
	{
		if(_uiGearItemList == null || _curGearList == null)
			return;
		
		if(_uiGearItemList.Count <= index)
			return;
		
		if(_curGearList.Count <= index)
		{
			_uiGearItemList[index].gameObject.SetActive(false);
			return;
		}

		// User data is read for each widget, so the acquire list is fetched again for every index.
		User user 				= World.Inst.GetUser();
		List<long> acquireIdList = user.GetAcquireNewGearList();
		
		DTGear dtGear				= _curGearList[index].GetDTGear();

		_uiGearItemList[index]._Icon.spriteName			= dtGear.Icon;
		_uiGearItemList[index]._RankIcon.spriteName		= ContentsHelper.GetGearRankIcon(dtGear.Rank);
		_uiGearItemList[index]._EnchantCountLabel.text	= string.Format("+{0}", _curGearList[index].GetEnchantCount());

		// The bonus label shows only for a positive percent, so 15 becomes "+15%"; zero or less
		// hides it.
		if (0 < _selectedUnit.GetGearBonusPercent(dtGear))
		{
			_uiGearItemList[index]._AttribueBonusLabel.enabled = true;
			_uiGearItemList[index]._AttribueBonusLabel.text = string.Format("+{0}%", _selectedUnit.GetGearBonusPercent(dtGear));
		}
		else
		{
			_uiGearItemList[index]._AttribueBonusLabel.enabled = false;
		}

		// The own-equip mark needs a positive equip ID equal to the selected unit's data ID.
		if( 0 < _curGearList[index].GetEquipUnitDataId() && _selectedUnit.GetDataID() == _curGearList[index].GetEquipUnitDataId()) 
		{
			_uiGearItemList[index]._EquipedImgHolder.SetActive(true);
		}
		else 
		{
			_uiGearItemList[index]._EquipedImgHolder.SetActive(false);
		}

		// This mark turns on for any positive equip ID, so gear worn by the selected unit shows
		// both marks at once.
		_uiGearItemList[index]._OtherEquipedImgHolder.SetActive(0 < _curGearList[index].GetEquipUnitDataId());		
		_uiGearItemList[index]._SelectedImgHolder.SetActive( _selectedGearItemIndex == index );

		// The new mark follows the user's list of newly acquired gear IDs.
		if(acquireIdList.Contains(_curGearList[index].GetID()))
			_uiGearItemList[index]._NewImgHolder.SetActive(true);
		else
			_uiGearItemList[index]._NewImgHolder.SetActive(false);

	}

	/// <summary>
	/// Fills two comparison cards: the gear the selected unit wears in _curGearType, and the picked
	/// list entry. A card is hidden and its compose lines are blanked when it has no gear;
	/// otherwise it shows icon, rank, enchant, bonus, stats and compose item.
	/// </summary>
	private void updateGearHolder()
	{
		if(_uiGearItemList == null || _curGearList == null)
			return;

		Gear curGear				= _selectedUnit.GetEquipGear(_curGearType);
		if (curGear == null)
		{
			_curGearHolder.gearIconHolder.SetActive(false);
			
			_curGearHolder.statHolder.SetActive(false);

			_curGearComposeHolder.itemIcon.enabled = false;
			_curGearComposeHolder.statNameLabelList[0].text	= string.Empty;
			_curGearComposeHolder.statValueLabelList[0].text = string.Empty;
			_curGearComposeHolder.statNameLabelList[1].text	= string.Empty;
			_curGearComposeHolder.statValueLabelList[1].text = string.Empty;
		}
		else
		{
			_curGearHolder.gearIconHolder.SetActive(true);
			DTGear curDtGear					= curGear.GetDTGear();
			_curGearHolder.gearIcon.spriteName	= curDtGear.Icon;
			_curGearHolder.rankIcon.spriteName	= ContentsHelper.GetGearRankIcon(curDtGear.Rank);
			_curGearHolder.enchantCountLabel.text	= string.Format("+{0}", curGear.GetEnchantCount());
			if (0 < _selectedUnit.GetGearBonusPercent(curDtGear))
			{
				_curGearHolder.AttribueBonusLabel.enabled = true;
				_curGearHolder.AttribueBonusLabel.text	  = string.Format("+{0}%", _selectedUnit.GetGearBonusPercent(curDtGear));
			}
			else
			{
				_curGearHolder.AttribueBonusLabel.enabled = false;
			}

			_curGearHolder.statHolder.SetActive(true);

			// A stat slot with type NONE hides both of its labels, so gear with fewer sub stats
			// shows fewer lines.
			for (int i = 0; i < _curGearHolder.statNameLabelList.Length; ++i)
			{
				eStat statType = curGear.GetAddStatType(i);
				if (statType == eStat.NONE)
				{
					_curGearHolder.statNameLabelList[i].enabled	= false;
					_curGearHolder.statValueLabelList[i].enabled = false;
				}
				else
				{
					_curGearHolder.statNameLabelList[i].enabled	= true;
					_curGearHolder.statValueLabelList[i].enabled = true;
					_curGearHolder.statNameLabelList[i].text	= ContentsHelper.GetStatName(statType);
					// Slot 0 is shown as a truncated whole number, so 12.7 becomes "+12"; the
					// other slots are fractions shown as a percent with one decimal, so 0.125
					// becomes "+12.5%".
					if (i == 0)
					{
						_curGearHolder.statValueLabelList[i].text = string.Format("+{0}", (int)curGear.GetAddStatValue(i));
					}
					else
					{
						_curGearHolder.statValueLabelList[i].text = string.Format("+{0:F1}%", curGear.GetAddStatValue(i) * 100);
					}
				}
			}

			// A compose item ID of zero or less means nothing is attached, so the icon is hidden
			// and both lines are cleared.
			int composeId = curGear.GetEquipComposeItemID();
			if (composeId <= 0)
			{
				_curGearComposeHolder.itemIcon.enabled = false;
				_curGearComposeHolder.statNameLabelList[0].text	= string.Empty;
				_curGearComposeHolder.statValueLabelList[0].text = string.Empty;
				_curGearComposeHolder.statNameLabelList[1].text	= string.Empty;
				_curGearComposeHolder.statValueLabelList[1].text = string.Empty;
			}
			else
			{
				DTItem dtItem			= DataManager.GetDTItem(composeId);
				// The item row points to a compose row with up to two main stats; each line is
				// shown only when its stat is set and its value is positive.
				DTGearCompose dtGearCompose	= DataManager.GetDTGearCompose(dtItem.GearCompose);

				_curGearComposeHolder.itemIcon.enabled = true;
				_curGearComposeHolder.itemIcon.spriteName = dtItem.Icon;
				if (eStat.NONE != dtGearCompose.MainStat1 && 0 < dtGearCompose.MainStatValue1)
				{
					_curGearComposeHolder.statNameLabelList[0].text	= ContentsHelper.GetStatName(dtGearCompose.MainStat1);
					_curGearComposeHolder.statValueLabelList[0].text = string.Format("+{0}", dtGearCompose.MainStatValue1);
				}
				else
				{
					_curGearComposeHolder.statNameLabelList[0].text	= string.Empty;
					_curGearComposeHolder.statValueLabelList[0].text = string.Empty;
				}

				if (eStat.NONE != dtGearCompose.MainStat2 && 0 < dtGearCompose.MainStatValue2 )
				{
					_curGearComposeHolder.statNameLabelList[1].text	= ContentsHelper.GetStatName(dtGearCompose.MainStat2);
					_curGearComposeHolder.statValueLabelList[1].text = string.Format("+{0}", dtGearCompose.MainStatValue2);
				}
				else
				{
					_curGearComposeHolder.statNameLabelList[1].text	= string.Empty;
					_curGearComposeHolder.statValueLabelList[1].text = string.Empty;
				}
			}

		}
		
		// The picked entry is read through the range check, so an index of -1 or one past the list
		// end leaves this card hidden.
		Gear selectedGear = null;
		if (0 <= _selectedGearItemIndex && _selectedGearItemIndex < _curGearList.Count)
		{
			selectedGear = _curGearList[_selectedGearItemIndex];
		}
		
		if( selectedGear == null)
		{
			_selectedGearHolder.gearIconHolder.SetActive(false);
			
			_selectedGearHolder.statHolder.SetActive(false);

			_selectedGearComposeHolder.itemIcon.enabled = false;
			_selectedGearComposeHolder.statNameLabelList[0].text	= string.Empty;
			_selectedGearComposeHolder.statValueLabelList[0].text = string.Empty;
			_selectedGearComposeHolder.statNameLabelList[1].text	= string.Empty;
			_selectedGearComposeHolder.statValueLabelList[1].text = string.Empty;		
		}
		else
		{
			_selectedGearHolder.gearIconHolder.SetActive(true);
			DTGear selectedDtGear					= selectedGear.GetDTGear();
			_selectedGearHolder.gearIcon.spriteName	= selectedDtGear.Icon;
			_selectedGearHolder.rankIcon.spriteName	= ContentsHelper.GetGearRankIcon(selectedDtGear.Rank);
			_selectedGearHolder.enchantCountLabel.text	= string.Format("+{0}", selectedGear.GetEnchantCount());
			if (0 < _selectedUnit.GetGearBonusPercent(selectedDtGear))
			{
				_selectedGearHolder.AttribueBonusLabel.enabled = true;
				_selectedGearHolder.AttribueBonusLabel.text	  = string.Format("+{0}%", _selectedUnit.GetGearBonusPercent(selectedDtGear));
			}
			else
			{
				_selectedGearHolder.AttribueBonusLabel.enabled = false;
			}

			_selectedGearHolder.statHolder.SetActive(true);
			
			// Same formatting as the worn card: slot 0 as a whole number, slots 1 to 3 as a
			// percent.
			for (int i = 0; i < _selectedGearHolder.statNameLabelList.Length; ++i)
			{
				eStat statType = selectedGear.GetAddStatType(i);
				if (statType == eStat.NONE)
				{
					_selectedGearHolder.statNameLabelList[i].enabled = false;
					_selectedGearHolder.statValueLabelList[i].enabled = false;
				}
				else
				{
					_selectedGearHolder.statNameLabelList[i].enabled = true;
					_selectedGearHolder.statValueLabelList[i].enabled = true;

					_selectedGearHolder.statNameLabelList[i].text  = ContentsHelper.GetStatName(statType);
					if (i == 0)
					{
						_selectedGearHolder.statValueLabelList[i].text = string.Format("+{0}", (int)selectedGear.GetAddStatValue(i));
					}
					else
					{
						_selectedGearHolder.statValueLabelList[i].text = string.Format("+{0:F1}%", selectedGear.GetAddStatValue(i) * 100 );
					}
				}
			}

			int composeId = selectedGear.GetEquipComposeItemID();
			if (composeId <= 0)
			{
				_selectedGearComposeHolder.itemIcon.enabled = false;
				_selectedGearComposeHolder.statNameLabelList[0].text	= string.Empty;
				_selectedGearComposeHolder.statValueLabelList[0].text = string.Empty;
				_selectedGearComposeHolder.statNameLabelList[1].text	= string.Empty;
				_selectedGearComposeHolder.statValueLabelList[1].text = string.Empty;
			}
			else
			{
				DTItem dtItem			= DataManager.GetDTItem(composeId);
				DTGearCompose dtGearCompose	= DataManager.GetDTGearCompose(dtItem.GearCompose);

				_selectedGearComposeHolder.itemIcon.enabled = true;
				_selectedGearComposeHolder.itemIcon.spriteName = dtItem.Icon;
				if (eStat.NONE != dtGearCompose.MainStat1 && 0 < dtGearCompose.MainStatValue1)
				{
					_selectedGearComposeHolder.statNameLabelList[0].text	= ContentsHelper.GetStatName(dtGearCompose.MainStat1);
					_selectedGearComposeHolder.statValueLabelList[0].text = string.Format("+{0}", dtGearCompose.MainStatValue1);
				}
				else
				{
					_selectedGearComposeHolder.statNameLabelList[0].text	= string.Empty;
					_selectedGearComposeHolder.statValueLabelList[0].text = string.Empty;
				}

				if (eStat.NONE != dtGearCompose.MainStat2 && 0 < dtGearCompose.MainStatValue2 )
				{
					_selectedGearComposeHolder.statNameLabelList[1].text	= ContentsHelper.GetStatName(dtGearCompose.MainStat2);
					_selectedGearComposeHolder.statValueLabelList[1].text = string.Format("+{0}", dtGearCompose.MainStatValue2);
				}
				else
				{
					_selectedGearComposeHolder.statNameLabelList[1].text	= string.Empty;
					_selectedGearComposeHolder.statValueLabelList[1].text = string.Empty;
				}
			}

		}
	}

	/// <summary>
	/// Shows at most one of the two action buttons. Unworn gear gets equip, gear worn by the
	/// selected unit gets unequip, and no pick or gear worn by another unit gets neither.
	/// </summary>
	private void updateBtn()
	{
		if(_uiGearItemList == null || _curGearList == null)
			return;
			
		Gear selectedGear = null;
		if (0 <= _selectedGearItemIndex && _selectedGearItemIndex < _curGearList.Count)
		{
			selectedGear = _curGearList[_selectedGearItemIndex];
		}
		if (selectedGear == null )
		{
			_UnEquipEnableSprite.gameObject.SetActive(false);
			_EquipEnableSprite.gameObject.SetActive(false);
			return;
		}

		// An equip ID of zero or less means no unit wears this gear.
		if(selectedGear.GetEquipUnitDataId() <= 0)
		{
			_UnEquipEnableSprite.gameObject.SetActive(false);
			_EquipEnableSprite.gameObject.SetActive(true);
		}
		else if( _selectedUnit.GetDataID() == selectedGear.GetEquipUnitDataId() )
		{
			_UnEquipEnableSprite.gameObject.SetActive(true);
			_EquipEnableSprite.gameObject.SetActive(false);
		}
		else
		{
			_UnEquipEnableSprite.gameObject.SetActive(false);
			_EquipEnableSprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Greys all three sort buttons, then whitens the active one; with None all three stay grey.
	/// </summary>
	private void updateSortBtn()
	{
		_SortRecentSprite.color = Color.gray;
		_SortGradeSprite.color = Color.gray;
		_SortAttributeSprite.color = Color.gray;

		switch (_curSortType)
		{
			case SortType.Recent:
				_SortRecentSprite.color = Color.white;
			break;
			
			case SortType.Grade:
				_SortGradeSprite.color = Color.white;
			break;
			
			case SortType.Attribute:
				_SortAttributeSprite.color = Color.white;
			break;
		}
	}


	/// <summary>
	/// Changing the pick only redraws; the list order and the widgets stay as they are.
	/// </summary>
	private void selectGearItem(int index)
	{
		_selectedGearItemIndex = index;

		updateGearItemList();
		updateBtn();
		updateGearHolder();
	}

	/// <summary>
	/// Re-sorting moves gear to new positions, so the pick is cleared to -1 rather than left
	/// pointing at whatever gear lands at the old index. The action buttons and the selected card
	/// are then hidden.
	/// </summary>
	private void selectGearSort(SortType  sorType)
	{		
		if(_curSortType == sorType)
		{
			return;
		}

		_selectedGearItemIndex = -1;
		sortCurGearList(sorType);

		updateGearItemList();
		updateGearHolder();
		updateBtn();
		updateSortBtn();
	}
	
	#endregion

	#region Event
	public void OnClickSortRencent()
	{
		selectGearSort(SortType.Recent);
	}

	public void OnClickSortGrade()
	{
		selectGearSort(SortType.Grade);
	}
		
	public void OnClickSortAttribute()
	{
		selectGearSort(SortType.Attribute);
	}

	/// <summary>
	/// Finds the clicked widget by comparing game objects and selects its position; a parameter
	/// that is not a UIAction is ignored.
	/// </summary>
	public void OnClickGearItem(object objParam)
	{
		UIAction objAction			= objParam as UIAction;
		if(null == objAction)
		{
			return;
		}
		
		for(int i = 0; i < _uiGearItemList.Count; ++i)
		{
			if(_uiGearItemList[i].gameObject == objAction.gameObject)
			{
				selectGearItem(i);
				Log.Debug(LogModule.Gear, "OnClickGearItem Index:{0}", i);
				break;
			}
		}
	}

	/// <summary>
	/// Shows the tooltip for the held widget's gear; the position check skips leftover widgets past
	/// the end of the list.
	/// </summary>
	public void OnHoldGearIcon(UIAction uiAction)
	{
		for (int i = 0; i < _uiGearItemList.Count; ++i)
		{
			if (_uiGearItemList[i].gameObject == uiAction.gameObject)
			{
				if (i < _curGearList.Count)
				{
					UIGearTooltip.Show(_uiGearItemList[i]._Icon, _curGearList[i]);
				}
				break;
			}
		}
	}
	
	public void OnHoldOutGearIcon(UIAction uiAction)
	{
		UIGearTooltip.Hide();
	}

	/// <summary>
	/// Sends the equip request for the picked gear, redraws, then closes the popup.
	/// </summary>
	public void OnClickEquipGear()
	{
		if (_uiGearItemList == null || _curGearList == null)
			return;


		Gear selectedGear = null;
		if (0 <= _selectedGearItemIndex && _selectedGearItemIndex < _curGearList.Count)
		{
			selectedGear = _curGearList[_selectedGearItemIndex];
		}
		if (selectedGear == null)
			return;

		_selectedUnit.RequestEquipGear(selectedGear.GetID());

		updateBtn();
		updateGearItemList();
		updateGearHolder();

		OnClickHide();
	}
	
	/// <summary>
	/// Works like equip but keeps the popup open and plays the removal sound.
	/// </summary>
	public void OnClickUnEquipGear()
	{
		if (_uiGearItemList == null || _curGearList == null)
			return;
		
		Gear selectedGear = null;
		if (0 <= _selectedGearItemIndex && _selectedGearItemIndex < _curGearList.Count)
		{
			selectedGear = _curGearList[_selectedGearItemIndex];
		}
		if (selectedGear == null)
			return;

		_selectedUnit.RequestUnEquipGear(selectedGear.GetID());

		SoundManager.Inst.PlaySound("UI_GearRemove");

		updateBtn();
		updateGearItemList();
		updateGearHolder();
	}
	
	/// <summary>
	/// Comparer for Recent. For example, if the unit wears gear with ID 9 and two unworn pieces
	/// have IDs 5 and 3, the order is 9, 3, 5.
	/// </summary>
	public int SortGearByRecent(Gear lhs, Gear rhs)
	{
		// 1. 세팅되어있는것이 우선함.

		if (_selectedUnit.GetDataID() == lhs.GetEquipUnitDataId())
		{
			if( _selectedUnit.GetDataID() != rhs.GetEquipUnitDataId() )
			{
				return -1;
			}
		}
		else if( _selectedUnit.GetDataID() == rhs.GetEquipUnitDataId())
		{
			return 1;
		}


		// 2. 정렬이 같으면, index순으로 정렬.
		if (lhs.GetID() < rhs.GetID())
		{
			return -1;
		}
		else if (lhs.GetID() > rhs.GetID())
		{
			return 1;
		}


		// 3. index까지 같으면, 단위별로.
		if (lhs.GetDataID() < rhs.GetDataID())
		{
			return -1;
		}
		else if (lhs.GetDataID() > rhs.GetDataID())
		{
			return 1;
		}
		


		// 4.  모든것이 같음.
		return 0;
	}
	
	/// <summary>
	/// Comparer for Attribute: gear worn by the selected unit first, then ascending DTGear
	/// Attribute, then ascending GetDataID; it returns 0 only when all three keys match.
	/// </summary>
	public int SortGearByAttribute(Gear lhs, Gear rhs)
	{
		// 1. 세팅되어있는것이 우선함.
		if (0 < lhs.GetEquipUnitDataId() && _selectedUnit.GetDataID() == lhs.GetEquipUnitDataId())
		{
			if (!(0 < rhs.GetEquipUnitDataId() && _selectedUnit.GetDataID() == rhs.GetEquipUnitDataId()))
			{
				return -1;
			}
		}
		else if (0 < rhs.GetEquipUnitDataId() && _selectedUnit.GetDataID() == rhs.GetEquipUnitDataId())
		{
			return 1;
		}


		// 2. 속성순으로.
		if (lhs.GetDTGear().Attribute < rhs.GetDTGear().Attribute)
		{
			return -1;
		}
		else if (lhs.GetDTGear().Attribute > rhs.GetDTGear().Attribute)
		{
			return 1;
		}


		// 3. 속성이 같으면 ResourceID
		if (lhs.GetDataID() < rhs.GetDataID())
		{
			return -1;
		}
		else if (lhs.GetDataID() > rhs.GetDataID())
		{
			return 1;
		}


		// 4.  모든것이 같음.
		return 0;
	}
	
	/// <summary>
	/// Comparer for Grade: the same first and last keys as the attribute comparer, with ascending
	/// DTGear Rank in between, so lower rank values come first.
	/// </summary>
	public int SortGearByGrade(Gear lhs, Gear rhs)
	{
		// 1. 세팅되어있는것이 우선함.
		if (0 < lhs.GetEquipUnitDataId() && _selectedUnit.GetDataID() == lhs.GetEquipUnitDataId())
		{
			if (!(0 < rhs.GetEquipUnitDataId() && _selectedUnit.GetDataID() == rhs.GetEquipUnitDataId()))
			{
				return -1;
			}
		}
		else if (0 < rhs.GetEquipUnitDataId() && _selectedUnit.GetDataID() == rhs.GetEquipUnitDataId())
		{
			return 1;
		}


		// 2. 등급순으로.
		if (lhs.GetDTGear().Rank < rhs.GetDTGear().Rank)
		{
			return -1;
		}
		else if (lhs.GetDTGear().Rank > rhs.GetDTGear().Rank)
		{
			return 1;
		}


		// 3. 등급이 같으면 ResourceID
		if (lhs.GetDataID() < rhs.GetDataID())
		{
			return -1;
		}
		else if (lhs.GetDataID() > rhs.GetDataID())
		{
			return 1;
		}


		// 4.  모든것이 같음.
		return 0;
	}

	/// <summary>
	/// Starts the close coroutine by name and refreshes the owner panel at once; the refresh does
	/// not wait for the animation to end.
	/// </summary>
	public void OnClickHide()
	{
		StartCoroutine ("ClosePopUp");

		_ownerPanel.UpdateContents();
	}

	/// <summary>
	/// Plays the close clip and waits for its length before deactivating; with no Animation
	/// component it deactivates right away. The clip must exist on the component, because its state
	/// is read by name to get the length.
	/// </summary>
	public IEnumerator ClosePopUp()
	{
		if (_PopUpAnim != null)	
		{
			_PopUpAnim.Play ("gear_select_close");
			yield return new WaitForSeconds (_PopUpAnim["gear_select_close"].length);
		}
		
		Hide ();
	}
	#endregion

}
