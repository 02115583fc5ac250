/*
 * Models one equipment piece: a fixed instance id, a table id that selects its DTGear row, an
 * enchant count and four parallel stat slots, where slot 0 is the main stat and slots 1 to 3 are
 * sub stats. New gear starts empty until RequestInitGearStat rolls its stats from the row.
 * Enchant, promotion and compose each follow the same sequence: a Check method reports the first
 * unmet requirement, the Request method calls it again, charges the user and changes stats, and
 * keeps what it applied in a "last bonus" record. Cancel undoes the changes from that record and
 * Confirm drops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gear
{
	/// <summary>
	/// Result of CheckRequestEnchant: None means every check passed, any other value names the
	/// first check that failed.
	/// </summary>
	public enum eCheckGearEnchat
	{
		None =0,
		NotEnoughGold,
		NotEnoughLua,
		NotEnoughEssence,
		EtcError,
	}

	/// <summary>
	/// Result of CheckRequestPromotion, using the same rule: None means success, otherwise the
	/// first failing check.
	/// </summary>
	public enum eCheckGearPromotion
	{
		None =0,
		NotEnoughGold,
		NotEnoughEssence,
		EtcError,
	}

	/// <summary>
	/// Result of CheckRequestCompose; the only resource it can report as short is gold.
	/// </summary>
	public enum eCheckGearCompose
	{
		None =0,
		NotEnoughGold,
		EtcError,
	}

	/// <summary>
	/// Instance id, kept for the life of the object, unlike _dataId, which promotion and compose
	/// replace.
	/// </summary>
	private long _id = 0;
	private int _dataId = 0;

	/// <summary>
	/// Enchants applied at the current _dataId; IsMaxEnchant is true from 10, and promotion and
	/// compose reset it to 0.
	/// </summary>
	private int _enchantCount = 0;
	
	//Gear Stat 0:Main 1~:Sub
	public static int MAX_GEAR_STAT_COUNT = 4;
	/// <summary>
	/// eStat.None marks a sub slot that is not open yet; the loops cap every slot index at this
	/// length.
	/// </summary>
	private eStat[] _addStatList = new eStat[MAX_GEAR_STAT_COUNT];
	/// <summary>
	/// Main value is a whole amount; sub values are fractions kept to three decimals, such as
	/// 0.073.
	/// </summary>
	private decimal[] _addStatValueList = new decimal[MAX_GEAR_STAT_COUNT];

	/// <summary>
	/// 0 means not equipped; it is not restored from save data and is set only through EquipUnit.
	/// </summary>
	private int _equipUnitDataId = 0;
	/// <summary>
	/// Material item consumed by the last RequestCompose; 0 means none, and RequestComposeCancel
	/// resets it to 0.
	/// </summary>
	private int _equipComposeItemId = 0;
	
	//마지막 강화 Enchant한 보너스 스탯 정보
	private BonusStatByEnchant _lastBonusStatInfoByEnchant = null;
	/// <summary>
	/// Per-slot amounts added by the most recent RequestEnchant; RequestEnchantCancel subtracts
	/// every non-zero entry.
	/// </summary>
	public class BonusStatByEnchant
	{
		//보너스, 기존 +n값이다(+-가능)
		public decimal[] AddStatValueList = new decimal[MAX_GEAR_STAT_COUNT];
	}

	//마지막 승격 Promotion한 보너스 스탯 정보
	private BonusStatInfoByPromotion _lastBonusStatInfoByPromotion = null;
	/// <summary>
	/// State from before the last promotion plus what it added: main bonus and the indices of sub
	/// slots it opened.
	/// </summary>
	public class BonusStatInfoByPromotion
	{
		public decimal BonusMainStatValue;
		public int EnchantCount;
		public int DataID;
		public List<int> BonusAddStatIndexList = new List<int>();
	}
	//마지막 승화 Compose한 보너스 스탯 정보
	private BonusStatInfoByCompose _lastBonusStatInfoByCompose = null;
	/// <summary>
	/// State from before the last compose; compose changes only the main stat, so no slot list is
	/// kept.
	/// </summary>
	public class BonusStatInfoByCompose
	{
		public decimal BonusMainStatValue;
		public int EnchantCount;
		public int DataID;
	}

	/// <summary>
	/// Every slot starts as None with value 0; call RequestInitGearStat afterwards to roll real
	/// stats.
	/// </summary>
	public Gear(long id, int dataId)
	{
		_id = id;
		_dataId = dataId;
		_enchantCount = 0;
		
		//0=Main, 1~3=Sub
		for(int i=0; i<_addStatList.Length; ++i)
		{
			_addStatList[i] = eStat.None;
			_addStatValueList[i] = 0;
		}
		
		_equipUnitDataId = 0;
		_equipComposeItemId = 0;
		_lastBonusStatInfoByEnchant = null;
		_lastBonusStatInfoByPromotion = null;
		_lastBonusStatInfoByCompose = null;
	}

	//회귀시 저장되어있던값 셋팅
	public Gear(SaveData.GearData gearData)
	{
		_id = gearData.ID;
		_dataId = gearData.DataID;
		_enchantCount = gearData.EnchantCount;
		//_equipUnitDataId 은 별도로 유닛이 장착할때 셋팅
		_equipComposeItemId = gearData.EquipComposeItemID;

		//0=Main, 1=Sub1
		for(int i=0; i<_addStatList.Length; ++i)
		{
			// Slots past the end of the saved list stay None with value 0; the value list is read
			// with the same index as the stat list.
			if(gearData.AddStatList.Count <= i)
			{
				_addStatList[i] = eStat.None;
			}
			else
			{
				_addStatList[i] = (eStat)gearData.AddStatList[i];
				// Saved values are integer thousandths: a saved 73 becomes 0.073 in memory.
				_addStatValueList[i] = new decimal(gearData.AddStatMValueList[i]) / 1000;
			}
		}
		
		_equipUnitDataId = 0;
		_lastBonusStatInfoByEnchant = null;
		_lastBonusStatInfoByPromotion = null;
		_lastBonusStatInfoByCompose = null;
	}

	public long GetID()
	{
		return _id;
	}
	public int GetDataID()
	{
		return _dataId;
	}
	public int GetEnchantCount()
	{
		return _enchantCount;
	}
	public int GetEquipComposeItemID()
	{
		return _equipComposeItemId;
	}

	//장착중인 승화 MaterialItem 얻기
	public DTGearCompose GetEquipDTGearCompose()
	{
		// Zero or negative means no compose material, so no item lookup is made.
		if(0 >= _equipComposeItemId)
		{
			return null;
		}
		DTItem dtItem = DataManager.GetDTItem(_equipComposeItemId);
		if(null == dtItem)
		{
			return null;
		}
		// The item's GearCompose field is the key of the compose row.
		DTGearCompose dtCompose = DataManager.GetDTGearCompose(dtItem.GearCompose);
		return dtCompose;
	}

	/// <summary>
	/// Returns the live array, so a caller's writes change this gear.
	/// </summary>
	public eStat[] GetAddStatList()
	{
		return _addStatList;
	}
	public decimal[] GetAddStatValueList()
	{
		return _addStatValueList;
	}

	public DTGear GetDTGear()
	{
		return DataManager.GetDTGear(_dataId);
	}
	
	//초기 생성시 MainStat SubStat 결정
	public void RequestInitGearStat()
	{
		Log.Debug(LogModule.Gear, "Gear::RequestInitGearStat");

		DTGear dtGear = GetDTGear();

		//MainStat
		_addStatList[0] = dtGear.BaseMainStat;
		//Main.랜덤범위체크
		int mainMinValue = dtGear.BaseMainStatMinValue;
		int mainMaxValue = dtGear.BaseMainStatMaxValue;
		// Random.Range with int arguments excludes its maximum, so +1 makes it inclusive: min 10,
		// max 20 can give 10 through 20.
		decimal ranMainValue = (decimal)Random.Range(mainMinValue, mainMaxValue+1);//+1 for 100%
		_addStatValueList[0] = ranMainValue;
		
		//기본 SubStat1
		//SubStat이 없거나
		if(0 >= dtGear.SubStatCount)
		{
			return;
		}
		//기본스탯중 보정스탯이 없는건 이상한 경우이다
		if(0 >= dtGear.BaseSubStatList.Length)
		{
			return;
		}
		if(0 < dtGear.SubStatCount)
		{
			//Sub1스탯은 기본스탯에서 랜덤
			int ran = Random.Range(0, dtGear.BaseSubStatList.Length);
			_addStatList[1] = dtGear.BaseSubStatList[ran];
			//Sub1.랜덤범위체크
			decimal sub1MinValue0 = (decimal)dtGear.BaseSubStatMinValue * 1000;
			decimal sub1MaxValue0 = (decimal)dtGear.BaseSubStatMaxValue * 1000;
			decimal ranSub = (decimal)Random.Range((int)sub1MinValue0, (int)sub1MaxValue0+1);//+1 for 100%
			_addStatValueList[1] = ranSub/1000;
			
			//2차 설정시
			for(int i=0; i<(dtGear.SubStatCount-1); ++i)
			{
				//2번:Index=2
				int useIndex = 2 + i;
				if(_addStatList.Length <= useIndex)
				{
					break;
				}
				//SubStat2부터는 미보유스탯중 랜덤
				_addStatList[useIndex] = getInitRanSubStat();
				decimal sub1MinValue = (decimal)dtGear.BaseSubStatMinValue * 1000;
				decimal sub1MaxValue = (decimal)dtGear.BaseSubStatMaxValue * 1000;
				decimal ranSub2 = (decimal)Random.Range((int)sub1MinValue, (int)sub1MaxValue+1);//+1 for 100%
				_addStatValueList[useIndex] = ranSub2/1000;
			}
		}

		//Debug================
		Log.Debug(LogModule.Gear, "=========Gear::RequestInitGearStat Result========================");
		// Sub values are multiplied by 100 so the log shows them as percentages.
		Log.Debug(LogModule.Gear, "Main:{0}:{1} Sub1:{2}:{3}% Sub2:{4}:{5}% Sub3:{6}:{7}%"
		, _addStatList[0].ToString(), _addStatValueList[0]
		, _addStatList[1].ToString(), (_addStatValueList[1]*100)
		, _addStatList[2].ToString(), (_addStatValueList[2]*100)
		, _addStatList[3].ToString(), (_addStatValueList[3]*100));
		Log.Debug(LogModule.Gear, "=========Gear::RequestInitGearStat Result End========================");
	}
	
	//강화 가능한지 체크
	public eCheckGearEnchat CheckRequestEnchant(bool isLuaEnchant)
	{
		User user = World.Inst.GetUser();
		
		//MaxEnchant체크
		if (IsMaxEnchant())
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestEnchant Fail : Already Max Enchant");
			//승격하세요
			return eCheckGearEnchat.EtcError;
		}

		DTGear dtGear = GetDTGear();
		// The cost row is keyed by the current enchant count, so each level can have its own cost.
		DTGearEnchant dtGearEnchant = DataManager.GetDTGearEnchant(dtGear.Rank, dtGear.Attribute, this._enchantCount);
		if(null == dtGearEnchant)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestEnchant Fail : Invalid DTGearEnchant GearDataID:{0}", dtGear.ID);
			return eCheckGearEnchat.EtcError;
		}
		
		//골드 또는 빛체크
		if(isLuaEnchant)
		{
			if(user.Lua < dtGearEnchant.NeedLua)
			{
				Log.Debug(LogModule.Gear, "Gear::CheckRequestEnchant Fail : Not Enough Lua");
				return eCheckGearEnchat.NotEnoughLua;
			}
		}
		else
		{
			if(user.Gold < dtGearEnchant.NeedGold)
			{
				Log.Debug(LogModule.Gear, "Gear::CheckRequestEnchant Fail : Not Enough Gold");
				return eCheckGearEnchat.NotEnoughGold;
			}
		}
		
		//에센스체크
		if(user.EssenceFire < dtGearEnchant.NeedFireEssence
			|| user.EssenceWater < dtGearEnchant.NeedWaterEssence
			|| user.EssenceWood < dtGearEnchant.NeedWoodEssence
			|| user.EssenceMetal < dtGearEnchant.NeedMetalEssence
			|| user.EssenceEarth < dtGearEnchant.NeedEarthEssence )
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestEnchant Fail : Not Enough Essence");
			return eCheckGearEnchat.NotEnoughEssence;
		}
		
		return eCheckGearEnchat.None;
	}
	
	//강화
	public bool RequestEnchant(bool isLuaEnchant)
	{
		// Passing the check, then deducting Lua or gold and essences, raising the count, then
		// rolling a bonus for the main slot and each of the first SubStatCount sub slots. Lua
		// enchant changes only the lower bound of each roll.
		User user = World.Inst.GetUser();
		
		Log.Debug(LogModule.Gear, "Gear::RequestEnchant ID:{0} LuaEnchat:{1}", this._id, isLuaEnchant);

		//체크
		if( eCheckGearEnchat.None != CheckRequestEnchant(isLuaEnchant) )
		{
			Log.Error(LogModule.Gear, "Gear::RequestEnchant Error : Check Fail");
			return false;
		}

		// Looked up again because the check does not return the row; the cost is taken at the
		// count before the increment.
		DTGear dtGear = GetDTGear();
		DTGearEnchant dtGearEnchant = DataManager.GetDTGearEnchant(dtGear.Rank, dtGear.Attribute, this._enchantCount);
		if(null == dtGearEnchant)
		{
			Log.Error(LogModule.Gear, "Gear::RequestEnchant Error : Invalid DTGearEnchant GearDataID:{0}", dtGear.ID);
			return false;
		}

		//강화수차감
		if(isLuaEnchant)
		{
			user.Lua -= dtGearEnchant.NeedLua;
		}
		else
		{
			user.Gold -= dtGearEnchant.NeedGold;
		}
		user.EssenceFire -= dtGearEnchant.NeedFireEssence;
		user.EssenceWater -= dtGearEnchant.NeedWaterEssence;
		user.EssenceWood -= dtGearEnchant.NeedWoodEssence;
		user.EssenceMetal-= dtGearEnchant.NeedMetalEssence;
		user.EssenceEarth-= dtGearEnchant.NeedEarthEssence;
		
		++this._enchantCount;
		
		// Dropping the promotion record means a promotion can no longer be cancelled after a later
		// enchant; a new enchant record replaces the old one, so only the latest enchant can be
		// undone.
		_lastBonusStatInfoByPromotion = null;
		_lastBonusStatInfoByEnchant = new BonusStatByEnchant();
		
		//Main강화
		if(eStat.None != _addStatList[0])
		{
			decimal mainMinValue = (decimal)dtGear.MainStatEnchantMinValue;
			decimal mainMaxValue = (decimal)dtGear.MainStatEnchantMaxValue;
			if(isLuaEnchant)
			{
				mainMinValue = (decimal)dtGear.MainStatLuaEnchantMinValue;
			}
			decimal ranMainValue = (decimal)Random.Range((int)mainMinValue, (int)mainMaxValue +1);//+1 for 100%
			_addStatValueList[0] += ranMainValue;
			_lastBonusStatInfoByEnchant.AddStatValueList[0] = ranMainValue;
		}
		
		//Sub강화, 2개이상일수 있음
		for(int i=0; i<dtGear.SubStatCount; ++i)
		{
			// Sub slots start at 1; with SubStatCount 2 this touches slots 1 and 2.
			int useIndex = i+1;//Main강화했으니
			if(_addStatList.Length <= useIndex)
			{
				break;
			}
			decimal subMinValue = (decimal)dtGear.SubStatEnchantMinValue * 1000;
			decimal subMaxValue = (decimal)dtGear.SubStatEnchantMaxValue * 1000;
			if(isLuaEnchant)
			{
				subMinValue = (decimal)dtGear.SubStatLuaEnchantMinValue * 1000;
			}
			
			//100%732 -> 7.32%값이니까  서버엔 1000배이다
			decimal ranSubValue = (decimal)Random.Range((int)subMinValue, (int)subMaxValue+1);//+1 for 100%
			_addStatValueList[useIndex] += ranSubValue/1000;
			_lastBonusStatInfoByEnchant.AddStatValueList[useIndex] = ranSubValue/1000;
		}
		
		//SFX
		SoundManager.Inst.PlaySound("UI_GearUpgraded");
		
		//업적
		user.GetAchievement().AchievementEventHandler( new AchievementEventInfo(eAchievementType.Gear_Enchant) );
		
		return true;
	}
	
	//강화 롤백
	public void RequestEnchantCancel()
	{
		Log.Debug(LogModule.Gear, "Gear::RequestEnchantCancel ID:{0}", this._id);
		// With no record, or with the count already 0, this does nothing.
		if(null == _lastBonusStatInfoByEnchant)
		{
			return;
		}
		if(0 >= _enchantCount)
		{
			return;
		}
		--_enchantCount;
		
		//임시로 올린 강화 스탯 롤백
		for(int i=0; i<_lastBonusStatInfoByEnchant.AddStatValueList.Length; ++i)
		{
			if(decimal.Zero != _lastBonusStatInfoByEnchant.AddStatValueList[i])
			{
				_addStatValueList[i] -= _lastBonusStatInfoByEnchant.AddStatValueList[i];
			}
		}
		
		_lastBonusStatInfoByEnchant = null;
	}
	
	//강화 컨펌., 완전 적용
	public void RequestEnchantConfirm()
	{
		Log.Debug(LogModule.Gear, "Gear::RequestEnchantConfirm ID:{0}", this._id);
		// After this, RequestEnchantCancel has no record and returns early.
		_lastBonusStatInfoByEnchant = null;
	}
	
	public eCheckGearPromotion CheckRequestPromotion()
	{
		User user = World.Inst.GetUser();
		
		//MaxEnchant체크
		if (!IsMaxEnchant())
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestPromotion Fail : Already Max Enchant");
			return eCheckGearPromotion.EtcError;
		}
		DTGear dtGear = GetDTGear();
		if(0 >= dtGear.PromotionOutputID)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestPromotion Fail : Invalid Req");
			return eCheckGearPromotion.EtcError;
		}
		if(eGearRank.Master == dtGear.Rank
			|| eGearRank.Legend == dtGear.Rank)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestPromotion Fail : Already Max Promotion");
			return eCheckGearPromotion.EtcError;
		}
		DTGear dtGearOutput = DataManager.GetDTGear(dtGear.PromotionOutputID);
		if(null == dtGearOutput)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestPromotion Fail : Invalid OutputGear:{0}", dtGear.PromotionOutputID);
			return eCheckGearPromotion.EtcError;
		}

		DTGearPromotion dtGearUpgrade = DataManager.GetDTGearPromotion(dtGear.Rank, dtGear.Attribute);
		if(null == dtGearUpgrade)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestPromotion Fail : Invalid DTGearPromotion GearDataID:{0}", dtGear.ID);
			return eCheckGearPromotion.EtcError;
		}

		//골드체크
		if(user.Gold < dtGearUpgrade.NeedGold)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestPromotion Fail : Not Enough Gold");
			return eCheckGearPromotion.NotEnoughGold;
		}
		
		//에센스체크
		if(user.EssenceFire < dtGearUpgrade.NeedFireEssence
			|| user.EssenceWater < dtGearUpgrade.NeedWaterEssence
			|| user.EssenceWood < dtGearUpgrade.NeedWoodEssence
			|| user.EssenceMetal < dtGearUpgrade.NeedMetalEssence
			|| user.EssenceEarth < dtGearUpgrade.NeedEarthEssence )
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestPromotion Fail : Not Enough Essence");
			return eCheckGearPromotion.NotEnoughEssence;
		}
		
		return eCheckGearPromotion.None;
	}
	
	//승격
	public bool RequestPromotion()
	{
		// Passing the check, then charging gold and essences, adding the current row's
		// PromotionMainValue to the main stat, and opening new sub slots. It switches to the
		// output data id and resets the enchant count.
		User user = World.Inst.GetUser();
		
		Log.Debug(LogModule.Gear, "Gear::RequestPromotion ID:{0}", this._id);

		//체크
		if( eCheckGearPromotion.None != CheckRequestPromotion() )
		{
			Log.Error(LogModule.Gear, "Gear::RequestPromotion Error : Check Fail");
			return false;
		}
		DTGear dtGear = GetDTGear();
		DTGear dtGearOutput = DataManager.GetDTGear(dtGear.PromotionOutputID);
		if(null == dtGearOutput)
		{
			Log.Error(LogModule.Gear, "Gear::RequestPromotion Error : Invalid OutputGear:{0}", dtGear.PromotionOutputID);
			return false;
		}
		DTGearPromotion dtGearUpgrade = DataManager.GetDTGearPromotion(dtGear.Rank, dtGear.Attribute);
		if(null == dtGearUpgrade)
		{
			Log.Error(LogModule.Gear, "Gear::RequestPromotion Error : Invalid DTGearPromotion GearDataID:{0}", dtGear.ID);
			return false;
		}
		
		//골드, 에센스차감
		user.Gold -= dtGearUpgrade.NeedGold;
		user.EssenceFire -= dtGearUpgrade.NeedFireEssence;
		user.EssenceWater -= dtGearUpgrade.NeedWaterEssence;
		user.EssenceWood -= dtGearUpgrade.NeedWoodEssence;
		user.EssenceMetal -= dtGearUpgrade.NeedMetalEssence;
		user.EssenceEarth -= dtGearUpgrade.NeedEarthEssence;

		//이전 강화 정보 싹 삭제
		_lastBonusStatInfoByEnchant = null;
		_lastBonusStatInfoByPromotion = new BonusStatInfoByPromotion();
		
		//승격시 Main보너스
		if(eStat.None != _addStatList[0])
		{
			_addStatValueList[0] += (decimal)dtGear.PromotionMainValue;
			_lastBonusStatInfoByPromotion.BonusMainStatValue = (decimal)dtGear.PromotionMainValue;
		}

		//승격시 Sub스탯증가
		for(int i=dtGear.SubStatCount; i<dtGearOutput.SubStatCount; ++i)
		{
			//서브스탯 하나 오픈
			int useIndex = 1 + i;//0=MainStat 이니까
			if(_addStatList.Length <= useIndex)
			{
				break;
			}
			//신규스탯은 미보유스탯중에서 랜덤
			_addStatList[useIndex] = getInitRanSubStat();
			
			//Sub.랜덤범위체크
			decimal subMinValue = (decimal)dtGearOutput.BaseSubStatMinValue * 1000;
			decimal subMaxValue = (decimal)dtGearOutput.BaseSubStatMaxValue * 1000;
			decimal ranSub = (decimal)Random.Range((int)subMinValue, (int)subMaxValue+1);//+1 for 100%
			_addStatValueList[useIndex] = ranSub/1000;
			
			_lastBonusStatInfoByPromotion.BonusAddStatIndexList.Add(useIndex);
		}
		// Recorded before _dataId and _enchantCount are overwritten below, so the cancel can
		// restore them.
		_lastBonusStatInfoByPromotion.DataID = _dataId;
		_lastBonusStatInfoByPromotion.EnchantCount = _enchantCount;
		_dataId = dtGear.PromotionOutputID;
		_enchantCount = 0;

		//SFX
		SoundManager.Inst.PlaySound("UI_GearEvolve");
		
		//업적
		user.GetAchievement().AchievementEventHandler( new AchievementEventInfo(eAchievementType.Gear_Promotion) );
		
		return true;
	}
	
	//승격 롤백
	public void RequestPromotionCancel()
	{
		Log.Debug(LogModule.Gear, "Gear::RequestPromotionCancel ID:{0}", this._id);
		// Without a record this does nothing; with one, it restores id and count, removes the main
		// bonus and closes the opened slots.
		if(null == _lastBonusStatInfoByPromotion)
		{
			return;
		}
		//승격전 DataID 돌려놓기
		_dataId = _lastBonusStatInfoByPromotion.DataID;
		//승격전 강화수 돌려놓기
		_enchantCount = _lastBonusStatInfoByPromotion.EnchantCount;

		//Main스탯 승격값 제거
		_addStatValueList[0] -= _lastBonusStatInfoByPromotion.BonusMainStatValue;

		//추가된 스탯은 오픈을 Cancel
		for(int i=0; i<_lastBonusStatInfoByPromotion.BonusAddStatIndexList.Count; ++i)
		{
			_addStatList[ _lastBonusStatInfoByPromotion.BonusAddStatIndexList[i] ] = eStat.None;
			_addStatValueList[ _lastBonusStatInfoByPromotion.BonusAddStatIndexList[i] ] = 0;
		}
		
		_lastBonusStatInfoByPromotion = null;
	}

	//승격 컨펌
	public void RequestPromotionConfirm()
	{
		Log.Debug(LogModule.Gear, "Gear::RequestPromotionConfirm ID:{0}", this._id);
		// After this, RequestPromotionCancel returns early.
		_lastBonusStatInfoByPromotion = null;
	}

	//미보유스탯중 랜덤 SubStat
	private eStat getInitRanSubStat()
	{
		//0=MainStat이니 사용에서 제거
		List<eStat> lstRan = new List<eStat>();
		// Candidates are eStat values from HP up to but not including Curse, minus any already
		// held in slots 1 to 3; slot 0 is not compared, so a sub can repeat the main stat.
		for(int i=(int)eStat.HP; i<(int)eStat.Curse; ++i)
		{
			bool isHave = false;
			for(int j=1; j<_addStatList.Length; ++j)
			{
				if(_addStatList[j] == (eStat)i)
				{
					isHave = true;
					break;
				}
			}
			if(!isHave)
			{
				lstRan.Add( (eStat)i );
			}
		}
		eStat ranStat = lstRan[ Random.Range(0, lstRan.Count) ];
		
		return ranStat;
	}
	
	//최대 강화인지
	public bool IsMaxEnchant()
	{
		// The cap of 10 is the same for every gear row.
		return 10 <= this._enchantCount;
	}
	
	//승격가능한지
	public bool CanPromotion()
	{
		//MaxEnchant체크
		if (!IsMaxEnchant())
		{
			return false;
		}
		
		DTGear dtGear = GetDTGear();
		//승격결과가 없다
		if(0 >= dtGear.PromotionOutputID)
		{
			return false;
		}
		if(eGearRank.Master == dtGear.Rank
			|| eGearRank.Legend == dtGear.Rank)
		{
			return false;
		}
		DTGear dtGearOutput = DataManager.GetDTGear(dtGear.PromotionOutputID);
		if(null == dtGearOutput)
		{
			return false;
		}
		return true;
	}
	
	//승화가능한지
	public bool CanCompose()
	{
		//MaxEnchant체크
		if (!IsMaxEnchant())
		{
			return false;
		}
		
		DTGear dtGear = GetDTGear();
		//승화결과가 없다
		if(0 >= dtGear.ComposeOutputID)
		{
			return false;
		}
		if(eGearRank.Master != dtGear.Rank)
		{
			return false;
		}
		DTGear dtGearOutput = DataManager.GetDTGear(dtGear.ComposeOutputID);
		if(null == dtGearOutput)
		{
			return false;
		}
		return true;
	}
	
	//승화 가능한지
	public eCheckGearCompose CheckRequestCompose(int materialItemID)
	{
		// The material must exist, have a compose row, be of type Piece, match the gear's
		// attribute and be held at least once. Then the gear must be at max enchant, Master rank
		// and have an output row; gold is checked last.
		User user = World.Inst.GetUser();
		DTGear dtGear = GetDTGear();
		
		//승화 에이템
		DTItem dtItemCompose = DataManager.GetDTItem(materialItemID);
		DTGearCompose dtGearCompose = (null == dtItemCompose) ? null : DataManager.GetDTGearCompose(dtItemCompose.GearCompose);

		//Invalid Item
		if(null == dtItemCompose 
			|| null == dtGearCompose 
			|| eItemType.Piece != dtItemCompose.ItemType
			|| dtGear.Attribute != dtItemCompose.Attribute )
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestCompose Fail : Invalid MaterialItem");
			return eCheckGearCompose.EtcError;
		}
		//해당아이템이 없다
		if(0 >= user.GetItemCount(materialItemID))
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestCompose Fail : Invalid MaterialItem2");
			return eCheckGearCompose.EtcError;
		}

		//MaxEnchant체크
		if (!IsMaxEnchant())
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestCompose Fail : Not Max Enchant");
			return eCheckGearCompose.EtcError;
		}
		//승화결과가 없다
		if(0 >= dtGear.ComposeOutputID)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestCompose Fail : Invalid Req");
			return eCheckGearCompose.EtcError;
		}
		//Master만 승화가능
		if(eGearRank.Master != dtGear.Rank)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestCompose Fail : Invalid Rank");
			return eCheckGearCompose.EtcError;
		}
		DTGear dtGearOutput = DataManager.GetDTGear(dtGear.ComposeOutputID);
		if(null == dtGearOutput)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestCompose Fail : Invalid OutputGear:{0}", dtGear.ComposeOutputID);
			return eCheckGearCompose.EtcError;
		}
		
		//골드체크
		if(user.Gold < dtGearCompose.NeedGold)
		{
			Log.Debug(LogModule.Gear, "Gear::CheckRequestCompose Fail : Not Enough Gold");
			return eCheckGearCompose.NotEnoughGold;
		}
		
		return eCheckGearCompose.None;
	}

	//승화
	public bool RequestCompose(int materialItemID)
	{
		// Charges gold and one material, records the prior id, count and main bonus, adds
		// ComposeMainValue and stores the material id. It then switches to the compose output and
		// resets the count; sub slots are left as they are.
		User user = World.Inst.GetUser();
		Log.Debug(LogModule.Gear, "Gear::RequestCompose ID:{0}", this._id);

		//체크
		if( eCheckGearCompose.None != CheckRequestCompose(materialItemID) )
		{
			Log.Error(LogModule.Gear, "Gear::RequestCompose Error : Check Fail");
			return false;
		}
		
		DTGear dtGear = GetDTGear();

		//조각,승화 에이템
		DTItem dtItemMaterial = DataManager.GetDTItem(materialItemID);
		// The passed check guarantees that the item and its compose row exist here.
		DTGearCompose dtGearCompose = DataManager.GetDTGearCompose(dtItemMaterial.GearCompose);
		DTGear dtGearOutput = DataManager.GetDTGear(dtGear.ComposeOutputID);
		if(null == dtGearOutput)
		{
			Log.Error(LogModule.Gear, "Gear::RequestCompose Error : Invalid OutputGear:{0}", dtGear.ComposeOutputID);
			return false;
		}
		
		//골드차감
		user.Gold -= dtGearCompose.NeedGold;
		
		//Material소모
		user.RequestRemoveItem(materialItemID, 1);

		//승화기억
		_lastBonusStatInfoByCompose = new BonusStatInfoByCompose();
		_lastBonusStatInfoByCompose.DataID = _dataId;
		_lastBonusStatInfoByCompose.EnchantCount = _enchantCount;
		// Set to 0 so a cancel subtracts nothing when the main slot is None.
		_lastBonusStatInfoByCompose.BonusMainStatValue = 0;

		//승화시 Main보너스
		if(eStat.None != _addStatList[0])
		{
			_addStatValueList[0] += (decimal)dtGear.ComposeMainValue;
			_lastBonusStatInfoByCompose.BonusMainStatValue = (decimal)dtGear.ComposeMainValue;
		}

		_equipComposeItemId = materialItemID;
		_dataId = dtGear.ComposeOutputID;
		_enchantCount = 0;

		//연출 SFX
		SoundManager.Inst.PlaySound("UI_GearEvolve");
		
		return true;
	}
	
	//승화 롤백
	public void RequestComposeCancel()
	{
		Log.Debug(LogModule.Gear, "Gear::RequestComposeCancel ID:{0}", this._id);
		// Without a record this does nothing; with one, it restores id, count and main value and
		// clears the stored material id.
		if(null == _lastBonusStatInfoByCompose)
		{
			return;
		}
		//승화전 DataID 돌려놓기
		_dataId = _lastBonusStatInfoByCompose.DataID;
		_enchantCount = _lastBonusStatInfoByCompose.EnchantCount;

		//Main스탯 승화값 제거
		_addStatValueList[0] -= _lastBonusStatInfoByCompose.BonusMainStatValue;
		
		//승화아이템 값 롤백
		_equipComposeItemId = 0;
		_lastBonusStatInfoByCompose = null;
	}
	
	//승화 컨펌
	public void RequestComposeConfirm()
	{
		Log.Debug(LogModule.Gear, "Gear::RequestComposeConfirm ID:{0}", this._id);
		// After this, RequestComposeCancel returns early.
		_lastBonusStatInfoByCompose = null;
	}
	
	public eStat GetAddStatType(int index)
	{
		//Main,Sub1,Sub2
		if(index < _addStatList.Length)
		{
			// Indices at or past the slot count return None instead of throwing.
			return _addStatList[index];
		}
		return eStat.None;
	}

	public decimal GetAddStatValue(int index)
	{
		//Main,Sub1,Sub2
		if(index < _addStatValueList.Length)
		{
			// Indices at or past the slot count return 0.
			return _addStatValueList[index];
		}
		return 0;
	}

	public void EquipUnit(int unitDataId)
	{
		// Only stores the unit id; it is not saved and is reset to 0 on load.
		_equipUnitDataId = unitDataId;
	}

	public void UnEquipUnit()
	{
		_equipUnitDataId = 0;
	}

	public int GetEquipUnitDataId()
	{
		return _equipUnitDataId;
	}

	public BonusStatInfoByCompose GetLastBonusStatInfoByCompose()
	{
		// Null unless a compose is still waiting for confirm or cancel.
		return _lastBonusStatInfoByCompose;
	}
	public BonusStatInfoByPromotion GetLastBonusStatInfoByPromotion()
	{
		return _lastBonusStatInfoByPromotion;
	}
	public BonusStatByEnchant GetLastBonusStatByEnchant()
	{
		return _lastBonusStatInfoByEnchant;
	}
}
