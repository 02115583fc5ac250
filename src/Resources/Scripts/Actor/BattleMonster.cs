/*
 * Drives one enemy in a Spine-animated battle. It fades in on spawn, counts down a random attack
 * timer in Tick, then starts a normal attack on animation track 3 or a table skill on track 4.
 * Damage, heals and modifiers land only when that animation fires its "hit" event, and the
 * animation's end clears the running skill and rerolls the timer, so a nonzero _playSkillID is
 * what stops Tick from starting another attack. Incoming hits go through OnDamage, which resolves
 * passives, updates HP and leads to death or a held reserve-dead pose. InitializeMonster must run
 * before battle, because later code reads its table row, stats and HP bar.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class BattleMonster : BattleActor
{
    /// <summary>
    /// Anchor for damage and heal text, for effects called with no socket, and for the death
    /// effect.
    /// </summary>
    public Transform _DefaultSocket;
    /// <summary>
    /// Where the attack and skill shoot effects are spawned.
    /// </summary>
    public Transform _AttackSocket;
    /// <summary>
    /// Screen anchor for the skill-name popup shown when a table skill starts.
    /// </summary>
    public Transform _HPSocket;
    /// <summary>
    /// Optional effect prefabs. Each is null-checked before use, so an empty slot just skips that
    /// effect.
    /// </summary>
    public GameObject _AttackShootEffectRes;
    public GameObject _AttackHitEffectRes;
    public GameObject _Skill1AttackShootEffectRes;
    public GameObject _Skill1AttackHitEffectRes;
    public GameObject _Skill2AttackShootEffectRes;
    public GameObject _Skill2AttackHitEffectRes;

    private int _dataId;
    private int _level;
    /// <summary>
    /// Copied from the monster table row. It sets draw order in UpdateAppearanceByPos, makes XL
    /// monsters pick a random lane when targeting one foe, and selects the larger death effect.
    /// </summary>
    private eMonsterSizeType _sizeType;

    private DTMonster _dtMonster;
    /// <summary>
    /// Id of the skill whose animation is playing, or 0 when none is. Tick starts new attacks only
    /// at 0, and the "hit" event handler looks this id up to get the damage data.
    /// </summary>
    private int _playSkillID;
    /// <summary>
    /// Makes CastModifier run once per skill animation, even if the animation fires more than one
    /// "hit" event.
    /// </summary>
    private bool _applySkillModifier;
    /// <summary>
    /// Chooses which per-slot hit effect is played when a track 4 skill lands.
    /// </summary>
    private eSkillSlotType _playSkillSlotType;
    /// <summary>
    /// Targets fixed when a normal attack starts. The "hit" event damages this same list, and a
    /// DoubleAttack reuses it.
    /// </summary>
    private List<BattleActor> _normalAttackTargetList;

    /// <summary>
    /// Follow-up normal attack (Counter or DoubleAttack) waiting to be played. Tick plays it before
    /// any timer-driven attack and then sets this back to None.
    /// </summary>
    private eNormalAttackType _reserveNormalAttackType;
    private List<BattleActor> _reserveNormalAttackTargetList;

    /// <summary>
    /// Kind of normal attack now on track 3. Counter scales its damage, and only a None attack can
    /// roll a DoubleAttack when it ends.
    /// </summary>
    private eNormalAttackType _playNormalAttackType;

    /// <summary>
    /// True while the hit-flash coroutine runs. The time is that coroutine's clock, and resetting
    /// it to zero stretches the flash out for a new hit.
    /// </summary>
    private bool _isPlayDamageColor;
    private float _playDamageColorTime;
    /// <summary>
    /// Scale taken at initialization, so placing a monster in the back half always gives 0.8 of
    /// this and never a compounded scale.
    /// </summary>
    private Vector3 _originLocalScale;
    private int _sortingOrder;

    private MeshRenderer _meshRenderer;
    private UIEnemyHpBar _uiEnemyHpBar;

    /// <summary>
    /// Set by InitTesterMonster. Start then skips hooking animation events, so this monster never
    /// resolves attacks.
    /// </summary>
    private bool _isTestMonster;

    /// <summary>
    /// Root object that Despawn destroys. It is assigned outside this class.
    /// </summary>
    public GameObject ParentNode { get; set; }

    private void Awake()
    {
		// Cached here so that InitTesterMonster and Start can both use the skeleton.
		_SkeletonAnimation = GetComponent<SkeletonAnimation>();	
    }

    private void Start()
    {
        // Track 0 loops idle underneath. Hits use track 1, normal attacks track 3 and skills track
        // 4, so these overlay it without replacing it.
        _SkeletonAnimation.state.SetAnimation(0, "idle", true);
        // Base tint that the hit flash blends from and restores when it ends.
        _originColor = _SkeletonAnimation.skeleton.GetColor();
        _meshRenderer = GetComponent<MeshRenderer>();
        // Kept hidden until the first frame of the spawn fade, which turns it back on.
        _meshRenderer.enabled = false;

        // InitTesterMonster must be called before Start for this check to skip the subscriptions.
        if (false == _isTestMonster)
        {
            // These handlers carry all attack resolution: the "hit" event applies damage, and the
            // end of the animation frees the monster to attack again.
            _SkeletonAnimation.state.Event += AnimationEventHandler;
            _SkeletonAnimation.state.End += AnimationEndHandler;
        }

        StartCoroutine("playSpawnCoroutine");
    }

    /// <summary>
    /// Sets up a spawned monster from its table row and level. Stats come before HP, passives and
    /// the first attack timer, and the HP bar comes last because UpdateAppearanceByPos moves it.
    /// </summary>
    public void InitializeMonster(int spawnIndex, int dataId, int level)
    {
        InitlaizeActor();

        _originLocalScale = transform.localScale;
        // Position index starts at the spawn slot. Draw order, scale and every targeting rule read
        // _posIndex.
        _spawnIndex = spawnIndex;
        _posIndex = spawnIndex;
        _dataId = dataId;
        _level = level;
        // Every later use of _dtMonster reads it without a null check, so dataId must exist in the
        // table.
        _dtMonster = DataManager.GetDTMonster(_dataId);
        _playSkillID = 0;
        _applySkillModifier = false;
        _playSkillSlotType = eSkillSlotType.None;
        _sizeType = _dtMonster.SizeType;

        _isPlayDamageColor = false;
        _playDamageColorTime = 0.0f;

        _playNormalAttackType = eNormalAttackType.None;
        _reserveNormalAttackType = eNormalAttackType.None;

        InitializeStat();

        initializePassiveModifier();
        // true halves the first wait so that the opening attacks in a battle come sooner than
        // later ones.
        resetAttackTime(true);

        // The bar is parented to the UI root, not to the monster, which is why Despawn destroys it
        // separately.
        GameObject hpBarPrefab = Resources.Load<GameObject>("prefabs/ui/UIEnemyHpBar");
        _uiEnemyHpBar = NGUITools.AddChild(SBehaviourSingleton<UIManager>.Inst.UI_Root.gameObject, hpBarPrefab).GetComponent<UIEnemyHpBar>();
        _uiEnemyHpBar.InitHpBar(this);

        UpdateAppearanceByPos();
    }

    /// <summary>
    /// Minimal setup for a display-only monster. Stats are a fresh Stat not filled from the table,
    /// the data comes from table row 1, and draw order is fixed at 10.
    /// </summary>
    public void InitTesterMonster()
    {
        _isTestMonster = true;
        _stat = new Stat();
        _SkeletonAnimation = GetComponent<SkeletonAnimation>();
        _dtMonster = DataManager.GetDTMonster(1);
        _sortingOrder = 10;

        Renderer[] matRenderer = GetComponentsInChildren<Renderer>();
        for (int j = 0; j < matRenderer.Length; j++)
        {
            matRenderer[j].sortingOrder = _sortingOrder;
        }
    }
    
    /// <summary>
    /// Positions below half of MAX_BATTLE_MONSTER_COUNT count as the front half. Front monsters
    /// that are not L or XL draw at order 20, above the rest at 10. Back-half monsters are scaled
    /// to 0.8 of their original scale.
    /// </summary>
    public void UpdateAppearanceByPos()
    {
        _sortingOrder = 10;
        if (_posIndex < StageManager.MAX_BATTLE_MONSTER_COUNT/2 && _sizeType != eMonsterSizeType.XL && _sizeType != eMonsterSizeType.L) 
        {
            _sortingOrder = 20;
        }

        // Applied to every child renderer so that attached parts keep the same layer as the body.
        Renderer[] matRenderer = GetComponentsInChildren<Renderer>();
        for (int j = 0; j < matRenderer.Length; j++)
        {
            matRenderer[j].sortingOrder = _sortingOrder;
        }

        if (StageManager.MAX_BATTLE_MONSTER_COUNT/2 <= _posIndex) 
        {    
            transform.localScale = _originLocalScale * 0.8f;
        }
        else
        {
            transform.localScale = _originLocalScale;
        }

        // Null during the early part of InitializeMonster, before the bar is created.
        if (null != _uiEnemyHpBar)
        {
            _uiEnemyHpBar.UpdatePos();
        }
    }

    /// <summary>
    /// Must be called after InitializeMonster, because InitializeStat replaces _stat and would
    /// discard these values. HP is refilled to the new maximum.
    /// </summary>
    public void SetTutorialMonster()
    {
        _stat.InitializeTutorialMonster();
        HP = HPMAX;
    }

	public DTMonster GetDTMonster()
	{
		return _dtMonster;
	}

    public int GetLevel()
    {
        return _level;
    }

    public eMonsterSizeType GetMonsterSizeType()
    {
        return _sizeType;
    }
	
	/// <summary>
	/// HP is set only after the stats exist, because HPMAX comes from them.
	/// </summary>
	public override void InitializeStat()
	{
        _stat = new Stat();
        _stat.InitializeMonsterStat(this);
        HP = HPMAX;
	}

    public override eAttribute GetActorAttribute()
    {
        return _dtMonster.Attribute;
    }

    /// <summary>
    /// Passives are checked in a fixed order. Immunity and Reflect act on skill attacks before any
    /// HP change, Thorn answers normal attacks after the text is shown, and Counter is tried last
    /// and only if the monster survived. A monster already reserve-dead still takes the hit display
    /// but keeps HP at 0.
    /// </summary>
    public override void OnDamage(DamageInfo damageInfo)
    {
        if (IsDead() == true)
            return;

        if (false == IsReserveDead() && eSkillType.SkillAttack == damageInfo.skillType)
        {
            // 패시브 스킬 발동: 면역
            if (eDamageAttributeType.SameAttritbute_Damage == damageInfo.damageAttributeType && 
                false == damageInfo.isSmite &&
                true == CheckInvokePassiveModifier(ePassiveModifierType.Immunity))
            {
                Log.Debug(LogModule.PassiveSkill, "BattleMonster::OnDamage Immunity Passive Invoke");
                
                // The same amount is healed instead of dealt. Returning here skips the damage
                // total, the flash and every later passive.
                damageInfo.skillType = eSkillType.Heal;
                OnHeal(damageInfo);
                return;
            }

            // 패시브 스킬 발동: 반사
            if (eDamageAttributeType.Negative_Damage == damageInfo.damageAttributeType &&
                false == damageInfo.isSmite &&
                true == CheckInvokePassiveModifier(ePassiveModifierType.Reflect))
            {
                // Worked example: 200 damage with a reflect percent of 30 sends 60 back and leaves
                // this monster with 0.
                float reflectDamage = damageInfo.damage * (Config.P_SKILL_EFFECT_REFLECT_POWER_PERCENT / 100.0f);
                Log.Debug(LogModule.PassiveSkill, "BattleMonster::OnDamage Reflect Passive Invoke ReflectDamage:{0}", reflectDamage);
                
                if (null != damageInfo.attacker)
                {
                    DamageInfo reflectDamageInfo;
                    // Sent as DeBuff with no attacker. In this class's OnDamage that type triggers
                    // none of the passives, so reflected damage does not bounce again.
                    reflectDamageInfo.damage = (int)reflectDamage;
                    reflectDamageInfo.skillType = eSkillType.DeBuff;
                    reflectDamageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                    reflectDamageInfo.isCritical = false;
                    reflectDamageInfo.isGuard = false;
                    reflectDamageInfo.comboResult = null;
                    reflectDamageInfo.attacker = null;
                    reflectDamageInfo.isSmite = false;
                    damageInfo.attacker.PlayEffect("hit/hit_return");
                    damageInfo.attacker.OnDamage(reflectDamageInfo);
                }

                // Zeroing, not returning, so the flash and damage text still play, showing 0.
                damageInfo.damage = 0;
            }
        }

        // Only positive damage counts toward the stage's total.
        if (0 < damageInfo.damage)
        {
            SBehaviourSingleton<StageManager>.Inst.AddClearTotalDamage(damageInfo.damage);
        }

        // HP may drop below zero here. The death branches below clamp it to 0.
        HP -= damageInfo.damage;

        if (null != _uiEnemyHpBar)
        {
            _uiEnemyHpBar.PlayDamageTween();
        }

        // Always passes false here, so OnDamage shows the red tint and not the critical shader
        // swap.
        PlayDamageColor(false);

        UIDamageText damageText = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/UIDamageText",
                SBehaviourSingleton<UIManager>.Inst.UI_Root).GetComponent<UIDamageText>();

        if (null != damageText)
        {
            damageText.SetDamage(damageInfo, _DefaultSocket.position, this);
        }

        // 패시브 스킬 발동: 가시
        if (false == IsReserveDead() && 
            eSkillType.NormalAttack == damageInfo.skillType && 
            null != damageInfo.attacker &&
            true == CheckInvokePassiveModifier(ePassiveModifierType.Thorn))
        {
            // Thorn damage is squared attacker ATT scaled by the config percent, halved, then
            // divided by the attacker's DEF. Example: ATT 100 at 50 percent gives 50, 50*50/2 =
            // 1250, and with DEF 25 the result is 50.
            float trornDamage = damageInfo.attacker.ATT * (Config.P_SKILL_EFFECT_THORN_POWER_PERCENT / 100.0f);
            trornDamage = (trornDamage * trornDamage / 2.0f) / damageInfo.attacker.DEF;

            DamageInfo trornDamageInfo;
            trornDamageInfo.damage = (int)trornDamage;
            trornDamageInfo.skillType = eSkillType.DeBuff;
            trornDamageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
            trornDamageInfo.isCritical = false;
            trornDamageInfo.isGuard = false;
            trornDamageInfo.comboResult = null;
            trornDamageInfo.attacker = null;
            trornDamageInfo.isSmite = false;
            // Runs before the death check, so Thorn also fires on a killing blow, because
            // IsReserveDead is still false at that point.
            damageInfo.attacker.OnDamage(trornDamageInfo);
            Log.Debug(LogModule.PassiveSkill, "BattleMonster::OnDamage Thorn Passive Invoke TrornDamage:{0}", trornDamage);
        }

        if (IsReserveDead())
        {
            // Already in reserve-dead, so HP is held at 0 until CheckAndProcessReserveDead
            // finishes the death.
            HP = 0;

            if (damageInfo.isCritical)
            {
                SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_CritcalHit");
            }
        }
        else if (HP <= 0)
        {
            HP = 0;

            // While the stage holds a reserved skill card, death is delayed: the monster freezes
            // in a hit pose until CheckAndProcessReserveDead is called.
            if (SBehaviourSingleton<StageManager>.Inst.IsReserveSkillCard())
            {
                onReserveDead();
            }
            else
            {
                onDead();
            }
        }
        else if (eSkillType.NormalAttack == damageInfo.skillType || eSkillType.SkillAttack == damageInfo.skillType)
        {   
            // 패시브 스킬 발동: 반격
            if (eSkillType.NormalAttack == damageInfo.skillType && 
                null != damageInfo.attacker && true == CheckInvokePassiveModifier(ePassiveModifierType.Counter))
            {
                Log.Debug(LogModule.PassiveSkill, "BattleMonster::OnDamage Counter Passive Invoke ");
                // The counter aims only at this attacker. reserveNormalAttack drops it if a
                // DoubleAttack is already waiting.
                List<BattleActor> targetList = new List<BattleActor>();
                targetList.Add(damageInfo.attacker);
                // The counter replaces the hit reaction. Tick plays it on the next battle frame in
                // which no attack is running.
                reserveNormalAttack(eNormalAttackType.Counter, targetList);
            }
            else
            {
                // 피격 액션
                _SkeletonAnimation.state.SetAnimation(1, "hit", false);
            }

            if (damageInfo.isCritical)
            {
                SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_CritcalHit");
            }
        }
    }

    /// <summary>
    /// Finishes a death that was held by onReserveDead. It does nothing for monsters in any other
    /// state.
    /// </summary>
    public void CheckAndProcessReserveDead()
    {
        if (IsReserveDead())
        {
            onDead();
        }
    }

    private void onReserveDead()
    {
        // Set before the coroutine starts, so Tick and OnHeal ignore this monster from now on.
        _actorState = eActorState.ReserveDead;
        StartCoroutine("playReserveDeadCoroutine");
    }

    private System.Collections.IEnumerator playReserveDeadCoroutine()
    {
        _SkeletonAnimation.timeScale = 1.0f;
        // Clearing every track stops any idle, attack or skill animation, so only the hit plays.
        _SkeletonAnimation.state.ClearTracks();
        _SkeletonAnimation.state.SetAnimation(1, "hit", false); // 피격 액션
        Skeleton skeleton = _SkeletonAnimation.skeleton;

        yield return new WaitForSeconds(0.25f);

        // If onDead ran during the 0.25 s wait, its own coroutine controls the animation, so the
        // freeze is skipped.
        if (false == IsDead())
        {
            _SkeletonAnimation.state.TimeScale = 0.0f;
        }
    }

    /// <summary>
    /// Entered at most once. OnDamage returns early for dead monsters, and
    /// CheckAndProcessReserveDead needs the reserve-dead state that this replaces.
    /// </summary>
    private void onDead()
    {
        _actorState = eActorState.Dead;
        ClearModifier();
        // Rewards are added at the moment of death, before the fade-out plays.
        SBehaviourSingleton<StageManager>.Inst.AddRewardGold(getRewardGold());
        SBehaviourSingleton<StageManager>.Inst.AddRewardExp(getRewardExp());
        StartCoroutine("playDeadCoroutine");	
    }
	
	/// <summary>
	/// Base plus a per-level rise beyond level 1. Example: base 10, rise 3, level 5 gives 10 + 4*3
	/// = 22. Level 1 gets the base alone.
	/// </summary>
	private int getRewardGold()
	{
		return _dtMonster.RewardGold + ((_level - 1) * _dtMonster.RewardGoldRise);
	}
	
	/// <summary>
	/// Same formula as gold: base experience plus (level - 1) times the rise.
	/// </summary>
	private int getRewardExp()
	{
		return _dtMonster.RewardExp + ((_level - 1) * _dtMonster.RewardExpRise);
	}

    /// <summary>
    /// Ignored once dead or reserve-dead. Overhealing is clamped to HPMAX, and the popup uses the
    /// same text prefab as damage.
    /// </summary>
    public override void OnHeal(DamageInfo damageInfo)
    {
        if (IsDead() || IsReserveDead())
            return;

        HP += damageInfo.damage;

        if (HPMAX < HP)
            HP = HPMAX;

        UIDamageText healText = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/UIDamageText",
                SBehaviourSingleton<UIManager>.Inst.UI_Root).GetComponent<UIDamageText>();

        if (null != healText)
        {
            healText.SetDamage(damageInfo, _DefaultSocket.position, this);
        }
    }

    public void PlayDamageColor(bool isCritical)
    {
        // No flash while Stone or Freeze is active.
        if (IsModifierState(eModifierType.Stone) || IsModifierState(eModifierType.Freeze))
            return;

        // Resetting the clock on every call lets a hit during a running flash extend it instead of
        // starting a second coroutine. The isCritical of that later call has no effect.
        _playDamageColorTime = 0.0f;

        if (_isPlayDamageColor)
            return;

        _isPlayDamageColor = true;
        StartCoroutine("playDamageColorCoroutine", isCritical);
    }

    private System.Collections.IEnumerator playDamageColorCoroutine(bool isCritical)
    {
        MeshRenderer myRenderer = _SkeletonAnimation.gameObject.GetComponent<MeshRenderer>();
        Shader prevShader = myRenderer.material.shader;

        while (true)
        {
            // sin(t*10) stays at or above zero for about the first 0.314 s (pi/10) and peaks near
            // 0.157 s, so one flash lasts about 0.314 s after the latest reset.
            float weight = Mathf.Sin(_playDamageColorTime * 10);
            if (weight < 0.0f)
                break;

            if (isCritical)
            {
                // 단색 약하게 중첩되는 방식 제거 -> 머터리얼 변경으로 변경
                myRenderer.material.shader = Shader.Find("ProjectS/Particle/Add1Channel_Always");
            }
            else
            {
                Color damageColor = Color.red;
                // Blends linearly from the base tint toward red by weight: 0 is the base color and
                // 1 is full red.
                _SkeletonAnimation.skeleton.SetColor(_originColor + ((damageColor - _originColor) * weight));
            }

            _playDamageColorTime += Time.deltaTime;
            yield return null;
        }

        // Putting back the shader and tint together covers both the critical and the normal flash.
        myRenderer.material.shader = prevShader;
        _SkeletonAnimation.skeleton.SetColor(_originColor);
        _isPlayDamageColor = false;
    }

    private System.Collections.IEnumerator playDeadCoroutine()
    {
        // The component timeScale is set back to 1 in case Pause set it to 0, so that the death
        // hit can play.
        _SkeletonAnimation.timeScale = 1.0f;
        _SkeletonAnimation.state.ClearTracks();
        _SkeletonAnimation.state.SetAnimation(1, "hit", false); // 피격 액션
        Skeleton skeleton = _SkeletonAnimation.skeleton;

        yield return new WaitForSeconds(0.25f);

        // Freezes the animation state after the hit pose shows. This is a separate property from
        // the component timeScale set above.
        _SkeletonAnimation.state.TimeScale = 0.0f;

        float leftDeadColorTime = 0.5f; 
        while (leftDeadColorTime > 0.0f)
        {
            yield return null;
            leftDeadColorTime -= Time.deltaTime;
            // Takes red down by dt/0.5 and copies it to green and blue, so the body goes gray,
            // then black, over 0.5 s.
            skeleton.r = skeleton.g = skeleton.b = skeleton.r -= Time.deltaTime / 0.5f;
        }

        if (_sizeType == eMonsterSizeType.XL)
        {
            EffectObject effectObj = SBehaviourSingleton<EffectManager>.Inst.PlayEffect("dead_effect2", _DefaultSocket, false);
			// Moved under the battle root so the effect keeps playing after this object is
			// deactivated below.
			effectObj.transform.SetParent(SBehaviourSingleton<StageManager>.Inst._BattleRootNode);
        }
        else
        {
            EffectObject effectObj = SBehaviourSingleton<EffectManager>.Inst.PlayEffect("dead_effect", _DefaultSocket, false);
			effectObj.transform.SetParent(SBehaviourSingleton<StageManager>.Inst._BattleRootNode);
        }

        float leftTime = 0.5f;
        while (0.0f < leftTime)
        {
            yield return null;
            leftTime -= Time.deltaTime;
            // Alpha drops by dt/0.5, so a fully opaque body fades out in about 0.5 s.
            skeleton.a -= Time.deltaTime / 0.5f;
        }

        // Only deactivated here. The object is destroyed by Despawn.
        gameObject.SetActive(false);
    }
	
	private System.Collections.IEnumerator playSpawnCoroutine()
	{
        Skeleton skeleton = _SkeletonAnimation.skeleton;
        // Starts invisible. The first yield comes before the mesh is enabled, so the monster never
        // shows at full alpha for one frame.
        skeleton.a = 0f;

        while (skeleton.a < 1f)
        {
            yield return null;

            if (!_meshRenderer.enabled)
            {
                _meshRenderer.enabled = true;
            }

            // Rate of 2 per second, so the fade-in takes about 0.5 s, clamped at 1.
            skeleton.a += Time.deltaTime * 2;

            if (1f < skeleton.a)
            {
                skeleton.a = 1f;
            }
        }
	}

    private void initializePassiveModifier()
    {
        // The table passive is added only when its type is nonzero and its rate is positive.
        if (_dtMonster.PassiveModifierType != 0 && 0.0f < _dtMonster.PassiveModifierRate)
        {
            AddPassiveModifier(_dtMonster.PassiveModifierType, _dtMonster.PassiveModifierRate);
        }

        // Logs everything now in the passive list, not only the entry added above.
        for (int j = 0; j < _passiveModifierList.Count; j++)
        {
            Log.Debug(LogModule.PassiveSkill, "BattleMonster::initializePassiveModifier : Monster:{0} Passive:{1} , Rate:{2}",
                _dtMonster.MonsterName, _passiveModifierList[j].GetPassiveModifierType().ToString(),
                _passiveModifierList[j].GetRate());
        }
    }

    private void reserveNormalAttack(eNormalAttackType normalAttackType, List<BattleActor> targetList)
    {
        // A waiting DoubleAttack is never replaced, for example by a counter that arrives before
        // it plays.
        if (_reserveNormalAttackType == eNormalAttackType.DoubleAttack)
            return;
        _reserveNormalAttackType = normalAttackType;
        _reserveNormalAttackTargetList = targetList;
    }

    /// <summary>
    /// The wait is a random value between the configured min and max, scaled by (1 - DEX). Example:
    /// min 2, max 4 and DEX 0.25 give 1.5 to 3 s, and the opening wait gives 0.75 to 1.5 s. With
    /// DEX at or above 1 the timer is left as it was.
    /// </summary>
    private void resetAttackTime(bool initBattle)
    {
        if (1.0f <= DEX)
            return;
        float minAttackTime = Config.ATTACK_SPEED_MIN * (1.0f - DEX);
        float maxAttackTime = Config.ATTACK_SPEED_MAX * (1.0f - DEX);

        if (initBattle) // 전투 시작시 무작위 한쪽이 먼저 공격시작하도록.
        {
            minAttackTime = (Config.ATTACK_SPEED_MIN / 2) * (1.0f - DEX);
            maxAttackTime = (Config.ATTACK_SPEED_MAX / 2) * (1.0f - DEX);
        }

        _attackLeftTotalTime = UnityEngine.Random.Range(minAttackTime, maxAttackTime);
        _attackLeftTime = _attackLeftTotalTime;
    }

    /// <summary>
    /// Does nothing once dead or reserve-dead. Attacks start only in the Battle stage state, when
    /// not turned to Stone, and when no attack animation is running.
    /// </summary>
    public override void Tick(float deltaTime)
    {
        if (IsDead() == true || IsReserveDead() == true)
            return;

        base.Tick(deltaTime);

        if (eStageState.Battle == SBehaviourSingleton<StageManager>.Inst.GetStageState() &&
                false == IsModifierState(eModifierType.Stone) && 0 == _playSkillID)
        {
            if (eNormalAttackType.None != _reserveNormalAttackType)
            {
                // A reserved attack goes first, and the timer does not count down while one is
                // waiting.
                PlayMonsterNormalAttack(_reserveNormalAttackType);
                _reserveNormalAttackType = eNormalAttackType.None; // 예약한 기본 공격을 했다면 예약 목록 초기화
            }
            else
            {
                _attackLeftTime -= deltaTime;
                if (_attackLeftTime < 0.0f)
                {
                    // The timer is reset only when the attack animation ends. If no skill starts
                    // here, _playSkillID stays 0 and the call repeats every tick.
                    PlayMonsterSkill();
                }
            }
        }
    }

    /// <summary>
    /// Track 3 is the normal attack and track 4 the table skill. The first switch frees both. The
    /// second switch clears the same state again, rolls DoubleAttack after a plain normal attack,
    /// and rerolls the timer where it calls resetAttackTime, so the last roll wins.
    /// </summary>
    public void AnimationEndHandler(Spine.AnimationState state, int trackIndex)
    {
        switch (trackIndex)
        {
            case 3:
            case 4:
                {
                    _playSkillID = 0;
                    _applySkillModifier = false;
                    _playSkillSlotType = eSkillSlotType.None;
                    resetAttackTime(false);
                }
                break;
        }

        switch (trackIndex)
        {
            case 3:
                {
                    _playSkillID = 0;
                    _applySkillModifier = false;
                    _playSkillSlotType = eSkillSlotType.None;

                    switch (_playNormalAttackType)
                    {
                        case eNormalAttackType.None:
                            resetAttackTime(false);

                            if (true == CheckInvokePassiveModifier(ePassiveModifierType.DoubleAttack))
                            {
                                // DoubleAttack is reserved only if at least one target from the
                                // finished attack is still alive, and it reuses that same list.
                                for (int j = 0; j < _normalAttackTargetList.Count; j++)
                                {
                                    if (true == _normalAttackTargetList[j].IsDead())
                                        continue;

                                    Log.Debug(LogModule.PassiveSkill, "BattleMonster::AnimationEndHandler DoubleAttack Passive Invoke ");
                                    reserveNormalAttack(eNormalAttackType.DoubleAttack, _normalAttackTargetList);
                                    break;
                                }
                            }
                            break;
                        // Follow-up attacks do not chain into another DoubleAttack.
                        case eNormalAttackType.DoubleAttack:
                        case eNormalAttackType.Counter:
                            break;
                    }

                    _playNormalAttackType = eNormalAttackType.None;
                }
                break;

            case 4:
                {
                    _playSkillID = 0;
                    _applySkillModifier = false;
                    _playSkillSlotType = eSkillSlotType.None;
                    _playNormalAttackType = eNormalAttackType.None;
                    resetAttackTime(false);
                }
                break;
        }
    }

    /// <summary>
    /// Turns the "hit" event of the running animation into its effects. Track 3 damages the target
    /// list fixed at attack start. Track 4 recomputes targets at this moment and applies damage or
    /// heals by skill type, then casts modifiers once.
    /// </summary>
    public void AnimationEventHandler(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (trackIndex)
        {
            case 3:
                {
                    if (e.Data.Name == "hit") // 기본 공격
                    {
                        DTSkill dtSkill = DataManager.GetDTSkill(_playSkillID);
                        if (null == dtSkill)
                        {
                            Log.Error(LogModule.Monster, "BattleMonster::AnimationEventHandler Error : Invalid dtSkill Monster:{0} Skill:{1}", 
                                _dtMonster.ID, _playSkillID);
                            return;
                        }

                        if (0 < _normalAttackTargetList.Count)
                        {
                            // The Defend passive only redirects a single-target attack.
                            if (1 == _normalAttackTargetList.Count)
                            {
                                BattleUnit target = _normalAttackTargetList[0] as BattleUnit;
                                if (null != target)
                                {
                                    BattleUnit[] allyList = SBehaviourSingleton<StageManager>.Inst.GetBattleUnitList();
                                    for (int j = 0; j < allyList.Length; j++)
                                    {
                                        if (null == allyList[j])
                                            continue;
                                        if (allyList[j] == target)
                                            continue;
                                        // Checks the allies in list order. The first ally with
                                        // more HP than the target whose Defend passive triggers
                                        // takes the hit, and the swap stays in the list for a
                                        // later DoubleAttack.
                                        if (target.HP < allyList[j].HP && allyList[j].CheckInvokePassiveModifier(ePassiveModifierType.Defend))
                                        {
                                            _normalAttackTargetList[0] = allyList[j];
                                            SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel().PlayDefendAnim(j);
                                            break;
                                        }
                                    }
                                }
                            }

                            int totalDamage = 0;
                            for (int j = 0; j < _normalAttackTargetList.Count; j++)
                            {
                                if (true == _normalAttackTargetList[j].IsDead())
                                    continue;

                                if (null !=_AttackHitEffectRes)
                                {
                                    _normalAttackTargetList[j].PlayEffect(_AttackHitEffectRes);
                                }
                                DamageInfo damageInfo;

                                // Counter damage is scaled by the counter power percent. Other
                                // normal attacks use full damage.
                                if (_playNormalAttackType == eNormalAttackType.Counter)
                                {
                                    damageInfo = GetSkillDamageInfo(_normalAttackTargetList[j], 1, dtSkill, null, 
                                        Config.P_SKILL_EFFECT_COUNTER_POWER_PERCENT / 100.0f);
                                }
                                else
                                {
                                    damageInfo = GetSkillDamageInfo(_normalAttackTargetList[j], 1, dtSkill);
                                }

                                // Summed before OnDamage runs, so the total uses the computed
                                // damage even when a defender cancels or reflects it.
                                totalDamage += damageInfo.damage;
                                _normalAttackTargetList[j].OnDamage(damageInfo);
                            }

                            // 패시브 스킬 발동: 흡수
                            if (0 < totalDamage && true == CheckInvokePassiveModifier(ePassiveModifierType.Absorb))
                            {
                                // Absorb heals a percent of the total dealt. Example: 300 total at
                                // 20 percent heals 60.
                                float absorbsHeal = totalDamage * (Config.P_SKILL_EFFECT_ABSORB_POWER_PERCENT / 100.0f);

                                DamageInfo absorbsHealInfo;
                                absorbsHealInfo.damage = (int)absorbsHeal;
                                absorbsHealInfo.skillType = eSkillType.Heal;
                                absorbsHealInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                                absorbsHealInfo.isCritical = false;
                                absorbsHealInfo.isGuard = false;
                                absorbsHealInfo.comboResult = null;
                                absorbsHealInfo.attacker = null;
                                absorbsHealInfo.isSmite = false;
                                OnHeal(absorbsHealInfo);
                                Log.Debug(LogModule.PassiveSkill, "BattleMonster::AnimationEventHandler Absorb Passive Invoke Heal:{0}", 
                                    absorbsHealInfo.damage);
                            }
                        }
                    }
                }
                break;

            case 4:
                {
                    if (e.Data.Name == "hit") // 스킬 공격
                    {
                        DTSkill dtSkill = DataManager.GetDTSkill(_playSkillID);
                        if (null == dtSkill)
                        {
                            Log.Error(LogModule.Monster, "BattleMonster::AnimationEventHandler Error : Invalid dtSkill Monster:{0} Skill:{1}", 
                                _dtMonster.ID, _playSkillID);
                            return;
                        }

                        // Unlike normal attacks, skill targets are chosen at hit time, so the
                        // lineup at that moment decides who is hit.
                        List<BattleActor> targetList = GetTargetList(dtSkill);
                        if (true == targetList.Count > 0)
                        {
                            int totalDamage = 0;
                            for (int j = 0; j < targetList.Count; j++)
                            {
                                if (true == targetList[j].IsDead())
                                    continue;

                                DamageInfo damageInfo = GetSkillDamageInfo(targetList[j], 1, dtSkill);

                                switch (_playSkillSlotType)
                                {
                                    case eSkillSlotType.Slot1:
                                        {
                                            if (null != _Skill1AttackHitEffectRes)
                                            {
                                                targetList[j].PlayEffect(_Skill1AttackHitEffectRes);
                                            }
                                        }
                                        break;

                                    case eSkillSlotType.Slot2:
                                        {
                                            if (null != _Skill2AttackHitEffectRes)
                                            {
                                                targetList[j].PlayEffect(_Skill2AttackHitEffectRes);
                                            }
                                        }
                                        break;
                                }

                                // Damage is computed for every target. Heal skills pass the same
                                // value to OnHeal, and other skill types apply nothing here beyond
                                // the modifiers below.
                                switch (dtSkill.SkillType)
                                {
                                    case eSkillType.NormalAttack:
                                    case eSkillType.SkillAttack:
                                        {
                                            totalDamage += damageInfo.damage;
                                            targetList[j].OnDamage(damageInfo);
                                        }
                                        break;

                                    case eSkillType.Heal:
                                        {
                                            targetList[j].OnHeal(damageInfo);
                                        }
                                        break;
                                }
                            }

                            // 패시브 스킬 발동: 빨아들임
                            if (0 < totalDamage && true == CheckInvokePassiveModifier(ePassiveModifierType.Inhale))
                            {
                                // Same math as Absorb, using the inhale percent on skill damage.
                                float inhaleHeal = totalDamage * (Config.P_SKILL_EFFECT_INHALE_POWER_PERCENT / 100.0f);

                                DamageInfo inhaleHealInfo;
                                inhaleHealInfo.damage = (int)inhaleHeal;
                                inhaleHealInfo.skillType = eSkillType.Heal;
                                inhaleHealInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                                inhaleHealInfo.isCritical = false;
                                inhaleHealInfo.isGuard = false;
                                inhaleHealInfo.comboResult = null;
                                inhaleHealInfo.attacker = null;
                                inhaleHealInfo.isSmite = false;
                                OnHeal(inhaleHealInfo);
                                Log.Debug(LogModule.PassiveSkill, "BattleMonster::AnimationEventHandler Inhale Passive Invoke Heal:{0}", 
                                    inhaleHealInfo.damage);
                            }
                        }

                        // Runs even when no target was found, and only once per skill animation.
                        if (false == _applySkillModifier)
                        {
                            _applySkillModifier = true;
                            CastModifier(targetList, dtSkill, 1);
                        }
                    }	
                }
                break;
        }
    }

    /// <summary>
    /// Starts the default-skill attack on track 3. A plain attack picks fresh targets, while
    /// Counter and DoubleAttack use the list saved when they were reserved, and dead entries there
    /// are skipped at hit time.
    /// </summary>
    public void PlayMonsterNormalAttack(eNormalAttackType normalAttackType)
    {
        // If the default skill is missing from the table, nothing starts and _playSkillID stays 0.
        DTSkill dtSkill = DataManager.GetDTSkill(_dtMonster.DefaultSkillID);
        if (null == dtSkill)
        {
            return;
        }
        
        if (null != _AttackShootEffectRes)
        {
            PlayEffect(_AttackShootEffectRes, _AttackSocket);
        }

        _SkeletonAnimation.state.SetAnimation(3, "attack", false);
        _playSkillID = _dtMonster.DefaultSkillID;
        _playSkillSlotType = eSkillSlotType.Default;
        _playNormalAttackType = normalAttackType;
        _applySkillModifier = false;

        if (normalAttackType == eNormalAttackType.None)
        {
            _normalAttackTargetList = GetTargetList(dtSkill);
        }
        else
        {
            _normalAttackTargetList = _reserveNormalAttackTargetList;
        }
    }

    /// <summary>
    /// Starts a table skill on track 4. The slot's own animation is used if the skeleton has it,
    /// and "attack" otherwise. Any slot other than Slot1 or Slot2 returns before changing any
    /// state.
    /// </summary>
    public void PlayMonsterSkillAttack(eSkillSlotType skillSlotType, int skillID)
    {
        DTSkill dtSkill = DataManager.GetDTSkill(skillID);
        if (null == dtSkill)
        {
            return;
        }

        if (eSkillSlotType.Slot1 == skillSlotType)
        {
            if (null != _Skill1AttackShootEffectRes)
            {
                PlayEffect(_Skill1AttackShootEffectRes, _AttackSocket);
            }

            if (null == _SkeletonAnimation.skeletonDataAsset.GetSkeletonData(false).FindAnimation("skill1"))
            {
                _SkeletonAnimation.state.SetAnimation(4, "attack", false);
            }
            else
            {
                _SkeletonAnimation.state.SetAnimation(4, "skill1", false);
            }
        }
        else if (eSkillSlotType.Slot2 == skillSlotType)
        {
            if (null != _Skill2AttackShootEffectRes)
            {
                PlayEffect(_Skill2AttackShootEffectRes, _AttackSocket);
            }

            if (null == _SkeletonAnimation.skeletonDataAsset.GetSkeletonData(false).FindAnimation("skill2"))
            {
                _SkeletonAnimation.state.SetAnimation(4, "attack", false);
            }
            else
            {
                _SkeletonAnimation.state.SetAnimation(4, "skill2", false);
            }
        }
        else
        {
            return;
        }

        // State is set only after an animation has started, so the end handler for track 4 is what
        // clears it.
        _playSkillID = skillID;
        _playSkillSlotType = skillSlotType;
        _playNormalAttackType = eNormalAttackType.None;
        _applySkillModifier = false;

        UIEnemySkill uiEnemySkill = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/UIEnemySkill",
                SBehaviourSingleton<UIManager>.Inst.UI_Root).GetComponent<UIEnemySkill>();

        if (null != uiEnemySkill)
        {
            uiEnemySkill.ShowSkillName(dtSkill, _HPSocket.position);
        }
    }

    /// <summary>
    /// Picks the default attack, or a table skill when SkillID1 is set. The roll is 0 to 10000
    /// inclusive against percent*100. Example: 30 percent gives 3001 of 10001 values, about 30
    /// percent. With SkillID2 also set, a coin flip picks slot 2.
    /// </summary>
    public void PlayMonsterSkill()
    {
        int skillID = _dtMonster.DefaultSkillID;
        eSkillSlotType skillSlotType = eSkillSlotType.Default;

        if (0 < _dtMonster.SkillID1)
        {
            int skillPercent = Config.MONSTER_USE_SKILL_PERCENT * 100;
            int randAttackSkillType = UnityEngine.Random.Range(0, 10001);

            if (randAttackSkillType <= skillPercent)
            {
                skillSlotType = eSkillSlotType.Slot1;
                skillID = _dtMonster.SkillID1;

                if (0 < _dtMonster.SkillID2)
                {
                    int skillIndex = UnityEngine.Random.Range(0, 2);
                    if (skillIndex == 1)
                    {
                        skillSlotType = eSkillSlotType.Slot2;
                        skillID = _dtMonster.SkillID2;
                    }
                }
            }
        }

        // Checked before dispatch so that an invalid id is logged with its slot and id.
        DTSkill dtSkill = DataManager.GetDTSkill(skillID);	
        if (null == dtSkill)
        {
            Log.Error(LogModule.Monster, "BattleMonster::PlayMonsterSkill Error : Invalid Skill SkillSlot:{0} SkillID:{1}", 
                        skillSlotType.ToString(), skillID);

            return;
        }

        switch (skillSlotType)
        {
            case eSkillSlotType.Default:
                {
                    PlayMonsterNormalAttack(eNormalAttackType.None);
                }
                break;

            case eSkillSlotType.Slot1:
            case eSkillSlotType.Slot2:
                {
                    PlayMonsterSkillAttack(skillSlotType, skillID);
                }
                break;
        }

        Log.Debug(LogModule.Monster, "BattleMonster::playSkill SkillSlot:{0} SkillID:{1}", skillSlotType.ToString(), skillID);
    }

    /// <summary>
    /// The PlayEffect and PlayRepeatEffect overloads all fall back to the default socket when no
    /// socket is given.
    /// </summary>
    public override void PlayEffect(string effectPath, Transform socket = null, bool changeLayer = true)
    {
        if (null == socket)
        {
            SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectPath, _DefaultSocket, changeLayer);
        }
        else
        {
            SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectPath, socket, changeLayer);
        }
    }

    public override void PlayEffect(GameObject effectRes, Transform socket = null, bool changeLayer = true)
    {
        if (null == socket)
        {
            SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectRes, _DefaultSocket, changeLayer);
        }
        else
        {
            SBehaviourSingleton<EffectManager>.Inst.PlayEffect(effectRes, socket, changeLayer);
        }
    }

    public override EffectRepeatObject PlayRepeatEffect(string effectPath, Transform socket = null)
    {
        if (null == socket)
        {
            return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectPath, _DefaultSocket);
        }

        return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectPath, socket);
    }

    public override EffectRepeatObject PlayRepeatEffect(GameObject effectRes, Transform socket = null)
    {
        if (null == socket)
        {
            return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectRes, _DefaultSocket);
        }

        return SBehaviourSingleton<EffectManager>.Inst.PlayRepeatEffect(effectRes, socket);
    }

    private List<BattleActor> GetTargetList(DTSkill dtSkill)
    {
        List<BattleActor> targetList = new List<BattleActor>();
        targetList.Clear();

        BattleUnit[] battleUnitList = SBehaviourSingleton<StageManager>.Inst.GetBattleUnitListByPos();
        BattleMonster[] battleMonsterList = SBehaviourSingleton<StageManager>.Inst.GetBattleMonsterListByPos();

        // 혼란 : 일반 공격자신 혹은 아군 중 무작위 한명
        if (dtSkill.ID == _dtMonster.DefaultSkillID && IsModifierState(eModifierType.Confusion))
        {
            List<BattleActor> normalAttackTargetList = new List<BattleActor>();

            for (int j = 0; j < battleMonsterList.Length; j++)
            {
                if (null == battleMonsterList[j] || battleMonsterList[j].IsDead())
                    continue;
                normalAttackTargetList.Add(battleMonsterList[j]);
            }
            
            targetList.Add(normalAttackTargetList[UnityEngine.Random.Range(0, normalAttackTargetList.Count)]);
            return targetList;
        }

        switch (dtSkill.TargetType)
        {
            case eTargetType.Self:
                {
                    targetList.Add(this);
                }
                break;

            case eTargetType.Self_Row:
                {
                    for (int j = 0; j < battleMonsterList.Length; j++)
                    {
                        if (null != battleMonsterList[j] && false == battleMonsterList[j].IsDead() && (j % 4) == (_posIndex % 4))
                        {
                            targetList.Add(battleMonsterList[j]);
                        }
                    }
                }
                break;

            case eTargetType.Self_Line:
                {
                    for (int j = 0; j < battleMonsterList.Length; j++)
                    {
                        if (null != battleMonsterList[j] && false == battleMonsterList[j].IsDead() && (j / 4) == (_posIndex / 4))
                        {
                            targetList.Add(battleMonsterList[j]);
                        }
                    }
                }
                break;

            case eTargetType.Ally_All:
                {
                    for (int j = 0; j < battleMonsterList.Length; j++)
                    {
                        if (null != battleMonsterList[j] && false == battleMonsterList[j].IsDead())
                        {
                            targetList.Add(battleMonsterList[j]);
                        }
                    }
                }
                break;

            case eTargetType.Foe_One:
                {
                    int posIndex = _posIndex;
                    // An XL monster picks its lane from a random position on each call instead of
                    // its own.
                    if (eMonsterSizeType.XL == _sizeType)
                    {
                        posIndex = UnityEngine.Random.Range(0, StageManager.MAX_BATTLE_MONSTER_COUNT);
                    }

                    // Positions 0, 1, 4 and 5 prefer unit 0, then 1, 2 and 3. All other positions
                    // prefer 1, then 0, 3 and 2. Only the first living unit is taken.
                    if (0 == posIndex || 1 == posIndex || 4 == posIndex || 5 == posIndex)
                    {
                        if (null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                        {
                            targetList.Add(battleUnitList[0]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                        {
                            targetList.Add(battleUnitList[1]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                        {
                            targetList.Add(battleUnitList[2]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                        {
                            targetList.Add(battleUnitList[3]);
                        }
                    }
                    else
                    {
                        if (null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                        {
                            targetList.Add(battleUnitList[1]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                        {
                            targetList.Add(battleUnitList[0]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                        {
                            targetList.Add(battleUnitList[3]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                        {
                            targetList.Add(battleUnitList[2]);
                        }
                    }
                }
                break;
            case eTargetType.Foe_Range_One:
                {
                    int posIndex = _posIndex;
                    if (eMonsterSizeType.XL == _sizeType)
                    {
                        posIndex = UnityEngine.Random.Range(0, StageManager.MAX_BATTLE_MONSTER_COUNT);
                    }

                    // Same lanes as Foe_One but aimed at the back: 2, 3, 0, 1, or 3, 2, 1, 0.
                    if (0 == posIndex || 1 == posIndex || 4 == posIndex || 5 == posIndex)
                    {
                        if (null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                        {
                            targetList.Add(battleUnitList[2]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                        {
                            targetList.Add(battleUnitList[3]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                        {
                            targetList.Add(battleUnitList[0]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                        {
                            targetList.Add(battleUnitList[1]);
                        }
                    }
                    else
                    {
                        if (null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                        {
                            targetList.Add(battleUnitList[3]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                        {
                            targetList.Add(battleUnitList[2]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                        {
                            targetList.Add(battleUnitList[1]);
                        }
                        if (0 == targetList.Count && null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                        {
                            targetList.Add(battleUnitList[0]);
                        }
                    }
                }
                break;

            case eTargetType.Foe_Row:
                {
                    // Takes the living pair 0 and 2, or 1 and 3, by lane, and falls back to the
                    // other pair only if neither unit in the first pair is alive.
                    if (0 == _posIndex || 1 == _posIndex || 4 == _posIndex || 5 == _posIndex)
                    {
                        if (null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                        {
                            targetList.Add(battleUnitList[0]);
                        }
                        if (null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                        {
                            targetList.Add(battleUnitList[2]);
                        }

                        if (0 == targetList.Count)
                        {
                            if (null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                            {
                                targetList.Add(battleUnitList[1]);
                            }
                            if (null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                            {
                                targetList.Add(battleUnitList[3]);
                            }
                        }
                    }
                    else
                    {
                        if (null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                        {
                            targetList.Add(battleUnitList[1]);
                        }
                        if (null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                        {
                            targetList.Add(battleUnitList[3]);
                        }

                        if (0 == targetList.Count)
                        {
                            if (null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                            {
                                targetList.Add(battleUnitList[0]);
                            }
                            if (null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                            {
                                targetList.Add(battleUnitList[2]);
                            }
                        }
                    }
                }
                break;

            case eTargetType.Foe_Front:
                {
                    // Front is slots 0 and 1. Slots 2 and 3 are used only when both front units
                    // are dead.
                    if (null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                    {
                        targetList.Add(battleUnitList[0]);
                    }
                    if (null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                    {
                        targetList.Add(battleUnitList[1]);
                    }

                    if (0 == targetList.Count)
                    {
                        if (null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                        {
                            targetList.Add(battleUnitList[2]);
                        }
                        if (null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                        {
                            targetList.Add(battleUnitList[3]);
                        }
                    }
                }
                break;

            case eTargetType.Foe_Back:
                {
                    // The mirror of Foe_Front: slots 2 and 3 first, then 0 and 1.
                    if (null != battleUnitList[2] && false == battleUnitList[2].IsDead())
                    {
                        targetList.Add(battleUnitList[2]);
                    }
                    if (null != battleUnitList[3] && false == battleUnitList[3].IsDead())
                    {
                        targetList.Add(battleUnitList[3]);
                    }

                    if (0 == targetList.Count)
                    {
                        if (null != battleUnitList[0] && false == battleUnitList[0].IsDead())
                        {
                            targetList.Add(battleUnitList[0]);
                        }
                        if (null != battleUnitList[1] && false == battleUnitList[1].IsDead())
                        {
                            targetList.Add(battleUnitList[1]);
                        }
                    }
                }
                break;

            case eTargetType.Foe_All:
                {
                    for (int j = 0; j < battleUnitList.Length; j++)
                    {
                        if (null != battleUnitList[j] && false == battleUnitList[j].IsDead())
                        {
                            targetList.Add(battleUnitList[j]);
                        }
                    }
                }
                break;
        }

        return targetList;
    }

    /// <summary>
    /// Dead and reserve-dead monsters keep animating, so their death coroutines still finish.
    /// </summary>
    public void Pause()
    {
        if (false == IsDead() && false == IsReserveDead())
        {
            _SkeletonAnimation.timeScale = 0.0f;
        }
    }

    public void Resume()
    {
        UpdateState();
    }

    /// <summary>
    /// Destroys the UI-root HP bar and the parent node after the same delay.
    /// </summary>
    public void Despawn(float delayTime)
    {
        if (null != _uiEnemyHpBar)
        {
            Destroy(_uiEnemyHpBar.gameObject, delayTime);
        }

        Destroy(ParentNode, delayTime);
    }

    /// <summary>
    /// Needs the HP bar made in InitializeMonster, since it is not null-checked here.
    /// </summary>
    public void ShowPassiveInfo(ePassiveModifierType passiveType)
    {
        _uiEnemyHpBar.ShowPassiveInfo(passiveType);
    }

    public UIEnemyHpBar GetUIEnemyHpBar()
    {
        return _uiEnemyHpBar;
    }
}
