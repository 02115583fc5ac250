using System.Collections.Generic;

// 보상 / 진행 정보 구조체 (필드 단위로 채워서 쓴다)

public struct RewardItemInfo
{
	public eRewardEventType rewardEventType;
	public eRewardItemType rewardItemType;
	public int dataId;		// DTItem / DTGear / DTSkillCard ID
	public int count;
}

public struct RewardUnitExpInfo
{
	public int dataId;
	public int prevLevel;
	public int prevExp;		// 이전 경험치량
	public int level;
	public int exp;			// 현재 경험치량
}

public struct RewardUserExpInfo
{
	public int prevLevel;
	public int prevExp;
	public int level;
	public int exp;
}

// 탐색중인 유적 정보
public struct ExploreRuinStageInfo
{
	public int ruinStageID;		// 유적 데이터
	public int unitDataID;		// 유닛 정보
	public long startTimeTick;	// 탐색 시작 시간 (DateTime.Ticks)
}

// 유적 탐색 완료 보상
public struct ExploreRuinStageRewardInfo
{
	public int unitDataID;
	public int acquireUnitExp;
	public int prevUnitLevel;
	public int prevUnitExp;
	public int unitLevel;
	public int unitExp;
	public List<int> acquireItemList;	// 획득 아이템 리스트
}

// 클리어한 서브스토리 스테이지 정보
public struct ClearSubStoryStageInfo
{
	public int clearStageID;
	public int clearDungeonCount;
}

// 전투후 월드맵에서 보상 연출을 위한 예약정보
public struct ReserveWorldMapAnimInfo
{
	public bool isReserveAnim;
	public eStageGrade clearStageGrade;
	public int clearStageID;			// 신규 스테이지가 아닌 단계 스테이지일수도 있다
	public int clearStageDungeonIndex;
}
