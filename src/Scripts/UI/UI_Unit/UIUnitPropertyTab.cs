/*
 * Lets the player spend and reset a unit's property points on a grid of property buttons, with one
 * row per property group. Show stores the unit, builds the button grid once and fills it through
 * updateUnitInfo, which reads the unit's point lists and the property tables from DataManager on
 * every redraw. Clicks and holds arrive as a UIAction, and each handler searches the grid for the
 * item that owns it to learn its group and property index. Group numbers passed to Unit are
 * 1-based, while property indexes stay 0-based. The unit arrows cycle through the user's unit list
 * and report the new unit to the owning popup.
 */
using UnityEngine;
using System.Collections.Generic;

// 유닛 특성 선택
public class UIUnitPropertyTab : UIBase
{
	// UI Base
    public UIUnitUpgradePopUp		_OwnerPanel;
    public UISprite                 _UnitIcon;
    public UISprite                 _AttackStyleIcon;
    public UILabel                  _UnitNameLabel;
    
    public UILabel                  _UnitLevelLabel;
    public UILabel                  _UnitPropertyLeftPointLabel;
    public UILabel                  _UnitPropertyTotalPointLabel;
    public UILabel                  _UnitResetPropertyCostLabel;

	public UIGrid 					_Grid;
	public GameObject				_UIUnitPropertyItem;
	public UIScrollView				_ScrollView;

	public GameObject				_LevelUpEffect;
	public GameObject				_MaxLevelEffect;
    public GameObject               _ResetEffect;

    // 선택 유닛
    private Unit                    _selectedUnit;

    /// <summary>
    /// Set once the buttons exist; the same grid is reused for every unit afterwards.
    /// </summary>
    private bool                    _isCreatedPropBtn;
    /// <summary>
    /// Indexed as [group, property] and sized by the ContentsHelper maximums. updateUnitInfo
    /// indexes each unit's tables up to these sizes, so every unit needs at least that many groups,
    /// and every group that many properties.
    /// </summary>
    private UIUnitPropertyItem[,]   _unitPropertyItemList;

	/// <summary>
	/// Asks the next Update to reset the scroll view and reposition the grid.
	/// </summary>
	private bool					_reposition = false;

	public void Show( Unit unit )
	{
		gameObject.SetActive( true );

        _selectedUnit = unit;

        // The buttons must exist before updateUnitInfo runs, because it writes into every slot.
        createPropertyBtn();
		updateUnitInfo( false );

		_reposition = true;
    }

	/// <summary>
	/// Runs the deferred layout once. The flag is cleared first, so later frames skip this step
	/// until Show sets the flag again.
	/// </summary>
	void Update()
	{
		if( _reposition == true )
		{
			_reposition = false;
			_ScrollView.ResetPosition();
			_Grid.repositionNow = true;
		}
	}

    public void Hide()
    {
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Creates one item per group and property under the grid. Any later call returns at once, so
    /// switching units never adds duplicates.
    /// </summary>
    void createPropertyBtn()
    {
        if( _isCreatedPropBtn == true )
        {
            return;
        }

        _unitPropertyItemList = new UIUnitPropertyItem[ContentsHelper.MAX_UNIT_PROPERTY_GROUP_COUNT, ContentsHelper.MAX_UNIT_PROPERTY_COUNT];
        
		for( int propGroupIdx=0; propGroupIdx<_unitPropertyItemList.GetLength(0); ++propGroupIdx )
        {
			for( int propIdx=0; propIdx<_unitPropertyItemList.GetLength(1); ++propIdx )
            {
				GameObject gameObject = NGUITools.AddChild( _Grid.gameObject, _UIUnitPropertyItem );
				UIUnitPropertyItem newBtn = gameObject.GetComponent<UIUnitPropertyItem>() as UIUnitPropertyItem;
				// Names are property first, then group, both 1-based: group 0, property 2 becomes
				// "3_1".
				newBtn.gameObject.name = (propIdx+1) + "_" + (propGroupIdx+1);

				// Ties the item's UIAction to this tab; the handlers below identify an item by
				// comparing against this same UIAction.
				newBtn._UIAction.SetParentBase( this );
				newBtn._UIAction.panel = _ScrollView.panel;
                newBtn._PropNextGuideArrowImg.gameObject.SetActive( false );
				_unitPropertyItemList[propGroupIdx, propIdx] = newBtn;
            }
        }

        _isCreatedPropBtn = true;
    }

    /// <summary>
    /// Redraws the header and every property item for _selectedUnit, and does nothing when no unit
    /// is set. With showEffect true, items that turn from locked to open play their open animation.
    /// </summary>
    void updateUnitInfo( bool showEffect = false )
    {
        if( _selectedUnit == null )
        {
            return;
        }
        
        DTUnit dtUnit = _selectedUnit.GetDTUnit();

		// Unit Header Info
		_UnitIcon.spriteName		= dtUnit.Icon;
		_AttackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon( dtUnit.AttackStyle );
		_UnitNameLabel.text			= dtUnit.PropertyGroupName;			/// 특성 이름
		_UnitLevelLabel.text		= _selectedUnit.GetLevel().ToString();

		_UnitPropertyTotalPointLabel.text	= _selectedUnit.GetTotalPropertyPoint().ToString();
		_UnitPropertyLeftPointLabel.text	= _selectedUnit.GetLeftPropertyPoint().ToString();
		_UnitResetPropertyCostLabel.text	= _selectedUnit.GetResetPropertyCost().ToString();

        // For each group, the unit's table gives the group serial, and that group's table gives
        // the property serial for each slot.
        for( int propGroupIdx=0; propGroupIdx<_unitPropertyItemList.GetLength(0); ++propGroupIdx )
        {
            int propGroupSn = dtUnit.PropertyGroupList[propGroupIdx];
            DTUnitPropertyGroup dtPropertyGroup = DataManager.GetDTUnitPropertyGroup( propGroupSn );

            for( int propIdx=0; propIdx<_unitPropertyItemList.GetLength(1); ++propIdx )
            {
                int propSn = dtPropertyGroup.PropertyList[propIdx];
                DTUnitProperty dtProperty = DataManager.GetDTUnitProperty( propSn );

                // Points per property in this group, indexed like propIdx; the group number passed
                // in is 1-based.
                int[] propPointList = _selectedUnit.GetPropertyPointList( propGroupIdx + 1 );

				// Both open effects are switched off on every redraw.
				_unitPropertyItemList[propGroupIdx, propIdx]._OpenEffect.SetActive( false );
				_unitPropertyItemList[propGroupIdx, propIdx]._OpenEffect2.SetActive( false );

				_unitPropertyItemList[propGroupIdx, propIdx]._PropNameLabel.text      = dtProperty.Name;
				_unitPropertyItemList[propGroupIdx, propIdx]._PropLevelLabel.text     = string.Format( "LV.{0}", propPointList[propIdx] );
				_unitPropertyItemList[propGroupIdx, propIdx]._PropCloseNameLabel.text = dtProperty.Name;
				_unitPropertyItemList[propGroupIdx, propIdx]._PropCloseLevelLabel.text= string.Format( "LV.{0}", propPointList[propIdx] );

                if( _selectedUnit.IsActiveProperty( propGroupIdx + 1, propIdx ) == true ) // 유닛 레벨에 의해 오픈되었는가?
                {
					if( propPointList[propIdx]  == ContentsHelper.MAX_UNIT_PROPERTY_LEVEL ) // 특성 포인트 사용에 의해 마스터되었는가?
                    {
						_unitPropertyItemList[propGroupIdx, propIdx]._PropOpenIcon.gameObject.SetActive( false );
						_unitPropertyItemList[propGroupIdx, propIdx]._PropOpenMasterIcon.gameObject.SetActive( true );
                    }
                    else
                    {
						_unitPropertyItemList[propGroupIdx, propIdx]._PropOpenIcon.gameObject.SetActive( true );
						_unitPropertyItemList[propGroupIdx, propIdx]._PropOpenMasterIcon.gameObject.SetActive( false );
                    }

                    // The first property in a group never shows the link arrow; later properties
                    // show it only while they are open.
                    if( propIdx != 0 )
                    {
						_unitPropertyItemList[propGroupIdx, propIdx]._PropNextGuideArrowImg.gameObject.SetActive( true ); // 블럭연결
                    }
                    else
                    {
						_unitPropertyItemList[propGroupIdx, propIdx]._PropNextGuideArrowImg.gameObject.SetActive( false ); // 블럭연결
                    }

					// _IsActive still holds the state from the previous redraw, so the animation
					// plays only for items that have just opened.
					if( showEffect == true && _unitPropertyItemList[propGroupIdx, propIdx]._IsActive == false )
					{
						_unitPropertyItemList[propGroupIdx, propIdx]._OpenAnim.Stop();
						_unitPropertyItemList[propGroupIdx, propIdx]._OpenAnim.Play();
					}

					_unitPropertyItemList[propGroupIdx, propIdx]._PropLabelNode.SetActive( true );
					_unitPropertyItemList[propGroupIdx, propIdx]._PropCloseLabelNode.SetActive( false );
					// Stored so the next redraw can tell a newly opened item from one that was
					// already open.
					_unitPropertyItemList[propGroupIdx, propIdx]._IsActive = true;
                }
                else
                {
					_unitPropertyItemList[propGroupIdx, propIdx]._PropOpenIcon.gameObject.SetActive( false );
					_unitPropertyItemList[propGroupIdx, propIdx]._PropOpenMasterIcon.gameObject.SetActive( false );
					_unitPropertyItemList[propGroupIdx, propIdx]._PropNextGuideArrowImg.gameObject.SetActive( false );

					_unitPropertyItemList[propGroupIdx, propIdx]._PropLabelNode.SetActive( false );
					_unitPropertyItemList[propGroupIdx, propIdx]._PropCloseLabelNode.SetActive( true );
					_unitPropertyItemList[propGroupIdx, propIdx]._IsActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Moves to the next unit in the user's list and wraps from the last unit to the first: with 4
    /// units, index 3 goes to 0. If the current unit is not in the list, nothing changes.
    /// </summary>
    public void OnClickUnitMoveRight()
    {
        User user = World.Inst.GetUser();

        List<Unit> unitList = user.GetUnitList();
        int curIdx = -1;

        for( int i=0; i<unitList.Count; ++i )
        {
            if( unitList[i] == _selectedUnit )
            {
                curIdx = i;
                break;
            }
        }
        
        if( curIdx == -1 )
        {
            return;
        }
                
        if( curIdx == unitList.Count - 1 )
        {
            curIdx = 0;
        }
        else
        {
            ++curIdx;
        }
        
        _selectedUnit = unitList[curIdx];

        // The popup is told about the new unit, so its level-up tab shows the same unit when the
        // player switches tabs.
        _OwnerPanel.SetSelectUnit( _selectedUnit );
        
        updateUnitInfo( false );
		// Unlike Show, the scroll reset and grid reposition happen immediately here, not on the
		// next Update.
		_ScrollView.ResetPosition();
		_Grid.repositionNow = true;
    }

    /// <summary>
    /// Mirror of OnClickUnitMoveRight: from index 0 it wraps to the last unit, so with 4 units
    /// index 0 goes to 3.
    /// </summary>
    public void OnClickUnitMoveLeft()
    {
        User user = World.Inst.GetUser();

        List<Unit> unitList = user.GetUnitList();
        int curIdx = -1;

        for( int i=0; i<unitList.Count; ++i )
        {
            if( unitList[i] == _selectedUnit )
            {
                curIdx = i;
                break;
            }
        }
        
        if( curIdx == -1 )
        {
            return;
        }
        
        if( curIdx == 0 )
        {
            curIdx = unitList.Count - 1;
        }
        else
        {
            --curIdx;
        }
        
        _selectedUnit = unitList[curIdx];

		_OwnerPanel.SetSelectUnit( _selectedUnit );

		updateUnitInfo( false );
		_ScrollView.ResetPosition();
		_Grid.repositionNow = true;
    }

    /// <summary>
    /// Shows a tooltip at the held item's position with the explanation for the property's current
    /// point level, which is read fresh from the unit.
    /// </summary>
    public void OnHoldProperty( UIAction uiAction )
    {
        for( int propGroupIdx=0; propGroupIdx<_unitPropertyItemList.GetLength(0); ++propGroupIdx )
        {
            for( int propIdx=0; propIdx<_unitPropertyItemList.GetLength(1); ++propIdx)
            {
				if( _unitPropertyItemList[propGroupIdx, propIdx]._UIAction == uiAction )
				{
					int[] propPointList = _selectedUnit.GetPropertyPointList( propGroupIdx + 1 );

					int propGroupSn = _selectedUnit.GetDTUnit().PropertyGroupList[propGroupIdx];
					DTUnitPropertyGroup dtPropertyGroup = DataManager.GetDTUnitPropertyGroup( propGroupSn );

					int propSn = dtPropertyGroup.PropertyList[propIdx];
					DTUnitProperty dtProperty = DataManager.GetDTUnitProperty( propSn );

					UITextTooltip.Show( _unitPropertyItemList[propGroupIdx, propIdx]._UIAction.transform.position,
                                        dtProperty.GetPropertyExplain( propPointList[propIdx] ) );
                    break;
                }
            }
        }
    }

    public void OnHoldOutProperty()
    {
        // 특성 설명 툴팁 제거
        UITextTooltip.Hide();
    }

    /// <summary>
    /// Finds the clicked item, and only when the unit allows spending a point there does it request
    /// the spend, play the click animation and an effect, and then redraw with open animations
    /// turned on.
    /// </summary>
    public void OnClickConsumeProperty( UIAction uiAction )
    {
        for( int propGroupIdx=0; propGroupIdx<_unitPropertyItemList.GetLength(0); ++propGroupIdx )
        {
            for( int propIdx=0; propIdx<_unitPropertyItemList.GetLength(1); ++propIdx )
            {
				if( _unitPropertyItemList[propGroupIdx, propIdx]._UIAction == uiAction )
                {
                    // If this check fails, the click is ignored.
                    if( _selectedUnit.CheckConsumePropertyPoint( propGroupIdx+1, propIdx ) == true )
                    {
						int propGroupSn = _selectedUnit.GetDTUnit().PropertyGroupList[propGroupIdx];
						DTUnitPropertyGroup dtPropertyGroup = DataManager.GetDTUnitPropertyGroup( propGroupSn );

						int propSn = dtPropertyGroup.PropertyList[propIdx];
						DTUnitProperty dtProperty = DataManager.GetDTUnitProperty( propSn );

                        _selectedUnit.RequestConsumePropertyPoint( propGroupIdx+1, propIdx );

                        SoundManager.Inst.PlaySound("UI_Property");

						_unitPropertyItemList[propGroupIdx, propIdx]._ClickAnim.Stop();
						_unitPropertyItemList[propGroupIdx, propIdx]._ClickAnim.Play();


						// The point list is read after the request. If that property now stands at
						// MAX_UNIT_PROPERTY_LEVEL, the max-level effect plays; otherwise the
						// level-up effect plays.
						int[] propPointList = _selectedUnit.GetPropertyPointList( propGroupIdx + 1 );

						if( propPointList[propIdx] == ContentsHelper.MAX_UNIT_PROPERTY_LEVEL )
						{
							EffectManager.Inst.PlayUIEffect( _MaxLevelEffect, _unitPropertyItemList[propGroupIdx, propIdx].transform );
						}
						else
						{
							EffectManager.Inst.PlayUIEffect( _LevelUpEffect, _unitPropertyItemList[propGroupIdx, propIdx].transform );
						}

                        // Passing showEffect as true lets properties unlocked by this spend play
                        // their open animation.
                        updateUnitInfo( true );
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks gold first and shows the lack-of-funds confirm when the reset cost is more than the
    /// user has; then the unit must report that a reset is possible. The reset effect plays before
    /// the reset request because it picks the items whose points are above zero, and those are the
    /// points the reset removes.
    /// </summary>
    public void OnClickResetProperty()
    {
		User user = World.Inst.GetUser();
        
		int propResetCost = _selectedUnit.GetResetPropertyCost();
		if( user.Gold < propResetCost )
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm( eConfirmType.Confirm, "txt_lackfund" );
			return;
		}

		if( _selectedUnit.CheckResetPropertyPoint() == false )
        {
			// 특성 초기화 할 수 없음. 포인트 없음.
			return;
        }

        // 특성 철회 FX
		playResetPropertyEffect();

        // 초기화 요청
        _selectedUnit.RequestResetPropertyPoint();
        SoundManager.Inst.PlaySound("UI_PropertyBack");

        updateUnitInfo();
        // The reset is priced in gold, so the main panel's user info is refreshed along with this
        // tab.
        GameSceneManager.Inst._UIMainPanel.UpdateUserInfo();
    }

    /// <summary>
    /// Plays the reset effect on each item whose property holds at least one point; items at 0 get
    /// no effect.
    /// </summary>
    void playResetPropertyEffect()
    {
		if( _selectedUnit == null )
		{
			return;
		}

		DTUnit dtUnit = _selectedUnit.GetDTUnit();
		for( int propGroupIdx=0; propGroupIdx<_unitPropertyItemList.GetLength(0); ++propGroupIdx )
		{
			int propGroupSn = dtUnit.PropertyGroupList[propGroupIdx];
			DTUnitPropertyGroup dtPropertyGroup = DataManager.GetDTUnitPropertyGroup( propGroupSn );

			for( int propIdx=0; propIdx<_unitPropertyItemList.GetLength(1); ++propIdx )
			{
				int propSn = dtPropertyGroup.PropertyList[propIdx];
				DTUnitProperty dtProperty = DataManager.GetDTUnitProperty( propSn );

				int[] propPointList = _selectedUnit.GetPropertyPointList( propGroupIdx + 1 );

				if( 0 < propPointList[propIdx] )
				{
					EffectManager.Inst.PlayUIEffect( _ResetEffect, _unitPropertyItemList[propGroupIdx, propIdx].transform );
				}
			}
		}
	}
}
