using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 게임 진행 정보를 관리한다.
/// </summary>
public class GameManager : SBehaviourSingleton<GameManager> 
{
	// 씬 정의.
	public enum GameState
	{
		None		= 0,
		Login		= 1,
		Lobby		= 2,
		Stage		= 3,
		Epilogue	= 4,
	}

	/// <summary>
	/// Gates saving, MakeSaveData and Update, and only StartGame sets it.
	/// </summary>
	private bool _isStartGame;				// 실행중인가?
	/// <summary>
	/// Once set, WriteSaveFile returns without writing.
	/// </summary>
	private bool _isExceptionExit;				// 예외적으로 종료한다.
	private GameState _state;				// 현재 씬 상태 정의.
	private eStageGrade _stageGrade;				// 스테이지 난이도.
	private int _stageID;					// 스테이지 id.
	private int _dungeonID;					// 던전 id.
	private int _ruinID;					// 유적 id.
	private int _mazeID;					// 미궁 id.
	private bool _isReserveWorldMap;			// 로비에서 월드맵 진입예약.
	private bool _isShowPopup;				// Popup 표시 여부.

	/// <summary>
	/// Every ChangeStage call clears this, so it has to be set after entering the stage.
	/// </summary>
	private ReserveWorldMapAnimInfo _reserveWorldMapAnimInfo;	// 월드맵에서 보상 연출 예약정보.

	private string _accountName;
	private string _connectedAccountName;

	// 생성자.
	public GameManager()
	{
	}

	/// <summary>
	/// 현재 게임 진행 상태.
	/// </summary>
	/// <returns>The stage.</returns>
	public GameState GameStage 
	{
		get 
		{
			return _state;
		}
	}

	/// <summary>
	/// 스테이지 난이도를 얻는다.
	/// </summary>
	/// <returns>The stage grade.</returns>
	public eStageGrade StageGrade
	{
		get 
		{
			return _stageGrade;
		}
	}

	/// <summary>
	/// 최근 진행한 스테이지 난이도.
	/// </summary>
	/// <value>The last last play stage grade.</value>
	public eStageGrade LastPlayStageGrade{ get; set; }

	/// <summary>
	/// 스테이지 ID를 얻는다.
	/// </summary>
	/// <returns>The stage I.</returns>
	public int StageID
	{
		get 
		{
			return _stageID;
		}
	}

	/// <summary>
	/// 던전 ID를 얻는다.
	/// </summary>
	/// <returns>The dungeon I.</returns>
	public int DungeonID
	{
		get 
		{
			return _dungeonID;
		}
	}

	/// <summary>
	/// 유적 ID를 얻는다.
	/// </summary>
	/// <returns>The ruin I.</returns>
	public int RuinID
	{
		get 
		{
			return _ruinID;
		}
	}

	/// <summary>
	/// 미궁 ID를 얻는다.
	/// </summary>
	/// <returns>The ruin I.</returns>
	public int MazeID
	{
		get 
		{
			return _mazeID;
		}
	}

	/// <summary>
	/// 초기화.
	/// </summary>
	protected void Awake() 
	{
		// 초기 상태 설정.
		_state				= GameState.None;
		// These flags start false in each process, so the notice popup shows at most once per
		// launch. The object is kept across scene loads so these fields and the fade coroutine
		// survive LoadScene.
		_isStartGame		= false;
		_isExceptionExit	= false;
		_isShowPopup		= false;
		
		// 씬 전환시 파괴되지 않도록 한다.
		Object.DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Start the game.
	/// </summary>
	public void StartGame(bool skipTutorial) 
	{
		// 저장된 게임 정보를 불러온다.
		LoadSaveFile();

		// 튜토리얼 진행여부.
		if( skipTutorial == true ) World.Inst.GetUser().SetSkipTutorial();
		
		// 기존 UI 이벤트 핸들러는 제거한다. (기존화면에서 이벤트를 먹은뒤 씬변경에 의해 UI가 복원되지 못하는 경우 생김.)
		EventManager.Inst.ClearUIEventHandler();

		// 로비 씬으로 이동.
		SceneManager.LoadScene("sc_game");

		// LoadScene finishes on a later frame, so code running in this frame still sees the old
		// scene while GameStage already reads Lobby.
		_state = GameState.Lobby;

		// 게임 시작 여부.
		_isStartGame = true;

		// 최근 진행한 스테이지 난이도.
		LastPlayStageGrade = eStageGrade.Normal;			// 기본 보통.

		// 평범함 도달했으면 어려움으로 설정.
		if( ContentsHelper.STORY_STAGE_LAST_ID <= World.Inst.GetUser().ClearLastStageID )
		{
			// The comparison is inclusive. With STORY_STAGE_LAST_ID 30, ClearLastStageID 30 gives
			// Hard and 29 keeps Normal.
			LastPlayStageGrade = eStageGrade.Hard;
		}
	}

	/// <summary>
	/// 인터넷 팝업을 표시한다.
	/// </summary>
	public void ShowPopupNotice()
	{
		// 한번만 보여주자.
		if( _isShowPopup == true ) return;

		Log.Debug( LogModule.User, "ShowPopup" );

		IGAWorksManager.Inst.Init();
		IGAWorksManager.Inst.ShowPopup( "notice" );

		// Set only after the popup was requested, so a second call in the same process returns
		// early.
		_isShowPopup = true;
	}

	/// <summary>
	/// 스테이지/던전 형태의 컨텐츠로 전환한다.
	/// </summary>
	public void ChangeStageDungeon( int stageID, int dungeonID, eStageGrade stageGrade )
	{
		// After each ChangeStage call exactly one of the dungeon, ruin and maze ids is set, so
		// readers can tell the content kind by which id is non-zero.
		_state = GameState.Stage;
		_stageGrade = stageGrade;
		_stageID = stageID;
		_dungeonID = dungeonID;
		_ruinID = 0;
		_mazeID = 0;
		// Clears any reserved world map reward animation, so SetReserveWorldMapAnimInfo has to be
		// called after this method, not before.
		ClearReserveWorldMapAnimInfo();

		// 기존 UI 이벤트 핸들러는 제거한다. (전투씬으로 넘어가면서 이벤트가 남아 기존화면으로 돌아올때 UI가 붙지 않는것을 방지.)
		EventManager.Inst.ClearUIEventHandler();

		// The scene loads after the 0.5 s fade in changeScene, but GameStage already reports Stage
		// during it.
		StartCoroutine( changeScene( "sc_battle" ) );
	}

	/// <summary>
	/// 스테이지/유적 형태의 컨텐츠로 전환한다.
	/// </summary>
	public void ChangeStageRuin( int stageID, int ruinID )
	{
		_state = GameState.Stage;
		// Ruins and mazes carry no grade, so StageGrade reads None.
		_stageGrade = eStageGrade.None;
		_stageID = stageID;
		_dungeonID = 0;
		_ruinID = ruinID;
		_mazeID = 0;
		ClearReserveWorldMapAnimInfo();

		// 기존 UI 이벤트 핸들러는 제거한다. (전투씬으로 넘어가면서 이벤트가 남아 기존화면으로 돌아올때 UI가 붙지 않는것을 방지.)
		EventManager.Inst.ClearUIEventHandler();

		StartCoroutine( changeScene( "sc_battle" ) );
	}

	/// <summary>
	/// 스테이지/미궁 형태의 컨텐츠로 전환한다.
	/// </summary>
	public void ChangeStageMaze( int stageID, int mazeID )
	{
		_state = GameState.Stage;
		_stageGrade = eStageGrade.None;
		_stageID = stageID;
		_dungeonID = 0;
		_ruinID = 0;
		_mazeID = mazeID;
		ClearReserveWorldMapAnimInfo();

		// 기존 UI 이벤트 핸들러는 제거한다. (전투씬으로 넘어가면서 이벤트가 남아 기존화면으로 돌아올때 UI가 붙지 않는것을 방지.)
		EventManager.Inst.ClearUIEventHandler();
		
		StartCoroutine( changeScene( "sc_battle" ) );
	}

	/// <summary>
	/// 로비 형태의 컨텐츠로 전환한다.
	/// </summary>
	public void ChangeLobby(bool reserveWorldMap)
	{
		_state = GameState.Lobby;
		// Read back through IsReserveWorldMap and reset with ClearReserveWorldMap.
		_isReserveWorldMap = reserveWorldMap;

		// 기존 UI 이벤트 핸들러는 제거한다. (로비씬으로 넘어가면서 이벤트가 남아 기존화면으로 돌아올때 UI가 붙지 않는것을 방지.)
		EventManager.Inst.ClearUIEventHandler();

		StartCoroutine( changeScene( "sc_game" ) );
	}

	/// <summary>
	/// 로그인 형태의 컨텐츠로 전환한다.
	/// </summary>
	public void ChangeLogin()
	{
		// Only the state changes here, and no scene is loaded.
		_state = GameState.Login;

		// 기존 UI 이벤트 핸들러는 제거한다. (이후 씬전환. 기존 씬 UI 이벤트를 이제 사용할 필요없다.)
		EventManager.Inst.ClearUIEventHandler();
	}

	/// <summary>
	/// 끝 형태의 컨텐츠로 전환한다.
	/// </summary>
	public void ChangeEpilogue()
	{
		_state = GameState.Epilogue;

		// 기존 UI 이벤트 핸들러는 제거한다. (이후 씬전환. 기존 씬 UI 이벤트를 이제 사용할 필요없다.)
		EventManager.Inst.ClearUIEventHandler();
		
		StartCoroutine( changeScene( "sc_epilogue" ) );
	}

	/// <summary>
	/// Changes the scene.
	/// </summary>
	/// <returns>The scene.</returns>
	/// <param name="sceneName">Scene name.</param>
	private IEnumerator changeScene( string sceneName )
	{
		// 페이드 아웃 연출.
		EffectObject effectObj = EffectManager.Inst.PlayUIEffect( "ui/fadeinout_black", Vector3.zero );
		// Parented to this persistent object so the fade effect is not destroyed when the new
		// scene loads.
		effectObj.transform.SetParent( this.gameObject.transform );

		// 연출후 씬전환.
		yield return new WaitForSeconds( 0.5f );
		SceneManager.LoadScene( sceneName );
	}

	/// <summary>
	/// 전투 진입하기 월드맵 애니매이션 정보를 셋팅한다.
	/// </summary>
	public void SetReserveWorldMapAnimInfo(eStageGrade stageGrade, int stageID, int dungeonIndex)
	{
		_reserveWorldMapAnimInfo.isReserveAnim			= true;
		_reserveWorldMapAnimInfo.clearStageGrade		= stageGrade;
		_reserveWorldMapAnimInfo.clearStageID			= stageID;
		_reserveWorldMapAnimInfo.clearStageDungeonIndex	= dungeonIndex;
	}

	/// <summary>
	/// 전투 진입한다음 월드맵 애니매이션 연출을 위한 정보를 얻는다.
	/// </summary>
	/// <returns>The reserve world map anim info.</returns>
	public ReserveWorldMapAnimInfo GetReserveWorldMapAnimInfo()
	{
		return _reserveWorldMapAnimInfo;
	}

	/// <summary>
	/// 전투 진입한다음 월드맵 애니매이션 정보를 폐기한다.
	/// </summary>
	public void ClearReserveWorldMapAnimInfo()
	{
		_reserveWorldMapAnimInfo.isReserveAnim = false;
		_reserveWorldMapAnimInfo.clearStageGrade = eStageGrade.None;
		_reserveWorldMapAnimInfo.clearStageID = 0;
		_reserveWorldMapAnimInfo.clearStageDungeonIndex = 0;
	}

	/// <summary>
	/// 로비에서 월드맵에 진입할 예정인지 여부.
	/// </summary>
	public bool IsReserveWorldMap()
	{
		return _isReserveWorldMap;
	}

	/// <summary>
	/// 로비에서 월드맵에 진입할 예정여부를 폐기한다.
	/// </summary>
	public void ClearReserveWorldMap()
	{
		_isReserveWorldMap = false;
	}

	/// <summary>
	/// 벗어나는 시점에 저장 파일 시스템 기록.
	/// </summary>
	/// <param name="isFocus">If set to <c>true</c> is focus.</param>
	public void OnApplicationFocus( bool isFocus )
	{
		// Nothing is saved before StartGame has loaded the user.
		if( _isStartGame == false ) return;

		// Losing focus is the save point while the app keeps running, for example when it is sent
		// to the background.
		if( isFocus == false )
		{
			WriteSaveFile();
		}
	}

	/// <summary>
	/// 게임 완전 종료 시점에 저장 파일 시스템 기록.
	/// </summary>
	public void OnApplicationQuit()
	{
		if( _isStartGame == false ) return;

		// The log is cleared only after the save is written.
		WriteSaveFile();
		Log.Clear();
	}

	/// <summary>
	/// 예외적으로 종료한다.
	/// </summary>
	public void ExitByException()
	{
		// Set before Quit so the save in OnApplicationQuit is skipped and the file keeps its last
		// written contents.
		_isExceptionExit = true;
		Application.Quit();
	}

	/// <summary>
	/// 저장 데이터 생성.
	/// </summary>
	public SaveData MakeSaveData()
	{
		// Null before StartGame or while the user is not logged in, and WriteSaveFile then writes
		// nothing.
		if( _isStartGame == false ) return null;

		User user = World.Inst.GetUser();
		if( user.IsLogin() == false ) return null;

		// 하위객체.
		Achievement achievement = user.GetAchievement();
		CardBook cardbook = user.GetCardBook();
		List<Unit> unitList = user.GetUnitList();
		List<SkillCard> skillCardList = user.GetSkillCardList();
		List<Gear> gearList = user.GetGearList();
		List<Item> itemList = user.GetItemList();
		List<int> buyRecordedGoodsList = user.GetBuyRecordedGoodsList();
		List<int> useComboList = user.GetUseComboList();
		List<ExploreRuinStageInfo> exploreRuinStageInfoList = user.GetExploreRuinStageInfoList();

		List<AchievementProgressInfo> achievementProgressInfoList = achievement.GetProgressInfoList();	// 진행도.
		HashSet<int> achievementUseComboList = achievement.GetUseComboList();

		// ************************************************************************
		// 세이브데이타 생성.
		SaveData data = new SaveData();
		data.SaveVersion					= 4;	// 저장파일 버전 (지금은 안씀.)
		// When logged out this reads the stored guest entry, so its linked account is carried into
		// every guest save.
		data.ConnectedAccountName 			= getConnectedAccountName();	// 연결된 아이디.
		data.ReceivedSupporterReward1 		= user.ReceivedSupporterReward1;	// 서포터즈1 보상.

		// 유저값.
		data.Level							= user.Level;
		data.Exp							= user.Exp;
		data.Gold							= user.Gold;
		data.Lua							= user.Lua;
		data.EssenceFire					= user.EssenceFire;
		data.EssenceWater					= user.EssenceWater;
		data.EssenceWood					= user.EssenceWood;
		data.EssenceMetal					= user.EssenceMetal;
		data.EssenceEarth					= user.EssenceEarth;
		data.Stamina						= user.Stamina;
		data.AddGearSlotCount				= user.AddGearSlotCount;
		data.ClearLastStageID				= user.ClearLastStageID;
		data.ClearLastStageDungeonCount		= user.ClearLastStageDungeonCount;
		data.ClearLastHardStageID			= user.ClearLastHardStageID;
		data.ClearLastHardStageDungeonCount	= user.ClearLastHardStageDungeonCount;
		data.LastChargeStaminaTimeTicks		= user.LastChargeStaminaTimeTicks;
		data.SkipTutorial					= user.IsSkipTutorial();

		// 스테이지 보상 데이터.
		data.ReceiveClearStageRewardList = new List<int>();
		data.ReceiveClearStageRewardList.Clear();
		foreach( int stageID in user.GetReceiveClearStageRewardList(eStageGrade.Normal) )
		{
			data.ReceiveClearStageRewardList.Add( stageID );
		}

		data.ReceiveClearHardStageRewardList = new List<int>();
		data.ReceiveClearHardStageRewardList.Clear();
		foreach( int stageID in user.GetReceiveClearStageRewardList(eStageGrade.Hard) )
		{
			data.ReceiveClearHardStageRewardList.Add( stageID );
		}

		data.ReceiveClearSubStoryStageRewardList = new List<int>();
		data.ReceiveClearSubStoryStageRewardList.Clear();
		foreach( int stageID in user.GetReceiveClearSubStoryStageRewardList() )
		{
			data.ReceiveClearSubStoryStageRewardList.Add( stageID );
		}

		data.ReceiveClearHardStageSpecialRewardList = new List<int>();
		data.ReceiveClearHardStageSpecialRewardList.Clear();
		foreach( int stageID in user.GetReceiveClearHardStageSpecialRewardList() )
		{
			data.ReceiveClearHardStageSpecialRewardList.Add( stageID );
		}

		// 클리어 유적 데이터.
		data.ClearRuinDataList = new List<int>();
		data.ClearRuinDataList.Clear();
		foreach( int ruinID in user.GetClearRuinInfoList() )
		{
			data.ClearRuinDataList.Add( ruinID );
		}

		// 클리어 미궁 데이터.
		data.ClearMazeDataList = new List<int>();
		data.ClearMazeDataList.Clear();
		foreach( int mazeID in user.GetClearMazeInfoList() )
		{
			data.ClearMazeDataList.Add( mazeID );
		}

		// 클리어 서브스토리 스테이지 데이터.
		data.ClearSubStoryStageDataList = new List<SaveData.ClearSubStoryStageData>();
		data.ClearSubStoryStageDataList.Clear();
		foreach( KeyValuePair<int, ClearSubStoryStageInfo> pair in user.GetClearSubStoryStageInfoList() )
		{
			SaveData.ClearSubStoryStageData saveClearSubStoryStageData;
			saveClearSubStoryStageData.clearStageID			= pair.Value.clearStageID;
			saveClearSubStoryStageData.clearDungeonCount	= pair.Value.clearDungeonCount;
			
			data.ClearSubStoryStageDataList.Add( saveClearSubStoryStageData );
		}

		// 유닛 데이터.
		data.UnitDataList = new List<SaveData.UnitData>();
		data.UnitDataList.Clear();
		SaveData.UnitData saveUnitData = new SaveData.UnitData();
		foreach( Unit unit in unitList )
		{
			saveUnitData.DataID		= unit.GetDataID();
			saveUnitData.Level		= unit.GetLevel();
			saveUnitData.Exp		= unit.GetExp();

			// 유닛 장착 스킬카드 리스트.
			saveUnitData.EquipCardList = new List<int>();
			saveUnitData.EquipCardList.Clear();
			int[] equipCardList = unit.GetEquipSkillCardList();
			foreach( int id in equipCardList )
			{
				saveUnitData.EquipCardList.Add( id );
			}

			// 유닛 장착 장비 리스트.
			saveUnitData.EquipGearList = new List<long>();
			saveUnitData.EquipGearList.Clear();
			long[] equipGearList = unit.GetEquipGearList();
			foreach( long id in equipGearList )
			{
				saveUnitData.EquipGearList.Add( id );
			}

			// 스테이터스 강화 포인트.
			saveUnitData.PropPointList1 = new List<int>();
			saveUnitData.PropPointList1.Clear();
			// Property point groups are fetched by index 1 to 3.
			int[] propPointList1 = unit.GetPropertyPointList(1);
			for( int i = 0; i < propPointList1.Length; ++i )
			{
				saveUnitData.PropPointList1.Add( propPointList1[i] );
			}
			saveUnitData.PropPointList2 = new List<int>();
			saveUnitData.PropPointList2.Clear();
			int[] propPointList2 = unit.GetPropertyPointList(2);
			for( int i = 0; i < propPointList2.Length; ++i )
			{
				saveUnitData.PropPointList2.Add( propPointList2[i] );
			}
			saveUnitData.PropPointList3 = new List<int>();
			saveUnitData.PropPointList3.Clear();
			int[] propPointList3 = unit.GetPropertyPointList(3);
			for( int i = 0; i < propPointList3.Length; ++i )
			{
				saveUnitData.PropPointList3.Add( propPointList3[i] );
			}

			data.UnitDataList.Add( saveUnitData );
		}

		// 스킬카드 데이터.
		data.SkillCardDataList = new List<SaveData.SkillCardData>();
		data.SkillCardDataList.Clear();
		foreach( SkillCard skillCard in skillCardList )
		{
			SaveData.SkillCardData saveSkillCardData;
			saveSkillCardData.DataID									= skillCard.GetDataID();
			saveSkillCardData.Level										= skillCard.GetLevel();
			saveSkillCardData.CombinationPassiveSkillID					= skillCard.GetCombinationPassiveSkillID();
			saveSkillCardData.CombinationPassiveSkillLevel				= skillCard.GetCombinationPassiveSkillLevel();
		
			data.SkillCardDataList.Add( saveSkillCardData );
		}

		// 장비 데이터.
		data.GearDataList = new List<SaveData.GearData>();
		data.GearDataList.Clear();
		foreach( Gear gear in gearList )
		{
			SaveData.GearData saveGearData;
			saveGearData.ID										= gear.GetID();
			saveGearData.DataID									= gear.GetDataID();
			saveGearData.EnchantCount							= gear.GetEnchantCount();		// 강화(천화) 횟수.
			saveGearData.EquipComposeItemID						= gear.GetEquipComposeItemID();	// 조합해서 장착된 상품 ID.
			
			saveGearData.AddStatList				= new List<int>();
			saveGearData.AddStatMValueList			= new List<int>();
			// The arrays are parallel: value i belongs to stat i, and the loop length follows the
			// stat list.
			eStat[] addStatList						= gear.GetAddStatList();
			decimal[] addStatValueList				= gear.GetAddStatValueList();
			for( int i = 0; i < addStatList.Length; ++i )
			{
				saveGearData.AddStatList.Add( (int)addStatList[i] );
				// Values are stored in thousandths and truncated toward zero, so 12.3456 becomes
				// 12345 and 0.0004 becomes 0.
				saveGearData.AddStatMValueList.Add( (int)(addStatValueList[i] * 1000) );
			}
			
			data.GearDataList.Add( saveGearData );
		}
		
		// 아이템 데이터.
		data.ItemDataList = new List<SaveData.ItemData>();
		data.ItemDataList.Clear();
		foreach( Item item in itemList )
		{
			SaveData.ItemData saveItemData;
			saveItemData.ID											= item.GetID();
			saveItemData.DataID										= item.GetDataID();
			saveItemData.ItemCount									= item.GetCount();
			
			data.ItemDataList.Add( saveItemData );
		}
		
		// 구매 기록한 상품 데이터.
		data.BuyRecordedGoodsList = new List<int>();
		data.BuyRecordedGoodsList.Clear();
		foreach( int id in buyRecordedGoodsList )
		{
			data.BuyRecordedGoodsList.Add( id );
		}

		// 사용한 콤보 데이터.
		data.UseComboList = new List<int>();
		data.UseComboList.Clear();
		foreach( int komboLength in useComboList )
		{
			data.UseComboList.Add( komboLength );
		}

		// 탐색정보.
		data.ExploreRuinStageDataList = new List<SaveData.ExploreRuinStageData>();
		data.ExploreRuinStageDataList.Clear();
		foreach( ExploreRuinStageInfo info in exploreRuinStageInfoList )
		{
			SaveData.ExploreRuinStageData saveData;
			saveData.ruinStageID	= info.ruinStageID;
			saveData.unitDataID		= info.unitDataID;
			saveData.startTimeTick	= info.startTimeTick;

			data.ExploreRuinStageDataList.Add( saveData );
		}

		// ************************************************************************
		// 업적.
		data.AchievementDataList = new List<SaveData.AchievementData>();
		data.AchievementDataList.Clear();
		foreach( AchievementProgressInfo info in achievementProgressInfoList )
		{
			SaveData.AchievementData saveData;
			saveData.id				= info.id;
			saveData.curValue		= info.curValue;
			saveData.completeCount	= info.completeCount;
			
			data.AchievementDataList.Add( saveData );
		}
		
		// 업적 서브 데이터.
		// 업적_사용한콤보 리스트.
		data.AchievementSubDataInfo.useComboList = new List<int>();
		data.AchievementSubDataInfo.useComboList.Clear();
		// HashSet enumeration order is not defined, so the saved order can differ between saves.
		foreach( int komboLength in achievementUseComboList )
		{
			data.AchievementSubDataInfo.useComboList.Add( komboLength );
		}

		// ************************************************************************
		// 도감.

		// 카드 도감.
		HashSet<int> acquireCardList = cardbook.GetAcquireCardList();
		data.CardBookDataInfo.AcquireCardDataList = new List<int>();
		data.CardBookDataInfo.AcquireCardDataList.Clear();
		// Same as above: the order follows the HashSet and is not defined.
		foreach( int dataID in acquireCardList )
		{
			data.CardBookDataInfo.AcquireCardDataList.Add( dataID );
		}

		// 카드 도감 완성 데이터.
		HashSet<int> completedCardBookList = cardbook.GetCompletedCardBookList();
		data.CardBookDataInfo.CompletedCardBookList = new List<int>();
		data.CardBookDataInfo.CompletedCardBookList.Clear();
		foreach( int cardBookID in completedCardBookList )
		{
			data.CardBookDataInfo.CompletedCardBookList.Add( cardBookID );
		}

		// ****************************************************************
		// 진영 정보.
		data.FormationDataInfo.FrontLevel			= user.GetFormation().GetFrontLevel();
		data.FormationDataInfo.BackLevel			= user.GetFormation().GetBackLevel();
		data.FormationDataInfo.RegisteredUnitList	= new List<int>();
		data.FormationDataInfo.RegisteredUnitList.Clear();
		foreach( int unitDataID in user.GetFormation().GetFormationUnitList() )
		{
			data.FormationDataInfo.RegisteredUnitList.Add( unitDataID );
		}

		// ****************************************************************

		return data;
	}

	/// <summary>
	/// 현재 정보를 저장 파일 시스템으로 기록.
	/// </summary>
	public void WriteSaveFile() 
	{
		// Same gates as MakeSaveData. After an exception exit the file is never overwritten.
		if( _isStartGame == false ) 
		{
			return;
		}

		// 예외가 발생후 종료됐다.
		if( _isExceptionExit == true ) 
		{
			return;
		}

		// 저장할 데이터 생성.
		SaveData data = MakeSaveData();
		if( data == null ) return;

		// ************************************************************************
		// 세이브데이타 묶음을 파일로 저장.

		// 기존 파일을 읽는다.
		Dictionary<string, string> saveDatalist = LoadSaveDataList();

		// Json형식의 파일로 생성.
		string strJsonData = JsonUtility.ToJson( data, true );
		string encryptJosnSaveData = Secure.Inst.Encrypt( strJsonData );

		// 기존 게스트 저장내용을 확인한다.
		SaveData preGuestData = null;
		// When logged in this is the login account name. Otherwise it is the account linked in the
		// stored guest entry, read before anything is written below.
		string connectedAccountName = getConnectedAccountName();
		// preGuestData stays null when no guest entry exists yet.
		if( saveDatalist.ContainsKey( "lostkeeperguest" ) == true )
		{
			string guestSaveData = saveDatalist[ "lostkeeperguest" ];
			string decryptGuestSaveData = Secure.Inst.Decrypt( guestSaveData );
			preGuestData = JsonUtility.FromJson<SaveData>( decryptGuestSaveData );
		}

		// 로그인된 상태일 경우 로그인 계정에 대응되도록 저장.
		// 로그아웃 상태일 경우 게스트 아이디를 사용해서 저장.
		if( LoginManager.Inst.IsLogin() == true )
		{
			// 계정정보와 함께 저장.
			string accountName = LoginManager.Inst.GetAccountName();
			saveDatalist[ accountName ] = encryptJosnSaveData;

			// 게스트 계정에 연결된 계정인 경우 게스트 계정 데이터도 동기화 해준다.
			// 기존 파일의 게스트 계정에 연결된 계정이 없거나 혹은 일치한 경우 데이터에 작성한다.
			// 만약 예외상황 게스트로 로그인된 상태에서 로그아웃 상태로 게스트 데이터 접근 후 로그인 저장시 게스트 데이터 부분 무시후 작성되지 않게 된다.
			if( preGuestData == null			// 연결된 계정정보가 없다.
				|| string.IsNullOrEmpty( preGuestData.ConnectedAccountName ) 
				|| preGuestData.ConnectedAccountName == connectedAccountName )
			{
				// Here connectedAccountName equals the login name, so a guest slot linked to a
				// different account is left untouched.
				saveDatalist[ "lostkeeperguest" ] = encryptJosnSaveData;
			}
		}
		else
		{
			// 게스트 정보로서 저장.
			saveDatalist[ "lostkeeperguest" ] = encryptJosnSaveData;

			// 연결된 계정 정보도 함께 저장.
			if( string.IsNullOrEmpty( connectedAccountName ) == false ) 
			{
				// A linked guest session keeps that account's entry identical to the guest entry.
				saveDatalist[ connectedAccountName ] = encryptJosnSaveData;
			}
		}

		// ************************************************************************
		// 파일 저장.

		// 파일 저장위치.
		string strSavePath = Application.persistentDataPath + "/data2.bytes";

		// FileMode.Create truncates the file. That is why all existing entries were loaded into
		// saveDatalist first and are written back here.
		using( FileStream fs = new FileStream( strSavePath, FileMode.Create, FileAccess.Write ) ) 
		{
			using( BinaryWriter writer = new BinaryWriter( fs, new UTF8Encoding(false) ) ) 
			{
				// Layout: an Int32 entry count, then key and value as length-prefixed UTF-8
				// strings without BOM. LoadSaveDataList reads in the same order.
				writer.Write( saveDatalist.Count );
				foreach( KeyValuePair<string, string> pair in saveDatalist )
				{
					writer.Write( pair.Key );
					writer.Write( pair.Value );
				}
			}
		}
	}

	/// <summary>
	/// 저장된 세이브 데이터 묶음을 불러온다.
	/// </summary>
	public Dictionary<string, string> LoadSaveDataList()
	{
		// 세이브 데이터 묶음.

		Dictionary<string, string> result = new Dictionary<string, string>();

		// 파일 저장위치.
		string strSavePath = Application.persistentDataPath + "/data2.bytes";
		
		// 파일이 없으면 생성하지 않는다.
		if( File.Exists( strSavePath ) == false ) 
		{
			// A missing file yields an empty dictionary, never null.
			return result;
		}
		
		using( FileStream fs = new FileStream( strSavePath, FileMode.Open, FileAccess.Read ) ) 
		{
			using( BinaryReader reader = new BinaryReader( fs, new UTF8Encoding(false) ) ) 
			{
				int count = reader.ReadInt32();
				for( int i = 0; i < count; ++i )
				{
					string key = reader.ReadString();
					string value = reader.ReadString();
					// A repeated key keeps its last value.
					result[ key ] = value;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// 저장 파일 시스템에서 읽어들인다.
	/// </summary>
	public void LoadSaveFile()
	{
		// 파일 저장위치.
		string strSavePath = Application.persistentDataPath + "/data2.bytes";

		// 파일이 없으면 생성하지 않는다.
		if( File.Exists( strSavePath ) == false )
		{
			// 초기화.
			World.Inst.GetUser().InitialzieUser( null );

			return;
		}

		// 파일을 읽는다.
		Dictionary<string, string> saveDatalist = LoadSaveDataList();

		// 비어있다.
		if( saveDatalist == null ) 
		{
			World.Inst.GetUser().InitialzieUser( null );
			return;
		}
		
		// 계정정보가 있으면 계정정보와 함께 저장된 데이터를 불러온다.
		string key = "lostkeeperguest";

		// When logged out, the guest entry is loaded. When logged in, the account's own entry
		// wins. Without one, the guest entry is used only if it is unlinked or linked to this
		// account.
		if( LoginManager.Inst.IsLogin() == true )
		{
			key = LoginManager.Inst.GetAccountName();

			// 로그인 계정으로 저장된 파일이 없으면 게스트 데이터에 백업된 경우이다.
			if( saveDatalist.ContainsKey( key ) == false && saveDatalist.ContainsKey( "lostkeeperguest" ) == true )
			{
				// 게스트 계정 정보를 확인한다.
				string guestSaveData = saveDatalist[ "lostkeeperguest" ];
				string decryptGuestSaveData = Secure.Inst.Decrypt( guestSaveData );
				SaveData guestSavaData = JsonUtility.FromJson<SaveData>( decryptGuestSaveData );

				// 연결할 계정이 없거나 로그인 계정으로 실행중인 경우 게스트 데이터로 하여 시작한다.
				if( string.IsNullOrEmpty( guestSavaData.ConnectedAccountName ) || guestSavaData.ConnectedAccountName == key )
				{
					key = "lostkeeperguest";
				}
			}
		}

		// 연동된 계정 정보가 없다. (불러올 계정 정보가 없다.)
		if( key == null ) 
		{
			World.Inst.GetUser().InitialzieUser( null );
			return;
		}

		// 계정정보로 저장된 파일이 없다.
		if( saveDatalist.ContainsKey( key ) == false ) 
		{
			// Reached, for example, by a logged-in account whose only data is a guest entry linked
			// to another account. The user then starts without saved data.
			World.Inst.GetUser().InitialzieUser( null );
			return;
		}

		string saveData = saveDatalist[ key ];
		
		// Entries hold encrypted JSON and must be decrypted the same way WriteSaveFile encrypted
		// them.
		string decodeString = Secure.Inst.Decrypt( saveData );

		// Json형식의 문자열이면.
		SaveData data = JsonUtility.FromJson<SaveData>( decodeString );

		// 유저 생성.
		World.Inst.GetUser().InitialzieUser( data );
	}

	/// <summary>
	/// 유닛 카드 텍스쳐 읽기.
	/// </summary>
	public Texture2D LoadUnitCardTexure( string n )
	{
		// Null when no Texture2D exists at Textures/card/<n>. Unit and skill card art share this
		// folder.
		Texture2D result = Resources.Load( string.Format("Textures/card/{0}", n) ) as Texture2D;
		return result;
	}

	/// <summary>
	/// 스킬카드 텍스쳐 읽기.
	/// </summary>
	public Texture2D LoadSkillCardTexure( string n )
	{
		Texture2D result = Resources.Load( string.Format("Textures/card/{0}", n) ) as Texture2D;
		return result;
	}

	/// <summary>
	/// 속성 표시 텍스쳐 읽기.
	/// </summary>
	/// <param name="attribute">Attribute.</param>
	public Texture2D LoadSkillCardAttributeTexure( eAttribute attribute )
	{
		// Attributes other than these five return null.
		switch( attribute )
		{
		case eAttribute.Fire:
			return Resources.Load( "Textures/cardattribute/fire") as Texture2D;
		case eAttribute.Water:
			return Resources.Load( "Textures/cardattribute/water") as Texture2D;
		case eAttribute.Wood:
			return Resources.Load( "Textures/cardattribute/wood") as Texture2D;
		case eAttribute.Metal:
			return Resources.Load( "Textures/cardattribute/metal") as Texture2D;
		case eAttribute.Earth:
			return Resources.Load( "Textures/cardattribute/earth") as Texture2D;
		default:
			return null;
		}
	}

	/// <summary>
	/// 연결된 계정 이름.
	/// </summary>
	/// <returns>The connected account name.</returns>
	private string getConnectedAccountName()
	{
		// 로그인 상태면.
		if( LoginManager.Inst.IsLogin() == true )
		{
			// When logged in, the linked account is the login account itself.
			return LoginManager.Inst.GetAccountName();
		}

		// 게스트 정보를 확인한다.
		Dictionary<string, string> saveDatalist = LoadSaveDataList();

		// 비어있다.
		if( saveDatalist == null ) 
		{
			return null;
		}

		// 게스트 파일이 없다.
		if( saveDatalist.ContainsKey( "lostkeeperguest" ) == false ) 
		{
			return null;
		}

		string guestData = saveDatalist[ "lostkeeperguest" ];
		string decodeString = Secure.Inst.Decrypt( guestData );
		SaveData data = JsonUtility.FromJson<SaveData>( decodeString );
		// The account recorded in the guest entry, which may be null or empty.
		return data.ConnectedAccountName;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() 
	{
		if( _isStartGame == false ) 
		{
			return;
		}

		// Per-frame user updates run only after StartGame.
		World.Inst.GetUser().UpdateGame();
	}

	//////////////////세팅화면에서 언어 변경시 호출 //////////
	public void ChangeLanguage()
	{
		// 기존 UI 이벤트 핸들러는 제거한다. (이후 씬전환. 기존 씬 UI 이벤트를 이제 사용할 필요없다.)
		EventManager.Inst.ClearUIEventHandler();

		// Loads directly, without the fade and without changing GameState.
		SceneManager.LoadScene( "sc_changelanguage" );
	}
}
