/*
 * Drives one player-side unit in a Spine-animated battle. InitializeUnit loads the unit's data and
 * stats, builds passive modifiers from equipped skill cards and unit properties, and deals a
 * two-slot hand from a shuffled draw pile. Each frame, Tick counts down skill cool time and the
 * normal-attack timer, and a queued counter or double attack plays before the timer. A normal
 * attack picks its targets and plays on track 3; the hit event deals the damage, and the end event
 * clears the busy skill ID, rerolls the timer and may queue a double attack. OnDamage runs the
 * immunity, reflect, thorn and counter passives around the HP change, and UseSkillCard spends a
 * slot, refills it and spawns a skill prefab.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUnit : BattleActor
{
	//=========================================
	// Define
	//=========================================
	public static int SKILL_SLOT_COUNT = 2;


	//=========================================
	// Property
	//=========================================
	public	GameObject ParentNode { get ; set; }

	//=========================================
	// Field
	//=========================================
	//Node
	public Transform			_DefaultSocket;
	/// <summary>
	/// Socket for the shoot effect played on this unit when a normal attack starts. Effects played
	/// without a socket use _DefaultSocket instead.
	/// </summary>
	public Transform			_AttackSocket;

	//Effect
	public GameObject			_AttackShootEffectRes;
	/// <summary>
	/// Played on every chosen target as the attack animation starts, before any damage is dealt; a
	/// null value skips it.
	/// </summary>
	public GameObject			_AttackTargetShootEffectRes;
	/// <summary>
	/// Played on each living target at the animation's hit event, just before that target's damage
	/// is applied.
	/// </summary>
	public GameObject			_AttackHitEffectRes;


	//BaseInfo
	int 						_unitDataId;

	//Skill
	int[]						_usableSkillCardList;
	/// <summary>
	/// Draw pile of equipped card IDs that are not already in a slot. ResetSkillStack rebuilds it
	/// and UseSkillCard pops from it to refill a spent slot. IDs of 0 or less are never pushed.
	/// </summary>
	Stack<int> 					_skillStackList;

	//Info
	Unit						_unit;
	/// <summary>
	/// Table data that supplies the attribute, default skill ID, sound IDs and name, so
	/// InitializeUnit has to run before Tick or any attack.
	/// </summary>
	DTUnit						_dtUnit;

	//Animation
	List<BattleActor> 			_normalAttackTargetList;
	/// <summary>
	/// Targets of the attack now playing. It is set when the animation starts and read again at the
	/// hit event, which skips dead targets, and at the end event.
	/// </summary>
	eNormalAttackType 			_reserveNormalAttackType;
	/// <summary>
	/// Queued follow-up attack (counter or double). Tick plays it on its next pass once no skill is
	/// playing; None means nothing is queued.
	/// </summary>
	List<BattleActor> 			_reserveNormalAttackTargetList;
	/// <summary>
	/// Kind of the attack now animating. It sets the damage scale at the hit event and decides
	/// whether the end event rerolls the timer and tries a double attack.
	/// </summary>
	eNormalAttackType 			_playNormalAttackType;
	/// <summary>
	/// Non-zero while a normal attack or skill card is playing. Tick starts no attack until it is
	/// back to 0, which the track-3 end handler or the skill's finish callback does.
	/// </summary>
	int							_playSkillID;

	/// <summary>
	/// Length the current cool time started from, exposed by GetSkillTotalCoolTime next to the
	/// remaining time.
	/// </summary>
	float						_skillTotalCoolTime;
	/// <summary>
	/// Remaining cool time in seconds. Tick keeps subtracting below zero, so GetSkillCoolTime
	/// clamps negative values to 0.
	/// </summary>
	float 						_skillCoolTime;

	/// <summary>
	/// Keeps a second damage-flash coroutine from starting while one runs; the coroutine clears it
	/// when it finishes.
	/// </summary>
	bool 						_isPlayDamageColor;
	/// <summary>
	/// Elapsed time of the damage flash. Setting it back to 0 on a new hit restarts the pulse
	/// inside the coroutine already running.
	/// </summary>
	float 						_playDamageColorTime;

	//Effect
	EffectRepeatObject 			_deadEffect;

	//=========================================
	// TestBot
	//=========================================
	bool 						_isTestUnit;
	/// <summary>
	/// Used as the damage-text anchor in place of the battle panel node when the unit is flagged as
	/// a test unit.
	/// </summary>
	public Transform _TestUITran;


	//=========================================
	// Method
	//=========================================
	void Awake()
	{
		// Fetched in Awake so the skeleton exists before Start subscribes to its events.
		_SkeletonAnimation =  GetComponent<Spine.Unity.SkeletonAnimation>();
	}

	void Start()
	{
		if(null != _SkeletonAnimation)
		{
			// Track 0 carries the looping idle. Hit and dead go on track 1, emotion on 2, normal
			// attack on 3 and skill on 4, so they layer over idle.
			_SkeletonAnimation.state.SetAnimation(0, "idle", true);
			// Both handlers react only to track 3, the normal-attack track.
			_SkeletonAnimation.state.Event	+= AnimationEventHandler;
			_SkeletonAnimation.state.End	+= AnimationEndHandler;

			// Base tint that the damage flash, death fade and revive blend from and restore.
			_originColor = _SkeletonAnimation.skeleton.GetColor();
		}
	}

	/// <summary>
	/// Order matters: slots and the stack are made first, then data, stats and passives, then the
	/// attack timer. ResetAttackTime reads DEX from the stats, and ResetSkillStack reads the unit's
	/// equipped cards.
	/// </summary>
	public void InitializeUnit(int spawnIndex, int dataId)
	{
		InitlaizeActor();

		// Slots start at 0, meaning empty, so ResetSkillStack below fills every one of them from
		// the shuffled stack.
		_usableSkillCardList = new int[SKILL_SLOT_COUNT];

		for(int i = 0; i < _usableSkillCardList.Length; ++i)
		{
			_usableSkillCardList[i] = 0;
		}
		_skillStackList = new Stack<int>();
		_skillStackList.Clear();


		User user		= World.Inst.GetUser();

		//Base Info
		_spawnIndex			= spawnIndex;
		// _posIndex starts equal to the spawn slot. Target rules read its parity and its half; for
		// example, posIndex 3 gives parity 1 and half 1.
		_posIndex			= spawnIndex;
		_unitDataId			= dataId;
	
		//Info
		_unit				= user.GetUnit(dataId);
		_dtUnit				= _unit.GetDTUnit();

		//State
		_playSkillID		= 0;
		// No attack is playing or queued at the start.
		_playNormalAttackType = eNormalAttackType.None;
		_reserveNormalAttackType = eNormalAttackType.None;
		// With zero cool time, CanUseSkillCard passes from the first frame.
		_skillCoolTime		= 0f;
		_skillTotalCoolTime = 0f;

		// Stat
		InitializeStat();

		// PassiveSkill
		initializePassiveModifier();

		//ETC
		ResetAttackTime(true);

		//SkillCard
		ResetSkillStack();

		//튜토리얼
		if(SBehaviourSingleton<StageManager>.Inst.IsTutorialStage)
		{
			// In a tutorial stage the two cards just dealt are cleared again, so the unit starts
			// with an empty hand. Those cards are not returned to the stack; SetTutorialUnit mode
			// 1 rebuilds it.
			for(int i = 0; i < _usableSkillCardList.Length; ++i)
			{
				_usableSkillCardList[i] = 0;
			}
		}
	}

	/// <summary>
	/// Mode 0 sets a fixed first-attack delay for data IDs 1 and 3 and empties the hand. Mode 1
	/// pushes the attack timer out so far that no normal attack fires, then gives fixed card IDs
	/// and rebuilds the stack around them. Any other mode does nothing.
	/// </summary>
	public void SetTutorialUnit(int mode)
	{
		if(mode == 0)
		{
			//인트로
			if(_unitDataId == 1)
			{
				// Total and remaining are set together so the timer starts full.
				_attackLeftTotalTime = 4f;
				_attackLeftTime		= 4f;
			}
			else if(_unitDataId == 3)
			{
				_attackLeftTotalTime = 3f;
				_attackLeftTime		= 3f;
			}

			for(int i = 0; i < _usableSkillCardList.Length; ++i)
			{
				_usableSkillCardList[i] = 0;
			}
		}
		else if(mode == 1)
		{
			//시퀀스
			_attackLeftTotalTime = 1000000000f;
			_attackLeftTime		= 10000000000f;


			// ResetSkillStack skips IDs that are already in a slot and leaves filled slots alone.
			// For data ID 3, an empty slot 1 is therefore drawn from the stack.
			if(_unitDataId == 1)
			{
				_usableSkillCardList[0] = 16;
				_usableSkillCardList[1] = 31;
				ResetSkillStack();
			}
			else if(_unitDataId == 3)
			{
				_usableSkillCardList[0] = 8;
				ResetSkillStack();
			}
		}
	}

	public Unit GetUnit()
	{
		return _unit;
	}

	public DTUnit GetDTUnit()
	{
		return _dtUnit;
	}

	public int GetLevel()
	{
		return _unit.GetLevel();
	}

	public override void InitializeStat()
	{
		_stat = new Stat();
		_stat.InitializeUnitStat(this);
		// A fresh Stat means the unit starts at full health; ResetStat below reapplies the stats
		// without touching HP.
		HP = HPMAX;
	}

	public void ResetStat()
	{
		// Reuses the existing Stat, so InitializeStat must already have run. HP is left as it is.
		_stat.InitializeUnitStat(this);
	}

	void initializePassiveModifier()
	{
		//시작시에만 초기화
		User user = World.Inst.GetUser();
		int[] equipCardList = _unit.GetEquipSkillCardList();
		for (int i = 0; i < equipCardList.Length; ++i)
		{
			SkillCard cardInfo = user.GetSkillCard(equipCardList[i]);
			if (null == cardInfo)
				continue;

			DTPassiveSkill dtSkill = cardInfo.GetDTPassiveSkill();
			if (null == dtSkill)
				continue;

			// Each continue in this loop also skips the card's combination passive, because both
			// are handled in the same iteration.
			if (dtSkill.PassiveModifierType == ePassiveModifierType.None)
				continue;

			// The rate grows linearly with card level. For example, base 10 and add 2 give 10 +
			// 3*2 = 16 at level 4, while level 1 uses the base alone.
			float rate = dtSkill.PassiveModifierApplyPercent + (cardInfo.GetLevel() - 1) * dtSkill.PassiveModifierApplyAddPercent;
			if (rate <= 0.0f)
				continue;

			AddPassiveModifier(dtSkill.PassiveModifierType, rate);

			// 조합 패시브는 무조건 발동
			DTPassiveSkill combiDTPassiveSkill = cardInfo.GetDTCombinationPassiveSkill();
			// Only reached when the card's own passive was added.
			if (null == combiDTPassiveSkill)
				continue;

			if (combiDTPassiveSkill.PassiveModifierType == ePassiveModifierType.None)
				continue;

			// Same linear formula, but driven by the combination passive's own level instead of
			// the card level.
			float rate2 = combiDTPassiveSkill.PassiveModifierApplyPercent + (cardInfo.GetCombinationPassiveSkillLevel() - 1) * combiDTPassiveSkill.PassiveModifierApplyAddPercent;
			if (rate2 <= 0.0f)
				continue;

			AddPassiveModifier(combiDTPassiveSkill.PassiveModifierType, rate2);
		}

		// Property groups are numbered from 1 up to and including the max, while slots inside a
		// group start at 0.
		for (int i = 1; i <= ContentsHelper.MAX_UNIT_PROPERTY_GROUP_COUNT; ++i)
		{
			for (int j = 0; j < ContentsHelper.MAX_UNIT_PROPERTY_COUNT; ++j)
			{
				DTUnitProperty dtUnitProperty = _unit.GetDTUnitProperty(i, j);
				if (null == dtUnitProperty)
					continue;

				// AllPassive entries are skipped here, along with None.
				if (dtUnitProperty.PassiveModifierType == ePassiveModifierType.None ||
					dtUnitProperty.PassiveModifierType == ePassiveModifierType.AllPassive)
					continue;

				// There is no base rate for properties. Level 0 gives 0 and is skipped; level 3
				// with add 5 gives 15.
				float rate = _unit.GetUnitPropertyLevel(i, j) * dtUnitProperty.PassiveModifierApplyAddPercent;
				if (rate <= 0.0f)
					continue;

				AddPassiveModifier(dtUnitProperty.PassiveModifierType, rate);
			}
		}

		//DEBUG
		for (int i = 0; i < _passiveModifierList.Count; ++i)
		{
			Log.Debug(LogModule.PassiveSkill, "BattleUnit::initializePassiveModifier : Unit:{0} Passive:{1} , Rate:{2}",
						_dtUnit.UnitName, _passiveModifierList[i].GetPassiveModifierType().ToString(), _passiveModifierList[i].GetRate());
		}
	}

	public SkillCard GetUsableSkillCard(int index)
	{
		// An index past the slot count gives null. An empty slot passes ID 0 to the user's lookup.
		if(index < _usableSkillCardList.Length)
			return World.Inst.GetUser().GetSkillCard(_usableSkillCardList[index]);
		else
			return null;
	}

	/// <summary>
	/// With no equipped cards this returns before clearing anything, so the old stack and slots
	/// stay as they are.
	/// </summary>
	public void ResetSkillStack()
	{
		int[] equipCardList = _unit.GetEquipSkillCardList();
		if (equipCardList.Length == 0)
			return;

		_skillStackList.Clear();

		List<int> tempEquipCardList = new List<int>(equipCardList);

		//셔플
		for(int i = 0; i < equipCardList.Length; ++i)
		{
			// Random.Range with int bounds excludes the max, so this picks a remaining index, and
			// removing it makes this a draw without replacement. For example, [5,7,9] may yield 7
			// first, then one of [5,9].
			int randIndex = UnityEngine.Random.Range(0, tempEquipCardList.Count);
			int cardID = tempEquipCardList[randIndex];
			tempEquipCardList.RemoveAt(randIndex);

			//현재 추가된 카드는 제외
			if(cardID == _usableSkillCardList[0] || cardID == _usableSkillCardList[1])
				continue;

			// IDs of 0 or less are not pushed, so they never reach a slot.
			if (0 < cardID)
				_skillStackList.Push(cardID);
		}



		// Filled slots keep their card and only empty ones draw. If the stack runs out, a slot
		// stays 0.
		for(int i = 0; i < _usableSkillCardList.Length; ++i)
		{
			if(0 < _usableSkillCardList[i])
				continue;
			
			if (0 < _skillStackList.Count)
				_usableSkillCardList[i] = _skillStackList.Pop();
			else
				_usableSkillCardList[i] = 0;
		}
	}

	public int GetSkillIDByCardIndex(int cardIndex)
	{
		// An out-of-range index logs an error and returns 0, the same value an empty slot holds.
		if(_usableSkillCardList.Length <= cardIndex)
		{
			Log.Error(LogModule.Stage, "BattleUnit::GetSkillIDByCardIndex Error : Index:{0} , UsableCardLength:{1}", cardIndex, _usableSkillCardList.Length);
			return 0;
		}

		return _usableSkillCardList[cardIndex];
	}

	public bool CanUseSkillCard()
	{
		// True only for a living, non-stoned unit whose cool time has run out. It does not check
		// that any slot holds a card.
		if (IsDead())
			return false;

		if (IsModifierState(eModifierType.Stone))
			return false;

		if (GetSkillCoolTime() <= 0.0f)
			return true;

		return false;
	}

	public void ApplySkillCoolTime(int cardIndex)	// -EVENT
	{
		if (_usableSkillCardList.Length <= cardIndex)
			return;

		// An empty slot leaves the cool time untouched.
		if(_usableSkillCardList[cardIndex] <= 0)
			return;

		SkillCard skillCard = World.Inst.GetUser().GetSkillCard(_usableSkillCardList[cardIndex]);
		DTSkill dtSkill = skillCard.GetDTSkill();

        // AGI below 1 shortens the cool time by that fraction; for example, CoolTime 10 with AGI
        // 0.25 gives 7.5 s. AGI of 1 or more uses the full table value.
        if (AGI < 1.0f)
        {
            _skillCoolTime = dtSkill.CoolTime * (1 - AGI);
            // Total equals remaining at the start, so the progress ratio begins at 1.
            _skillTotalCoolTime = _skillCoolTime;
        }
        else
        {
            _skillCoolTime = dtSkill.CoolTime;
            _skillTotalCoolTime = _skillCoolTime;
        }


    }

    public void ClearSkillCoolTime()    // -EVENT 
    {
		// Zeroing both lets CanUseSkillCard pass at once. OnDamage calls this when the unit dies.
		_skillCoolTime = 0f;
		_skillTotalCoolTime = 0f;
    }

    public float GetSkillTotalCoolTime()
    {
		return _skillTotalCoolTime;
    }
	
	public float GetSkillCoolTime()	// -UI
	{
		// Tick subtracts past zero, so negative remainders are reported as 0.
		if(_skillCoolTime <= 0.0f)
			return 0.0f;

		return _skillCoolTime;
	}
	
	public void UseSkillCard(int index, int comboCount)
	{
		if (_usableSkillCardList.Length <= index)
		{
			Log.Error(LogModule.Stage, "BattleUnit::UseSkillCard Error : Index:{0} , UsableCardLength:{1}", index, _usableSkillCardList.Length);
			return;
		}

		if(_usableSkillCardList[index] <= 0)
		{
			Log.Error(LogModule.Stage, "BattleUnit::UseSkillCard Error : Invalid Card:{0}", _usableSkillCardList[index]);
			return;
		}

		Combo combo				= SBehaviourSingleton<StageManager>.Inst.GetCombo();
		SkillCard skillCard		= World.Inst.GetUser().GetSkillCard(_usableSkillCardList[index]);
		DTSkill dtSkill			= skillCard.GetDTSkill();

		Log.Debug(LogModule.Stage, "BattleUnit::UseSkillCard Index:{0} Skill:{1}", index, dtSkill.ID);

		// The cool time is set before the slot is cleared, because ApplySkillCoolTime reads the
		// card ID from the slot.
		ApplySkillCoolTime(index);

		//스킬카드 스택
		_usableSkillCardList[index] = 0;
		// The spent slot is refilled from the top of the stack, or left at 0 if the stack is
		// empty. The used card does not go back into the stack.
		if(0 < _skillStackList.Count)
			_usableSkillCardList[index] 		= _skillStackList.Pop();

		// The combo is fed the card's attribute and skill type before the skill plays, and its
		// result goes into the skill parameters.
		ComboResult comboRes	= combo.AddCombo(skillCard.GetDTSkillCard().Attribute, dtSkill.SkillType);
		playSkillCard(skillCard, comboRes);
	}

	public void ResetAttackTime(bool initBattle)						// -EVENT
	{
		// Rolls the next normal-attack delay between the config min and max, both scaled by (1 -
		// DEX). At battle start both are halved: min 2, max 4 and DEX 0.5 give 1 to 2 s normally
		// and 0.5 to 1 s at start. DEX of 1 or more returns early and keeps the old timer.
		if (1.0f <= DEX)
			return;

		float attackMin		= Config.ATTACK_SPEED_MIN * (1.0f - DEX);
		float attackMax		= Config.ATTACK_SPEED_MAX * (1.0f - DEX);

		if (initBattle)
		{
			attackMin		= Config.ATTACK_SPEED_MIN/2f * (1.0f - DEX);
			attackMax		= Config.ATTACK_SPEED_MAX/2f * (1.0f - DEX);
		}


		_attackLeftTotalTime = UnityEngine.Random.Range(attackMin, attackMax);
		_attackLeftTime		= _attackLeftTotalTime;
	}

	public override void Tick(float deltaTime)							// -EVENT_UPDATE
	{
		if(IsDead())
			return;

		// Dead units skip even the base tick.
		base.Tick(deltaTime);
		// Cool time keeps falling in every stage state, but attacks only run during Battle.
		_skillCoolTime -= deltaTime;

		if (SBehaviourSingleton<StageManager>.Inst.GetStageState() != eStageState.Battle)
			return;

		//일반공격 내재스킬 컨트롤
		if (IsModifierState(eModifierType.Stone))
			return;

		// While a normal attack or skill is playing, the attack timer is frozen too, not only the
		// start of a new attack.
		if(_playSkillID != 0)
			return;

		//발동예약된 일반공격 재생
		if ( _reserveNormalAttackType != eNormalAttackType.None ) 
		{
			// A queued counter or double attack goes ahead of the timer and leaves _attackLeftTime
			// alone. Its end event does not reroll the timer, so the old countdown resumes
			// afterward.
			playNormalAttack(_reserveNormalAttackType);
			_reserveNormalAttackType = eNormalAttackType.None;
			return;
		}

		//일반 공격 계산
		_attackLeftTime -= deltaTime;
		// The timer is not reset here; it is rerolled only when a None-type attack animation ends.
		// If a tutorial step is shown instead, the timer stays negative and this check repeats on
		// the next frame.
		if(_attackLeftTime < 0.0f)
		{
			//튜토리얼 예외처리(강제 공격)
			//3레벨방패방어 - #5 : 1회공격유도
			if (_unitDataId == 3 && SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageBattleInfo5))
			{
				// Showing the step replaces the attack for this frame.
				SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageBattleInfo5, null, null);
				return;
			}

			//1레벨세걸지름 - #6 : 1회공격유도
			if (_unitDataId == 1 && SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageBattleInfo6))
			{
				SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageBattleInfo6, null, null);
				return;
			}


			// The timer-driven attack is the None type, which picks fresh targets.
			playNormalAttack(eNormalAttackType.None);
		}
	}

	//=========================================
	// IBattleActor
	//=========================================
	public override eAttribute GetActorAttribute()
	{
		return _dtUnit.Attribute;
	}

	public override void OnDamage(DamageInfo damageInfo)
	{
		if(IsDead())
			return;

		// Immunity and reflect apply only to skill attacks, and never to smite hits.
		if(damageInfo.skillType ==  eSkillType.SkillAttack)
		{
			//동속성 면역
			if(damageInfo.damageAttributeType == eDamageAttributeType.SameAttritbute_Damage && !damageInfo.isSmite && CheckInvokePassiveModifier(ePassiveModifierType.Immunity))
			{
				// Immunity turns a same-attribute skill hit into a heal of the same amount and
				// returns here, so thorn, counter and the hit flash never run for it.
				Log.Debug(LogModule.PassiveSkill, "BattleUnit::OnDamage Immunity Passive Invoke");

				//힐로 바뀌어서 들어옴
				damageInfo.skillType = eSkillType.Heal;
				OnHeal(damageInfo);

				return;
			}

			//약속성 반사
			if (damageInfo.damageAttributeType == eDamageAttributeType.Negative_Damage && !damageInfo.isSmite && CheckInvokePassiveModifier(ePassiveModifierType.Reflect))
			{
				// For example, damage 200 with a reflect percent of 30 sends 60 back, and this
				// unit then takes 0.
				float reflectDamage				= (damageInfo.damage * (Config.P_SKILL_EFFECT_REFLECT_POWER_PERCENT / 100f));

				Log.Debug(LogModule.PassiveSkill, "BattleUnit::OnDamage Reflect Passive Invoke ReflectDamage:{0}", reflectDamage);

				if (null != damageInfo.attacker)
				{
					DamageInfo returnDamageInfo;

					// The returned hit is a DeBuff with no attacker. By the rules in this method,
					// a hit like that cannot trigger immunity, reflect, thorn or counter.
					returnDamageInfo.damage						= (int)reflectDamage;
					returnDamageInfo.skillType					= eSkillType.DeBuff;
					returnDamageInfo.damageAttributeType		= eDamageAttributeType.Default_Damage;
					returnDamageInfo.isCritical					= false;
					returnDamageInfo.isGuard					= false;
					returnDamageInfo.comboResult				= null;
					returnDamageInfo.attacker					= null;
					returnDamageInfo.isSmite					= false;

					damageInfo.attacker.PlayEffect("hit/hit_return");
					damageInfo.attacker.OnDamage(returnDamageInfo);
				}

				// Reflect cancels all damage to this unit, even when there is no attacker to send
				// it to.
				damageInfo.damage			= 0;
			}
		}

		// HP can drop below zero here; the death branch below clamps it.
		HP -= damageInfo.damage;
			
		// Damage text is shown for every hit that gets this far, including a reflected hit of 0.
		UIDamageText uiDmgText = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/UIDamageText", SBehaviourSingleton<UIManager>.Inst.UI_Root).GetComponent<UIDamageText>();
		if (null != uiDmgText)
		{
			uiDmgText.SetDamage(damageInfo, GetUIUnitTran().position, this);
		}

		//가시 
		if(damageInfo.skillType == eSkillType.NormalAttack && null != damageInfo.attacker && CheckInvokePassiveModifier(ePassiveModifierType.Thorn))
		{
			// Thorn answers normal attacks using the attacker's own stats: base = ATT * percent /
			// 100, then base is multiplied by base/2/DEF. For example, ATT 100, percent 20 and DEF
			// 10 give base 20, then 20 * (20/2/10) = 20.
			float thornDamage				= damageInfo.attacker.ATT * (Config.P_SKILL_EFFECT_THORN_POWER_PERCENT / 100f);
			thornDamage						*= thornDamage / 2 / damageInfo.attacker.DEF;
			DamageInfo tornDamageInfo;
			tornDamageInfo.damage			= (int)thornDamage;
			tornDamageInfo.skillType		= eSkillType.DeBuff;
			tornDamageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
			tornDamageInfo.isCritical		= false;
			tornDamageInfo.isGuard			= false;
			tornDamageInfo.comboResult		= null;
			tornDamageInfo.attacker			= null;
			tornDamageInfo.isSmite			= false;

			damageInfo.attacker.PlayEffect("hit/hit_return");
			damageInfo.attacker.OnDamage(tornDamageInfo);

			// Thorn runs before the death check, so it also fires on the hit that kills this unit.
			Log.Debug(LogModule.PassiveSkill, "BattleUnit::OnDamage Thorn Passive Invoke TrornDamage:{0}", thornDamage);	
		}


		if (HP <= 0)
		{
			// On death, modifiers and cool time are cleared, and the looping down effect is kept
			// in _deadEffect for OnRevive to destroy.
			HP									= 0;
			_actorState							= eActorState.Dead;
			ClearModifier();
			ClearSkillCoolTime();

			SBehaviourSingleton<SoundManager>.Inst.PlaySound(_dtUnit.DeathSoundSID);
			_deadEffect = 	PlayRepeatEffect("dead/character_down");

			// Started by name, which Unity resolves to the coroutine method on this component.
			StartCoroutine("playDeadCoroutine");


		}
		else
		{
			// playDamageColor gets false here, so its critical shader branch is not taken from
			// this path.
			playDamageColor(false);

			if(damageInfo.skillType == eSkillType.NormalAttack || damageInfo.skillType == eSkillType.SkillAttack)
			{
				

				// A counter queues a normal attack back at the attacker instead of playing the hit
				// animation. reserveNormalAttack ignores it if a double attack is already queued.
				if ( damageInfo.skillType == eSkillType.NormalAttack && null != damageInfo.attacker && CheckInvokePassiveModifier(ePassiveModifierType.Counter))
				{
					Log.Debug(LogModule.PassiveSkill, "BattleUnit::OnDamage Counter Passive Invoke ");

					List<BattleActor> targetList = new List<BattleActor>();
					targetList.Add(damageInfo.attacker);
					reserveNormalAttack(eNormalAttackType.Counter, targetList);
				}
				else
				{
					// The hit animation on track 1 layers over idle.
					_SkeletonAnimation.state.SetAnimation(1, "hit", false);
				}

				if (damageInfo.isCritical)
				{
					SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_CritcalHit");
				}
			}
		}
	}

	public override void OnHeal(DamageInfo damageInfo)
	{
		if (IsDead())
			return;

		// Heals add to HP and are capped at HPMAX. Dead units are not healed here; OnRevive
		// handles them.
		HP += damageInfo.damage;

		if (HPMAX < HP)
			HP = HPMAX;

		UIDamageText uiDmgText = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/UIDamageText", SBehaviourSingleton<UIManager>.Inst.UI_Root).GetComponent<UIDamageText>();
		if (null != uiDmgText)
		{
			uiDmgText.SetDamage(damageInfo, GetUIUnitTran().position, this);
		}
	}

	public void OnCure()
	{
		if (IsDead())
			return;

		//디버프 해제
		if(IsModifierState(eModifierType.Burn))
		{
			// Only these five modifier types are removed; any other modifier stays on the unit.
			RemoveModifier(GetModifier(eModifierType.Burn));
		}
		if(IsModifierState(eModifierType.Bleed))
		{
			RemoveModifier(GetModifier(eModifierType.Bleed));
		}
		if(IsModifierState(eModifierType.Confusion))
		{
			RemoveModifier(GetModifier(eModifierType.Confusion));
		}
		if(IsModifierState(eModifierType.Stone))
		{
			RemoveModifier(GetModifier(eModifierType.Stone));
		}
		if(IsModifierState(eModifierType.Freeze))
		{
			RemoveModifier(GetModifier(eModifierType.Freeze));
		}
	}


	public void OnRevive(DamageInfo damageInfo)
	{
		// Only acts on a dead unit, undoing what the death branch and playDeadCoroutine set.
		if (!IsDead())
			return;

		_actorState = eActorState.None;

		_SkeletonAnimation.skeleton.SetColor(_originColor);
		_SkeletonAnimation.enabled = true;
		_SkeletonAnimation.state.ClearTracks();
		_SkeletonAnimation.state.SetAnimation(0, "idle", true);

		// HP is set, not added: a revive of 50 brings the unit back at 50 unless HPMAX is lower.
		HP = damageInfo.damage;
		if (HPMAX < HP)
			HP = HPMAX;

		UIDamageText uiDmgText = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/UIDamageText", SBehaviourSingleton<UIManager>.Inst.UI_Root).GetComponent<UIDamageText>();
		if (null != uiDmgText)
		{
			uiDmgText.SetDamage(damageInfo, GetUIUnitTran().position, this);
		}

		if(null != _deadEffect)
			_deadEffect.DestroyFx();

		// Cleared so a later revive does not try to destroy the same effect again.
		_deadEffect = null;
	}

	//=========================================
	// Internal
	//=========================================
	void playDamageColor(bool isCritical)
	{
		// Stoned or frozen units do not flash.
		if (IsModifierState(eModifierType.Stone) || IsModifierState(eModifierType.Freeze))
			return;

		// Resetting the time restarts a flash already in progress instead of starting a second
		// coroutine.
		_playDamageColorTime = 0f;
		if(_isPlayDamageColor)
			return;

		_isPlayDamageColor = true;
		StartCoroutine("playDamageColorCoroutine", isCritical);
	}

	/// <summary>
	/// Blends the tint toward red by sin(t*20) each frame and stops once the sine turns negative,
	/// about 0.157 s after the last reset. The critical path swaps the shader instead and restores
	/// the saved shader at the end.
	/// </summary>
	IEnumerator playDamageColorCoroutine(bool isCritical)
	{
		var myRenderer = _SkeletonAnimation.gameObject.GetComponent<MeshRenderer>();
		var prevShader = myRenderer.material.shader;

		while (true)
		 {
 			// The weight rises to 1 at about 0.079 s and falls back, giving a single pulse.
 			float weight = Mathf.Sin(_playDamageColorTime * 20f);
 			if (weight < 0f)
 				break;
 
			if (isCritical)
			{
				myRenderer.material.shader = Shader.Find("ProjectS/Particle/Add1Channel_Always");
			}
			else
			{
	 			Color damageColor = Color.red;
	 			_SkeletonAnimation.skeleton.SetColor(_originColor + ((damageColor - _originColor) * weight));
			}

			_playDamageColorTime += Time.deltaTime;
 			yield return null;
 		}

		myRenderer.material.shader = prevShader;
		_SkeletonAnimation.skeleton.SetColor(_originColor);
		// Clearing the flag after restoring shader and tint lets the next hit start a new flash.
		_isPlayDamageColor = false;
	}

	/// <summary>
	/// Clears all tracks, plays dead on track 1, and moves the tint 0.1 of the way to gray per
	/// frame for about nine frames, then sets full gray. The fade is counted in frames, so its
	/// speed follows the frame rate.
	/// </summary>
	IEnumerator playDeadCoroutine()
	{
		_SkeletonAnimation.enabled = true;
		_SkeletonAnimation.state.ClearTracks();
		_SkeletonAnimation.state.SetAnimation(1, "dead", false);

		float playTime = 0f;
		float weight = 0f;
		while (true)
		{
			weight += 0.1f;
			if (1f <= weight)
				break;

			Color deadColor = Color.gray;
			_SkeletonAnimation.skeleton.SetColor(_originColor + ((deadColor - _originColor) * weight));
			playTime += Time.deltaTime;
			yield return null;
		}

		_SkeletonAnimation.skeleton.SetColor(Color.gray);
	}

	void reserveNormalAttack(eNormalAttackType normalAttackType, List<BattleActor> targetList)
	{
		// A queued double attack is never replaced, while any other queued entry is overwritten by
		// the newest call.
		if (_reserveNormalAttackType == eNormalAttackType.DoubleAttack)
			return;

		_reserveNormalAttackType		= normalAttackType;
		_reserveNormalAttackTargetList	= targetList;
	}

	void playNormalAttack(eNormalAttackType normalAttackType)
	{
		DTSkill dtSkill				= DataManager.GetDTSkill(_dtUnit.DefaultSkillID);
		if(null == dtSkill)
		{
			Log.Error(LogModule.Unit, "BattleUnit::playNormalAttack Error : Invalid dtSkill Unit:{0} SkillID:{1}", _dtUnit.ID, _dtUnit.DefaultSkillID);
			return;
		}

		// Set before the animation starts, so Tick stays blocked until the track-3 end event
		// clears it.
		_playSkillID				= _dtUnit.DefaultSkillID;
		_playNormalAttackType		= normalAttackType;

		_SkeletonAnimation.state.SetAnimation(3, "attack", false);
		SBehaviourSingleton<SoundManager>.Inst.PlaySound(_dtUnit.AttackSoundSID);

		// Only the timer-driven type picks fresh targets. Counter and double attacks reuse the
		// list saved by reserveNormalAttack.
		if (eNormalAttackType.None == _playNormalAttackType)
		{
			_normalAttackTargetList = GetTargetList(dtSkill);
		}
		else //DoubleAttack, Counter
		{
			_normalAttackTargetList = _reserveNormalAttackTargetList;
		}

		if (null != _AttackShootEffectRes)
			PlayEffect(_AttackShootEffectRes, _AttackSocket);

		// An empty target list still plays the animation, but nobody is hit.
		for (int i = 0; i < _normalAttackTargetList.Count; ++i)
		{
			if (null != _AttackTargetShootEffectRes)
				_normalAttackTargetList[i].PlayEffect(_AttackTargetShootEffectRes);
		}

	}

	public void AnimationEndHandler(Spine.AnimationState state, int trackIndex)
	{
		// Only a timer-driven (None) attack rerolls the timer and may queue a double attack, so a
		// double attack or counter never chains into another double attack.
		switch (trackIndex)
		{
		case 3:				//3Track is NormalAttack
			{
				_playSkillID = 0;
				switch (_playNormalAttackType)
				{
				case eNormalAttackType.None:
					{
						//Attack Anim Finish Event 시 -> AttackTime 재계산하도록 변경
						ResetAttackTime(false);

						//연타 내재스킬
						if ( CheckInvokePassiveModifier(ePassiveModifierType.DoubleAttack) )
						{
							//연타가 실제로 들어갔는가?
							int i = 0;
							// The double attack is queued only if at least one original target is
							// still alive, and it reuses that same list.
							int count = _normalAttackTargetList.Count;
							for (; i < count; i++)
							{
								if (!_normalAttackTargetList[i].IsDead())
								{
									Log.Debug(LogModule.PassiveSkill, "BattleUnit::AnimationEndHandler DoubleAttack Passive Invoke ");
									reserveNormalAttack(eNormalAttackType.DoubleAttack, _normalAttackTargetList);
									break;
								}
							}
						}
					}
					break;
				case eNormalAttackType.DoubleAttack:
				case eNormalAttackType.Counter:
					break;
				}
				// Reset after the switch so the next attack starts from the None type.
				_playNormalAttackType = eNormalAttackType.None;
			}
			break;
		}
	}

	public void AnimationEventHandler(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		switch(trackIndex)
		{
		case 3:	//3Track is NormalAttack
			{
				// On the track-3 hit event, each living target takes default-skill damage, the
				// total feeds absorb, and the skill's modifiers are then cast on the whole list.
				if(e.Data.Name == "hit")
				{
					DTSkill dtSkill				= DataManager.GetDTSkill(_dtUnit.DefaultSkillID);
					if(null == dtSkill)
					{
						Log.Error(LogModule.Unit, "BattleUnit::AnimationEventHandler Error : Invalid dtSkill Unit:{0} SkillID:{1}", _dtUnit.ID, _dtUnit.DefaultSkillID);
						return;
					}

					int totalDamage				= 0;
					for(int i = 0; i < _normalAttackTargetList.Count; ++i)
					{
						if(_normalAttackTargetList[i].IsDead())
							continue;

						if(null != _AttackHitEffectRes)
							_normalAttackTargetList[i].PlayEffect(_AttackHitEffectRes);

						DamageInfo damageInfo;
						if(_playNormalAttackType == eNormalAttackType.Counter)
						{
							// A counter scales its damage by the counter percent; for example, 50
							// gives half of the normal 1.0 scale.
							damageInfo					= GetSkillDamageInfo(_normalAttackTargetList[i], 1, dtSkill, null, Config.P_SKILL_EFFECT_COUNTER_POWER_PERCENT/100f);
						}
						else
						{
							damageInfo					= GetSkillDamageInfo(_normalAttackTargetList[i], 1, dtSkill, null, 1f);
						}
						// The total uses the damage computed here, before the target's own reflect
						// or immunity changes its copy.
						totalDamage					+= damageInfo.damage;
						_normalAttackTargetList[i].OnDamage(damageInfo);
					}

					// 흡수
					if(0 < totalDamage && CheckInvokePassiveModifier(ePassiveModifierType.Absorb))
					{
						// For example, a total of 150 with an absorb percent of 20 heals (int)30.
						float absorbHeal	= totalDamage * (Config.P_SKILL_EFFECT_ABSORB_POWER_PERCENT / 100f);

						DamageInfo damageInfo;
						damageInfo.damage						= (int)absorbHeal;
						damageInfo.skillType					= eSkillType.Heal;
						damageInfo.damageAttributeType			= eDamageAttributeType.Default_Damage;
						damageInfo.isCritical					= false;
						damageInfo.isGuard						= false;
						damageInfo.comboResult					= null;
						damageInfo.attacker						= null;
						damageInfo.isSmite						= false;
						OnHeal(damageInfo);

						Log.Debug(LogModule.PassiveSkill, "BattleUnit::AnimationEventHandler Absorb Passive Invoke Heal:{0}", damageInfo.damage);
					}

					// The list passed here still includes any targets skipped above as dead.
					CastModifier(_normalAttackTargetList, dtSkill, 1, null);
				}
			}
			break;
		}
	}


	public void PlayEmotion()
	{
		// Track 2 is separate from track 3, so this animation triggers neither the hit damage nor
		// the end handler.
		_SkeletonAnimation.state.SetAnimation(2, "attack", false);
	}

	public override void PlayEffect(string effectPath, Transform socket=null, bool changeLayer=true)
	{
		// A null socket falls back to _DefaultSocket, and all four PlayEffect and PlayRepeatEffect
		// overloads follow this rule.
		if (null == socket)
			SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectPath, _DefaultSocket, changeLayer);
		else
			SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectPath, socket, changeLayer);
	}

	public override void PlayEffect(GameObject effectRes, Transform socket=null, bool changeLayer=true)
	{
		if (null == socket)
			SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectRes, _DefaultSocket, changeLayer);
		else
			SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectRes, socket, changeLayer);
	}

	public override EffectRepeatObject PlayRepeatEffect(string effectPath, Transform socket = null)
	{
		if (null == socket)
			return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectPath, _DefaultSocket);
		else
			return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectPath, socket);
	}

	public override EffectRepeatObject PlayRepeatEffect(GameObject effectRes, Transform socket = null)
	{
		if (null == socket)
			return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectRes, _DefaultSocket);
		else
			return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectRes, socket);
	}

	public void PlaySkillAnim()
	{
		if(null != _SkeletonAnimation)
		{
			// Skill plays once on track 4, and skill_loop is queued on track 0 with the skill
			// clip's duration as its delay, replacing idle until StopSkillAnim.
			_SkeletonAnimation.state.SetAnimation(4, "skill", false);
			_SkeletonAnimation.state.AddAnimation(0, "skill_loop", true, _SkeletonAnimation.state.Data.skeletonData.FindAnimation("skill").duration);
		}
	}

	public void StopSkillAnim()
	{
		// Clearing track 4 and resetting track 0 undoes PlaySkillAnim. If the unit died in the
		// meantime, dead is replayed on track 1 instead of idle.
		_SkeletonAnimation.state.ClearTrack(4);

		if(!IsDead())
			_SkeletonAnimation.state.SetAnimation(0, "idle", true);
		else
			_SkeletonAnimation.state.SetAnimation(1, "dead", false);
	}

	void playSkillCard(SkillCard skillCard, ComboResult comboResult)
	{
		// Every early exit resets _playSkillID and calls FinishSkill, so each exit reports the
		// skill as finished to the stage.
		if (null == skillCard || null == skillCard.GetDTSkillCard())
		{
			Log.Error(LogModule.Unit, "BattleUnit::playSkillCard Error : Invalid dtSkillCard Unit:{0}");
			_playSkillID = 0;
			SBehaviourSingleton<StageManager>.Inst.FinishSkill();
			return;
		}

		DTSkillCard dtSkillCard							= skillCard.GetDTSkillCard();
		int skillID										= dtSkillCard.SkillID;
		DTSkill dtSkill									= DataManager.GetDTSkill(skillID);
		if(null == dtSkill)
		{
			Log.Error(LogModule.Unit, "BattleUnit::playSkillCard Error : Invalid dtSkill Unit:{0} SkillID:{1}", _dtUnit.ID, skillID);
			_playSkillID = 0;
			SBehaviourSingleton<StageManager>.Inst.FinishSkill();
			return;
		}

		// The prefab path is "skill/" plus the table's prefab name, loaded from Resources.
		GameObject skillResGO = Resources.Load<GameObject>("skill/" + dtSkill.UnitSkillPrefab);
		if (null == skillResGO)
		{
			Log.Error(LogModule.Unit, "BattleUnit::playSkillCard Error : Invalid SkillCardPrefab SkillCard:{0} SkillPrefab:{1}", dtSkillCard.ID, dtSkill.UnitSkillPrefab);
			_playSkillID = 0;
			SBehaviourSingleton<StageManager>.Inst.FinishSkill();
			return;
		}
		
		GameObject effectGO = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, skillResGO);

		Skill skill			= effectGO.GetComponent<Skill>();
		if (null == skill)
		{
			Log.Error(LogModule.Unit, "BattleUnit::playSkillCard Error : Not Exist Skill Component SkillPrefab:{0}", effectGO.name);
			_playSkillID = 0;
			SBehaviourSingleton<StageManager>.Inst.FinishSkill();
			// A spawned object without a Skill component is destroyed right away.
			GameObject.Destroy(effectGO);
			return;
		}

		Log.Debug(LogModule.Unit, "BattleUnit::playSkillCard Skill:{0}", skillID);

		// Set only after every check passes, so Tick blocks normal attacks until the completion
		// callback clears it.
		_playSkillID				= skillID;
		List<BattleActor> targetList= GetTargetList(dtSkill);

		SkillParam skillInfo;
		skillInfo.dtSkillCard		= dtSkillCard;
		skillInfo.dtSkill			= dtSkill;
		skillInfo.skillLevel		= skillCard.GetLevel();
		skillInfo.comboResult		= comboResult;

		// The completion callback does the same cleanup as the failure paths and also destroys the
		// spawned prefab.
		skill.Play(this, targetList, ref skillInfo, () =>
			{
				_playSkillID = 0;
				SBehaviourSingleton<StageManager>.Inst.FinishSkill();
				GameObject.Destroy(effectGO);
			});

		SBehaviourSingleton<SoundManager>.Inst.PlaySound(_dtUnit.SkillSoundSID);
	}


	public Transform GetUIUnitTran()
	{
		if(_isTestUnit && null != _TestUITran)
			return _TestUITran;

		// Damage text is anchored on the battle panel's node at this unit's spawn index, which
		// does not change when _posIndex does.
		return SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel()._UnitNodeList[_spawnIndex];
	}

	BattleActor getConfusionTarget()
	{
		// Picks one random living entry from the stage's unit list, which can include this unit if
		// the list holds it.
		List<BattleActor> _targetList	= new List<BattleActor>();

		BattleUnit[] targetList			= SBehaviourSingleton<StageManager>.Inst.GetBattleUnitList();
		for (int i = 0; i < targetList.Length; i++)
		{
			if (null == targetList[i] || targetList[i].IsDead())
				continue;

			_targetList.Add( targetList[i] );
		}

		return _targetList[UnityEngine.Random.Range(0, _targetList.Count)];
	}

	List<BattleActor> GetTargetList(DTSkill dtSkill)
	{
		// Targets come from the stage's position-ordered unit and monster arrays; null and dead
		// entries never enter the list.
		List<BattleActor> targetList		= new List<BattleActor>();
		targetList.Clear();

		BattleUnit[] targetUnitList = SBehaviourSingleton<StageManager>.Inst.GetBattleUnitListByPos();
		BattleMonster[] targetMonsterList = SBehaviourSingleton<StageManager>.Inst.GetBattleMonsterListByPos();
		// Only a confused normal attack is redirected, to one random living ally in position
		// order; skill cards ignore confusion.
		if (dtSkill.ID == _dtUnit.DefaultSkillID && IsModifierState(eModifierType.Confusion))
		{
			List<BattleActor> confusionTargetList = new List<BattleActor>();

			for (int i = 0; i < targetUnitList.Length; i++)
			{
				if (null == targetUnitList[i] || targetUnitList[i].IsDead())
					continue;
			
				confusionTargetList.Add((BattleActor)targetUnitList[i]);
			}

			targetList.Add(confusionTargetList[UnityEngine.Random.Range(0, confusionTargetList.Count)]);
			return targetList;
		}

		// A target type with no case here returns an empty list.
		switch (dtSkill.TargetType)
		{
		case eTargetType.Self:
			targetList.Add((BattleActor)this);
			break;
		case eTargetType.Self_Row:
			{
				for (int i = 0; i < targetUnitList.Length; i++)
				{
					if (null == targetUnitList[i] || targetUnitList[i].IsDead())
						continue;

					// Self_Row takes allies whose index parity matches this unit's; posIndex 2
					// picks 0, 2, 4 and so on.
					if (i % 2 == _posIndex % 2)
						targetList.Add((BattleActor)targetUnitList[i]);
				}
			}
			break;
		case eTargetType.Self_Line:
			{
				for (int i = 0; i < targetUnitList.Length; i++)
				{
					if (null == targetUnitList[i] || targetUnitList[i].IsDead())
						continue;

					// Self_Line takes allies sharing index / 2; posIndex 3 picks 2 and 3.
					if (i / 2 == _posIndex / 2)
						targetList.Add((BattleActor)targetUnitList[i]);
				}
			}
			break;
		case eTargetType.Ally_All:
			{
				for (int i = 0; i < targetUnitList.Length; i++)
				{
					if (null == targetUnitList[i] || targetUnitList[i].IsDead())
						continue;

					targetList.Add((BattleActor)targetUnitList[i]);
				}
			}
			break;
		case eTargetType.Foe_One:
			{
				// Monsters are checked in pairs, stopping at the first pair with a living member.
				// Even positions try 0-1, 2-3, 4-5, 6-7, and odd positions try 2-3, 0-1, 6-7, 4-5.
				// Slots 0 to 7 are indexed directly, so the monster array needs at least eight
				// entries.
				if (_posIndex % 2 == 0)
				{
					if (null != targetMonsterList[0] && !targetMonsterList[0].IsDead())
						targetList.Add((BattleActor)targetMonsterList[0]);

					if (null != targetMonsterList[1] && !targetMonsterList[1].IsDead())
						targetList.Add((BattleActor)targetMonsterList[1]);

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[2] && !targetMonsterList[2].IsDead())
							targetList.Add((BattleActor)targetMonsterList[2]);

						if (null != targetMonsterList[3] && !targetMonsterList[3].IsDead())
							targetList.Add((BattleActor)targetMonsterList[3]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[4] && !targetMonsterList[4].IsDead())
							targetList.Add((BattleActor)targetMonsterList[4]);

						if (null != targetMonsterList[5] && !targetMonsterList[5].IsDead())
							targetList.Add((BattleActor)targetMonsterList[5]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[6] && !targetMonsterList[6].IsDead())
							targetList.Add((BattleActor)targetMonsterList[6]);

						if (null != targetMonsterList[7] && !targetMonsterList[7].IsDead())
							targetList.Add((BattleActor)targetMonsterList[7]);
					}
				}
				else
				{
					if (null != targetMonsterList[2] && !targetMonsterList[2].IsDead())
						targetList.Add((BattleActor)targetMonsterList[2]);

					if (null != targetMonsterList[3] && !targetMonsterList[3].IsDead())
						targetList.Add((BattleActor)targetMonsterList[3]);

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[0] && !targetMonsterList[0].IsDead())
							targetList.Add((BattleActor)targetMonsterList[0]);

						if (null != targetMonsterList[1] && !targetMonsterList[1].IsDead())
							targetList.Add((BattleActor)targetMonsterList[1]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[6] && !targetMonsterList[6].IsDead())
							targetList.Add((BattleActor)targetMonsterList[6]);

						if (null != targetMonsterList[7] && !targetMonsterList[7].IsDead())
							targetList.Add((BattleActor)targetMonsterList[7]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[4] && !targetMonsterList[4].IsDead())
							targetList.Add((BattleActor)targetMonsterList[4]);

						if (null != targetMonsterList[5] && !targetMonsterList[5].IsDead())
							targetList.Add((BattleActor)targetMonsterList[5]);
					}
				}

				// When both members of a pair are alive, one is removed at random, leaving a
				// single target.
				if(1 < targetList.Count)
					targetList.RemoveAt(UnityEngine.Random.Range(0, targetList.Count));
			}
			break;
		case eTargetType.Foe_Range_One:
			{
				// Same pair scheme but starting from the back pairs: even positions try 4-5, 6-7,
				// 0-1, 2-3, and odd positions try 6-7, 4-5, 2-3, 0-1.
				if (_posIndex % 2 == 0)
				{
					if (null != targetMonsterList[4] && !targetMonsterList[4].IsDead())
						targetList.Add((BattleActor)targetMonsterList[4]);

					if (null != targetMonsterList[5] && !targetMonsterList[5].IsDead())
						targetList.Add((BattleActor)targetMonsterList[5]);

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[6] && !targetMonsterList[6].IsDead())
							targetList.Add((BattleActor)targetMonsterList[6]);

						if (null != targetMonsterList[7] && !targetMonsterList[7].IsDead())
							targetList.Add((BattleActor)targetMonsterList[7]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[0] && !targetMonsterList[0].IsDead())
							targetList.Add((BattleActor)targetMonsterList[0]);

						if (null != targetMonsterList[1] && !targetMonsterList[1].IsDead())
							targetList.Add((BattleActor)targetMonsterList[1]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[2] && !targetMonsterList[2].IsDead())
							targetList.Add((BattleActor)targetMonsterList[2]);

						if (null != targetMonsterList[3] && !targetMonsterList[3].IsDead())
							targetList.Add((BattleActor)targetMonsterList[3]);
					}
				}
				else
				{
					if (null != targetMonsterList[6] && !targetMonsterList[6].IsDead())
						targetList.Add((BattleActor)targetMonsterList[6]);

					if (null != targetMonsterList[7] && !targetMonsterList[7].IsDead())
						targetList.Add((BattleActor)targetMonsterList[7]);

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[4] && !targetMonsterList[4].IsDead())
							targetList.Add((BattleActor)targetMonsterList[4]);

						if (null != targetMonsterList[5] && !targetMonsterList[5].IsDead())
							targetList.Add((BattleActor)targetMonsterList[5]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[2] && !targetMonsterList[2].IsDead())
							targetList.Add((BattleActor)targetMonsterList[2]);

						if (null != targetMonsterList[3] && !targetMonsterList[3].IsDead())
							targetList.Add((BattleActor)targetMonsterList[3]);
					}

					if (targetList.Count == 0)
					{
						if (null != targetMonsterList[0] && !targetMonsterList[0].IsDead())
							targetList.Add((BattleActor)targetMonsterList[0]);

						if (null != targetMonsterList[1] && !targetMonsterList[1].IsDead())
							targetList.Add((BattleActor)targetMonsterList[1]);
					}
				}

				if(1 < targetList.Count)
					targetList.RemoveAt(UnityEngine.Random.Range(0, targetList.Count));
			}
			break;
		case eTargetType.Foe_Row:
			{
				List<BattleActor> frontRowTargetList = new List<BattleActor>();
				List<BattleActor> backRowTargetList = new List<BattleActor>();

				// Even positions look at front {0,4} and back {1,5}, and fall back to {2,6} and
				// {3,7} only when all four are dead. Odd positions do the reverse.
				if (_posIndex % 2 == 0)
				{
					if (null != targetMonsterList[0] && !targetMonsterList[0].IsDead())
						frontRowTargetList.Add((BattleActor)targetMonsterList[0]);

					if (null != targetMonsterList[4] && !targetMonsterList[4].IsDead())
						frontRowTargetList.Add((BattleActor)targetMonsterList[4]);

					if (null != targetMonsterList[1] && !targetMonsterList[1].IsDead())
						backRowTargetList.Add((BattleActor)targetMonsterList[1]);

					if (null != targetMonsterList[5] && !targetMonsterList[5].IsDead())
						backRowTargetList.Add((BattleActor)targetMonsterList[5]);

					if (frontRowTargetList.Count == 0 && backRowTargetList.Count == 0)
					{
						if (null != targetMonsterList[2] && !targetMonsterList[2].IsDead())
							frontRowTargetList.Add((BattleActor)targetMonsterList[2]);

						if (null != targetMonsterList[6] && !targetMonsterList[6].IsDead())
							frontRowTargetList.Add((BattleActor)targetMonsterList[6]);

						if (null != targetMonsterList[3] && !targetMonsterList[3].IsDead())
							backRowTargetList.Add((BattleActor)targetMonsterList[3]);

						if (null != targetMonsterList[7] && !targetMonsterList[7].IsDead())
							backRowTargetList.Add((BattleActor)targetMonsterList[7]);
					}
				}
				else
				{
					if (null != targetMonsterList[2] && !targetMonsterList[2].IsDead())
						frontRowTargetList.Add((BattleActor)targetMonsterList[2]);

					if (null != targetMonsterList[6] && !targetMonsterList[6].IsDead())
						frontRowTargetList.Add((BattleActor)targetMonsterList[6]);

					if (null != targetMonsterList[3] && !targetMonsterList[3].IsDead())
						backRowTargetList.Add((BattleActor)targetMonsterList[3]);

					if (null != targetMonsterList[7] && !targetMonsterList[7].IsDead())
						backRowTargetList.Add((BattleActor)targetMonsterList[7]);

					if (frontRowTargetList.Count == 0 && backRowTargetList.Count == 0)
					{
						if (null != targetMonsterList[0] && !targetMonsterList[0].IsDead())
							frontRowTargetList.Add((BattleActor)targetMonsterList[0]);

						if (null != targetMonsterList[4] && !targetMonsterList[4].IsDead())
							frontRowTargetList.Add((BattleActor)targetMonsterList[4]);

						if (null != targetMonsterList[1] && !targetMonsterList[1].IsDead())
							backRowTargetList.Add((BattleActor)targetMonsterList[1]);

						if (null != targetMonsterList[5] && !targetMonsterList[5].IsDead())
							backRowTargetList.Add((BattleActor)targetMonsterList[5]);
					}
				}

				// If only one of the two lists has targets, that one is used. Otherwise
				// Random.Range(0, 2) flips between 0 and 1, and if both lists are empty the result
				// stays empty.
				if(0 < frontRowTargetList.Count && backRowTargetList.Count == 0)
				{
					frontRowTargetList.ForEach(
						delegate(BattleActor temp)
						{
							targetList.Add(temp);
						}
					);
				}
				else if(frontRowTargetList.Count == 0 && 0 < backRowTargetList.Count)
				{
					backRowTargetList.ForEach(
						delegate(BattleActor temp)
						{
							targetList.Add(temp);
						}
					);
				}
				else
				{
					int tarIndex = UnityEngine.Random.Range(0, 2);
					if(tarIndex == 0)
					{
						frontRowTargetList.ForEach(
							delegate(BattleActor temp)
							{
								targetList.Add(temp);
							}
						);
					}
					else
					{
						backRowTargetList.ForEach(
							delegate(BattleActor temp)
							{
								targetList.Add(temp);
							}
						);
					}
				}
			}
			break;
		case eTargetType.Foe_Front:
			{
				// Indexes 0 to 3 come first; 4 to the end are taken only if none of the first four
				// is alive.
				for (int i = 0; i < 4; i++)
				{
					if (null == targetMonsterList[i] || targetMonsterList[i].IsDead())
						continue;

					targetList.Add((BattleActor)targetMonsterList[i]);
				}

				if (targetList.Count == 0)
				{
					for (int i = 4; i < targetMonsterList.Length; i++)
					{
						if (null == targetMonsterList[i] || targetMonsterList[i].IsDead())
							continue;

						targetList.Add((BattleActor)targetMonsterList[i]);
					}
				}
			}
			break;
		case eTargetType.Foe_Back:
			{
				// The reverse of Foe_Front: index 4 to the end first, then 0 to 3 only if none of
				// those is alive.
				for (int i = 4; i < targetMonsterList.Length; i++)
				{
					if (null == targetMonsterList[i] || targetMonsterList[i].IsDead())
						continue;

					targetList.Add((BattleActor)targetMonsterList[i]);
				}

				if (targetList.Count == 0)
				{
					for (int i = 0; i < 4; i++)
					{
						if (null == targetMonsterList[i] || targetMonsterList[i].IsDead())
							continue;

						targetList.Add((BattleActor)targetMonsterList[i]);
					}
				}

			}	
			break;
		case eTargetType.Foe_All:
			{
				// Every living monster is a target.
				for (int i = 0; i < targetMonsterList.Length; i++)
				{
					if (null == targetMonsterList[i] || targetMonsterList[i].IsDead())
						continue;

					targetList.Add((BattleActor)targetMonsterList[i]);
				}
			}
			break;
		}

		return targetList;
	}


	public void Pause()
	{
	}

	public void Resume()
	{
	}
}
