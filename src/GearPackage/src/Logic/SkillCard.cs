/// <summary>
/// A card owned by the user. Its data id points to table rows for its skill, passive and awaken
/// data; it also carries a level capped at MAX_SKILL_CARD_LEVEL, an optional combination passive
/// and the id of the unit holding it. Each Check method validates against the user's items, gold
/// and cards and returns a reason code; each Request method reruns its check, then spends the cost
/// and changes state. Awakening swaps the data id in place and notifies the equipping unit, the
/// card book and achievements. Combination copies another card's passive and removes that card.
/// </summary>
public class SkillCard
{
	/// <summary>
	/// None means the check passed; EtcError covers bad table data or an awaken card that is
	/// already owned.
	/// </summary>
	public enum eCheckCardAwake
	{
		None =0,
		NotEnoughMaterial,
		NotEnoughGold,
		EtcError,
	}

	public enum eCheckCardCombination
	{
		None =0,
		NotEnoughGold,
		EtcError,
	}

	//카드 최대 레벨 (중복 획득시 레벨업)
	public static int MAX_SKILL_CARD_LEVEL = 10;

	private int _dataId = 0;
	private int _level = 1;

	//조합으로 붙은 패시브
	private int _combinationPassiveSkillId = 0;
	private int _combinationPassiveSkillLevel = 0;

	/// <summary>
	/// Data id of the unit holding this card, 0 when unequipped; Unit sets it through EquipUnit and
	/// UnEquipUnit.
	/// </summary>
	private int _equipUnitDataId = 0;

	public SkillCard(int dataId)
	{
		_dataId = dataId;
		_level = 1;
		_combinationPassiveSkillId = 0;
		_combinationPassiveSkillLevel = 0;
		_equipUnitDataId = 0;
	}

	//회귀시 저장되어있던값 셋팅
	public SkillCard(SaveData.SkillCardData cardData)
	{
		_dataId = cardData.DataID;
		_level = cardData.Level;
		// Saved levels outside 1..MAX_SKILL_CARD_LEVEL are pulled back into range; with a max of
		// 10, 0 becomes 1 and 12 becomes 10.
		if(_level < 1)
		{
			_level = 1;
		}
		if(MAX_SKILL_CARD_LEVEL < _level)
		{
			_level = MAX_SKILL_CARD_LEVEL;
		}
		_combinationPassiveSkillId = cardData.CombinationPassiveSkillID;
		_combinationPassiveSkillLevel = cardData.CombinationPassiveSkillLevel;
		//_equipUnitDataId 은 별도로 유닛이 장착할때 셋팅
		_equipUnitDataId = 0;
	}

	public int GetDataID()
	{
		return _dataId;
	}
	public int GetLevel()
	{
		return _level;
	}

	public bool IsMaxLevel()
	{
		return MAX_SKILL_CARD_LEVEL <= _level;
	}

	//중복 획득 : 수량만큼 레벨업
	public void AddLevel(int count)
	{
		// A count of zero or less changes nothing; an overshoot is logged and capped, so level 9
		// plus 3 ends at 10.
		if(0 >= count)
		{
			return;
		}
		_level += count;
		if(MAX_SKILL_CARD_LEVEL < _level)
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::AddLevel : Over Max Level CardDataID:{0} Level:{1}", _dataId, _level);
			_level = MAX_SKILL_CARD_LEVEL;
		}
	}

	//스킬 위력 (%)
	public int GetPower()
	{
		DTSkill dtSkill = GetDTSkill();
		if(null == dtSkill)
		{
			return 0;
		}
		// Both table values are fractions turned into percent. Example: SkillPower 1.2 and
		// SkillPowerAdd 0.05 at level 3 give 120 + 2 * 5 = 130.
		float powerPercent = dtSkill.SkillPower * 100 + (_level - 1) * dtSkill.SkillPowerAdd * 100;
		// Rounding before the cast turns float error such as 129.99 into 130 instead of 129.
		return (int)System.Math.Round(powerPercent);
	}

	public DTSkillCard GetDTSkillCard()
	{
		return DataManager.GetDTSkillCard(_dataId);
	}

	public DTSkill GetDTSkill()
	{
		DTSkillCard dtSkillCard = GetDTSkillCard();
		if(null == dtSkillCard)
		{
			return null;
		}
		return DataManager.GetDTSkill(dtSkillCard.SkillID);
	}

	public DTPassiveSkill GetDTPassiveSkill()
	{
		DTSkillCard dtSkillCard = GetDTSkillCard();
		if(null == dtSkillCard)
		{
			return null;
		}
		return DataManager.GetDTPassiveSkill(dtSkillCard.PassiveSkillID);
	}

	//조합 패시브 (항상 발동), 없으면 null
	public DTPassiveSkill GetDTCombinationPassiveSkill()
	{
		// An id of 0 or below means there is no combination passive.
		if(0 >= _combinationPassiveSkillId)
		{
			return null;
		}
		return DataManager.GetDTPassiveSkill(_combinationPassiveSkillId);
	}

	public int GetCombinationPassiveSkillID()
	{
		return _combinationPassiveSkillId;
	}
	public int GetCombinationPassiveSkillLevel()
	{
		return _combinationPassiveSkillLevel;
	}

	public void EquipUnit(int unitDataId)
	{
		_equipUnitDataId = unitDataId;
	}

	public void UnEquipUnit()
	{
		_equipUnitDataId = 0;
	}

	//장착한 유닛, 0=미장착
	public int GetEquipUnitDataId()
	{
		return _equipUnitDataId;
	}

	//각성 가능한지 체크
	public eCheckCardAwake CheckRequestAwake()
	{
		User user = World.Inst.GetUser();

		DTSkillCard dtSkillCard = GetDTSkillCard();
		// Table errors are checked before any cost check, so they are reported ahead of material
		// or gold shortages.
		if(null == dtSkillCard || 0 >= dtSkillCard.AwakeCardID)
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestAwake Fail : Not Awake Card CardDataID:{0}", _dataId);
			return eCheckCardAwake.EtcError;
		}
		if(null == DataManager.GetDTSkillCard(dtSkillCard.AwakeCardID))
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestAwake Fail : Invalid AwakeCardID:{0}", dtSkillCard.AwakeCardID);
			return eCheckCardAwake.EtcError;
		}
		//각성카드를 이미 보유
		if(null != user.GetSkillCard(dtSkillCard.AwakeCardID))
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestAwake Fail : Already Have AwakeCard:{0}", dtSkillCard.AwakeCardID);
			return eCheckCardAwake.EtcError;
		}
		DTSkillCardAwakeMaterial dtMaterial = DataManager.GetDTSkillCardAwakeMaterial(dtSkillCard.AwakeMaterialID);
		if(null == dtMaterial)
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestAwake Fail : Invalid AwakeMaterialID:{0}", dtSkillCard.AwakeMaterialID);
			return eCheckCardAwake.EtcError;
		}

		//재료체크
		for(int i=0; i<dtMaterial.MaterialList.Length; ++i)
		{
			// Material entries with an id or count of 0 or below are skipped; MaterialCountList is
			// read at the same index as MaterialList.
			if(0 >= dtMaterial.MaterialList[i] || 0 >= dtMaterial.MaterialCountList[i])
			{
				continue;
			}
			if(user.GetItemCount(dtMaterial.MaterialList[i]) < dtMaterial.MaterialCountList[i])
			{
				Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestAwake Fail : Not Enough Material ItemID:{0}", dtMaterial.MaterialList[i]);
				return eCheckCardAwake.NotEnoughMaterial;
			}
		}

		//골드체크
		if(user.Gold < dtMaterial.Gold)
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestAwake Fail : Not Enough Gold");
			return eCheckCardAwake.NotEnoughGold;
		}

		return eCheckCardAwake.None;
	}

	//각성 : 재료와 골드를 소모하고 각성카드가 된다
	public bool RequestAwake()
	{
		User user = World.Inst.GetUser();

		Log.Debug(LogModule.SkillCard, "SkillCard::RequestAwake CardDataID:{0}", _dataId);

		// The full check runs first, so the table rows read below are known to exist.
		if(eCheckCardAwake.None != CheckRequestAwake())
		{
			Log.Error(LogModule.SkillCard, "SkillCard::RequestAwake Error : Check Fail");
			return false;
		}

		DTSkillCard dtSkillCard = GetDTSkillCard();
		DTSkillCardAwakeMaterial dtMaterial = DataManager.GetDTSkillCardAwakeMaterial(dtSkillCard.AwakeMaterialID);

		//재료, 골드 차감
		for(int i=0; i<dtMaterial.MaterialList.Length; ++i)
		{
			if(0 >= dtMaterial.MaterialList[i] || 0 >= dtMaterial.MaterialCountList[i])
			{
				continue;
			}
			user.RequestRemoveItem(dtMaterial.MaterialList[i], dtMaterial.MaterialCountList[i]);
		}
		user.Gold -= dtMaterial.Gold;

		int prevDataId = _dataId;
		// The same object stays in the user's collection with a new data id; level and combination
		// passive carry over to the awakened card.
		_dataId = dtSkillCard.AwakeCardID;

		//장착중인 유닛의 카드정보 변경
		if(0 < _equipUnitDataId)
		{
			// The unit's slots store data ids, so the old id is rewritten to the new one;
			// otherwise the slot would keep an id the user no longer holds.
			Unit unit = user.GetUnit(_equipUnitDataId);
			if(null != unit)
			{
				unit.ChangeEquipSkillCardDataID(prevDataId, _dataId);
			}
		}

		//도감
		user.GetCardBook().AcquireCardEventHandler(_dataId);

		//업적
		user.GetAchievement().AchievementEventHandler( new AchievementEventInfo(eAchievementType.Card_Awaken) );

		return true;
	}

	//조합 가능한지 체크
	public eCheckCardCombination CheckRequestCombination(SkillCard materialCard)
	{
		User user = World.Inst.GetUser();

		// Rejects a missing card, this card itself, or any card with the same data id.
		if(null == materialCard || this == materialCard || _dataId == materialCard.GetDataID())
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestCombination Fail : Invalid MaterialCard");
			return eCheckCardCombination.EtcError;
		}
		//보유카드인지
		if(materialCard != user.GetSkillCard(materialCard.GetDataID()) || this != user.GetSkillCard(_dataId))
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestCombination Fail : Not Have Card");
			return eCheckCardCombination.EtcError;
		}

		DTSkillCard dtSkillCard = GetDTSkillCard();
		DTSkillCard dtMaterialCard = materialCard.GetDTSkillCard();
		if(null == dtSkillCard || null == dtMaterialCard)
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestCombination Fail : Invalid DTSkillCard");
			return eCheckCardCombination.EtcError;
		}
		//재료 가능 카드, 같은 속성
		if(!dtMaterialCard.UseCombinationMaterial || dtSkillCard.Attribute != dtMaterialCard.Attribute)
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestCombination Fail : Invalid Material CardDataID:{0}", dtMaterialCard.ID);
			return eCheckCardCombination.EtcError;
		}
		//장착중인 카드는 재료로 사용불가
		if(0 < materialCard.GetEquipUnitDataId())
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestCombination Fail : Equiped MaterialCard");
			return eCheckCardCombination.EtcError;
		}
		// The material needs a passive, because that passive's id becomes this card's combination
		// passive.
		if(null == materialCard.GetDTPassiveSkill())
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestCombination Fail : Invalid Material PassiveSkill");
			return eCheckCardCombination.EtcError;
		}

		//골드체크
		if(user.Gold < Config.CARD_COMBINATION_COST)
		{
			Log.Debug(LogModule.SkillCard, "SkillCard::CheckRequestCombination Fail : Not Enough Gold");
			return eCheckCardCombination.NotEnoughGold;
		}

		return eCheckCardCombination.None;
	}

	//조합 : 재료카드의 패시브를 조합 패시브로 가져오고 재료카드는 사라진다
	public bool RequestCombination(SkillCard materialCard)
	{
		User user = World.Inst.GetUser();

		if(eCheckCardCombination.None != CheckRequestCombination(materialCard))
		{
			Log.Error(LogModule.SkillCard, "SkillCard::RequestCombination Error : Check Fail");
			return false;
		}

		Log.Debug(LogModule.SkillCard, "SkillCard::RequestCombination CardDataID:{0} MaterialCardDataID:{1}", _dataId, materialCard.GetDataID());

		//골드차감
		user.Gold -= Config.CARD_COMBINATION_COST;

		// Any earlier combination passive is overwritten; its level is the material card's level,
		// so a level 4 material gives passive level 4.
		_combinationPassiveSkillId = materialCard.GetDTSkillCard().PassiveSkillID;
		_combinationPassiveSkillLevel = materialCard.GetLevel();

		//재료카드 소모
		user.RequestRemoveSkillCard(materialCard);

		return true;
	}
}
