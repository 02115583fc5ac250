/// <summary>
/// Computes a combatant's final stats as a base value plus accumulated bonuses, which one of the
/// Initialize methods rebuilds before the stats are read. The DTUnit, Unit and monster initializers
/// overwrite every base field and zero the bonus accumulators. The Unit initializer then folds in
/// gear, skill cards and unit properties through AddStatValue and AddStatPercent. HP, ATT and DEF
/// each keep a flat bonus and a multiplier of the base, while the eight sub stats each keep one
/// additive bonus. The BattleUnit initializer runs the Unit initializer first and then layers
/// formation bonuses on top, so running them in the other order would wipe those bonuses. Reads go
/// through the computed properties, which combine the parts on every access.
/// </summary>
public class Stat
{
    //---------------------------------------------------------------------------
    #region :: Stat raw data
    //---------------------------------------------------------------------------
    private int			_baseHPMAX;
    private int			_baseATT = 0;
    private int			_baseDEF = 0;
    private float		_baseDEX;
    private float		_baseAGI;
    private float		_baseLUK;
    private float		_baseCRI;
    private float		_baseBLO;
    private float		_baseGUA;
    private float		_baseELE;
    private float		_baseRES;

    /// <summary>
    /// Flat bonuses for the three main stats. The Percent fields below are multipliers of the base
    /// value, so 0.1 adds a tenth of the base, not a tenth of a percent.
    /// </summary>
    private int			_addHPMAX = 0;
    private int			_addATT = 0;
    private int			_addDEF = 0;
    private float		_addHPMAXPercent = 0.0f;
    private float		_addATTPercent = 0.0f;
    private float		_addDEFPercent = 0.0f;
    /// <summary>
    /// Sub stats have no percent form: AddStatPercent adds straight into these fields, so each sub
    /// stat is a plain sum with its base.
    /// </summary>
    private float		_addDEX;
    private float		_addAGI;
    private float		_addLUK;
    private float		_addCRI;
    private float		_addBLO;
    private float		_addGUA;
    private float		_addELE;
    private float		_addRES;
    #endregion
    //---------------------------------------------------------------------------

    public int			HPMAX			{ get { return _baseHPMAX + _addHPMAX + (int)(_baseHPMAX * _addHPMAXPercent); } }
    /// <summary>
    /// Same shape as HPMAX: base plus flat bonus plus base times multiplier, truncated to int.
    /// Example: base 100, flat 20 and multiplier 0.155 give 100 + 20 + 15 = 135, because 15.5 is
    /// cut to 15.
    /// </summary>
    public int			ATT				{ get { return _baseATT + _addATT + (int)(_baseATT * _addATTPercent); } }
    public int			DEF				{ get { return _baseDEF + _addDEF + (int)(_baseDEF * _addDEFPercent); } }
    /// <summary>
    /// Sub stats return base plus bonus as floats, with no rounding.
    /// </summary>
    public float		DEX				{ get { return _baseDEX + _addDEX; } }
    public float		AGI				{ get { return _baseAGI + _addAGI; } }
    public float		LUK				{ get { return _baseLUK + _addLUK; } }
    public float		CRI				{ get { return _baseCRI + _addCRI; } }
    public float		BLO				{ get { return _baseBLO + _addBLO; } }
    public float		GUA				{ get { return _baseGUA + _addGUA; } }
    public float		ELE				{ get { return _baseELE + _addELE; } }
    public float		RES             { get { return _baseRES + _addRES; } }
    public int			BASE_HPMAX		{ get { return _baseHPMAX; } }
    public int			BASE_ATT		{ get { return _baseATT; } }
    public int			BASE_DEF		{ get { return _baseDEF; } }
    /// <summary>
    /// Bonus part only, including the multiplier share of the base, so BASE_HPMAX + ADD_HPMAX
    /// equals HPMAX; the same holds for ATT and DEF.
    /// </summary>
    public int			ADD_HPMAX		{ get { return _addHPMAX + (int)(_baseHPMAX * _addHPMAXPercent); } }
    public int			ADD_ATT			{ get { return _addATT + (int)(_baseATT * _addATTPercent); } }
    public int			ADD_DEF			{ get { return _addDEF + (int)(_baseDEF * _addDEFPercent); } }
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    public void InitializeUnitStat(DTUnit dtUnit)
    {
        // Takes the table values as they are, with no level growth, and leaves every sub stat and
        // bonus at zero.
        _baseHPMAX = dtUnit.HP;
        _baseATT = dtUnit.ATT;
        _baseDEF = dtUnit.DEF;

        _baseDEX = 0;
        _baseAGI = 0;
        _baseLUK = 0;
        _baseCRI = 0;
        _baseBLO = 0;
        _baseGUA = 0;
        _baseELE = 0;
        _baseRES = 0;

        _addHPMAX = 0;
        _addATT = 0;
        _addDEF = 0;
        _addHPMAXPercent = 0.0f;
        _addATTPercent = 0.0f;
        _addDEFPercent = 0.0f;
        _addDEX = 0;
        _addAGI = 0;
        _addLUK = 0;
        _addCRI = 0;
        _addBLO = 0;
        _addGUA = 0;
        _addELE = 0;
        _addRES = 0;
    }
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
	public void InitializeUnitStat(Unit unit)
	{
		// Gear and skill cards are looked up on the current user by the ids stored on the unit;
		// ids that the lookup returns null for are skipped below.
		User user = World.Inst.GetUser();
		DTUnit dtUnit = unit.GetDTUnit();
		int level = unit.GetLevel();
		
		// Stats grow linearly from level 1. HP 100 with HPRise 10 at level 5 gives 100 + 10 * 4 =
		// 140, and level 1 gives the table value.
		_baseHPMAX = dtUnit.HP + dtUnit.HPRise * ( level - 1 );
		_baseATT = dtUnit.ATT + dtUnit.ATTRise * ( level - 1 );
		_baseDEF = dtUnit.DEF + dtUnit.DEFRise * ( level - 1 );
		
		_baseDEX = 0;
		_baseAGI = 0;
		_baseLUK = 0;
		_baseCRI = 0;
		_baseBLO = 0;
		_baseGUA = 0;
		_baseELE = 0;
        _baseRES = 0;
		
		// Accumulators are cleared before any source is added, so calling this again rebuilds the
		// bonuses rather than stacking them.
		_addHPMAX = 0;
		_addATT = 0;
		_addDEF = 0;
		_addHPMAXPercent = 0;
		_addATTPercent = 0;
		_addDEFPercent = 0;
		_addDEX = 0;
		_addAGI = 0;
		_addLUK = 0;
		_addCRI = 0;
		_addBLO = 0;
		_addGUA = 0;
		_addELE = 0;
        _addRES = 0;
		
        // step01. 유닛에 장착된 기어 계산
		long[] equipGearList = unit.GetEquipGearList();
		for(int i=0; i<equipGearList.Length; ++i)
		{
			Gear gear = user.GetGear(equipGearList[i]);
			if(null == gear)
				continue;
			
			eStat[] addStatList = gear.GetAddStatList();
			decimal[] addStatValueList = gear.GetAddStatValueList();
			// Stats and values are paired by index. Entries with stat NONE or a value of zero or
			// less are skipped.
			for(int j=0; j<addStatList.Length; ++j)
			{
				if(eStat.NONE == addStatList[j])
					continue;
				
				if(addStatValueList[j] <= 0)
					continue;

				float value = (float)addStatValueList[j];

                // The gear bonus is a whole-number percent here: a value of 50 with a bonus of 20
                // becomes 50 + 50 * 20 * 0.01 = 60.
                if(0 < unit.GetGearBonusPercent(gear.GetDTGear()))
                {
                    value += value * unit.GetGearBonusPercent(gear.GetDTGear()) * 0.01f;
                }

				// Index 0 is the gear's flat main stat, truncated to int, so 60.9 adds 60. Every
				// later index goes through AddStatPercent, which raises the base multiplier for
				// HP, ATT and DEF and adds directly for sub stats.
				if(0 == j)
					AddStatValue(addStatList[j], (int)value);
				else
					AddStatPercent(addStatList[j], value);
            }

            // Compose main stats are added as flat values on top, without the gear bonus percent.
            DTGearCompose equipDTGearCompose = gear.GetEquipDTGearCompose();
			if(null != equipDTGearCompose)
			{
                if (eStat.NONE != equipDTGearCompose.MainStat1 && 0 < equipDTGearCompose.MainStatValue1)
                {
                    AddStatValue(equipDTGearCompose.MainStat1, equipDTGearCompose.MainStatValue1);
                }

                if (eStat.NONE != equipDTGearCompose.MainStat2 && 0 < equipDTGearCompose.MainStatValue2)
                {
                    AddStatValue(equipDTGearCompose.MainStat2, equipDTGearCompose.MainStatValue2);
                }
            }
		}

        // step02. 유닛에 장착된 카드 계산.
        int[] equipSkillCardList = unit.GetEquipSkillCardList();
		for(int i=0; i<equipSkillCardList.Length; ++i)
		{
			SkillCard skillCard = user.GetSkillCard(equipSkillCardList[i]);
			if(null == skillCard)
				continue;
			
			DTPassiveSkill dtPassiveSkill = skillCard.GetDTPassiveSkill();
			if(null == dtPassiveSkill)
				continue;
			
			for(int j=0; j<dtPassiveSkill.PassiveStatList.Length; ++j)
			{
				if(eStat.NONE == dtPassiveSkill.PassiveStatList[j])
					continue;

				if(dtPassiveSkill.PassiveStatList[j] <= 0)
					continue;
				
				// The percent grows with each card level above 1: base 5, add 1 and level 3 give 5
				// + 2 * 1 = 7.
				float addValue = dtPassiveSkill.PassiveStatBasePercent + ( skillCard.GetLevel() - 1 ) * dtPassiveSkill.PassiveStatAddPercent;
				AddStatPercent(dtPassiveSkill.PassiveStatList[j], addValue);
			}

			// A card with no combination passive ends its iteration here, after its own passive
			// has been applied.
			DTPassiveSkill dtCombinationPassiveSkill = skillCard.GetDTCombinationPassiveSkill();
			if(null == dtCombinationPassiveSkill)
				continue;

			for(int j=0; j<dtCombinationPassiveSkill.PassiveStatList.Length; ++j)
			{
				if(eStat.NONE == dtCombinationPassiveSkill.PassiveStatList[j])
					continue;
				
				if(dtCombinationPassiveSkill.PassiveStatList[j] <= 0)
					continue;
				
				// Same formula as the card passive, but using the combination skill level instead
				// of the card level.
				float addValue = dtCombinationPassiveSkill.PassiveStatBasePercent + ( skillCard.GetCombinationPassiveSkillLevel() - 1 ) * dtCombinationPassiveSkill.PassiveStatAddPercent;
				AddStatPercent(dtCombinationPassiveSkill.PassiveStatList[j], addValue);
			}
		}

        // Property groups run from 1 through MAX_UNIT_PROPERTY_GROUP_COUNT and slots from 0.
        // AllPassive entries are skipped here because the BattleUnit overload applies those from
        // each formation unit.
        for (int i = 1; i <= ContentsHelper.MAX_UNIT_PROPERTY_GROUP_COUNT; ++i)
        {
            for (int j = 0; j < ContentsHelper.MAX_UNIT_PROPERTY_COUNT; ++j)
            {
                DTUnitProperty dtUnitProperty = unit.GetDTUnitProperty(i, j);
                if (null == dtUnitProperty)
                    continue;

                if (ePassiveModifierType.AllPassive == dtUnitProperty.PassiveModifierType)
                    continue;

                if (eStat.NONE == dtUnitProperty.PassiveStat)
                    continue;

                // Level times the per-level percent, so a property at level 0 adds nothing.
                float addValue = (float)unit.GetUnitPropertyLevel(i, j) * dtUnitProperty.PassiveStatAddPercent;
                AddStatPercent(dtUnitProperty.PassiveStat, addValue);
            }
        }


        Log.Debug(LogModule.Unit, "Stat::InitializeUnitStat : UnitName : {0}", dtUnit.UnitName);
        Log.Debug(LogModule.Unit, "Stat::InitializeUnitStat : MainStat HP:{0}, HPBonusPercent:{1}, ATT:{2}, ATTBonusPercent:{3} DEF:{4}, DEFBonusPercent:{5}", HPMAX, _addHPMAXPercent, ATT, _addATTPercent, DEF, _addDEFPercent);
        Log.Debug(LogModule.Unit, "Stat::InitializeUnitStat : SubStat DEX:{0} AGI:{1} LUK:{2} CRI:{3} BLO:{4} GUA:{5} ELE:{6} RES:{7}", DEX, AGI, LUK, CRI, BLO, GUA, ELE, RES);
    }
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	public void InitializeUnitStat(BattleUnit battleUnit)
	{
        User user = World.Inst.GetUser();
        Formation formation = user.GetFormation();
        DTUnit dtUnit = battleUnit.GetDTUnit();
        Unit unit = battleUnit.GetUnit();
        int level = unit.GetLevel();

        // Must run first: it resets every accumulator, so any bonus added before this call would
        // be lost.
        InitializeUnitStat(unit);

        float backBonusPercent = 0.0f;
        float frontBonusPercent = 0.0f;
        // During an ambush neither formation bonus applies, and both AddStatPercent calls below
        // then add zero.
        if (false == StageManager.Inst.IsAmbushState())
        {
            // Positions below half of MAX_BATTLE_UNIT_COUNT count as the front and get the DEF
            // bonus; the rest get the ATT bonus.
            if (battleUnit.GetPosIndex() < StageManager.MAX_BATTLE_UNIT_COUNT/2)
            {
                frontBonusPercent = formation.GetFrontBonus();
            }
            else
            {
                backBonusPercent = formation.GetBackBonus();
            }
        }
        AddStatPercent(eStat.ATT, backBonusPercent);
        AddStatPercent(eStat.DEF, frontBonusPercent);

		// AllPassive properties of every unit in the formation apply to this unit, including the
		// unit's own properties if it sits in the formation.
		for(int i=0; i<ContentsHelper.FORMATION_UNIT_COUNT; ++i)
		{
			Unit formationUnit = formation.GetFormationUnit(i);
			if(null == formationUnit)
				continue;
			
			for(int j=1; j<=ContentsHelper.MAX_UNIT_PROPERTY_GROUP_COUNT; ++j)
			{
				for(int k=0; k<ContentsHelper.MAX_UNIT_PROPERTY_COUNT; ++k)
				{
					DTUnitProperty dtUnitProperty = formationUnit.GetDTUnitProperty(j, k);
					if(null == dtUnitProperty)
						continue;
					
					if(ePassiveModifierType.AllPassive != dtUnitProperty.PassiveModifierType)
						continue;
					
					if(eStat.NONE == dtUnitProperty.PassiveStat)
						continue;
					
					float addValue = (float)formationUnit.GetUnitPropertyLevel(j, k) * dtUnitProperty.PassiveStatAddPercent;
					AddStatPercent(dtUnitProperty.PassiveStat, addValue);
				}
			}
        }

        Log.Debug(LogModule.Unit, "Stat::InitializeUnitStat2 : UnitName : {0}", dtUnit.UnitName);
        Log.Debug(LogModule.Unit, "Stat::InitializeUnitStat2 : MainStat HP:{0} ATT:{1}, ATTBonusPercent:{2} DEF:{3}, DEFBonusPercent:{4}", HPMAX, ATT, _addATTPercent, DEF, _addDEFPercent);
        Log.Debug(LogModule.Unit, "Stat::InitializeUnitStat2 : SubStat DEX:{0} AGI:{1} LUK:{2} CRI:{3} BLO:{4} GUA:{5} ELE:{6} RES:{7}", DEX, AGI, LUK, CRI, BLO, GUA, ELE, RES);
    }
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    public void InitializeMonsterStat(BattleMonster battleMonster)
    {
		DTMonster dtMonster = battleMonster.GetDTMonster();
		int level = battleMonster.GetLevel();
		
        // Table HP of zero or less is raised to 1 and skips level growth, so this path never gives
        // a monster zero or negative max HP.
        if(dtMonster.HP <= 0)
            _baseHPMAX = 1;
        else
		    _baseHPMAX = dtMonster.HP + dtMonster.HPRise * ( level - 1 );
		_baseATT = dtMonster.ATT + dtMonster.ATTRise * ( level - 1 );
		_baseDEF = dtMonster.DEF + dtMonster.DEFRise * ( level - 1 );
		
		// Monsters take sub stats straight from the table, with no level growth.
		_baseDEX = dtMonster.DEX;
		_baseAGI = dtMonster.AGI;
		_baseLUK = dtMonster.LUK;
		_baseCRI = dtMonster.CRI;
		_baseBLO = dtMonster.BLO;
		_baseGUA = dtMonster.GUA;
        _baseELE = dtMonster.ELE;
        _baseRES = dtMonster.RES;
		
		_addHPMAX = 0;
		_addATT = 0;
		_addDEF = 0;
        _addHPMAXPercent = 0;
		_addATTPercent = 0;
		_addDEFPercent = 0;
		_addDEX = 0;
		_addAGI = 0;
		_addLUK = 0;
		_addCRI = 0;
		_addBLO = 0;
		_addGUA = 0;
		_addELE = 0;
        _addRES = 0;
    }
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    public void InitializeTutorialMonster()
    {
        // Sets only base HP. Other bases and bonuses keep their current values, so HPMAX becomes 1
        // plus any bonuses already accumulated.
        _baseHPMAX = 1;
    }
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    public void AddStatValue(eStat stat, int addValue)
	{
        // Only HP, ATT and DEF take flat values; any other stat is ignored.
        switch (stat)
        {
            case eStat.HP: _addHPMAX += addValue; break;
            case eStat.ATT: _addATT += addValue; break;
            case eStat.DEF: _addDEF += addValue; break;
        }
	}
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	public void AddStatPercent(eStat stat, float statPercent)
	{
		// For HP, ATT and DEF this adds to a multiplier of the base, and for sub stats it adds to
		// the flat bonus. NONE and any unlisted stat are ignored, and repeated calls accumulate.
		switch(stat)
		{
		case eStat.HP: _addHPMAXPercent += statPercent; break;
		case eStat.ATT: _addATTPercent += statPercent; break;
		case eStat.DEF: _addDEFPercent += statPercent; break;
		case eStat.DEX: _addDEX += statPercent; break;
		case eStat.AGI: _addAGI += statPercent; break;
		case eStat.LUK: _addLUK += statPercent; break;
		case eStat.CRI: _addCRI += statPercent; break;
		case eStat.BLO: _addBLO += statPercent; break;
		case eStat.GUA: _addGUA += statPercent; break;
		case eStat.ELE: _addELE += statPercent; break;
		case eStat.RES: _addRES += statPercent; break;
		}
	}
}
