using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one progress entry per achievement table row. _hasNew is true while at least one entry has
/// a reward that can be claimed.
/// </summary>
public class Achievement
{
	// 달성 플래그
	private bool _hasNew = false;
	
	// 진행 정보 리스트
	List<AchievementProgressInfo> _progressInfoList = new List<AchievementProgressInfo>();

	// Find_Combo 11 타입에서 조합에 사용된 카드리스트
	HashSet<int> _useComboList = new HashSet<int>();
    
    public Achievement()
	{
		_progressInfoList.Clear();

		Dictionary<int, DTAchievement> list = DataManager.GetDTAchievementList();
		foreach(KeyValuePair<int, DTAchievement> pair in list)
		{
            AchievementProgressInfo nPInfo = new AchievementProgressInfo();
            nPInfo.id = pair.Value.ID;
            nPInfo.dtAchievement = pair.Value;
			nPInfo.curValue = 0;
			nPInfo.completeCount = 0;

			_progressInfoList.Add(nPInfo);
		}

		_useComboList.Clear();

		_hasNew = false;
	}

	public void InitializeBySaveData(List<SaveData.AchievementData> achievementDataList, ref SaveData.AchievementSubData subDataInfo)
	{
		if(null == achievementDataList)
		{
			// Error
			return;
		}

		// 진행정보 초기화
		for(int index = 0; index < achievementDataList.Count; ++index)
		{
			// A saved id with no table row is logged and skipped. A table row missing from the
			// save keeps curValue 0 and completeCount 0.
			AchievementProgressInfo progressInfo = GetProgressInfo(achievementDataList[index].id);
			if(null == progressInfo)
			{
				Log.Error(LogModule.Achievement, "Achievement::InitializeBySaveData Error : Invalid achievementId : {0}", achievementDataList[index].id);
				continue;
			}

			// 진행수치, 보상 획득 수 초기화
			progressInfo.curValue = achievementDataList[index].curValue;
			progressInfo.completeCount = achievementDataList[index].completeCount;
		}

		// Find_Combo 11 타입에서 조합에 사용된 카드리스트
		_useComboList.Clear();
		if(null != subDataInfo.useComboList)
		{
			for(int index = 0; index < subDataInfo.useComboList.Count; ++index)
			{
				_useComboList.Add(subDataInfo.useComboList[index]);
			}
		}

		_hasNew = false;
		// The new-reward flag is not saved. It is rebuilt here from the loaded progress.
		ResetHasNewAchievement();
	}

	// 달성 플래그
	public void ResetHasNewAchievement()
	{
		_hasNew = false;
		for(int i = 0; i < _progressInfoList.Count; ++i)
		{
			if(false == CheckCompleteAchievement(_progressInfoList[i].id))
				continue;

			_hasNew = true;
			break;
		}
	}
    
    public List<AchievementProgressInfo> GetProgressInfoList()
	{
		return _progressInfoList;
	}

	public HashSet<int> GetUseComboList()
	{
		return _useComboList;
	}

	public AchievementProgressInfo GetProgressInfo(int id)
    {
		for(int i = 0; i < _progressInfoList.Count; ++i )
		{
            if(_progressInfoList[i].id == id)
                return _progressInfoList[i];
        }
        return null;
    }

	/// <summary>
	/// Returns the first matching entry in list order, so only one row per type and param gets
	/// progress. Ruin_Clear and Maze_Clear need Param to equal param, Find_Combo needs param in
	/// ParamList, and every other type ignores param.
	/// </summary>
	public AchievementProgressInfo GetProgressInfo(eAchievementType type, int param = 0)
	{
		for(int i = 0; i < _progressInfoList.Count; ++i )
		{
			if(_progressInfoList[i].dtAchievement.AchievementType == type)
			{
				switch(type)
				{
				// Param이 일치하는 경우 리턴
				case eAchievementType.Ruin_Clear:
				case eAchievementType.Maze_Clear:
					if(_progressInfoList[i].dtAchievement.Param == param)
						return _progressInfoList[i];
					break;

				// ParamList에 Param이 일치하는 경우 리턴
				case eAchievementType.Find_Combo:
					for(int j = 0; j < _progressInfoList[i].dtAchievement.ParamList.Length; ++j)
					{
						if(_progressInfoList[i].dtAchievement.ParamList[j] == param)
						{
							return _progressInfoList[i];
						}
					}
					break;

				// 타입만 일치하면 리턴
				default:
					return _progressInfoList[i];
				}

			}
        }
		return null;
	}
	
	public void AchievementEventHandler(AchievementEventInfo eventInfo)
	{
		if(null == eventInfo)
			return;

		// 진행도 정보 획득
		AchievementProgressInfo nPInfo = GetProgressInfo(eventInfo.EventType, eventInfo.Param);
		if(null == nPInfo)
			return;

		User user = World.Inst.GetUser();

		//  최대 보상횟수 정보와 비교
		if(nPInfo.completeCount == DTAchievement.MAX_GOAL_COUNT)
			return;

		// 현재 달성 정보와 비교
		if(nPInfo.dtAchievement.GoalValueList[nPInfo.dtAchievement.GoalValueList.Length-1] <= nPInfo.curValue)
			return;

		switch(eventInfo.EventType)
		{
		// eventInfo.param : 클리어한 스테이지, 기존에 클리어한 스테이지보다 더 큰 값일 경우 갱신
		case eAchievementType.Stage_Clear :
		{					   
			int param = eventInfo.Param;
			if(nPInfo.curValue < param)
				nPInfo.curValue = param;
			break;
		}
		// eventInfo.param : 클리어한 스테이지, eventInfo.subParam : 클리어한 유적 , 기존보다 더 클경우 갱신
		case eAchievementType.Ruin_Clear :
		{
			int param = eventInfo.Param;
			int subparam = eventInfo.SubParam;

			DTStage stage = DataManager.GetDTStage(param);

			// Progress is the 1-based position of the cleared ruin in the stage's list. Clearing
			// the third ruin sets 3 only if curValue is below 3.
			for(int i = 0; i < stage.RuinIDList.Length; ++i)
			{
				// 완료한 유적중 일치여부
				if(stage.RuinIDList[i] != subparam)
					continue;

				// 갱신
				int value = i+1;
				if(nPInfo.curValue < value)
				{
					nPInfo.curValue = value;
					break;
				}
			}
			break;
		}
		// eventInfo.param : 클리어한 메이즈, eventInfo.subParam : 클리어한 레벨 , 기존보다 더 클경우 갱신
		case eAchievementType.Maze_Clear :
		{
			int param = eventInfo.Param;
			int sub_param = eventInfo.SubParam;
			
			DTMaze maze = DataManager.GetDTMaze(param);

			if(nPInfo.curValue < sub_param)
				nPInfo.curValue = sub_param;
			break;
		}
		// + 1
		case eAchievementType.Unit_New :
			nPInfo.curValue += 1;
			break;
		// 유닛 최대 레벨, 기존보다 더 큰 값일 때 갱신
		case eAchievementType.Unit_Lv :
		{
			// Uses the highest level across every owned unit, not only the unit that raised the
			// event.
			List<Unit> unitList = user.GetUnitList();
			for( int i = 0; i < unitList.Count; ++i)
			{
				if(nPInfo.curValue < unitList[i].GetLevel())
				{
					nPInfo.curValue = unitList[i].GetLevel();
				}
			}
			break;
		}
		// 모든 레벨 합 체크
		// 모든 레벨의 합, 기존보다 더 큰 값일 때 갱신
		case eAchievementType.Unit_Lv_Sum :
		{
			List<Unit> unitList = user.GetUnitList();
			int sum = 0;
			for(int i = 0; i < unitList.Count; ++i)
			{
				sum += unitList[i].GetLevel();
			}

			// 갱신
			if(nPInfo.curValue < sum)
			{
				nPInfo.curValue = sum;
			}
			break;
		}
		
		// + 1
		case eAchievementType.Gacha_Sum :
			nPInfo.curValue += 1;
			break;
		
		// eventInfo.param : 카드 ID
		case eAchievementType.Card_New :
		{
			// 신규 발생
			nPInfo.curValue += 1;

			break;
		}
		// 카드 최대 레벨, 기존보다 더 큰 값일 때 갱신
		case eAchievementType.Card_Lv :
		{
			List<SkillCard> list = user.GetSkillCardList();
			for( int i = 0; i < list.Count; ++i)
			{
				if(nPInfo.curValue < list[i].GetLevel())
				{
					nPInfo.curValue = list[i].GetLevel();
				}
			}
			break;
		}
		// 모든 레벨 합 체크
		// 모든 레벨의 합, 기존보다 더 큰 값일 때 갱신
		case eAchievementType.Card_Lv_Sum :
		{
			List<SkillCard> list = user.GetSkillCardList();
			int sum = 0;
			for(int i = 0; i < list.Count; ++i)
			{
				sum += list[i].GetLevel();
			}

			// 갱신
			if(nPInfo.curValue < sum)
			{
				nPInfo.curValue = sum;
			}
			break;
		}
		case eAchievementType.Find_Combo :
		{
			// 갱신 정보
			int param = eventInfo.Param;

			// 이미 사용한 리스트 확인
			if(_useComboList.Contains(param))
				break;

			// 사용 리스트에 추가
			_useComboList.Add(param);

			// 갱신
			nPInfo.curValue += 1;
			break;
		}
		// These types add the amount carried in Param, while the group below adds 1 per event.
		case eAchievementType.Gear_Disassemble :
		case eAchievementType.Statue_Get :
		case eAchievementType.Potion_Get :
			nPInfo.curValue += eventInfo.Param;
			break;
		case eAchievementType.Card_Awaken :
		case eAchievementType.Gear_New :
		case eAchievementType.Gear_Enchant :
		case eAchievementType.Gear_Promotion :
		case eAchievementType.Statue_Use :
		case eAchievementType.Potion_Use :
		case eAchievementType.Achievement_Clear :
			nPInfo.curValue += 1;
			break;

		// Error
		default:
			Log.Error(LogModule.Achievement, "Achievement::AchievemnetEventHandler Error : Invalid EventType : {0}", eventInfo.EventType.ToString());
			return;
		}
		
		// 진행도가 최대치를 넘어서는 경우, 최대치로 수정
		if(nPInfo.dtAchievement.GoalValueList[nPInfo.dtAchievement.GoalValueList.Length-1] < nPInfo.curValue)
		{
			nPInfo.curValue = nPInfo.dtAchievement.GoalValueList[nPInfo.dtAchievement.GoalValueList.Length-1];
		}

		// 보상 획득 가능, 달성 플래그 설정
		if(CheckCompleteAchievement(nPInfo.id))
		{
			_hasNew = true;
			SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.ChangeAchievement));
		}

		// 갱신된 업적 구글 클라우드에 기록
		LoginManager.Inst.RegisterAchievement( nPInfo.dtAchievement.Google, getMaxStepValue(nPInfo.id));

		// 로그
		Log.Debug(LogModule.Achievement, "Achievement::AchievementEventHandler : ID : {0} EventType : {1} Value : {2} MaxStep:{3}", 
			nPInfo.id, eventInfo.EventType.ToString(), nPInfo.curValue, getMaxStepValue(nPInfo.id));
    }
	public bool IsHasNewAchievement()
	{
		return _hasNew;
	}

	/// <summary>
	/// Scans from the highest goal down. With goals {10, 50, 100} and curValue 60 it returns 2. It
	/// reads MAX_GOAL_COUNT entries, so GoalValueList needs at least that many.
	/// </summary>
	int getMaxStepValue(int id)
	{
		AchievementProgressInfo nPInfo = GetProgressInfo (id);
		if(nPInfo == null)
			return 0;
		
		// 사용하지 않는 항목 패스
		if(!nPInfo.dtAchievement.Use)
			return 0;

		// 현재 달성 정보와 비교
		for(int g = DTAchievement.MAX_GOAL_COUNT - 1; 0 <= g; g--)
		{
			if(nPInfo.dtAchievement.GoalValueList[g] <= nPInfo.curValue)
			{
				return g + 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Claimable when the row is in use, not every step is claimed, and curValue reaches the goal
	/// at index completeCount. Steps are claimed one at a time in order.
	/// </summary>
	public bool CheckCompleteAchievement( int id )
	{
		User user = World.Inst.GetUser();

		// 진행도 구조체를 찾는다.
		AchievementProgressInfo nPInfo = GetProgressInfo(id);

		if (nPInfo == null)
       	     return false;

		// 사용하지 않는 항목 패스
		if(!nPInfo.dtAchievement.Use)
			return false;

		//  최대 보상횟수 정보와 비교
		if(DTAchievement.MAX_GOAL_COUNT <= nPInfo.completeCount)
			return false;

		// 완료 정보와 비교
		if(nPInfo.curValue < nPInfo.dtAchievement.GoalValueList[nPInfo.completeCount])
			return false;

		return true;
	}

	public void RequestCompleteAchievement( int id )
	{
		// 로그
		Log.Debug(LogModule.Achievement, "Achievement::RequestCompleteAchievement : ID : {0}", id);

		// 유저 정보 획득
		User user = World.Inst.GetUser();

		// 업적 구조체 획득 (클리어 조건은 이미 확인함)
		AchievementProgressInfo nPInfo = GetProgressInfo(id);
		if(null == nPInfo)
		{
			// Error 업데이트 누락을 확인
			Log.Error(LogModule.Achievement, "Achievement::RequestCompleteAchievement Error : Invalid ID : {0}", id);
			return;
		}

		// 완료 조건 확인
		if(CheckCompleteAchievement(id) == false)
		{
			// Error 조건이 부합하는지 체크 실패
			Log.Error(LogModule.Achievement, "Achievement::RequestCompleteAchievement Error : Check Fail : {0}", id);
			return;
		}

		// 보상 획득
		user.Lua += nPInfo.dtAchievement.RewardLuaList[nPInfo.completeCount];

		// 완료 횟수 증가
		nPInfo.completeCount++;

		// 달성조건 갱신
		AchievementEventHandler(new AchievementEventInfo(eAchievementType.Achievement_Clear));

		// 달성플래그 재확인
		ResetHasNewAchievement();

		// 리스트 갱신
		SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.CompleteAchievement));
    }
}
