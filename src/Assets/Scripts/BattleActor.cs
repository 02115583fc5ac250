/*
 * Abstract base for combatants that fight on a Spine-animated battle field. It works out skill
 * damage and heal amounts, rolls chance-based passive modifiers, and casts timed modifiers onto
 * targets, stacking them per type. GetSkillDamageInfo builds a DamageInfo for the OnDamage or
 * OnHeal overrides. CastModifier rolls and creates modifiers, and ApplyModifier on the target
 * merges them into its list. Tick then advances each modifier, and UpdateState turns Stone and
 * Freeze into skeleton tint and playback speed. The modifier list and passive list are the shared
 * per-actor state, and InitlaizeActor empties both.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// Subclasses provide stats and attribute through InitializeStat and GetActorAttribute, and decide
/// what a DamageInfo does in OnDamage and OnHeal.
/// </summary>
public abstract class BattleActor : MonoBehaviour {

    public SkeletonAnimation _SkeletonAnimation;
    protected eActorState _actorState = eActorState.None;

	protected float _attackLeftTotalTime;	//공격을 시작하는 시점부터 사망시 까지의 시간
	protected float _attackLeftTime;		//공격을 대상으로 한 액터가 배정을 받아서 공격하기 까지 남은 시간

    protected int _spawnIndex;

    /// <summary>
    /// Slot on the battle field; for monster targets, GetSkillDamageInfo compares it with half of
    /// StageManager.MAX_BATTLE_MONSTER_COUNT to tell front row from back row.
    /// </summary>
    protected int _posIndex;
    protected Stat _stat;
    /// <summary>
    /// ApplyModifier keeps at most one entry per modifier type in this list: a same-type buff is
    /// extended instead of added, and a same-type debuff is replaced.
    /// </summary>
    protected List<Modifier> _modifierList = new List<Modifier>();
    /// <summary>
    /// AddPassiveModifier merges rates, so each passive type has one entry, and
    /// CheckInvokePassiveModifier stops at the first match.
    /// </summary>
    protected List<PassiveModifier> _passiveModifierList = new List<PassiveModifier>();
    /// <summary>
    /// Last tint pushed to the skeleton by UpdateState.
    /// </summary>
    protected Color _originColor;  

    /// <summary>
    /// These stat getters read straight from _stat, while HP below is its own auto-property and is
    /// not limited by HPMAX here.
    /// </summary>
    public int HPMAX { 
        get {return _stat.HPMAX;} 
    }
    public int HP { 
        get; 
        set; 
    }
    public int ATT { 
        get { return _stat.ATT; } 
    }
    public int DEF { 
        get { return _stat.DEF; } 
    }
    public float DEX { 
        get { return _stat.DEX; } 
    }
    public float AGI { 
        get { return _stat.AGI; } 
    }
    public float LUK { 
        get { return _stat.LUK; } 
    }
    public float CRI { 
        get { return _stat.CRI; } 
    }
    public float BLO { 
        get { return _stat.BLO; } 
    }
    public float GUA { 
        get { return _stat.GUA; } 
    }
    public float ELE { 
        get { return _stat.ELE; } 
    }
    public float RES { 
        get { return _stat.RES; } 
    }

    public float AttackLeftTotalTime { 
        get {
            return _attackLeftTotalTime;
        }
    }

    public float AttackLeftTime { 
        get {
            return _attackLeftTime;
        }
    }

    /// <summary>
    /// Empties both modifier lists without calling Finish or ClearFx on them, unlike ClearModifier.
    /// </summary>
    public void InitlaizeActor()
    {
        _modifierList.Clear();
        _passiveModifierList.Clear();
    }

    public eActorState GetActorState()
    {
        return _actorState;
    }

    public bool IsDead()
    {
        return _actorState == eActorState.Dead;
    }

    public bool IsReserveDead()
    {
        return _actorState == eActorState.ReserveDead;
    }

    public int GetSpawnIndex() {
        return _spawnIndex;
    }

    public int GetPosIndex() 
    {
        return _posIndex;
    }

    public void SetPosIndex(int posIndex)
    {
        _posIndex = posIndex;
    }

    public virtual void OnDamage(DamageInfo damageInfo) 
    {
    }

	public virtual void OnHeal(DamageInfo damageInfo) 
	{
	}

	/// <summary>
	/// Dead actors stop ticking, so their modifiers no longer count down; live ones tick in list
	/// order.
	/// </summary>
	public virtual void Tick( float deltaTime ) 
    {
        if (IsDead())
            return;
        
        for (int i = 0; i < _modifierList.Count; ++i)
        {            
            _modifierList[i].TickModifier(deltaTime);
        }
    }

    public abstract void InitializeStat();
    public abstract eAttribute GetActorAttribute();
    /// <summary>
    /// Builds damage in stages: base power, defense ratio, random spread, then additive bonuses for
    /// critical, attribute and attack style, then block, combo and skillDamagePercent. The result
    /// is a positive whole number unless Protection zeroes it.
    /// </summary>
    public DamageInfo GetSkillDamageInfo( BattleActor targetActor, int skillLevel, DTSkill dtSkill, 
        ComboResult comboResult = null, float skillDamagePercent = 1f)
    {
        // DamageInfo is filled field by field as a local value, so every field must be assigned
        // here before it is returned.
        DamageInfo damageInfo;
        damageInfo.damage                   = 0;
        damageInfo.skillType                = dtSkill.SkillType;
        damageInfo.damageAttributeType      = eDamageAttributeType.Default_Damage;
        damageInfo.isCritical               = false;
        damageInfo.isGuard                  = false;
        damageInfo.comboResult              = comboResult;
        damageInfo.attacker = this;
        damageInfo.isSmite = false;

        float fDamage                       = 0.0f;
        // Power grows linearly with level. For example, SkillPower 1.0, SkillPowerAdd 0.1 and
        // level 3 give 1.0 + 2 * 0.1 = 1.2.
        float skillPower                    = dtSkill.SkillPower + (skillLevel - 1) * dtSkill.SkillPowerAdd;

		// ATT is the default scaling stat; skills whose SkillPowerStat is HP scale from HPMAX and
		// DEF skills from DEF.
		float attackPower = ATT;
		switch (dtSkill.SkillPowerStat) {
		case eStat.HP:
			attackPower = HPMAX;
			break;
		case eStat.DEF:
			attackPower = DEF;
			break;
		}
        float defendPower                   = targetActor.DEF;

        // Penetrate only applies to normal attacks, and it rolls the attacker's own passive.
        if (damageInfo.skillType == eSkillType.NormalAttack && CheckInvokePassiveModifier(ePassiveModifierType.Penetrate))
        {
            defendPower                    *= Config.P_SKILL_EFFECT_PENETRATE_POWER_PERCENT / 100f;

            Log.Debug(LogModule.PassiveSkill, "BattleActor::GetSkillDamageInfo Penetrate Passive Invoke OriginDef:{0} ApplyDef:{1}",
                targetActor.DEF, defendPower);
        }
        // Clamping to 1 keeps the division below finite when defense is zero or was reduced to
        // nothing.
        if (defendPower < 1f)
            defendPower = 1f;

		// Attacks scale by attack over twice the defense. With attack 100, power 1.2 and defense
		// 50: 100 * 1.2 * (100 / 2 / 50) = 120. Heals and other skill types ignore defense.
		if(dtSkill.SkillType == eSkillType.NormalAttack || dtSkill.SkillType == eSkillType.SkillAttack) {
        	fDamage = attackPower * skillPower * (attackPower/ 2f / defendPower);    

		} else { 
			fDamage = attackPower * skillPower;
		}    

        // The float overload of Random.Range includes both ends, so damage varies by a factor
        // between 1 - DAMAGE_RANDOM_DOWN and 1 + DAMAGE_RANDOM_UP.
        float rand                          = Random.Range(1 - Config.DAMAGE_RANDOM_DOWN, 1 + Config.DAMAGE_RANDOM_UP);
        fDamage                             *= rand;        

        float fCriticalPower = 0f;
		// Heals and other skill types cannot crit.
		if(dtSkill.SkillType == eSkillType.NormalAttack || dtSkill.SkillType == eSkillType.SkillAttack) {
            //Critical
            float luckPercent                   = LUK * 100;
            // The int roll is 0 to 99. With LUK 0.25 the threshold is 25, so 25 of the 100
            // outcomes crit and add 0.5 + CRI to the multiplier.
            int critical                        = Random.Range(0, 100);

            if (critical < luckPercent)
            {
                damageInfo.isCritical           = true;
                fCriticalPower                  = 0.5f + CRI;
            }
		}

        float fAttributePower               = 0;
		if(dtSkill.SkillType == eSkillType.NormalAttack || dtSkill.SkillType == eSkillType.SkillAttack) {

            // Same attribute is checked first, so same-attribute hits never get a bonus or
            // penalty. Fire, Water and Wood form a cycle, while Earth and Metal only favour each
            // other and have no weak side.
            if (targetActor.GetActorAttribute() == GetActorAttribute()) {
                damageInfo.damageAttributeType = eDamageAttributeType.SameAttritbute_Damage;
            } else {
                switch (GetActorAttribute())
                {
    								case eAttribute.Fire:
                        if (targetActor.GetActorAttribute() == eAttribute.Wood)
                            damageInfo.damageAttributeType = eDamageAttributeType.Positive_Damage;
                        else if(targetActor.GetActorAttribute() == eAttribute.Water)
                            damageInfo.damageAttributeType = eDamageAttributeType.Negative_Damage;
                        break;
    								case eAttribute.Water:
                        if (targetActor.GetActorAttribute() == eAttribute.Fire)
                            damageInfo.damageAttributeType = eDamageAttributeType.Positive_Damage;
                        else if (targetActor.GetActorAttribute() == eAttribute.Wood)
                            damageInfo.damageAttributeType = eDamageAttributeType.Negative_Damage;
                        break;
    								case eAttribute.Wood:
                        if (targetActor.GetActorAttribute() == eAttribute.Water)
                            damageInfo.damageAttributeType = eDamageAttributeType.Positive_Damage;
                        else if (targetActor.GetActorAttribute() == eAttribute.Fire)
                            damageInfo.damageAttributeType = eDamageAttributeType.Negative_Damage;
                        break;
    								case eAttribute.Earth:
                        if(targetActor.GetActorAttribute() == eAttribute.Metal)
                            damageInfo.damageAttributeType = eDamageAttributeType.Positive_Damage;
                        break;						
    								case eAttribute.Metal:
                        if(targetActor.GetActorAttribute() == eAttribute.Earth)
                            damageInfo.damageAttributeType = eDamageAttributeType.Positive_Damage;
                        break;
                }
            }
            // A favoured matchup adds 0.5 + ELE of the attacker. A weak matchup subtracts the
            // target's RES, which can drive the total multiplier to zero or below.
            if (damageInfo.damageAttributeType == eDamageAttributeType.Positive_Damage)
            {
                fAttributePower = 0.5f + ELE;
            }
            else if (damageInfo.damageAttributeType == eDamageAttributeType.Negative_Damage)
            {
                fAttributePower = -targetActor.RES;
            }

            // Smite stacks another 0.5 + ELE on top of any attribute result, and the isSmite flag
            // later exempts the hit from Protection.
            if (dtSkill.SkillType == eSkillType.SkillAttack && CheckInvokePassiveModifier(ePassiveModifierType.Smite))
            {
                damageInfo.isSmite = true;

                fAttributePower += (0.5f + ELE);

                Log.Debug(LogModule.PassiveSkill, "BattleActor::GetSkillDamageInfo Smite Passive Invoke AddPower:{0}", 
                    0.5f + ELE);
            }
     
        } 
		else if(dtSkill.SkillType == eSkillType.Heal)
		{
			// A same-attribute heal gets Config.ATTRIBUTE_SKILL_HEAL_UP as its bonus; otherwise
			// heals get no attribute bonus.
			if( GetActorAttribute() == targetActor.GetActorAttribute() )
			        fAttributePower 				= Config.ATTRIBUTE_SKILL_HEAL_UP;
		}

		float fAttackStylePower = 0;

		// The attack-style bonus only applies when a BattleUnit normal-attacks a BattleMonster
		// whose size type is not XL.
		if(dtSkill.SkillType == eSkillType.NormalAttack) {

			var attackMonster 					= this as BattleUnit;
			var targetMonster 					= targetActor as BattleMonster;

			if(null != attackMonster 
				&& null != targetMonster
				&& targetMonster.GetMonsterSizeType( ) != eMonsterSizeType.XL ) {

				switch(attackMonster.GetDTUnit().AttackStyle) {
					case eAttackStyle.Melee:	// 근거리	앞에 있는 몹으로	20% 뎀
						// Melee favours the front half of the slots and Range the back half. If
						// MAX_BATTLE_MONSTER_COUNT were 6, slots 0 to 2 would count as front and 3
						// to 5 as back.
						if( targetMonster.GetPosIndex() < StageManager.MAX_BATTLE_MONSTER_COUNT / 2 ) 
							fAttackStylePower 	= 0.20f;
						break;
					case eAttackStyle.Range:	// 원거리	뒤에 있는 몹으로	20% 뎀
						if( StageManager.MAX_BATTLE_MONSTER_COUNT / 2 <= targetMonster.GetPosIndex() ) 
							fAttackStylePower 	= 0.20f;
						break;
				}
			}

		}

        float fBlockPower = 0f;

		// Block rolls against the target's BLO the same way critical rolls against LUK, and it
		// removes the fraction GUA of the damage.
		if(dtSkill.SkillType == eSkillType.NormalAttack || dtSkill.SkillType == eSkillType.SkillAttack) {
            //Block
            float DexPercent = targetActor.BLO * 100;
            int Block = Random.Range(0, 100);
            if (Block < DexPercent)
            {
                damageInfo.isGuard = true;
                fBlockPower = targetActor.GUA;
            }
		} 
			                             
        float damage = 0;
        // Bonuses add before they multiply. For example, 120 * (1 + 0.6 crit + 0.7 attribute + 0.2
        // style) = 300, and a GUA of 0.3 then leaves 300 - 90 = 210.
        float a_Result      = fDamage * (1 + fCriticalPower + fAttributePower + fAttackStylePower);
        // A zero or negative multiplier, such as one from a heavy RES penalty, falls back to 1
        // damage instead of a negative value.
        if (a_Result <= 0)
        {
            damage = 1;
        }
        else
        {
			damage              = a_Result - (a_Result * fBlockPower);
		} 

		if(damage <= 0 )
			damage = 1 ;
        // The combo and skillDamagePercent scaling come after the minimum-1 clamp, so they can
        // still reduce the value below 1.
        if (comboResult != null)
        {
            Log.Debug(LogModule.PassiveSkill, "BattleActor::GetSkillDamageInfo Add Combo ComboName:{0} PowerUp:{1}", 
                comboResult._DtCombo.Name, comboResult.GetComboEffectValue(eComboEffect.PowerUp));
            damage                          *= comboResult.GetComboEffectValue(eComboEffect.PowerUp);
        }

        damage                              *= skillDamagePercent;

        // Protection rolls on the target and only guards against non-Smite skill attacks that are
        // weak or same-attribute; it sets damage to 0 even after the earlier clamp.
        if (dtSkill.SkillType == eSkillType.SkillAttack && !damageInfo.isSmite)
        {     
            if (damageInfo.damageAttributeType == eDamageAttributeType.Negative_Damage ||
                damageInfo.damageAttributeType == eDamageAttributeType.SameAttritbute_Damage )
            {
                if (targetActor.CheckInvokePassiveModifier(ePassiveModifierType.Protection)) 
                {
                    damage                  = 0;
                    Log.Debug(LogModule.PassiveSkill, "BattleActor::GetSkillDamageInfo Protection Passive Invoke ");
                }
            }      
        }
        // The cast truncates toward zero, so 210.7 becomes 210.
        damageInfo.damage                   = (int)damage;

        Log.Debug(LogModule.Skill, "BattleActor::GetSkillDamageInfo Name:{7} Skill:{0} OriginDamage:{1} Damage:{2} CriPower:{3} AttriPower:{4} AttackStylePower:{5} BlockPower:{6} ",
            dtSkill.SkillName, fDamage, damage, fCriticalPower, fAttributePower, fAttackStylePower, fBlockPower, base.name);

        return damageInfo;
    }

    public virtual void PlayEffect(string effectPath, Transform socket = null, bool changeLayer = true)
    {
    }

    public virtual void PlayEffect(GameObject effectRes, Transform socket = null, bool changeLayer = true)
    {
    }

    public virtual EffectRepeatObject PlayRepeatEffect(string effectPath, Transform socket = null)
    {
        return null;
    }

    public virtual EffectRepeatObject PlayRepeatEffect(GameObject effectRes, Transform socket = null)
    {
        return null;
    }

    /// <summary>
    /// These are the modifier types whose chance a combo SpecialEffect can force to 100 in
    /// CastModifier.
    /// </summary>
    bool isSpecialEffectModifier(eModifierType modifierType)
    {
        switch (modifierType)
        {
            case eModifierType.Burn:
            case eModifierType.Bleed:
            case eModifierType.Confusion:
            case eModifierType.Stone:
            case eModifierType.Freeze:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Each target is handled independently, so every target gets its own chance rolls.
    /// </summary>
    public void CastModifier(List<BattleActor> targetList, DTSkill dtSkill, int skillLevel, ComboResult comboResult = null)
    {
        for (int i = 0; i < targetList.Count; ++i)
        {
            CastModifier(targetList[i], dtSkill, skillLevel, comboResult);
        }
    }

    /// <summary>
    /// Both modifier slots roll separately, so a skill can land neither, one or both. Dead targets
    /// are skipped before any roll.
    /// </summary>
    public void CastModifier(BattleActor target, DTSkill dtSkill, int skillLevel, ComboResult comboResult = null)
    {
        if (target.IsDead())
            return;

        if (dtSkill.ModifierType1 != eModifierType.None)
        {
            int rand = Random.Range(0, 100);

            // Chance in percent grows with level. For example, ModifierApplyPercent1 0.3,
            // ModifierApplyPercentAdd1 0.05 and level 3 give 30 + 2 * 5 = 40, and the roll of 0 to
            // 99 succeeds on 0 through 40.
            float modAppliedPercent1 = dtSkill.ModifierApplyPercent1 * 100f + (skillLevel - 1) * dtSkill.ModifierApplyPercentAdd1 * 100f;
            // A combo with a positive SpecialEffect value guarantees the special-effect modifier
            // types.
            if (comboResult != null && 0f < comboResult.GetComboEffectValue(eComboEffect.SpecialEffect) && isSpecialEffectModifier(dtSkill.ModifierType1))
            {
                Log.Debug(LogModule.Combo, "BattleActor::CastModifier : Combo SpecialEffect Apply ModifierType1:{0}", dtSkill.ModifierType1);
                modAppliedPercent1 = 100;
            }

            if (rand <= modAppliedPercent1)
            {
                // The caster is passed as the source and the target as the holder, and both slots
                // share ModifierLifeTime.
                Modifier _modifier = Modifier.CreateModifierBySkill(this, target,
                                                             dtSkill.ModifierType1,
                                                             dtSkill.ModifierLifeTime,
                                                             dtSkill,
                                                             skillLevel,
                                                             comboResult);
                _modifier.InitializeModifier();
                target.ApplyModifier(_modifier);
            }
        }

        // Same flow as the first slot, using the second modifier's type and chance columns.
        if (dtSkill.ModifierType2 != eModifierType.None)
        {            
            int rand = Random.Range(0, 100);

            float modAppliedPercent2 = dtSkill.ModifierApplyPercent2 * 100f + (skillLevel - 1) * dtSkill.ModifierApplyPercentAdd2 * 100f;
            if (comboResult != null && 0f < comboResult.GetComboEffectValue(eComboEffect.SpecialEffect) && isSpecialEffectModifier(dtSkill.ModifierType2))
            {
                Log.Debug(LogModule.Combo, "BattleActor::CastModifier : Combo SpecialEffect Apply ModifierType2:{0}", dtSkill.ModifierType2);
                modAppliedPercent2 = 100;
            }

            if (rand <= modAppliedPercent2)
            {
                Modifier _modifier = Modifier.CreateModifierBySkill(this, target,
                                                             dtSkill.ModifierType2,
                                                             dtSkill.ModifierLifeTime,
                                                             dtSkill,
                                                             skillLevel,
                                                             comboResult);
                _modifier.InitializeModifier();
                target.ApplyModifier(_modifier);
            }
        }
    }

    /// <summary>
    /// Buffs stack by lifetime: a same-type buff only extends the existing one, and an opposite
    /// buff cancels lifetime before anything new is added. Other modifiers replace a same-type
    /// entry.
    /// </summary>
    public void ApplyModifier(Modifier addModifier)
    {
        if (IsDead())
            return;
        
        if (addModifier.IsBuffModifier())
        {
            Modifier sameMod = GetModifier(addModifier._ModifierType);
            Modifier reverseMod = null;

            // Each stat buff is paired with its opposite so that, for example, ATUP and ATDOWN
            // offset each other instead of both being active.
            switch (addModifier._ModifierType)
            {
                case eModifierType.ATDFUP:
                        reverseMod = GetModifier(eModifierType.ATDFDOWN); break;
                case eModifierType.ATUP:
                        reverseMod = GetModifier(eModifierType.ATDOWN); break;
                case eModifierType.DFUP:
                        reverseMod = GetModifier(eModifierType.DFDOWN); break;

                case eModifierType.ATDFDOWN:
                        reverseMod = GetModifier(eModifierType.ATDFUP); break;
                case eModifierType.ATDOWN:
                        reverseMod = GetModifier(eModifierType.ATUP); break;
                case eModifierType.DFDOWN:
                        reverseMod = GetModifier(eModifierType.DFUP); break;
            }

			// A same-type buff only adds its lifetime and is never added itself. For example, an
			// ATUP of 5 on top of an ATUP of 3 leaves one ATUP with 8.
			if( null != sameMod ) {
				sameMod._LifeTime					+= addModifier._LifeTime;
				return;
			} else if( null != reverseMod ) {
				// Opposite buffs cancel by lifetime. ATUP 5 against ATDOWN 8 leaves ATDOWN at 3
				// and adds nothing. ATUP 5 against ATDOWN 3 removes ATDOWN and adds ATUP with 2
				// left.
				if( addModifier._LifeTime <= reverseMod._LifeTime ) {
					reverseMod._LifeTime			-= addModifier._LifeTime;
					return;
				} else {
					addModifier._LifeTime			-= reverseMod._LifeTime;
					RemoveModifier(reverseMod);
				}
			}

            _modifierList.Add(addModifier);
            addModifier.Apply();

            // Only BattleUnit actors play the buff animation, on track 1, and only for the upward
            // stat buffs.
            if (this is BattleUnit)
            {
                switch (addModifier._ModifierType)
                {
                    case eModifierType.ATDFUP:
                    case eModifierType.ATUP:
                    case eModifierType.DFUP:
                    PlayAnim(1, "buff");
                    break;
                }
            }
        }
        else
        {
            // A same-type debuff is replaced. The new one takes over the old one's repeat effect,
            // and PlayFx runs only when no such debuff was present, so a refresh does not restart
            // the effect.
            Modifier curDebuffMod           = null;
            for (int i = 0; i < _modifierList.Count; ++i)
            {
                if (_modifierList[i].GetModifierType() == addModifier._ModifierType)
                {
                    addModifier._RepeatFx   = _modifierList[i]._RepeatFx;
                    curDebuffMod            = _modifierList[i];
                    break;
                }
            }

            if (curDebuffMod != null)
            {
                RemoveModifier(curDebuffMod);
            }
            else
            {
                addModifier.PlayFx();
            }

            _modifierList.Add(addModifier);
            addModifier.Apply();
        }        
    }

    /// <summary>
    /// Finish runs after the modifier leaves the list. The remaining entries are then counted, and
    /// the lasting effect is cleared only when no modifier of that type remains.
    /// </summary>
    public void RemoveModifier(Modifier modifier)
    {
        _modifierList.Remove(modifier);
        modifier.Finish();

        //다른 모드파이어가 없다면 지속이펙트를 끈다.
        int stillFxCount = 0;
        for (int i = 0; i < _modifierList.Count; ++i)
        {
            if (_modifierList[i].GetModifierType() == modifier.GetModifierType())
                stillFxCount++;
        }
        if (stillFxCount < 1)
            modifier.ClearFx();
    }

    public void ClearModifier() {

        // Removes from the end one at a time, so each call still finds its entry, until the list
        // is empty.
        while(0 < _modifierList.Count) {
            RemoveModifier( _modifierList[_modifierList.Count - 1] );
        }
    }

    public bool IsModifierState(eModifierType modifierType)
    {
        return null != GetModifier(modifierType);
    }

    public Modifier GetModifier(eModifierType modifierType)
    {
        for (int i = 0; i < _modifierList.Count; ++i)
        {
            if (_modifierList[i].GetModifierType() == modifierType)
            {
                return _modifierList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Does nothing when no Stat has been assigned yet.
    /// </summary>
    public void AddStatPercent(eStat stat, float statPercent)
    {
        if (_stat != null)
        {
            _stat.AddStatPercent(stat, statPercent);
        }
    }

    /// <summary>
    /// Stone wins over Freeze. Stone tints gray and sets timeScale to 0 to stop the animation.
    /// Freeze only tints blue and resets timeScale to 1 so animation keeps playing. With neither,
    /// the tint returns to white.
    /// </summary>
    public void UpdateState()
    {
        if(IsModifierState(eModifierType.Stone)) {
            _originColor                 = Color.gray;
            _SkeletonAnimation.skeleton.SetColor(_originColor);
            _SkeletonAnimation.timeScale = 0f;
            return;
        }

        _SkeletonAnimation.timeScale     = 1f;
        if (IsModifierState(eModifierType.Freeze))
        {
            _originColor                 = new Color32( 0, 100, 180, 255 );
            _SkeletonAnimation.skeleton.SetColor(_originColor);
            return;
        }    

        _originColor        = Color.white;
        _SkeletonAnimation.skeleton.SetColor(_originColor);
    }

    public void PlayAnim(int trackIndex, string animName)
    {
        // The animation plays once without looping and replaces whatever was on that track.
        _SkeletonAnimation.state.SetAnimation(trackIndex, animName, false);
    }

    /// <summary>
    /// Adding a type that is already present raises its rate instead of adding a second entry.
    /// </summary>
    public void AddPassiveModifier(ePassiveModifierType passiveModifierType, float rate)
    {
        for (int i = 0; i < _passiveModifierList.Count; ++i)
        {
            if (_passiveModifierList[i].GetPassiveModifierType() == passiveModifierType)
            {
                _passiveModifierList[i].AddRate(rate);
                return;
            }
        }
        _passiveModifierList.Add(new PassiveModifier(passiveModifierType, rate));
    }

    public List<PassiveModifier> GetPassiveModifierList()
    {
        return _passiveModifierList;
    }

    public void ClearPassiveModifier()
    {
        _passiveModifierList.Clear();
    }

    /// <summary>
    /// Only checks presence; unlike CheckInvokePassiveModifier, it never rolls and has no side
    /// effects.
    /// </summary>
    public bool HasPassiveModifier(ePassiveModifierType passiveModifierType)
    {
        for (int i = 0; i < _passiveModifierList.Count; ++i)
        {
            if (_passiveModifierList[i].GetPassiveModifierType() == passiveModifierType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rolls the chance for one passive type. On success it shows the passive in the UI and may
    /// play a sound. It returns false when the actor is dead or lacks that type.
    /// </summary>
    public bool CheckInvokePassiveModifier(ePassiveModifierType passiveModifierType)
    {
        if (IsDead())
            return false;
        
        for (int i = 0; i < _passiveModifierList.Count; ++i)
        {
            if (_passiveModifierList[i].GetPassiveModifierType() == passiveModifierType)
            {
                // The rate is a fraction scaled to 10000 steps, and the roll covers 0 to 10000
                // inclusive. A rate of 0.15 gives 1500, so rolls 0 through 1500 succeed.
                int rate    = (int)(_passiveModifierList[i].GetRate() * 10000);
                int rand    = UnityEngine.Random.Range(0, 10001);
                if (rand <= rate)
                {
                   	// Units show the passive only when the battle panel exists, and monsters show
                   	// it through their own ShowPassiveInfo.
                   	if( this is BattleUnit && null != SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel() ){
						SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel().ShowUnitPassive( this as BattleUnit, passiveModifierType );
                   	} else if( this is BattleMonster ) {
						BattleMonster battleMonster = this as BattleMonster;
						battleMonster.ShowPassiveInfo( passiveModifierType );
					}

                    // Only the passive types listed here play the shared passive sound; any other
                    // type triggers silently.
                    switch (passiveModifierType)
                    {
                        case ePassiveModifierType.DoubleAttack:
                        case ePassiveModifierType.Penetrate:
                        case ePassiveModifierType.Absorb:
                        case ePassiveModifierType.Counter:
                        case ePassiveModifierType.Thorn:
                        case ePassiveModifierType.Smite:
                        case ePassiveModifierType.Inhale:
                        case ePassiveModifierType.Protection:
                        case ePassiveModifierType.Immunity:
                        case ePassiveModifierType.Reflect:
                        case ePassiveModifierType.Defend:
                            SBehaviourSingleton<SoundManager>.Inst.PlaySound("Skill_Passive");
                            break;
                    }

                    return true;
                }
                return false;
            }
        }
        return false;
    }
}
