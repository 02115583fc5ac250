/*
 * Runs the world-map exploration panel. The player drags a unit icon from the unit list onto a
 * ruin stage slot to reserve it, then presses that slot's button to send the unit exploring. The
 * reward is collected later, either once the timer ends or early by paying Lua. Show and the click
 * and drag handlers redraw two views from the user's data, the unit row and the ruin slots. Update
 * redraws the ruin slots every second so the countdowns move. Reservations are held only in this
 * panel until the explore request is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWorldMapExplorePanel : UIBase {
	/// <summary>
	/// Serializable so its widgets can be assigned in the Inspector; it drives the unit level and
	/// experience gauge on the reward popup.
	/// </summary>
	[Serializable]
	public struct RewardUnitExpHolder {
		public UISprite unitIcon;
		public UILabel unitLevelLabel;
		public UILabel unitCurExpLabel;
		public UILabel unitNeedExpLabel;
		public UISprite expGauge;
		public GameObject levelUpEffect;
	}
	/// <summary>
	/// Filled in Awake from the children of _ExploreUnitListNode; unit is null while the slot has
	/// no unit to show, so drags from it are ignored.
	/// </summary>
	public struct ExploreUnitHolder {
		public GameObject holder;
		public UISprite unitIcon;
		public GameObject conditionNode;
		public GameObject batchedNode;
		public GameObject exploredNode;
		public Unit unit;
	}
	/// <summary>
	/// One ruin stage slot: ruinStageID is 0 while the slot is hidden, and reserveUnitDataID is 0
	/// until a unit has been dropped on it.
	/// </summary>
	public struct ExploreRuinInfoHolder {
		public GameObject holder;
		public UISprite unitIcon;
		public GameObject exploringNode;
		public GameObject exploringIconNode;
		public GameObject normalNode;
		public GameObject exploreBtn;
		public GameObject exploreLuaCompleteBtn;
		public GameObject exploreCompleteBtn;
		public UILabel exploreRuinNameLabel;
		public UILabel leftTimeLabel;
		public int      ruinStageID;
        public int reserveUnitDataID;
	}

	public UIMainWorldMapPanel _UIMainWorldMapPanel;
    public Animation _PanelAnim;
    public GameObject _ExploreUnitListNode;
    public GameObject _ExploreInfoListNode;
    public GameObject _DragCursor;
	public GameObject _RewardNode;
	public RewardUnitExpHolder _RewardUnitExpHolder;
	public GameObject _RewardCloseBtnNode;
    public GameObject _LuaCompleteNode;
    public UILabel _LuaCompleteCostLabel;

    public const int    MAX_EXPLORE_UNIT_COUNT = 10;
	public const int    MAX_EXPLORE_RUIN_STAGE_COUNT = 5;
	public const int    REWARD_ITEM_COUNT = 5;
    /// <summary>
    /// Item icons on the reward popup; acquired items beyond this count are not shown.
    /// </summary>
    public UISprite[]   _RewardItemList = new UISprite[REWARD_ITEM_COUNT];
    ExploreUnitHolder[] _exploreUnitList = new ExploreUnitHolder[MAX_EXPLORE_UNIT_COUNT];
    ExploreRuinInfoHolder[] _exploreRuinStageInfoList = new ExploreRuinInfoHolder[MAX_EXPLORE_UNIT_COUNT];
    /// <summary>
    /// Set by OnDragCallBack and reset to 0 when the drag completes.
    /// </summary>
    int _dragUnitDataId = 0;
    /// <summary>
    /// Countdown to the next ruin slot redraw; because it starts at 0, the first Update redraws at
    /// once.
    /// </summary>
    float _updateLeftTime = 0.0f;
    /// <summary>
    /// Index of the ruin slot waiting for Lua-completion confirmation, or -1 when the confirm popup
    /// is tied to no slot.
    /// </summary>
    int _luaCompleteRuinIndex = 0;
	// Use this for initialization
	void Awake () {
        // Child objects are looked up by 1-based names, HeroIcon1 through HeroIcon10, each with a
        // HeroCondition child holding the two state texts.
        for (int i = 0; i < MAX_EXPLORE_UNIT_COUNT; ++i ) {
			_exploreUnitList[i].holder = _ExploreUnitListNode.transform.FindChild(string.Format("HeroIcon{0}", (i+1))).gameObject;
			_exploreUnitList[i].unitIcon = _exploreUnitList[i].holder.GetComponent<UISprite>();
			var holderTransform = _exploreUnitList[i].holder.transform;
			var conditionTransform = holderTransform.FindChild("HeroCondition");
			_exploreUnitList[i].conditionNode = conditionTransform.gameObject;
			_exploreUnitList[i].batchedNode = _exploreUnitList[i].conditionNode.transform.FindChild("txt_batched").gameObject;
			_exploreUnitList[i].exploredNode = _exploreUnitList[i].conditionNode.transform.FindChild("txt_Exploration").gameObject;
            _exploreUnitList[i].unit = null;
        }

		// Ruin slots are named Dungeon_1 through Dungeon_5, and each must have the fixed child
		// names used below for its icon, state nodes, buttons and labels.
		for(int i = 0; i < MAX_EXPLORE_RUIN_STAGE_COUNT; ++i) {
		    _exploreRuinStageInfoList[i].holder = _ExploreInfoListNode.transform.FindChild(string.Format("Dungeon_{0}", (i+1))).gameObject;
			var holderTransform = _exploreRuinStageInfoList[i].holder.transform;
			var nameTransform = holderTransform.FindChild("Label");

			_exploreRuinStageInfoList[i].unitIcon = holderTransform.FindChild("HeroIcon").GetComponent<UISprite>();
			_exploreRuinStageInfoList[i].normalNode = holderTransform.FindChild("Cleared").gameObject;
			_exploreRuinStageInfoList[i].exploringNode = holderTransform.FindChild("Going").gameObject;
			_exploreRuinStageInfoList[i].exploringIconNode = holderTransform.FindChild("GoingIcon").gameObject;
			_exploreRuinStageInfoList[i].exploreBtn = holderTransform.FindChild("Btn").gameObject;
            _exploreRuinStageInfoList[i].exploreCompleteBtn = holderTransform.FindChild("ClearIcon").gameObject;
            _exploreRuinStageInfoList[i].exploreLuaCompleteBtn = holderTransform.FindChild("Btn2").gameObject;
            _exploreRuinStageInfoList[i].exploreRuinNameLabel = holderTransform.FindChild("DungeonName_txt").GetComponent<UILabel>();
            _exploreRuinStageInfoList[i].leftTimeLabel = holderTransform.FindChild("Time").GetComponent<UILabel>();
            _exploreRuinStageInfoList[i].ruinStageID = 0;
            _exploreRuinStageInfoList[i].reserveUnitDataID = 0;
        }
	}
    /// <summary>
    /// Reservations are cleared on every open, so a unit dropped on a slot but never sent is
    /// forgotten when the panel is reopened.
    /// </summary>
    public void Show() {
        for (int i = 0; i < MAX_EXPLORE_RUIN_STAGE_COUNT; ++i)
        {
            _exploreRuinStageInfoList[i].reserveUnitDataID = 0;
        }

        _luaCompleteRuinIndex = -1;
        gameObject.SetActive(true);
        _LuaCompleteNode.SetActive(false);
        _PanelAnim.Play("Exploration_open");
        // Blocks world-map camera input while the panel is open; hide() releases it after the
        // close animation.
        _UIMainWorldMapPanel._CameraSystem.SetInputBlock(true);
		_RewardNode.SetActive(false);
		_DragCursor.SetActive(false);

		updateExploreUnitList();
		updateExploreRuinStageList();
	}

    public void Hide()
    {
        // Closing runs as a coroutine so the panel stays active until the close animation has
        // played.
        StartCoroutine(hide());
    }

    IEnumerator hide()
    {
        _PanelAnim.Play("Exploration_close");
        // Waits for the clip's length before releasing input and deactivating; deactivating first
        // would stop this coroutine on the spot.
        yield return new WaitForSeconds(_PanelAnim["Exploration_close"].length);
        _UIMainWorldMapPanel._CameraSystem.SetInputBlock(false);
        gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
		// Redraws the ruin slots about once per second, so remaining-time labels and completion
		// buttons change while the panel stays open.
		_updateLeftTime -= Time.deltaTime;
		if (_updateLeftTime < 0.0f) {
			_updateLeftTime = 1.0f;
			updateExploreRuinStageList();
		}
	}
	
	/// <summary>
	/// Slot i shows the user's i-th unit; slots past the end of the unit list are hidden and their
	/// unit cleared.
	/// </summary>
	void updateExploreUnitList() {
        User user = World.Inst.GetUser();
        Formation formation = user.GetFormation();
        var unitList = user.GetUnitList();
        var batchedUnitList = formation.GetFormationUnitList();
        var reservedExploreInfoList = user.GetExploreRuinStageInfoList();

		for (int i=0; i<MAX_EXPLORE_UNIT_COUNT; ++i) {
			if (unitList.Count <= i) {
				_exploreUnitList[i].holder.SetActive(false);
				_exploreUnitList[i].unit = null;
			} else {
				var dtUnit = unitList[i].GetDTUnit();
				_exploreUnitList[i].holder.SetActive(true);
				_exploreUnitList[i].unit = unitList[i];
				_exploreUnitList[i].unitIcon.spriteName = dtUnit.Icon;
                // The formation check comes first, so a unit that is both in the formation and
                // exploring is shown as batched.
                if (ContainerHelper.IsCondition(batchedUnitList, (formationUnit) => { return formationUnit == dtUnit.ID; })) {
                    _exploreUnitList[i].conditionNode.SetActive(true);
                    _exploreUnitList[i].batchedNode.SetActive(true);
                    _exploreUnitList[i].exploredNode.SetActive(false);
                } else if (ContainerHelper.IsCondition(reservedExploreInfoList, (exploreInfo) => { return exploreInfo.unitDataID == dtUnit.ID; })) {
                    _exploreUnitList[i].conditionNode.SetActive(true);
                    _exploreUnitList[i].batchedNode.SetActive(false);
                    _exploreUnitList[i].exploredNode.SetActive(true);
				} else {
					_exploreUnitList[i].conditionNode.SetActive(false);
					_exploreUnitList[i].batchedNode.SetActive(false);
					_exploreUnitList[i].exploredNode.SetActive(false);
				}
            }
		}
	}
	/// <summary>
	/// For each ruin slot, the slot is hidden if the user has no ruin stage at that index or cannot
	/// enter it. Otherwise it is drawn as exploring, using the user's explore info, or as idle,
	/// possibly with a reserved unit.
	/// </summary>
	void updateExploreRuinStageList() {
		var user = World.Inst.GetUser();
		var unitList = user.GetUnitList();
		var exploreInfoList = user.GetExploreRuinStageInfoList();
		var ruinStageList = user.GetRuinStageList();
		for (int i=0; i<MAX_EXPLORE_RUIN_STAGE_COUNT; ++i) {
            if (ruinStageList.Count <= i || user.CanEnterStage(ruinStageList[i], eStageGrade.None) == false)
            {
				_exploreRuinStageInfoList[i].holder.SetActive(false);
				_exploreRuinStageInfoList[i].ruinStageID = 0;
			} else {
				var ruinStage = DataManager.GetDTStage(ruinStageList[i]);
				_exploreRuinStageInfoList[i].holder.SetActive(true);
				_exploreRuinStageInfoList[i].ruinStageID = ruinStageList[i];
				_exploreRuinStageInfoList[i].exploreRuinNameLabel.text = ruinStage.Name;
				// Its fields are zeroed before the ref call, since a ref argument must be
				// definitely assigned.
				ExploreRuinStageInfo exploreInfo;
				exploreInfo.ruinStageID = 0;
				exploreInfo.unitDataID = 0;
				exploreInfo.startTimeTick = 0;
                if (user.GetExploreRuinStageInfo(ruinStageList[i], ref exploreInfo))
                {
					var unit = DataManager.GetDTUnit(exploreInfo.unitDataID);
					_exploreRuinStageInfoList[i].unitIcon.enabled = true;
					_exploreRuinStageInfoList[i].unitIcon.spriteName = unit.Icon;
					_exploreRuinStageInfoList[i].normalNode.SetActive(false);
					_exploreRuinStageInfoList[i].exploringNode.SetActive(true);
					_exploreRuinStageInfoList[i].exploreBtn.gameObject.SetActive(false);
					var leftSecond = user.GetExploreRuinStageLeftSecond(ruinStageList[i]);
					// Hours and minutes are rounded up to whole minutes. For example, 3661 seconds
					// gives (3661+59)/3600 = 1 hour and (61+59)/60 % 60 = 2 minutes, shown as
					// "01:02". 3599 seconds gives 1 hour and 3658/60 % 60 = 0 minutes, shown as
					// "01:00".
					var leftHour = (leftSecond + 60 - 1) / 3600;
					var leftMinute = ((leftSecond % 3600) + 60 - 1) / 60 % 60;
					_exploreRuinStageInfoList[i].leftTimeLabel.text = string.Format("{0:D2}:{1:D2}", leftHour, leftMinute);
					// Once the exploration time is up, the completion button replaces both the
					// Lua-complete button and the in-progress icon.
					if (user.CheckCompleteExploreRuinStage(ruinStageList[i])) {
                        _exploreRuinStageInfoList[i].exploreCompleteBtn.SetActive(true);
						_exploreRuinStageInfoList[i].exploringIconNode.SetActive(false);
                        _exploreRuinStageInfoList[i].exploreLuaCompleteBtn.SetActive(false);
                    } else {
                        _exploreRuinStageInfoList[i].exploreCompleteBtn.SetActive(false);
						_exploreRuinStageInfoList[i].exploringIconNode.SetActive(true);
                        _exploreRuinStageInfoList[i].exploreLuaCompleteBtn.SetActive(true);
                    }
                } else {
					_exploreRuinStageInfoList[i].normalNode.SetActive(true);
					_exploreRuinStageInfoList[i].exploringNode.SetActive(false);
					// An idle slot shows its reserved unit and the explore button only after a
					// unit has been dropped on it.
					if (0 < _exploreRuinStageInfoList[i].reserveUnitDataID) {
						var unit = DataManager.GetDTUnit(_exploreRuinStageInfoList[i].reserveUnitDataID);
						_exploreRuinStageInfoList[i].unitIcon.enabled = true;
						_exploreRuinStageInfoList[i].unitIcon.spriteName = unit.Icon;
						_exploreRuinStageInfoList[i].exploreBtn.gameObject.SetActive(true);
					} else {
						_exploreRuinStageInfoList[i].unitIcon.enabled = false;
						_exploreRuinStageInfoList[i].exploreBtn.gameObject.SetActive(false);
					}
					_exploreRuinStageInfoList[i].leftTimeLabel.text = string.Format("00:00");
                    _exploreRuinStageInfoList[i].exploreCompleteBtn.SetActive(false);
                    _exploreRuinStageInfoList[i].exploringIconNode.SetActive(false);
                    _exploreRuinStageInfoList[i].exploreLuaCompleteBtn.SetActive(false);
                }
            }
        }
    }
	/// <summary>
	/// Finds the slot whose explore button raised the click and sends the request if the user-side
	/// check passes. It then clears the local reservation, because the slot now shows the exploring
	/// state. Both views are redrawn so the unit row marks the unit as exploring.
	/// </summary>
	public void OnClickExplore(UIAction uiAction) {
		var user = World.Inst.GetUser();
		for (int i = 0; i < _exploreRuinStageInfoList.Length; ++i) {
			if (_exploreRuinStageInfoList[i].exploreBtn.gameObject == uiAction.gameObject) {
                if (user.CheckRequestExploreRuinStage(_exploreRuinStageInfoList[i].ruinStageID, _exploreRuinStageInfoList[i].reserveUnitDataID) == false)
                {
					// A failed check leaves the reservation and both views unchanged.
					return;
                }
                user.RequestExploreRuinStage(_exploreRuinStageInfoList[i].ruinStageID, _exploreRuinStageInfoList[i].reserveUnitDataID);
                _exploreRuinStageInfoList[i].reserveUnitDataID = 0;
                SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Exploration");
                break;
            }
        }
        updateExploreRuinStageList();
        updateExploreUnitList();
    }
    /// <summary>
    /// Opens the Lua-complete confirmation for the clicked slot and records its index for
    /// OnClickLuaCompleteExploreConfirm. The cost label turns gray when the user's Lua is below the
    /// cost, for example a cost of 30 with 20 Lua.
    /// </summary>
    public void OnClickLuaCompleteExplore(UIAction uiAction) {
        var user = World.Inst.GetUser();
        for (int i = 0; i < _exploreRuinStageInfoList.Length; ++i) {
            if (_exploreRuinStageInfoList[i].exploreLuaCompleteBtn.gameObject == uiAction.gameObject) {
				_LuaCompleteNode.SetActive(true);
                var cost = user.GetLuaCompleteCostExploreRuinStage(_exploreRuinStageInfoList[i].ruinStageID);
				_LuaCompleteCostLabel.text = cost.ToString();
				if (user.Lua < cost) {
					_LuaCompleteCostLabel.color = Color.gray;
				} else {
					_LuaCompleteCostLabel.color = Color.white;
				}
				_luaCompleteRuinIndex = i;
				return;
            }
        }
    }
    public void OnClickLuaCompleteExploreConfirm() {
        var user = World.Inst.GetUser();
		// -1 means the popup has no slot to complete, so it only closes.
		if (_luaCompleteRuinIndex < 0) {
			_LuaCompleteNode.SetActive(false);
			return;
		}
        ExploreRuinStageRewardInfo rewardInfo;
		// true asks for completion by paying Lua; if the request fails, the popup stays open and
		// the index is kept.
		if (user.RequestCompleteExploreRuinStage(_exploreRuinStageInfoList[_luaCompleteRuinIndex].ruinStageID, true, out rewardInfo) == false) {
			return;
		}
		_LuaCompleteNode.SetActive(false);
		updateExploreUnitList();
		updateExploreRuinStageList();
		// Redraws the main panel's user info after the Lua payment, before the reward popup
		// starts.
		GameSceneManager.Inst._UIMainPanel.UpdateUserInfo ();
		StartCoroutine(showExploreReward(rewardInfo));
		_luaCompleteRuinIndex = -1;
	}
    public void OnClickLuaCompleteExploreConfirmClose() {
		_luaCompleteRuinIndex = -1;
		_LuaCompleteNode.SetActive(false);
	}
    /// <summary>
    /// Completion after the timer has ended: the slot's state is checked again, and false is passed
    /// so no Lua is paid.
    /// </summary>
    public void OnClickCompleteExplore(UIAction uiAction) {
		var user = World.Inst.GetUser();
        for (int i = 0; i < _exploreRuinStageInfoList.Length; ++i) {
            if (_exploreRuinStageInfoList[i].exploreCompleteBtn.gameObject == uiAction.gameObject) {
                if (user.CheckCompleteExploreRuinStage(_exploreRuinStageInfoList[i].ruinStageID) == false) {
                    return;
                }
                ExploreRuinStageRewardInfo rewardInfo;
                if (user.RequestCompleteExploreRuinStage(_exploreRuinStageInfoList[i].ruinStageID, false, out rewardInfo) == false) {
                    return;
                }
                updateExploreUnitList();
                updateExploreRuinStageList();
                StartCoroutine(showExploreReward(rewardInfo));
                return;
            }
        }
    }

	/// <summary>
	/// Called during a drag from a unit icon. It ignores icons with no unit and units the user
	/// cannot send exploring. Otherwise it remembers the unit's data ID and moves the cursor sprite
	/// to the pointer.
	/// </summary>
	public void OnDragCallBack(UIActionDragInfo dragInfo) {
		Unit unit = null;
		for (int i = 0; i < MAX_EXPLORE_UNIT_COUNT; ++i) {
			if (_exploreUnitList[i].holder == dragInfo.uiAction.gameObject) {
				unit = _exploreUnitList[i].unit;
				break;
			}
		}
		if (unit == null)
        { 
            return;
        }
		var user = World.Inst.GetUser();
		if (user.CanExploreUnit(unit.GetDataID()) == false)
        { 
			return;
		}
        var dtUnit = unit.GetDTUnit();
		_dragUnitDataId = unit.GetDataID();
		_DragCursor.SetActive(true);
		var icon = _DragCursor.GetComponent<UISprite>();
		icon.spriteName = dtUnit.Icon;
		var dragPos = dragInfo.dragPos;
		// Screen pixels are turned into clamped viewport coordinates, so the cursor stays on
		// screen. For example, (480, 320) on a 960x640 screen becomes (0.5, 0.5).
		dragPos.x = Mathf.Clamp01 (dragPos.x / Screen.width);
		dragPos.y = Mathf.Clamp01 (dragPos.y / Screen.height);
		_DragCursor.transform.position = UICamera.mainCamera.ViewportToWorldPoint (dragPos);
	}
	/// <summary>
	/// Drops the dragged unit onto whichever ruin slot collider the UI camera's ray hits at the
	/// release point; a miss still hides the cursor and resets the drag.
	/// </summary>
	public void OnDragCompleteCallBack(UIActionDragInfo dragInfo) {
		var user = World.Inst.GetUser();
		RaycastHit hitInfo;
		var cam = UICamera.mainCamera;
		var ray = cam.ScreenPointToRay(dragInfo.dragPos);
		if (Physics.Raycast(ray, out hitInfo)) {
			for (int i = 0; i < _exploreRuinStageInfoList.Length; ++i) {
				// Only a ray hitting a slot holder's own collider matches here.
				if (_exploreRuinStageInfoList[i].holder == hitInfo.collider.gameObject) {
					changeReserveExploreUnit(i, _dragUnitDataId);
					SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardSet");
					break;
				}
			}
		}
		_DragCursor.SetActive(false);
		_dragUnitDataId = 0;
		updateExploreRuinStageList();
	}

    /// <summary>
    /// Reserves a unit for a slot after the user-side check. The unit is first removed from every
    /// other slot, so it is reserved in at most one slot. Any earlier reservation on the target
    /// slot is overwritten.
    /// </summary>
    void changeReserveExploreUnit(int ruinStageIndex, int unitDataID) {
        var user = World.Inst.GetUser();
        if (user.CheckRequestExploreRuinStage(_exploreRuinStageInfoList[ruinStageIndex].ruinStageID, unitDataID) == false)
        {
            return;
        }
        for (int i = 0; i < MAX_EXPLORE_RUIN_STAGE_COUNT; ++i) {
            if (_exploreRuinStageInfoList[i].reserveUnitDataID == unitDataID) {
                _exploreRuinStageInfoList[i].reserveUnitDataID = 0;
            }
        }
        _exploreRuinStageInfoList[ruinStageIndex].reserveUnitDataID = unitDataID;
    }
	/// <summary>
	/// Coroutine for the reward popup. It fills the item icons and the unit's experience display,
	/// animates the gauge from the old experience to the new, and only then shows the close button.
	/// </summary>
	IEnumerator showExploreReward(ExploreRuinStageRewardInfo rewardInfo) {
        _RewardNode.SetActive(true);
        _RewardCloseBtnNode.SetActive(false);
        var user = World.Inst.GetUser();
        var unit = user.GetUnit(rewardInfo.unitDataID);
		var dtUnit = unit.GetDTUnit();
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GetItem");
		for (int i = 0; i < _RewardItemList.Length; ++i) {
			if (rewardInfo.acquireItemList.Count <= i) {
				_RewardItemList[i].enabled = false;
            } else {
                _RewardItemList[i].enabled = true;
                var dtItem = DataManager.GetDTItem(rewardInfo.acquireItemList[i]);
                _RewardItemList[i].spriteName = dtItem.Icon;
            }
        }
        _RewardUnitExpHolder.unitIcon.spriteName = dtUnit.Icon;
		// The level label starts at the old level and switches to the new one when the gauge wraps
		// past full.
		_RewardUnitExpHolder.unitLevelLabel.text = string.Format("LV.{0}", rewardInfo.prevUnitLevel);
        _RewardUnitExpHolder.unitCurExpLabel.text = rewardInfo.unitExp.ToString();
		_RewardUnitExpHolder.unitNeedExpLabel.text = Unit.GetUnitLevelUpNeedExp(rewardInfo.unitLevel).ToString();
		var prevUnitNeedExp = Unit.GetUnitLevelUpNeedExp(rewardInfo.prevUnitLevel);
		// A requirement of zero or less shows a full gauge instead of dividing by it.
		if (prevUnitNeedExp <= 0) {
			_RewardUnitExpHolder.expGauge.fillAmount = 1.0f;
		} else {
			_RewardUnitExpHolder.expGauge.fillAmount = (float)rewardInfo.prevUnitExp / (float)prevUnitNeedExp;
		}
        _RewardUnitExpHolder.levelUpEffect.SetActive(false);
        if (rewardInfo.prevUnitExp != rewardInfo.unitExp || rewardInfo.prevUnitLevel != rewardInfo.unitLevel) {
            float prevFillAmount = (float)rewardInfo.prevUnitExp / (float)Unit.GetUnitLevelUpNeedExp(rewardInfo.prevUnitLevel);
            float curFillAmount = (float)rewardInfo.unitExp / (float)Unit.GetUnitLevelUpNeedExp(rewardInfo.unitLevel);
            // For example, old experience 80/100 is 0.8, and new experience 30/120 after a
            // level-up is 0.25. The gauge must then travel 0.25 - 0.8 + 1 = 0.45. If the amount is
            // zero or less, the loop never runs.
            float chargeFillAmount = curFillAmount - prevFillAmount;
            if (rewardInfo.prevUnitLevel < rewardInfo.unitLevel) {
                chargeFillAmount += 1.0f;
            }
            float leftFillAmount = chargeFillAmount;
            while(0.0f < leftFillAmount) {
				// Each frame adds chargeFillAmount times the frame time, so the fill takes about
				// one second whatever its size.
				float deltaFillAmount = chargeFillAmount * Time.deltaTime;
				prevFillAmount += deltaFillAmount;
				leftFillAmount -= deltaFillAmount;
                // Going past 1.0 wraps the gauge back and plays the level-up sound and effect.
                if (1.0f <= prevFillAmount) {
                    prevFillAmount -= 1.0f;
                    SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_LevelUp");
                    _RewardUnitExpHolder.levelUpEffect.SetActive(true);
                    _RewardUnitExpHolder.unitLevelLabel.text = string.Format("LV.{0}", rewardInfo.unitLevel);
                }
                _RewardUnitExpHolder.expGauge.fillAmount = prevFillAmount;
                yield return null;
            }
        }
		// The close button appears only after the gauge animation ends.
		_RewardCloseBtnNode.SetActive(true);
	}

	public void OnClickRewardCloseBtn() {
		_RewardNode.SetActive(false);
    }
    public void OnClickCloseBtn()
    {
        Hide();
    }

    /// <summary>
    /// Closes the reward popup if it is open, and otherwise the whole panel, so one cancel input
    /// backs out one layer at a time.
    /// </summary>
    public void OnClickCancel()
    {
        if (_RewardNode.activeSelf)
        {
            OnClickRewardCloseBtn();
        }
        else
        {
            OnClickCloseBtn();
        }
    }
}
