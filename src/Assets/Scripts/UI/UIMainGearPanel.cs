/*
 * Shows the gear equipped on one selected unit in four fixed slots, a five-slot scrolling strip of
 * the user's units, the five essence counts and a model of the selected unit, and sends button
 * presses to the gear popups. Awake binds the slot widgets once by child name. Open, unit clicks
 * and UpdateContents then redraw everything from the user data through the update methods. The
 * selected unit's data ID and the strip offset _moveUnitIndex are the shared state that every
 * redraw reads. Slot positions map to gear types through getGearTypeByIndex, so the slot order in
 * Awake must match that mapping.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMainGearPanel : UIBasePanel 
{

	/// <summary>
	/// One entry per gear slot; the array index is the slot position that getGearTypeByIndex turns
	/// into a gear type.
	/// </summary>
	private GearHolder[] _gearHolderList = new GearHolder[MAX_GEAR_COUNT];
	/// <summary>
	/// Fixed row of unit slots; slot i shows the unit at position i plus _moveUnitIndex in the
	/// user's list.
	/// </summary>
	private UnitHolder[] _unitHolderList = new UnitHolder[MAX_UNIT_COUNT];
	public Transform _GearNode;
	public Transform _UnitNode;
	public Transform _SelectedUnitPrefabNode;
	
	public UILabel _EssenceFireLabel;
	public UILabel _EssenceWaterLabel;
	public UILabel _EssenceWoodLabel;
	public UILabel _EssenceMetalLabel;
	public UILabel _EssenceEarthLabel;
	
	public UIGearSelectPopUp _UIGearSelectPopUp;
	public UIGearEnchantPopUp _UIGearEnchantPopUp;
	public UIGearPromotionPopUp _UIGearPromotionPopUp;
	public UIGearComposePopUp _UIGearComposePopUp;
	public UIGearOptionPopUp _UIGearOptionPopUp;
	
	
	public const int MAX_GEAR_COUNT = 4;
	public const int MAX_UNIT_COUNT = 5;
	
	
	/// <summary>
	/// Data ID of the unit whose gear and model are shown; it picks the highlighted unit slot and
	/// the gear that every click handler reads.
	/// </summary>
	private int _selectecdUnitDataId;
	/// <summary>
	/// Model instance under _SelectedUnitPrefabNode; it is destroyed and replaced each time
	/// updateSelectedUnitPrefab runs.
	/// </summary>
	private GameObject _selectedUnitPrefab;
	
	/// <summary>
	/// Position in the user's unit list of the unit shown in the first slot, kept between 0 and the
	/// list count minus MAX_UNIT_COUNT by the scroll handlers.
	/// </summary>
	private int _moveUnitIndex;
	
	// 승급 연출용 Pool 오브젝트
	PoolObject _promoteEffectObject;
	
	/// <summary>
	/// Cached widgets of one gear slot plus the gear shown in it, null when the slot is empty.
	/// </summary>
	public struct GearHolder
	{
		public GameObject holder;
		public GameObject gearIconHodler;
		public GameObject uiActionObj;
		public UISprite gearIcon;
		public UISprite rankIcon;
		public UILabel enchantCountLabel;
		
		public GameObject enchantBtnHolder;
		public GameObject promoteBtnHolder;
		public GameObject composeBtnHolder;
		public GameObject complteBtnHolder;
		public Transform promotionEffect;
		
		public Gear gear;
	}
	
	/// <summary>
	/// Cached widgets of one unit slot plus the unit it shows, null when the slot lies past the end
	/// of the list.
	/// </summary>
	public struct UnitHolder
	{
		public GameObject holder;
		public UISprite unitIcon;
		public UILabel unitLevel;
		public UISprite attackStyleIcon;
		
	
		public Unit unit;
		
	}	
	
	
	/// <summary>
	/// Looks up all slot widgets by child name once, so later redraws only set values; a missing
	/// child name throws here.
	/// </summary>
	void Awake()
	{
		// Indexes 0 to 3 must follow the order used by getGearTypeByIndex: weapon, summon, pet,
		// rune.
		bindGearHolder(0, "Weapon");
		bindGearHolder(1, "Sumon");
		bindGearHolder(2, "MingMing");
		bindGearHolder(3, "Rune");
		
		for( int i = 0 ; i < MAX_UNIT_COUNT ; ++i )
		{
			// Unit slots are numbered from Hero1, so slot i reads child Hero(i+1).
			_unitHolderList[i].holder = _UnitNode.FindChild(string.Format("Hero{0}",i+1)).gameObject;
			Transform unitObj = _unitHolderList[i].holder.transform;
			
			_unitHolderList[i].unitIcon = unitObj.FindChild("Icon").gameObject.GetComponent<UISprite>();
			_unitHolderList[i].unitLevel = unitObj.FindChild("Level").gameObject.GetComponent<UILabel>();
			_unitHolderList[i].attackStyleIcon = unitObj.FindChild("AttributeIcon").gameObject.GetComponent<UISprite>();

			_unitHolderList[i].unit = null;
		}
	}
	
	/// <summary>
	/// Opens on the first unit of the list with the strip scrolled to the start; with no units it
	/// logs an error and leaves the panel as it was.
	/// </summary>
	public override void Open()
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		if( null == unitList || unitList.Count < 1 )
		{
			Log.Error(LogModule.UIMainCard,"UIMainGearPanel::Open Error : Invalid Unit ");
			return;
		}
		
		_moveUnitIndex = 0;
		_selectecdUnitDataId = unitList[0].GetDataID();
		
		// Every popup is hidden before the redraw, so the panel opens with none of them on top.
		_UIGearSelectPopUp.Hide();
		_UIGearEnchantPopUp.Hide();
		_UIGearPromotionPopUp.Hide();
		_UIGearComposePopUp.Hide();
		_UIGearOptionPopUp.Hide();
		
		updateEssence();
		updateGearHolder();
		updateUnitHolder();
		updateSelectedUnitPrefab();
	}
	
	/// <summary>
	/// Opens on the unit whose data ID is args[0], scrolling the strip so that unit is visible when
	/// it lies beyond the first five.
	/// </summary>
	public override void Open(params object[] args)
	{
		_moveUnitIndex = 0;
		_selectecdUnitDataId = (int)args[0];
		
		int selectedIndex = -1;
		
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
	
		for( int i = 0 ; i < unitList.Count ; ++i )
		{
			if( unitList[i].GetDataID() == _selectecdUnitDataId )
			{
				selectedIndex = i;
				break;
			}		
		}
		
		// Example: with 8 units and a match at index 6, the offset is 6-5+1 = 2, so the slots show
		// units 2 to 6 and the match sits in the last slot; a match among the first five, or no
		// match, leaves the offset at 0.
		if( selectedIndex != -1 && MAX_UNIT_COUNT <= selectedIndex )
		{
			_moveUnitIndex = selectedIndex-MAX_UNIT_COUNT+1;
		}
		
		_UIGearSelectPopUp.Hide();
		_UIGearEnchantPopUp.Hide();
		_UIGearPromotionPopUp.Hide();
		_UIGearComposePopUp.Hide();
		_UIGearOptionPopUp.Hide();
		
		updateEssence();
		updateGearHolder();
		updateUnitHolder();
		updateSelectedUnitPrefab();
	}
	
	/// <summary>
	/// Clears the user's new-gear markers when the panel closes.
	/// </summary>
	public override void Close()
	{
		World.Inst.GetUser().ClearAcquireNewGearList();
		World.Inst.GetUser().ResetAcquireNewGear();
	}
	
	/// <summary>
	/// Fills one slot entry from the children of the named node under _GearNode; its BlankCard
	/// object is what click and hold events are matched against.
	/// </summary>
	private void bindGearHolder(int index, string holderName)
	{
		_gearHolderList[index].holder = _GearNode.FindChild(holderName).gameObject;
		Transform holderTransform = _gearHolderList[index].holder.transform;	
		
		_gearHolderList[index].uiActionObj = holderTransform.FindChild("BlankCard").gameObject;
		
		_gearHolderList[index].promotionEffect = holderTransform.FindChild("EffectNode");

		_gearHolderList[index].gearIconHodler = holderTransform.FindChild("GearCard").gameObject;
		Transform gearHolderTM = _gearHolderList[index].gearIconHodler.transform;
		_gearHolderList[index].gearIcon = gearHolderTM.FindChild("GearCard").gameObject.GetComponent<UISprite>();
		_gearHolderList[index].rankIcon = gearHolderTM.FindChild("GradeIcon").gameObject.GetComponent<UISprite>();
		_gearHolderList[index].enchantCountLabel = gearHolderTM.FindChild("upgradecount").gameObject.GetComponent<UILabel>();
	
		Transform btnListTM = holderTransform.FindChild("Btn").transform;
		_gearHolderList[index].enchantBtnHolder = btnListTM.FindChild("Btn_Upgrade").gameObject;
		_gearHolderList[index].promoteBtnHolder = btnListTM.FindChild("Btn_Promote").gameObject;
		_gearHolderList[index].composeBtnHolder = btnListTM.FindChild("Btn_Compose").gameObject;
		_gearHolderList[index].complteBtnHolder = btnListTM.FindChild("Btn_Complete").gameObject;
	    
		_gearHolderList[index].gear = null;
	}
	
	private void updateEssence()
	{
		User user = World.Inst.GetUser();
		
		_EssenceFireLabel.text = string.Format("{0}",user.EssenceFire);
		_EssenceWaterLabel.text = string.Format("{0}",user.EssenceWater);
		_EssenceWoodLabel.text = string.Format("{0}",user.EssenceWood);
		_EssenceMetalLabel.text = string.Format("{0}",user.EssenceMetal);
		_EssenceEarthLabel.text = string.Format("{0}",user.EssenceEarth);
	}
	
	/// <summary>
	/// Indexes outside 0 to 3 fall back to the weapon type.
	/// </summary>
	private eGearType getGearTypeByIndex(int index)
	{
		switch( index )
		{
		case 0: return eGearType.Weapon;
		case 1: return eGearType.Summon;
		case 2: return eGearType.Pet;
		case 3: return eGearType.Rune;
		default: return eGearType.Weapon;
		}		
	}
	
	/// <summary>
	/// Inverse of getGearTypeByIndex; any other type maps to slot 0.
	/// </summary>
	private int getIndexByGearType(eGearType gearType)
	{
		switch( gearType )
		{
		case eGearType.Weapon: return 0;
		case eGearType.Summon: return 1;
		case eGearType.Pet: return 2;
		case eGearType.Rune: return 3;
		default: return 0;
		}		
	}
	
	
	/// <summary>
	/// Redraws the four slots from the selected unit's equipped gear and stores each gear in its
	/// slot entry for the hold tooltip.
	/// </summary>
	private void updateGearHolder()
	{
		User user = World.Inst.GetUser();
		Unit unit = user.GetUnit(_selectecdUnitDataId);
		
		// Any running promotion effect goes back to the pool on each redraw, so it does not
		// outlive the gear state it was played for.
		hidePromoteEffect();
		
		for( int i = 0 ; i < _gearHolderList.Length ; ++i )
		{
			Gear gear = unit.GetEquipGear( getGearTypeByIndex(i) );
			
			// An empty slot hides its card and all four buttons, and clears the stored gear.
			if( gear == null )
			{
				_gearHolderList[i].gearIconHodler.SetActive(false);
					
				_gearHolderList[i].enchantBtnHolder.SetActive(false);
				_gearHolderList[i].promoteBtnHolder.SetActive(false);
				_gearHolderList[i].composeBtnHolder.SetActive(false);
				_gearHolderList[i].complteBtnHolder.SetActive(false);
				_gearHolderList[i].gear = null;
				continue;
			}
						
			DTGear dtGear = gear.GetDTGear();
			
			_gearHolderList[i].gearIconHodler.SetActive(true);
			
			_gearHolderList[i].gearIcon.spriteName = dtGear.Icon;
			_gearHolderList[i].rankIcon.spriteName = ContentsHelper.GetGearRankIcon(dtGear.Rank);
			_gearHolderList[i].enchantCountLabel.text = string.Format("+{0}",gear.GetEnchantCount() );
			
			// A slot that holds gear shows exactly one action button, chosen in this order:
			// enchant while enchanting is not maxed, then promote, then compose, otherwise
			// complete.
			if( false == gear.IsMaxEnchant() )
			{
				_gearHolderList[i].enchantBtnHolder.SetActive(true);
				_gearHolderList[i].promoteBtnHolder.SetActive(false);
				_gearHolderList[i].composeBtnHolder.SetActive(false);
				_gearHolderList[i].complteBtnHolder.SetActive(false);
			}
			else
			{				
				if( gear.CanPromotion() )
				{
					_gearHolderList[i].enchantBtnHolder.SetActive(false);
					_gearHolderList[i].promoteBtnHolder.SetActive(true);
					_gearHolderList[i].composeBtnHolder.SetActive(false);
					_gearHolderList[i].complteBtnHolder.SetActive(false);
				}
				else if( gear.CanCompose() )
				{
					_gearHolderList[i].enchantBtnHolder.SetActive(false);
					_gearHolderList[i].promoteBtnHolder.SetActive(false);
					_gearHolderList[i].composeBtnHolder.SetActive(true);
					_gearHolderList[i].complteBtnHolder.SetActive(false);
				}
				else
				{
					_gearHolderList[i].enchantBtnHolder.SetActive(false);
					_gearHolderList[i].promoteBtnHolder.SetActive(false);
					_gearHolderList[i].composeBtnHolder.SetActive(false);
					_gearHolderList[i].complteBtnHolder.SetActive(true);
				}
			}
			
			_gearHolderList[i].gear = gear;
		}
	}
	
	/// <summary>
	/// Fills the visible unit slots from the window that starts at _moveUnitIndex, drawing the
	/// selected unit in white and the others in gray.
	/// </summary>
	private void updateUnitHolder()
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		
		if( null == unitList )
		{
			Log.Error(LogModule.UIMainCard,"UIMainGearPanel::updateUnitHolder Error : Invalid UnitList");
			return;
		}
		
		for( int i = 0 ; i < MAX_UNIT_COUNT ; ++i )
		{
			int index = i+_moveUnitIndex;
						
			// Slots past the end of the list are hidden; with 3 units and offset 0, slots 3 and 4
			// are hidden.
			if( unitList.Count <= index )
			{
				_unitHolderList[i].holder.SetActive(false);
				_unitHolderList[i].unit = null;
			}
			else
			{
				_unitHolderList[i].holder.SetActive(true);
				
				if( unitList[index].GetDataID() == _selectecdUnitDataId )
				{
					_unitHolderList[i].unitIcon.color = Color.white;
					_unitHolderList[i].unitLevel.color = Color.white;	
					_unitHolderList[i].attackStyleIcon.color = Color.white;	
				}
				else
				{
					_unitHolderList[i].unitIcon.color = Color.gray;
					_unitHolderList[i].unitLevel.color = Color.gray;		
					_unitHolderList[i].attackStyleIcon.color = Color.gray;	
				}
				
				
				DTUnit dtUnit = unitList[index].GetDTUnit();
				
				_unitHolderList[i].unit = unitList[index];
				_unitHolderList[i].unitIcon.spriteName = dtUnit.Icon;
				_unitHolderList[i].unitLevel.text = string.Format("LV.{0}",unitList[index].GetLevel());
				_unitHolderList[i].attackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon(dtUnit.AttackStyle);
			}		
			
		}		
	}
	
	
	/// <summary>
	/// Replaces the selected unit's model: the old one is destroyed, and the prefab named in the
	/// unit data is loaded from Resources under character/ and added as a child of
	/// _SelectedUnitPrefabNode.
	/// </summary>
	private void updateSelectedUnitPrefab()
	{
		if( null != _selectedUnitPrefab )
		{
			Destroy(_selectedUnitPrefab);
		}
		
		User user = World.Inst.GetUser();
		Unit unit = user.GetUnit(_selectecdUnitDataId);

		GameObject unitPrefab = Resources.Load<GameObject>("character/"+unit.GetDTUnit().Prefab);
		_selectedUnitPrefab = GameObjectHelper.AddChild(_SelectedUnitPrefabNode,unitPrefab);
		
		Renderer[] unitRenders = _selectedUnitPrefab.GetComponentsInChildren<Renderer>();
	
		// Every renderer of the model gets sorting order 10, so all its parts share one layer.
		int renderValue = 10;
		ContainerHelper.EachList(unitRenders, (Renderer render)=> { render.sortingOrder = renderValue; } );
	}
	
	//=================== Event Handler
	
	
	public void OnClickGearIcon(UIAction uiAction)
	{
		
		// Finds the slot whose BlankCard raised the event and opens the gear select popup for that
		// slot's gear type; an unknown sender is ignored.
		int index = -1;
		
		for( int i = 0 ; i < _gearHolderList.Length ; ++i )
		{
			if( _gearHolderList[i].uiActionObj == uiAction.gameObject )
			{
				index = i;
				break;
			}
				
		}

		if( -1 == index )
		{
			return;	
		}
		
		_UIGearSelectPopUp.Show( getGearTypeByIndex(index) );
		
		
	}

	public void OnHoldGearIcon(UIAction uiAction)
	{
		// The tooltip shows only for a slot that holds gear; OnHoldOutGearIcon hides it when the
		// hold ends.
		for( int i = 0 ; i < _gearHolderList.Length ; ++i )
		{
			if( _gearHolderList[i].uiActionObj == uiAction.gameObject )
			{
				if( null != _gearHolderList[i].gear )
				{
					UIGearTooltip.Show(_gearHolderList[i].gearIcon,_gearHolderList[i].gear );	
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
	/// Switches the selection to the unit in the pressed slot and redraws the gear slots, the strip
	/// and the model; pressing the unit already selected returns early, so the model is not
	/// reloaded.
	/// </summary>
	public void OnClickUnitIcon(UIAction uiAction)
	{
		int index = -1;
		
		for( int i = 0 ; i < MAX_UNIT_COUNT ; ++i )
		{
			if( _unitHolderList[i].holder == uiAction.gameObject )
			{
				index = i;
				break;
			}	
		}
		
		if( -1 == index )
		{
			return;	
		}
		
		int selectedUnitDataID = _unitHolderList[index].unit.GetDataID();
		
		if( _selectecdUnitDataId == selectedUnitDataID )
		{
			return;	
		}
		
		_selectecdUnitDataId = selectedUnitDataID;
		
		updateGearHolder();
		updateUnitHolder();
		updateSelectedUnitPrefab();
	}
	
	/// <summary>
	/// Scrolls the strip one unit left, wrapping from the start to the last full window; with 8
	/// units, offset 0 becomes 3. With five units or fewer there is nothing to scroll.
	/// </summary>
	public void OnClickUnitMoveLeft()
	{
		User user = World.Inst.GetUser();
		if( user.GetUnitList().Count <= MAX_UNIT_COUNT )
		{
			return;	
		}

		if( 0 == _moveUnitIndex )
		{
			_moveUnitIndex = user.GetUnitList().Count-MAX_UNIT_COUNT;
		}	
		else
		{
			_moveUnitIndex--;		
		}
		
		updateUnitHolder();
	}

	/// <summary>
	/// Scrolls one unit right, wrapping from the last full window back to the start; with 8 units,
	/// offset 3 becomes 0.
	/// </summary>
	public void OnClickUnitMoveRight()
	{
		User user = World.Inst.GetUser();
		if( user.GetUnitList().Count <= MAX_UNIT_COUNT )
		{
			return;	
		}
				
		if( _moveUnitIndex == user.GetUnitList().Count-MAX_UNIT_COUNT )
		{
			_moveUnitIndex = 0;
		}	
		else
		{
			_moveUnitIndex++;		
		}

		updateUnitHolder();		
	}	

	/// <summary>
	/// Holding a unit slot opens the unit info popup for that slot's unit data ID.
	/// </summary>
	public void OnHoldUnitIcon(UIAction uiAction)
	{
		int index = -1;
		
		for( int i = 0 ; i < MAX_UNIT_COUNT ; ++i )
		{
			if( _unitHolderList[i].holder == uiAction.gameObject )
			{
				index = i;
				break;
			}	
		}
		
		if( -1 == index )
		{
			return;	
		}	
		
		//// Unit InfoPanel
		SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>(_unitHolderList[index].unit.GetDataID());		
	}
	
	/// <summary>
	/// Matches the pressed enchant button to its slot and opens the enchant popup with that gear,
	/// read again from the selected unit.
	/// </summary>
	public void OnClickEnchant(UIAction uiAction)
	{
		int index = -1;
		
		for( int i = 0 ; i < MAX_UNIT_COUNT ; ++i )
		{
			if( _gearHolderList[i].enchantBtnHolder.gameObject == uiAction.gameObject )
			{
				index = i;
				break;
			}	
		}
		
		if( -1 == index )
		{
			return;	
		}
		
		User user = World.Inst.GetUser();
		Unit unit = user.GetUnit( _selectecdUnitDataId );
		Gear gear = unit.GetEquipGear( getGearTypeByIndex(index) );
		
		_UIGearEnchantPopUp.Show(gear);
		
	}
	
	/// <summary>
	/// Same lookup as OnClickEnchant, for the promote button and its popup.
	/// </summary>
	public void OnClickPromotion(UIAction uiAction)
	{
		int index = -1;
		
		for( int i = 0 ; i < MAX_UNIT_COUNT ; ++i )
		{
			if( _gearHolderList[i].promoteBtnHolder.gameObject == uiAction.gameObject )
			{
				index = i;
				break;
			}	
		}
		
		if( -1 == index )
		{
			return;	
		}
		
		User user = World.Inst.GetUser();
		Unit unit = user.GetUnit( _selectecdUnitDataId );
		Gear gear = unit.GetEquipGear( getGearTypeByIndex(index) );
		
		_UIGearPromotionPopUp.Show(gear);
	}
	

	/// <summary>
	/// Same lookup as OnClickEnchant, for the compose button and its popup.
	/// </summary>
	public void OnClickCompose(UIAction uiAction)
	{
		int index = -1;
		
		for( int i = 0 ; i < MAX_UNIT_COUNT ; ++i )
		{
			if( _gearHolderList[i].composeBtnHolder.gameObject == uiAction.gameObject )
			{
				index = i;
				break;
			}	
		}
		
		if( -1 == index )
		{
			return;	
		}
		
		User user = World.Inst.GetUser();
		Unit unit = user.GetUnit( _selectecdUnitDataId );
		Gear gear = unit.GetEquipGear( getGearTypeByIndex(index) );
		
		_UIGearComposePopUp.Show(gear);
	}
	
	public void OnClickGearOption()
	{
		_UIGearOptionPopUp.Show();
	}

	public void OnClickTip()
	{
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIHelpGearPanel>();
	}
	//=================== Public Method
	public void UpdateContents()
	{
		// Redraws the essence counts, gear slots and unit strip, keeping the selection, strip
		// offset and model as they are.
		updateEssence();
		updateGearHolder();
		updateUnitHolder();
	}
	
	/// <summary>
	/// Plays the promotion effect under the EffectNode of the slot for the given gear type; the
	/// next gear redraw removes it.
	/// </summary>
	public void PlayPromotionGearEffect(eGearType gearType)
	{
		showPromoteEffect( _gearHolderList[getIndexByGearType(gearType)].promotionEffect );
	}
	
	/// <summary>
	/// Lets other code read which unit the panel currently shows.
	/// </summary>
	public int GetSelectedUnitDataID()
	{
		return _selectecdUnitDataId;	
	}
	
	
	
	/// <summary>
	/// Closes the first open popup, checked in a fixed order, and returns true to report the escape
	/// as handled; returns false when no popup is open.
	/// </summary>
	public override bool ProcessEscapeEvent()
	{
		if( _UIGearSelectPopUp.gameObject.activeSelf )
		{
			_UIGearSelectPopUp.OnClickHide();
			return true;
		}

		if( _UIGearEnchantPopUp.gameObject.activeSelf )
		{
			_UIGearEnchantPopUp.OnClickHide();	
			return true;
		}

		if( _UIGearPromotionPopUp.gameObject.activeSelf )
		{
			_UIGearPromotionPopUp.OnClickHide();
			return true;
		}
		
		if( _UIGearComposePopUp.gameObject.activeSelf )
		{
			_UIGearComposePopUp.OnClickHide();
			return true;
		}
		
		if( _UIGearOptionPopUp.gameObject.activeSelf )
		{
			_UIGearOptionPopUp.OnClickHide();
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Returns the effect to its pool and drops the reference, so it is returned only once.
	/// </summary>
	private void hidePromoteEffect()
	{
		if( null != _promoteEffectObject )
		{
			_promoteEffectObject.Return();
			_promoteEffectObject = null;
		}	
	}

	/// <summary>
	/// Keeps at most one promotion effect alive by removing the previous one before popping a new
	/// one under parent.
	/// </summary>
	private void showPromoteEffect(Transform parent)
	{
		hidePromoteEffect();

		_promoteEffectObject = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/effect/gear_promote_effect",parent);
	}
}
