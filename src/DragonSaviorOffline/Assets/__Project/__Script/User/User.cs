/*
 * Holds one player's whole game state: currencies, level and experience, stamina, owned units,
 * skill cards, gear and items, story and sub-story progress, ruin and maze clears, ruin
 * explorations and purchase records. InitialzieUser either grants a starter kit or rebuilds
 * everything from SaveData, and UpdateGame must then be called every frame so stamina regenerates.
 * The Request methods check the DataManager tables and the current progress before changing state,
 * then push achievement events, raise UI events through EventManager and, for purchases and stage
 * clears, ask GameManager to write the save file. Stage entry, dungeon clear and reward checks all
 * read the same progress counters. Gacha, card boxes, treasure boxes and explorations roll
 * UnityEngine.Random against table rates scaled to integer ranges.
 */
using System.Collections.Generic;

public class User
{
	public static int MAX_EQUIP_GEAR_COUNT = 99;
	/// <summary>
	/// Five matches the reward numbers 1 to 5 that CanReceiveClearHardStageSpeicalReward and
	/// RequestReceiveClearHardStageSpeicalReward handle.
	/// </summary>
	public static int MAX_HARD_STORY_SPECIAL_REWARD_COUNT = 5;
	/// <summary>
	/// Combo IDs, each stored once by AddUseCombo and restored from the save.
	/// </summary>
	List<int> _useComboList = new List<int>();
	List<SkillCard> _skillCardList = new List<SkillCard>();
	List<Unit> _unitList = new List<Unit>();
	List<Gear> _gearList = new List<Gear>();
	List<Item> _itemList = new List<Item>();
	/// <summary>
	/// Goods IDs flagged Once that have already been granted; CheckBuyGoods and the hard-stage
	/// special rewards look here to refuse a second grant.
	/// </summary>
	List<int> _buyRecordedGoodsList = new List<int>();

	Formation _formation;
	int _gold;
	int _lua;
	int _essenceFire;
	int _essenceWater;
	int _essenceWood;
	int _essenceMetal;
	int _essenceEarth;
	int _level;
	int _exp;
	int _stamina;
	int _addGearSlotCount;
	/// <summary>
	/// Story progress is two numbers per grade: the highest stage ID fully cleared, and how many
	/// dungeons of the following stage (ID + 1) are cleared in order. Example: 4 and 2 mean stages
	/// 1 to 4 are done, and the dungeons at index 0 and 1 of stage 5 are done.
	/// </summary>
	int _clearLastStageID;
	int _clearLastStageDungeonCount;
	int _clearLastHardStageID;
	int _clearLastHardStageDungeonCount;
	/// <summary>
	/// Keyed by sub-story stage ID. clearDungeonCount is one past the highest HardDungeonIDList
	/// index cleared, and the stage counts as cleared once it reaches that list's length.
	/// </summary>
	Dictionary<int, ClearSubStoryStageInfo> _clearSubStoryStageInfoList;
	/// <summary>
	/// Stage IDs whose clear reward was taken, one set per grade and one for sub-stories; the hard
	/// special set holds reward numbers 1 to 5, not stage IDs.
	/// </summary>
	HashSet<int> _receiveClearStageRewardList;
	HashSet<int> _receiveClearHardStageRewardList;
	HashSet<int> _receiveClearSubStoryStageRewardList;
	HashSet<int> _receiveClearHardStageSpecialRewardList;
	HashSet<int> _clearRuinList;
	HashSet<int> _clearMazeList;
	
	bool _isSkipTutorial;
	Achievement _achievement;
	CardBook _cardBook;
	/// <summary>
	/// Stamina clock: the tick from which the next regeneration point is measured, and the seconds
	/// left until it, on a 300-second cycle kept by checkChargeStamina.
	/// </summary>
	long _lastChargeStaminaTimeTick;
	int _chargeStaminaLeftSec;
	eTutorialStep _tutorialStep;
	bool _isLogin;

	/// <summary>
	/// Builds a blank, logged-out user; InitialzieUser fills it in later and resets the same lists
	/// again.
	/// </summary>
	public User()
	{
		_acquireNewUnitList.Clear();
		_acquirePackageCardList.Clear();
		_acquireNewCardList.Clear();
		_acquireNewGearList.Clear();
		_exploreRuinInfoList.Clear();
		_ruinStageList = null;

		// 내부변수 초기화.
		_tutorialStep = eTutorialStep.None;
		_isLogin = false;
		_gold = 0;
		_lua = 0;
		_essenceFire = 0;
		_essenceWater = 0;
		_essenceWood = 0;
		_essenceMetal = 0;
		_essenceEarth = 0;
		_clearLastStageID = 0;
		_clearLastStageDungeonCount = 0;
		_clearLastHardStageID = 0;
		_clearLastHardStageDungeonCount = 0;
		_lastChargeStaminaTimeTick = 0L;
		_chargeStaminaLeftSec = 0;
		_isSkipTutorial = false;
		_clearSubStoryStageInfoList = new Dictionary<int, ClearSubStoryStageInfo>();
		_receiveClearStageRewardList = new HashSet<int>();
		_receiveClearHardStageRewardList = new HashSet<int>();
		_receiveClearSubStoryStageRewardList = new HashSet<int>();
		_receiveClearHardStageSpecialRewardList = new HashSet<int>();
		_clearRuinList = new HashSet<int>();
		_clearMazeList = new HashSet<int>();
		_level = 1;
		// MaxStamina is computed from _level, so this has to come after the level is set: 22 + 1 *
		// 2 = 24 at level 1.
		_stamina = MaxStamina;
		_exp = 0;
		_addGearSlotCount = 0;

		_useComboList.Clear();
		_skillCardList.Clear();
		_unitList.Clear();
		_gearList.Clear();
		_itemList.Clear();
		_buyRecordedGoodsList.Clear();

		// The formation is given this user, so it shares the unit list and level held here.
		_formation = new Formation(this);
		_achievement = new Achievement();
		_cardBook = new CardBook();

		_isAcquireNewUnit = false;
		_isAcquireNewCard = false;
		_isAcquireNewGear = false;
	}

	#region Basic Info
	public eTutorialStep GetTutorialStep() { return _tutorialStep; }
	/// <summary>
	/// Setting the step back to None is also how the tutorial flow ends; SetSkipTutorial relies on
	/// it.
	/// </summary>
	public void ClearTutorialSetp() { _tutorialStep = eTutorialStep.None; }
	/// <summary>
	/// The skip flag is saved, and InitialzieUser restarts the tutorial only when it is false.
	/// </summary>
	public void SetSkipTutorial() 
	{
		ClearTutorialSetp();
		_isSkipTutorial = true;
	}
	public bool IsSkipTutorial() { return _isSkipTutorial; }
	public bool IsLogin() { return _isLogin; }

	/// <summary>
	/// Starter kit for a new or discarded save. Units are granted first, then cards and gear, and
	/// only then does the equip loop look the gear up by data ID, so this order has to be kept.
	/// Currencies are set at the end, after all grants.
	/// </summary>
	void provideDefaultReward()
	{
		// 유닛 기본지급.
		for ( int i = 0; i < Config.DEFAULT_UNIT_LIST.Length; ++i )
		{
			// Units are granted with isNew true, so each one fires a Unit_New achievement event
			// and an AcquireUnit UI event.
			int unitID = Config.DEFAULT_UNIT_LIST[i];

			// 유닛 획득.
			RequestAcquireUnit(unitID, true);

			// 유닛 편성.
			if ( unitID == 3 )
			{
				// Only units 3 and 1 are placed in the formation, with arguments 1 and 2; any
				// other default unit is owned but not placed.
				_formation.RequestRegisterFormationUnit(unitID, 1);
			}
			else if ( unitID == 1 )
			{
				_formation.RequestRegisterFormationUnit(unitID, 2);
			}
		}

		for ( int i = 0; i < Config.DEFAULT_CARD_LIST.Length; ++i )
		{
			// Cards go in with count 1 and isNew false, so no achievement, card book or UI events
			// fire for the starter deck.
			int cardID = Config.DEFAULT_CARD_LIST[i];

			// 스킬카드 지급.
			RequestAcquireSkillCard(cardID);
		}

		// 장비 지급.
		RequestAcquireGear(1);		// 성기사 방패.
		// Each call appends a gear with the next sequential instance ID and no event; a call is
		// refused once the 30 starting slots at level 1 are full.
		RequestAcquireGear(3);		// 연금술사 샷건.
		RequestAcquireGear(41);		// 성기사 투구갑옷.
		RequestAcquireGear(23);		// 연금술사 장갑.
		RequestAcquireGear(43);		// 성기사 신발.

		// 스킬 장착.
		for ( int i = 0; i < Config.DEFAULT_UNIT_LIST.Length; ++i )
		{
			int unitID = Config.DEFAULT_UNIT_LIST[i];
			// Assumes each default unit was granted above; GetUnit returns null for an ID that was
			// not.
			Unit unit = GetUnit(unitID);
			unit.RequestAutoEquipSkillCard();

			if ( unitID == 1 )
			{
				// 성기사 방패.
				Gear shielGear = GetGearByDataId(1);
				// Gear is found by table data ID, and the first match wins. The null check skips
				// equipping when the grant above was refused.
				if ( shielGear != null ) unit.RequestEquipGear(shielGear.GetID());

				// 성기사 투구갑옷.
				Gear plateGear = GetGearByDataId(41);
				if ( plateGear != null ) unit.RequestEquipGear(plateGear.GetID());
			}
			else if ( unitID == 3 )
			{
				// 연금술사 샷건.
				Gear paracelsGear = GetGearByDataId(3);
				if ( paracelsGear != null ) unit.RequestEquipGear(paracelsGear.GetID());

				// 연금술사 장갑.
				Gear gloveGear = GetGearByDataId(23);
				if ( gloveGear != null ) unit.RequestEquipGear(gloveGear.GetID());

				// 성기사 신발.
				Gear slipperGear = GetGearByDataId(43);
				if ( slipperGear != null ) unit.RequestEquipGear(slipperGear.GetID());
			}
		}

		// 재화정산
		_gold = 0;
		// The starting balance is 5000 Lua; gold and all five essences begin at zero.
		_lua = 5000;
		_essenceFire = 0;
		_essenceWater = 0;
		_essenceWood = 0;
		_essenceMetal = 0;
		_essenceEarth = 0;
	}

	/// <summary>
	/// Marks the user logged in, wipes every collection and currency, then either grants the
	/// starter kit (no save, or SaveVersion below 3) or restores each section from saveData. The
	/// whole restore runs inside one try, so any exception hands off to GameManager.ExitByException
	/// with whatever fields were already set.
	/// </summary>
	public void InitialzieUser(SaveData saveData)
	{
		// Set before loading, so it stays true even when the restore throws.
		_isLogin = true;

		// 리스트 초기화.
		_useComboList.Clear();
		_skillCardList.Clear();
		_unitList.Clear();
		_gearList.Clear();
		_itemList.Clear();
		_buyRecordedGoodsList.Clear();
		_exploreRuinInfoList.Clear();
		_clearSubStoryStageInfoList.Clear();
		_receiveClearStageRewardList.Clear();
		_receiveClearHardStageRewardList.Clear();
		_receiveClearSubStoryStageRewardList.Clear();
		_receiveClearHardStageSpecialRewardList.Clear();
		_clearRuinList.Clear();
		_clearMazeList.Clear();

		// 재화초기화.
		_gold = 0;
		_lua = 0;
		_essenceFire = 0;
		_essenceWater = 0;
		_essenceWood = 0;
		_essenceMetal = 0;
		_essenceEarth = 0;

		try
		{
			// 세이브데이터가 없으면 초기셋팅 이다.
			if ( saveData == null )
			{
				// 초기셋팅 내려주기.
				provideDefaultReward();

				// 튜토리얼 시작.
				_tutorialStep = eTutorialStep.StepStart;
				return;
			}
			else if ( saveData.SaveVersion < 3 )
			{
				// 예전 버전의 세이브 데이터는 무시하고 초기 셋팅으로 다시 시작.
				provideDefaultReward();
				
				// 튜토리얼 시작.
				_tutorialStep = eTutorialStep.StepStart;
				return;
			}

			// 재화 설정.
			_gold = saveData.Gold;
			_lua = saveData.Lua;
			_essenceFire = saveData.EssenceFire;
			_essenceWater = saveData.EssenceWater;
			_essenceWood = saveData.EssenceWood;
			_essenceMetal = saveData.EssenceMetal;
			_essenceEarth = saveData.EssenceEarth;

			// The supporter flag is restored before the rest of the user fields.
			ReceivedSupporterReward1 = saveData.ReceivedSupporterReward1;

			// 유저 설정.
			_level = saveData.Level;
			_exp = saveData.Exp;
			_addGearSlotCount = saveData.AddGearSlotCount;
			_stamina = saveData.Stamina;
			_lastChargeStaminaTimeTick = saveData.LastChargeStaminaTimeTicks;
			// Offline regeneration is applied now, measured from the saved tick: a save made 10
			// minutes ago with stamina below the cap gains 2 points.
			_chargeStaminaLeftSec = 0;
			checkChargeStamina();

			// 진행 스테이지 설정.
			_clearLastStageID = saveData.ClearLastStageID;
			_clearLastStageDungeonCount = saveData.ClearLastStageDungeonCount;
			_clearLastHardStageID = saveData.ClearLastHardStageID;
			_clearLastHardStageDungeonCount = saveData.ClearLastHardStageDungeonCount;

			// 튜토리얼 스킵 설정.
			_isSkipTutorial = saveData.SkipTutorial;

			// Each reward list is copied into a HashSet, so duplicate IDs in the save collapse to
			// one entry; a null list leaves the set empty.
			if ( saveData.ReceiveClearStageRewardList != null )
			{
				for ( int i = 0; i < saveData.ReceiveClearStageRewardList.Count; ++i )
				{
					_receiveClearStageRewardList.Add(saveData.ReceiveClearStageRewardList[i]);
				}
			}

			if ( saveData.ReceiveClearHardStageRewardList != null )
			{
				for ( int i = 0; i < saveData.ReceiveClearHardStageRewardList.Count; ++i )
				{
					_receiveClearHardStageRewardList.Add(saveData.ReceiveClearHardStageRewardList[i]);
				}
			}

			if ( saveData.ReceiveClearSubStoryStageRewardList != null )
			{
				for ( int i = 0; i < saveData.ReceiveClearSubStoryStageRewardList.Count; ++i )
				{
					_receiveClearSubStoryStageRewardList.Add(saveData.ReceiveClearSubStoryStageRewardList[i]);
				}
			}

			if ( saveData.ReceiveClearHardStageSpecialRewardList != null )
			{
				for ( int i = 0; i < saveData.ReceiveClearHardStageSpecialRewardList.Count; ++i )
				{
					_receiveClearHardStageSpecialRewardList.Add(saveData.ReceiveClearHardStageSpecialRewardList[i]);
				}
			}

			if ( saveData.ClearRuinDataList != null )
			{
				for ( int i = 0; i < saveData.ClearRuinDataList.Count; ++i )
				{
					_clearRuinList.Add(saveData.ClearRuinDataList[i]);
				}
			}

			if ( saveData.ClearMazeDataList != null )
			{
				for ( int i = 0; i < saveData.ClearMazeDataList.Count; ++i )
				{
					_clearMazeList.Add(saveData.ClearMazeDataList[i]);
				}
			}

			if ( saveData.ClearSubStoryStageDataList != null )
			{
				for ( int i = 0; i < saveData.ClearSubStoryStageDataList.Count; ++i )
				{
					SaveData.ClearSubStoryStageData saveClearSubStoryStageData = saveData.ClearSubStoryStageDataList[i];

					ClearSubStoryStageInfo clearSubStoryStageInfo;
					clearSubStoryStageInfo.clearStageID = saveClearSubStoryStageData.clearStageID;
					clearSubStoryStageInfo.clearDungeonCount = saveClearSubStoryStageData.clearDungeonCount;
					// Dictionary.Add throws on a repeated clearStageID, which lands in the catch
					// and ends the game.
					_clearSubStoryStageInfoList.Add(clearSubStoryStageInfo.clearStageID, clearSubStoryStageInfo);
				}
			}

			// 유닛 생성.
			if ( saveData.UnitDataList != null )
			{
				for ( int i = 0; i < saveData.UnitDataList.Count; ++i )
				{
					SaveData.UnitData saveUnitData = saveData.UnitDataList[i];

					Unit unit = new Unit(saveUnitData);
					_unitList.Add(unit);

					// Version 3 saves get each unit's property points reset as the unit is loaded.
					if ( saveData.SaveVersion < 4 )
					{
						unit.RequestResetPropertyPoint(true);
					}
				}
			}

			// 스킬카드 생성.
			if ( saveData.SkillCardDataList != null )
			{
				for ( int i = 0; i < saveData.SkillCardDataList.Count; ++i )
				{
					SaveData.SkillCardData saveCardData = saveData.SkillCardDataList[i];

					SkillCard card = new SkillCard(saveCardData);
					_skillCardList.Add(card);
				} 
			}

			// 장비 생성.
			if ( saveData.GearDataList != null && 0 < saveData.GearDataList.Count )
			{
				// The whole gear list is restored only when the first saved gear has a non-null,
				// non-empty AddStatMValueList; otherwise no gear is loaded at all.
				if ( saveData.GearDataList[0].AddStatMValueList != null )
				{
					if ( 0 < saveData.GearDataList[0].AddStatMValueList.Count )
					{
						for ( int i = 0; i < saveData.GearDataList.Count; ++i )
						{
							SaveData.GearData saveGearData = saveData.GearDataList[i];

							Gear gear = new Gear( saveGearData );
							_gearList.Add(gear);
						}
					}
				}
			}

			// 아이템 생성.
			if ( saveData.ItemDataList != null && 0 < saveData.ItemDataList.Count )
			{
				for ( int i = 0; i < saveData.ItemDataList.Count; ++i )
				{
					SaveData.ItemData saveItemData = saveData.ItemDataList[i];

					Item item = new Item(saveItemData);
					_itemList.Add(item);
				}
			}

			// 발견한 조합 설정.
			if ( saveData.UseComboList != null )
			{
				for ( int i = 0; i < saveData.UseComboList.Count; ++i )
				{
					_useComboList.Add(saveData.UseComboList[i]);
				}
			}

			// 구매기록 설정.
			if ( saveData.BuyRecordedGoodsList != null )
			{
				for ( int i = 0; i < saveData.BuyRecordedGoodsList.Count; ++i )
				{
					_buyRecordedGoodsList.Add(saveData.BuyRecordedGoodsList[i]);
				}
			}

			// 유적 탐색 정보 설정.
			if ( saveData.ExploreRuinStageDataList != null )
			{
				for ( int i = 0; i < saveData.ExploreRuinStageDataList.Count; ++i )
				{
					SaveData.ExploreRuinStageData saveExploreRuinStageData = saveData.ExploreRuinStageDataList[i];

					// The struct is filled field by field from the save entry, and every entry is
					// kept, including several for the same ruin stage.
					ExploreRuinStageInfo exploreRuinStageInfo;
					exploreRuinStageInfo.ruinStageID = saveExploreRuinStageData.ruinStageID;
					exploreRuinStageInfo.unitDataID = saveExploreRuinStageData.unitDataID;
					exploreRuinStageInfo.startTimeTick = saveExploreRuinStageData.startTimeTick;

					_exploreRuinInfoList.Add(exploreRuinStageInfo);
				}
			}

			// 업적.
			if ( saveData.AchievementDataList != null )
			{
				// Achievements are initialized only when the saved list exists; the sub data is
				// passed by ref straight from the save object.
				_achievement.InitializeBySaveData(saveData.AchievementDataList, ref saveData.AchievementSubDataInfo);
			}

			// 도감.
			_cardBook.InitializeBySaveData(ref saveData.CardBookDataInfo);
			
			// 편성.
			_formation.InitializeBySaveData(ref saveData.FormationDataInfo);

			// 유닛장비 초기화.
			_unitList.ForEach( (unit) => { unit.InitEquip(); } );

			// 리더보드 등록.
			CheckAndReqLeaderBoardPower();

			// 시작 튜토리얼 조건.
			if ( _clearLastStageID == 0 && _clearLastStageDungeonCount == 0 && _isSkipTutorial == false )
			{
				_tutorialStep = eTutorialStep.StepStart;

				// 스태미나 풀로 충전.
				_stamina = MaxStamina;
			}
		}
		catch ( System.Exception )
		{
			// The restore is abandoned at the failing step, and control goes to GameManager's
			// exception exit.
			SBehaviourSingleton<GameManager>.Inst.ExitByException();
		}
	}
	
	/// <summary>
	/// Per-frame hook that throttles stamina regeneration to about once per second of frame time.
	/// _updateLeftTime starts at 0, so the first call checks at once; at 60 fps about 60 frames
	/// pass between checks.
	/// </summary>
	public void UpdateGame()
	{
		// 매 n초마다 체크하기로 한다.
		_updateLeftTime -= UnityEngine.Time.deltaTime;
		if ( _updateLeftTime < 0.0f )
		{
			_updateLeftTime = 1.0f;
			checkChargeStamina();
		}
	}
	#endregion

	#region Progress Info
	/// <summary>
	/// Grants CLEAR_STAGE_REWARD_LUA once per stage and grade. CanReceiveClearStageReward is false
	/// for every stage type and grade the switch below does not record, so Lua is only added when
	/// an entry is also stored, and that entry blocks a second claim.
	/// </summary>
	public void RequestReceiveClearStageReward(int stageID, eStageGrade stageGrade)
	{
		Log.Debug(LogModule.Stage, "User::RequestReceiveClearStageReward : StageID:{0} Grade:{1}", stageID, stageGrade);
		
		DTStage dtStage = DataManager.GetDTStage(stageID);
		if ( dtStage == null ) return;
		
		if ( !CanReceiveClearStageReward(stageID, stageGrade) ) return;
		
		Log.Debug(LogModule.Stage, "User::RequestReceiveClearStageReward : Receive Reward StageID:{0} Grade:{1}", stageID, stageGrade);
		
		Lua += ContentsHelper.CLEAR_STAGE_REWARD_LUA;
		
		switch ( dtStage.StageType )
		{
		case eStageType.Story:
			{
				switch ( stageGrade )
				{
				case eStageGrade.Normal:
					_receiveClearStageRewardList.Add(stageID);
					break;
					
				case eStageGrade.Hard:
					_receiveClearHardStageRewardList.Add(stageID);
					break;
				}
			}
			break;
			
		case eStageType.SubStory:
			{
				_receiveClearSubStoryStageRewardList.Add(stageID);
			}
			break;
		}
	}
	
	/// <summary>
	/// Rewards 1 to 4 need the matching configured story stage cleared on Hard, and reward 5 needs
	/// the configured maze cleared. Each one can be claimed only once, and any other number returns
	/// false.
	/// </summary>
	public bool CanReceiveClearHardStageSpeicalReward(int rewardNum)
	{
		switch ( rewardNum )
		{
		case 1:
			if ( IsClearStage(Config.ACQUIRE_HARD_STROY_REWARD_STAGE_1, eStageGrade.Hard) == true &&
				_receiveClearHardStageSpecialRewardList.Contains(1) == false ) return true;
			break;

		case 2:
			if ( IsClearStage(Config.ACQUIRE_HARD_STROY_REWARD_STAGE_2, eStageGrade.Hard) == true &&
				_receiveClearHardStageSpecialRewardList.Contains(2) == false ) return true;
			break;

		case 3:
			if ( IsClearStage(Config.ACQUIRE_HARD_STROY_REWARD_STAGE_3, eStageGrade.Hard) == true &&
				_receiveClearHardStageSpecialRewardList.Contains(3) == false ) return true;
			break;

		case 4:
			if ( IsClearStage(Config.ACQUIRE_HARD_STROY_REWARD_STAGE_4, eStageGrade.Hard) == true &&
				_receiveClearHardStageSpecialRewardList.Contains(4) == false ) return true;
			break;
			
		case 5:
			if ( IsClearStageMaze(Config.ACQUIRE_MAZE_REWARD_MAZE) == true &&
			    _receiveClearHardStageSpecialRewardList.Contains(5) == false ) return true;
			break;
		}
		
		return false;
	}
	
	/// <summary>
	/// The player picks either a goods package, which goes through RequestPushGoodsReward with
	/// count 1, or a fixed Lua amount. The reward number is recorded only after the switch, so
	/// every early return leaves the reward claimable.
	/// </summary>
	public void RequestReceiveClearHardStageSpeicalReward(int rewardNum, bool isSelectGoods)
	{
		Log.Debug(LogModule.Stage, "User::RequestReceiveClearHardStageSpeicalReward : RewardNum:{0} isSelectUnit:{1}", rewardNum, isSelectGoods);
		
		if ( CanReceiveClearHardStageSpeicalReward(rewardNum) == false ) return;
		
		switch ( rewardNum )
		{
		case 1:
			if ( isSelectGoods )
			{
				// 재료 보상.
				DTGoods dtGoods = DataManager.GetDTGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_1);
				if ( dtGoods == null ) return;
				
				// A Once goods that is already recorded stops the goods choice without marking the
				// reward, so the Lua choice is still open.
				if ( dtGoods.Once && IsBuyRecordedGoods(dtGoods.ID) == true ) return;
				
				RequestPushGoodsReward(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_1, 1);
			}
			else
			{
				// 루아 보상.
				Lua += Config.ACQUIRE_HARD_STROY_REWARD_LUA_1;
			}
			break;
			
		case 2:
			if ( isSelectGoods )
			{
				// 재료 보상.
				DTGoods dtGoods = DataManager.GetDTGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_2);
				if ( dtGoods == null ) return;
				
				if ( dtGoods.Once && IsBuyRecordedGoods(dtGoods.ID) == true ) return;
				
				RequestPushGoodsReward(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_2, 1);
			}
			else
			{
				// 루아 보상.
				Lua += Config.ACQUIRE_HARD_STROY_REWARD_LUA_2;
			}
			break;
			
		case 3:
			if ( isSelectGoods )
			{
				// 재료 보상.
				DTGoods dtGoods = DataManager.GetDTGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_3);
				if ( dtGoods == null ) return;
				
				if ( dtGoods.Once && IsBuyRecordedGoods(dtGoods.ID) == true ) return;
				
				RequestPushGoodsReward(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_3, 1);
			}
			else
			{
				// 루아 보상.
				Lua += Config.ACQUIRE_HARD_STROY_REWARD_LUA_3;
			}
			break;
			
		case 4:
			if ( isSelectGoods )
			{
				// 재료 보상.
				DTGoods dtGoods = DataManager.GetDTGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_4);
				if ( dtGoods == null ) return;
				
				if ( dtGoods.Once && IsBuyRecordedGoods(dtGoods.ID) == true ) return;
				
				RequestPushGoodsReward(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_4, 1);
			}
			else
			{
				// 루아 보상.
				Lua += Config.ACQUIRE_HARD_STROY_REWARD_LUA_4;
			}
			break;
			
		case 5:
			if ( isSelectGoods )
			{
				// 유닛 보상.
				DTGoods dtGoods = DataManager.GetDTGoods(Config.ACQUIRE_MAZE_REWARD_GOODS);
				if ( dtGoods == null ) return;
				
				if ( dtGoods.Once && IsBuyRecordedGoods(dtGoods.ID) == true ) return;
				
				RequestPushGoodsReward(Config.ACQUIRE_MAZE_REWARD_GOODS, 1);
			}
			else
			{
				// 루아 보상.
				Lua += Config.ACQUIRE_MAZE_REWARD_LUA;
			}
			break;
		}
			
		// Recording the number here is what makes CanReceiveClearHardStageSpeicalReward return
		// false from now on.
		_receiveClearHardStageSpecialRewardList.Add(rewardNum);
	}
	#endregion
	#region Stage/Dungeon
	/// <summary>
	/// Story stages are cleared by ordering: with a last cleared ID of 7, stage 7 is cleared and
	/// stage 8 is not. Grade None on a story stage returns false. Sub-stories ignore the grade and
	/// need every hard dungeon cleared. Ruin and maze stages always return false here.
	/// </summary>
	public bool IsClearStage(int stageID, eStageGrade stageGrade)
	{
		DTStage dtStage = DataManager.GetDTStage(stageID);
		if ( dtStage == null ) return false;
		
		switch ( dtStage.StageType )
		{
		case eStageType.Story:
			switch ( stageGrade )
			{
			case eStageGrade.Normal:
				if ( _clearLastStageID < stageID ) return false;
				return true;
				
			case eStageGrade.Hard:
				if ( _clearLastHardStageID < stageID ) return false;
				return true;
			}
			break;
			
		case eStageType.SubStory:
			{
				if ( _clearSubStoryStageInfoList.ContainsKey(stageID) == false ) return false;
				if ( _clearSubStoryStageInfoList[stageID].clearDungeonCount < dtStage.HardDungeonIDList.Length ) return false;
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A fully cleared stage counts all of its dungeons as cleared. Otherwise only the stage right
	/// after the last cleared one can be partly done: the dungeon at index i is cleared when i is
	/// below the dungeon count. Example: last 4, count 2, stage 5, dungeon index 1 is true and
	/// index 2 is false. An ID that is not in the stage's list is false.
	/// </summary>
	public bool IsClearStageDungeon(int stageID, int dungeonID, eStageGrade stageGrade)
	{
		DTStage dtStage = DataManager.GetDTStage(stageID);
		if ( dtStage == null ) return false;
		
		// 클리어된 스테이지면 던전도 클리어한걸로 간주한다.
		if ( IsClearStage(stageID, stageGrade) == true ) return true;
		
		switch ( dtStage.StageType )
		{
		case eStageType.Story:
			switch ( stageGrade )
			{
			case eStageGrade.Normal:
				{
					// 클리어한 스테이지면 전부 던전클리어 한걸로 간주한다.
					if ( stageID <= _clearLastStageID ) return true;
					
					// 일반던전 클리어는 다음을 목표로 하는 스테이지 던전클리어가 상위체크이다.
					//  * 다음스테이지는 Story 20 이전에는 1개만 열려있고 20이상은 2개가 열린다.
					if ( ClearLastStageID == stageID-1 )
					{
						// 유요한 던전ID 인지 체크.
						int checkIndex = -1;
						for ( int i = 0; i < dtStage.DungeonIDList.Length; ++i )
						{
							if ( dtStage.DungeonIDList[i] == dungeonID ) 
							{
								checkIndex = i;
								break;
							}
						}
						if ( checkIndex == -1 ) return false;
						
						//  * 던전 클리어 여부 체크.
						if ( checkIndex < ClearLastStageDungeonCount ) return true;
					}
				}
				break;
				
			case eStageGrade.Hard:
				{
					// 클리어한 스테이지면 전부 던전클리어 한걸로 간주한다.
					if ( stageID <= _clearLastHardStageID ) return true;
					
					// 일반던전 클리어는 다음을 목표로 하는 스테이지 던전클리어가 상위체크이다.
					//  * 다음스테이지는 Story 20 이전에는 1개만 열려있고 20이상은 2개가 열린다.
					if ( ClearLastHardStageID == stageID - 1 )
					{
						// 유요한 던전ID 인지 체크.
						int checkIndex = -1;
						for ( int i = 0; i < dtStage.HardDungeonIDList.Length; ++i )
						{
							if ( dtStage.HardDungeonIDList[i] == dungeonID ) 
							{
								checkIndex = i;
								break;
							}
						}
						if ( checkIndex == -1 ) return false;
						
						//  * 던전 클리어 여부 체크.
						if ( checkIndex < ClearLastHardStageDungeonCount ) return true;
					}	
				}
				break;
			}
			break;
			
		case eStageType.SubStory:
			{
				// Sub-stories that were never entered have no entry and so no cleared dungeons.
				if ( _clearSubStoryStageInfoList.ContainsKey(stageID) == false ) return false;

				// 유효한 던전ID 인지 체크.
				int checkIndex = -1;
				// Sub-story dungeons are always looked up in HardDungeonIDList, whatever grade is
				// passed.
				for ( int i = 0; i < dtStage.HardDungeonIDList.Length; ++i )
				{
					if ( dtStage.HardDungeonIDList[i] == dungeonID ) 
					{
						checkIndex = i;
						break;
					}
				}
				
				if ( checkIndex == -1 ) return false;
				
				// 클리어한 스테이지면 전부 던전클리어 한걸로 간주한다.
				if ( checkIndex < _clearSubStoryStageInfoList[stageID].clearDungeonCount ) return true;
			}
			break;
		}
		
		return false;
	}
	
	/// <summary>
	/// True only when the stage is cleared for that grade and its ID is not yet in the matching
	/// reward set; ruin and maze stages, and story stages with grade None, are false.
	/// </summary>
	public bool CanReceiveClearStageReward(int stageID, eStageGrade stageGrade)
	{
		DTStage dtStage = DataManager.GetDTStage(stageID);
		if ( dtStage == null ) return false;
		
		switch ( dtStage.StageType )
		{
		case eStageType.Story:
			{
				switch ( stageGrade )
				{
				case eStageGrade.Normal:
					if ( IsClearStage(stageID, stageGrade) == false ) return false;
					return !_receiveClearStageRewardList.Contains(stageID);
					
				case eStageGrade.Hard:
					if ( IsClearStage(stageID, stageGrade) == false ) return false;
					return !_receiveClearHardStageRewardList.Contains(stageID);
				}
			}
			break;
			
		case eStageType.SubStory:
			{
				if ( IsClearStage(stageID, stageGrade) == false ) return false;
				return !_receiveClearSubStoryStageRewardList.Contains(stageID);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the live set, not a copy, so callers that change it change this user; any grade
	/// other than Normal or Hard gives null.
	/// </summary>
	public HashSet<int> GetReceiveClearStageRewardList(eStageGrade stageGrade)
	{
		switch ( stageGrade )
		{
		case eStageGrade.Normal:
			return _receiveClearStageRewardList;
			
		case eStageGrade.Hard:
			return _receiveClearHardStageRewardList;
		}
		
		return null;
	}
	
	public HashSet<int> GetReceiveClearSubStoryStageRewardList() { return _receiveClearSubStoryStageRewardList; }
	
	public HashSet<int> GetReceiveClearHardStageSpecialRewardList() { return _receiveClearHardStageSpecialRewardList; }
	
	public HashSet<int> GetClearRuinInfoList() { return _clearRuinList; }
	
	public HashSet<int> GetClearMazeInfoList() { return _clearMazeList; }
	
	public Dictionary<int, ClearSubStoryStageInfo> GetClearSubStoryStageInfoList() { return _clearSubStoryStageInfoList; }
	#endregion
	#region Unit
	public List<Unit> GetUnitList() { return _unitList; }
	/// <summary>
	/// Linear search by table data ID; returns the first match, or null when the unit is not owned.
	/// </summary>
	public Unit GetUnit(int unitDataId) 
	{
		return _unitList.Find( (unit) => 
		{ 
			return unit.GetDataID() == unitDataId; 
		} );
	}
	#endregion
	#region SkillCard
	public List<SkillCard> GetSkillCardList() { return _skillCardList; }
	public SkillCard GetSkillCard(int skillCardDataId) 
	{
		return _skillCardList.Find( (card) => 
		{ 
			return card.GetDataID() == skillCardDataId;
		} );
	}
	#endregion
	#region Gear
	public List<Gear> GetGearList() { return _gearList; }

	/// <summary>
	/// Looks up one gear instance by its unique long ID; GetGearByDataId below matches on table ID
	/// instead and returns the first of possibly several copies.
	/// </summary>
	public Gear GetGear(long gearId) 
	{
		return _gearList.Find( (gear) =>
		{ 
			return gear.GetID() == gearId;
		} );
	}
	public Gear GetGearByDataId(int gearDataId) 
	{
		return _gearList.Find( (gear) =>
		{ 
			return gear.GetDataID() == gearDataId;
		} );
	}

	#endregion
	#region Item
	public List<Item> GetItemList() { return _itemList; }
	public Item GetItem(int dataId) 
	{
		return _itemList.Find( (param) =>
		{
			return param.GetDataID() == dataId;
		} ); 
	}

	/// <summary>
	/// Returns 0 for an item that is not owned instead of null.
	/// </summary>
	public int GetItemCount(int dataId)
	{
		Item item = GetItem(dataId);
		if (item == null)
		{
			return 0;
		}

		return item.GetCount();
	}
	#endregion

	#region Formation
	public Formation GetFormation() { return _formation; }
	#endregion

	#region Recorded Goods
	public List<int> GetBuyRecordedGoodsList() { return _buyRecordedGoodsList; }
	#endregion

	#region UseCombo
	public List<int> GetUseComboList() { return _useComboList; }
	#endregion

	#region Achievement
	public Achievement GetAchievement() { return _achievement; }
	#endregion

	#region CardBook
	public CardBook GetCardBook() { return _cardBook; }
	#endregion
	
	/// <summary>
	/// Refuses a data ID that is already owned, then appends the unit and re-sorts the list by
	/// table ID. It does not enqueue into _acquireNewUnitList; the goods and story-clear paths do
	/// that themselves after calling here.
	/// </summary>
	public void RequestAcquireUnit(int unitDataId, bool isNew = false)
	{
		if ( GetUnit(unitDataId) != null )
		{
			Log.Error(LogModule.Unit, "User::RequestAcquireUnit Error : Already AcquireUnit : {0}", unitDataId);
			return;
		}
		
		Unit unit = new Unit(unitDataId);
		_unitList.Add(unit);
		_unitList.Sort(SortUnit);
		
		if ( isNew )
		{
			// 업적 이벤트 체크 : 신규 유닛 획득.
			_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Unit_New) );
			
			_isAcquireNewUnit = true;
			
			// 얻은 유닛 UI 띄우기.
			SSingleton<EventManager>.Inst.ExecUIEventHandler( new UIEvent(UIEventCmd.AcquireUnit) );
		}
	}
	
	/// <summary>
	/// Returns 0 when the queue is empty, so 0 means no pending new unit.
	/// </summary>
	public int DequeueAcquireNewUnit()
	{
		if ( _acquireNewUnitList.Count <= 0 ) return 0;
		return _acquireNewUnitList.Dequeue();
	}
	
	/// <summary>
	/// Pending lists read by the UI: card IDs from five-card packages, cards first obtained at
	/// level 1, unit IDs waiting for a popup, and instance IDs of new gear. Each is emptied by its
	/// own Clear method or Dequeue.
	/// </summary>
	List<int> _acquirePackageCardList = new List<int>();
	List<int> _acquireNewCardList = new List<int>();
	Queue<int> _acquireNewUnitList = new Queue<int>();
	List<long> _acquireNewGearList = new List<long>();
	
	public List<int> GetAcquireNewCardList() { return _acquireNewCardList; }
	
	public void ClearAcquireNewCardList()
	{
		_acquireNewCardList.Clear();
	}
	
	public List<long> GetAcquireNewGearList() { return _acquireNewGearList; }
	
	public void ClearAcquireNewGearList()
	{
		_acquireNewGearList.Clear();
	}
	
	public List<int> GetAcquirePakageCardList() { return _acquirePackageCardList; }
	
	public void ClearAcquirePakageCardList()
	{
		_acquirePackageCardList.Clear();
	}
	
	/// <summary>
	/// Comparison for List.Sort that orders units by their table row ID, ascending.
	/// </summary>
	public int SortUnit(Unit lhs, Unit rhs)
	{
		if ( lhs.GetDTUnit().ID < rhs.GetDTUnit().ID ) return -1;
		if ( lhs.GetDTUnit().ID > rhs.GetDTUnit().ID ) return 1;
		return 0;
	}
	
	/// <summary>
	/// Set by the acquire methods when isNew is true and cleared only by the matching Reset call,
	/// so the UI can show a marker until it is acknowledged.
	/// </summary>
	bool _isAcquireNewUnit = false;
	public bool IsAcquireNewUnit() { return _isAcquireNewUnit; }
	public void ResetAcquireNewUnit() { _isAcquireNewUnit = false; }
	
	bool _isAcquireNewCard = false;
	public bool IsAcquireNewCard() { return _isAcquireNewCard; }
	public void ResetAcquireNewCard() { _isAcquireNewCard = false; }
	
	bool _isAcquireNewGear = false;
	public bool IsAcquireNewGear() { return _isAcquireNewGear; }
	public void ResetAcquireNewGear() { _isAcquireNewGear = false; }
	

	
	// 변경될 Rank가 높은 카드가 존재하면 리턴한다.
	public int GetAcquireSkillCardDataId(int originSkillCardDataId)
	{
		// 원본 스킬카드 데이터
		DTSkillCard originDtSkillCard = DataManager.GetDTSkillCard(originSkillCardDataId);
		if ( originDtSkillCard == null )
		{
			Log.Debug(LogModule.SkillCard, "User::GetAcquireSkillCardDataId : Invalid SkillCardDataID:{0}", originSkillCardDataId);
			return originSkillCardDataId;
		}
		
		if ( originDtSkillCard.AwakeCardID <= 0 ) return originSkillCardDataId;
		
		// 유효한 카드
		if ( GetSkillCard(originDtSkillCard.AwakeCardID) != null ) return originDtSkillCard.AwakeCardID;
		
		return originSkillCardDataId;
	}
	
	/// <summary>
	/// Cards stack by data ID after the awake redirect: a new card is created and levelled up by
	/// count - 1, an owned card gains count levels. With isNew, achievement, card book and UI
	/// events fire, and the card book is given the original ID, not the redirected one.
	/// </summary>
	public void RequestAcquireSkillCard(int skillCardDataId, int count = 1, bool isNew = false)
	{
		// 같은 아이디의 카드를 중복획득하지 않도록 한다.
		// 중복해서 획득했으면 기존의 스킬카드에 수량을 더해줘서(Level증가) 처리한다.
		int acquireSkillCardDataId = GetAcquireSkillCardDataId(skillCardDataId);
		Log.Debug(LogModule.SkillCard, "User::RequestAcquireSkillCard : AcquireCard Origin:{0} Acquire:{1} Count:{2}", skillCardDataId, acquireSkillCardDataId, count);
		
		SkillCard skillCard = GetSkillCard(acquireSkillCardDataId);
		if ( skillCard == null )
		{
			skillCard = new SkillCard(acquireSkillCardDataId);
			_skillCardList.Add(skillCard);
			// A new card already stands for one copy, so count 3 adds only 2 levels on top of its
			// starting level.
			if ( 1 < count ) skillCard.AddLevel(count-1);
			
			if ( isNew ) 
			{
				// 업적 이벤트 체크 : 처음 획득한 신규 카드.
				_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Card_New) );
			}
		}
		else
		{
			skillCard.AddLevel(count);
			
			if ( isNew )
			{
				// 업적 이벤트 체크 : 획득한 카드 레벨 합산.
				_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Card_Lv) );
				_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Card_Lv_Sum) );
			}
		}
		
		if ( isNew ) 
		{
			// 카드 도감 체크.
			_cardBook.AcquireCardEventHandler(skillCardDataId);

			_isAcquireNewCard = true;

			// Only a card still at level 1 after this grant joins the new-card list; a stack of
			// several copies or a level-up of an owned card does not.
			if ( skillCard.GetLevel() == 1 ) _acquireNewCardList.Add(acquireSkillCardDataId);

			// 얻은 카드 UI 띄우기.
			SSingleton<EventManager>.Inst.ExecUIEventHandler( new UIEvent(UIEventCmd.AcquireCard) );
		}
	}
	
	/// <summary>
	/// Removes by reference, so it has to be the same SkillCard object held in the list.
	/// </summary>
	public void RequestRemoveSkillCard(SkillCard skillCard)
	{
		_skillCardList.Remove(skillCard);
	}
	
	/// <summary>
	/// Capacity minus owned gear. Example: level 12 with 5 added slots gives 5 + 30 + 12 / 5 = 37
	/// slots, and 35 owned gear leaves 2 spare.
	/// </summary>
	public int GetSpareGearInventorySlotCount()
	{
		return GetGearInventorySlotCount() - _gearList.Count;
	}
	
	public int GetGearInventorySlotCount() { return GetMaxGearInvenSlot( _addGearSlotCount, _level ); }
	
	public int GetAddGearInvenSlotCount() { return _addGearSlotCount; }
	
	/// <summary>
	/// Refused when no slot is spare. A new instance ID is one more than the last gear in the list,
	/// or 10001 for an empty list; for example IDs 10001, 10002 and 10005 give 10006 next. Because
	/// only the last entry is read, removing the last gear lets its ID be issued again.
	/// </summary>
	public void RequestAcquireGear(int dataId, bool isNew = false)
	{
		Log.Debug(LogModule.Gear, "User::RequestAcquireGear : AcquireGear:{0}", dataId);
		
		if ( GetSpareGearInventorySlotCount() <= 0 )
		{
			Log.Error(LogModule.Gear, "User::RequestAcquireGear Error : Gear Inven Full AcquireGear:{0}", dataId);
			return;
		}
		
		long checkId = 10000;
		if ( 0 < _gearList.Count ) checkId = _gearList[_gearList.Count-1].GetID();
		
		Gear gear = new Gear(checkId+1, dataId);
		// Stats are rolled right after creation, before the gear is added to the inventory.
		gear.RequestInitGearStat();
		
		_gearList.Add(gear);
		
		if ( isNew )
		{
			// 업적 이벤트 체크 : 신규 장비 획득.
			_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Gear_New) );
			
			_isAcquireNewGear = true;
			_acquireNewGearList.Add(gear.GetID());
			
			// 얻은 장비 UI 띄우기.
			SSingleton<EventManager>.Inst.ExecUIEventHandler( new UIEvent(UIEventCmd.AcquireGear) );
		}
	}
	
	/// <summary>
	/// Two passes: every ID is first checked to exist and not be equipped, so one bad entry sells
	/// nothing; only then is each gear removed and its SellPrice added to gold. An empty list
	/// returns false.
	/// </summary>
	public bool RequestGearSell(System.Collections.Generic.List<long> gearIdList)
	{
		Log.Debug(LogModule.Gear, "User::RequestGearSell");
		
		if ( gearIdList.Count <= 0) return false;
		
		// Check
		for ( int i = 0; i < gearIdList.Count; ++i )
		{
			Gear gear = GetGear(gearIdList[i]);
			if ( gear == null )
			{
				Log.Error(LogModule.Gear, "User::RequestGearSell Error : Invalid GearId : {0}", gearIdList[i]);
				return false;
			}
			
			if ( 0 < gear.GetEquipUnitDataId() )
			{
				Log.Error(LogModule.Gear, "User::RequestGearSell Error : Invalid GearId EquipUnit : {0}", gearIdList[i]);
				return false;
			}
		}
		
		for ( int i = 0; i < gearIdList.Count; ++i )
		{
			Gear gear = GetGear(gearIdList[i]);
			DTGear dtGear = gear.GetDTGear();
			
			RemoveGear(gearIdList[i]);
			
			Gold += dtGear.SellPrice;
		}
		
		return true;
	}

	/// <summary>
	/// Validates every gear and sums the gold cost in a first pass, then refuses the whole batch if
	/// gold is short. Example: three gears costing 100 each with 250 gold removes nothing. On
	/// success each gear is removed, its five essence yields from the table keyed by rank,
	/// attribute and enchant count are added, and the gold is paid once at the end.
	/// </summary>
	public bool RequestGearDisassemble(System.Collections.Generic.List<long> gearIdList)
	{
		Log.Debug(LogModule.Gear, "Gear::RequestGearDisassemble");

		if (gearIdList.Count <= 0)
		{
			return false;
		}

		// Check.
		int allNeedGold = 0;

		for (int i = 0; i < gearIdList.Count; i++)
		{
			// Gear 정보 얻기.
			Gear gear = GetGear(gearIdList[i]);
			if (gear == null)
			{
				Log.Error(LogModule.Gear, "User::RequestGearDisassemble Error : Invalid GearId : {0}", gearIdList[i]);
				return false;
			}

			// 유닛에 착용된 장비?
			if (0 < gear.GetEquipUnitDataId())
			{
				Log.Error(LogModule.Gear, "User::RequestGearDisassemble Error : Invalid GearId EquipUnit: {0}", gearIdList[i]);
				return false;
			}

			// Gear 데이터.
			DTGear dtGear = gear.GetDTGear();
			if (dtGear == null)
			{
				return false;
			}

			// 요구 비용 체크.
			DTGearDisassemble dtGearDisassemble = DataManager.GetDTGearDisassemble(dtGear.Rank, dtGear.Attribute, gear.GetEnchantCount());
			if (dtGearDisassemble == null)
			{
				Log.Error(LogModule.Gear, "User::RequestGearDisassemble Error : Invalid dtGearDisassemble");
				return false;
			}

			allNeedGold += dtGearDisassemble.NeedGold;
		}

		// 비용 부족 체크.
		if (Gold < allNeedGold)
		{
			Log.Error(LogModule.Gear, "User::RequestGearDisassemble Error : Not Enough Gold");
			return false;
		}

		// 분해 처리
		for (int i = 0; i < gearIdList.Count; i++)
		{
			Gear gear = GetGear(gearIdList[i]);
			DTGear dtGear = gear.GetDTGear();
			// The table row is fetched again because the first pass kept only the cost total.
			DTGearDisassemble dtGearDisassemble = DataManager.GetDTGearDisassemble(dtGear.Rank, dtGear.Attribute, gear.GetEnchantCount());
			
			RemoveGear(gearIdList[i]);

			EssenceFire += dtGearDisassemble.AcquireFireEssence;
			EssenceWater += dtGearDisassemble.AcquireWaterEssence;
			EssenceWood += dtGearDisassemble.AcquireWoodEssence;
			EssenceMetal += dtGearDisassemble.AcquireMetalEssence;
			EssenceEarth += dtGearDisassemble.AcquireEarthEssence;
		}

		// Gold is lowered through the property, which plays no gain sound when the value drops.
		Gold -= allNeedGold;
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearDestory");

		// A single achievement event carries the number of gears taken apart.
		GetAchievement().AchievementEventHandler( new AchievementEventInfo(eAchievementType.Gear_Disassemble, gearIdList.Count) );

		return true;
	}
		
	/// <summary>
	/// Items stack by data ID: an owned item just gains count. A new stack gets one more than the
	/// last item's instance ID, or 10001 when none is owned. Potions and UnitEXP items also raise
	/// collection achievements scaled by count.
	/// </summary>
	public void RequestAcquireItem(int dataId, int count)
	{
		Item item = GetItem(dataId);
		if ( item == null )
		{
			long checkId = 10000;
			if ( 0 < _itemList.Count ) checkId = _itemList[_itemList.Count-1].GetID();
			
			item = new Item(checkId+1, dataId, count);
			_itemList.Add(item);
		}
		else
		{
			item.AddItemCount(count);
		}
		
		// 업적 이벤트 체크.
		switch ( item.GetDTItem().ItemType )
		{
		case eItemType.HealPotion:
		case eItemType.CurePotion:
		case eItemType.RevivePotion:
		case eItemType.StaminaPotion:
			_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Potion_Get, count) );
			break;
			
		case eItemType.UnitEXP:
			_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Statue_Get, count) );
			break;
		}
	}
	
	/// <summary>
	/// Subtracts count and drops the stack once it reaches zero or below; an item that is not owned
	/// is ignored.
	/// </summary>
	public void RequestRemoveItem(int dataId, int count = 1)
	{
		Item item = GetItem(dataId);
		if ( item == null ) return;
		
		item.AddItemCount(-count);
		if ( item.GetCount() <= 0 )
		{
			_itemList.Remove(item);
		}
	}
	
	// 가챠 카드 구매
	public int GetAcquiableGatchaLeftCount()
	{
		int getAcquiableCount = 0;
		Dictionary<int, DTSkillCard> skillCardList = DataManager.GetDTSkillCardList();
		foreach ( System.Collections.Generic.KeyValuePair<int, DTSkillCard> pair in skillCardList )
		{
			if ( pair.Value.IsGatchaCard == false ) continue;
            
			int acquirableCount = 0;
			int skillCardLevel = 0;
            
			int checkSkillCardDataId = GetAcquireSkillCardDataId(pair.Value.ID);
            
			SkillCard skillCard = GetSkillCard(checkSkillCardDataId);
			if ( skillCard != null )
			{
				if ( skillCard.IsMaxLevel() ) continue;
				skillCardLevel = skillCard.GetLevel();
			}
            
			acquirableCount = SkillCard.MAX_SKILL_CARD_LEVEL - skillCardLevel;
            
			getAcquiableCount += acquirableCount;
		}
		
		return getAcquiableCount;
	}
	
	/// <summary>
	/// Lua gacha types are checked against Lua and gold types against gold; any other type, or a
	/// missing table row, is false.
	/// </summary>
	public bool CheckGatchaCost(eGatchaType gatchaType)
	{
		// Gatcha Inform
		DTGatcha dtGatcha = DataManager.GetDTGatcha(gatchaType);
		if ( dtGatcha == null )
		{
			Log.Error(LogModule.Shop, "User::CheckGatchaCost Error : Invalid GatchaType:{0}", gatchaType.ToString());
			return false;
		}
		
		switch ( dtGatcha.Type )
		{
		case eGatchaType.Gatcha_Lua:
		case eGatchaType.Gatcha_Lua10:
			if ( Lua < dtGatcha.GatchaCostValue )
			{
				Log.Debug(LogModule.Shop, "User::::CheckGatchaCost Fail : Not Enough Lua");
				return false;
			}
			
			break;
			
		case eGatchaType.Gatcha_Gold:
		case eGatchaType.Gatcha_Gold10:
			if ( Gold < dtGatcha.GatchaCostValue )
			{
				Log.Debug(LogModule.Shop, "User::::CheckGatchaCost Fail : Not Enough Gold");
				return false;
			}
			break;
			
		default:
			Log.Error(LogModule.Shop, "User::CheckGatchaCost Error : Invalid GatchaType2:{0}", gatchaType.ToString());
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Runs the cost check, builds rank pools of gacha cards with their remaining levels, refuses
	/// if fewer levels remain than cards to draw, makes an optional fixed-rank draw, then rolls the
	/// rest. Currency is taken only after every draw succeeds, and the cards are granted last with
	/// isNew true. acquireCardList is the output; it may hold partial draws when the method returns
	/// false.
	/// </summary>
	public bool RequestBuyGatcha(eGatchaType gatchaType, ref List<int> acquireCardList)
	{
		// Gatcha Inform
		DTGatcha dtGatcha = DataManager.GetDTGatcha(gatchaType);
		if ( dtGatcha == null )
		{
			Log.Error(LogModule.Shop, "User::RequestBuyGatcha Error : Invalid GatchaType:{0}", gatchaType.ToString());
			return false;
		}
		
		switch ( dtGatcha.Type )
		{
		case eGatchaType.Gatcha_Lua:
		case eGatchaType.Gatcha_Lua10:
			if ( Lua < dtGatcha.GatchaCostValue )
			{
				Log.Debug(LogModule.Shop, "User::::RequestBuyGatcha Fail : Not Enough Lua");
				return false;
			}
			break;
			
		case eGatchaType.Gatcha_Gold:
		case eGatchaType.Gatcha_Gold10:
			if ( Gold < dtGatcha.GatchaCostValue )
			{
				Log.Debug(LogModule.Shop, "User::::RequestBuyGatcha Fail : Not Enough Gold");
				return false;
			}
			break;
			
		default:
			Log.Error(LogModule.Shop, "User::RequestBuyGatcha Error : Invalid GatchaType2:{0}", gatchaType.ToString());
			return false;
		}

		// 도박을 시작한다.

		// 획득 가능한 카드의 종류별 리스트.
		List<GatchaCardInfo> normalCardList = new List<GatchaCardInfo>();
		normalCardList.Clear();
		List<GatchaCardInfo> specialCardList = new List<GatchaCardInfo>();
		specialCardList.Clear();
		List<GatchaCardInfo> rareCardList = new List<GatchaCardInfo>();
		rareCardList.Clear();

		// 획득 가능 카드 전체리스트.
		int acquirableTotalCount = 0;

		Dictionary<int, DTSkillCard> skillCardList = DataManager.GetDTSkillCardList();
		
		foreach ( System.Collections.Generic.KeyValuePair<int, DTSkillCard> pair in skillCardList )
		{
			if ( pair.Value.IsGatchaCard == false ) continue;

			int acquirableCount = 0;
			int skillCardLevel = 0;

			// Capacity is measured on the awake-redirected card, but the pool keeps the original
			// ID, which RequestAcquireSkillCard redirects again when it grants the card.
			int checkSkillCardDataId = GetAcquireSkillCardDataId(pair.Value.ID);

			SkillCard skillCard = GetSkillCard(checkSkillCardDataId);
			if ( skillCard != null )
			{
				if ( skillCard.IsMaxLevel() ) continue;
				skillCardLevel = skillCard.GetLevel();
			}

			acquirableCount = SkillCard.MAX_SKILL_CARD_LEVEL - skillCardLevel;
			acquirableTotalCount += acquirableCount;

			GatchaCardInfo gatchaCardInfo = new GatchaCardInfo();
			gatchaCardInfo.cardDataId		= pair.Value.ID;
			gatchaCardInfo.acquirableCount	= acquirableCount;

			switch ( pair.Value.CardRankType )
			{
			case eRank.Normal:	normalCardList.Add(gatchaCardInfo);		break;
			case eRank.Special:	specialCardList.Add(gatchaCardInfo);	break;
			case eRank.Rare:	rareCardList.Add(gatchaCardInfo);		break;
			}
		}

		// The caller's list is emptied so it ends up holding only this purchase's draws.
		acquireCardList.Clear();

		// 획득 카드 갯수.
		int gatchaCount = dtGatcha.GatchaCount;
		
		// 획득 카드 체크.
		if ( acquirableTotalCount < gatchaCount ) 
		{
			Log.Error(LogModule.Shop, "User::RequestBuyGatcha Error : NotEnought GatchaCount - GatchaCount:{0} AcquirableTotalCount:{1}", gatchaCount, acquirableTotalCount);
			return false;
		}
		
		// 카드 확률에 관계없이 강제 등급체크.
		if ( dtGatcha.FixCardRank != eGatchaRankType.None )
		{
			// The guaranteed card takes one of the draws. If the chosen rank's pool is empty,
			// gatchaCount is left as is and every draw goes through the rate loop.
			switch ( dtGatcha.FixCardRank )
			{
			case eGatchaRankType.Normal:
				if ( 0 < normalCardList.Count )
				{
					int checkIndex = UnityEngine.Random.Range(0, normalCardList.Count );
					acquireCardList.Add( normalCardList[checkIndex].cardDataId );
					normalCardList[checkIndex].acquirableCount--;

					// 획득  스킬 개수감소.
					gatchaCount--;
				}
				break;
				
			case eGatchaRankType.Special:
				if ( 0 < specialCardList.Count )
				{
					int checkIndex = UnityEngine.Random.Range(0, specialCardList.Count );
					acquireCardList.Add( specialCardList[checkIndex].cardDataId );
					specialCardList[checkIndex].acquirableCount--;
					
					// 획득  스킬 개수감소.
					gatchaCount--;
				}
				break;
				
			case eGatchaRankType.Rare:
				if ( 0 < rareCardList.Count )
				{
					int checkIndex = UnityEngine.Random.Range(0, rareCardList.Count );
					acquireCardList.Add( rareCardList[checkIndex].cardDataId );
					rareCardList[checkIndex].acquirableCount--;
					
					// 획득  스킬 개수감소.
					gatchaCount--;
				}
				break;
				
			default:
				Log.Error(LogModule.Shop, "User::RequestBuyGatcha Error : Invalid GatchaRankType GatchaType:{0} GatchaRankType:{1}", gatchaType.ToString(), dtGatcha.FixCardRank.ToString());
				return false;
			}
		}
		
		// 확률체크.
		int normalRate = (int)( dtGatcha.NormalRate * 10000.0f );
		int specialRate = (int)( dtGatcha.SpecialRate * 10000.0f );
		int rareRate = (int)( dtGatcha.RareRate * 10000.0f );
		
		for ( int i = 0; i < gatchaCount; ++i )
		{
			// The int overload of Range excludes the upper bound, so rolls run from 0 to 10000
			// inclusive.
			int getRate = UnityEngine.Random.Range(0, 10001);
			
			// 모든 카드를 획득한 경우 리스트에서 삭제하기.
			normalCardList.RemoveAll( (cardInfo) => { return cardInfo.acquirableCount <= 0; } );
			specialCardList.RemoveAll( (cardInfo) => { return cardInfo.acquirableCount <= 0; } );
			rareCardList.RemoveAll( (cardInfo) => { return cardInfo.acquirableCount <= 0; } );
			
			// Rare Card 체크.
			if ( 0 < rareCardList.Count )
			{
				// && binds tighter than ||: rare is taken on a roll within its rate, or whenever
				// the special and normal pools are both empty.
				if ( getRate <= rareRate || 
				    0 == specialCardList.Count && 0 == normalCardList.Count )
				{
					int checkIndex = UnityEngine.Random.Range(0, rareCardList.Count );
					acquireCardList.Add( rareCardList[checkIndex].cardDataId );
					rareCardList[checkIndex].acquirableCount--;
					continue;
				}
			}
			
			getRate -= rareRate;
			
			// Special Card 체크.  (Rare에서 등록실패한 유저적용 추가 안전코드.)
			if ( 0 < specialCardList.Count )
			{
				// Special is also forced when no normal card remains, so an empty normal pool
				// never ends the loop while special cards remain.
				if ( getRate <= specialRate ||
				    0 == normalCardList.Count )
				{
					int checkIndex = UnityEngine.Random.Range(0, specialCardList.Count );
					acquireCardList.Add( specialCardList[checkIndex].cardDataId );
					specialCardList[checkIndex].acquirableCount--;
					continue;
				}
			}
			
			getRate -= specialRate;
			
			// Normal Card 체크.
			if ( 0 < normalCardList.Count )
			{
				int checkIndex = UnityEngine.Random.Range(0, normalCardList.Count );
				acquireCardList.Add( normalCardList[checkIndex].cardDataId );
				normalCardList[checkIndex].acquirableCount--;
			}
			else
			{
				// Reached only when no normal card remains and the rare and special branches did
				// not take this draw.
				Log.Error(LogModule.Shop, "User::RequestBuyGatcha Error : Invalid Logic");
				return false;
			}
		}
		
		// Payment comes after the draws, so a failed draw costs nothing.
		switch ( dtGatcha.Type )
		{
		case eGatchaType.Gatcha_Lua:
		case eGatchaType.Gatcha_Lua10:
			Lua -= dtGatcha.GatchaCostValue;			
			break;
			
		case eGatchaType.Gatcha_Gold:
		case eGatchaType.Gatcha_Gold10:
			Gold -= dtGatcha.GatchaCostValue;
			break;
			
		default:
			Log.Error(LogModule.Shop, "User::RequestBuyGatcha Error : Invalid GatchaType3:{0}", gatchaType.ToString());
			return false;
		}

		// 스킬카드 획득.
		for ( int i = 0; i < acquireCardList.Count; ++i )
		{
			// Each drawn card is granted with isNew true, so achievement, card book and UI events
			// fire for every card.
			RequestAcquireSkillCard( acquireCardList[i], 1, true );
		}
		
		_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Gacha_Sum) );
		
		return true;
	}
	
	/// <summary>
	/// Removes the first gear with that instance ID; an unknown ID does nothing.
	/// </summary>
	public void RemoveGear(long id)
	{
		for ( int i = 0; i < _gearList.Count; ++i )
		{
			if ( _gearList[i].GetID() == id )
			{
				_gearList.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// The combo is stored once, but the achievement event fires on every call, repeats included.
	/// </summary>
	public void AddUseCombo(int comboId )
	{
		if ( _useComboList.Contains(comboId) == false )
		{
			_useComboList.Add(comboId);	
		}
		
		// 업적 이벤트 체크 : 찾은 조합.
		GetAchievement().AchievementEventHandler( new AchievementEventInfo(eAchievementType.Find_Combo, comboId) );
	}
	
	public bool IsBuyRecordedGoods(int goodsDataId)
	{
		return _buyRecordedGoodsList.Contains(goodsDataId);
	}

	/// <summary>
	/// Returns the first failure found, in this order: missing goods, quantity, gold, Lua, more
	/// than one cost kind, already bought, not in use. Only potion and statue goods accept buyCount
	/// above 1, and costs are multiplied by it: CostGold 200 times 3 with 500 gold gives
	/// NotEnoughGold. A goods may carry only one of the gold, Lua or KR costs.
	/// </summary>
	public eCheckBuyGoods CheckBuyGoods(int goodsDataId, int buyCount = 1)
	{
		DTGoods dtGoods = DataManager.GetDTGoods(goodsDataId);
		if (dtGoods == null)
		{
			Log.Error(LogModule.Shop, "User::CheckBuyGoods Error : Invalid GoodsDataID:{0} ", goodsDataId);
			return eCheckBuyGoods.EtcError;
		}

		switch (dtGoods.GoodsType)
		{
		case eGoodsType.Potion:
		case eGoodsType.Statue:
			break;

		default:
			if (1 < buyCount)
			{
				Log.Error(LogModule.Shop, "User::CheckBuyGoods Error : Invalid Request:{0} ", goodsDataId);
				return eCheckBuyGoods.EtcError;
			}

			break;
		}

		int canBuyCostKindCount = 0;

		// Check Cost - Gold
		if (0 < dtGoods.CostGold)
		{
			canBuyCostKindCount++;

			if (Gold < dtGoods.CostGold * buyCount)
			{
				Log.Debug(LogModule.Shop, "User::CheckBuyGoods Fail : Not Enough Money GoodsDataID:{0}", goodsDataId);
				return eCheckBuyGoods.NotEnoughGold;
			}
		}

		// Check Cost - Lua
		if (0 < dtGoods.CostLua)
		{
			canBuyCostKindCount++;

			if (Lua < dtGoods.CostLua * buyCount)
			{
				Log.Debug(LogModule.Shop, "User::CheckBuyGoods Fail : Not Enough Lua GoodsDataID:{0}", goodsDataId);
				return eCheckBuyGoods.NotEnoughLua;
			}
		}

		// Check Cost - KR
		if (0 < dtGoods.CostKR)
		{
			// A KR cost is only counted toward the single-cost rule; no balance here is checked
			// for it.
			canBuyCostKindCount++;
		}

		// Single Cost System.
		if (1 < canBuyCostKindCount)
		{
			Log.Error(LogModule.Shop, "User::CheckBuyGoods Error : Invalid Cost Count , GoodsDataID:{0} CostCount:{1}", goodsDataId, canBuyCostKindCount);
			return eCheckBuyGoods.EtcError;
		}

		// Buy Once.
		if (dtGoods.Once && IsBuyRecordedGoods(goodsDataId) == true)
		{
			Log.Debug(LogModule.Shop, "User::CheckBuyGoods Fail : Buy Recorded GoodsDataID:{0}", goodsDataId);
			return eCheckBuyGoods.EtcError;
		}

		// Check Use State.
		if (!dtGoods.Use)
		{
			Log.Error(LogModule.Shop, "User::CheckBuyGoods Error : Not Use GoodsDataID:{0}", goodsDataId);
			return eCheckBuyGoods.EtcError;
		}

		return eCheckBuyGoods.None;
	}

	/// <summary>
	/// Checks the goods, hands in-app goods to InAppManager and returns false without granting
	/// anything, otherwise pays the gold or Lua cost times buyCount and grants the package through
	/// RequestPushGoodsReward.
	/// </summary>
	public bool RequestBuyGoods(int goodsDataId, int buyCount = 1)
	{
		Log.Debug(LogModule.Shop, "User::RequestBuyGoods : GoodsDataID:{0}", goodsDataId);

		// Check.
		DTGoods dtGoods = DataManager.GetDTGoods(goodsDataId);
		if (dtGoods == null)
		{
			Log.Error(LogModule.Shop, "User::RequestBuyGoods Error : Invalid GoodsDataID:{0} ", goodsDataId);
			return false;
		}

		if (CheckBuyGoods(goodsDataId) != eCheckBuyGoods.None)
		{
			Log.Debug(LogModule.Shop, "User::RequestBuyGoods Fail : Check Fail GoodsDataID:{0}", goodsDataId);
			return false;
		}

		// Buy InApp First !
		if (dtGoods.IsInAppGoods())
		{
			// 인앱상품 구매.
			SBehaviourSingleton<InAppManager>.Inst.BuyProductID(dtGoods.GoogleID);
			return false;
		}

		// Spend Monay
		if (0 < dtGoods.CostGold)
		{
			// Balances are checked again right before spending, since the earlier check is made
			// with the default count of 1.
			if (Gold < dtGoods.CostGold * buyCount)
			{
				return false;
			}

			Gold -= dtGoods.CostGold * buyCount;
		}

		if (0 < dtGoods.CostLua)
		{
			if (Lua < dtGoods.CostLua * buyCount)
			{
				return false;
			}

			Lua -= dtGoods.CostLua * buyCount;
		}

		// Acuqire Reward Prduct or Potion.
		RequestPushGoodsReward(goodsDataId, buyCount);


		return true;
	}

	/// <summary>
	/// Grants every reward kind a goods row carries: first gear slots, then units, cards, items,
	/// gold and Lua. For each list, a first element above 0 marks the list as present. Only items
	/// are multiplied by buyCount. Once goods are recorded, then a BuyGoods UI event fires and the
	/// save file is written; both also happen for hard-stage special rewards.
	/// </summary>
	public void RequestPushGoodsReward(int goodsDataId, int buyCount)
	{
		Log.Debug(LogModule.Shop, "User::RequestPushGoodsReward : GoodsDataID:{0} BuyCount:{1}", goodsDataId, buyCount);

		DTGoods dtGoods = DataManager.GetDTGoods(goodsDataId);
		if (dtGoods == null)
		{
			Log.Error(LogModule.Shop, "User::RequestPushGoodsReward Error : Invalid GoodsDataID:{0} ", goodsDataId);
			return;
		}

		// 장비슬롯 증가.
		if (0 < dtGoods.RewardOpenInvenSlot)
		{
			Log.Debug(LogModule.Shop, "User::RequestPushGoodsReward : Add Gear Slot : {0}", dtGoods.RewardOpenInvenSlot);

			_addGearSlotCount += dtGoods.RewardOpenInvenSlot;
		}

		// 유닛 획득.
		if (0 < dtGoods.RewardUnitList[0])
		{
			for (int i = 0; i < dtGoods.RewardUnitList.Length; i++)
			{
				Log.Debug(LogModule.Shop, "User::RequestPushGoodsReward : Acquire Unit UnitDataID: {0}", dtGoods.RewardUnitList[i]);

				// 이미 획득한 유닛의 경우 대체해줄 방법이 없다.
				if (GetUnit(dtGoods.RewardUnitList[i]) != null)
				{
					Log.Error(LogModule.Shop, "User::RequestPushGoodsReward : Pass Acquire , Already Acquire Unit UnitDataID: {0}", dtGoods.RewardUnitList[i]);
					continue;
				}

				RequestAcquireUnit(dtGoods.RewardUnitList[i], true);
				
				// Queued for the popup after RequestAcquireUnit, which does not queue units
				// itself.
				_acquireNewUnitList.Enqueue(dtGoods.RewardUnitList[i]);
			}
		}

		// 스킬카드 획득.
		if (0 < dtGoods.RewardCardList[0] && 0 < dtGoods.RewardCardLevel)
		{
			for (int i = 0; i < dtGoods.RewardCardList.Length; i++)
			{
				Log.Debug(LogModule.Shop, "User::RequestPushGoodsReward : Acquire Card CardDataID: {0}", dtGoods.RewardCardList[i]);
				// Each card is granted RewardCardLevel copies at once, so a package card may
				// arrive above level 1.
				RequestAcquireSkillCard(dtGoods.RewardCardList[i], dtGoods.RewardCardLevel, true);
				
				// A five-card goods is the case recorded in the package list for its own UI.
				if ( dtGoods.RewardCardList.Length == 5 ) _acquirePackageCardList.Add(dtGoods.RewardCardList[i]);
			}
		}

		// 아이템 획득.
		if (0 < dtGoods.RewardItemList[0])
		{
			for (int i = 0; i < dtGoods.RewardItemList.Length; i++)
			{
				Log.Debug(LogModule.Shop, "User::RequestPushGoodsReward : Acquire Item ItemDataID: {0}", dtGoods.RewardItemList[i]);

				RequestAcquireItem(dtGoods.RewardItemList[i], 1 * buyCount);
			}
		}

		// 골드 획득.
		if (0 < dtGoods.RewardGold)
		{
			Log.Debug(LogModule.Shop, "User::RequestPushGoodsReward : Acquire Gold: {0}", dtGoods.RewardGold);

			Gold = Gold + dtGoods.RewardGold;
		}

		// 루아 획득.
		if (0 < dtGoods.RewardLua)
		{
			Log.Debug(LogModule.Shop, "User::RequestPushGoodsReward : Acquire Lua: {0}", dtGoods.RewardLua);

			Lua = Lua + dtGoods.RewardLua;
		}

		// 한번만 구매 가능한 상품.
		if (dtGoods.Once && _buyRecordedGoodsList.Contains(goodsDataId) == false)
		{
			_buyRecordedGoodsList.Add(goodsDataId);
		}

		// 성공했으면 구매 UI 처리 한다.
		SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.BuyGoods));
		SBehaviourSingleton<GameManager>.Inst.WriteSaveFile();
	}

	#region Stage Dungeon
	/// <summary>
	/// Normal story stages are open up to one past the last cleared (last 7 allows up to 8). Hard
	/// needs the normal story finished through STORY_STAGE_LAST_ID and opens up to one past the
	/// last hard clear. Sub-stories must be Hard, need any prerequisite story cleared and every
	/// earlier stage in their group cleared. Ruin and maze need their prerequisite story stage
	/// cleared on Normal. Other types and grades pass.
	/// </summary>
	public bool CanEnterStage(int stageID, eStageGrade stageGrade)
	{
		DTStage dtStage = DataManager.GetDTStage(stageID);
		if ( dtStage == null ) return false;
		
		switch ( dtStage.StageType )
		{
		case eStageType.Story:
			switch ( stageGrade )
			{
			case eStageGrade.Normal:
				if ( _clearLastStageID + 1 < stageID ) return false;
				break;
				
			case eStageGrade.Hard:
				if ( _clearLastStageID < ContentsHelper.STORY_STAGE_LAST_ID ) return false;
				if ( _clearLastHardStageID + 1 < stageID ) return false;
				break;
			}
			break;
			
		case eStageType.SubStory:
			// The sub-story group is looked up by the stage's own ID.
			DTSubStoryGroup dtSubStoryGroup = DataManager.GetDTSubStoryGroup(stageID);
			if ( dtSubStoryGroup == null ) return false;
			
			if ( stageGrade != eStageGrade.Hard ) return false;
			
			// 선행 스토리 필요할때 확인.
			if ( 0 < dtSubStoryGroup.PrerequisiteStory )
			{
				if ( IsClearStage(dtSubStoryGroup.PrerequisiteStory, eStageGrade.Hard) == false )
				{
					return false;
				}
			}
			
			// 이전스테이지의 클리어 여부 체크.
			for ( int i = 0; i < dtSubStoryGroup.SubStoryList.Length; ++i )
			{
				if ( stageID != dtSubStoryGroup.SubStoryList[i] )
				{
					// Grade None is enough here because IsClearStage ignores the grade for
					// sub-stories.
					if ( IsClearStage(dtSubStoryGroup.SubStoryList[i], eStageGrade.None) == false )
					{
						return false;
					}
				}
				else
				{
					break;
				}
			}
			break;
			
		case eStageType.Ruin:
		case eStageType.Maze:
			if ( 0 < dtStage.PrerequisiteStageID && _clearLastStageID < dtStage.PrerequisiteStageID ) return false;
			break;
		}

		return true;
	}
	/// <summary>
	/// Adds dungeon order on top of CanEnterStage. In the stage right after the last clear, a
	/// dungeon at index i is allowed only when i is at most the cleared count: with count 2,
	/// indices 0 to 2 pass and 3 fails. Dungeons in already cleared stages pass without any ID
	/// check. A story grade other than Normal or Hard is refused.
	/// </summary>
	public bool TryEnterStageDungeon (int stageID, int dungeonID, eStageGrade stageGrade)
	{
		if ( !CanEnterStage (stageID, stageGrade) )
			return false; 

		DTStage dtStage = DataManager.GetDTStage (stageID);
		if (null == dtStage)
			return false;

		switch ( dtStage.StageType )
		{
		case eStageType.Story:
			switch ( stageGrade )
			{
			case eStageGrade.Normal:
				{
					// 마지막 클리어 이후에 던전을 시도하고 있다.
					// 첫번째 던전은 무조건 가능하다.
					if ( _clearLastStageID + 1 == stageID ) 
					{
						int checkIndex = -1;
						for ( int i = 0; i < dtStage.DungeonIDList.Length; ++i )
						{
							if ( dtStage.DungeonIDList[i] == dungeonID ) 
							{
								checkIndex = i;
								break;
							}
						}
						
						if ( checkIndex == -1 ) return false;
						
						// 다음스테이지의 첫번째 던전이 아니라면 클리어 처리되었는지 체크.
						if ( _clearLastStageDungeonCount < checkIndex )
						{
							// 이전 던전을 클리어 하지 않았다면 진행 할 수 없다.
							return false;
						}
					}
				}
				break;
				
			case eStageGrade.Hard:
				{
					// 마지막 클리어 이후에 던전을 시도하고 있다.
					// 첫번째 던전은 무조건 가능하다.
					if ( _clearLastHardStageID + 1 == stageID ) 
					{
						int checkIndex = -1;
						for ( int i = 0; i < dtStage.HardDungeonIDList.Length; ++i )
						{
							if ( dtStage.HardDungeonIDList[i] == dungeonID ) 
							{
								checkIndex = i;
								break;
							}
						}

						if ( checkIndex == -1 ) return false;
						
						// 다음스테이지의 첫번째 던전이 아니라면 클리어 처리되었는지 체크.
						if ( _clearLastHardStageDungeonCount < checkIndex )
						{
							// 이전 던전을 클리어 하지 않았다면 진행 할 수 없다.
							return false;
						}
					}
				}
				break;
				
			default:
				return false;
			}
			break;
			
		case eStageType.SubStory:
			{
				// 던전이름 체크.
				int checkIndex = -1;
				for ( int i = 0; i < dtStage.HardDungeonIDList.Length; ++i )
				{
					if ( dtStage.HardDungeonIDList[i] == dungeonID ) 
					{
						checkIndex = i;
						break;
					}
				}
				
				if ( checkIndex == -1 ) return false;
				
				// A sub-story with no record yet allows only its first dungeon; after that, up to
				// one past the cleared count.
				if ( _clearSubStoryStageInfoList.ContainsKey(stageID) == false )
				{
					// 처음 클리어와 관련된 체크는 첫번째 던전만 체크하면 된다.
					if ( 0 < checkIndex ) return false;
				}
				else
				{
					// 다음 던전을 시도하는 경우.
					// 다음으로 시도하는 던전 이하 이면 안된다.
					if ( _clearSubStoryStageInfoList[stageID].clearDungeonCount < checkIndex )
					{
						return false;
					}
				}
			}
			break;
		}

		return true;
	}
	/// <summary>
	/// Gives the same result as TryEnterStageDungeon.
	/// </summary>
	public bool CanEnterStageDungeon (int stageID, int dungeonID, eStageGrade stageGrade)
	{
		if ( !TryEnterStageDungeon (stageID, dungeonID, stageGrade) )
			return false; 

		return true;
	}

	/// <summary>
	/// Changes stage only after the order check passes; no stamina is spent on this path, unlike
	/// ruins and mazes.
	/// </summary>
	public void RequestEnterStageDungeon(int stageID, int dungeonID, eStageGrade stageGrade)
	{
		Log.Debug(LogModule.Dungeon, "User::RequestEnterStageDungeon : Stage:{0} Dungeon:{1} Grade:{2}", stageID, dungeonID, stageGrade);

		if ( !CanEnterStageDungeon (stageID, dungeonID, stageGrade) )
			return; 

		SBehaviourSingleton<GameManager>.Inst.ChangeStageDungeon(stageID, dungeonID, stageGrade);
	}
	
	/// <summary>
	/// A ruin must be listed in the stage's RuinIDList, and every ruin listed before it must be
	/// cleared. In a list of three, the third needs the first two.
	/// </summary>
	public bool TryEnterStageRuin(int stageID, int ruinID)
	{
		// 선행유적 클리어 여부.
		DTStage dtStage = DataManager.GetDTStage(stageID);
		
		// 던전이름 체크.
		int checkIndex = -1;
		for ( int i = 0; i < dtStage.RuinIDList.Length; ++i )
		{
			if ( dtStage.RuinIDList[i] == ruinID ) 
			{
				checkIndex = i;
				break;
			}
		}
		
		if ( checkIndex < 0 )
			return false;

		for ( int i = 0; i < checkIndex; ++i )
		{
			if ( !IsClearStageRuin(dtStage.RuinIDList[i]) )
				return false;
		}

		return true;
	}
	public bool IsClearStageRuin(int ruinID)
	{
		return _clearRuinList.Contains(ruinID);
	}
	
	
	/// <summary>
	/// Stamina is paid before the stage change; when it is short, only an error is logged and
	/// nothing happens.
	/// </summary>
	public void RequestEnterStageRuin(int stageID, int ruinID)
	{
		Log.Debug(LogModule.Dungeon, "User::RequestEnterStageRuin : Stage:{0} Ruin:{1}", stageID, ruinID);
		
		DTRuin dtRuin = DataManager.GetDTRuin(ruinID);
		if ( _stamina < dtRuin.Stamina )
		{
			Log.Error(LogModule.Dungeon, "User::RequestEnterStageRuin : Not Enough Stamina");
			return;
		}
		_stamina -= dtRuin.Stamina;
		
		SBehaviourSingleton<GameManager>.Inst.ChangeStageRuin(stageID, ruinID);
	}
	
	public bool IsClearStageMaze(int mazeID)
	{
		return _clearMazeList.Contains(mazeID);
	}
	
	public void RequestEnterStageMaze(int stageID, int mazeID)
	{
		Log.Debug(LogModule.Dungeon, "User::RequestEnterStageMaze : Stage:{0} Maze:{1}", stageID, mazeID);
		
		DTMaze dtMaze = DataManager.GetDTMaze(mazeID);
		if ( _stamina < dtMaze.Stamina )
		{
			Log.Error(LogModule.Dungeon, "User::RequestEnterStageMaze : Not Enough Stamina");
			return;
		}
		_stamina -= dtMaze.Stamina;
		
		SBehaviourSingleton<GameManager>.Inst.ChangeStageMaze(stageID, mazeID);
	}

	/// <summary>
	/// Rejects dungeons taken out of order, moves the tutorial from StepStart to StepDungeonClear,
	/// then updates progress. Replaying a dungeon that is already cleared changes no progress but
	/// still writes the save and returns true.
	/// </summary>
	public bool RequestClearStageDungeon(int stageID, int dungeonID, eStageGrade stageGrade)
	{
		Log.Debug(LogModule.Dungeon, "User::RequestClearStageDungeon : Stage:{0} Dungeon:{1} Grade:{2}", stageID, dungeonID, stageGrade);

		// Find Next Processing Stage.
		DTStage dtStage = DataManager.GetDTStage(stageID);
		if (dtStage == null)
		{
			return false;
		}

		// 던전순서가 맞지 않는 스테이지 던전 도전.
		if (!TryEnterStageDungeon (stageID, dungeonID, stageGrade))
		{
			Log.Error(LogModule.Dungeon, "User::RequestClearStageDungeon Error : Invalid Stage:{0} Dungeon:{1} Grade:{2}", stageID, dungeonID, stageGrade);
			return false;
		}

		// 튜토리얼 처리.
		if ( _tutorialStep == eTutorialStep.StepStart )
		{
			_tutorialStep = eTutorialStep.StepDungeonClear;
		}

		// 재화 획득 및 클리어 처리.
		switch ( dtStage.StageType )
		{
		case eStageType.Story:
			switch ( stageGrade )
			{
			case eStageGrade.Normal:
				{
					// 일반 스테이지 진행은 마지막 스테이지 진행 다음것만 가능하다.
					if ( _clearLastStageID + 1 == stageID )
					{
						int checkIndex = -1;
						for ( int i = 0; i < dtStage.DungeonIDList.Length; ++i )
						{
							if ( dtStage.DungeonIDList[i] == dungeonID ) 
							{
								checkIndex = i;
								break;
							}
						}
							
						if ( checkIndex == -1 ) 
						{
							Log.Error(LogModule.Dungeon, "User::RequestClearStageDungeon Error2 : Invalid Stage:{0} Dungeon:{1}", stageID, dungeonID);
							return false;
						}
						
						// 마지막 던전이라면 스테이지를 클리어 시킨다.
						if ( checkIndex == dtStage.DungeonIDList.Length-1 )
						{
							_clearLastStageID++;
							_clearLastStageDungeonCount = 0;
							
							if ( _clearLastStageID == Config.ACQUIRE_STROY_UNIT_STAGE_1 ) 
							{
								RequestAcquireUnit(Config.ACQUIRE_STROY_UNIT_1, true);
								_acquireNewUnitList.Enqueue(Config.ACQUIRE_STROY_UNIT_1);
							}
								
							if ( _clearLastStageID == Config.ACQUIRE_STROY_UNIT_STAGE_2 ) 
							{
								RequestAcquireUnit(Config.ACQUIRE_STROY_UNIT_2, true);
								_acquireNewUnitList.Enqueue(Config.ACQUIRE_STROY_UNIT_2);
							}
							
							if ( _clearLastStageID == Config.ACQUIRE_STROY_UNIT_STAGE_3 ) 
							{
								RequestAcquireUnit(Config.ACQUIRE_STROY_UNIT_3, true);
								_acquireNewUnitList.Enqueue(Config.ACQUIRE_STROY_UNIT_3);
							}
							
							// 업적 이벤트 체크 : 스테이지 클리어.
							_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Stage_Clear, _clearLastStageID) );
						}
						else if ( _clearLastStageDungeonCount <= checkIndex )
						{
							_clearLastStageDungeonCount++;
						}
					}
				}
				break;
				
			case eStageGrade.Hard:
				{
					// 일반 스테이지 진행은 마지막 스테이지 진행 다음것만 가능하다.
					if ( _clearLastHardStageID + 1 == stageID )
					{
						int checkIndex = -1;
						for ( int i = 0; i < dtStage.HardDungeonIDList.Length; ++i )
						{
							if ( dtStage.HardDungeonIDList[i] == dungeonID ) 
							{
								checkIndex = i;
								break;
							}
						}
							
						if ( checkIndex == -1 ) 
						{
							Log.Error(LogModule.Dungeon, "User::RequestClearStageDungeon Error3 : Invalid Stage:{0} Dungeon:{1}", stageID, dungeonID);
							return false;
						}
						
						// 마지막 던전이라면 스테이지를 클리어 시킨다.
						if ( checkIndex == dtStage.HardDungeonIDList.Length-1 )
						{
							_clearLastHardStageID++;
							_clearLastHardStageDungeonCount = 0;
						}
						else if ( _clearLastHardStageDungeonCount <= checkIndex )
						{
							_clearLastHardStageDungeonCount++;
						}
					}
				}
				break;
			}
			break;
			
		case eStageType.SubStory:
			{
				// Only a dungeon not yet cleared changes the record, which is then set to one past
				// its index: clearing index 2 gives a clearDungeonCount of 3.
				if ( IsClearStageDungeon(stageID, dungeonID, stageGrade) == false )
				{
					// 해당 스테이지의 정보.
					int checkIndex = -1;
					for ( int i = 0; i < dtStage.HardDungeonIDList.Length; ++i )
					{
						if ( dtStage.HardDungeonIDList[i] == dungeonID ) 
						{
							checkIndex = i;
							break;
						}
					}
						
					if ( checkIndex == -1 ) 
					{
						Log.Error(LogModule.Dungeon, "User::RequestClearStageDungeon Error4 : Invalid Stage:{0} Dungeon:{1}", stageID, dungeonID);
						return false;
					}
					
					ClearSubStoryStageInfo clearSubStoryStageInfo;
					clearSubStoryStageInfo.clearStageID = stageID;
					clearSubStoryStageInfo.clearDungeonCount = checkIndex+1;
					
					if ( _clearSubStoryStageInfoList.ContainsKey(stageID) == false )
					{
						_clearSubStoryStageInfoList.Add(stageID, clearSubStoryStageInfo);
					}
					else
					{
						_clearSubStoryStageInfoList[stageID] = clearSubStoryStageInfo;
					}
				}
			}
			break;
		}

		// Progress is saved at once after every accepted clear.
		SBehaviourSingleton<GameManager>.Inst.WriteSaveFile();
		
		return true;
	}
	
	/// <summary>
	/// The ruin is marked cleared only when the run ended on its EndDungeonID; the Ruin_Clear
	/// achievement fires on every such finish, repeats included. The save is written in every case.
	/// </summary>
	public void RequestClearStageRuin(int stageID, int ruinID, int lastClearDungeonID)
	{
		Log.Debug(LogModule.Dungeon, "User::RequestClearStageRuin : Stage:{0} Ruin:{1} LastClearDungeonID:{2}", stageID, ruinID, lastClearDungeonID);
		
		DTRuin dtRuin = DataManager.GetDTRuin(ruinID);
		
		// 마지막 던전에서 클리어 했다면.
		if ( dtRuin.EndDungeonID == lastClearDungeonID ) 
		{
			if ( _clearRuinList.Contains(ruinID) == false ) 
			{
				_clearRuinList.Add(ruinID);
			}
			
			// 업적 이벤트 체크 : 유적 클리어.
			_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Ruin_Clear, stageID, ruinID) );
		}
		
		SBehaviourSingleton<GameManager>.Inst.WriteSaveFile();
	}
	
	public void RequestClearStageMaze(int stageID, int mazeID, int lastClearDungeonID)
	{
		Log.Debug(LogModule.Dungeon, "User::RequestClearStageMaze : Stage:{0} Maze:{1} LastClearDungeonID:{2}", stageID, mazeID, lastClearDungeonID);
		
		DTMaze dtMaze = DataManager.GetDTMaze(mazeID);
		
		// 마지막 던전에서 클리어 했다면.
		if ( dtMaze.EndDungeonID == lastClearDungeonID ) 
		{
			if ( _clearMazeList.Contains(mazeID) == false ) 
			{
				_clearMazeList.Add(mazeID);
			}
		}
		
		// Floors reached, counted from the maze's first dungeon: start 100 and last 104 give 5.
		// The event fires even when the maze was not finished.
		int lastFloorClearCount = lastClearDungeonID - dtMaze.StartDungeonID + 1;
		
		// 업적 이벤트 체크 : 미로 최종 클리어 층수.
		_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Maze_Clear, mazeID, lastFloorClearCount) );
		
		SBehaviourSingleton<GameManager>.Inst.WriteSaveFile();
	}
	
	/// <summary>
	/// Only rolls a reward and returns it; nothing is added to the user here.
	/// </summary>
	public RewardItemInfo RequestTreasureBoxOpen(eRewardEventType rewardEventType, int treasureDataId)
	{
		return getRewardItemInfoByTreasure(rewardEventType, treasureDataId);
	}
	
	public RewardItemInfo RequestTreasureCardOpen()
	{
		return getRewardItemInfoByCard();
	}
	
	/// <summary>
	/// Adds the run's gold, applies experience with level-ups, gives the same experience to each
	/// unit in the stage formation, then grants every listed reward item. Returns before and after
	/// values for the result screen.
	/// </summary>
	public RewardResultInfo RequestClearReward(int stageDataId, RewardInfo rewardInfo)
	{
		Log.Debug(LogModule.Dungeon, "User::RequestClearReward ");
		
		RewardResultInfo rewardResultInfo = new RewardResultInfo();
		
		// 유저 경험치/레벨 획득 처리.
		rewardResultInfo.gold = rewardInfo.gold;
		rewardResultInfo.exp = rewardInfo.exp;
		Gold = Gold + rewardInfo.gold;

		rewardResultInfo.userExpInfo.prevLevel = _level;
		rewardResultInfo.userExpInfo.prevExp = _exp;
		
		int getRealExp = _exp + rewardInfo.exp;
		
		// Level-up loop. Example: level 3 with 80 exp gains 150; needs of 100 and 200 give 230,
		// then level 4 with 130 left, which is below 200, so exp becomes 130. A need of 0 is the
		// level cap and the gained exp is dropped; -1 means the level has no table row.
		while ( true )
		{
			// 레벨에 필요한 경험치.
			int needExp = GetNeedExp(_level);
			if ( needExp < 0 ) 
			{
				// 데이터에 없다.
				Log.Error(LogModule.Unit, "User::RequestClearReward Error : Invalid NeedExp : {0} Level : {1}", needExp, _level);
				break;
			}
			else if ( needExp == 0 )
			{
				// 현재 레벨 최대. - 경험치 낭비.
				break;
			}
			
			if ( getRealExp < needExp )
			{
				// 경험치 획득 성공.
				_exp = getRealExp;
				
				break;
			}
			else
			{
				// 레벨업.
				getRealExp -= needExp;
				_level++;
				
				// 레벨업 스태미나 충전.
				_stamina = MaxStamina;
				
				// 남은 경험치가 없으면 0으로.
				if ( getRealExp <= 0 ) 
				{
					_exp = 0;
					break;
				}
			}
		}
		
		rewardResultInfo.userExpInfo.level = _level;
		rewardResultInfo.userExpInfo.exp = _exp;
		
		// 유닛경험지/레벨(예비 유닛포함) 획득 처리.
		int[] formationUnitList = _formation.GetStageFormationUnitList(stageDataId);
		for ( int i = 0; i < formationUnitList.Length; ++i )
		{
			Unit unit = GetUnit(formationUnitList[i]);
			
			// 초기내려준 예비유닛이 레벨업을 하면서 스테이지에 실패해서 예비유닛이 불구가 되는 경우가 있을 수 있다.
			if ( unit == null ) continue;
			
			RewardUnitExpInfo rewardUnitExpInfo;
			rewardUnitExpInfo.dataId =  formationUnitList[i];
			
			rewardUnitExpInfo.prevLevel = unit.GetLevel();
			rewardUnitExpInfo.prevExp = unit.GetExp();
			
			// Units receive the same raw exp amount as the user, not a share of it.
			unit.RequestAcquireExp(rewardInfo.exp);
			
			rewardUnitExpInfo.level = unit.GetLevel();
			rewardUnitExpInfo.exp = unit.GetExp();
			
			rewardResultInfo.unitExpInfoList.Add(rewardUnitExpInfo);
		}
		
		rewardResultInfo.rewardItemInfoList = rewardInfo.rewardItemInfoList;
		
		for ( int i = 0; i < rewardResultInfo.rewardItemInfoList.Count; ++i )
		{
			switch ( rewardResultInfo.rewardItemInfoList[i].rewardItemType )
			{
			case eRewardItemType.Gold:
				Gold = Gold + rewardResultInfo.rewardItemInfoList[i].count;
				break;
				
			case eRewardItemType.Lua:
				Lua = Lua + rewardResultInfo.rewardItemInfoList[i].count;
				break;
				
			case eRewardItemType.Item:
				RequestAcquireItem(rewardResultInfo.rewardItemInfoList[i].dataId, rewardResultInfo.rewardItemInfoList[i].count);
				break;
				
			// Gear rewards are refused like any other grant when the inventory is full.
			case eRewardItemType.Gear:
				RequestAcquireGear(rewardResultInfo.rewardItemInfoList[i].dataId, true);
				break;
				
			case eRewardItemType.Card:
				RequestAcquireSkillCard(rewardResultInfo.rewardItemInfoList[i].dataId, 1, true);
				break;
			}
		}
		
		return rewardResultInfo;
	}
	
	// 카드상자.
	RewardItemInfo getRewardItemInfoByCard()
	{
		RewardItemInfo rewardItemInfo;
		rewardItemInfo.rewardEventType = eRewardEventType.Card;
		rewardItemInfo.rewardItemType = eRewardItemType.Card;
		rewardItemInfo.dataId = 0;
		rewardItemInfo.count = 1;
		
		List<int> normalSkillCardList = new List<int>();
		normalSkillCardList.Clear();
		List<int> specialSkillCardList = new List<int>();
		specialSkillCardList.Clear();
		List<int> rareSkillCardList = new List<int>();
		rareSkillCardList.Clear();
		
		Dictionary<int, DTSkillCard> skillCardList = DataManager.GetDTSkillCardList();
		foreach ( System.Collections.Generic.KeyValuePair<int, DTSkillCard> pair in skillCardList )
		{
			if ( pair.Value.IsGatchaCard == false ) continue;
			
			switch ( pair.Value.CardRankType )
			{
			case eRank.Normal:
				normalSkillCardList.Add(pair.Value.ID);
				break;
				
			case eRank.Special:
				specialSkillCardList.Add(pair.Value.ID);
				break;
				
			case eRank.Rare:
				rareSkillCardList.Add(pair.Value.ID);
				break;
			}
		}
		
		if ( normalSkillCardList.Count <= 0 || specialSkillCardList.Count <= 0 || rareSkillCardList.Count <= 0 )
		{
			Log.Error(LogModule.Shop, "User::getRewardItemInfoByCard Error : Invalid CardCount - Normal:{0} Special:{1} Rare:{2}", normalSkillCardList.Count, specialSkillCardList.Count, rareSkillCardList.Count);
			return rewardItemInfo;
		}
		
		DTGatcha dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold);
		
		int rate = UnityEngine.Random.Range(0, 10001);
		int normalRate = (int)( dtGatcha.NormalRate * 10000.0f );
		int specialRate = (int)( dtGatcha.SpecialRate * 10000.0f );
		int rareRate = (int)( dtGatcha.RareRate * 10000.0f );
		
		if ( rate <= rareRate )
		{
			rewardItemInfo.dataId = rareSkillCardList[UnityEngine.Random.Range(0, rareSkillCardList.Count)];
			return rewardItemInfo;
		}
		else
		{
			rate -= rareRate;
			if ( rate <= specialRate )
			{
				rewardItemInfo.dataId = specialSkillCardList[UnityEngine.Random.Range(0, specialSkillCardList.Count)];
				return rewardItemInfo;
			}
		}
		
		rate -= specialRate;
		rewardItemInfo.dataId = normalSkillCardList[UnityEngine.Random.Range(0, normalSkillCardList.Count)];
		
		return rewardItemInfo;
	}
	
	// 보물상자.
	RewardItemInfo getRewardItemInfoByTreasure(eRewardEventType rewardEventType, int treasureDataId)
	{
		DTTreasure dtTreasure = DataManager.GetDTTreasure(treasureDataId);
		
		// 보상 Rate.
		int luaRate = (int)( dtTreasure.RewardLuaRate * 1000.0f );
		int itemRate1 = (int)( dtTreasure.RewardItemRate1 * 1000.0f );
		int itemRate2 = (int)( dtTreasure.RewardItemRate2 * 1000.0f );
		int gearRate1 = (int)( dtTreasure.RewardIGearRate1 * 1000.0f );
		int gearRate2 = (int)( dtTreasure.RewardIGearRate2 * 1000.0f );
		
		// Item Gear 선정.
		int rate = UnityEngine.Random.Range(0, 1001);
		
		Log.Debug(LogModule.Dungeon, "User::getRewardItemInfoByTreasure : ItemRate1:{0} ItemRate2:{1} GearRate1:{2} GearRate2:{3} RanValue:{4}", itemRate1, itemRate2, gearRate1, gearRate2, rate);
		
		RewardItemInfo rewardItemInfo;
		rewardItemInfo.rewardEventType = rewardEventType;
		
		if ( rate <= itemRate1 && 0 < dtTreasure.RewardItemList1[0] )
		{
			rewardItemInfo.rewardItemType = eRewardItemType.Item;
			rewardItemInfo.dataId = dtTreasure.RewardItemList1[UnityEngine.Random.Range(0, dtTreasure.RewardItemList1.Length)];
			rewardItemInfo.count = 1;
			return rewardItemInfo;
		}
		
		rate -= itemRate1;
		if ( rate <= itemRate2 && 0 < dtTreasure.RewardItemList2[0] )
		{
			rewardItemInfo.rewardItemType = eRewardItemType.Item;
			rewardItemInfo.dataId = dtTreasure.RewardItemList2[UnityEngine.Random.Range(0, dtTreasure.RewardItemList2.Length)];
			rewardItemInfo.count = 1;
			return rewardItemInfo;
		}
		
		rate -= itemRate2;
		if ( rate <= gearRate1 && 0 < dtTreasure.RewardGearList1[0] )
		{
			rewardItemInfo.rewardItemType = eRewardItemType.Gear;
			rewardItemInfo.dataId = dtTreasure.RewardGearList1[UnityEngine.Random.Range(0, dtTreasure.RewardGearList1.Length)];
			rewardItemInfo.count = 1;
			return rewardItemInfo;
		}
		
		rate -= gearRate1;
		if ( rate <= gearRate2 && 0 < dtTreasure.RewardGearList2[0] )
		{
			rewardItemInfo.rewardItemType = eRewardItemType.Gear;
			rewardItemInfo.dataId = dtTreasure.RewardGearList2[UnityEngine.Random.Range(0, dtTreasure.RewardGearList2.Length)];
			rewardItemInfo.count = 1;
			return rewardItemInfo;
		}
		
		rate -= gearRate2;
		
		if ( rate <= luaRate && 0 < dtTreasure.RewardLua )
		{
			rewardItemInfo.rewardItemType = eRewardItemType.Lua;
			rewardItemInfo.dataId = 0;
			rewardItemInfo.count = dtTreasure.RewardLua;
			return rewardItemInfo;
		}
		
		rate -= luaRate;
		rewardItemInfo.rewardItemType = eRewardItemType.Gold;
		rewardItemInfo.dataId = 0;
		
		// 골드스킬 10% 증가.
		int rewardGold = dtTreasure.RewardGold;
		// Each battle unit with the Search passive adds 10% of the base gold: base 100 with two
		// such units gives 120.
		BattleUnit[] battleUnitList = SBehaviourSingleton<StageManager>.Inst.GetBattleUnitList(); 
		for ( int i = 0; i < battleUnitList.Length; ++i )
		{
			if ( null == battleUnitList[i] )
				continue;

			if ( battleUnitList[i].HasPassiveModifier(ePassiveModifierType.Search) )
			{
				rewardGold += (int)(dtTreasure.RewardGold*0.1f);
			}
		}


		rewardItemInfo.count = rewardGold;
		return rewardItemInfo;
	}
	#endregion

	/// <summary>
	/// Uses one item of the given data ID. A stamina potion is refused when stamina is already at
	/// the cap and otherwise adds its TypeValue, clipped to the cap. A statue needs a Unit passed
	/// as param and gives it experience. Any other item type is refused, and the item is consumed
	/// only on success.
	/// </summary>
	public bool RequestUseItem(int itemDataId, object param = null)
	{
		Log.Debug(LogModule.Item, "User::RequestUseItem : Item:{0}", itemDataId);

		Item item = GetItem(itemDataId);
		if (item == null || item.GetCount() <= 0) 
		{
			Log.Error(LogModule.Item, "User::RequestUseItem Error : Invalid Item:{0}", itemDataId);
			return false;
		}

		switch (item.GetDTItem().ItemType)
		{
		case eItemType.StaminaPotion:
			{
				// 스태미나 만땅이다.
				if (MaxStamina <= _stamina)
				{
					return false;
				}

				// DB 아이템의 증가된 양.
				_stamina += item.GetDTItem().TypeValue;
				if (MaxStamina < _stamina)
				{
					_stamina = MaxStamina;
				}

			}
			break;

		case eItemType.UnitEXP:
			{
				// UnitDataID.
				Unit unit = param as Unit;
				if (unit == null)
				{
					Log.Error(LogModule.Item, "User::RequestUseItem Error : Invalid Param Item:{0}", itemDataId);
					return false;
				}

				// DB 아이템의 증가된 양.
				unit.RequestAcquireExp(item.GetDTItem().TypeValue);

				// 업적 이벤트 체크 : 경험치 증가 아이템 사용.
				_achievement.AchievementEventHandler( new AchievementEventInfo(eAchievementType.Statue_Use) );
			}
			break;

		default:
			Log.Error(LogModule.Item, "User::RequestUseItem Error : Invalid ItemType Item:{0} ItemType:{1}", itemDataId, item.GetDTItem().ItemType.ToString());
			return false;
		}

		RequestRemoveItem(itemDataId);

		return true;
	}
	
	#region Ruin
	/// <summary>
	/// Lazily built list of every Ruin-type stage ID, cached until the constructor sets it back to
	/// null.
	/// </summary>
	List<int> _ruinStageList = null;
	public List<int> GetRuinStageList()
	{
		if ( null == _ruinStageList )
		{
			_ruinStageList = new List<int>();
			Dictionary<int, DTStage> stageList = DataManager.GetDTStageList();
			_ruinStageList.Clear();
			
			foreach ( System.Collections.Generic.KeyValuePair<int, DTStage> pair in stageList )
			{
				if ( pair.Value.StageType == eStageType.Ruin )
				{
					_ruinStageList.Add( pair.Key );
				}
			}
		}

		return _ruinStageList;
	}
	#endregion
	
	#region ExploreRuin
	List<ExploreRuinStageInfo> _exploreRuinInfoList = new List<ExploreRuinStageInfo>();
	
	public List<ExploreRuinStageInfo> GetExploreRuinStageInfoList() { return _exploreRuinInfoList; }
	
	/// <summary>
	/// Copies the first entry for that ruin stage into the ref argument and returns true; the
	/// argument is left untouched when none is found.
	/// </summary>
	public bool GetExploreRuinStageInfo(int ruinStageID, ref ExploreRuinStageInfo exploreRuinStageInfo)
	{
		for ( int i = 0; i < _exploreRuinInfoList.Count; ++i )
		{
			if ( ruinStageID == _exploreRuinInfoList[i].ruinStageID )
			{
				exploreRuinStageInfo = _exploreRuinInfoList[i];
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A ruin stage can be explored when it exists, is of type Ruin, is open through CanEnterStage,
	/// and is not already being explored.
	/// </summary>
	public bool CanExploreRuinStage(int ruinStageID)
	{
		DTStage dtStage = DataManager.GetDTStage(ruinStageID);
		if ( dtStage == null ) return false;
		
		if ( dtStage.StageType != eStageType.Ruin ) return false;
		
		if ( CanEnterStage(ruinStageID, eStageGrade.None) == false ) return false;
		
		// 탐색중인 스테이지
		for ( int i = 0; i < _exploreRuinInfoList.Count; ++i )
		{
			if ( _exploreRuinInfoList[i].ruinStageID == ruinStageID) return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// A unit can explore only when it is owned, is not in the formation and is not already
	/// exploring, so each unit works on at most one exploration.
	/// </summary>
	public bool CanExploreUnit(int unitDataID)
	{
		// 미보유 유닛
		if ( GetUnit(unitDataID) == null ) return false;
		
		// 편성유닛
		int[] formationList = _formation.GetFormationUnitList();
		for ( int i = 0; i < formationList.Length; ++i )
		{
			if ( formationList[i] == unitDataID ) return false;
		}
		
		// 탐색중 
		for ( int i = 0; i < _exploreRuinInfoList.Count; ++i )
		{
			if ( _exploreRuinInfoList[i].unitDataID == unitDataID ) return false;
		}
		
		return true;
	}
	
	public bool CheckRequestExploreRuinStage(int ruinStageID, int unitDataID)
	{
		if ( CanExploreRuinStage(ruinStageID) == false ) return false;
		if ( CanExploreUnit(unitDataID) == false ) return false;
		
		return true;
	}
	
	/// <summary>
	/// Timing starts from the local clock's current ticks; nothing else is charged to begin an
	/// exploration.
	/// </summary>
	public void RequestExploreRuinStage(int ruinStageID, int unitDataID)
	{
		if ( CheckRequestExploreRuinStage(ruinStageID, unitDataID) == false ) return;
		
		ExploreRuinStageInfo info;
		info.ruinStageID = ruinStageID;
		info.unitDataID = unitDataID;
		info.startTimeTick = System.DateTime.Now.Ticks;
		
		_exploreRuinInfoList.Add(info);
	}
	
	/// <summary>
	/// Explorations last 43200 seconds (12 hours). A stage that is not being explored reports the
	/// full duration. If the clock has moved behind the start tick, the timer restarts from now.
	/// Example: 3 hours elapsed leaves 32400.
	/// </summary>
	public int GetExploreRuinStageLeftSecond(int ruinStageID)
	{
		int index = -1;
		for ( int i = 0; i < _exploreRuinInfoList.Count; ++i )
		{
			if ( _exploreRuinInfoList[i].ruinStageID == ruinStageID ) 
			{
				index = i;
				break;
			}
		}
		
		if ( index == -1 ) return 43200;
		
		// 남은시간 0 ~ 12시간 ( 값이 이상하면 12시간으로 간주.)
		if ( System.DateTime.Now.Ticks < _exploreRuinInfoList[index].startTimeTick )
		{

			// 값이 안맞아서 시간체크가 새로 해야하는 상황 발생.
			ExploreRuinStageInfo info;
			info.ruinStageID = _exploreRuinInfoList[index].ruinStageID;
			info.unitDataID = _exploreRuinInfoList[index].unitDataID;
			info.startTimeTick = System.DateTime.Now.Ticks;
			
			_exploreRuinInfoList[index] = info;
		}
		
		long elapsedTick = System.DateTime.Now.Ticks - _exploreRuinInfoList[index].startTimeTick;
		System.TimeSpan elapsedSpan = new System.TimeSpan(elapsedTick);
		
		if ( (int)elapsedSpan.TotalSeconds < 43200 )
		{
			return 43200 - (int)elapsedSpan.TotalSeconds;
		}
		
		return 0;
	}
	
	/// <summary>
	/// 300 Lua minus 25 per full hour elapsed: 5.5 hours elapsed costs 300 - 125 = 175, and a
	/// finished exploration costs 0.
	/// </summary>
	public int GetLuaCompleteCostExploreRuinStage(int ruinStageID)
	{
		int leftSecond = GetExploreRuinStageLeftSecond(ruinStageID);
		if ( leftSecond <= 0 ) return 0;
		
		// 경과시간
		int elapsedSecond = 43200 - leftSecond;
		
		int elapsedHour = elapsedSecond / 3600;
		int elapsedDimishPrice = 25;		// 시간당 감소 금액.
		int cost = 300 - (elapsedDimishPrice * elapsedHour);
		if ( cost <= 0 ) return 0;
		
		return cost;
	}
	
	public bool CheckCompleteExploreRuinStage(int ruinStageID)
	{
		if ( 0 < GetExploreRuinStageLeftSecond(ruinStageID) ) return false;
		
		return true;
	}
	
	/// <summary>
	/// Finishes an exploration either by paying Lua or once its time is up, then rewards the unit
	/// and five item draws and removes the entry. The out struct is zeroed first because it has to
	/// be assigned on every return path.
	/// </summary>
	public bool RequestCompleteExploreRuinStage(int ruinStageID, bool isLuaComplete, out ExploreRuinStageRewardInfo rewardInfo)
	{
		rewardInfo.unitDataID = 0;
		rewardInfo.acquireUnitExp = 0;
		rewardInfo.prevUnitLevel = 0;
		rewardInfo.prevUnitExp = 0;
		rewardInfo.unitLevel = 0;
		rewardInfo.unitExp = 0;
		rewardInfo.acquireItemList = null;
		
		// 루아 비용 지불.
		if ( isLuaComplete )
		{
			int cost = GetLuaCompleteCostExploreRuinStage(ruinStageID);
			if ( _lua < cost ) return false;
			
			_lua -= cost;
		}
		// 완료 체크.
		else if ( CheckCompleteExploreRuinStage(ruinStageID) == false )
		{
			return false;
		}
		
		// 유닛 찾기.
		int index = -1;
		for ( int i = 0; i < _exploreRuinInfoList.Count; ++i )
		{
			if ( _exploreRuinInfoList[i].ruinStageID == ruinStageID ) 
			{
				index = i;
				break;
			}
		}
		
		if ( index == -1 ) return false;
		
		Unit unit = GetUnit(_exploreRuinInfoList[index].unitDataID);
		if ( unit == null ) return false;
		
		// 유적 데이타.
		DTStage dtStage = DataManager.GetDTStage(_exploreRuinInfoList[index].ruinStageID);
		
		// 경험치 획득 예상 범위 -30% ~ + 30%
		int rate = UnityEngine.Random.Range(0, 61) - 30;
		
		// 획득 예상 경험치.
		int acquireExp = 1000 + (unit.GetLevel()*10);
		// Base exp is 1000 + level * 10, shifted by a whole percent from -30 to +30 with integer
		// division. Example: level 20 gives 1200, and -15% gives 1200 - 180 = 1020.
		acquireExp = acquireExp + (acquireExp * rate / 100); 
		
		// 유닛 정보.
		rewardInfo.unitDataID = _exploreRuinInfoList[index].unitDataID;
		rewardInfo.acquireUnitExp = acquireExp;
		rewardInfo.prevUnitLevel = unit.GetLevel();
		rewardInfo.prevUnitExp = unit.GetExp();
		
		unit.RequestAcquireExp(rewardInfo.acquireUnitExp);
		
		rewardInfo.unitLevel = unit.GetLevel();
		rewardInfo.unitExp = unit.GetExp();
		
		// 아이템 획득리스트.
		rewardInfo.acquireItemList = new List<int>();
		
		for ( int i = 0; i < 5; ++i )
		{
			// Each of the five draws rolls 0 to 10000: below 1000 picks a special reward, below
			// 4000 a rare one, and anything else a normal one.
			int rateItem = UnityEngine.Random.Range(0, 10001);
			if ( rateItem < 1000 )
			{
				rewardInfo.acquireItemList.Add(dtStage.ExploreSpecialRewardList[UnityEngine.Random.Range(0, dtStage.ExploreSpecialRewardList.Length )]);
			}
			else if ( rateItem < 1000 + 3000 )
			{
				rewardInfo.acquireItemList.Add(dtStage.ExploreRareRewardList[UnityEngine.Random.Range(0, dtStage.ExploreRareRewardList.Length )]);
			}
			else
			{
				rewardInfo.acquireItemList.Add(dtStage.ExploreNormalRewardList[UnityEngine.Random.Range(0, dtStage.ExploreNormalRewardList.Length )]);
			}
		}
		
		for ( int i = 0; i < rewardInfo.acquireItemList.Count; ++i )
		{
			RequestAcquireItem(rewardInfo.acquireItemList[i], 1);
		}
		
		// The entry is removed only after the rewards are granted, which frees both the ruin stage
		// and the unit.
		_exploreRuinInfoList.RemoveAt(index);
		SSingleton<EventManager>.Inst.ExecUIEventHandler( new UIEvent(UIEventCmd.ExploreComplete) );
		
		return true;
	}
	#endregion
	#region Leaderboard
	/// <summary>
	/// Submits two scores: the strongest single owned unit, and the summed power of the formation
	/// units. A score of zero is not sent.
	/// </summary>
	public void CheckAndReqLeaderBoardPower()
	{
		int maxUnitPower = 0;
		int partyPower = 0;

		for ( int i = 0; i < _unitList.Count; ++i )
		{
			int unitPower = _unitList[i].GetUnitPower();
			if ( maxUnitPower < unitPower ) maxUnitPower = unitPower;
		}

		int[] formationList = _formation.GetFormationUnitList();
		for ( int i = 0; i < formationList.Length; ++i )
		{
			Unit unit = GetUnit(formationList[i]);
			if ( unit == null ) continue;

			partyPower += unit.GetUnitPower();
		}

		if ( 0 < maxUnitPower )
		{
			// 유닛 1위 랭킹.
			LoginManager.Inst.RegisterLeaderboard(LoginManager.Inst.GetLeaderboardId(eLeaderboardType.UnitPower, 0), maxUnitPower);
		}

		if ( 0 < partyPower )
		{
			// 파티 랭킹.
			LoginManager.Inst.RegisterLeaderboard(LoginManager.Inst.GetLeaderboardId(eLeaderboardType.PartyPower, 0), partyPower);
		}
	}
	#endregion

	#region Gold / Lua / MagicEssence
	/// <summary>
	/// The gain sound plays only when gold rises outside the Stage game state; losses and changes
	/// during a stage are silent.
	/// </summary>
	public int Gold 
	{
		get { return _gold; }
		set 
		{
			if (SBehaviourSingleton<GameManager>.Inst.GameStage != GameManager.GameState.Stage && _gold < value)
			{
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Get_Gold");
			}

			_gold = value;
		}
	}

	public int Lua
	{
		get { return _lua; }
		set 
		{
			if (SBehaviourSingleton<GameManager>.Inst.GameStage != GameManager.GameState.Stage && _lua < value)
			{
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Get_Lua");
			}

			_lua = value;
		}
	}

	public int EssenceFire
	{
		get { return _essenceFire; }
		set { _essenceFire = value; }
	}

	public int EssenceWater
	{
		get { return _essenceWater; }
		set { _essenceWater = value; }
	}

	public int EssenceWood
	{
		get { return _essenceWood; }
		set { _essenceWood = value; }
	}

	public int EssenceMetal
	{
		get { return _essenceMetal; }
		set { _essenceMetal = value; }
	}

	public int EssenceEarth
	{
		get { return _essenceEarth; }
		set { _essenceEarth = value; }
	}
	#endregion
	#region Progress
	public int ClearLastStageID { get { return _clearLastStageID; } }
	public int ClearLastStageDungeonCount { get { return _clearLastStageDungeonCount; } }
	public int ClearLastHardStageID { get { return _clearLastHardStageID; } }
	public int ClearLastHardStageDungeonCount { get { return _clearLastHardStageDungeonCount; } }
	public long LastChargeStaminaTimeTicks { get { return _lastChargeStaminaTimeTick; } }
	#endregion

	#region Supporter
	/// <summary>
	/// Auto-property restored from the save; nothing else here reads it.
	/// </summary>
	public bool ReceivedSupporterReward1 { get; set; }
	#endregion

	#region Exp
	public int Level { get { return _level; } }

	public int Exp { get { return _exp; } }

	public int AddGearSlotCount { get { return _addGearSlotCount; } }

	/// <summary>
	/// Returns -1 when the level has no row; RequestClearReward treats -1 as a data error and 0 as
	/// the level cap.
	/// </summary>
	public int GetNeedExp(int level)
	{
		DTUserExp dtExp = DataManager.GetDTUserExp(level);
		if ( dtExp == null ) return -1;
		
		return dtExp.NeedExp;
	}
	#endregion
	#region Stamina
	public int Stamina 
	{ 
		get { return _stamina; } 
		// The setter does not clip to MaxStamina, unlike the potion and regeneration paths.
		set { _stamina = value; } 
	}
	public int MaxStamina 
	{ 
		get { return GetMaxStamina(_level); }
	}
	
	/// <summary>
	/// Adds one stamina point per full 300 seconds. With no saved tick, or a clock that has moved
	/// backwards, the timer restarts from now. At or above the cap the tick keeps following now, so
	/// regeneration counts from the moment stamina drops.
	/// </summary>
	void checkChargeStamina()
	{
		// 세이브된 시간이 없거나.
		// 시스템시간 갱신 체크.  
		if ( _lastChargeStaminaTimeTick == 0 || System.DateTime.Now.Ticks < _lastChargeStaminaTimeTick )
		{
			_lastChargeStaminaTimeTick = System.DateTime.Now.Ticks;
			_chargeStaminaLeftSec = 300; // 기본 초기화.
			
			return;
		}
		
		// 최대스태미나면 더이상 체크할 필요가 없다.
		if ( MaxStamina <= _stamina )
		{
			_lastChargeStaminaTimeTick = System.DateTime.Now.Ticks;
			_chargeStaminaLeftSec = 300; // 기본 초기화.

			return;
		}
		
		// 시간체크 시작.
		long elapsedTick = System.DateTime.Now.Ticks - _lastChargeStaminaTimeTick;
		System.TimeSpan elapsedSpan = new System.TimeSpan(elapsedTick);
		
		int chargeCount = 0;
		
		// Example: 760 seconds elapsed adds 2 points and leaves 160 seconds over. At exactly 300
		// seconds the else branch reports 0 left, and the point is added once more than 300
		// seconds have passed.
		if ( 300 < (int)elapsedSpan.TotalSeconds )
		{
			chargeCount = (int)elapsedSpan.TotalSeconds / 300;
			int leftSec = (int)elapsedSpan.TotalSeconds % 300;
			
			_stamina += chargeCount;
			if ( MaxStamina <= _stamina )
			{
				_stamina = MaxStamina;
				_lastChargeStaminaTimeTick = System.DateTime.Now.Ticks;
				_chargeStaminaLeftSec = 300; // 기본 초기화.
				
				return;
			}
			
			// A second is 10,000,000 ticks, so the leftover seconds are carried by moving the tick
			// back: 160 leftover means the next point comes after 140 more seconds.
			_lastChargeStaminaTimeTick = System.DateTime.Now.Ticks - (leftSec*10000000L);
			
			// 초과 부분이 연산 시점에 삭제되지 않도록 NowTime에서 뺀다.
			_chargeStaminaLeftSec = 300 - leftSec;
		}
		else
		{
			_chargeStaminaLeftSec = 300 - (int)elapsedSpan.TotalSeconds;
		}
	}
	float _updateLeftTime = 0.0f;
	/// <summary>
	/// Returns -1 only at exactly the cap; a value above the cap, set through the Stamina setter,
	/// still reports a countdown.
	/// </summary>
	public int GetStaminaChargeLeftSec()
	{
		if ( _stamina == MaxStamina ) return -1;
		
		return _chargeStaminaLeftSec;
	}
	
	/// <summary>
	/// Example: level 10 gives 22 + 20 = 42.
	/// </summary>
	public static int GetMaxStamina(int level) { return 22 + (level*2); }
	
	/// <summary>
	/// The formation level limit is the user level unchanged.
	/// </summary>
	public static int GetMaxFormationLevel(int level) { return level; }
	
	/// <summary>
	/// Example: 5 added slots at level 12 gives 5 + 30 + 2 = 37.
	/// </summary>
	public static int GetMaxGearInvenSlot(int addSlotCount, int level) { return addSlotCount + 30 + (level/5); }
	#endregion
}
