/*
 * A player unit with a level and experience, gear equipped one per gear type, a fixed row of skill
 * card slots, and property points in three groups. Equipment is linked both ways: the unit stores
 * gear ids and card data ids, each Gear or SkillCard stores the unit's data id, and the equip and
 * unequip paths update both sides. A unit loaded from SaveData.UnitData copies the raw ids;
 * InitEquip then runs once the user's gear and cards exist, drops stale entries and sets the
 * back-links. The unit earns one property point per level and spends them per property, with a
 * gold-priced reset.
 */
using System.Collections.Generic;

public class Unit
{
	//장착 스킬카드 슬롯 수
	public static int MAX_EQUIP_SKILL_CARD_COUNT = 5;
	//같은 속성 장비 보너스 (%)
	public static int GEAR_ATTRIBUTE_BONUS_PERCENT = 10;
	//특성 오픈 레벨 간격 : Index n 은 1 + n*간격 레벨에 오픈
	public static int PROPERTY_OPEN_LEVEL_STEP = 4;
	//특성 초기화 비용 : 사용한 포인트당 골드
	public static int RESET_PROPERTY_COST_PER_POINT = 100;

	/// <summary>
	/// Unit table id, also the value gear and cards store to mark which unit holds them.
	/// </summary>
	private int _dataId = 0;
	private int _level = 1;
	private int _exp = 0;

	//장착 장비 ID (타입별 1개)
	private List<long> _equipGearList = new List<long>();
	//슬롯별 장착 카드 DataID, 0=없음
	private int[] _equipSkillCardList = new int[MAX_EQUIP_SKILL_CARD_COUNT];
	//특성 포인트 [그룹][Index]
	private int[][] _propertyPointList = new int[ContentsHelper.MAX_UNIT_PROPERTY_GROUP_COUNT][];

	public Unit(int unitDataId)
	{
		_dataId = unitDataId;
		_level = 1;
		_exp = 0;
		_equipGearList.Clear();
		for(int i=0; i<_equipSkillCardList.Length; ++i)
		{
			_equipSkillCardList[i] = 0;
		}
		// Every group gets its own array of MAX_UNIT_PROPERTY_COUNT zeros.
		for(int i=0; i<_propertyPointList.Length; ++i)
		{
			_propertyPointList[i] = new int[ContentsHelper.MAX_UNIT_PROPERTY_COUNT];
		}
	}

	//회귀시 저장되어있던값 셋팅, 장착정보 연결은 InitEquip
	public Unit(SaveData.UnitData unitData) : this(unitData.DataID)
	{
		// Saved values are floored at level 1 and 0 exp; no upper cap is applied here.
		_level = (1 < unitData.Level) ? unitData.Level : 1;
		_exp = (0 < unitData.Exp) ? unitData.Exp : 0;

		if(null != unitData.EquipGearList)
		{
			// Raw ids are copied without checks; InitEquip filters them later.
			_equipGearList.AddRange(unitData.EquipGearList);
		}
		if(null != unitData.EquipCardList)
		{
			// Saved slots beyond the slot count are dropped.
			for(int i=0; i<unitData.EquipCardList.Count && i<_equipSkillCardList.Length; ++i)
			{
				_equipSkillCardList[i] = unitData.EquipCardList[i];
			}
		}
		// Save lists 1 to 3 map to array indexes 0 to 2 here, while the public property methods
		// take groups 1 to 3.
		setPropertyPointList(0, unitData.PropPointList1);
		setPropertyPointList(1, unitData.PropPointList2);
		setPropertyPointList(2, unitData.PropPointList3);
	}

	private void setPropertyPointList(int groupIndex, List<int> pointList)
	{
		if(null == pointList)
		{
			return;
		}
		int[] points = _propertyPointList[groupIndex];
		for(int i=0; i<pointList.Count && i<points.Length; ++i)
		{
			// If the max were 5, a saved -2 would become 0 and a saved 9 would become 5.
			points[i] = System.Math.Min(System.Math.Max(pointList[i], 0), ContentsHelper.MAX_UNIT_PROPERTY_LEVEL);
		}
	}

	public int GetDataID()
	{
		return _dataId;
	}

	public DTUnit GetDTUnit()
	{
		return DataManager.GetDTUnit(_dataId);
	}

	#region Level / Exp
	public int GetLevel()
	{
		return _level;
	}
	public int GetExp()
	{
		return _exp;
	}

	//레벨업에 필요한 경험치, 0=최대레벨
	public static int GetUnitLevelUpNeedExp(int level)
	{
		DTUnitExp dtUnitExp = DataManager.GetDTUnitExp(level);
		// A missing row or a negative NeedExp counts as max level and returns 0.
		if(null == dtUnitExp || dtUnitExp.NeedExp < 0)
		{
			return 0;
		}
		return dtUnitExp.NeedExp;
	}

	//경험치 획득 (보상, 탐색, 경험치 아이템)
	public void RequestAcquireExp(int exp)
	{
		if(0 >= exp)
		{
			return;
		}

		int prevLevel = _level;
		// realExp is the pool of old exp plus the gain, spent level by level.
		int realExp = _exp + exp;

		// Example: a level 1 unit with 30 exp gains 100. If level 1 needs 80 and level 2 needs
		// 100, the pool of 130 pays for level 2 and leaves 50, short of the next 100, so the unit
		// ends at level 2 with 50 exp.
		while(true)
		{
			int needExp = GetUnitLevelUpNeedExp(_level);
			// At max level the remaining pool is discarded and exp becomes 0.
			if(0 == needExp)
			{
				//최대레벨 - 경험치 낭비
				_exp = 0;
				break;
			}
			if(realExp < needExp)
			{
				_exp = realExp;
				break;
			}
			//레벨업
			realExp -= needExp;
			++_level;
		}

		Log.Debug(LogModule.Unit, "Unit::RequestAcquireExp : Unit:{0} AddExp:{1} Level:{2}->{3} Exp:{4}", _dataId, exp, prevLevel, _level, _exp);

		// The achievement events fire once per call, however many levels were gained.
		if(prevLevel < _level)
		{
			//업적
			User user = World.Inst.GetUser();
			user.GetAchievement().AchievementEventHandler( new AchievementEventInfo(eAchievementType.Unit_Lv) );
			user.GetAchievement().AchievementEventHandler( new AchievementEventInfo(eAchievementType.Unit_Lv_Sum) );
		}
	}

	//전투력 : 최대HP/10 + 공격력 + 방어력 (장비,카드,특성 포함)
	public int GetUnitPower()
	{
		if(null == GetDTUnit())
		{
			return 0;
		}
		Stat stat = new Stat();
		stat.InitializeUnitStat(this);
		// Example: 1200 max HP, 150 attack and 80 defense give 120 + 150 + 80 = 350; integer
		// division drops any HP remainder.
		return stat.HPMAX / 10 + stat.ATT + stat.DEF;
	}
	#endregion

	#region Gear
	public Gear GetEquipGear(eGearType gearType)
	{
		User user = World.Inst.GetUser();
		// Returns the first listed gear of that type; ids whose gear or table row is missing are
		// skipped.
		for(int i=0; i<_equipGearList.Count; ++i)
		{
			Gear gear = user.GetGear(_equipGearList[i]);
			if(null == gear || null == gear.GetDTGear())
			{
				continue;
			}
			if(gearType == gear.GetDTGear().GearType)
			{
				return gear;
			}
		}
		return null;
	}

	public long[] GetEquipGearList()
	{
		// Callers get a copy; changing it does not touch the unit.
		return _equipGearList.ToArray();
	}

	//장비 장착, 같은 타입 장비는 교체
	public void RequestEquipGear(long gearId)
	{
		User user = World.Inst.GetUser();
		Gear gear = user.GetGear(gearId);
		if(null == gear || null == gear.GetDTGear())
		{
			Log.Error(LogModule.Unit, "Unit::RequestEquipGear Error : Invalid GearId:{0}", gearId);
			return;
		}
		// Gear already on this unit needs nothing; gear on another unit is refused rather than
		// moved.
		if(_dataId == gear.GetEquipUnitDataId())
		{
			return;
		}
		if(0 < gear.GetEquipUnitDataId())
		{
			Log.Error(LogModule.Unit, "Unit::RequestEquipGear Error : Other Unit Equiped GearId:{0} Unit:{1}", gearId, gear.GetEquipUnitDataId());
			return;
		}

		// Gear of the same type is unequipped first, which keeps one gear per type.
		Gear prevGear = GetEquipGear(gear.GetDTGear().GearType);
		if(null != prevGear)
		{
			RequestUnEquipGear(prevGear.GetID());
		}

		_equipGearList.Add(gearId);
		gear.EquipUnit(_dataId);

		Log.Debug(LogModule.Unit, "Unit::RequestEquipGear : Unit:{0} GearId:{1}", _dataId, gearId);
	}

	public void RequestUnEquipGear(long gearId)
	{
		// Removal from this unit's list decides success; the gear's back-link is cleared only if
		// it still points to this unit.
		if(!_equipGearList.Remove(gearId))
		{
			Log.Error(LogModule.Unit, "Unit::RequestUnEquipGear Error : Not Equiped GearId:{0}", gearId);
			return;
		}

		Gear gear = World.Inst.GetUser().GetGear(gearId);
		if(null != gear && _dataId == gear.GetEquipUnitDataId())
		{
			gear.UnEquipUnit();
		}

		Log.Debug(LogModule.Unit, "Unit::RequestUnEquipGear : Unit:{0} GearId:{1}", _dataId, gearId);
	}

	//유닛과 같은 속성 장비 보너스 (%)
	public int GetGearBonusPercent(DTGear dtGear)
	{
		DTUnit dtUnit = GetDTUnit();
		if(null == dtGear || null == dtUnit)
		{
			return 0;
		}
		// Gear with no attribute never gets the bonus; otherwise the gear's attribute must match
		// the unit's.
		if(eAttribute.None == dtGear.Attribute || dtUnit.Attribute != dtGear.Attribute)
		{
			return 0;
		}
		return GEAR_ATTRIBUTE_BONUS_PERCENT;
	}

	//로드후 장착정보 연결 (장비, 카드)
	public void InitEquip()
	{
		User user = World.Inst.GetUser();

		// Keeps a gear id only if the gear and its table row exist, no other unit claims it, and
		// its type is not taken yet, so the first gear of each type wins. Among units, whichever
		// runs InitEquip first keeps a shared gear.
		List<long> equipGearList = new List<long>();
		List<eGearType> equipGearTypeList = new List<eGearType>();
		for(int i=0; i<_equipGearList.Count; ++i)
		{
			Gear gear = user.GetGear(_equipGearList[i]);
			if(null == gear || null == gear.GetDTGear())
			{
				continue;
			}
			if(0 < gear.GetEquipUnitDataId() && _dataId != gear.GetEquipUnitDataId())
			{
				continue;
			}
			if(equipGearTypeList.Contains(gear.GetDTGear().GearType))
			{
				continue;
			}
			equipGearList.Add(gear.GetID());
			equipGearTypeList.Add(gear.GetDTGear().GearType);
			// Sets the gear's back-link for loaded data.
			gear.EquipUnit(_dataId);
		}
		_equipGearList = equipGearList;

		for(int i=0; i<_equipSkillCardList.Length; ++i)
		{
			if(0 == _equipSkillCardList[i])
			{
				continue;
			}
			SkillCard card = user.GetSkillCard(_equipSkillCardList[i]);
			// This loop sets each card's unit id as it goes, so a card listed twice keeps only its
			// first slot: the later slot sees a nonzero id and is cleared. Cards claimed by a unit
			// processed earlier are cleared the same way.
			if(null == card || 0 < card.GetEquipUnitDataId())
			{
				//없거나 다른유닛(또는 다른슬롯)에 장착된 카드
				_equipSkillCardList[i] = 0;
				continue;
			}
			card.EquipUnit(_dataId);
		}
	}
	#endregion

	#region SkillCard
	public int[] GetEquipSkillCardList()
	{
		// Returns the live array, not a copy; writes through it bypass the card back-links.
		return _equipSkillCardList;
	}

	//카드 장착 (슬롯에 있던 카드는 해제)
	public void RequestEquipSkillCard(int slotIndex, int cardDataId)
	{
		if(0 > slotIndex || _equipSkillCardList.Length <= slotIndex)
		{
			Log.Error(LogModule.Unit, "Unit::RequestEquipSkillCard Error : Invalid Slot:{0}", slotIndex);
			return;
		}

		User user = World.Inst.GetUser();
		SkillCard card = user.GetSkillCard(cardDataId);
		DTUnit dtUnit = GetDTUnit();
		if(null == card || null == card.GetDTSkillCard() || null == dtUnit)
		{
			Log.Error(LogModule.Unit, "Unit::RequestEquipSkillCard Error : Invalid Card:{0}", cardDataId);
			return;
		}
		// A card held by another unit is refused; a card already on this unit is allowed and gets
		// moved.
		if(0 < card.GetEquipUnitDataId() && _dataId != card.GetEquipUnitDataId())
		{
			Log.Error(LogModule.Unit, "Unit::RequestEquipSkillCard Error : Other Unit Equiped Card:{0} Unit:{1}", cardDataId, card.GetEquipUnitDataId());
			return;
		}
		// The card's attribute must equal the unit's.
		if(dtUnit.Attribute != card.GetDTSkillCard().Attribute)
		{
			Log.Error(LogModule.Unit, "Unit::RequestEquipSkillCard Error : Invalid Attribute Card:{0}", cardDataId);
			return;
		}

		//같은 유닛의 다른 슬롯에 있으면 이동
		for(int i=0; i<_equipSkillCardList.Length; ++i)
		{
			// Old slots are cleared directly, without unequipping, because the card's link to this
			// unit is set again below.
			if(cardDataId == _equipSkillCardList[i])
			{
				_equipSkillCardList[i] = 0;
			}
		}

		// The target slot's current card is then released with its back-link before the new id is
		// written.
		RequestUnEquipSkillCard(slotIndex);

		_equipSkillCardList[slotIndex] = cardDataId;
		card.EquipUnit(_dataId);

		Log.Debug(LogModule.Unit, "Unit::RequestEquipSkillCard : Unit:{0} Slot:{1} Card:{2}", _dataId, slotIndex, cardDataId);
	}

	public void RequestUnEquipSkillCard(int slotIndex)
	{
		if(0 > slotIndex || _equipSkillCardList.Length <= slotIndex)
		{
			Log.Error(LogModule.Unit, "Unit::RequestUnEquipSkillCard Error : Invalid Slot:{0}", slotIndex);
			return;
		}
		if(0 == _equipSkillCardList[slotIndex])
		{
			return;
		}

		SkillCard card = World.Inst.GetUser().GetSkillCard(_equipSkillCardList[slotIndex]);
		if(null != card && _dataId == card.GetEquipUnitDataId())
		{
			card.UnEquipUnit();
		}
		_equipSkillCardList[slotIndex] = 0;
	}

	public void RequestSwapSkillCardEquipIndex(int fromSlotIndex, int toSlotIndex)
	{
		if(0 > fromSlotIndex || _equipSkillCardList.Length <= fromSlotIndex
			|| 0 > toSlotIndex || _equipSkillCardList.Length <= toSlotIndex)
		{
			Log.Error(LogModule.Unit, "Unit::RequestSwapSkillCardEquipIndex Error : Invalid Slot:{0} {1}", fromSlotIndex, toSlotIndex);
			return;
		}
		// A plain swap of ids; card links stay as they are because both cards remain on this unit,
		// and swapping a slot with itself does nothing.
		int temp = _equipSkillCardList[fromSlotIndex];
		_equipSkillCardList[fromSlotIndex] = _equipSkillCardList[toSlotIndex];
		_equipSkillCardList[toSlotIndex] = temp;
	}

	//자동장착 : 같은 속성의 장착가능 카드를 등급, 레벨 순으로
	public void RequestAutoEquipSkillCard()
	{
		User user = World.Inst.GetUser();
		DTUnit dtUnit = GetDTUnit();
		if(null == dtUnit)
		{
			return;
		}

		// All cards are released first, so the cards now equipped compete again in the sort.
		RequestAllUnEquipSkillCard();

		List<SkillCard> cardList = user.GetSkillCardList().FindAll( (card) =>
		{
			// Candidates are free cards with a table row and the unit's attribute.
			return 0 >= card.GetEquipUnitDataId()
				&& null != card.GetDTSkillCard()
				&& dtUnit.Attribute == card.GetDTSkillCard().Attribute;
		} );
		cardList.Sort(sortAutoEquipSkillCard);

		// The best cards fill the slots from 0 upward; with fewer cards than slots, the rest stay
		// empty.
		for(int i=0; i<cardList.Count && i<_equipSkillCardList.Length; ++i)
		{
			_equipSkillCardList[i] = cardList[i].GetDataID();
			cardList[i].EquipUnit(_dataId);
		}
	}

	public void RequestAllUnEquipSkillCard()
	{
		for(int i=0; i<_equipSkillCardList.Length; ++i)
		{
			RequestUnEquipSkillCard(i);
		}
	}

	//각성으로 카드 DataID 가 바뀐경우
	public void ChangeEquipSkillCardDataID(int prevCardDataId, int newCardDataId)
	{
		for(int i=0; i<_equipSkillCardList.Length; ++i)
		{
			if(prevCardDataId == _equipSkillCardList[i])
			{
				_equipSkillCardList[i] = newCardDataId;
			}
		}
	}

	private int sortAutoEquipSkillCard(SkillCard lhs, SkillCard rhs)
	{
		// Higher rank first, then higher level, then lower data id; two cards of equal rank at
		// levels 5 and 3 put the level 5 card first.
		if(lhs.GetDTSkillCard().CardRankType != rhs.GetDTSkillCard().CardRankType)
		{
			return (lhs.GetDTSkillCard().CardRankType > rhs.GetDTSkillCard().CardRankType) ? -1 : 1;
		}
		if(lhs.GetLevel() != rhs.GetLevel())
		{
			return (lhs.GetLevel() > rhs.GetLevel()) ? -1 : 1;
		}
		return lhs.GetDataID().CompareTo(rhs.GetDataID());
	}
	#endregion

	#region Property (특성) : group 1~3, index 0~7
	/// <summary>
	/// Groups are 1-based here, unlike the 0-based array behind them.
	/// </summary>
	private bool isValidProperty(int group, int index)
	{
		return 1 <= group && group <= _propertyPointList.Length
			&& 0 <= index && index < ContentsHelper.MAX_UNIT_PROPERTY_COUNT;
	}

	public DTUnitProperty GetDTUnitProperty(int group, int index)
	{
		DTUnit dtUnit = GetDTUnit();
		if(null == dtUnit || null == dtUnit.PropertyGroupList || !isValidProperty(group, index))
		{
			return null;
		}
		// A unit whose table lists fewer property groups returns null for the higher groups.
		if(dtUnit.PropertyGroupList.Length < group)
		{
			return null;
		}
		DTUnitPropertyGroup dtGroup = DataManager.GetDTUnitPropertyGroup(dtUnit.PropertyGroupList[group-1]);
		if(null == dtGroup || null == dtGroup.PropertyList || dtGroup.PropertyList.Length <= index)
		{
			return null;
		}
		return DataManager.GetDTUnitProperty(dtGroup.PropertyList[index]);
	}

	//해당 특성에 사용한 포인트
	public int GetUnitPropertyLevel(int group, int index)
	{
		if(!isValidProperty(group, index))
		{
			return 0;
		}
		return _propertyPointList[group-1][index];
	}

	public int[] GetPropertyPointList(int group)
	{
		if(1 > group || _propertyPointList.Length < group)
		{
			// An out-of-range group gets a fresh zero array, so callers never receive null.
			return new int[ContentsHelper.MAX_UNIT_PROPERTY_COUNT];
		}
		return _propertyPointList[group-1];
	}

	//유닛 레벨에 의해 오픈되었는가
	public bool IsActiveProperty(int group, int index)
	{
		if(!isValidProperty(group, index))
		{
			return false;
		}
		// With a step of 4, index 0 opens at level 1, index 1 at level 5 and index 2 at level 9.
		return (1 + index * PROPERTY_OPEN_LEVEL_STEP) <= _level;
	}

	//레벨당 1포인트
	public int GetTotalPropertyPoint()
	{
		return _level;
	}

	private int getUsedPropertyPoint()
	{
		int used = 0;
		for(int i=0; i<_propertyPointList.Length; ++i)
		{
			for(int j=0; j<_propertyPointList[i].Length; ++j)
			{
				used += _propertyPointList[i][j];
			}
		}
		return used;
	}

	public int GetLeftPropertyPoint()
	{
		// Example: a level 10 unit with 7 points spent has 3 left.
		int left = GetTotalPropertyPoint() - getUsedPropertyPoint();
		// Never negative: more points used than earned reads as 0.
		return (0 < left) ? left : 0;
	}

	public bool CheckConsumePropertyPoint(int group, int index)
	{
		if(!IsActiveProperty(group, index))
		{
			return false;
		}
		if(null == GetDTUnitProperty(group, index))
		{
			return false;
		}
		if(0 >= GetLeftPropertyPoint())
		{
			return false;
		}
		// Each property is capped at MAX_UNIT_PROPERTY_LEVEL points.
		if(ContentsHelper.MAX_UNIT_PROPERTY_LEVEL <= _propertyPointList[group-1][index])
		{
			return false;
		}
		return true;
	}

	public void RequestConsumePropertyPoint(int group, int index)
	{
		if(!CheckConsumePropertyPoint(group, index))
		{
			Log.Error(LogModule.Unit, "Unit::RequestConsumePropertyPoint Error : Check Fail Group:{0} Index:{1}", group, index);
			return;
		}
		++_propertyPointList[group-1][index];

		Log.Debug(LogModule.Unit, "Unit::RequestConsumePropertyPoint : Unit:{0} Group:{1} Index:{2} Point:{3}", _dataId, group, index, _propertyPointList[group-1][index]);
	}

	//특성 초기화 비용 (골드)
	public int GetResetPropertyCost()
	{
		// Example: 6 used points at 100 gold each cost 600.
		return getUsedPropertyPoint() * RESET_PROPERTY_COST_PER_POINT;
	}

	public bool CheckResetPropertyPoint()
	{
		if(0 >= getUsedPropertyPoint())
		{
			return false;
		}
		if(World.Inst.GetUser().Gold < GetResetPropertyCost())
		{
			return false;
		}
		return true;
	}

	//특성 초기화, force=true 는 무료 (세이브 버전 갱신)
	public void RequestResetPropertyPoint(bool force = false)
	{
		// force skips the checks and charges nothing; the points are cleared even when none were
		// used.
		if(!force)
		{
			if(!CheckResetPropertyPoint())
			{
				Log.Error(LogModule.Unit, "Unit::RequestResetPropertyPoint Error : Check Fail");
				return;
			}
			// Gold is taken before the points are cleared, using the cost of the points currently
			// spent.
			World.Inst.GetUser().Gold -= GetResetPropertyCost();
		}

		for(int i=0; i<_propertyPointList.Length; ++i)
		{
			for(int j=0; j<_propertyPointList[i].Length; ++j)
			{
				_propertyPointList[i][j] = 0;
			}
		}

		Log.Debug(LogModule.Unit, "Unit::RequestResetPropertyPoint : Unit:{0} Force:{1}", _dataId, force);
	}
	#endregion
}
