/*
 * Runs the battle HUD for a dungeon stage. Awake caches the widgets for four party slots (two
 * skill cards each) and four potion slots. Open redraws every section once, Update redraws units
 * and the boss bar every frame, and StageEventHandler redraws groups of sections when StageManager
 * reports room moves, dungeon events or ambushes. Taps on move arrows, search, skill cards,
 * potions, speed and the reserve button go to StageManager or Dungeon, often inside coroutines
 * that raise _BlockNode while clips play. The flags _isPlayMoveAnim, each card's isPlayAnim and
 * _reserveClickEventType decide what is shown and which taps are ignored, and tutorials reuse the
 * same click handlers.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 전투 패널
/// </summary>
public class UIBattlePanel : UIBasePanel
{
	/// <summary>
	/// Instance field initializers size _unitHolderList and _potionHolderList from these statics
	/// when the panel object is created. Changing them afterwards does not resize arrays that
	/// already exist.
	/// </summary>
	public static int MAX_UNIT_COUNT = 4;
	public static int MAX_UNIT_SKILL_CARD_COUNT = 2;
	public static int MAX_MONSTER_POS_COUNT = 8;
	public static int MAX_POTION_COUNT = 4;

	/// <summary>
	/// PlayStageMoveAnim plays a direction state on this animator from time zero. It measures the
	/// walk length from the first clip in its controller.
	/// </summary>
	[SerializeField] public Animator _MoveAnimator;
	/// <summary>
	/// Shown whenever a reserve click event is armed. OnClickReserveEvent hides it, except in Block
	/// mode.
	/// </summary>
	[SerializeField] public GameObject _StageReserveEventBtnNode;
	/// <summary>
	/// Turned on before the explore reveal, search and move clips. Only playExploreAnim turns it
	/// off again, at its end.
	/// </summary>
	[SerializeField] public GameObject _BlockNode;
	/// <summary>
	/// Awake looks up the children PotionIcon_1..4 and PotionCount_1..4 under this node.
	/// </summary>
	[SerializeField] public Transform _PotionNode;

	[SerializeField] public GameObject _DungeonClearMenuNode;
	[SerializeField] public GameObject _GroupEventSelectNode;
	[SerializeField] public GameObject _StageDescNode;
	/// <summary>
	/// Filled by updateStageInfo only for Ruin and Maze stages.
	/// </summary>
	[SerializeField] public UILabel _StageMaxRoundLabel;
	[SerializeField] public UILabel _StageCurRoundLabel;

	[SerializeField] public UILabel _FrontFormationLevelLabel;
	[SerializeField] public UILabel _FrontFormationBonusValueLabel;
	[SerializeField] public UILabel _BackFormationLevelLabel;
	[SerializeField] public UILabel _BackFormationBonusValueLabel;

	[SerializeField] public GameObject _ExploreNode;
	[SerializeField] public UISprite _ExploreForwardIcon;
	[SerializeField] public UISprite _ExploreLeftIcon;
	[SerializeField] public UISprite _ExploreRightIcon;
	[SerializeField] public UISprite _ExploreBackIcon;
	[SerializeField] public GameObject _ExploreForwardLockNode;
	[SerializeField] public GameObject _ExploreLeftLockNode;
	[SerializeField] public GameObject _ExploreRightLockNode;
	[SerializeField] public GameObject _ExploreBackLockNode;
	/// <summary>
	/// Each of these plays its "Lock_Room_unlock" clip when playMove enters a locked room in that
	/// direction.
	/// </summary>
	[SerializeField] public Animation _ExploreForwardUnlockAnim;
	[SerializeField] public Animation _ExploreLeftUnlockAnim;
	[SerializeField] public Animation _ExploreRightUnlockAnim;
	[SerializeField] public Animation _ExploreBackUnlockAnim;
	/// <summary>
	/// Open fills every label with the same cost text built from Config.LOCK_ROOM_CONSUME_STAMINA.
	/// </summary>
	[SerializeField] public UILabel[] _ExploreUnlockManaLabelList;

	/// <summary>
	/// updateExplore shows exactly one of these two nodes, depending on whether the current room's
	/// hidden event is cleared.
	/// </summary>
	[SerializeField] public GameObject _ExploreSearchOn;
	[SerializeField] public GameObject _ExploreSearchOff;

	/// <summary>
	/// Every texture in this list gets the same background in updateMapBG and ChangeBossMapBG.
	/// </summary>
	[SerializeField] public UITexture[] _MapBGTextureList;
	[SerializeField] public GameObject _BossBGChangeEffectNode;
	[SerializeField] public UITexture _BossSubBGTexture;
	

	[SerializeField] public GameObject _SkillDescNode;
	[SerializeField] public UILabel _SkillNameLabel;
	[SerializeField] public UILabel _SkillExplainLabel;

	[SerializeField] public GameObject _MenuNode;
	[SerializeField] public GameObject _BossHpBarNode;
	[SerializeField] public UISprite _BossHpGauge;
	[SerializeField] public UILabel _BossHpText;
	[SerializeField] public UIBuff _BossUIBuff;

	/// <summary>
	/// Awake reads entries 0 to MAX_UNIT_COUNT-1 of the serialized array, so the inspector must
	/// supply at least that many holders.
	/// </summary>
	[SerializeField] public GameObject[] _UnitHolderNodeList = new GameObject[MAX_UNIT_COUNT];

	[SerializeField] public Transform[] _UnitNodeList = new Transform[MAX_UNIT_COUNT];

	[SerializeField] public UISkillCombo _UISkillCombo;

	[SerializeField] public UIDungeonMap _UIDungeonMap;
	[SerializeField] public Transform _UIUnitNode;

	[SerializeField] public UILabel _AcquireGoldLabel;
	[SerializeField] public GameObject _StaminaNode;
	[SerializeField] public UILabel _StaminaLabel;
	[SerializeField] public UISprite _SpeedX2Icon;
	[SerializeField] public UISprite _SpeedX2LockIcon;

	[SerializeField] public Animator _AnimBattleStartNormal;
	[SerializeField] public Animator _AnimBattleStartSearch;
	[SerializeField] public Animator _AnimBattleStartAmbush;

	[SerializeField] public Animator _AnimBattleStartGroup1;
	[SerializeField] public Animator _AnimBattleStartGroup2;
	[SerializeField] public Animator _AnimBattleStartGroup3;

	[SerializeField] public Animator _AnimBattleStartGroupAmbush1;
	[SerializeField] public Animator _AnimBattleStartGroupAmbush2;
	[SerializeField] public Animator _AnimBattleStartGroupAmbush3;

	[SerializeField] public Animator _AnimBattleStartBoss;
	[SerializeField] public Animator _AnimStageClear;
	[SerializeField] public Animator _AnimStageFail;

	[SerializeField] public Animation _AnimFrontLine;
	[SerializeField] public Animation _AnimBackLine;
	
	/// <summary>
	/// Cached widgets for one party slot. Slot i always shows StageManager.GetBattleUnit(i), and
	/// every method here relies on that index match.
	/// </summary>
	public struct UnitHolder
	{
		public GameObject holder;
		public UILabel unitLevelLabel;
		public UISprite unitHpGauge;
		public UILabel unitHpLabel;
		public UISprite unitAttackGauge;
		public UnitSkillCardHolder[] unitSkillCardHolderList;
		public UIBuff uiBuff;
		public UIPassive uiPassive;
		public GameObject _ambushEffectNode;
		public GameObject defendEffectNode;
		public GameObject noticeEffectNode;
	};
	/// <summary>
	/// The elements are structs, so the code always writes through _unitHolderList[i].field.
	/// Copying an element into a local variable and changing the copy would leave the array
	/// unchanged.
	/// </summary>
	private UnitHolder[] _unitHolderList = new UnitHolder[MAX_UNIT_COUNT];

	/// <summary>
	/// cardDataId is the id of the card drawn last, and 0 means none. updateUnit compares it with
	/// the current card to spot a newly drawn card. isPlayAnim stays true while playCardSpawnAnim
	/// runs for the slot, and taps on the card are ignored during that time.
	/// </summary>
	public struct UnitSkillCardHolder
	{
		public GameObject holder;
		public Animation cardAnim;
		public UISprite cardIcon;
		public UISprite cooltimeIcon;
		public UISprite reserverIcon;
		public UISprite cardTypeIcon;
		public UILabel cardLevelLabel;
		public UISprite cardAreaIcon;
		public bool isPlayAnim;
		public int cardDataId;
	};

	/// <summary>
	/// Slot order is fixed across the class: 0 heal, 1 cure, 2 revive, 3 stamina.
	/// updatePotionHolder and OnClickPotion both depend on this order.
	/// </summary>
	public struct PotionHolder
	{
		public UISprite potionIcon;
		public UILabel potionCountLabel;
	};
	private PotionHolder[] _potionHolderList = new PotionHolder[MAX_POTION_COUNT];

	/// <summary>
	/// Chooses what OnClickReserveEvent does. ChangeLobby exits the stage first. FinishTreasure
	/// only runs the callback. Block ignores the tap and leaves the button armed.
	/// </summary>
	public enum ReserveClickEventType
	{
		None = 0,
		ChangeLobby,
		FinishTreasure,
		Block
	};
	private ReserveClickEventType _reserveClickEventType;
	/// <summary>
	/// Run once by OnClickReserveEvent, then cleared.
	/// </summary>
	private System.Action _reserveClickCallBack;
	/// <summary>
	/// Set by ShowGroupEventSelectMenu. The group start and escape buttons call it with true or
	/// false.
	/// </summary>
	private System.Action<bool> _groupBattleSelectAction;

	/// <summary>
	/// Resolves all widgets by child name once, so the update methods never search the hierarchy.
	/// If a named child is absent, FindChild returns null and the chained GetComponent or
	/// gameObject call throws.
	/// </summary>
	void Awake()
	{
		_reserveClickEventType = ReserveClickEventType.None;
		_StageReserveEventBtnNode.SetActive(false);

		for (int i = 0; i < MAX_UNIT_COUNT; ++i)
		{
			_unitHolderList[i].holder = _UnitHolderNodeList[i];
			Transform unitHolderNode = _unitHolderList[i].holder.transform;
			Transform heroCardNode = unitHolderNode.FindChild("HeroCard").transform;
			_unitHolderList[i].unitLevelLabel = heroCardNode.FindChild("CardLevel").GetComponent<UILabel>();
			_unitHolderList[i].unitHpGauge = heroCardNode.FindChild("HeroHpGauge").GetComponent<UISprite>();
			_unitHolderList[i].unitHpLabel = heroCardNode.FindChild("HpValue").GetComponent<UILabel>();
			_unitHolderList[i].unitAttackGauge = heroCardNode.FindChild("AttackGauge").GetComponent<UISprite>();
			// Only indices 0 and 1 are filled below, so the slot count and these two blocks must
			// stay in step.
			_unitHolderList[i].unitSkillCardHolderList = new UnitSkillCardHolder[MAX_UNIT_SKILL_CARD_COUNT];
			
			Transform skillSlot1 = unitHolderNode.FindChild("Skillslot1").transform;
			_unitHolderList[i].unitSkillCardHolderList[0].holder = skillSlot1.gameObject;
			_unitHolderList[i].unitSkillCardHolderList[0].cardAnim = skillSlot1.FindChild("SkillCard").GetComponent<Animation>();
			// The icon, cooldown, reserve, level, type and area widgets all sit under the
			// SkillCard animation node, inside its SkillCardIcon child.
			_unitHolderList[i].unitSkillCardHolderList[0].cardIcon = _unitHolderList[i].unitSkillCardHolderList[0].cardAnim.transform.FindChild("SkillCardIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[0].cooltimeIcon = _unitHolderList[i].unitSkillCardHolderList[0].cardIcon.transform.FindChild("CoolTimeImg").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[0].reserverIcon = _unitHolderList[i].unitSkillCardHolderList[0].cardIcon.transform.FindChild("ReserveSkillIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[0].cardLevelLabel = _unitHolderList[i].unitSkillCardHolderList[0].cardIcon.transform.FindChild("CardLevel").GetComponent<UILabel>();
			_unitHolderList[i].unitSkillCardHolderList[0].cardTypeIcon = _unitHolderList[i].unitSkillCardHolderList[0].cardIcon.transform.FindChild("SkillTypeIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[0].cardAreaIcon = _unitHolderList[i].unitSkillCardHolderList[0].cardIcon.transform.FindChild("SkillAreaIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[0].isPlayAnim = false;
			// Starting at 0 means any card with a nonzero id counts as new on the first redraw,
			// which plays its spawn clip.
			_unitHolderList[i].unitSkillCardHolderList[0].cardDataId = 0;

			Transform skillSlot2 = unitHolderNode.FindChild("Skillslot2").transform;
			_unitHolderList[i].unitSkillCardHolderList[1].holder = skillSlot2.gameObject;
			_unitHolderList[i].unitSkillCardHolderList[1].cardAnim = skillSlot2.FindChild("SkillCard").GetComponent<Animation>();
			_unitHolderList[i].unitSkillCardHolderList[1].cardIcon = _unitHolderList[i].unitSkillCardHolderList[1].cardAnim.transform.FindChild("SkillCardIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[1].cooltimeIcon = _unitHolderList[i].unitSkillCardHolderList[1].cardIcon.transform.FindChild("CoolTimeImg").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[1].reserverIcon = _unitHolderList[i].unitSkillCardHolderList[1].cardIcon.transform.FindChild("ReserveSkillIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[1].cardLevelLabel = _unitHolderList[i].unitSkillCardHolderList[1].cardIcon.transform.FindChild("CardLevel").GetComponent<UILabel>();
			_unitHolderList[i].unitSkillCardHolderList[1].cardTypeIcon = _unitHolderList[i].unitSkillCardHolderList[1].cardIcon.transform.FindChild("SkillTypeIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[1].cardAreaIcon = _unitHolderList[i].unitSkillCardHolderList[1].cardIcon.transform.FindChild("SkillAreaIcon").GetComponent<UISprite>();
			_unitHolderList[i].unitSkillCardHolderList[1].isPlayAnim = false;
			_unitHolderList[i].unitSkillCardHolderList[1].cardDataId = 0;

			_unitHolderList[i].uiBuff = unitHolderNode.FindChild("BuffIcon").GetComponent<UIBuff>();
			_unitHolderList[i].uiPassive = unitHolderNode.FindChild("PassiveTitle").GetComponent<UIPassive>();
			// Initialize runs once per holder here, before any ShowPassiveInfo call.
			_unitHolderList[i].uiPassive.Initialize();

			// The effect nodes start hidden. Later code switches them off and on again to replay
			// them.
			_unitHolderList[i]._ambushEffectNode = unitHolderNode.FindChild("caution").gameObject;
			_unitHolderList[i]._ambushEffectNode.SetActive(false);

			_unitHolderList[i].defendEffectNode = unitHolderNode.FindChild("defend").gameObject;
			_unitHolderList[i].defendEffectNode.SetActive(false);
			
			_unitHolderList[i].noticeEffectNode = unitHolderNode.FindChild("notice").gameObject;
			_unitHolderList[i].noticeEffectNode.SetActive(false);
		}

		for (int i = 0; i < MAX_POTION_COUNT; ++i)
		{
			// Child names are numbered from 1, so slot i=0 looks up "PotionIcon_1" and
			// "PotionCount_1".
			_potionHolderList[i].potionIcon = _PotionNode.FindChild(string.Format("PotionIcon_{0}", i + 1)).GetComponent<UISprite>();
			_potionHolderList[i].potionCountLabel = _PotionNode.FindChild(string.Format("PotionCount_{0}", i + 1)).GetComponent<UILabel>();
		}
	}

	/// <summary>
	/// Hides the reserve button, skill description and group menu, then redraws every section once
	/// so the panel is consistent before the first Update.
	/// </summary>
	public override void Open()
	{
		_reserveClickEventType = ReserveClickEventType.None;
		_StageReserveEventBtnNode.SetActive(false);
		_SkillDescNode.gameObject.SetActive(false);
		_GroupEventSelectNode.SetActive(false);
		
		updateUnit();
		updateFormationInfo();
		updateStageInfo();
		updatePotionHolder();
		updateDungeonMap();
		UpdateStaminaLabel();
		ResetUIBuffOwnerActor();
		updateMapBG();
		UpdateAcquireGold();
		HideDungeonClearMenu();

		// With a cost of 5 each label reads "MANA -5".
		for (int i = 0; i < _ExploreUnlockManaLabelList.Length; i++)
			_ExploreUnlockManaLabelList[i].text = string.Format("MANA -{0}", Config.LOCK_ROOM_CONSUME_STAMINA);

		_BossBGChangeEffectNode.SetActive(false);
		_BossSubBGTexture.gameObject.SetActive(false);
		// Tutorial stages hide the menu button.
		if (StageManager.Inst.IsTutorialStage)
		{
			_MenuNode.SetActive(false);
		}
		else
		{
			_MenuNode.SetActive(true);
		}
	}

	/// <summary>
	/// Only activates the object and redraws nothing. Update refreshes units and the boss bar on
	/// the next frame.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Deactivating the object stops its running coroutines, so playCardSpawnAnim never gets to
	/// clear isPlayAnim. Resetting the flags here keeps cards tappable, and every card counts as
	/// new when the panel returns.
	/// </summary>
	public void Hide()
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			for(int j=0; j < _unitHolderList[i].unitSkillCardHolderList.Length; ++j)
			{
				this._unitHolderList[i].unitSkillCardHolderList[j].cardDataId = 0;
				this._unitHolderList[i].unitSkillCardHolderList[j].isPlayAnim = false;
			}
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Binds each slot's buff widget to the unit in the same slot. Empty slots keep whatever owner
	/// they had before.
	/// </summary>
	public void ResetUIBuffOwnerActor()
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
			if (null == battleUnit)
				continue;
			_unitHolderList[i].uiBuff.SetOwnerActor(battleUnit);
		}
	}

	/// <summary>
	/// Unbinds the buff widgets, but only for slots that currently hold a unit.
	/// </summary>
	public override void Close()
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
			if (null == battleUnit)
				continue;
			_unitHolderList[i].uiBuff.SetOwnerActor(null);
		}
	}

	/// <summary>
	/// Shows the direction arrows only in a Room event, outside a move clip, and while the stage
	/// has neither failed nor reached DungeonSuccess. Each arrow is white if a room exists that way
	/// and gray if not. The lock overlay appears only over an existing locked room.
	/// </summary>
	private void updateExplore()
	{
		if (eDungeonEventType.Room != StageManager.Inst.GetCurDungeonEventType()
			|| _isPlayMoveAnim
			|| eStageState.StageFail == StageManager.Inst.GetStageState()
			|| eStageState.DungeonSuccess == StageManager.Inst.GetStageState())
		{
			_ExploreNode.SetActive(false);
			return;
		}

		Dungeon dungeon = StageManager.Inst.GetDungeon();
		int curRoomIndex = dungeon.GetCurRoomIndex();

		// The visibility has to be read before the SetActive(true) below. Otherwise the reveal
		// clip would never be detected as needed.
		bool isFirstShow = false;
		if (!_ExploreNode.activeSelf)
			isFirstShow = true;
		_ExploreNode.SetActive(true);

		if (null != dungeon.GetMoveRoom(eMoveStage.Forward))
		{
			_ExploreForwardIcon.color = Color.white;
			Dungeon.Room room = dungeon.GetMoveRoom(eMoveStage.Forward);
			if (room.isLock)
				_ExploreForwardLockNode.SetActive(true);
			else
				_ExploreForwardLockNode.SetActive(false);
		}
		else
		{
			_ExploreForwardIcon.color = Color.gray;
			_ExploreForwardLockNode.SetActive(false);
		}

		if (null != dungeon.GetMoveRoom(eMoveStage.Left))
		{
			_ExploreLeftIcon.color = Color.white;
			Dungeon.Room room = dungeon.GetMoveRoom(eMoveStage.Left);
			if (room.isLock)
				_ExploreLeftLockNode.SetActive(true);
			else
				_ExploreLeftLockNode.SetActive(false);
		}
		else
		{
			_ExploreLeftIcon.color = Color.gray;
			_ExploreLeftLockNode.SetActive(false);
		}

		if (null != dungeon.GetMoveRoom(eMoveStage.Right))
		{
			_ExploreRightIcon.color = Color.white;
			Dungeon.Room room = dungeon.GetMoveRoom(eMoveStage.Right);
			if (room.isLock)
				_ExploreRightLockNode.SetActive(true);
			else
				_ExploreRightLockNode.SetActive(false);
		}
		else
		{
			_ExploreRightIcon.color = Color.gray;
			_ExploreRightLockNode.SetActive(false);
		}

		if (null != dungeon.GetMoveRoom(eMoveStage.Back))
		{
			_ExploreBackIcon.color = Color.white;
			Dungeon.Room room = dungeon.GetMoveRoom(eMoveStage.Back);
			if (room.isLock)
				_ExploreBackLockNode.SetActive(true);
			else
				_ExploreBackLockNode.SetActive(false);
		}
		else
		{
			_ExploreBackIcon.color = Color.gray;
			_ExploreBackLockNode.SetActive(false);
		}

		// Search is offered until the current room's hidden event is cleared.
		if (!dungeon.IsClearHiddenEventType(curRoomIndex))
		{
			_ExploreSearchOn.SetActive(true);
			_ExploreSearchOff.SetActive(false);
		}
		else
		{
			_ExploreSearchOn.SetActive(false);
			_ExploreSearchOff.SetActive(true);
		}

		// Only a hidden-to-shown change plays the reveal clip. Later calls while the node is
		// already visible just refresh icons.
		if (isFirstShow)
		{
			_BlockNode.SetActive(true);
			StartCoroutine("playExploreAnim",true);
		}
	}

	/// <summary>
	/// show=true plays Explore_on and waits its length. show=false plays Explore_off, waits, then
	/// deactivates the node. Both paths end by clearing _BlockNode, which lets the search and move
	/// coroutines yield on this to release input.
	/// </summary>
	IEnumerator playExploreAnim(bool show)
	{
		Animation anim = _ExploreNode.GetComponent<Animation>();
		if (show)
		{
			anim.Play("Explore_on");
			yield return new WaitForSeconds(anim["Explore_on"].length);
		}
		else
		{
			anim.Play("Explore_off");
			yield return new WaitForSeconds(anim["Explore_off"].length);
			_ExploreNode.SetActive(false);
		}
		_BlockNode.SetActive(false);
	}

	/// <summary>
	/// Uses the same visibility rule as updateExplore. Each slot takes its icon from the item table
	/// and its count from StageManager.
	/// </summary>
	private void updatePotionHolder()
	{
		if (eDungeonEventType.Room != StageManager.Inst.GetCurDungeonEventType()
			|| _isPlayMoveAnim
			|| eStageState.StageFail == StageManager.Inst.GetStageState()
			|| eStageState.DungeonSuccess == StageManager.Inst.GetStageState())
		{
			_PotionNode.gameObject.SetActive(false);
			return;
		}
		_PotionNode.gameObject.SetActive(true);

		User user = World.Inst.GetUser();

		for (int i = 0; i < _potionHolderList.Length; ++i)
		{
			int itemDataId = 0;
			int itemCount = 0;
			// The default branch returns from the whole method rather than skipping one slot.
			switch (i)
			{
				case 0:
				{
					itemDataId = StageManager.Inst.HealPotionDataID;
					itemCount = StageManager.Inst.HealPotionCount;
				}
				break;
				case 1:
				{
					itemDataId = StageManager.Inst.CurePotionDataID;
					itemCount = StageManager.Inst.CurePotionCount;
				}
				break;
				case 2:
				{
					itemDataId = StageManager.Inst.RevivePotionDataID;
					itemCount = StageManager.Inst.RevivePotionCount;
				}
				break;
				case 3:
				{
					itemDataId = StageManager.Inst.StaminaPotionDataID;
					itemCount = StageManager.Inst.StaminaPotionCount;
				}
				break;
				default:
				{
					return;
				}
			}

			DTItem dtItem = DataManager.GetDTItem(itemDataId);
			_potionHolderList[i].potionIcon.spriteName = dtItem.Icon;
			
			// An empty slot still shows its icon, grayed, with "0" as the count.
			if (itemCount == 0)
			{
				_potionHolderList[i].potionCountLabel.text = "0";
				_potionHolderList[i].potionCountLabel.color = Color.gray;
				_potionHolderList[i].potionIcon.color = Color.gray;
			}
			else
			{
				_potionHolderList[i].potionCountLabel.text = itemCount.ToString();
				_potionHolderList[i].potionCountLabel.color = Color.white;
				_potionHolderList[i].potionIcon.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Loads "Textures/bg/&lt;MapBG&gt;" for the current dungeon. If the asset is not found,
	/// Resources.Load returns null, and null is assigned to every texture.
	/// </summary>
	private void updateMapBG()
	{
		int dungeonDataId = StageManager.Inst.DungeonDataID;
		DTDungeon dtDungeon = DataManager.GetDTDungeon(dungeonDataId);

		Texture2D mapTexture;
		mapTexture = Resources.Load(string.Format("Textures/bg/{0}", dtDungeon.MapBG)) as Texture2D;

		for (int i = 0; i < _MapBGTextureList.Length; ++i)
			_MapBGTextureList[i].mainTexture = mapTexture;
	}
    
    /// <summary>
    /// Switching the node off and then on restarts it even when it is already active.
    /// </summary>
    public void ShowBossBGChangeEffect()
    {
        _BossBGChangeEffectNode.SetActive(false);
	    _BossBGChangeEffectNode.SetActive(true);
	}
    
    /// <summary>
    /// The string "0" means leave that layer as it is. For example, ("0", "X") changes only the
    /// boss sub texture, while ("A", "0") swaps the main background and turns on the change effect.
    /// </summary>
    public void ChangeBossMapBG(string bgName, string bossSubBgName)
    {
        if ("0" != bgName)
        {
            Texture2D mapTexture;
            mapTexture = Resources.Load(string.Format("Textures/bg/{0}", bgName)) as Texture2D;

            for (int i = 0; i < _MapBGTextureList.Length; ++i)
				_MapBGTextureList[i].mainTexture = mapTexture;
            
            _BossBGChangeEffectNode.SetActive(true);
        }

        if ("0" != bossSubBgName)
        {
            _BossSubBGTexture.gameObject.SetActive(true);
            Texture2D mapTexture;
            mapTexture = Resources.Load(string.Format("Textures/bg/{0}", bossSubBgName)) as Texture2D;

            _BossSubBGTexture.mainTexture = mapTexture;
        }
	}

	/// <summary>
	/// Visible in Room events until DungeonSuccess. Unlike the arrows and potions, it stays visible
	/// during move clips and after a stage failure.
	/// </summary>
	private void updateDungeonMap()
	{
		if (StageManager.Inst.GetCurDungeonEventType() != eDungeonEventType.Room
			|| StageManager.Inst.GetStageState() == eStageState.DungeonSuccess)
		{
			_UIDungeonMap.gameObject.SetActive(false);
			return;
		}
		_UIDungeonMap.gameObject.SetActive(true);

		_UIDungeonMap.UpdateMap();
	}

	/// <summary>
	/// Runs every frame from Update and again after events. Slots without a unit are hidden. The HP
	/// fill is HP/HPMAX, so 30 of 120 gives 0.25 and the label "30/120". An HPMAX of zero yields a
	/// fill that is not a finite number.
	/// </summary>
	private void updateUnit()
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
			if (null == battleUnit)
			{
				_unitHolderList[i].holder.SetActive(false);
				continue;
			}

			_unitHolderList[i].holder.SetActive(true);
			_unitHolderList[i].unitLevelLabel.text = string.Format("LV.{0}", battleUnit.GetLevel());
			_unitHolderList[i].unitHpGauge.fillAmount = (float)battleUnit.HP / (float)battleUnit.HPMAX;
			_unitHolderList[i].unitHpLabel.text = string.Format("{0}/{1}", battleUnit.HP, battleUnit.HPMAX);

			// The attack fill grows as the wait runs down. With 0.5 s left of a 2 s total the fill
			// is 1 - 0.25 = 0.75. A total of zero or less shows an empty bar.
			if (battleUnit.AttackLeftTotalTime <= 0f)
			{
				_unitHolderList[i].unitAttackGauge.fillAmount = 0f;
			}
			else
			{
				_unitHolderList[i].unitAttackGauge.fillAmount = 1f - (battleUnit.AttackLeftTime / battleUnit.AttackLeftTotalTime);
			}

			// When the unit has a reserved card, the reserve marker shows on both of its living
			// cards.
			bool isCombo = StageManager.Inst.IsReserveSkillCardByUnit(i);
			for (int j = 0; j < _unitHolderList[i].unitSkillCardHolderList.Length; j++)
			{
				// The previous id is captured before it is overwritten, so a change of card can be
				// detected.
				int beforeCardDataId = _unitHolderList[i].unitSkillCardHolderList[j].cardDataId;
				SkillCard skillCard = battleUnit.GetUsableSkillCard(j);
				
				// A missing card resets the id to 0, so the next card drawn into this slot counts
				// as new.
				if (null == skillCard)
				{
					this._unitHolderList[i].unitSkillCardHolderList[j].cardDataId = 0;
					this._unitHolderList[i].unitSkillCardHolderList[j].holder.SetActive(false);
					continue;
				}

				DTSkillCard dtSkillCard = skillCard.GetDTSkillCard();
				DTSkill dtSkill = skillCard.GetDTSkill();

				_unitHolderList[i].unitSkillCardHolderList[j].cardDataId = dtSkillCard.ID;
				_unitHolderList[i].unitSkillCardHolderList[j].holder.SetActive(true);
				_unitHolderList[i].unitSkillCardHolderList[j].cardIcon.spriteName = dtSkillCard.CardIcon;
				_unitHolderList[i].unitSkillCardHolderList[j].cardLevelLabel.text = string.Format("LV.{0}", skillCard.GetLevel());
				_unitHolderList[i].unitSkillCardHolderList[j].cardTypeIcon.spriteName = ContentsHelper.GetSkillTypeIcon(dtSkill.SkillType);
				_unitHolderList[i].unitSkillCardHolderList[j].cardAreaIcon.spriteName = ContentsHelper.GetSkillTargetAreaIcon(dtSkill.TargetType, i);

				// The cooldown fill is cleared every frame. It is set again below only for a
				// living unit that is still cooling down.
				_unitHolderList[i].unitSkillCardHolderList[j].cooltimeIcon.fillAmount = 0f;

				// Dead units show gray cards with no reserve marker, no spawn clip and no cooldown
				// fill.
				if (battleUnit.IsDead())
				{
					_unitHolderList[i].unitSkillCardHolderList[j].cardIcon.color = Color.gray;
					_unitHolderList[i].unitSkillCardHolderList[j].reserverIcon.enabled = false;
				}
				else
				{
					_unitHolderList[i].unitSkillCardHolderList[j].cardIcon.color = Color.white;

					// A new clip starts only if the card changed and none is running. A card that
					// changes mid-clip does not restart it, and the running clip keeps waiting on
					// the unit's cooldown.
					if (beforeCardDataId != dtSkillCard.ID
						&& !_unitHolderList[i].unitSkillCardHolderList[j].isPlayAnim)
					{
						_unitHolderList[i].unitSkillCardHolderList[j].isPlayAnim = true;
						StartCoroutine(playCardSpawnAnim(battleUnit, i, j));
					}
					
					// The unit-wide skill cooldown fills both card slots alike. Three seconds left
					// of four gives 0.75.
					if (0f < battleUnit.GetSkillCoolTime()
						&& 0f < battleUnit.GetSkillTotalCoolTime())
					{
						float coolTimeRate = battleUnit.GetSkillCoolTime() / battleUnit.GetSkillTotalCoolTime();
						_unitHolderList[i].unitSkillCardHolderList[j].cooltimeIcon.fillAmount = coolTimeRate;
					}

					_unitHolderList[i].unitSkillCardHolderList[j].reserverIcon.enabled = isCombo;
				}
			}
		}
	}

	/// <summary>
	/// Plays SkillCardIcon_0, then polls each frame until the unit's skill cooldown reaches 0. It
	/// then plays SkillCardIcon_1, with the draw sound only in Battle state, and finally clears
	/// isPlayAnim so the card accepts taps again.
	/// </summary>
	IEnumerator playCardSpawnAnim(BattleUnit battleUnit, int unitIndex, int cardIndex)
	{
		_unitHolderList[unitIndex].unitSkillCardHolderList[cardIndex].cardAnim.Play("SkillCardIcon_0");
		yield return new WaitForSeconds(_unitHolderList[unitIndex].unitSkillCardHolderList[cardIndex].cardAnim["SkillCardIcon_0"].length);

		// While the StageAmbushCard2 tutorial is pending, it is shown once the cooldown is 1
		// second or less, pointing at this card. The coroutine still waits for the full cooldown
		// afterwards.
		if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageAmbushCard2))
		{
			while (1f < battleUnit.GetSkillCoolTime())
			{
				yield return null;
			}
			TutorialManager.Inst.ShowTutorial(eTutorialType.StageAmbushCard2, _unitHolderList[unitIndex].unitSkillCardHolderList[cardIndex].holder, null);

			while (0f < battleUnit.GetSkillCoolTime())
			{
				yield return null;
			}
		}
		else
		{
			while (0f < battleUnit.GetSkillCoolTime())
			{
				yield return null;
			}
		}

		if (StageManager.Inst.GetStageState() == eStageState.Battle)
		{
			SoundManager.Inst.PlaySound("Battle_Drow");
		}
		_unitHolderList[unitIndex].unitSkillCardHolderList[cardIndex].cardAnim.Play("SkillCardIcon_1");
		yield return new WaitForSeconds(_unitHolderList[unitIndex].unitSkillCardHolderList[cardIndex].cardAnim["SkillCardIcon_1"].length);

		_unitHolderList[unitIndex].unitSkillCardHolderList[cardIndex].isPlayAnim = false;

		// Runs a tutorial chain after the card is ready. First StageAmbushCard3 waits for its
		// callback, then StageAmbushCombo1 points at this unit's second card and waits for its
		// callback. Finally StageAmbushCombo2 points at unit 1's first card.
		if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageAmbushCard3))
		{
			yield return new WaitForSeconds(0.2f);

			bool wait = true;
			TutorialManager.Inst.ShowTutorial(eTutorialType.StageAmbushCard3, _unitHolderList[unitIndex].unitSkillCardHolderList[cardIndex].holder, () =>
				{
					wait = false;
				});

			while (wait)
				yield return null;

			bool waitCombo1 = true;;
			if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageAmbushCombo1))
			{
				TutorialManager.Inst.ShowTutorial(eTutorialType.StageAmbushCombo1, _unitHolderList[unitIndex].unitSkillCardHolderList[1].holder, () =>
					{
						waitCombo1 = false;
					});
			}

			while (waitCombo1)
				yield return null;

			if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageAmbushCombo2))
			{
				TutorialManager.Inst.ShowTutorial(eTutorialType.StageAmbushCombo2, _unitHolderList[1].unitSkillCardHolderList[0].holder, () =>
					{
						// Uses this unit's second card, then unit 1's first card, then redraws so
						// the reserve markers appear at once.
						StageManager.Inst.UseSkillCard(unitIndex, 1);
						StageManager.Inst.UseSkillCard(1, 0);
						updateUnit();
					});
			}
		}
	}

	/// <summary>
	/// Levels are always shown. A bonus is shown as a percent with one decimal, so 0.125 becomes
	/// "12.5%". During an ambush both bonuses read "0.0%" in red.
	/// </summary>
	private void updateFormationInfo()
	{
		User user = World.Inst.GetUser();
		Formation formatioin = user.GetFormation();
		_FrontFormationLevelLabel.text = string.Format("LV.{0}", formatioin.GetFrontLevel());
		_BackFormationLevelLabel.text = string.Format("LV.{0}", formatioin.GetBackLevel());

		if (!StageManager.Inst.IsAmbushState())
		{
			_FrontFormationBonusValueLabel.text = string.Format("{0:F1}%", formatioin.GetFrontBonus() * 100f);
			_BackFormationBonusValueLabel.text = string.Format("{0:F1}%", formatioin.GetBackBonus() * 100f);
			_FrontFormationBonusValueLabel.color = Color.white;
			_BackFormationBonusValueLabel.color = Color.white;
		}
		else
		{
			_FrontFormationBonusValueLabel.text = string.Format("{0:F1}%", (0));
			_BackFormationBonusValueLabel.text = string.Format("{0:F1}%", (0));
			_FrontFormationBonusValueLabel.color = Color.red;
			_BackFormationBonusValueLabel.color = Color.red;
		}
	}

	/// <summary>
	/// Story and SubStory stages hide the round panel. Ruin and Maze stages count rounds as dungeon
	/// ids from the start id, so start 101, end 105 and current 103 give round 3 of 5. Any other
	/// stage type leaves the labels untouched.
	/// </summary>
	private void updateStageInfo()
	{
		Dungeon dungeon = StageManager.Inst.GetDungeon();

		DTStage dtStage = DataManager.GetDTStage(StageManager.Inst.StageDataID);
		switch(dtStage.StageType)
		{
			case eStageType.Story:
			case eStageType.SubStory:
			_StageDescNode.SetActive(false);
			break;
			case eStageType.Ruin:
			{
				DTRuin dtRuin = DataManager.GetDTRuin(StageManager.Inst.RuinDataID);
				int currentRound = StageManager.Inst.DungeonDataID - dtRuin.StartDungeonID + 1;
				int maxRound = dtRuin.EndDungeonID - dtRuin.StartDungeonID + 1;
				_StageCurRoundLabel.text = string.Format("{0}", currentRound);
				_StageMaxRoundLabel.text = string.Format("{0}", maxRound);
			}
			break;
			case eStageType.Maze:
			{
				DTMaze dtMaze = DataManager.GetDTMaze(StageManager.Inst.MazeDataID);
				int currentRound = StageManager.Inst.DungeonDataID - dtMaze.StartDungeonID + 1;
				int maxRound = dtMaze.EndDungeonID - dtMaze.StartDungeonID + 1;
				_StageCurRoundLabel.text = string.Format("{0}", currentRound);
				_StageMaxRoundLabel.text = string.Format("{0}", maxRound);
			}
			break;
		}
	}

	/// <summary>
	/// Units, the boss bar and the speed icon are redrawn every frame. Stamina is refreshed only
	/// once per second.
	/// </summary>
	void Update()
	{
		updateUnit();
		updateBossHpBar();

		// Counts down only while a description is showing and hides it when the time crosses zero.
		// ShowSkillExplain starts the count at 2 seconds.
		if (0f < _skillDescLeftTime)
		{
			_skillDescLeftTime -= Time.deltaTime;
			if (_skillDescLeftTime <= 0f)
				_SkillDescNode.gameObject.SetActive(false);
		}

		// The timer starts at 0, so the first frame refreshes stamina at once. After that it
		// refreshes about every second.
		_updateLeftTime -= Time.deltaTime;
		if (_updateLeftTime < 0f)
		{
			_updateLeftTime = 1f;
			UpdateStaminaLabel();
		}

		updateSpeedX2();
	}

	/// <summary>
	/// Move_DungeonRoom redraws stage info, potions, map, stamina and units. Start, Finish and
	/// Ambush events also redraw the arrows, boss bar and formation.
	/// </summary>
	public void StageEventHandler(eStageEvent stageEvent)
	{
		Log.Debug(LogModule.Stage, "UIBattlePanel::StageEventHandler Event:{0}", stageEvent.ToString());
		switch (stageEvent)
		{
			case eStageEvent.Move_DungeonRoom:
			{
				updateStageInfo();
				updatePotionHolder();
				updateDungeonMap();
				UpdateStaminaLabel();
				updateUnit();
			}
			break;
			case eStageEvent.Start_DungeonEvent:
			case eStageEvent.Finish_DungeonEvent:
			case eStageEvent.Ambush:
			{
				updateStageInfo();
				updateExplore();
				updatePotionHolder();
				UpdateStaminaLabel();
				updateDungeonMap();
				updateUnit();
				updateBossHpBar();
				updateFormationInfo();
			}
			break;
		}

		// After a finished event, the three tutorials are checked in order within the same call.
		// Each tutorial's callback runs the same handler as its button, so the tutorial tap really
		// moves or searches.
		if (stageEvent == eStageEvent.Finish_DungeonEvent)
		{
			if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageMoveAfterBattle))
			{
				TutorialManager.Inst.ShowTutorial(eTutorialType.StageMoveAfterBattle, _ExploreBackIcon.gameObject, () =>
					{
						OnClickMoveBack();
					});
			}
			if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageSearch))
			{
				TutorialManager.Inst.ShowTutorial(eTutorialType.StageSearch, _ExploreSearchOn.gameObject,
					() =>
					{
						OnClickSearch();
					});
			}
			if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageLock))
			{
				TutorialManager.Inst.ShowTutorial(eTutorialType.StageLock, _ExploreForwardIcon.gameObject,
					() =>
					{
						OnClickMoveForward();
					});
			}
		}

		// After an ambush, the ambush tutorial chains into OnTutorialEndStageAmbush when it ends.
		if (stageEvent == eStageEvent.Ambush)
		{
			if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageAmbush))
			{
				TutorialManager.Inst.ShowTutorial(eTutorialType.StageAmbush, null, OnTutorialEndStageAmbush);
			}
		}
	}

	/// <summary>
	/// 매복 튜토리얼이 끝나면 콜백.
	/// </summary>
	public void OnTutorialEndStageAmbush()
	{
		// Points at the first card of party slot 2. The tutorial tap goes through OnClickSkillCard
		// with that card's UIAction, so the usual animation and usability checks still apply. A
		// holder without a UIAction makes that call return at once.
		if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageAmbushCard1))
		{
			TutorialManager.Inst.ShowTutorial(eTutorialType.StageAmbushCard1, _unitHolderList[2].unitSkillCardHolderList[0].holder, () =>
				{
					OnClickSkillCard(_unitHolderList[2].unitSkillCardHolderList[0].holder.GetComponent<UIAction>());
				});
		}
	}

	/// <summary>
	/// Shows one combined bar for all monsters in a boss event. It hides when no list exists or
	/// when every non-null monster is dead, and a list of only null entries counts as all dead.
	/// </summary>
	private void updateBossHpBar()
	{
		if (StageManager.Inst.GetCurDungeonEventType() != eDungeonEventType.BossMonster)
		{
			_BossHpBarNode.SetActive(false);
			_BossUIBuff.SetOwnerActorList(null);
			return;
		}

		BattleMonster[] battleMonsterList = StageManager.Inst.GetBattleMonsterList();
		if (battleMonsterList == null)
		{
			_BossHpBarNode.SetActive(false);
			_BossUIBuff.SetOwnerActorList(null);
			return;
		}

		// Only the hide-when-dead branch below leaves the buff widget's actor list unchanged.
		bool isAllDead = true;
		for (int i = 0; i < battleMonsterList.Length; ++i)
		{
			if (null == battleMonsterList[i])
				continue;

			if (!battleMonsterList[i].IsDead())
			{
				isAllDead = false;
				break;
			}
		}

		if (isAllDead == true)
		{
			_BossHpBarNode.SetActive(false);
			return;
		}
		_BossHpBarNode.SetActive(true);
		_BossUIBuff.SetOwnerActorList(battleMonsterList);

		eAttribute attribute = eAttribute.None;
		int totalHpMax = 0;
		int totalHp = 0;
		// Dead monsters still count toward the totals. Entries of 0/500 and 300/500 give 300/1000,
		// a fill of 0.3. The colour comes from the last non-null monster's attribute.
		for (int i = 0; i < battleMonsterList.Length; ++i)
		{
			if (null == battleMonsterList[i])
				continue;
			attribute = battleMonsterList[i].GetDTMonster().Attribute;
			totalHpMax += battleMonsterList[i].HPMAX;
			totalHp += battleMonsterList[i].HP;
		}

		// An attribute not listed here, including None, keeps the previous gauge sprite.
		switch (attribute)
		{
			case eAttribute.Fire:
			_BossHpGauge.spriteName = "bosshp_fire";
			break;
			case eAttribute.Water:
			_BossHpGauge.spriteName = "bosshp_water";
			break;
			case eAttribute.Wood:
			_BossHpGauge.spriteName = "bosshp_wood";
			break;
			case eAttribute.Metal:
			_BossHpGauge.spriteName = "bosshp_metal";
			break;
			case eAttribute.Earth:
			_BossHpGauge.spriteName = "bosshp_earth";
			break;
		}
		_BossHpGauge.fillAmount = (float)totalHp / (float)totalHpMax;
		_BossHpText.text = string.Format("{0}/{1}", totalHp, totalHpMax);
	}

	/// <summary>
	/// The four move handlers and the search handler start their coroutines by name. All are reused
	/// as tutorial callbacks.
	/// </summary>
	public void OnClickMoveForward()
	{
		StartCoroutine("playMove", eMoveStage.Forward);
	}

	public void OnClickMoveLeft()
	{
		StartCoroutine("playMove", eMoveStage.Left);
	}

	public void OnClickMoveRight()
	{
		StartCoroutine("playMove", eMoveStage.Right);
	}

	public void OnClickMoveBack()
	{
		StartCoroutine("playMove", eMoveStage.Back);
	}

	public void OnClickSearch()
	{
		StartCoroutine("playSearch");
	}

	IEnumerator playSearch()
	{
		_BlockNode.SetActive(true);
		Animation anim = _ExploreSearchOn.GetComponent<Animation>();
		anim.Play("search");
		SoundManager.Inst.PlaySound("Battle_Search");
		yield return new WaitForSeconds(anim["search"].length);

		yield return StartCoroutine("playExploreAnim", false);
		StageManager.Inst.SearchStage();
	}

	/// <summary>
	/// Only eCheckMoveRoom.None lets the move go ahead. A stamina shortage opens a confirm box, and
	/// any other result ends the coroutine silently.
	/// </summary>
	IEnumerator playMove(eMoveStage moveStage)
	{
		Dungeon dungeon = StageManager.Inst.GetDungeon();
		switch (dungeon.CanMove(moveStage))
		{
			case eCheckMoveRoom.None:
			break;
			case eCheckMoveRoom.NotEnoughStamina:
				SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackmana", null);
			yield break;
			default:
			yield break;
		}

		// Fetched only after CanMove passes, and used below without a null check.
		Dungeon.Room room = dungeon.GetMoveRoom(moveStage);

		_BlockNode.SetActive(true);
		Animation anim = null;
		Animation unlockAnim = null;
		switch (moveStage)
		{
			case eMoveStage.Forward:
			anim = _ExploreForwardIcon.GetComponent<Animation>();
			unlockAnim = _ExploreForwardUnlockAnim;
			break;
			case eMoveStage.Left:
			anim = _ExploreLeftIcon.GetComponent<Animation>();
			unlockAnim = _ExploreLeftUnlockAnim;
			break;
			case eMoveStage.Right:
			anim = _ExploreRightIcon.GetComponent<Animation>();
			unlockAnim = _ExploreRightUnlockAnim;
			break;
			case eMoveStage.Back:
			anim = _ExploreBackIcon.GetComponent<Animation>();
			unlockAnim = _ExploreBackUnlockAnim;
			break;
		}

		// A locked room is unlocked in the dungeon and on the map before the clip plays. Stamina
		// is redrawn at once so the label shows any change the unlock made.
		if (room.isLock)
		{
			dungeon.UnlockRoom(room.roomIndex);
			_UIDungeonMap.PlayUnlockAnim(room.roomIndex);

			unlockAnim.Play("Lock_Room_unlock");
			SoundManager.Inst.PlaySound("Battle_Unlock");
			UpdateStaminaLabel();
			yield return new WaitForSeconds(unlockAnim["Lock_Room_unlock"].length);
		}

		anim.Play("scale");
		yield return new WaitForSeconds(anim["scale"].length);

		// Waiting for the explore hide clip, which also releases _BlockNode, before MoveStage
		// keeps the arrows from being tapped during the transition.
		yield return StartCoroutine("playExploreAnim", false);
		
		StageManager.Inst.MoveStage(moveStage);

		updateExplore();
		updatePotionHolder();
	}

	public void OnClickMenu()
	{
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIBattleMenuPanel>();
	}
	public void OnClickSpeedX2()
	{
		// Flips the stage speed, then redraws the icon immediately rather than waiting for the
		// next Update.
		if (StageManager.Inst.IsStageSpeedX2())
			StageManager.Inst.SetStageSpeed(false);
		else
			StageManager.Inst.SetStageSpeed(true);

		updateSpeedX2();
	}
	/// <summary>
	/// Block mode returns early and leaves the button and its callback armed. Every other type
	/// hides the button and runs the callback once, after ExitStage in the ChangeLobby case, then
	/// resets to None.
	/// </summary>
	public void OnClickReserveEvent()
	{
		switch (_reserveClickEventType)
		{
			case ReserveClickEventType.ChangeLobby:
			    StageManager.Inst.ExitStage();
			break;
			case ReserveClickEventType.FinishTreasure:
			break;
			case ReserveClickEventType.Block:
			    return;
		}

		_StageReserveEventBtnNode.SetActive(false);
		if (null != _reserveClickCallBack)
		    _reserveClickCallBack();
		_reserveClickEventType = ReserveClickEventType.None;
		_reserveClickCallBack = null;
	}
	/// <summary>
	/// Finds the tapped card by comparing GameObjects with each holder. A card in its spawn clip is
	/// ignored, because the break leaves only the inner loop and no other holder matches. Otherwise
	/// the card is used, the chain sound plays if the unit now has a reserved card, and the panel
	/// redraws.
	/// </summary>
	public void OnClickSkillCard(UIAction uiAction)
	{
		if (null == uiAction)
			return;

		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			for (int j = 0; j < _unitHolderList[i].unitSkillCardHolderList.Length; ++j)
			{
				if (_unitHolderList[i].unitSkillCardHolderList[j].holder == uiAction.gameObject)
				{
					if (_unitHolderList[i].unitSkillCardHolderList[j].isPlayAnim)
						break;

					BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
					if (null == battleUnit)
					{
						Log.Error(LogModule.Stage, "UIBattlePanel::OnClickSkillCard Error : Invalid Unit :{0}", i);
						return;
					}
					if (!battleUnit.CanUseSkillCard())
						return;

				    StageManager.Inst.UseSkillCard(i, j);
					if (StageManager.Inst.IsReserveSkillCardByUnit(i))
					{
						SoundManager.Inst.PlaySound("Battle_Chain");
					}
					updateUnit();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Finds the held card the same way and shows its skill text, at the card's current level, in a
	/// tooltip at the card's position.
	/// </summary>
	public void OnHoldSkillCard(UIAction uiAction)
	{
		if (null == uiAction)
			return;
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			for (int j = 0; j < _unitHolderList[i].unitSkillCardHolderList.Length; ++j)
			{
				if (_unitHolderList[i].unitSkillCardHolderList[j].holder == uiAction.gameObject)
				{
					if (_unitHolderList[i].unitSkillCardHolderList[j].isPlayAnim)
						break;

					BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
					if (null == battleUnit)
					{
						Log.Error(LogModule.Stage, "UIBattlePanel::OnHoldSkillCard Error : Invalid Unit :{0}", i);
						return;
					}

					SkillCard skillCard = battleUnit.GetUsableSkillCard(j);
					if ( skillCard == null )
						return;

					UITextTooltip.Show(_unitHolderList[i].unitSkillCardHolderList[j].holder.transform.position, skillCard.GetDTSkill().GetSkillExplain(skillCard.GetLevel()));
					return;
				}
			}
		}
	}

	/// <summary>
	/// Hides the tooltip whichever card was released.
	/// </summary>
	public void OnHoldOutSkillCard(UIAction uiAction)
	{
		UITextTooltip.Hide();
	}

	/// <summary>
	/// Matches the tapped icon's GameObject to a slot and uses the potion type for that fixed
	/// index, then redraws the counts.
	/// </summary>
	public void OnClickPotion(UIAction uiAction)
	{
		if (null == uiAction)
			return;

		User user = World.Inst.GetUser();
		for (int i = 0; i < _potionHolderList.Length; ++i)
		{
			if (_potionHolderList[i].potionIcon.gameObject == uiAction.gameObject)
			{
				switch (i)
				{
					case 0:
					{
					   StageManager.Inst.UsePotion(eItemType.HealPotion);
					}
					break;
					case 1:
					{
					   StageManager.Inst.UsePotion(eItemType.CurePotion);
					}
					break;
					case 2:
					{
					    StageManager.Inst.UsePotion(eItemType.RevivePotion);
					}
					break;
					case 3:
					{
					    StageManager.Inst.UsePotion(eItemType.StaminaPotion);
					}
					break;
				}
				updatePotionHolder();
				return;
			}
		}
	}




	/// <summary>
	/// Hides the reserve button and resets its type before showing the clear menu, so the Block
	/// mode set by Dungeon_Clear no longer holds.
	/// </summary>
	public void ShowDungeonClearMenu()
	{
		_StageReserveEventBtnNode.SetActive(false);
		_reserveClickEventType = ReserveClickEventType.None;
		_DungeonClearMenuNode.SetActive(true);
	}

	public void HideDungeonClearMenu()
	{
		_DungeonClearMenuNode.SetActive(false);
	}

	/// <summary>
	/// Stores the action for the start and escape buttons. It is not cleared after use.
	/// </summary>
	public void ShowGroupEventSelectMenu(System.Action<bool> selectAction)
	{
		_StageReserveEventBtnNode.SetActive(false);
		_reserveClickEventType = ReserveClickEventType.None;
		_GroupEventSelectNode.SetActive(true);
		_groupBattleSelectAction = selectAction;
	}

	public void HideGroupEventSelectMenu()
	{
		_GroupEventSelectNode.SetActive(false);
	}

	public void OnClickGroupBattleStart()
	{
		if (null != _groupBattleSelectAction)
			_groupBattleSelectAction(true);
		HideGroupEventSelectMenu();
	}

	public void OnClickGroupBattleEscape()
	{
		if (null != _groupBattleSelectAction)
			_groupBattleSelectAction(false);
		HideGroupEventSelectMenu();
	}

	/// <summary>
	/// The clear menu is hidden before StageManager moves on or escapes.
	/// </summary>
	public void OnClickNextDungeon()
	{
		HideDungeonClearMenu();
		StageManager.Inst.PlayNextDungeon();
	}

	public void OnClickEscapeDungeon()
	{
		HideDungeonClearMenu();
		StageManager.Inst.EscapeDungeon();
	}

	/// <summary>
	/// Numbering starts at 1. Only PlayStageAnim reads these values.
	/// </summary>
	public enum StageAnimType
	{
		Battle_Start_Normal = 1,
		Battle_Start_Search,
		Battle_Start_Ambush,
		Battle_Start_Group1,
		Battle_Start_Group2,
		Battle_Start_Group3,
		Battle_Start_GroupAmbush1,
		Battle_Start_GroupAmbush2,
		Battle_Start_GroupAmbush3,
		Battle_Start_Boss,
		Trap_Ambush,
		Trap_Ambush_Defend,
		Stage_Start,
		Stage_Fail,
		Dungeon_Clear
	};

	/// <summary>
	/// A coroutine, so the caller must run it with StartCoroutine to get the waits. Banner cases
	/// switch their animator object off and on, wait the length of its current state on layer 0,
	/// then hide it. Group2, Group3, GroupAmbush2 and GroupAmbush3 play no sound or BGM.
	/// </summary>
	public IEnumerator PlayStageAnim(StageAnimType stageAnimType, params object[] args)
	{
		switch(stageAnimType)
		{
			case StageAnimType.Battle_Start_Normal:
			{
				SoundManager.Inst.PlaySound("Battle_Begin");
				SoundManager.Inst.PlayBGM("BGM_Encounter");

				_AnimBattleStartNormal.gameObject.SetActive(false);
				_AnimBattleStartNormal.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartNormal.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartNormal.gameObject.SetActive(false);
			}
			break;
			case StageAnimType.Battle_Start_Search:
			{
				SoundManager.Inst.PlaySound("Battle_Begin");
				SoundManager.Inst.PlayBGM("BGM_Encounter");

				_AnimBattleStartSearch.gameObject.SetActive(false);
				_AnimBattleStartSearch.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartSearch.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartSearch.gameObject.SetActive(false);
			}
			break;

			case StageAnimType.Battle_Start_Group1:
			{
				SoundManager.Inst.PlaySound("Battle_Begin");
				SoundManager.Inst.PlayBGM("BGM_Encounter");

				_AnimBattleStartGroup1.gameObject.SetActive(false);
				_AnimBattleStartGroup1.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartGroup1.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartGroup1.gameObject.SetActive(false);
			}
			break;
			case StageAnimType.Battle_Start_Group2:
			{
				_AnimBattleStartGroup2.gameObject.SetActive(false);
				_AnimBattleStartGroup2.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartGroup2.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartGroup2.gameObject.SetActive(false);
			}
			break;
			case StageAnimType.Battle_Start_Group3:
			{
				_AnimBattleStartGroup3.gameObject.SetActive(false);
				_AnimBattleStartGroup3.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartGroup3.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartGroup3.gameObject.SetActive(false);
			}
			break;

			case StageAnimType.Battle_Start_GroupAmbush1:
			{
				SoundManager.Inst.PlaySound("Battle_Begin");
				SoundManager.Inst.PlayBGM("BGM_Encounter");

				_AnimBattleStartGroupAmbush1.gameObject.SetActive(false);
				_AnimBattleStartGroupAmbush1.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartGroupAmbush1.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartGroupAmbush1.gameObject.SetActive(false);
			}
			break;
			case StageAnimType.Battle_Start_GroupAmbush2:
			{
				_AnimBattleStartGroupAmbush2.gameObject.SetActive(false);
				_AnimBattleStartGroupAmbush2.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartGroupAmbush2.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartGroupAmbush2.gameObject.SetActive(false);
			}
			break;
			case StageAnimType.Battle_Start_GroupAmbush3:
			{
				_AnimBattleStartGroupAmbush3.gameObject.SetActive(false);
				_AnimBattleStartGroupAmbush3.gameObject.SetActive(true);

				yield return new WaitForSeconds(_AnimBattleStartGroupAmbush3.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartGroupAmbush3.gameObject.SetActive(false);
			}
			break;
			// Flashes the ambush effect on every occupied slot for 0.5 seconds.
			case StageAnimType.Trap_Ambush:
			{
				for (int i = 0; i < _unitHolderList.Length; ++i)
				{
					BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
					if (null == battleUnit)
						continue;

					_unitHolderList[i]._ambushEffectNode.SetActive(false);
					_unitHolderList[i]._ambushEffectNode.SetActive(true);
				}

				yield return new WaitForSeconds(0.5f);

				for (int i = 0; i < _unitHolderList.Length; ++i)
				{
					BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
					if (null == battleUnit)
						continue;

					_unitHolderList[i]._ambushEffectNode.SetActive(false);
				}
			}
			break;
			case StageAnimType.Trap_Ambush_Defend:
			{
				// args[0] must be a boxed int slot index. Any other argument makes this cast
				// throw.
				int defendUnitIndex = (int)args[0];
				for (int i = 0; i < _unitHolderList.Length; ++i)
				{
					BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
					if (null == battleUnit)
						continue;


					// The defending slot gets the notice effect and every other occupied slot gets
					// the ambush effect. Both are cleared after 0.5 seconds.
					if (i == defendUnitIndex)
					{
						_unitHolderList[i].noticeEffectNode.SetActive(false);
						_unitHolderList[i].noticeEffectNode.SetActive(true);
					}
					else
					{
						_unitHolderList[i]._ambushEffectNode.SetActive(false);
						_unitHolderList[i]._ambushEffectNode.SetActive(true);
					}
				}

				yield return new WaitForSeconds(0.5f);

				for (int i = 0; i < _unitHolderList.Length; ++i)
				{
					BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
					if (null == battleUnit)
						continue;

					_unitHolderList[i]._ambushEffectNode.SetActive(false);
					_unitHolderList[i].noticeEffectNode.SetActive(false);
				}
			}
			break;

			case StageAnimType.Battle_Start_Ambush:
			{
				SoundManager.Inst.PlaySound("Battle_Begin");
				SoundManager.Inst.PlayBGM("BGM_Encounter");

				_AnimBattleStartAmbush.gameObject.SetActive(false);
				_AnimBattleStartAmbush.gameObject.SetActive(true);
				yield return new WaitForSeconds(_AnimBattleStartAmbush.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartAmbush.gameObject.SetActive(false);
			}
			break;
			case StageAnimType.Battle_Start_Boss:
			{
				SoundManager.Inst.PlaySound("Battle_Boss");
				_AnimBattleStartBoss.gameObject.SetActive(false);
				_AnimBattleStartBoss.gameObject.SetActive(true);
				yield return new WaitForSeconds(_AnimBattleStartBoss.GetCurrentAnimatorStateInfo(0).length);
				_AnimBattleStartBoss.gameObject.SetActive(false);
			}
			break;

			// Starts the explore reveal and returns at once, without waiting for it.
			case StageAnimType.Stage_Start:
			{
				StartCoroutine("playExploreAnim", true);
			}
			break;

			// Waits for the StageComplete tutorial if one is pending. It then arms the reserve
			// button in Block mode so taps do nothing during the clear clip, and calls
			// OnDungeonClear only after the clip ends.
			case StageAnimType.Dungeon_Clear:
			{
				if (TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageComplete))
				{
					bool wait = true;
					TutorialManager.Inst.ShowTutorial(eTutorialType.StageComplete, null, () =>
						{
							wait = false;
						});

					while (wait)
						yield return null;
				}

				_StageReserveEventBtnNode.SetActive(true);
				_reserveClickEventType = ReserveClickEventType.Block;
				_AnimStageClear.gameObject.SetActive(false);
				_AnimStageClear.gameObject.SetActive(true);
				yield return new WaitForSeconds(_AnimStageClear.GetCurrentAnimatorStateInfo(0).length);
				_AnimStageClear.gameObject.SetActive(false);
				StageManager.Inst.OnDungeonClear();
			}
			break;

			// Arms the reserve button in ChangeLobby mode, so the next tap exits the stage. The
			// fail animator is left showing.
			case StageAnimType.Stage_Fail:
			{
				_StageReserveEventBtnNode.SetActive(true);
				_reserveClickEventType = ReserveClickEventType.ChangeLobby;
				_AnimStageFail.gameObject.SetActive(false);
				_AnimStageFail.gameObject.SetActive(true);
				yield return new WaitForSeconds(_AnimStageFail.GetCurrentAnimatorStateInfo(0).length);
			}
			break;
		}
	}
	/// <summary>
	/// Seconds left before the skill description hides. Update counts it down.
	/// </summary>
	private float _skillDescLeftTime = 0f;
	/// <summary>
	/// Seconds until the next stamina refresh in Update.
	/// </summary>
	private float _updateLeftTime = 0f;
	/// <summary>
	/// True while PlayStageMoveAnim runs. It makes updateExplore and updatePotionHolder hide their
	/// nodes.
	/// </summary>
	private bool _isPlayMoveAnim = false;

	/// <summary>
	/// Sets _isPlayMoveAnim and redraws so the arrows and potions hide during the walk. The Start
	/// case also hides and resets the dungeon map and shows the round panel. After the walk, the
	/// flag is cleared and the sections are redrawn.
	/// </summary>
	public IEnumerator PlayStageMoveAnim(eMoveStage moveStage, int curRoomIndex, int moveRoomIndex)
	{
		_isPlayMoveAnim = true;
		updateExplore();
		updatePotionHolder();
		
		switch (moveStage)
		{
			case eMoveStage.Start:
			{
				_MoveAnimator.Play("front", -1, 0.0f);
				_UIDungeonMap.gameObject.SetActive(false);
				_UIDungeonMap.Init();
				_StageDescNode.SetActive(true);
				updateStageInfo();

			}
			break;
			case eMoveStage.Forward:
			{
				_MoveAnimator.Play("front", -1, 0.0f);
			}
			break;
			case eMoveStage.Left:
			{
				_MoveAnimator.Play("left", -1, 0.0f);
			}
			break;
			case eMoveStage.Right:
			{
				_MoveAnimator.Play("right", -1, 0.0f);
			}
			break;
			case eMoveStage.Back:
			{
				_MoveAnimator.Play("back", -1, 0.0f);
			}
			break;
		}

		SoundManager.Inst.PlaySound("Battle_walk");
		float playTime = 0f;
		// Progress is elapsed time over the first clip's length, whichever direction state is
		// playing. A 1.5 s clip gives 0.5 after 0.75 s.
		while (playTime < _MoveAnimator.runtimeAnimatorController.animationClips[0].length)
		{
			playTime += Time.deltaTime;
			_UIDungeonMap.UpdateUserPos(curRoomIndex, moveRoomIndex, playTime / _MoveAnimator.runtimeAnimatorController.animationClips[0].length);
			yield return null;
		}
		// Sets progress to exactly 1 because the last frame's ratio can stop short of or pass it.
		_UIDungeonMap.UpdateUserPos(curRoomIndex, moveRoomIndex, 1f);
		_StageDescNode.SetActive(false);

		_isPlayMoveAnim = false;
		updateExplore();
		updatePotionHolder();
		updateDungeonMap();
		UpdateStaminaLabel();

		// Only the first entry into a stage offers the move tutorial, and its tap moves forward.
		if (moveStage == eMoveStage.Start && TutorialManager.Inst.CheckShowTutorial(eTutorialType.StageMove))
		{
			TutorialManager.Inst.ShowTutorial(eTutorialType.StageMove, _ExploreForwardIcon.gameObject, () =>
				{
					OnClickMoveForward();
				});
		}
	}
	/// <summary>
	/// Replaces any armed type and callback without running the old callback.
	/// </summary>
	public void SetReserveClickEvent(ReserveClickEventType eventType, System.Action reserveCallBack)
	{
		_StageReserveEventBtnNode.SetActive(true);
		_reserveClickEventType = eventType;
		_reserveClickCallBack = reserveCallBack;
	}
	public void ClearReserveClickEvent()
	{
		_StageReserveEventBtnNode.SetActive(false);
		_reserveClickEventType = ReserveClickEventType.None;
		_reserveClickCallBack = null;
	}

	public void UpdateAcquireGold()
	{
		_AcquireGoldLabel.text = StageManager.Inst.GetRewardInfo().gold.ToString();
	}

	/// <summary>
	/// Uses the same visibility rule as the dungeon map. Update calls it about once per second, and
	/// move, unlock and event paths call it directly.
	/// </summary>
	public void UpdateStaminaLabel()
	{
		if (StageManager.Inst.GetCurDungeonEventType() != eDungeonEventType.Room 
			|| StageManager.Inst.GetStageState() == eStageState.DungeonSuccess)
		{
			_StaminaNode.SetActive(false);
			return;
		}
		
		_StaminaNode.SetActive(true);
		_StaminaLabel.text = World.Inst.GetUser().Stamina.ToString();
	}

	/// <summary>
	/// The speed icon is hidden unless doubling is allowed. When shown it is white while doubling
	/// is on and gray while off.
	/// </summary>
	private void updateSpeedX2()
	{
		if (!StageManager.Inst.IsUsableSpeedX2)
		{
			_SpeedX2Icon.gameObject.SetActive(false);
			return;
		}

		_SpeedX2Icon.gameObject.SetActive(true);
		if (StageManager.Inst.IsStageSpeedX2())
			_SpeedX2Icon.color = Color.white;
		else
			_SpeedX2Icon.color = Color.gray;
	}

	/// <summary>
	/// Restarts the notice effect on the given slot, but only if that slot holds a unit. An index
	/// outside 0 to 3 does nothing.
	/// </summary>
	public void PlayNoticeAnim(int noticeUnitIndex)
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
			if (null == battleUnit)
				continue;

			if (i == noticeUnitIndex)
			{
				_unitHolderList[i].noticeEffectNode.SetActive(false);
				_unitHolderList[i].noticeEffectNode.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// Same lookup as PlayNoticeAnim, but it restarts the defend effect.
	/// </summary>
	public void PlayDefendAnim(int defendUnitIndex)
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
			if (null == battleUnit)
				continue;

			if (i == defendUnitIndex)
			{
				_unitHolderList[i].defendEffectNode.SetActive(false);
				_unitHolderList[i].defendEffectNode.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// The defender gets the defend effect and every other occupied slot gets the ambush effect.
	/// Nothing here switches them off afterwards.
	/// </summary>
	public void PlayAmbushDefendAnim(int defendUnitIndex)
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
			if (null == battleUnit)
				continue;

			if (i == defendUnitIndex)
			{
				_unitHolderList[i].defendEffectNode.SetActive(false);
				_unitHolderList[i].defendEffectNode.SetActive(true);
			}
			else
			{
				_unitHolderList[i]._ambushEffectNode.SetActive(false);
				_unitHolderList[i]._ambushEffectNode.SetActive(true);
			}
		}
	}

	/// <summary>
	/// true flashes ambush effects on occupied slots and moves the front line down and the back
	/// line up. false hides the ambush effect on all slots, occupied or not, and reverses the line
	/// clips.
	/// </summary>
	public void PlayAmbushAnim(bool isAmbush)
	{
		if (isAmbush)
		{
			for(int i = 0; i < _unitHolderList.Length;++i)
			{
				BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
				if (null == battleUnit)
					continue;

				_unitHolderList[i]._ambushEffectNode.SetActive(false);
				_unitHolderList[i]._ambushEffectNode.SetActive(true);
			}

			_AnimFrontLine.Play("UIBattlePanel_BattleUnit_Hero_down");
			_AnimBackLine.Play("UIBattlePanel_BattleUnit_Hero_up");

		}
		else
		{
			for (int i = 0; i < _unitHolderList.Length; ++i)
			{
				_unitHolderList[i]._ambushEffectNode.SetActive(false);
			}

			_AnimFrontLine.Play("UIBattlePanel_BattleUnit_Hero_up");
			_AnimBackLine.Play("UIBattlePanel_BattleUnit_Hero_down");
		}
	}

	/// <summary>
	/// Does nothing when the player has turned off skill display. Each call restarts the 2-second
	/// timer that Update counts down.
	/// </summary>
	public void ShowSkillExplain(DTSkill dtSkill, int skillLevel)
	{
		GameOption.OptionData optionData = GameOption.Inst.GetOptionData();
		if (!optionData.userSkillDisplayOn)
			return;

		_skillDescLeftTime = 2f;
		_SkillDescNode.gameObject.SetActive(true);
		_SkillNameLabel.text = dtSkill.BattleName;
		_SkillExplainLabel.text = dtSkill.GetSkillExplain(skillLevel);
	}

	/// <summary>
	/// Only occupied slots show their passives.
	/// </summary>
	public void ShowAllUnitPassive()
	{
		for (int i = 0; i < _unitHolderList.Length; ++i)
		{
			BattleUnit battleUnit = StageManager.Inst.GetBattleUnit(i);
			if (null == battleUnit)
				continue;

			_unitHolderList[i].uiPassive.ShowAllPassiveInfo(battleUnit);
		}
	}

	/// <summary>
	/// The unit's spawn index picks the holder, so it must be a slot index from 0 to
	/// MAX_UNIT_COUNT-1.
	/// </summary>
	public void ShowUnitPassive(BattleUnit unit, ePassiveModifierType passiveType)
	{
		_unitHolderList[unit.GetSpawnIndex()].uiPassive.ShowPassiveInfo(passiveType);
	}
}
