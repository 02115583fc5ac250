// 스테이지, 던전 관련 enum.

public enum eStageType
{
	Story,
	SubStory,
	Ruin,
	Maze,
}

public enum eStageGrade
{
	None = 0,
	Normal,
	Hard,
}

public enum eStageState
{
	None = 0,
	Battle,
	BattleWait,
	DungeonSuccess,
	StageFail,
}

public enum eStageEvent
{
	Move_DungeonRoom,
	Start_DungeonEvent,
	Finish_DungeonEvent,
	Ambush,
}

public enum eDungeonEventType
{
	None = 0,
	Room = None,		// 방 (진행 중인 이벤트 없음) : StageManager 는 None, UIBattlePanel 은 Room 으로 본다
	Monster,
	BossMonster,
	Group,
	Trap,
	Potion,
	Gold,
	Buff,
	Card,
	Treasure,
}

public enum eDungeonRoomType
{
	None = 0,
	Empty,
	NormalRoom,
	StartRoom,
	BossRoom,
}

public enum eMoveStage
{
	Start,
	Forward,
	Left,
	Right,
	Back,
}

public enum eCheckMoveRoom
{
	None = 0,
	NotEnoughStamina,
	EtcError,
}

public enum eTreasureType
{
	None = 0,
	Bronze,
	Silver,
	Gold,
}

public enum eRewardEventType
{
	BronzeTreasure,
	SilverTreasure,
	GoldTreasure,
	Card,
}

public enum eRewardItemType
{
	Gold,
	Lua,
	Item,
	Gear,
	Card,
}

// 튜토리얼 진행 순서 (TutorialManager 는 이전 값 + 1 만 보여준다)
public enum eTutorialType
{
	None = 0,
	StageSelect1,
	StageSelect2,
	StageSelect3,
	StageMove,
	StageBattleStart,
	StageBattleInfo1,
	StageBattleInfo2,
	StageBattleInfo3,
	StageBattleInfo4,
	StageBattleInfo5,
	StageBattleInfo6,
	StageMoveAfterBattle,
	StageAmbush,
	StageAmbushCard1,
	StageAmbushCard2,
	StageAmbushCard3,
	StageAmbushCombo1,
	StageAmbushCombo2,
	StageAmbushCombo3,
	StagePotion,
	StageSearch,
	StageTreasure,
	StageLock,
	StageBoss,
	StageComplete,
	GearHelp,
	CardHelp,
}

// None 이면 튜토리얼 끝
public enum eTutorialStep
{
	None = 0,
	StepStart,
	StepDungeonClear,
}
