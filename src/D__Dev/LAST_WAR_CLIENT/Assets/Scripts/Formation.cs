using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds four slots of unit data ids, with 0 for an empty slot, plus front and back levels starting
/// at 1.
/// </summary>
public class Formation
{
	public static int MAX_FORMATION_LEVEL = 99;
	public static int MAX_FORMATION_UNIT_COUNT = 4;

	User _ownerUser;

	int _frontLevel;
	int _backLevel;
	int[] _registeredUnitList = new int[MAX_FORMATION_UNIT_COUNT];

	public Formation(User ownerUser)
	{
		_ownerUser = ownerUser;

		_frontLevel = 1;
		_backLevel = 1;

		for(int i = 0;i< _registeredUnitList.Length; ++i)
		   _registeredUnitList[i] = 0;
	}

	/// <summary>
	/// A saved list shorter than the slot count leaves the remaining slots unchanged, and extra
	/// entries are ignored. Levels are copied without range checks.
	/// </summary>
	public void InitializeBySaveData(ref SaveData.FormationData formationData)
	{
		if(null != formationData.RegisteredUnitList)
		{
			for(int i = 0; i < MAX_FORMATION_UNIT_COUNT; ++i)
			{
				if(i < formationData.RegisteredUnitList.Count)
				{
					_registeredUnitList[i] = formationData.RegisteredUnitList[i];
				}
			}
		}

		_frontLevel = formationData.FrontLevel;
		_backLevel = formationData.BackLevel;
	}

	// 시즌 유닛 등록 여부
	public bool CheckRegisterFormationUnit( int unitdataId)
	{
		List<ExploreRuinStageInfo> seasonList = _ownerUser.GetExploreRuinStageInfoList();
		foreach(ExploreRuinStageInfo info in seasonList)
		{
			if(info.unitDataID == unitdataId)
				return false;
		}
		return true;
	}

	// 유닛 등록
	public void RequestRegisterFormationUnit(int unitdataId, int formationIndex)
	{
		// 로그
		Log.Debug(LogModule.Unit, "Formation::RegisterFormationUnit : unitDataID {0} formationIndex {1}", unitdataId, formationIndex);

		// 시즌 유닛 확인
		if(false == CheckRegisterFormationUnit(unitdataId))
			return;

		// 등록 인덱스 확인
		if(formationIndex < 0 || MAX_FORMATION_UNIT_COUNT <= formationIndex)
		{
			// Error
			Log.Error(LogModule.Unit, "Formation::RegisterFormationUnit Error : Invalid formationIndex {0}", formationIndex);
			return;
		}
				
		// 변경하는 인덱스를 다른 인덱스에 등록하고 있는지 확인
		int nChangeIndex = -1;

		// 유닛을 장착하는 경우
		if(0 < unitdataId)
		{
			// 교체하려하는 유닛이 다른 인덱스에 등록한 상태인지 확인
			for(int index = 0; index < _registeredUnitList.Length; ++index)
			{
				if(unitdataId == _registeredUnitList[index])
				{
					nChangeIndex = index;
					
					// 다른 인덱스에 등록해 둔 유닛을 옮길 인덱스로 이동
					_registeredUnitList[index] = 0;
					break;
				}
			}

			// 사운드
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardSet");
		}
		// 유닛 탈착
		else
		{
			// 사운드
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardRemove");
		}
		
		// 다른 인덱스에 등록해둔 유닛이 있을 경우, 등록하려는 인덱스에 넣어둔 유닛을 옮김
		if(0 <= nChangeIndex)
			_registeredUnitList[nChangeIndex] = _registeredUnitList[formationIndex];
		
		// 등록
		_registeredUnitList[formationIndex] = unitdataId;
	}
	
	// 진형별 레벨 제한 확인
	public int GetLimitFomationLevel()
	{
		User user = World.Inst.GetUser();
		return User.GetMaxFormationLevel(user.Level);
	}

	// 진형 레벨업
	public void RequestLevelupFront()
	{
		User user = World.Inst.GetUser();
		
		// 로그
		Log.Debug(LogModule.Unit, "Formation::RequestLevelupFront");
		
		// 최고 레벨 확인
		if(MAX_FORMATION_LEVEL <= _frontLevel)
			return;

		// 캐릭터 레벨 제한 확인
		if (GetLimitFomationLevel () <= _frontLevel)
			return;
		
		// 골드 사용
		if(_ownerUser.Gold < GetNeedFrontLevelupGold())
			return;

		// The cost is taken at the level before the increment.
		_ownerUser.Gold -= GetNeedFrontLevelupGold();

		// 레벨업
		_frontLevel++;
		
		// UI
		UIEvent uiEvent = new UIEvent(UIEventCmd.FormationLevelup);
		SSingleton<EventManager>.Inst.ExecUIEventHandler(uiEvent);
	}

	public void RequestLevelupBack()
	{
		// 로그
		Log.Debug(LogModule.Unit, "Formation::RequestLevelupBack");

		// 최고 레벨 확인
		if(MAX_FORMATION_LEVEL <= _backLevel)
			return;
		
		// 캐릭터 레벨 제한 확인
		if (GetLimitFomationLevel () <= _backLevel)
			return;
		
		// 골드 사용
		if(_ownerUser.Gold < GetNeedBackLevelupGold())
			return;

		_ownerUser.Gold -= GetNeedBackLevelupGold();
		
		// 레벨업
		_backLevel++;
		
		// UI
		UIEvent uiEvent = new UIEvent(UIEventCmd.FormationLevelup);
		SSingleton<EventManager>.Inst.ExecUIEventHandler(uiEvent);
	}
	
	// 등록된 유닛 리스트
	public int[] GetFormationUnitList()
	{
		// Returns the live array, so writes by callers change the formation.
		return _registeredUnitList;
	}

	// 유닛 리스트에 스테이지 컨디션 적용
	public int[] GetStageFormationUnitList(int stageDataId)
	{
		// Returns a copy in which units forbidden for the stage become 0. Slot positions are kept.
		int[] list = new int[_registeredUnitList.Length];
		for(int i = 0; i < list.Length;++i)
		{
			if(true == isForbidStageUnit(stageDataId, _registeredUnitList[i]))
			{
				list[i] = 0;
			}
			else
			{
				list[i] = _registeredUnitList[i];
			}
		}

		return list;
	}

	bool isForbidStageUnit(int stageDataId, int unitDataId)
	{
		DTStage dtStage = DataManager.GetDTStage(stageDataId);
		for(int i = 0; i < dtStage.ForbidUnitList.Length; ++i)
		{
			if(unitDataId == dtStage.ForbidUnitList[i])
				return true;
		}
		return false;
	}
	
	// 등록된 유닛 조회
	public Unit GetFormationUnit(int formationIndex)
	{
		if(formationIndex < 0 || MAX_FORMATION_UNIT_COUNT <= formationIndex)
		{
			// Error
			Log.Error(LogModule.Unit, "Formation::GetFormationUnit Error : Invalid formationIndex {0}", formationIndex);
			return null;
		}
		
		if(_registeredUnitList[formationIndex] <= 0)
			return null;
		
		return _ownerUser.GetUnit(_registeredUnitList[formationIndex]);
	}
	
	public int GetFrontLevel()
	{
		return _frontLevel;
	}
	
	public int GetBackLevel()
	{
		return _backLevel;
	}
	
	// 진형 효과
	// 필드 공격력 보너스
	public float GetFrontBonus()
	{
		DTUnitFormation dt = DataManager.GetUnitFormation(eUnitFormationType.Front);
			
		// Level 1 gives Value, and each further level adds ValueRise. Example: Value 0.1 and
		// ValueRise 0.02 at level 5 give 0.18.
		return dt.Value + (_frontLevel - 1) * dt.ValueRise;
	}
	
	// 진형 효과
	// 이동 속도 보너스
	public float GetBackBonus()
	{
		DTUnitFormation dt = DataManager.GetUnitFormation(eUnitFormationType.Back);
			
		return dt.Value + (_backLevel - 1) * dt.ValueRise;
	}
	
	// 진형 강화에 필요한 골드
	public int GetNeedFrontLevelupGold()
	{
		// The cost grows with the square of the level: level 3 costs 9 × FORMATION_GOLD_COST.
		return (_frontLevel * _frontLevel) * Config.FORMATION_GOLD_COST;
	}
	
	// 진형 강화에 필요한 골드
	public int GetNeedBackLevelupGold()
	{
		return (_backLevel * _backLevel) * Config.FORMATION_GOLD_COST;
	}

	// 유닛이 진영에 등록된 인덱스
	public int GetFormationUnitIndex(int unitDataId)
	{
		for(int i = 0; i < _registeredUnitList.Length; ++i)
		{
			if(unitDataId == _registeredUnitList[i])
				return i;
		}

		// Returns -1 when the unit is not registered. Passing 0 finds the first empty slot.
		return -1;
	}
}
