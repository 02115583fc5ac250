/*
 * Runs a timed trap presentation as a coroutine and applies its hit to a list of battle actors.
 * Initialize must run first to load the dungeon event record, store the hidden and defend flags
 * and keep the targets. Play then advances a clock by frame time, firing the UI effect once, each
 * trap effect once its ApplyTime is reached, and the single hit once its ApplyTime is reached. The
 * hit's damage and status modifier both depend on the two flags, and the object destroys itself
 * when the clock reaches _PlayTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrapShow : MonoBehaviour
{
    /// <summary>
    /// Chooses where a trap effect appears: Target plays it on each target actor, Area spawns one
    /// instance under the battle root node.
    /// </summary>
    public enum eTrapEffectTargetType
    {
        Target = 1,
        Area,
    }

    [System.Serializable]
    public class EffectInfo
    {
        public GameObject EffectRes = null;
        /// <summary>
        /// Seconds after Play starts; the entry fires on the first frame whose accumulated time
        /// reaches or passes this value.
        /// </summary>
        public float ApplyTime = 0f;
        public eTrapEffectTargetType TrapEffectTargetType = eTrapEffectTargetType.Target;
        public AudioClip SoundClip = null;

        /// <summary>
        /// Set by Play once the entry fires so it fires only once; nothing in this class resets it.
        /// </summary>
        [HideInInspector] public bool IsPlayed = false;
    }

    [System.Serializable]
    public class HitApplyInfo
    {
        public float ApplyTime = 0f;
        public GameObject EffectRes = null;
        public AudioClip SoundClip = null;

        [HideInInspector] public bool IsApplyed = false;
    }

    public GameObject _UIEffectRes = null;
    public EffectInfo[] _TrapEffectInfoList = null;
    public HitApplyInfo _HitApplyInfo = null;
    /// <summary>
    /// Total run time of Play in seconds; Initialize treats zero or less as invalid.
    /// </summary>
    public float _PlayTime = 0f;

    private bool _isPlayedUIEffect = false;
    /// <summary>
    /// Receives target effects, hit effects, damage and modifiers; held by reference and assigned
    /// only when Initialize passes its checks.
    /// </summary>
    private List<BattleActor> _targetList = null;

    private DTDungeonEvent _dtDungeonEvent = null;
    private bool _isHiddenTrap = false;
    private bool _isDefendTrap = false;

    /// <summary>
    /// The flags are stored even when a check fails, but the target list is stored only after both
    /// the record and _PlayTime checks pass.
    /// </summary>
    public void Initialize(int dungeonEventDataId, List<BattleActor> targetList, bool isHiddenTrap, bool isDefendTrap)
    {
        _dtDungeonEvent = DataManager.GetDTDungeonEvent(dungeonEventDataId);
        _isHiddenTrap = isHiddenTrap;
        _isDefendTrap = isDefendTrap;
        if (null == _dtDungeonEvent)
        {
            Log.Error(LogModule.Dungeon, "TrapShow::Initialize Error : Invalid DungeonEventDataID Name:{0} DataID:{1}", gameObject.name, dungeonEventDataId);
            return;
        }

        if (_PlayTime <= 0f)
        {
            Log.Error(LogModule.Dungeon, "TrapShow::Initialize Error : Invalid PlayTime Name:{0}", gameObject.name);
            return;
        }

        _targetList = targetList;
    }

    public void Initialize(DTDungeonEvent dtDungeonEvent, List<BattleActor> targetList, bool isHiddenTrap, bool isDefendTrap)
    {
        _dtDungeonEvent = dtDungeonEvent;
        _isHiddenTrap = isHiddenTrap;
        _isDefendTrap = isDefendTrap;
        if (null == _dtDungeonEvent)
        {
            Log.Error(LogModule.Dungeon, "TrapShow::Initialize Error : Invalid DungeonEvent Name:{0}", gameObject.name);
            return;
        }

        if (_PlayTime <= 0f)
        {
            Log.Error(LogModule.Dungeon, "TrapShow::Initialize Error : Invalid PlayTime Name:{0}", gameObject.name);
            return;
        }

        _targetList = targetList;
    }

    public IEnumerator Play()
    {
        // The first pass sees 0, so entries with ApplyTime 0 fire on the first frame.
        float playTime = 0f;
        while (playTime < _PlayTime)
        {
            #region UIEffect

            // If the prefab lacks an EffectObject, the spawned copy is destroyed and the coroutine
            // ends without reaching the Destroy at the bottom.
            if (null != _UIEffectRes && _isPlayedUIEffect == false)
            {
                GameObject uiEffectObj = GameObjectHelper.AddChild(StageManager.Inst._BattleRootNode, _UIEffectRes);
                EffectObject uiEffectCom = uiEffectObj.GetComponent<EffectObject>();
                if (null == uiEffectCom)
                {
                    Log.Error(LogModule.Dungeon, "TrapShow::Play Error : Invalid EffectObject Name:{0}", gameObject.name);
                    Destroy(uiEffectObj);
                    yield break;
                }

                _isPlayedUIEffect = true;
            }

            #endregion 

            #region TrapEffect

            if (null != _TrapEffectInfoList && 0 < _TrapEffectInfoList.Length)
            {
                var length = _TrapEffectInfoList.Length;
                for (int i = 0; i < length; i++)
                {
                    if (null == _TrapEffectInfoList[i].EffectRes)
                        continue;

                    if (_TrapEffectInfoList[i].IsPlayed)
                        continue;

                    // Entries not yet due are rechecked next frame; one with ApplyTime 0.5 fires
                    // on the first frame where playTime reaches 0.5, and one beyond _PlayTime may
                    // never fire.
                    if (playTime < _TrapEffectInfoList[i].ApplyTime)
                        continue;

                    switch (_TrapEffectInfoList[i].TrapEffectTargetType)
                    {
                        case eTrapEffectTargetType.Target:
                            var targetLength = _targetList.Count;
                            for (int targetIndex = 0; targetIndex < targetLength; targetIndex++)
                            {
                                _targetList[targetIndex].PlayEffect(_TrapEffectInfoList[i].EffectRes);
                            }
                            break;

                        case eTrapEffectTargetType.Area:
                            // A null result ends the coroutine here.
                            EffectObject uiEffectCom = SBehaviourSingleton<EffectManager>.Inst.PlayEffect(
                                _TrapEffectInfoList[i].EffectRes,
                                StageManager.Inst._BattleRootNode,
                                false
                                );
                            if (null == uiEffectCom)
                            {
                                Log.Error(LogModule.Dungeon, "TrapShow::Play Error : Invalid EffectObject2 Name:{0}", gameObject.name);
                                yield break;
                            }
                            break;
                    }

                    if (null != _TrapEffectInfoList[i].SoundClip)
                    {
                        SoundManager.Inst.PlaySound(_TrapEffectInfoList[i].SoundClip);
                    }

                    _TrapEffectInfoList[i].IsPlayed = true;
                }
            }

            #endregion

            #region HitApply

            if (false == _HitApplyInfo.IsApplyed
                && _HitApplyInfo.ApplyTime <= playTime)
            {
                _HitApplyInfo.IsApplyed = true;

                // A visible, defended trap applies nothing: continue restarts the loop in the same
                // frame without advancing playTime, and since IsApplyed is already set the next
                // pass goes straight to the frame advance; the hit sound is skipped too.
                if(false == _isHiddenTrap && true == _isDefendTrap)
                {
                    continue;
                }

                var targetLength = _targetList.Count;
                for (int targetIndex = 0; targetIndex < targetLength; targetIndex++)
                {
                    _targetList[targetIndex].PlayEffect(_HitApplyInfo.EffectRes);

                    // Damage is a share of maximum HP. With HPMAX 1000 and EffectValue 0.2 the
                    // base is 200; a visible undefended trap halves it to 100, a hidden undefended
                    // trap deals 200, a hidden defended one 100; the int cast truncates fractions.
                    if(0f < _dtDungeonEvent.EffectValue)
                    {
                        float damage = _targetList[targetIndex].HPMAX * _dtDungeonEvent.EffectValue;

                        if (false == _isHiddenTrap)
                        {
                            damage *= 0.5f;
                            if (true == _isDefendTrap)
                            {
                                damage = 0f;
                            }
                        }
                        else
                        {
                            if(true == _isDefendTrap)
                            {
                                damage *= 0.5f;
                            }
                        }

                        DamageInfo damageInfo = new DamageInfo();
                        damageInfo.damage = (int)damage;
                        damageInfo.skillType = eSkillType.SkillAttack;
                        damageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                        damageInfo.isCritical = false;
                        damageInfo.isGuard = false;
                        damageInfo.comboResult = null;
                        damageInfo.attacker = null;
                        damageInfo.isSmite = false;
                        _targetList[targetIndex].OnDamage(damageInfo);
                    }

                    // The hit effect and damage above still apply; only the modifier step is
                    // skipped.
                    if (eModifierType.None == _dtDungeonEvent.ModifierType)
                        continue;

                    // Any modifier type outside these five is logged and skipped for this target.
                    if(_dtDungeonEvent.ModifierType != eModifierType.Burn
                        && _dtDungeonEvent.ModifierType != eModifierType.Bleed
                        && _dtDungeonEvent.ModifierType != eModifierType.Confusion
                        && _dtDungeonEvent.ModifierType != eModifierType.Stone
                        && _dtDungeonEvent.ModifierType != eModifierType.Freeze)
                    {
                        Log.Error(LogModule.Dungeon, "TrapShow::Play Error : Invalid ModifierType DungeonEventDataID:{0}", _dtDungeonEvent.ID);
                        continue;
                    }

                    // Only a hidden trap that was not defended adds a modifier.
                    if (true == _isHiddenTrap && false == _isDefendTrap)
                    {
                        // The int Range returns 0 to 99 and the modifier applies when the roll is
                        // at most applyPercent; ModifierApplyPercent 0.3 gives 30, so rolls 0 to
                        // 30 apply, 31 of 100 outcomes.
                        var applyRanValue = UnityEngine.Random.Range(0, 100);
                        var applyPercent = _dtDungeonEvent.ModifierApplyPercent * 100f;
                        if (applyPercent < applyRanValue)
                            continue;

                        var addModifier = Modifier.CreateModifierByTrap(
                        _targetList[targetIndex],
                        _dtDungeonEvent.ModifierType,
                        _dtDungeonEvent.ModifierLifeTime,
                        1
                        );
                        addModifier.InitializeModifier();
                        _targetList[targetIndex].ApplyModifier(addModifier);
                    }                     
                }

                // Plays once per hit, after all targets are handled.
                if (null != _HitApplyInfo.SoundClip)
                {
                    SoundManager.Inst.PlaySound(_HitApplyInfo.SoundClip);
                }
            }

            #endregion

            playTime +=Time.deltaTime;
            yield return null;
        }

        // Reached only after the clock passes _PlayTime; the yield breaks above end Play without
        // destroying the object.
        Destroy(gameObject);
    }
}
