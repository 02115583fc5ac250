/*
 * Runs one battle stage from setup to reward. Awake caches the eight monster slot transforms and
 * works out one projectile start point per slot column. InitializeStage copies the selected stage
 * from GameManager, builds the units and runs the story, ruin or maze init. That init opens the
 * battle panel, sets _isInit and calls MoveStage(Start). After that, Update drives Tick, which
 * checks for a failed stage and a won battle, plays queued skill cards and ticks every unit and
 * monster. Room moves run each room's open event; searching or leaving a room runs its hidden
 * event. A boss win sets DungeonSuccess, and OnDungeonClear, PlayNextDungeon or EscapeDungeon then
 * request the rewards and open the reward panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Derives from SBehaviourSingleton&lt;StageManager&gt;, and its own spawn helpers reach it through
/// SBehaviourSingleton&lt;StageManager&gt;.Inst. Monster slots form two rows of four: indices 0 to
/// 3 and 4 to 7, where slot i and slot i + 4 make one column. Awake, the projectile start points,
/// the multi-slot monster sizes and the row swap in setMonsterAmbushState all rely on that layout.
/// Units sit in formation slots 0 to 3, and each unit also carries a position index that changes
/// during an ambush.
/// </summary>
public class StageManager : SBehaviourSingleton<StageManager>{

    /// <summary>
    /// Parent under which spawned monsters, traps, potions, treasure boxes, gold, buff, card and
    /// empty-room effects are instantiated.
    /// </summary>
    public Transform	    _BattleRootNode;
    public Transform	    _SkillAreaNode;
    public Transform	    _MonsterTransNode;
    /// <summary>
    /// Indexed by formation slot in createStageUnit, so it needs at least MAX_BATTLE_UNIT_COUNT
    /// entries; each unit prefab becomes a child of its slot node.
    /// </summary>
    public Transform[]      _UnitSpawnNodeList;
    /// <summary>
    /// Indexed by a unit's position index in GetProjectileStartPos, so in the ambush layout the
    /// camera follows where the unit stands, not its formation slot. PlayStory turns all of these
    /// cameras off and OnEndStory turns them back on.
    /// </summary>
    public Camera[]	        _UnitCameraList;
    public Camera           _BattleCamera;
    /// <summary>
    /// SetAmbushState and ClearAmbushState play clips on entries 0 to 3 directly, so four entries
    /// are expected.
    /// </summary>
    public Animation[]      _UnitCameraAnimList;
    public Transform        _TestUnitTran;
    /// <summary>
    /// Only the y of this transform is used: Awake projects each monster column onto this height to
    /// get the projectile start points.
    /// </summary>
    public Transform        _ProjectileDefaultTran;

    // ----------------------------------------------------------------------------------------------

    public static int				MAX_BATTLE_UNIT_COUNT = 4;
    /// <summary>
    /// These counts size the arrays below when the component is created, and the slot arithmetic
    /// elsewhere writes 4, +4, +5 and slots 0 to 7 out directly. Changing a count therefore also
    /// means changing that arithmetic.
    /// </summary>
    public static int               MAX_BATTLE_MONSTER_COUNT = 8;
    public static int               MAX_BATTLE_MONSTER_LINE_COUNT = 4;

    /// <summary>
    /// Each monster is stored only at its anchor slot. For example, an M monster anchored at slot 4
    /// covers slots 4 and 5, but it lives at index 4 while index 5 stays null. For that reason,
    /// every loop over this array skips null entries.
    /// </summary>
    private BattleMonster[]         _monsterList = new BattleMonster[MAX_BATTLE_MONSTER_COUNT];
    /// <summary>
    /// Occupancy flag per slot. getMonsterSpawnIndex reads it, and spawnMonster sets it for every
    /// slot a monster covers. Each clearing of the monster list before a new battle sets all flags
    /// back to false.
    /// </summary>
    private bool[]					_monsterSpawnValueList = new bool[MAX_BATTLE_MONSTER_COUNT];
    /// <summary>
    /// Indexed by formation slot; an empty formation slot stays null, and every loop over it checks
    /// for null first.
    /// </summary>
    private BattleUnit[]			_unitList = new BattleUnit[MAX_BATTLE_UNIT_COUNT];
    /// <summary>
    /// Filled in Awake from children Pos1 to Pos8, so index i holds the child whose number is i +
    /// 1.
    /// </summary>
    private Transform[]				_monsterTransList = new Transform[MAX_BATTLE_MONSTER_COUNT];
    /// <summary>
    /// One start point per monster column, computed in Awake; GetProjectileStartPos(int) maps any
    /// slot to its column with a modulo.
    /// </summary>
    private Vector3[]               _projectileStartPosList = new Vector3[MAX_BATTLE_MONSTER_LINE_COUNT];

    /// <summary>
    /// Set by the stage-type init. Most methods use it without a null check, so they need
    /// InitializeStage to have run for a story, sub-story, ruin or maze stage.
    /// </summary>
    private UIBattlePanel		    _uiBattlePanel;

    private UIStoryPanel		    _uiStoryPanel;
    private CameraShake             _cameraShake;

    private bool					_isInit = false;
    /// <summary>
    /// Moves through None, Battle, BattleWait, StageFail and DungeonSuccess here. Tick only looks
    /// for a win in Battle. PlayNextDungeon and EscapeDungeon only act in DungeonSuccess.
    /// </summary>
    private eStageState			    _stageState = eStageState.None;
    /// <summary>
    /// True while the units stand in the swapped layout set by SetAmbushState;
    /// GetBattleUnitListByPos reads it to decide whether to reorder.
    /// </summary>
    private bool					_isAmbushState = false;
    /// <summary>
    /// Says whether double speed is allowed right now. updateStageSpeed combines it with the saved
    /// player preference, and IsUsableSpeedX2 forces it off during the tutorial.
    /// </summary>
    private bool                    _isUsableSpeedX2 = false;
    /// <summary>
    /// Position of the current card in a skill chain. UseSkillCard sets it to 1 for a card played
    /// at once, and playReserveSkillCard adds 1 for each queued card it plays. battleStart zeroes
    /// it, and the value is passed on to BattleUnit.UseSkillCard.
    /// </summary>
    private int						_skillComboCount = 0;
    /// <summary>
    /// True from useUnitSkillCard until FinishSkill. While it is set, new cards go into the queue
    /// instead of playing, and Tick holds back the queue.
    /// </summary>
    private bool					_isPlaySkill = false;
    /// <summary>
    /// While true, Tick returns before ticking any unit or monster, and SetCurInState keeps the
    /// living monsters paused.
    /// </summary>
    private bool					_isCutIn = false;
    /// <summary>
    /// Wave counter of a group event. It is set to 1 when the first wave spawns and raised by
    /// nextBattleGroupEventMonster. Tick keeps spawning waves while it is below 3, so a group event
    /// is three battles in a row.
    /// </summary>
    private int                     _groupEventStep = 0;
    private bool                    _isGroupEventByAmbush = false;      // 키워드 탐색에 의한 그룹이벤트로 발생한 경우
    private bool                    _isGroupEventRewardRoom = false;    // 그룹이벤트 시작을 머뭇거려 보상방을 열어주는 경우
    private bool					_isTutorialStage = false;			// 튜토리얼 스테이지

    private eStageGrade             _stageGrade;
    private int						_stageDataID;
    private int						_dungeonDataID;
    private int						_ruinDataID;
    private int						_mazeDataID;
    /// <summary>
    /// Number of dungeons cleared in this stage, raised on each boss win; the ruin and maze
    /// treasure lists are matched against it.
    /// </summary>
    private int						_clearCount;

    private Dungeon					_dungeon;
    private eDungeonEventType		_curEventType;
    /// <summary>
    /// Collects the gold, exp and reward items added by the AddReward methods; OnDungeonClear and
    /// EscapeDungeon pass it to RequestClearReward.
    /// </summary>
    private RewardInfo				_rewardInfo = new RewardInfo();
    private Combo					_combo;

    /// <summary>
    /// Item data ids found by scanning the item table in initPotion. The counts below are this
    /// stage's allowance, capped by what the user owns, and UsePotion spends from them.
    /// </summary>
    private int						_healPotionDataId;
    private int						_curePotionDataId;
    private int						_revivePotionDataId;
    private int						_staminaPotionDataId;
    private int						_healPotionCount;
    private int						_curePotionCount;
    private int						_revivePotionCount;
    private int						_staminaPotionCount;

    /// <summary>
    /// Fed through AddClearTotalDamage and posted to the story or maze leaderboard on clear;
    /// InitializeStage sets it back to zero.
    /// </summary>
    private int						_clearTotalDamage;

    /// <summary>
    /// An entry whose unitIndex is below zero is an empty slot; clearReserveSkillCard writes -1
    /// into both fields.
    /// </summary>
    public struct ReserveSkillCardInfo
    {
        public int unitIndex;
        public int cardIndex;
    };

    /// <summary>
    /// Queue of skill cards waiting to play, one slot per unit. It is kept packed toward index 0,
    /// so index 0 is always the next card and an empty index 0 means an empty queue.
    /// </summary>
    private ReserveSkillCardInfo[]  _reserveSkillCardInfoList;

    /// <summary>
    /// Holds the result of RequestClearReward once a clear is sent; InitializeStage resets it to
    /// null for each new stage.
    /// </summary>
    private RewardResultInfo        _rewardResultInfo = null;

    public int StageDataID
    {
        get { return _stageDataID; }
    }

    public int DungeonDataID
    {
        get { return _dungeonDataID; }
    }

    public int RuinDataID
    {
        get { return _ruinDataID; }
    }

    public int MazeDataID
    {
        get { return _mazeDataID; }
    }

    public bool IsTutorialStage
    {
        get { return _isTutorialStage; }
    }

    public bool IsUsableSpeedX2
    {
        get
        {
            // The tutorial overrides the stored flag, so updateStageSpeed never picks double speed
            // while IsTutorialStage is true.
            if (IsTutorialStage)
            {
                return false;
            }
            return _isUsableSpeedX2;
        }
    }

    public eStageState GetStageState()
    {
        return _stageState;
    }

    public bool IsAmbushState()
    {
        return _isAmbushState;
    }

    public eDungeonEventType GetCurDungeonEventType()
    {
        return _curEventType;
    }

    public int HealPotionDataID
    {
        get { return _healPotionDataId; }
    }
    public int CurePotionDataID
    {
        get { return _curePotionDataId; }
    }
    public int RevivePotionDataID
    {
        get { return _revivePotionDataId; }
    }
    public int StaminaPotionDataID
    {
        get { return _staminaPotionDataId; }
    }
    public int HealPotionCount
    {
        get { return _healPotionCount; }
    }
    public int CurePotionCount
    {
        get { return _curePotionCount; }
    }
    public int RevivePotionCount
    {
        get { return _revivePotionCount; }
    }
    public int StaminaPotionCount
    {
        get { return _staminaPotionCount; }
    }

    #region Initialize
    //------------------------------------------------------------------------------------------------
    void Awake()
    {
        // Every other lookup into _monsterTransList depends on this cache, so Awake must run
        // first. FindChild looks for children named Pos1 to Pos8, and a missing child makes the
        // .transform access throw.
        for (int i = 0; i < MAX_BATTLE_MONSTER_COUNT; i++)
        {
            _monsterTransList[i] = _MonsterTransNode.FindChild(string.Format("Pos{0}", (i + 1))).transform;
            _monsterSpawnValueList[i] = false;
        }

        // New entries start with unitIndex 0, which reads as a filled slot. clearReserveSkillCard
        // in InitializeStage must therefore run before the queue is used.
        _reserveSkillCardInfoList = new ReserveSkillCardInfo[MAX_BATTLE_UNIT_COUNT];

        // For each column, take the line through front slot i and back slot i + 4, then find where
        // it crosses the height of _ProjectileDefaultTran. Example: slot 0 at (1, 0) and slot 4 at
        // (3, 4) give gradient 4 / 2 = 2 and intercept 0 - 2 * 1 = -2. At height 6, x is (6 + 2) /
        // 2 = 4, so the start point is (4, 6, 0).
        for (int i = 0; i < MAX_BATTLE_MONSTER_LINE_COUNT; i++)
        {
            float x1 = _monsterTransList[i].position.x;
            float y1 = _monsterTransList[i].position.y;
            float x2 = _monsterTransList[i + MAX_BATTLE_MONSTER_LINE_COUNT].position.x;
            float y2 = _monsterTransList[i + MAX_BATTLE_MONSTER_LINE_COUNT].position.y;

            // A vertical column has no finite gradient, so the shared x is used directly at the
            // default height.
            if (x1 == x2)
            {
                _projectileStartPosList[i] = new Vector3(x1, _ProjectileDefaultTran.position.y, 0.0f);
                continue;
            }

            // 기울기
            float gradient = (y2 - y1) / (x2 - x1);
            // $C$ : y 절편
            float c = y1 - (gradient * x1);
            float x = (_ProjectileDefaultTran.position.y - c) / gradient;

            _projectileStartPosList[i] = new Vector3(x, _ProjectileDefaultTran.position.y, 0.0f);
        }

        // The shake component is optional; PlayCameraShake checks it for null before use.
        _cameraShake = gameObject.GetComponent<CameraShake>();
    }

    //------------------------------------------------------------------------------------------------
    public void InitializeStage()
    {
        // Resets the per-stage state before reading the new stage, and the order matters. The
        // tutorial flag is set before updateStageSpeed, because IsUsableSpeedX2 reads it. The ids
        // are copied before initPotion and createStageUnit read _stageDataID. The stage-type init
        // comes last, because it opens the battle panel and starts the first move.
        _isTutorialStage = false;

        _clearTotalDamage = 0;
        _rewardResultInfo = null;
        _isPlaySkill = false;
        _isCutIn = false;
        _groupEventStep = 0;
        _isGroupEventRewardRoom = false;
        _isGroupEventByAmbush = false;
        // This also replaces the zero entries left by Awake with -1, so that IsReserveSkillCard
        // sees an empty queue.
        clearReserveSkillCard();

        if (World.Inst.GetUser().GetTutorialStep() == eTutorialStep.StepStart)
            _isTutorialStage = true;

        // The stage starts at normal speed; MoveStage(Start) later marks double speed as allowed.
        _isUsableSpeedX2 = false;
        updateStageSpeed();

        // GameManager holds the selection made before the stage. The ruin and maze init later
        // replace _dungeonDataID with their own start dungeon.
        _stageGrade = SBehaviourSingleton<GameManager>.Inst.StageGrade;
        _stageDataID = SBehaviourSingleton<GameManager>.Inst.StageID;
        _dungeonDataID = SBehaviourSingleton<GameManager>.Inst.DungeonID;
        _ruinDataID = SBehaviourSingleton<GameManager>.Inst.RuinID;
        _mazeDataID = SBehaviourSingleton<GameManager>.Inst.MazeID;
        _clearCount = 0;
        // Must follow the copy of _stageDataID, since the allowance depends on the stage type.
        initPotion();

        createStageUnit();

        // Only story, sub-story, ruin and maze are handled. Any other type leaves _dungeon, the
        // battle panel and _isInit untouched, so Update never ticks.
        DTStage dtStage = DataManager.GetDTStage(_stageDataID);
        switch (dtStage.StageType)
        {
            case eStageType.Story:
            case eStageType.SubStory:
                initStageStory();
                break;
            case eStageType.Ruin:
                initStageRuin();
                break;
            case eStageType.Maze:
                initStageMaze();
                break;
        }

        // A fresh combo for each stage; UseSkillCard resets it whenever a new skill chain begins.
        _combo = new Combo();
        _combo.InitCombo();
    }

    //------------------------------------------------------------------------------------------------
    private void initStageStory()
    {
        // Story stages use the dungeon id chosen before the stage, unlike ruin and maze, which
        // start from their table's first dungeon.
        _dungeon = new Dungeon();
        _dungeon.InitializeDungeon(_dungeonDataID);

        _stageState = eStageState.None;
        _uiBattlePanel = SBehaviourSingleton<UIManager>.Inst.OpenRootPanel<UIBattlePanel>();

        // The opening story needs this dungeon to be first in the grade's list and both story ids
        // to be set. A normal story plays it when the repeat option is on or the dungeon is not
        // yet cleared; a hard story plays it only with the repeat option. A sub-story reads the
        // first entry of HardDungeonIDList and follows the normal rule.
        bool isPlayStory = false;

        DTStage dtStage = DataManager.GetDTStage(_stageDataID);
        User user = World.Inst.GetUser();
        GameOption.OptionData gameOptionData = GameOption.Inst.GetOptionData();
        switch (dtStage.StageType)
        {
            case eStageType.Story:
                switch (_stageGrade)
                {
                    case eStageGrade.Normal:
                        if (dtStage.DungeonIDList[0] == _dungeonDataID && dtStage.OpenStoryStartID != 0 && dtStage.OpenStoryEndID != 0)
                        {
                            if (gameOptionData.storyRepeatOn)
                            {
                                isPlayStory = true;
                            }
                            else if (!user.IsClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade))
                            {
                                isPlayStory = true;
                            }
                        }
                        break;
                    case eStageGrade.Hard:
                        if (dtStage.HardDungeonIDList[0] == _dungeonDataID && dtStage.OpenStoryStartID != 0 && dtStage.OpenStoryEndID != 0 && gameOptionData.storyRepeatOn)
                        {
                            isPlayStory = true;
                        }
                        break;
                }
                break;

            case eStageType.SubStory:
                if (dtStage.HardDungeonIDList[0] == _dungeonDataID && dtStage.OpenStoryStartID != 0 && dtStage.OpenStoryEndID != 0)
                {
                    if (gameOptionData.storyRepeatOn)
                    {
                        isPlayStory = true;
                    }
                    else if (!user.IsClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade))
                    {
                        isPlayStory = true;
                    }
                }                
                break;
        }

        // With a story, the start sequence waits in the end callback. _isInit therefore stays
        // false and Update does not tick while the story runs.
        if (isPlayStory)
        {
            PlayStory(dtStage.OpenStoryStartID, dtStage.OpenStoryEndID, () => 
            {
                OnEndStory();
                _isInit = true;
                _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Stage_Start));
                MoveStage(eMoveStage.Start);
                SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Battle");
            });
        }
        else
        {
            _isInit = true;
            _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Stage_Start));
            MoveStage(eMoveStage.Start);
            SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Battle");
        }
    }

    //------------------------------------------------------------------------------------------------
    private void initStageRuin()
    {
        // The ruin replaces the selected dungeon id with its start dungeon; PlayNextDungeon then
        // raises the id by one for each cleared dungeon.
        _dungeon = new Dungeon();
        DTRuin dtRuin = DataManager.GetDTRuin(_ruinDataID);
        _dungeonDataID = dtRuin.StartDungeonID;
        _dungeon.InitializeDungeon(_dungeonDataID);

        _stageState = eStageState.None;
        _uiBattlePanel = SBehaviourSingleton<UIManager>.Inst.OpenRootPanel<UIBattlePanel>();
        _isInit = true;
        _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Stage_Start));
        MoveStage(eMoveStage.Start);
        SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Battle");
    }

    //------------------------------------------------------------------------------------------------
    private void initStageMaze()
    {
        // Same start sequence as a ruin, driven by the maze table's start dungeon.
        _dungeon = new Dungeon();
        DTMaze dtMaze = DataManager.GetDTMaze(_mazeDataID);
        _dungeonDataID = dtMaze.StartDungeonID;
        _dungeon.InitializeDungeon(_dungeonDataID);

        _stageState = eStageState.None;
        _uiBattlePanel = SBehaviourSingleton<UIManager>.Inst.OpenRootPanel<UIBattlePanel>();
        _isInit = true;
        _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Stage_Start));
        MoveStage(eMoveStage.Start);
        SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Battle");
    }

    //------------------------------------------------------------------------------------------------
    public void PlayStory(int storyStartID, int storyEndID, Action onEndAction)
    {
        // If either id is zero, nothing opens and onEndAction is never called. A caller that puts
        // its follow-up in the callback must check the ids first, as the callers here do.
        if (storyStartID == 0 || storyEndID == 0)
            return;

        // The story panel receives the stage, the dungeon and the story range to play.
        _uiStoryPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIStoryPanel>(new object[] { _stageDataID, _dungeonDataID, storyStartID, storyEndID });
        _uiStoryPanel.SetEndAction(onEndAction);
        _uiBattlePanel.Hide();
        // Units are drawn by their own cameras, so turning these off hides the units while the
        // story panel is up.
        for (int i = 0; i < _UnitCameraList.Length; i++)
        {
            _UnitCameraList[i].enabled = false;
        }
    }

    //------------------------------------------------------------------------------------------------
    public void OnEndStory()
    {
        // Undoes PlayStory: shows the battle panel, closes the base panel that PlayStory opened,
        // drops the reference and turns the unit cameras back on. Every story end callback here
        // calls this first.
        _uiBattlePanel.Show();

        SBehaviourSingleton<UIManager>.Inst.CloseBasePanel();
        _uiStoryPanel = null;
        for (int i = 0; i < _UnitCameraList.Length; i++)
        {
            _UnitCameraList[i].enabled = true;
        }
    }
    //------------------------------------------------------------------------------------------------
    private void initPotion()
    {
        User user = World.Inst.GetUser();

        Dictionary<int, DTItem> dtItemList = DataManager.GetDTItemList();
        // The last item of each potion type met in the table wins. A type with no item keeps the
        // id left from the previous stage, because these ids are never reset.
        foreach (KeyValuePair<int, DTItem> kv in dtItemList)
        {
            switch (kv.Value.ItemType)
            {
                case eItemType.HealPotion:
                    _healPotionDataId = kv.Value.ID;
                    break;
                case eItemType.CurePotion:
                    _curePotionDataId = kv.Value.ID;
                    break;
                case eItemType.RevivePotion:
                    _revivePotionDataId = kv.Value.ID;
                    break;
                case eItemType.StaminaPotion:
                    _staminaPotionDataId = kv.Value.ID;
                    break;
            }
        }

        // Allowance per stage type: up to 3 of each kind in story and sub-story, 1 in a ruin and 5
        // in a maze, never more than the user owns. Example: owning 7 heal potions gives 3, 1 or
        // 5; owning 0 gives 0. Any other stage type keeps the previous counts.
        DTStage dtStage = DataManager.GetDTStage(_stageDataID);
        switch (dtStage.StageType)
        {
            case eStageType.Story:
            case eStageType.SubStory:
                _healPotionCount = Math.Min(3, user.GetItemCount(_healPotionDataId));
                _curePotionCount = Math.Min(3, user.GetItemCount(_curePotionDataId));
                _revivePotionCount = Math.Min(3, user.GetItemCount(_revivePotionDataId));
                _staminaPotionCount = Math.Min(3, user.GetItemCount(_staminaPotionDataId));
                break;
            case eStageType.Ruin:
                _healPotionCount = Math.Min(1, user.GetItemCount(_healPotionDataId));
                _curePotionCount = Math.Min(1, user.GetItemCount(_curePotionDataId));
                _revivePotionCount = Math.Min(1, user.GetItemCount(_revivePotionDataId));
                _staminaPotionCount = Math.Min(1, user.GetItemCount(_staminaPotionDataId));
                break;
            case eStageType.Maze:
                _healPotionCount = Math.Min(5, user.GetItemCount(_healPotionDataId));
                _curePotionCount = Math.Min(5, user.GetItemCount(_curePotionDataId));
                _revivePotionCount = Math.Min(5, user.GetItemCount(_revivePotionDataId));
                _staminaPotionCount = Math.Min(5, user.GetItemCount(_staminaPotionDataId));
                break;
        }
    }
    #endregion // Initialize

    //------------------------------------------------------------------------------------------------
    void Update()
    {
        // _isInit is set by the stage init, after the opening story if one plays. A zero
        // deltaTime, as when Time.timeScale is 0, skips the whole tick.
        if (_isInit == false)
            return;

        if (UnityEngine.Time.deltaTime <= 0.0f)
            return;

        Tick(UnityEngine.Time.deltaTime);
    }

    //------------------------------------------------------------------------------------------------
    private void finishBattle(bool isWin)
    {
		// Ends one battle, not the stage, for a win or a loss. It is called from Tick and, for a
		// group reward room, from the treasure box callback.
		for (int i = 0; i < _unitList.Length; i++)
		{
			if (null == _unitList[i])
				continue;

            // 공통 : 배틀이 종료될 때마다 스킬 쿨타임과 공격 쿨타임을 초기화한다.
			_unitList[i].ClearSkillCoolTime();
			_unitList[i].ResetAttackTime(true);

            // 튜토리얼 관련
            if (IsTutorialStage == false)
            {
                // The tutorial keeps skill stacks from one battle to the next; other stages clear
                // them each time.
                _unitList[i].ResetSkillStack();
            }
		}

        if (isWin)
        {
            // A room has an open event and a hidden event. A won battle clears the open event if
            // it was still open; otherwise the battle was the hidden one.
            int curRoomIndex = _dungeon.GetCurRoomIndex();
            if (_dungeon.IsClearOpenEvent(curRoomIndex) == false)
            {
                _dungeon.SetClearOpenEvent(curRoomIndex);
            }
            else
            {
                _dungeon.SetClearHiddenEvent(curRoomIndex);
            }

            // After a win the units return to their formation positions; a loss leaves the layout
            // as it was.
            ClearAmbushState();

            SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Battle");

            // Reset so the next battle end is not read as the previous event type.
            _curEventType = eDungeonEventType.None;
            // 스테이지가 아닌 배틀이 종료됨
            _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
        }
        else
        {
            // A loss only plays a sound and reports the end of the event. No room event is
            // cleared, and _curEventType keeps the battle type.
            SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_lose");

            _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
        }

        // Cards still queued from this battle are dropped in both cases.
        clearReserveSkillCard();
    }

    //------------------------------------------------------------------------------------------------
    private void Tick(float deltaTime)
    {
        // Checked every frame in any state and before the battle branch, so losing every unit to a
        // trap also fails the stage; the state guard makes it fire once. A formation with every
        // slot empty counts as all dead and fails on the first tick.
        if (_stageState != eStageState.StageFail && checkStageFail())
        {
            _stageState = eStageState.StageFail;
            _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Stage_Fail));

            // 실패 시 속도 x2를 해제한다.
            _isUsableSpeedX2 = false;
            // Double speed is withdrawn for the failure screen, whatever the saved preference.
            updateStageSpeed();

            finishBattle(false);
            return;
        }

        // Wins are only checked in Battle; BattleWait and None fall through to the unit and
        // monster ticks.
        if (_stageState == eStageState.Battle)
        {
            // 이겼는지 체크, 졌는지는 따로 체크 하지 않음 (N턴 버틴다 이런게 따로 없으니까)
            if (checkBattleWin())
            {
                // 보스전 배틀이 끝남
                if (_curEventType == eDungeonEventType.BossMonster)
                {
                    // A boss win ends the dungeon. DungeonSuccess stops further win checks and is
                    // what PlayNextDungeon and EscapeDungeon require, and _clearCount feeds the
                    // ruin and maze treasure lists.
                    _stageState = eStageState.DungeonSuccess;
                    _clearCount++;

                    SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_Win");
                    _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Dungeon_Clear));
                    finishBattle(true);
                }
                else
                {
                    // 그룹 배틀을 치뤘다면
                    if (_curEventType == eDungeonEventType.Group)
                    {
                        // 연속으로 배틀을 치룸, 끝까지 완료할 때까지 가드함, 아직 그룹 몬스터가 더 남았음
                        if (_groupEventStep < 3)
                        {
                            // BattleWait keeps this branch from firing again while the next wave
                            // is prepared, and battleStart sets Battle when it is ready. Trace:
                            // the step is 1 after wave one and 2 after wave two, so waves two and
                            // three spawn. The third win finds step 3 and goes to the else branch.
                            _stageState = eStageState.BattleWait;
                            StartCoroutine(nextBattleGroupEventMonster());
                        }
                        // 다음 배틀 스테이트로 넘어가는 가드 체크, 통과
                        else
                        {
                            // Set before any reward box opens, so no win check runs while the
                            // player handles it.
                            _stageState = eStageState.None;

                            // Only a group event started by search grants the gold box. In that
                            // case finishBattle waits until the player closes the box panel.
                            if (_isGroupEventRewardRoom)
                            {
                                TreasureShow treasureShow = spawnTreasure(eTreasureType.Gold);
                                UITreasureBoxPanel uiTreasureBoxPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UITreasureBoxPanel>(new object[] { treasureShow });
                                uiTreasureBoxPanel.SetFinishAction( () => 
                                {
                                    SBehaviourSingleton<UIManager>.Inst.CloseBasePanel();

                                    // 배틀이 종료됨
                                    finishBattle(true);

                                    GameObject.Destroy(treasureShow.gameObject);
                                });
                            }
                            else
                            {
                                // 배틀이 종료됨
                                finishBattle(true);
                            }
                        }
                    }
                    // 센터 배틀
                    else
                    {
                        // Single monster battles end right away.
                        _stageState = eStageState.None;

                        // 배틀이 종료됨
                        finishBattle(true);
                    }
                }
                // The frame that ends a battle skips the unit and monster ticks.
                return;
            }
            else
            {
                // At most one queued card starts per frame, and only when no skill is running;
                // that frame also skips the unit and monster ticks.
                if (_isPlaySkill == false && IsReserveSkillCard())
                {
                    playReserveSkillCard();
                    return;
                }
            }
        }
        // A cut-in freezes every unit and monster tick.
        if (_isCutIn)
            return;

        // Units tick before monsters each frame, with the same frame's Time.deltaTime that Update
        // passed in.
        for (int i = 0; i < _unitList.Length; i++)
        {
            if (null == _unitList[i])
                continue;

            _unitList[i].Tick(UnityEngine.Time.deltaTime);
        }

        for (int i = 0; i < _monsterList.Length; i++)
        {
            if (null == _monsterList[i])
                continue;

            _monsterList[i].Tick(UnityEngine.Time.deltaTime);
        }
    }

    //------------------------------------------------------------------------------------------------
    // unitIndex : 0 ~ (MAX_BATTLE_UNIT_COUNT-1)
    public BattleUnit GetBattleUnit(int unitIndex)
    {
        // No range check: unitIndex must be 0 to 3, and an empty formation slot returns null.
        return _unitList[unitIndex];
    }

    //------------------------------------------------------------------------------------------------
    public BattleUnit[] GetBattleUnitList()
    {
        return _unitList;
    }

    //------------------------------------------------------------------------------------------------
    public BattleUnit[] GetBattleUnitListByPos()
    {
        // Outside an ambush, the internal array itself is returned, so callers should not write
        // into it. In an ambush, a new array is built by position index. Example: after
        // SetAmbushState, units 0, 1, 2 and 3 stand at positions 2, 3, 0 and 1, so the result is
        // [unit 2, unit 3, unit 0, unit 1].
        if (_isAmbushState == false)
        {
            return GetBattleUnitList();
        }

        BattleUnit[] battleUnits = new BattleUnit[MAX_BATTLE_UNIT_COUNT];
        for (int i = 0; i < battleUnits.Length; i++)
        {
            battleUnits[i] = null;
            for (int j = 0; j < _unitList.Length; j++)
            {
                if (null == _unitList[j])
                    continue;

                if (_unitList[j].GetPosIndex() == i)
                {
                    battleUnits[i] = _unitList[j];
                    break;
                }
            }
        }

        return battleUnits;
    }

    //------------------------------------------------------------------------------------------------
    // monIndex : 0 ~ (MAX_BATTLE_MONSTER_COUNT-1)
    public BattleMonster GetBattleMonster(int monIndex)
    {
        return _monsterList[monIndex];
    }

    //------------------------------------------------------------------------------------------------
    public BattleMonster[] GetBattleMonsterList()
    {
        return _monsterList;
    }

    //------------------------------------------------------------------------------------------------
    public BattleMonster[] GetBattleMonsterListByPos()
    {
        // Always builds a new array ordered by each monster's position index. A multi-slot monster
        // appears once, at its anchor index, and the other slots it covers stay null.
        BattleMonster[] battleMonsters = new BattleMonster[MAX_BATTLE_MONSTER_COUNT];
        for (int i = 0; i < battleMonsters.Length; i++)
        {
            battleMonsters[i] = null;
            for (int j = 0; j < _monsterList.Length; j++)
            {
                if (null == _monsterList[j])
                    continue;

                if (_monsterList[j].GetPosIndex() == i)
                {
                    battleMonsters[i] = _monsterList[j];
                    break;
                }
            }
        }

        return battleMonsters;
    }

    //------------------------------------------------------------------------------------------------
    public UIBattlePanel GetUIBattlePanel()
    {
        return _uiBattlePanel;
    }

    //------------------------------------------------------------------------------------------------
    public Vector3 GetProjectileStartPos(int monsterPosIndex)
    {
        // Example: slots 2 and 6 share column 2, so both get the same start point.
        return _projectileStartPosList[monsterPosIndex % MAX_BATTLE_MONSTER_LINE_COUNT];
    }

    //------------------------------------------------------------------------------------------------
    public Vector3 GetProjectileStartPos(BattleUnit battleUnit)
    {
        // Each unit is drawn by its own camera. The socket is therefore taken to screen space
        // through the camera at the unit's position index, then back to world space through the
        // battle camera. z is zeroed to put the point on the battle plane.
        Vector3 unitStartPos = _BattleCamera.ScreenToWorldPoint(_UnitCameraList[battleUnit.GetPosIndex()].WorldToScreenPoint(battleUnit._DefaultSocket.position));
        unitStartPos.z = 0.0f;
        return unitStartPos;
    }

    //------------------------------------------------------------------------------------------------
    public Vector3 GetMonsterDefaultSpawnPos(int posIndex)
    {
        // Plain slot position, with no offset for monster size.
        return _monsterTransList[posIndex].position;
    }

    //------------------------------------------------------------------------------------------------
    private int getMonsterSpawnIndex(eMonsterSizeType sizeType)
    {
        // Returns a random free anchor slot that fits the size, or -1. S: any free slot. M: an
        // even slot whose right neighbour is also free. L: block 0 covers 0, 1, 4 and 5; block 2
        // covers 2, 3, 6 and 7. XL: slot 0, only when all eight are free. Example: with slots 0
        // and 3 taken, S may get 1, 2, 4, 5, 6 or 7, M may get 4 or 6, and L and XL get -1.
        List<int> enableIndexList = new List<int>();
        switch (sizeType)
        {
            case eMonsterSizeType.S:
                // 0 ~ 7
                for (int i = 0; i < _monsterSpawnValueList.Length; i++)
                {
                    if (_monsterSpawnValueList[i])
                        continue;
                    
                    enableIndexList.Add(i);
                }
                break;
            case eMonsterSizeType.M:
                // 0 | 2 | 4 | 6
                for (int i = 0; i < _monsterSpawnValueList.Length; i += 2)
                {
                    // Pairs are (0,1), (2,3), (4,5) and (6,7); both halves must be free.
                    if (_monsterSpawnValueList[i] || _monsterSpawnValueList[i + 1])
                        continue;

                    enableIndexList.Add(i);
                }
                break;
            case eMonsterSizeType.L:
                // 좌상
                if (!_monsterSpawnValueList[0]
                    && !_monsterSpawnValueList[1]
                    && !_monsterSpawnValueList[4]
                    && !_monsterSpawnValueList[5])
                {
                    // Each L block spans two columns in both rows, so only anchors 0 and 2 exist.
                    enableIndexList.Add(0);
                }
                // 우상
                if (!_monsterSpawnValueList[2]
                    && !_monsterSpawnValueList[3]
                    && !_monsterSpawnValueList[6]
                    && !_monsterSpawnValueList[7])
                {
                    enableIndexList.Add(2);
                }
                break;
            case eMonsterSizeType.XL:
                // 전체
                {
                    // isAllRemained becomes true as soon as any slot is occupied, which rules out
                    // XL.
                    bool isAllRemained = false;
                    for (int i = 0; i < _monsterSpawnValueList.Length; i++)
                    {
                        if (_monsterSpawnValueList[i])
                        {
                            isAllRemained = true;
                            break;
                        }
                    }

                    if (isAllRemained == false)
                    {
                        enableIndexList.Add(0);
                    }
                }
                break;
        }

        // No fitting slot: -1 tells spawnMonster to give up, and the spawn loops stop there.
        if (enableIndexList.Count <= 0)
        {
            return -1;
        }

        // Random.Range with int arguments excludes the upper bound, so each candidate index from 0
        // to Count - 1 can be picked.
        return enableIndexList[UnityEngine.Random.Range(0, enableIndexList.Count)];
    }

    //------------------------------------------------------------------------------------------------
    private Vector3 getMonsterSpawnPos(int posIndex, eMonsterSizeType sizeType)
    {
        // Turns an anchor slot into the world position of a monster that may cover several slots.
        // Any case not matched below falls through to the plain slot position.
        switch (sizeType)
        {
            // M: midpoint of the anchor and its right neighbour. An odd index is not an M anchor
            // and gets the plain slot position.
            case eMonsterSizeType.M:
                // 0 | 2 | 4 | 6
                if (posIndex % 2 == 0)
                    return (_monsterTransList[posIndex].position + _monsterTransList[posIndex + 1].position) * 0.5f;
                break;

            case eMonsterSizeType.L:
                // 0 | 2 / 4 | 6 일 때만 값이 들어감
                switch (posIndex)
                {
                    // 좌상, 우상
                    case 0:
                    case 2:
                        {
                            Vector3 resultPos = Vector3.zero;
                            // L: average of the four slots of the block, with y taken back from
                            // the anchor slot. Example: anchor 2 averages slots 2, 3, 6 and 7,
                            // keeping the y of slot 2.
                            resultPos = (_monsterTransList[posIndex].position + _monsterTransList[posIndex + 1].position + _monsterTransList[posIndex + 4].position + _monsterTransList[posIndex + 4 + 1].position) * 0.25f;
                            resultPos.y = _monsterTransList[posIndex].position.y;

                            return resultPos;
                        }
                }
                break;

            case eMonsterSizeType.XL:
                // 전체 0번이 포지션
                if (posIndex == 0)
                {
                    // XL: average of all eight slots, with y taken from slot 0; any other index
                    // gets the plain slot position.
                    Vector3 resultPos = Vector3.zero;
                    for (int i = 0; i < MAX_BATTLE_MONSTER_COUNT; i++)
                    {
                        resultPos += _monsterTransList[i].position;
                    }
                    resultPos /= MAX_BATTLE_MONSTER_COUNT;
                    resultPos.y = _monsterTransList[0].position.y;

                    return resultPos;
                }
                break;
        }

        return _monsterTransList[posIndex].position;
    }

    //------------------------------------------------------------------------------------------------
    private void spawnTutorialMonster()
    {
        // 드로카 원숭이 스폰(공용몹 원숭이)
        {
            // Places two fixed monsters at fixed slots 2 and 5, at the dungeon's minimum level,
            // without asking getMonsterSpawnIndex for a free slot. If the first monster's data or
            // prefab is missing, the method returns before the second is placed.
            DTDungeon dtDungeon = _dungeon.GetDTDungeon();
            int monsterLevel = dtDungeon.MonMinLevel;
            int spawnMonsterId = 5;

            DTMonster dtMonster = DataManager.GetDTMonster(spawnMonsterId);
            if (dtMonster == null)
            {
                return;
            }

            int monsterSpawnIndex = 2;
            GameObject monsterObj = Resources.Load<GameObject>(dtMonster.Prefab);
            if (null == monsterObj)
            {
                return;
            }

            GameObject monster = GameObjectHelper.AddChild(_BattleRootNode, monsterObj);
            monster.transform.position = getMonsterSpawnPos(monsterSpawnIndex, dtMonster.SizeType);
            // The prefab needs a child named "root" carrying BattleMonster; spawnMonster and
            // createStageUnit make the same demand.
            Transform character = monster.transform.FindChild("root").transform;

            _monsterList[monsterSpawnIndex] = character.GetComponent<BattleMonster>();
            _monsterList[monsterSpawnIndex].InitializeMonster(monsterSpawnIndex, spawnMonsterId, monsterLevel);
            _monsterList[monsterSpawnIndex].ParentNode = monster;

            // Occupancy is marked per size the same way spawnMonster marks it, so later spawns see
            // these slots as taken.
            switch (dtMonster.SizeType)
            {
                case eMonsterSizeType.S:
                    _monsterSpawnValueList[monsterSpawnIndex] = true;
                break;
                case eMonsterSizeType.M:
                    _monsterSpawnValueList[monsterSpawnIndex] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 1] = true;
                break;
                case eMonsterSizeType.L:
                    _monsterSpawnValueList[monsterSpawnIndex] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 1] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 4] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 5] = true;
                break;
                case eMonsterSizeType.XL:
                    for (int i = 0; i < _monsterSpawnValueList.Length; i++)
                    {
                        _monsterSpawnValueList[i] = true;
                    }
                break;
            }
        }

        // 드로카 타락 원숭이 스폰(공용몹 원숭이)
        {
            // The second monster follows the same steps, with its own fixed id and slot 5.
            int spawnMonsterId = 158;

            DTMonster dtMonster = DataManager.GetDTMonster(spawnMonsterId);
            if (dtMonster == null)
            {
                return;
            }

            int monsterSpawnIndex = 5;
            GameObject monsterObj = Resources.Load<GameObject>(dtMonster.Prefab);
            if (null == monsterObj)
            {
                return;
            }

            DTDungeon dtDungeon = _dungeon.GetDTDungeon();
            int monsterLevel = dtDungeon.MonMinLevel;

            GameObject monster = GameObjectHelper.AddChild(_BattleRootNode, monsterObj);
            monster.transform.position = getMonsterSpawnPos(monsterSpawnIndex, dtMonster.SizeType);
            Transform character = monster.transform.FindChild("root").transform;

            _monsterList[monsterSpawnIndex] = character.GetComponent<BattleMonster>();
            _monsterList[monsterSpawnIndex].InitializeMonster(monsterSpawnIndex, spawnMonsterId, monsterLevel);
            _monsterList[monsterSpawnIndex].ParentNode = monster;

            switch (dtMonster.SizeType)
            {
                case eMonsterSizeType.S:
                    _monsterSpawnValueList[monsterSpawnIndex] = true;
                break;
                case eMonsterSizeType.M:
                    _monsterSpawnValueList[monsterSpawnIndex] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 1] = true;
                break;
                case eMonsterSizeType.L:
                    _monsterSpawnValueList[monsterSpawnIndex] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 1] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 4] = true;
                    _monsterSpawnValueList[monsterSpawnIndex + 5] = true;
                break;
                case eMonsterSizeType.XL:
                    for (int i = 0; i < _monsterSpawnValueList.Length; i++)
                    {
                        _monsterSpawnValueList[i] = true;
                    }
                break;
            }
        }
    }

    //------------------------------------------------------------------------------------------------
    // 배틀 시작
    private IEnumerator battleStart(bool isAmbush)
    {
        // An ambush puts the units into the swapped layout. Otherwise, a unit's first attack may
        // swap the monsters' rows instead.
        if (isAmbush)
        {
            SetAmbushState();
        }
        else
        {
            // A first attack needs at least one S or M monster, since only those sizes move in
            // setMonsterAmbushState.
            bool canFirstAttack = false;
            for (int i = 0; i < _monsterList.Length; i++)
            {
                if (null == _monsterList[i])
                    continue;

                if (eMonsterSizeType.S == _monsterList[i].GetDTMonster().SizeType || _monsterList[i].GetDTMonster().SizeType == eMonsterSizeType.M)
                {
                    canFirstAttack = true;
                    break;
                }
            }

            if (canFirstAttack)
            {
                for (int i = 0; i < _unitList.Length; i++)
                {
                    if (null == _unitList[i])
                        continue;

                    // Only the first unit whose FirstAttack passive triggers acts, and the loop
                    // stops after it. This coroutine waits for the monster swap, warning included,
                    // before going on.
                    if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.FirstAttack))
                    {
                        _unitList[i].PlayEmotion();

                        yield return StartCoroutine(setMonsterAmbushState());
                        break;
                    }
                }
            }
        }

        // Battle is set only after any wait above, so Tick neither checks for a win nor plays
        // queued cards during the warning. The combo count and skill flag start fresh for each
        // battle.
        _stageState = eStageState.Battle;
        _skillComboCount = 0;
        _isPlaySkill = false;
    }

    //------------------------------------------------------------------------------------------------
    // 그룹몹의 연속 전투
    private IEnumerator nextBattleGroupEventMonster()
    {
        // Plays the banner for the coming wave, chosen by the step before it is raised: step 1
        // shows the second-wave banner and step 2 the third. Ambush variants are used when the
        // group came from an ambush.
        switch(_groupEventStep)
        {
            case 1:
            {
                if (_isGroupEventByAmbush == false)
                    yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Group2));
                else
                    yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_GroupAmbush2));
            }
            break;
            case 2:
            {
                if (_isGroupEventByAmbush == false)
                    yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Group3));
                else
                    yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_GroupAmbush3));
            }
            break;
        }

        // Raised before spawning, so after the third wave spawns the step is 3, and Tick ends the
        // group at the next win.
        _groupEventStep += 1;
        spawnGroupEventMonster();

        // Later waves never start in the ambush layout, but a first attack can still apply.
        StartCoroutine(battleStart(false));
    }

    //------------------------------------------------------------------------------------------------
    private void spawnGroupEventMonster()
    {
        // Clears every slot and despawns the previous monsters before the new wave, so the
        // occupancy flags agree with the emptied list.
        for (int i = 0; i < _monsterList.Length; i++)
        {
            _monsterSpawnValueList[i] = false;
            if (null == _monsterList[i])
                continue;

            _monsterList[i].Despawn(0.0f);
            _monsterList[i] = null;
        }

        DTDungeon dtDungeon = _dungeon.GetDTDungeon();

        // A wave aims for four monsters, all of one type and one level.
        int spawnMonsterCount = 4;
        // Indexing starts at 1, so entry 0 of MonIDList is never picked here. The level range adds
        // 1 because the int Range excludes its upper bound.
        int spawnMonsterId = dtDungeon.MonIDList[UnityEngine.Random.Range(1, dtDungeon.MonIDList.Length)];
        int monsterLevel = UnityEngine.Random.Range(dtDungeon.MonMinLevel, dtDungeon.MonMaxLevel + 1);

        // The loop stops at the first copy that finds no slot. Example: an M type fills all four
        // pairs, an L type stops after two and an XL type after one.
        for (int i = 0; i < spawnMonsterCount; i++)
        {
            if (spawnMonster(spawnMonsterId, monsterLevel) == false)
                break;

            // 스폰할 몬스터가 전부 소형이었고, 소형몹의 종류가 적어서 4마리가 모두 스폰되지 못하고 다음 단계로 넘어갈 수도 있음. (단, 1마리 이상은 나타나게 됨)
        }
    }

    //------------------------------------------------------------------------------------------------
    private bool spawnMonster(int monsterDataId, int level)
    {
        // Returns false when the monster data, a fitting slot or the prefab is missing. Callers
        // use false to end their spawn loops.
        DTMonster dtMonster = DataManager.GetDTMonster(monsterDataId);
        if (dtMonster == null)
        {
            return false;
        }

        // The slot comes before the prefab load, so a full grid costs no resource load.
        int monsterSpawnIndex = getMonsterSpawnIndex(dtMonster.SizeType);
        if (monsterSpawnIndex < 0)
        {
            return false;
        }

        GameObject monsterObj = Resources.Load<GameObject>(dtMonster.Prefab);
        if (null == monsterObj)
        {
            Log.Error(LogModule.Stage, "StageManager::spawnMonster Error : Invalid MonsterPrefab : {0}", dtMonster.Prefab);
            return false;
        }

        // The instance goes under _BattleRootNode and is placed at the size-adjusted position of
        // its anchor.
        GameObject monster = GameObjectHelper.AddChild(_BattleRootNode, monsterObj);
        monster.transform.position = getMonsterSpawnPos(monsterSpawnIndex, dtMonster.SizeType);
        Transform character = monster.transform.FindChild("root").transform;

        // The component is stored at the anchor slot and gets that slot as its position index, so
        // GetBattleMonsterListByPos finds it there.
        _monsterList[monsterSpawnIndex] = character.GetComponent<BattleMonster>();
        _monsterList[monsterSpawnIndex].InitializeMonster(monsterSpawnIndex, monsterDataId, level);
        _monsterList[monsterSpawnIndex].ParentNode = monster;
        // Marks every slot the size covers: one for S, the anchor and its right neighbour for M,
        // the 2 by 2 block for L, and all eight for XL.
        switch (dtMonster.SizeType)
        {
            case eMonsterSizeType.S:
            {
                _monsterSpawnValueList[monsterSpawnIndex] = true;
            }
            break;
            
            case eMonsterSizeType.M:
            {
                _monsterSpawnValueList[monsterSpawnIndex] = true;
                _monsterSpawnValueList[monsterSpawnIndex + 1] = true;
            }
            break;
            case eMonsterSizeType.L:
            {
                _monsterSpawnValueList[monsterSpawnIndex] = true;
                _monsterSpawnValueList[monsterSpawnIndex + 1] = true;
                _monsterSpawnValueList[monsterSpawnIndex + 4] = true;
                _monsterSpawnValueList[monsterSpawnIndex + 5] = true;
            }
            break;
            case eMonsterSizeType.XL:
            {
                for (int i = 0; i < _monsterSpawnValueList.Length; i++)
                {
                    _monsterSpawnValueList[i] = true;
                }
            }
            break;
        }

        return true;
    }

    //------------------------------------------------------------------------------------------------
    private void createStageUnit()
    {
        User user = World.Inst.GetUser();
        Formation formation = user.GetFormation();
        // Slots 0 to 3 are read from this list, so it needs at least MAX_BATTLE_UNIT_COUNT
        // entries. A value of zero or less leaves that slot empty.
        int[] formationList = formation.GetStageFormationUnitList(_stageDataID);
        for (int i = 0; i < _unitList.Length; i++)
        {
            if (formationList[i] <= 0)
            {
                _unitList[i] = null;
                continue;
            }

            Unit unit = user.GetUnit(formationList[i]);
            // Battle prefabs are loaded from the "character/" resource folder by the unit data's
            // BattlePrefab name.
            GameObject unitObj = Resources.Load<GameObject>(string.Format("character/{0}", unit.GetDTUnit().BattlePrefab));
            GameObject newUnit = GameObjectHelper.AddChild(_UnitSpawnNodeList[i], unitObj);
            Transform character = newUnit.transform.FindChild("root").transform;

            _unitList[i] = character.GetComponent<BattleUnit>();
            _unitList[i].ParentNode = newUnit;
            // The unit starts with its formation slot; SetAmbushState later moves the position
            // index, not the slot.
            _unitList[i].InitializeUnit(i, formationList[i]);
        }
    }

    //------------------------------------------------------------------------------------------------
    public Transform GetUIUnitNode(int unitIndex)
    {
        // One panel node per formation slot, taken from the battle panel.
        return _uiBattlePanel._UnitNodeList[unitIndex];
    }
    
    //------------------------------------------------------------------------------------------------
    private bool checkStageFail()
    {
        // Null slots are skipped, so a formation with no units at all counts as all dead.
        bool isAllDead = true;
        for (int i = 0; i < _unitList.Length; i++)
        {
            if (null == _unitList[i])
                continue;

            if (_unitList[i].IsDead() == false)
            {
                isAllDead = false;
                break;
            }
        }
        if (isAllDead)
            return true;

        return false;
    }

    //------------------------------------------------------------------------------------------------
    private bool checkBattleWin()
    {
        // Same rule for monsters: if nothing spawned, the battle counts as won on its first tick
        // in Battle.
        bool isAllDead = true;
        for (int i = 0; i < _monsterList.Length; i++)
        {
            if (null == _monsterList[i])
                continue;

            if (_monsterList[i].IsDead() == false)
            {
                isAllDead = false;
                break;
            }
        }
        if (isAllDead)
            return true;

        return false;
    }

    //------------------------------------------------------------------------------------------------
    public void MoveStage(eMoveStage moveStage)
    {
        // Entering a dungeon allows double speed again; the saved preference still decides whether
        // it is used.
        if (moveStage == eMoveStage.Start)
        {
            _isUsableSpeedX2 = true;
            updateStageSpeed();
        }

        // Started by name. In Unity, only a coroutine started with a string can be stopped by
        // StopCoroutine with that same string.
        StartCoroutine("MoveStageCoroutine", moveStage);
    }

    //------------------------------------------------------------------------------------------------
    public IEnumerator MoveStageCoroutine(eMoveStage moveStage)
    {
        // 배틀에 돌입하지 않는 히든타입일 때는 배틀부터 돌입한다.
        int curDungeonRoomIndex = _dungeon.GetCurRoomIndex();
        // Leaving a room whose hidden event is an uncleared monster, trap or group event springs
        // it as an ambush instead of moving. The move is dropped, and the player must move again
        // afterwards. Other hidden event types never block a move.
        if (moveStage != eMoveStage.Start && _dungeon.IsClearHiddenEventType(curDungeonRoomIndex) == false)
        {
            switch (_dungeon.GetHiddenEventType(curDungeonRoomIndex))
            {
                case eDungeonEventType.Monster:
                case eDungeonEventType.Trap:
                case eDungeonEventType.Group:
                    yield return StartCoroutine("applyDungeonHiddenEvent", false);
                    yield break;
            }
        }

        // A "0" entry means no boss background. The change effect starts before the move
        // animation, and the backgrounds are swapped after it.
        bool isChangeBossBG = false;
        Dungeon.Room moveRoom = _dungeon.GetMoveRoom(moveStage);
        if (moveRoom.openEventType == eDungeonEventType.BossMonster)
        {
            if ("0" != _dungeon.GetDTDungeon().BossBG || "0" != _dungeon.GetDTDungeon().BossSubBG)
            {
                _uiBattlePanel.ShowBossBGChangeEffect();
                isChangeBossBG = true;
            }
        }

        // Room indices are read before Move, so the animation runs from the current room to the
        // target room.
        yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageMoveAnim(moveStage, curDungeonRoomIndex, moveRoom.roomIndex));

        if (isChangeBossBG)
        {
            _uiBattlePanel.ChangeBossMapBG(_dungeon.GetDTDungeon().BossBG, _dungeon.GetDTDungeon().BossSubBG);
        }

        // Only after Move does GetCurRoomIndex return the room just entered.
        _dungeon.Move(moveStage);

        int moveDungeonRoomIndex = _dungeon.GetCurRoomIndex();
        // A room without an open event is cleared on arrival, so no event ever runs there.
        if (_dungeon.GetOpenEventType(moveDungeonRoomIndex) == eDungeonEventType.None)
        {
            _dungeon.SetClearOpenEvent(moveDungeonRoomIndex);
        }

        _uiBattlePanel.StageEventHandler(eStageEvent.Move_DungeonRoom);
        
        // An uncleared open event runs now; a revisited or empty room just reports
        // Finish_DungeonEvent.
        if (_dungeon.IsClearOpenEvent(moveDungeonRoomIndex) == false)
        {
            StartCoroutine("applyDungeonOpenEvent");
        }
        else
        {
            _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
        }
    }

    //------------------------------------------------------------------------------------------------
    private IEnumerator applyDungeonOpenEvent()
    {
        // Runs the open event of the current room. Tick reads _curEventType when a battle ends.
        // Battle events leave clearing to finishBattle, while every other event here clears the
        // room itself and reports Finish_DungeonEvent.
        int curDungeonRoomIndex = _dungeon.GetCurRoomIndex();
        _curEventType = _dungeon.GetOpenEventType(curDungeonRoomIndex);
        switch (_dungeon.GetOpenEventType(curDungeonRoomIndex))
        {
            case eDungeonEventType.Monster:
            case eDungeonEventType.BossMonster:
            case eDungeonEventType.Group:
            {
                // Every slot is emptied before spawning, so leftovers from an earlier battle never
                // share the grid.
                for (int i = 0; i < _monsterList.Length; i++)
                {
                    _monsterSpawnValueList[i] = false;
                    if (null == _monsterList[i])
                        continue;

                    _monsterList[i].Despawn(0.0f);
                    _monsterList[i] = null;
                }

                {
                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();

                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);
                    
                    if (_dungeon.GetOpenEventType(curDungeonRoomIndex) == eDungeonEventType.Monster)
                    {
                        yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Normal));

                        // 튜토리얼 관련
                        if (IsTutorialStage == false)
                        {
                            // A normal monster room rolls 2 to 4 spawns, each with its own random
                            // type and level. Spawning stops early when a type finds no slot, so
                            // fewer may appear.
                            int spawnCount = UnityEngine.Random.Range(2, 5);
                            for (int i = 0; i < spawnCount; i++)
                            {
                                int spawnMonsterId = dtDungeon.MonIDList[UnityEngine.Random.Range(1, dtDungeon.MonIDList.Length)];
                                int monsterLevel = UnityEngine.Random.Range(dtDungeon.MonMinLevel, dtDungeon.MonMaxLevel + 1);
                                if (spawnMonster(spawnMonsterId, monsterLevel) == false)
                                    break;
                            }
                        }
                        else
                        {
                            spawnTutorialMonster();
                        }
                    }
                    else if (_dungeon.GetOpenEventType(curDungeonRoomIndex) == eDungeonEventType.Group)
                    {
                        yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Group1));

                        spawnGroupEventMonster();

                        // The group starts at wave 1 with no reward room and no ambush banners.
                        _groupEventStep = 1;
                        _isGroupEventRewardRoom = false;
                        _isGroupEventByAmbush = false;
                    }
                    else if (_dungeon.GetOpenEventType(curDungeonRoomIndex) == eDungeonEventType.BossMonster)
                    {
                        yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Boss));

                        SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Battle_Boss");

                        // The boss is spawned again and again until no slot fits, so it fills the
                        // grid: eight copies of an S boss, four of M, two of L, one of XL. Missing
                        // data or prefab ends the loop at once.
                        while (true)
                        {
                            if (spawnMonster(dtDungeon.BossMonID, dtDungeon.BossMonLevel) == false)
                                break;
                        }
                    }
                }

                // 튜토리얼 관련
                if (SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageBattleStart))
                {
                    // At most one of the two tutorials is shown, and the battle starts without
                    // waiting for it.
                    SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageBattleStart, null, null);
                }
                else if (SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageBoss))
                {
                    SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageBoss, null, null);
                }

                // Started, not awaited; this coroutine ends here while battleStart runs on its
                // own.
                StartCoroutine(battleStart(false));
            }
            break;
            
            case eDungeonEventType.Trap:
                {
                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();
					// One trap is picked at random from the dungeon's list.
					int trapEventId = dtDungeon.TrapIDList[UnityEngine.Random.Range(0, dtDungeon.TrapIDList.Length)];
					TrapShow trapShow = spawnTrap(trapEventId);
					{
						// Only living units are trap targets.
						List<BattleActor> targetList = new List<BattleActor>();
						for (int i = 0; i < _unitList.Length; i++)
						{
							if (null == _unitList[i])
								continue;

                            if (_unitList[i].IsDead())
                                continue;

							targetList.Add(_unitList[i]);
						}
                        bool isDefendTrap = false;
                        // The first unit whose Remove passive triggers defends and shows the
                        // notice; the others are not checked.
                        for (int i = 0; i < _unitList.Length; i++)
                        {
                            if (null == _unitList[i])
                                continue;

                            if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Remove))
                            {
                                isDefendTrap = true;
                                _uiBattlePanel.PlayNoticeAnim(i);
                                break;
                            }
                        }
						trapShow.Initialize(trapEventId, targetList, false, isDefendTrap);
					}
					// Waits for the trap's Play coroutine before destroying it and clearing the
					// room.
					yield return trapShow.StartCoroutine("Play");
					GameObject.Destroy(trapShow.gameObject);
					
					_dungeon.SetClearOpenEvent(curDungeonRoomIndex);
					
					_curEventType = eDungeonEventType.None;
					_uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                }
                break;

            case eDungeonEventType.Gold:
                {
                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                    int goldEventId = dtDungeon.GoldIDList[UnityEngine.Random.Range(0, dtDungeon.GoldIDList.Length)];
                    DTDungeonEvent dtJewelEvent = DataManager.GetDTDungeonEvent(goldEventId);
                    // Clicks are blocked while the gold effect runs for its life time; only then
                    // is the gold added and the room cleared.
                    _uiBattlePanel.SetReserveClickEvent(UIBattlePanel.ReserveClickEventType.Block, null);
                    {
                        EffectObject effectObj = spawnGold(goldEventId);
                        yield return new WaitForSeconds(effectObj._LifeTime);
                    }
                    _uiBattlePanel.ClearReserveClickEvent();
                    // EventValue is the base gold; AddRewardGold applies the Search bonus on top.
                    AddRewardGold(dtJewelEvent.EventValue);

                    _dungeon.SetClearOpenEvent(curDungeonRoomIndex);

                    _curEventType = eDungeonEventType.None;
                    _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                }
                break;

            case eDungeonEventType.Buff:
                {
                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                    int buffEventId = dtDungeon.BuffIDList[UnityEngine.Random.Range(0, dtDungeon.BuffIDList.Length)];
                    DTDungeonEvent dtBuffEvent = DataManager.GetDTDungeonEvent(buffEventId);
                    _uiBattlePanel.SetReserveClickEvent(UIBattlePanel.ReserveClickEventType.Block, null);
                    {
                        EffectObject effectObj = spawnBuff(buffEventId);
                        yield return new WaitForSeconds(effectObj._LifeTime);
                    }
                    _uiBattlePanel.ClearReserveClickEvent();

                    // Each unit whose Enhance passive triggers adds one more base duration. This
                    // check does not skip dead units. Example: a base of 10 seconds with two such
                    // units gives 30.
                    float buffTime = dtBuffEvent.ModifierLifeTime;
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Enhance))
                        {
                            buffTime += dtBuffEvent.ModifierLifeTime;
                        }
                    }

                    // 각각의 유닛들에게 버프 부여
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        // Only living units receive the buff, each with its own modifier built for
                        // that unit.
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].IsDead())
                            continue;

                        Modifier addModifier = Modifier.CreateModifierByBuff(_unitList[i], dtBuffEvent.ModifierType, dtBuffEvent.EffectValue, buffTime);
                        addModifier.InitializeModifier();
                        _unitList[i].ApplyModifier(addModifier);
                    }
                    
                    _dungeon.SetClearOpenEvent(curDungeonRoomIndex);

                    _curEventType = eDungeonEventType.None;
                    _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                }
                break;
                
            case eDungeonEventType.Potion:
                {
                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                    // 튜토리얼 관련
                    if (SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StagePotion))
                    {
                        // The potion event waits, one frame at a time, until the tutorial's close
                        // callback clears isWait.
                        bool isWait = true;
                        SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StagePotion, null, () => {
                            isWait = false;
                        });

                        while (isWait)
                        {
                            yield return null;
                        }
                    }

                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();
					int potionEventId = dtDungeon.PotionIDList[UnityEngine.Random.Range(0, dtDungeon.PotionIDList.Length)];
					PotionShow potionShow = spawnPotion(potionEventId);
					{
						List<BattleActor> targetList = new List<BattleActor>();
						for (int i = 0; i < _unitList.Length; i++)
						{
							if (null == _unitList[i])
								continue;

                            if (_unitList[i].IsDead())
                                continue;

							targetList.Add(_unitList[i]);
						}
						
						potionShow.Initialize(potionEventId, targetList);
					}
					yield return potionShow.StartCoroutine("Play");
					GameObject.Destroy(potionShow.gameObject);
					
					_dungeon.SetClearOpenEvent(curDungeonRoomIndex);
					
					_curEventType = eDungeonEventType.None;
					_uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                }
                break;

            case eDungeonEventType.Treasure:
                {
                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                    // The room stays uncleared until the player finishes the treasure panel. The
                    // finish callback closes it, clears the room, reports the end and destroys the
                    // box.
                    TreasureShow treasureShow = spawnTreasure(getDungeonRanTreasure());
                    UITreasureBoxPanel uiTreasureBoxPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UITreasureBoxPanel>(new object[] {treasureShow});
                    uiTreasureBoxPanel.SetFinishAction( () =>
                    {
                        SBehaviourSingleton<UIManager>.Inst.CloseBasePanel();

                        _dungeon.SetClearOpenEvent(curDungeonRoomIndex);

                        _curEventType = eDungeonEventType.None;
                        _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                        GameObject.Destroy(treasureShow.gameObject);
                    });
                }
                break;
        }
    }

    //------------------------------------------------------------------------------------------------
    private TrapShow spawnTrap(int trapDataId, bool isHiddenTrap = false)
    {
        // Loads event/trap/ plus the prefab name, or the hidden_ variant for traps sprung on
        // leaving a room. Returns null after logging when the prefab or the TrapShow component is
        // missing; in the second case the instance is destroyed.
        DTDungeonEvent dtDungeonEvent = DataManager.GetDTDungeonEvent(trapDataId);

        string prefabDir = "event/trap/" + dtDungeonEvent.Prefab;
        if (isHiddenTrap)
        {
            prefabDir = "event/trap/hidden_" + dtDungeonEvent.Prefab;
        }
        GameObject originalObj = Resources.Load<GameObject>(prefabDir);
        if (null == originalObj)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnTrap Error : Invalid TrapPrefab DTDungeonEventID:{0} Prefab:{1}", dtDungeonEvent.ID, dtDungeonEvent.Prefab);
            return null;
        }

        GameObject obj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, originalObj);
        TrapShow components = obj.GetComponent<TrapShow>();
        if (null == components)
        {
            Log.Error(LogModule.Unit, "StageManager::spawnTrap Error : Not Exist TrapShow Component TrapPrefab:{0}", obj.name);
            Destroy(obj);
            return null;
        }

        return components;
    }
    
    //------------------------------------------------------------------------------------------------
    private EffectObject spawnBuff(int buffDataId)
    {
        // Loads the buff effect from event/buff/. Returns null after logging when the prefab or
        // the EffectObject component is missing.
        DTDungeonEvent dtDungeonEvent = DataManager.GetDTDungeonEvent(buffDataId);

        string prefabDir = "event/buff/" + dtDungeonEvent.Prefab;
        GameObject originalObj = Resources.Load<GameObject>(prefabDir);
        if (null == originalObj)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnBuff Error : Invalid BuffPrefab Prefab:{0}", prefabDir);
            return null;
        }

        GameObject obj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, originalObj);
        EffectObject components = obj.GetComponent<EffectObject>();
        if (null == components)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnBuff Error : Not Exist EffectObject Component BuffPrefab:{0}", obj.name);
            Destroy(obj);
            return null;
        }

        return components;
    }

    //------------------------------------------------------------------------------------------------
    private EffectObject spawnGold(int goldDataId)
    {
        // Loads the gold effect from event/gold/; failures follow the same null-and-log rule as
        // the buff.
        DTDungeonEvent dtDungeonEvent = DataManager.GetDTDungeonEvent(goldDataId);

        string prefabDir = "event/gold/" + dtDungeonEvent.Prefab;
        GameObject originalObj = Resources.Load<GameObject>(prefabDir);
        if (null == originalObj)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnGold Error : Invalid GoldPrefab Prefab:{0}", prefabDir);
            return null;
        }

        GameObject obj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, originalObj);
        EffectObject components = obj.GetComponent<EffectObject>();
        if (null == components)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnGold Error : Not Exist EffectObject Component GoldPrefab:{0}", obj.name);
            Destroy(obj);
            return null;
        }

        return components;
    }

    //------------------------------------------------------------------------------------------------
	private PotionShow spawnPotion(int potionDataId)
	{
        // Loads the potion show from event/potion/. Returns null after logging when the prefab or
        // the PotionShow component is missing.
        DTDungeonEvent dtDungeonEvent = DataManager.GetDTDungeonEvent(potionDataId);
        GameObject originalObj = Resources.Load<GameObject>("event/potion/" + dtDungeonEvent.Prefab);
        if (null == originalObj)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnPotion Error : Invalid PotionPrefab DTDungeonEventID:{0} Prefab:{1}", dtDungeonEvent.ID, dtDungeonEvent.Prefab);
            return null;
        }

        GameObject obj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, originalObj);
        PotionShow components = obj.GetComponent<PotionShow>();
        if (null == components)
        {
            Log.Error(LogModule.Unit, "StageManager::spawnPotion Error : Not Exist SpawnPotion Component PotionPrefab:{0}", obj.name);
            Destroy(obj);
            return null;
        }

        return components;
    }

    //------------------------------------------------------------------------------------------------
    private EffectObject spawnCard()
    {
        // Always uses the one card prefab.
        string prefabDir = "event/treasure/treasure_card";
        GameObject originalObj = Resources.Load<GameObject>(prefabDir);
        if (null == originalObj)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnCard Error : Invalid CardPrefab Prefab:{0}", prefabDir);
            return null;
        }

        GameObject obj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, originalObj);
        EffectObject components = obj.GetComponent<EffectObject>();
        if (null == components)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnCard Error : Not Exist EffectObject Component CardPrefab:{0}", obj.name);
            Destroy(obj);
            return null;
        }

        // The card reward is requested and recorded as soon as the effect spawns, before it plays,
        // and the card shown is the one recorded.
        RewardItemInfo rewardItemInfo = AddRewardCard();
        TreasureCardShow treasureCardShow = obj.GetComponent<TreasureCardShow>();
        treasureCardShow.SetCard(rewardItemInfo.dataId);

        return components;
    }

    eTreasureType getDungeonRanTreasure()
    {
        // Reads the dungeon table by the current id; the tutorial always gets bronze.
        DTDungeon dtDungeon = DataManager.GetDTDungeon(_dungeonDataID);

        // 튜토리얼 던전일 경우
        if (IsTutorialStage)
        {
            return eTreasureType.Bronze;
        }

        // Table chances are fractions, converted to parts per ten thousand, and the roll covers 0
        // to 10000. Example: gold 0.05 and silver 0.2 give 500 and 2000. A roll of 300 is gold.
        // 1800 becomes 1300 after taking off gold and is silver. 2600 becomes 2100 and stays
        // bronze.
        int goldPercent = (int)(dtDungeon.GoldTreasurePercent * 10000.0f);          // 만분률 단위
        int silverPercent = (int)(dtDungeon.SilverTreasurePercent * 10000.0f);      // 만분률 단위

        eTreasureType ret = eTreasureType.Bronze;
        int randomValue = UnityEngine.Random.Range(0, 10001);   // 만분률 단위
        if (randomValue <= goldPercent)
        {
            ret = eTreasureType.Gold;
        }
        else
        {
            randomValue -= goldPercent;
            if (randomValue <= silverPercent)
            {
                ret = eTreasureType.Silver;
            }
        }

        return ret;
    }

    //------------------------------------------------------------------------------------------------
    private TreasureShow spawnTreasure(eTreasureType treasureType)
    {
        // Bronze box unless gold or silver is asked for; SetTreasureType tells the box which kind
        // it is.
        string prefabDir = "event/treasure/treasure_box_bronze_remodel";
        switch(treasureType)
        {
            case eTreasureType.Gold:
                prefabDir = "event/treasure/treasure_box_gold_remodel";
                break;
            case eTreasureType.Silver:
                prefabDir = "event/treasure/treasure_box_silver_remodel";
                break;
        }

        GameObject originalObj = Resources.Load<GameObject>(prefabDir);
        if (null == originalObj)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnTreasure Error : Invalid TreasurePrefab Prefab:{0}", prefabDir);
            return null;
        }

        GameObject obj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, originalObj);
        TreasureShow components = obj.GetComponent<TreasureShow>();
        if (null == components)
        {
            Log.Error(LogModule.Dungeon, "StageManager::spawnTreasure Error : Not Exist TreasureShow Component TreasurePrefab:{0}", obj.name);
            Destroy(obj);
            return null;
        }

        components.SetTreasureType(treasureType);

        return components;
    }

    //------------------------------------------------------------------------------------------------
    public void AddRewardGold(int gold)
    {
        // Each unit with the Search passive adds a tenth of the base, truncated. Example: 55 base
        // gold with two such units gives 55 + 5 + 5 = 65.
        int addGold = gold;
        for (int i = 0; i < _unitList.Length; i++)
        {
            if (null == _unitList[i])
                continue;

            if (_unitList[i].HasPassiveModifier(ePassiveModifierType.Search))
            {
                addGold += (int)(gold * 0.1f);
            }
        }

        // Also refreshes the gold shown on the battle panel.
        _rewardInfo.gold += addGold;

        // 재화 UI 업데이트
        _uiBattlePanel.UpdateAcquireGold();
    }

    //------------------------------------------------------------------------------------------------
    public void AddRewardExp(int exp)
    {
        // Exp is only collected here and is paid out with the clear reward.
        _rewardInfo.exp += exp;
    }

    //------------------------------------------------------------------------------------------------
    public bool OpenRewardTreasureBox(eTreasureType treasureType, out RewardItemInfo rewardItemInfo)
    {
        // The out value is filled first, so a false return still hands back a zero reward.
        rewardItemInfo.rewardEventType = eRewardEventType.BronzeTreasure;
        rewardItemInfo.rewardItemType = eRewardItemType.Item;
        rewardItemInfo.dataId = 0;
        rewardItemInfo.count = 0;

        User user = World.Inst.GetUser();

        // The cost depends on the box type. Each unit whose Control passive triggers lowers it by
        // 1, down to a floor of 0. Example: a cost of 3 with two such units becomes 1; with four
        // it becomes 0.
        int consumeStamina = 0;
        switch(treasureType)
        {
            case eTreasureType.Bronze:
                consumeStamina = Config.BRONZE_TREASUREBOX_CONSUME_STAMINA;
                break;
            case eTreasureType.Silver:
                consumeStamina = Config.SILVER_TREASUREBOX_CONSUME_STAMINA;
                break;
            case eTreasureType.Gold:
                consumeStamina = Config.GOLD_TREASUREBOX_CONSUME_STAMINA;
                break;
        }

        // 장애물 해제 스킬 사용시 스태미나 감소량 감소
        for (int i = 0; i < _unitList.Length; i++)
        {
            if (null == _unitList[i])
                continue;

            if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Control))
            {
                consumeStamina -= 1;
            }
        }

        // 음수일 경우 0으로 설정
        if (consumeStamina < 0)
        {
            consumeStamina = 0;
        }

        // Too little stamina returns false before anything is spent.
        if (user.Stamina < consumeStamina)
        {
            return false;
        }

        // 스태미나 감소
        user.Stamina -= consumeStamina;

        // Stamina is spent before the reward request, and the panel label is refreshed afterwards.
        rewardItemInfo = AddRewardTreasure(treasureType);
        _uiBattlePanel.UpdateStaminaLabel();

        return true;
    }

    //------------------------------------------------------------------------------------------------
    public RewardItemInfo AddRewardTreasure(eTreasureType treasureType)
    {
        // Starts from a default of one gold reward. Story and sub-story use the dungeon's box ids,
        // ruin and maze use their own tables, and the tutorial gets a fixed gear reward. Whatever
        // results, including the default for any other stage type, is added to the reward list.
        User user = World.Inst.GetUser();

        RewardItemInfo rewardItemInfo;
        rewardItemInfo.rewardEventType = eRewardEventType.BronzeTreasure;
        rewardItemInfo.rewardItemType = eRewardItemType.Gold;
        rewardItemInfo.dataId = 0;
        rewardItemInfo.count = 1;

        DTStage dtNormalStage = DataManager.GetDTStage(StageDataID);
        switch (dtNormalStage.StageType)
        {
            case eStageType.Story:
            case eStageType.SubStory:
                {
                    if (IsTutorialStage)
                    {
                        rewardItemInfo.rewardEventType = eRewardEventType.BronzeTreasure;
                        rewardItemInfo.rewardItemType = eRewardItemType.Gear;
                        rewardItemInfo.dataId = 21;
                        rewardItemInfo.count = 1;
                    }
                    else
                    {     
                        switch (treasureType)
                        {
                            case eTreasureType.Bronze:
                                rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.BronzeTreasure, _dungeon.GetDTDungeon().BronzeTreasureID);
                                break;
                            case eTreasureType.Silver:
                                rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.SilverTreasure, _dungeon.GetDTDungeon().SilverTreasureID);
                                break;
                            case eTreasureType.Gold:
                                rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.GoldTreasure, _dungeon.GetDTDungeon().GoldTreasureID);
                                break;
                        }
                    }
                }
                break;
            case eStageType.Ruin:
                {
                    DTRuin dtRuin = DataManager.GetDTRuin(RuinDataID);
                    switch (treasureType)
                    {
                        case eTreasureType.Bronze:
                            rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.BronzeTreasure, dtRuin.BronzeTreasureID);
                            break;
                        case eTreasureType.Silver:
                            rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.SilverTreasure, dtRuin.SilverTreasureID);
                            break;
                        case eTreasureType.Gold:
                            rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.GoldTreasure, dtRuin.GoldTreasureID);
                            break;
                    }
                }
                break;
            case eStageType.Maze:
                {
                    DTMaze dtMaze = DataManager.GetDTMaze(MazeDataID);
                    switch (treasureType)
                    {
                        case eTreasureType.Bronze:
                            rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.BronzeTreasure, dtMaze.BronzeTreasureID);
                            break;
                        case eTreasureType.Silver:
                            rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.SilverTreasure, dtMaze.SilverTreasureID);
                            break;
                        case eTreasureType.Gold:
                            rewardItemInfo = user.RequestTreasureBoxOpen(eRewardEventType.GoldTreasure, dtMaze.GoldTreasureID);
                            break;
                    }
                }
                break;
        }

        _rewardInfo.rewardItemInfoList.Add(rewardItemInfo);

        return rewardItemInfo;
    }

    //------------------------------------------------------------------------------------------------
    public RewardItemInfo AddRewardCard()
    {
        // Records the card from the user request in the reward list and returns it, so spawnCard
        // can show the same card.
        User user = World.Inst.GetUser();

        RewardItemInfo rewardItemInfo = user.RequestTreasureCardOpen();

        _rewardInfo.rewardItemInfoList.Add(rewardItemInfo);

        return rewardItemInfo;
    }

    //------------------------------------------------------------------------------------------------
    public void SearchStage()
    {
        // Reaches the dungeon through the singleton instead of the field; the hidden event check
        // is repeated inside the coroutine.
        Dungeon dungeon = SBehaviourSingleton<StageManager>.Inst.GetDungeon();
        int curRoomIndex = dungeon.GetCurRoomIndex();
        if (dungeon.IsClearHiddenEventType(curRoomIndex))
            return;

        // Started by name, like the other room coroutines.
        StartCoroutine("SearchStageCoroutine");
    }

    //------------------------------------------------------------------------------------------------
    public IEnumerator SearchStageCoroutine()
    {
        int curDungeonRoomIndex = _dungeon.GetCurRoomIndex();
        if (_dungeon.IsClearHiddenEventType(curDungeonRoomIndex) == false)
        {
            yield return StartCoroutine("applyDungeonHiddenEvent", true);
        }
    }

    //------------------------------------------------------------------------------------------------
    private IEnumerator applyDungeonHiddenEvent(bool bySearch)
    {
        // bySearch is true when the player searched and false when the event sprang because the
        // player left the room. The flag picks the banners, the ambush layout, trap defence, the
        // trap prefab and the group reward room.
        int curDungeonRoomIndex = _dungeon.GetCurRoomIndex();
        _curEventType = _dungeon.GetHiddenEventType(curDungeonRoomIndex);
        switch (_dungeon.GetHiddenEventType(curDungeonRoomIndex))
        {
            case eDungeonEventType.Monster:
            case eDungeonEventType.Group:
            {
                for (int i = 0; i < _monsterList.Length; i++)
                {
                    _monsterSpawnValueList[i] = false;
                    if (null == _monsterList[i])
                        continue;

                    _monsterList[i].Despawn(0.0f);
                    _monsterList[i] = null;
                }

                {
                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();

                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                    // A searched monster room and a sprung one differ only in the banner and in
                    // how battleStart is called below.
                    if (_dungeon.GetHiddenEventType(curDungeonRoomIndex) == eDungeonEventType.Monster)
                    {
                        if (bySearch)
                            yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Search));
                        else
                            yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Ambush));

                        // 튜토리얼 관련
                        if (IsTutorialStage == false)
                        {
                            int spawnCount = UnityEngine.Random.Range(2, 5);
                            for (int i = 0; i < spawnCount; i++)
                            {
                                int spawnMonsterId = dtDungeon.MonIDList[UnityEngine.Random.Range(1, dtDungeon.MonIDList.Length)];
                                int monsterLevel = UnityEngine.Random.Range(dtDungeon.MonMinLevel, dtDungeon.MonMaxLevel + 1);
                                if (spawnMonster(spawnMonsterId, monsterLevel) == false)
                                    break;
                            }
                        }
                        else
                        {
                            spawnTutorialMonster();
                        }
                    }
                    else if (_dungeon.GetHiddenEventType(curDungeonRoomIndex) == eDungeonEventType.Group)
                    {
                        // 탐색을 통해 시작한 경우 선택창 알림
                        if (bySearch)
                        {
                            // Searching a group room offers a choice, and the coroutine waits a
                            // frame at a time for the menu callback. Declining clears the hidden
                            // event without a battle.
                            bool isWait = true;
                            bool isSelectBattle = false;
                            _uiBattlePanel.ShowGroupEventSelectMenu((bool isBattle) =>
                            {
                                isWait = false;
                                isSelectBattle = isBattle;
                            });

                            while (isWait)
                            {
                                yield return null;
                            }

                            // 배틀을 건너뛴 경우
                            if (isSelectBattle == false)
                            {
                                _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                                _curEventType = eDungeonEventType.None;
                                _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                                yield break;
                            }
                        }

                        if (bySearch)
                            yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_Group1));
                        else
                            yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Battle_Start_GroupAmbush1));
                        
                        spawnGroupEventMonster();

                        // A searched group gets the reward room. A sprung group is marked as
                        // ambush, which picks the ambush banners for the later waves.
                        _groupEventStep = 1;
                        _isGroupEventRewardRoom = false;
                        _isGroupEventByAmbush = true;
                        if (bySearch)
                        {
                            _isGroupEventRewardRoom = true;
                            _isGroupEventByAmbush = false;
                        }
                    }
                }

                // A sprung battle starts in the ambush layout; a searched one starts normally and
                // may get a first attack.
                if (bySearch == false)
                {
                    StartCoroutine(battleStart(true));
                }
                else
                {
                    StartCoroutine(battleStart(false));
                }
            }
            break;

            case eDungeonEventType.Trap:
            {
                _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                // Only a sprung trap checks the Alert passive. The first unit found defends, and
                // its index picks the defend banner.
                bool isDefendTrap = false;
                int defendUnitIndex = -1;
                if (bySearch == false)
                {
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Alert))
                        {
                            isDefendTrap = true;
                            defendUnitIndex = i;
                            break;
                        }
                    }

                    if (isDefendTrap)
                        yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Trap_Ambush_Defend, defendUnitIndex));
                    else
                        yield return _uiBattlePanel.StartCoroutine(_uiBattlePanel.PlayStageAnim(UIBattlePanel.StageAnimType.Trap_Ambush));
                }

                DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                int trapEventId = dtDungeon.TrapIDList[UnityEngine.Random.Range(0, dtDungeon.TrapIDList.Length)];
                // Sprung traps use the hidden prefab and searched traps the normal one; the Remove
                // passive used for open traps is not checked here.
                bool isHiddenTrap = (bySearch == true) ? false : true;
                TrapShow trapShow = spawnTrap(trapEventId, isHiddenTrap);
                {
                    List<BattleActor> targetList = new List<BattleActor>();
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].IsDead())
                            continue;

                        targetList.Add(_unitList[i]);
                    }

                    trapShow.Initialize(trapEventId, targetList, isHiddenTrap, isDefendTrap);
                }
                yield return trapShow.StartCoroutine("Play");
                GameObject.Destroy(trapShow.gameObject);

                _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                _curEventType = eDungeonEventType.None;
                _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
            }
            break;

            // Same flow as the open gold event, but it clears the room's hidden event.
            case eDungeonEventType.Gold:
            {
                _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                int goldEventId = dtDungeon.GoldIDList[UnityEngine.Random.Range(0, dtDungeon.GoldIDList.Length)];
                DTDungeonEvent dtJewelEvent = DataManager.GetDTDungeonEvent(goldEventId);
                _uiBattlePanel.SetReserveClickEvent(UIBattlePanel.ReserveClickEventType.Block, null);
                {
                    EffectObject effectObj = spawnGold(goldEventId);
                    yield return new WaitForSeconds(effectObj._LifeTime);
                }
                _uiBattlePanel.ClearReserveClickEvent();
                AddRewardGold(dtJewelEvent.EventValue);

                _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                _curEventType = eDungeonEventType.None;
                _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
            }
            break;

            case eDungeonEventType.Buff:
            {
                _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                int buffEventId = dtDungeon.BuffIDList[UnityEngine.Random.Range(0, dtDungeon.BuffIDList.Length)];
                DTDungeonEvent dtBuffEvent = DataManager.GetDTDungeonEvent(buffEventId);
                _uiBattlePanel.SetReserveClickEvent(UIBattlePanel.ReserveClickEventType.Block, null);
                {
                    EffectObject effectObj = spawnBuff(buffEventId);
                    yield return new WaitForSeconds(effectObj._LifeTime);
                }
                _uiBattlePanel.ClearReserveClickEvent();

                // Same duration rule as the open buff: one extra base duration for each unit whose
                // Enhance passive triggers.
                float buffTime = dtBuffEvent.ModifierLifeTime;
                for (int i = 0; i < _unitList.Length; i++)
                {
                    if (null == _unitList[i])
                        continue;

                    if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Enhance))
                    {
                        buffTime += dtBuffEvent.ModifierLifeTime;
                    }
                }

                // 각각의 유닛들에게 버프 부여
                for (int i = 0; i < _unitList.Length; i++)
                {
                    if (null == _unitList[i])
                        continue;

                    if (_unitList[i].IsDead())
                        continue;

                    Modifier addModifier = Modifier.CreateModifierByBuff(_unitList[i], dtBuffEvent.ModifierType, dtBuffEvent.EffectValue, buffTime);
                    addModifier.InitializeModifier();
                    _unitList[i].ApplyModifier(addModifier);
                }

                _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                _curEventType = eDungeonEventType.None;
                _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
            }
            break;

            // Same flow as the open potion event, without the tutorial wait, and it clears the
            // hidden event.
            case eDungeonEventType.Potion:
            {
                _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                int potionEventId = dtDungeon.PotionIDList[UnityEngine.Random.Range(0, dtDungeon.PotionIDList.Length)];
                PotionShow potionShow = spawnPotion(potionEventId);
                {
                    List<BattleActor> targetList = new List<BattleActor>();
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].IsDead())
                            continue;

                        targetList.Add(_unitList[i]);
                    }

                    potionShow.Initialize(potionEventId, targetList);
                }
                yield return potionShow.StartCoroutine("Play");
                GameObject.Destroy(potionShow.gameObject);

                _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                _curEventType = eDungeonEventType.None;
                _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
            }
            break;

            // The card reward was already recorded by spawnCard; this only blocks clicks while the
            // card effect plays.
            case eDungeonEventType.Card:
            {
                _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                
                _uiBattlePanel.SetReserveClickEvent(UIBattlePanel.ReserveClickEventType.Block, null);
                {
                    EffectObject effectObj = spawnCard();
                    yield return new WaitForSeconds(effectObj._LifeTime);
                }
                _uiBattlePanel.ClearReserveClickEvent();
               
                _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                _curEventType = eDungeonEventType.None;
                _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
            }
            break;

            // Waits for the treasure tutorial, then follows the open treasure flow; the panel's
            // finish callback clears the hidden event.
            case eDungeonEventType.Treasure:
                {
                    _uiBattlePanel.StageEventHandler(eStageEvent.Start_DungeonEvent);

                    // 튜토리얼 관련
                    if (SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageTreasure))
                    {
                        bool isWait = true;
                        SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageTreasure, null, () => {
                            isWait = false;
                        });
                        
                        while (isWait)
                        {
                            yield return null;
                        }
                    }

                    DTDungeon dtDungeon = _dungeon.GetDTDungeon();
                    TreasureShow treasureShow = spawnTreasure(getDungeonRanTreasure());
                    UITreasureBoxPanel uiTreasureBoxPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UITreasureBoxPanel>(new object[] {treasureShow});
                    uiTreasureBoxPanel.SetFinishAction( () => 
                    {
                        SBehaviourSingleton<UIManager>.Inst.CloseBasePanel();

                        _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                        _curEventType = eDungeonEventType.None;
                        _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                        GameObject.Destroy(treasureShow.gameObject);
                    });
                }
                break;

            // An empty hidden room plays the "event/vain" effect, then clears the hidden event. If
            // the prefab or its component is missing, the coroutine ends without clearing the room
            // or reporting Finish_DungeonEvent.
            case eDungeonEventType.None:
                {
                    // 다른 여백 이벤트가 나타나지 않은 방

                    GameObject originalObj = Resources.Load<GameObject>("event/vain");
                    if (null == originalObj)
                    {
                        Log.Error(LogModule.Dungeon, "StageManager::applyDungeonHiddenEvent Error : Invalid VainPrefab ");
                        yield break;
                    }

                    GameObject obj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, originalObj);
                    EffectShow components = obj.GetComponent<EffectShow>();
                    if (null == components)
                    {
                        Log.Error(LogModule.Unit, "StageManager::applyDungeonHiddenEvent Error : Not Exist EffectShowComponent ");
                        Destroy(obj);
                        yield break;
                    }

                    yield return components.StartCoroutine("Play");

                    _dungeon.SetClearHiddenEvent(curDungeonRoomIndex);

                    _uiBattlePanel.StageEventHandler(eStageEvent.Finish_DungeonEvent);
                }
                break;
        }
    }

    //------------------------------------------------------------------------------------------------
    // 몹 위치 이동
    private IEnumerator setMonsterAmbushState()
    {
        // 경고 이펙트 
        for (int i = 0; i < _monsterList.Length; i++)
        {
            // A caution effect is shown on every monster first. The wait below is one second of
            // scaled time, so at double speed it lasts half a second of real time.
            if (null == _monsterList[i])
                continue;

            _monsterList[i].PlayEffect("caution", _monsterList[i]._HPSocket, false);
        }

        yield return new WaitForSeconds(1.0f);

        // 몹 포지션 변경
        for (int i = 0; i < _monsterList.Length; i++)
        {
            if (null == _monsterList[i])
                continue;

            // Only S and M monsters change rows: slot 1 goes to 5, and slot 6 goes to 2. An M
            // anchor stays even, so getMonsterSpawnPos still centres it on its pair. L and XL
            // monsters keep their slots.
            switch (_monsterList[i].GetDTMonster().SizeType)
            {
                case eMonsterSizeType.S:
                case eMonsterSizeType.M:
                    {
                        int newPosIndex = -1;
                        if (_monsterList[i].GetPosIndex() < 4)
                        {
                            newPosIndex = _monsterList[i].GetPosIndex() + 4;
                        }
                        else
                        {
                            newPosIndex = _monsterList[i].GetPosIndex() - 4;
                        }

                        _monsterList[i].SetPosIndex(newPosIndex);
                        _monsterList[i].ParentNode.transform.position = getMonsterSpawnPos(newPosIndex, _monsterList[i].GetDTMonster().SizeType);
                        _monsterList[i].UpdateAppearanceByPos();
                    }
                    break;
            }
        }
    }

    //------------------------------------------------------------------------------------------------
    public void SetAmbushState()
    {
        // A second call during an ambush does nothing.
        if (_isAmbushState == true)
            return;

        // 유닛 포지션 변경
        for (int i = 0; i < _unitList.Length; i++)
        {
            if (null == _unitList[i])
                continue;

            // Any unit whose Command passive triggers cancels the ambush entirely. The defend
            // animation plays, and the units keep their layout and state.
            if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Command))
            {
                _uiBattlePanel.PlayAmbushDefendAnim(i);
                return;
            }
        }

        // The ambush swaps the rows: units 0 and 1 move to positions 2 and 3, and units 2 and 3
        // move to positions 0 and 1. The camera clips below move the views to match.
        if (null != _unitList[0])
            _unitList[0].SetPosIndex(2);

        if (null != _unitList[1])
            _unitList[1].SetPosIndex(3);

        if (null != _unitList[2])
            _unitList[2].SetPosIndex(0);

        if (null != _unitList[3])
            _unitList[3].SetPosIndex(1);

        _UnitCameraAnimList[0].Play("UnitCameraNode_down");
        _UnitCameraAnimList[1].Play("UnitCameraNode_down");
        _UnitCameraAnimList[2].Play("UnitCameraNode_up");
        _UnitCameraAnimList[3].Play("UnitCameraNode_up");

        _uiBattlePanel.PlayAmbushAnim(true);
        _isAmbushState = true;

        for (int i = 0; i < _unitList.Length; i++)
        {
            if (null == _unitList[i])
                continue;

            // Stats are reset only after the positions change.
            _unitList[i].ResetStat();
        }

        _uiBattlePanel.StageEventHandler(eStageEvent.Ambush);
    }

    //------------------------------------------------------------------------------------------------
    public void ClearAmbushState()
    {
        // Undoes SetAmbushState's layout and cameras, without the Command check, the stat reset or
        // the Ambush event.
        if (_isAmbushState == false)
            return;

        if (null != _unitList[0])
            _unitList[0].SetPosIndex(0);

        if (null != _unitList[1])
            _unitList[1].SetPosIndex(1);

        if (null != _unitList[2])
            _unitList[2].SetPosIndex(2);

        if (null != _unitList[3])
            _unitList[3].SetPosIndex(3);

        _UnitCameraAnimList[0].Play("UnitCameraNode_up");
        _UnitCameraAnimList[1].Play("UnitCameraNode_up");
        _UnitCameraAnimList[2].Play("UnitCameraNode_down");
        _UnitCameraAnimList[3].Play("UnitCameraNode_down");

        _uiBattlePanel.PlayAmbushAnim(false);
        _isAmbushState = false;
    }

    //------------------------------------------------------------------------------------------------
    public bool UsePotion(eItemType potionType)
    {
        // Checks this stage's allowance first, then that the user owns the item. A type outside
        // the four potion kinds leaves potionData null and returns false.
        User user = World.Inst.GetUser();

        Item potionData = null;
        switch(potionType)
        {
            case eItemType.HealPotion:
                if (_healPotionCount <= 0)
                    return false;
                potionData = user.GetItem(_healPotionDataId);
                break;
            case eItemType.CurePotion:
                if (_curePotionCount <= 0)
                    return false;
                potionData = user.GetItem(_curePotionDataId);
                break;
            case eItemType.RevivePotion:
                if (_revivePotionCount <= 0)
                    return false;
                potionData = user.GetItem(_revivePotionDataId);
                break;
            case eItemType.StaminaPotion:
                if (_staminaPotionCount <= 0)
                    return false;
                potionData = user.GetItem(_staminaPotionDataId);
                break;
        }

        if (null == potionData)
        {
            return false;
        }

        if (potionData.GetCount() <= 0)
        {
            return false;
        }        

        DTItem dtItem = potionData.GetDTItem();
        // The effect follows the item's type from its data. Each kind first checks that it would
        // do something and returns false without spending if not.
        switch (dtItem.ItemType)
        {
            case eItemType.HealPotion:
                {
                    bool isUsed = false;
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].HP < _unitList[i].HPMAX)
                        {
                            isUsed = true;
                            break;
                        }
                    }

                    if (isUsed == false)
                    {
                        return false;
                    }

                    // Heal percent is the item's TypeValue, plus one more TypeValue for each unit
                    // whose Alchemy passive triggers. Example: 30 with one such unit gives 60, so
                    // a unit with 1000 max HP heals 1000 * 60 / 100 = 600; the integer division
                    // truncates.
                    int healPotionValue = dtItem.TypeValue;
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Alchemy))
                        {
                            healPotionValue += dtItem.TypeValue;
                        }
                    }

                    // Every unit in the formation gets the heal call, not just the wounded ones.
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        DamageInfo damageInfo;
                        damageInfo.damage = _unitList[i].HPMAX * healPotionValue / 100;
                        damageInfo.skillType = eSkillType.Heal;
                        damageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                        damageInfo.isCritical = false;
                        damageInfo.isGuard = false;
                        damageInfo.comboResult = null;
                        damageInfo.attacker = null;
                        damageInfo.isSmite = false;
                        _unitList[i].OnHeal(damageInfo);
                    }

                    user.RequestRemoveItem(potionData.GetDataID(), 1);
                }
                break;
            case eItemType.CurePotion:
                {
                    bool isUsed = false;
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        // Any of these five states on any unit allows the cure; OnCure is then
                        // called on every unit.
                        if (_unitList[i].IsModifierState(eModifierType.Burn) ||
                            _unitList[i].IsModifierState(eModifierType.Bleed) ||
                            _unitList[i].IsModifierState(eModifierType.Confusion) ||
                            _unitList[i].IsModifierState(eModifierType.Stone) ||
                            _unitList[i].IsModifierState(eModifierType.Freeze))
                        {
                            isUsed = true;
                            break;
                        }
                    }

                    if (isUsed == false)
                    {
                        return false;
                    }

                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        _unitList[i].OnCure();
                    }

                    user.RequestRemoveItem(potionData.GetDataID(), 1);
                }
                break;
            case eItemType.RevivePotion:
                {
                    bool isUsed = false;
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].IsDead())
                        {
                            isUsed = true;
                            break;
                        }
                    }

                    if (isUsed == false)
                    {
                        return false;
                    }

                    // Revive percent follows the same Alchemy rule as healing, and OnRevive is
                    // called on every unit in the formation.
                    int revivePotionValue = dtItem.TypeValue;
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        if (_unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Alchemy))
                        {
                            revivePotionValue += dtItem.TypeValue;
                        }
                    }
                    for (int i = 0; i < _unitList.Length; i++)
                    {
                        if (null == _unitList[i])
                            continue;

                        DamageInfo damageInfo;
                        damageInfo.damage = _unitList[i].HPMAX * revivePotionValue / 100;
                        damageInfo.skillType = eSkillType.Heal;
                        damageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                        damageInfo.isCritical = false;
                        damageInfo.isGuard = false;
                        damageInfo.comboResult = null;
                        damageInfo.attacker = null;
                        damageInfo.isSmite = false;
                        _unitList[i].OnRevive(damageInfo);
                    }

                    user.RequestRemoveItem(potionData.GetDataID(), 1);
				}
				break;
			case eItemType.StaminaPotion:
				{
					// A stamina potion works only below max stamina, and it goes through
					// RequestUseItem instead of RequestRemoveItem.
					if (user.MaxStamina <= user.Stamina)
					{
						return false;
					}
					
					user.RequestUseItem(dtItem.ID, null);
				}
				break;
		}
		
		// The stage allowance drops by one only after a successful use.
		switch (potionType)
		{
			case eItemType.HealPotion:
				_healPotionCount = _healPotionCount - 1;
				break;
			case eItemType.CurePotion:
				_curePotionCount = _curePotionCount - 1;
				break;
			case eItemType.RevivePotion:
				_revivePotionCount = _revivePotionCount - 1;

				break;
			case eItemType.StaminaPotion:
				_staminaPotionCount = _staminaPotionCount - 1;
				break;
		}

		// Every successful use reports a Potion_Use achievement event and refreshes the stamina
		// label.
		user.GetAchievement().AchievementEventHandler(new AchievementEventInfo(eAchievementType.Potion_Use));
		_uiBattlePanel.UpdateStaminaLabel();

        return true;
    }

    //------------------------------------------------------------------------------------------------
    public void SetCurInState(bool cutInState)
    {
        // A call with the current value returns at once. Dead monsters are neither paused nor
        // resumed.
        if (cutInState == _isCutIn)
            return;

        _isCutIn = cutInState;

        if (_isCutIn)
        {
            for (int i = 0; i < _monsterList.Length; i++)
            {
                if (null == _monsterList[i])
                    continue;

                if (_monsterList[i].IsDead())
                    continue;

                _monsterList[i].Pause();
            }
        }
        else 
        {
            for (int i = 0; i < _monsterList.Length; i++)
            {
                if (null == _monsterList[i])
                    continue;

                if (_monsterList[i].IsDead())
                    continue;

                _monsterList[i].Resume();
            }
        }
    }
    
    //------------------------------------------------------------------------------------------------
    private void useUnitSkillCard(int unitIndex, int cardIndex)
    {
        BattleUnit battleUnit = GetBattleUnit(unitIndex);
        // The flag is set before the card is used, and FinishSkill clears it; the current chain
        // count goes to the unit with the card.
        _isPlaySkill = true;

        UIBattlePanel uiBattlePanel = SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel();
        uiBattlePanel.ShowSkillExplain(battleUnit.GetUsableSkillCard(cardIndex).GetDTSkill(), battleUnit.GetUsableSkillCard(cardIndex).GetLevel());
        battleUnit.UseSkillCard(cardIndex, _skillComboCount);
    }

    //------------------------------------------------------------------------------------------------
    private void useMonsterSkill(int skillID)
    {

    }
    
    //------------------------------------------------------------------------------------------------
    public void FinishSkill()
    {
        _isPlaySkill = false;
        // Deferred monster deaths are checked only when the queue is empty, so those checks wait
        // until the chain of queued cards has played out.
        if (IsReserveSkillCard() == false)
        {
            for (int i = 0; i < _monsterList.Length; i++)
            {
                if (null == _monsterList[i])
                    continue;

                _monsterList[i].CheckAndProcessReserveDead();
            }

            // 튜토리얼 관련
            if (SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageAmbushCombo3))
            {
                SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageAmbushCombo3, null, null);
            }
        }
    }

    //------------------------------------------------------------------------------------------------
    public void ToggleReserveUnitSkillCard(int unitIndex, int cardIndex)
    {
        // Toggles a card in the queue. Example: with [(0,1),(2,0)], toggling (2,0) removes it,
        // leaving [(0,1)]. Toggling (2,1) removes (2,0) and appends (2,1), so a unit's new card
        // moves to the back.
        bool isAdd = true;
        int lastExistIndex = -1;
        int matchedIndex = -1;
        // The scan stops at the first entry of this unit, and lastExistIndex records the last
        // filled entry before it. Because the queue is packed, a lastExistIndex equal to the last
        // index means every slot holds another unit.
        for (int i = 0; i < _reserveSkillCardInfoList.Length; i++)
        {
            if (0 <= _reserveSkillCardInfoList[i].unitIndex)
            {
                if (_reserveSkillCardInfoList[i].unitIndex == unitIndex)
                {
                    if (_reserveSkillCardInfoList[i].cardIndex == cardIndex)
                    {
                        isAdd = false;
                        matchedIndex = i;
                        break;
                    }
                    else
                    {
                        matchedIndex = i;
                        break;
                    }
                }
                lastExistIndex = i;
            }
        }

        // 꽉 차있는 경우 0번으로 대체해준다.
        if (lastExistIndex == _reserveSkillCardInfoList.Length - 1)
        {
            // On a full queue the oldest entry, at index 0, is taken out to make room.
            matchedIndex = 0;
        }

        // 기존에 존재하면 지워준다.
        if (0 <= matchedIndex)
        {
            // Removal shifts the later entries left by one and empties the last slot, keeping the
            // queue packed.
            for (int i = matchedIndex; i < _reserveSkillCardInfoList.Length - 1; i++)
            {
                _reserveSkillCardInfoList[i].unitIndex = _reserveSkillCardInfoList[i + 1].unitIndex;
                _reserveSkillCardInfoList[i].cardIndex = _reserveSkillCardInfoList[i + 1].cardIndex;
            }

            _reserveSkillCardInfoList[_reserveSkillCardInfoList.Length - 1].unitIndex = -1;
            _reserveSkillCardInfoList[_reserveSkillCardInfoList.Length - 1].cardIndex = -1;
        }

        if (isAdd)
        {
            // The card goes into the first empty slot, which after packing is right behind the
            // last queued card.
            for (int i = 0; i < _reserveSkillCardInfoList.Length; i++)
            {
                if (_reserveSkillCardInfoList[i].unitIndex < 0)
                {
                    _reserveSkillCardInfoList[i].unitIndex = unitIndex;
                    _reserveSkillCardInfoList[i].cardIndex = cardIndex;
                    break;
                }
            }
        }
    }

    //------------------------------------------------------------------------------------------------
    public bool IsReserveSkillCard()
    {
        // Only index 0 is checked, which relies on the queue being packed.
        return (0 <= _reserveSkillCardInfoList[0].unitIndex);
    }

    //------------------------------------------------------------------------------------------------
    public bool IsReserveSkillCardByUnit(int unitIndex)
    {
        // True if any slot holds a card for this unit; UseSkillCard uses it to keep one card per
        // unit.
        for (int i = 0; i < _reserveSkillCardInfoList.Length; i++)
        {
            if (_reserveSkillCardInfoList[i].unitIndex == unitIndex)
            {
                return true;
            }
        }
        return false;
    }

    //------------------------------------------------------------------------------------------------
    private void clearReserveSkillCard()
    {
        // -1 in both fields marks every slot empty.
        for (int i = 0; i < _reserveSkillCardInfoList.Length; i++)
        {
            _reserveSkillCardInfoList[i].unitIndex = -1;
            _reserveSkillCardInfoList[i].cardIndex = -1;
        }
    }

    //------------------------------------------------------------------------------------------------
    private void playReserveSkillCard()
    {
        if (IsReserveSkillCard() == false)
            return;

        // A null unit returns without removing the entry, so the head stays in the queue.
        BattleUnit battleUnit = GetBattleUnit(_reserveSkillCardInfoList[0].unitIndex);
        if (null == battleUnit)
            return;

        // A usable unit raises the chain count and plays its card; otherwise its card is dropped.
        if (battleUnit.CanUseSkillCard())
        {
            _skillComboCount += 1;

            useUnitSkillCard(_reserveSkillCardInfoList[0].unitIndex, _reserveSkillCardInfoList[0].cardIndex);

            // 0번이 사용되었으므로 1번부터 당겨준다.
            for (int i = 1; i < _reserveSkillCardInfoList.Length; i++)
            {
                // Shifts the queue left by one; each moved slot is emptied behind it, so the last
                // slot ends empty.
                _reserveSkillCardInfoList[i - 1].unitIndex = _reserveSkillCardInfoList[i].unitIndex;
                _reserveSkillCardInfoList[i - 1].cardIndex = _reserveSkillCardInfoList[i].cardIndex;
                _reserveSkillCardInfoList[i].unitIndex = -1;
                _reserveSkillCardInfoList[i].cardIndex = -1;
            }
        }
        else
        {
            for (int i = 1; i < _reserveSkillCardInfoList.Length; i++)
            {
                _reserveSkillCardInfoList[i - 1].unitIndex = _reserveSkillCardInfoList[i].unitIndex;
                _reserveSkillCardInfoList[i - 1].cardIndex = _reserveSkillCardInfoList[i].cardIndex;
                _reserveSkillCardInfoList[i].unitIndex = -1;
                _reserveSkillCardInfoList[i].cardIndex = -1;
            }
            // When dropping a card empties the queue, deferred monster deaths are checked as
            // FinishSkill would check them.
            if (IsReserveSkillCard() == false)
            {
                for (int i = 0; i < _monsterList.Length; i++)
                {
                    if (null == _monsterList[i])
                        continue;

                    _monsterList[i].CheckAndProcessReserveDead();
                }
            }
        }
    }

    //------------------------------------------------------------------------------------------------
    public void UseSkillCard(int unitIndex, int cardIndex)
    {
        // 전투 상태에서만 사용 가능
        if (_stageState != eStageState.Battle)
            return;

        // Only during Battle. A card for an empty slot, for a unit that can't use a card or for a
        // unit already queued is ignored.
        BattleUnit battleUnit = GetBattleUnit(unitIndex);
        if (null == battleUnit)
            return;

        if (battleUnit.CanUseSkillCard() == false)
            return;

        if (IsReserveSkillCardByUnit(unitIndex))
            return;

        // With nothing running, the card starts a new chain: the combo is reset and the count is
        // 1. Otherwise it goes into the first free slot, and a full queue drops it. Example: card
        // A plays at count 1, and card B, tapped while A runs, is queued. After FinishSkill, the
        // next Tick plays B at count 2.
        if (IsReserveSkillCard() == false && _isPlaySkill == false)
        {
            _combo.ResetCombo();

            _skillComboCount = 1;
            useUnitSkillCard(unitIndex, cardIndex);
        }
        else
        {
            for (int i = 0; i < _reserveSkillCardInfoList.Length; i++)
            {
                if (_reserveSkillCardInfoList[i].unitIndex == -1)
                {
                    _reserveSkillCardInfoList[i].unitIndex = unitIndex;
                    _reserveSkillCardInfoList[i].cardIndex = cardIndex;
                    break;
                }
            }
        }
    }

    //------------------------------------------------------------------------------------------------
    public Combo GetCombo()
    {
        return _combo;
    }
    
    //------------------------------------------------------------------------------------------------
    public Dungeon GetDungeon()
    {
        return _dungeon;
    }

    //------------------------------------------------------------------------------------------------
    public RewardInfo GetRewardInfo()
    {
        return _rewardInfo;
    }

    //------------------------------------------------------------------------------------------------
    public RewardResultInfo GetRewardResultInfo()
    {
        return _rewardResultInfo;
    }

    //------------------------------------------------------------------------------------------------
    public void OnDungeonClear()
    {
        User user = World.Inst.GetUser();
        DTStage dtStage = DataManager.GetDTStage(_stageDataID);
        GameOption.OptionData gameOptionData = GameOption.Inst.GetOptionData();
        
        // Double speed is turned off for the clear sequence.
        _isUsableSpeedX2 = false;
        updateStageSpeed();

        switch (dtStage.StageType)
        {
            case eStageType.Story:
                // A normal story plays its closing story when this is the last dungeon of the list
                // and both ids are set. It also needs the repeat option, or a last cleared stage
                // one below this one. Example: last cleared 11 and this stage 12 plays the story;
                // last cleared 12 replaying 12 does not. A hard story needs the repeat option.
                bool isPlayStory = false;

                switch (_stageGrade)
                {
                    case eStageGrade.Normal:
                        if (dtStage.DungeonIDList[dtStage.DungeonIDList.Length - 1] == _dungeonDataID && dtStage.CloseStoryStartID != 0 && dtStage.CloseStoryEndID != 0)
                        {
                            if (gameOptionData.storyRepeatOn)
                            {
                                isPlayStory = true;
                            }
                            else if (user.ClearLastStageID == _stageDataID - 1)     // 클리어한 마지막 스테이지번호의 다음 스테이지인 경우에만
                            {
                                isPlayStory = true;
                            }
                        }
                        break;
                    case eStageGrade.Hard:
                        if (dtStage.HardDungeonIDList[dtStage.HardDungeonIDList.Length - 1] == _dungeonDataID && dtStage.CloseStoryStartID != 0 && dtStage.CloseStoryEndID != 0 && gameOptionData.storyRepeatOn)
                        {
                            isPlayStory = true;
                        }
                        break;
                }

                // 마지막 ID의 경우 계속 다시 재생되기 때문에 예외
                if (dtStage.ID == ContentsHelper.STORY_STAGE_LAST_ID)
                {
                    // The stage with STORY_STAGE_LAST_ID never plays its closing story from here.
                    isPlayStory = false;
                }

                if (isPlayStory)
                {
                    // With a story, the clear request, reward request, leaderboard post and reward
                    // panel all wait in the end callback.
                    PlayStory(dtStage.CloseStoryStartID, dtStage.CloseStoryEndID, () =>
                    {
                        OnEndStory();
                        switch (_stageGrade)
                        {
                            case eStageGrade.Normal:
                                {
                                    // The last cleared stage and dungeon count are read before the
                                    // clear request and compared after it. A change reserves the
                                    // world map animation from the stage after the old last one.
                                    // Example: 11 and 2 before, a change afterwards: the animation
                                    // starts at stage 12 with count 2.
                                    int lastClearStageId = user.ClearLastStageID;
                                    int lastClearStageDungeonCount = user.ClearLastStageDungeonCount;
                                    user.RequestClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade);
                                    DTDungeon dtDungeon = DataManager.GetDTDungeon(_dungeonDataID);
                                    _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);

                                    // 월드맵 갱신 이벤트 날리기
                                    if (lastClearStageId != user.ClearLastStageID || lastClearStageDungeonCount != user.ClearLastStageDungeonCount)
                                    {
                                        SBehaviourSingleton<GameManager>.Inst.SetReserveWorldMapAnimInfo(_stageGrade, lastClearStageId + 1, lastClearStageDungeonCount);
                                    }
                                }
                                break;
                            case eStageGrade.Hard:
                                {
                                    int lastClearStageId = user.ClearLastHardStageID;
                                    int lastClearStageDungeonCount = user.ClearLastHardStageDungeonCount;
                                    user.RequestClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade);
                                    DTDungeon dtDungeon = DataManager.GetDTDungeon(_dungeonDataID);
                                    _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);

                                    // 월드맵 갱신 이벤트 날리기
                                    if (lastClearStageId != user.ClearLastHardStageID || lastClearStageDungeonCount != user.ClearLastHardStageDungeonCount)
                                    {
                                        SBehaviourSingleton<GameManager>.Inst.SetReserveWorldMapAnimInfo(_stageGrade, lastClearStageId + 1, lastClearStageDungeonCount);
                                    }
                                }
                                break;
                        }

                        // 지당리더보드 갱신
                        LoginManager.Inst.RegisterLeaderboard(LoginManager.Inst.GetLeaderboardId(eLeaderboardType.StoryClearDamage, 0), _clearTotalDamage);

                        StartCoroutine(openRewardPanel());
                    });
                }
                // 재생할 스토리가 없을 시
                else
                {
                    // Without a story, the same clear steps run at once.
                    switch (_stageGrade)
                    {
                        case eStageGrade.Normal:
                            {
                                int lastClearStageId = user.ClearLastStageID;
                                int lastClearStageDungeonCount = user.ClearLastStageDungeonCount;
                                user.RequestClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade);
                                DTDungeon dtDungeon = DataManager.GetDTDungeon(_dungeonDataID);
                                _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);

                                // 월드맵 갱신 이벤트 날리기
                                if (lastClearStageId != user.ClearLastStageID || lastClearStageDungeonCount != user.ClearLastStageDungeonCount)
                                {
                                    SBehaviourSingleton<GameManager>.Inst.SetReserveWorldMapAnimInfo(_stageGrade, lastClearStageId + 1, lastClearStageDungeonCount);
                                }
                            }
                            break;
                        case eStageGrade.Hard:
                            {
                                int lastClearStageId = user.ClearLastHardStageID;
                                int lastClearStageDungeonCount = user.ClearLastHardStageDungeonCount;
                                user.RequestClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade);
                                DTDungeon dtDungeon = DataManager.GetDTDungeon(_dungeonDataID);
                                _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);

                                // 월드맵 갱신 이벤트 날리기
                                if (lastClearStageId != user.ClearLastHardStageID || lastClearStageDungeonCount != user.ClearLastHardStageDungeonCount)
                                {
                                    SBehaviourSingleton<GameManager>.Inst.SetReserveWorldMapAnimInfo(_stageGrade, lastClearStageId + 1, lastClearStageDungeonCount);
                                }
                            }
                            break;
                    }

                    // 지당리더보드 갱신
                    LoginManager.Inst.RegisterLeaderboard(LoginManager.Inst.GetLeaderboardId(eLeaderboardType.StoryClearDamage, 0), _clearTotalDamage);

                    StartCoroutine(openRewardPanel());
                }
                break;

            case eStageType.SubStory:
                bool isPlaySubStory = false;
                // Read before the clear request, so it reflects the state before this clear. The
                // world map animation therefore only follows a first clear.
                bool isAlreadyClearedDungeon = user.IsClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade);

                // A sub-story's closing story needs the last hard-list dungeon, both ids set, and
                // the repeat option or a first clear.
                if (dtStage.HardDungeonIDList[dtStage.HardDungeonIDList.Length - 1] == _dungeonDataID && dtStage.CloseStoryStartID != 0 && dtStage.CloseStoryEndID != 0)
                {
                    if (gameOptionData.storyRepeatOn)
                    {
                        isPlaySubStory = true;
                    }
                    else if (isAlreadyClearedDungeon == false)
                    {
                        isPlaySubStory = true;
                    }
                }

                if (isPlaySubStory)
                {
                    PlayStory(dtStage.CloseStoryStartID, dtStage.CloseStoryEndID, () =>
                    {
                        OnEndStory();
                        user.RequestClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade);
                        DTDungeon dtDungeon = DataManager.GetDTDungeon(_dungeonDataID);
                        _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);

                        // 월드맵 갱신 이벤트 날리기
                        if (isAlreadyClearedDungeon == false)
                        {
                            SBehaviourSingleton<GameManager>.Inst.SetReserveWorldMapAnimInfo(_stageGrade, _stageDataID, dtStage.GetHardDungeonIndex(_dungeonDataID));
                        }

                        // 지당리더보드 갱신
                        LoginManager.Inst.RegisterLeaderboard(LoginManager.Inst.GetLeaderboardId(eLeaderboardType.StoryClearDamage, 0), _clearTotalDamage);

                        StartCoroutine(openRewardPanel());
                    });
                }
                else
                {
                    user.RequestClearStageDungeon(_stageDataID, _dungeonDataID, _stageGrade);
                    DTDungeon dtDungeon = DataManager.GetDTDungeon(_dungeonDataID);
                    _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);

                    // 월드맵 갱신 이벤트 날리기
                    if (isAlreadyClearedDungeon == false)
                    {
                        SBehaviourSingleton<GameManager>.Inst.SetReserveWorldMapAnimInfo(_stageGrade, _stageDataID, dtStage.GetHardDungeonIndex(_dungeonDataID));
                    }

                    // 지당리더보드 갱신
                    LoginManager.Inst.RegisterLeaderboard(LoginManager.Inst.GetLeaderboardId(eLeaderboardType.StoryClearDamage, 0), _clearTotalDamage);

                    StartCoroutine(openRewardPanel());
                }
                break;

            case eStageType.Ruin:
                {
                    DTRuin dtRuin = DataManager.GetDTRuin(_ruinDataID);
                    // A ruin grants a box when the clear count matches a list. Reaching
                    // EndDungeonID escapes and pays out; any other dungeon shows the clear menu.
                    // With a box, that choice waits for the panel's finish callback.
                    eTreasureType treasureType = getRuinRewardTreasureType();
                    if (treasureType != eTreasureType.None)
                    {
                        TreasureShow treasureShow = spawnTreasure(treasureType);
                        UITreasureBoxPanel uiTreasureBoxPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UITreasureBoxPanel>(new object[] { treasureShow });
                        uiTreasureBoxPanel.SetFinishAction(() =>
                        {
                            SBehaviourSingleton<UIManager>.Inst.CloseBasePanel();

                            if (dtRuin.EndDungeonID == _dungeonDataID)
                            {
                                // 여기에 도달했다면 던전을 끝까지 클리어함
                                EscapeDungeon();
                            }
                            else
                            {
                                _uiBattlePanel.ShowDungeonClearMenu();
                            }

                            GameObject.Destroy(treasureShow.gameObject);
                        });
                    }
                    else
                    {
                        if (dtRuin.EndDungeonID == _dungeonDataID)
                        {
                            // 여기에 도달했다면 던전을 끝까지 클리어함
                            EscapeDungeon();
                        }
                        else
                        {
                            _uiBattlePanel.ShowDungeonClearMenu();
                        }
                    }
                }
                break;

            case eStageType.Maze:
                {
                    DTMaze dtMaze = DataManager.GetDTMaze(_mazeDataID);
                    // A maze follows the ruin rules with its own table and end dungeon.
                    eTreasureType treasureType = getMazeRewardTreasureType();
                    if (treasureType != eTreasureType.None)
                    {
                        TreasureShow treasureShow = spawnTreasure(treasureType);
                        UITreasureBoxPanel uiTreasureBoxPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UITreasureBoxPanel>(new object[] { treasureShow });
                        uiTreasureBoxPanel.SetFinishAction(() =>
                        {
                            SBehaviourSingleton<UIManager>.Inst.CloseBasePanel();

                            if (dtMaze.EndDungeonID == _dungeonDataID)
                            {
                                // 여기에 도달했다면 던전을 끝까지 클리어함
                                EscapeDungeon();
                            }
                            else
                            {
                                _uiBattlePanel.ShowDungeonClearMenu();
                            }

                            GameObject.Destroy(treasureShow.gameObject);
                        });
                    }
                    else
                    {
                        if (dtMaze.EndDungeonID == _dungeonDataID)
                        {
                            // 여기에 도달했다면 던전을 끝까지 클리어함
                            EscapeDungeon();
                        }
                        else
                        {
                            _uiBattlePanel.ShowDungeonClearMenu();
                        }
                    }
                }
                break;
        }
    }

    //------------------------------------------------------------------------------------------------
    private eTreasureType getRuinRewardTreasureType()
    {
        // Bronze is checked first, then silver, then gold, and the first match wins. Example:
        // bronze {1, 2}, silver {3} and gold {5}: a clear count of 3 gives silver, and 4 gives
        // none.
        DTRuin dtRuin = DataManager.GetDTRuin(_ruinDataID);

        for (int i = 0; i < dtRuin.BronzeStageList.Length; i++)
        {
            if (_clearCount == dtRuin.BronzeStageList[i])
            {
                return eTreasureType.Bronze;
            }
        }
        
        for (int i = 0; i < dtRuin.SilverStageList.Length; i++)
        {
            if (_clearCount == dtRuin.SilverStageList[i])
            {
                return eTreasureType.Silver;
            }
        }
        
        for (int i = 0; i < dtRuin.GoldStageList.Length; i++)
        {
            if (_clearCount == dtRuin.GoldStageList[i])
            {
                return eTreasureType.Gold;
            }
        }
        
        return eTreasureType.None;
    }

    //------------------------------------------------------------------------------------------------
    private eTreasureType getMazeRewardTreasureType()
    {
        // Same matching order as the ruin lists, read from the maze table.
        DTMaze dtMaze = DataManager.GetDTMaze(_mazeDataID);
        
        for (int i = 0; i < dtMaze.BronzeStageList.Length; i++)
        {
                if (_clearCount == dtMaze.BronzeStageList[i])
                {
                    return eTreasureType.Bronze;
                }
        }
        
        for (int i = 0; i < dtMaze.SilverStageList.Length; i++)
        {
            if (_clearCount == dtMaze.SilverStageList[i])
            {
                return eTreasureType.Silver;
            }
        }
        
        for (int i = 0; i < dtMaze.GoldStageList.Length; i++)
        {
            if (_clearCount == dtMaze.GoldStageList[i])
            {
                return eTreasureType.Gold;
            }
        }
        
        return eTreasureType.None;
    }

    //------------------------------------------------------------------------------------------------
    public void PlayNextDungeon()
    {
        // Only after a boss win, and only for ruins and mazes.
        if (_stageState != eStageState.DungeonSuccess)
            return;

        // Assets left over from the cleared dungeon are released before the next one loads.
        UnityEngine.Resources.UnloadUnusedAssets();

        DTStage dtStage = DataManager.GetDTStage(_stageDataID);
        if (dtStage.StageType == eStageType.Story || dtStage.StageType == eStageType.SubStory)
            return;

        // The next dungeon is simply the next numeric id; the ruin and maze tables mark the last
        // one with EndDungeonID.
        _dungeonDataID += 1;
        _dungeon.InitializeDungeon(_dungeonDataID);
        _uiBattlePanel.Open();
        _stageState = eStageState.None;
        // MoveStage(Start) allows double speed again and enters the first room; the state was set
        // back to None just above.
        MoveStage(eMoveStage.Start);
    }

    //------------------------------------------------------------------------------------------------
    public void EscapeDungeon()
    {
        User user = World.Inst.GetUser();

        // Same guards as PlayNextDungeon. The clear request carries the current dungeon id, and
        // only the maze posts to a leaderboard.
        if (_stageState != eStageState.DungeonSuccess)
            return;

        DTStage dtStage = DataManager.GetDTStage(_stageDataID);
        if (dtStage.StageType == eStageType.Story || dtStage.StageType == eStageType.SubStory)
            return;
        
        switch (dtStage.StageType)
        {
            case eStageType.Ruin:
                {
                    DTRuin dtRuin = DataManager.GetDTRuin(_ruinDataID);
                    user.RequestClearStageRuin(_stageDataID, _ruinDataID, _dungeonDataID);
                    _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);
                }
                break;
            case eStageType.Maze:
                {
                    DTMaze dtMaze = DataManager.GetDTMaze(_mazeDataID);
                    user.RequestClearStageMaze(_stageDataID, _mazeDataID, _dungeonDataID);
                    _rewardResultInfo = user.RequestClearReward(_stageDataID, _rewardInfo);

                    LoginManager.Inst.RegisterLeaderboard(LoginManager.Inst.GetLeaderboardId(eLeaderboardType.MazeClearDamage, _stageDataID), _clearTotalDamage);
                }
                break;
        }
        
        // Both stage types end on the same delayed reward panel.
        StartCoroutine(openRewardPanel());
    }
    
    //------------------------------------------------------------------------------------------------
    private IEnumerator openRewardPanel()
    {
        // The fade starts at once, and the reward panel opens after 0.5 seconds of scaled time.
        EffectObject effectObj = SBehaviourSingleton<EffectManager>.Inst.PlayUIEffect("ui/fadeinout_black", Vector3.zero);
        yield return new WaitForSeconds(0.5f);
        SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIRewardPanel>();
    }

    public void PlayCameraShake(float shakeAmount, float duraion)
    {
        // Does nothing when Awake found no CameraShake on this object.
        if (null == _cameraShake)
            return;

        _cameraShake.PlayCameraShake(shakeAmount, duraion);
    }
    public void AddClearTotalDamage ( int damage )
    {
        // Summed across the whole stage and posted to a leaderboard on clear.
        _clearTotalDamage += damage;
    }

    public int GetClearTotalDamage()
    {
        return _clearTotalDamage;
    }

    public void SetStageSpeed( bool speedX2On)
    {
        // The preference is saved in PlayerPrefs under "SpeedX2" and applied at once when the
        // stage allows it.
        if (speedX2On)
            PlayerPrefs.SetInt ("SpeedX2", 1);
        else
            PlayerPrefs.SetInt ("SpeedX2", 0);

        updateStageSpeed(); 
    }

    public bool IsStageSpeedX2()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so double speed is off until the player
        // turns it on.
        return 1 == PlayerPrefs.GetInt ("SpeedX2");
    }

    private void updateStageSpeed()
    {
        int speed = 1;

        // Double speed needs both the stage's permission and the saved preference. Time.timeScale
        // affects every scaled timer, including WaitForSeconds and the deltaTime used in Tick.
        // Example: allowed with preference 1 gives 2; in the tutorial it is always 1.
        if (IsUsableSpeedX2 && IsStageSpeedX2())
        {
            speed = 2;
        }

        UnityEngine.Time.timeScale = speed;
    }

    public void ExitStage()
    {
        // Speed goes back to 1 before returning to the lobby.
        _isUsableSpeedX2 = false;
        updateStageSpeed();

        SBehaviourSingleton<GameManager>.Inst.ChangeLobby(true);
    }
}
