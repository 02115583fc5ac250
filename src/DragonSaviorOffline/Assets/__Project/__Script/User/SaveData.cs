/*
 * Serializable snapshot of one player's save: profile values, currencies, stamina timing, stage
 * progress and reward records, and owned units, cards, gear and items stored as flat struct lists.
 * Int lists hold ids. The nested structs carry the fields the logic classes rebuild from, since
 * Unit and SkillCard take UnitData and SkillCardData in their constructors.
 */
using System;
using System.Collections.Generic;

// 저장 데이터 (JsonUtility 로 직렬화, 필드명이 곧 Json 키이다)
// GameManager.MakeSaveData 에서 작성, User.InitialzieUser 에서 읽는다.
[Serializable]
public class SaveData
{
	[Serializable]
	public struct UnitData
	{
		/// <summary>
		/// Unit table id; on load, Unit raises Level to at least 1 and Exp to at least 0.
		/// </summary>
		public int DataID;
		public int Level;
		public int Exp;
		public List<int> EquipCardList;		// 슬롯별 장착 카드 DataID (0=없음)
		public List<long> EquipGearList;	// 장착 장비 ID
		public List<int> PropPointList1;	// 특성 그룹별 스탯 강화 포인트
		/// <summary>
		/// Groups 2 and 3 use the same layout. On load, each value is clamped to
		/// 0..MAX_UNIT_PROPERTY_LEVEL, and entries beyond the property count are dropped.
		/// </summary>
		public List<int> PropPointList2;
		public List<int> PropPointList3;
	}

	[Serializable]
	public struct SkillCardData
	{
		public int DataID;
		/// <summary>
		/// SkillCard's load constructor clamps this into 1..MAX_SKILL_CARD_LEVEL.
		/// </summary>
		public int Level;
		/// <summary>
		/// 0 means the card has no combination passive.
		/// </summary>
		public int CombinationPassiveSkillID;
		public int CombinationPassiveSkillLevel;
	}

	[Serializable]
	public struct GearData
	{
		/// <summary>
		/// Instance id, distinct from DataID; a unit's EquipGearList stores these ids.
		/// </summary>
		public long ID;
		public int DataID;
		public int EnchantCount;			// 강화 횟수
		public int EquipComposeItemID;		// 승화로 장착된 아이템 ID
		public List<int> AddStatList;		// (int)eStat
		public List<int> AddStatMValueList;	// 스탯값 x1000
	}

	[Serializable]
	public struct ItemData
	{
		public long ID;
		public int DataID;
		public int ItemCount;
	}

	[Serializable]
	public struct ClearSubStoryStageData
	{
		public int clearStageID;
		public int clearDungeonCount;
	}

	[Serializable]
	public struct ExploreRuinStageData
	{
		public int ruinStageID;
		public int unitDataID;
		public long startTimeTick;
	}

	[Serializable]
	public struct AchievementData
	{
		public int id;
		public int curValue;
		public int completeCount;
	}

	[Serializable]
	public struct AchievementSubData
	{
		public List<int> useComboList;		// 업적용 사용한 조합
	}

	[Serializable]
	public struct CardBookData
	{
		public List<int> AcquireCardDataList;
		public List<int> CompletedCardBookList;
	}

	[Serializable]
	public struct FormationData
	{
		public int FrontLevel;
		public int BackLevel;
		public List<int> RegisteredUnitList;
	}

	public int SaveVersion;						// 저장파일 버전
	public string ConnectedAccountName;			// 연결된 계정 (없으면 게스트)
	public bool ReceivedSupporterReward1;

	// 유저값
	public int Level;
	public int Exp;
	public int Gold;
	public int Lua;
	public int EssenceFire;
	public int EssenceWater;
	public int EssenceWood;
	public int EssenceMetal;
	public int EssenceEarth;
	public int Stamina;
	public int AddGearSlotCount;
	public int ClearLastStageID;
	public int ClearLastStageDungeonCount;
	public int ClearLastHardStageID;
	public int ClearLastHardStageDungeonCount;
	public long LastChargeStaminaTimeTicks;
	public bool SkipTutorial;

	// 진행 기록
	public List<int> ReceiveClearStageRewardList;
	public List<int> ReceiveClearHardStageRewardList;
	public List<int> ReceiveClearSubStoryStageRewardList;
	public List<int> ReceiveClearHardStageSpecialRewardList;
	public List<int> ClearRuinDataList;
	public List<int> ClearMazeDataList;
	public List<ClearSubStoryStageData> ClearSubStoryStageDataList;

	// 보유
	public List<UnitData> UnitDataList;
	public List<SkillCardData> SkillCardDataList;
	public List<GearData> GearDataList;
	public List<ItemData> ItemDataList;
	public List<int> BuyRecordedGoodsList;
	public List<int> UseComboList;				// 발견한 조합
	public List<ExploreRuinStageData> ExploreRuinStageDataList;

	// 업적, 도감, 진영
	public List<AchievementData> AchievementDataList;
	public AchievementSubData AchievementSubDataInfo;
	public CardBookData CardBookDataInfo;
	public FormationData FormationDataInfo;
}
