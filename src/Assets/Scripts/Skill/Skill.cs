/*
 * Plays skills in battle. A base type provides a no-op Play hook and a target-side check, and two
 * subclasses store Play's arguments in fields and start a coroutine that plays effects, applies
 * damage or healing and then invokes the caller's callback. SkillTarget runs a fixed sequence
 * separated by waits, while SkillTemplate steps frame by frame up to a configured play time.
 * SkillTemplate fires each configured effect, hit and camera shake once its apply time has passed.
 * Both read StageManager.Inst and its nodes during playback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// The base Play has an empty body, so a component of exactly this type does nothing and never
/// invokes the callback.
/// </summary>
public class Skill : MonoBehaviour
{
    /// <summary>
    /// Chooses where SkillTemplate places a SkillEffectInfo effect. Values start at 1, so a
    /// serialized 0 matches no member and takes the default branch, which plays nothing but still
    /// marks the entry as played.
    /// </summary>
    public enum eSkillEffectTargetType
    {
        TargetOne = 1,  //타겟당
        Area,           //타겟별 Area 배치
        TargetPierce,   //타겟에서 적 반대쪽
        TargetRow,      //타겟의 Row기준
    }

    public virtual void Play(BattleUnit ownerUnit, List<BattleActor> targetList, ref SkillParam skillParam, Action callBack) { }

    /// <summary>
    /// Reports whether a target type is hostile (true) or friendly (false); any other value is
    /// logged as an error and treated as friendly.
    /// </summary>
    public bool IsFoeTarget(eTargetType targetType)
    {
        switch (targetType)
        {
            case eTargetType.Foe_One:
            case eTargetType.Foe_Row:
            case eTargetType.Foe_Front:
            case eTargetType.Foe_Back:
            case eTargetType.Foe_All:
                return true;

            case eTargetType.Self:
            case eTargetType.Self_Row:
            case eTargetType.Self_Line:
            case eTargetType.Ally_All:
                return false;
            default:
                Log.Error(LogModule.Skill, "Skill:IsFoeTarget Error : Invalid TargetType:{0}", targetType.ToString());
                return false;
        }
    }
}

//전투 Detail
public class SkillTarget : Skill
{
    //res
    public GameObject _UIEffectRes;
    public GameObject _ShootEffectRes;      //발사 이펙트
    public GameObject _AreaEffectRes;       //없을 수 있음.
    public float _AreaEffectApplyTime = 0f;    //발사 이후에 날라가는 시간
    public GameObject _HitEffectRes;        //타격 Effect
    /// <summary>
    /// This wait runs after the area step whether or not a hit effect is set, so it also delays the
    /// callback.
    /// </summary>
    public float _HitEffectApplyTime;     //타격까지의 시간

    //play
    private BattleUnit _ownerUnit;
    /// <summary>
    /// This refers to the caller's list itself, so changes the caller makes to it during playback
    /// are seen by the coroutine.
    /// </summary>
    private List<BattleActor> _targetList;
    private DTSkillCard _dtSkillCard;
    private DTSkill _dtSkill;
    private Action _callBack;

    void Awake()
    {
    }

    void Start()
    {
    }

    #region Skill Play

    /// <summary>
    /// The arguments are stored in fields shared with the coroutine, so calling Play again before a
    /// run ends overwrites them mid-playback. The coroutine is started by name, so it can be
    /// stopped with StopCoroutine using that name.
    /// </summary>
    public override void Play(BattleUnit ownerUnit, List<BattleActor> targetList, ref SkillParam skillParam, Action callBack)
    {
        _ownerUnit = ownerUnit;
        _targetList = targetList;
        _dtSkillCard = skillParam.dtSkillCard;
        _dtSkill = skillParam.dtSkill;
        _callBack = callBack;

        StartCoroutine("playSkillEffect");
    }

    /// <summary>
    /// Sequence: cut-in, shoot, wait, area, wait, hit, 0.2 s delay, callback. For example, with a
    /// cut-in lifetime of 1.0, _AreaEffectApplyTime 0.5 and _HitEffectApplyTime 0.3, damage lands
    /// at about 1.8 s and the callback runs at about 2.0 s.
    /// </summary>
    IEnumerator playSkillEffect()
    {
        //0. Skill Cut in Play
        if (null != _UIEffectRes)
        {
            GameObject uiEffectObj = GameObjectHelper.AddChild(StageManager.Inst._BattleRootNode, _UIEffectRes);
            EffectObject uiEffectCom = uiEffectObj.GetComponent<EffectObject>();
            // A cut-in prefab without an EffectObject is destroyed and the coroutine ends here, so
            // the callback is not invoked.
            if (null == uiEffectCom)
            {
                Log.Error(LogModule.Skill, "SkillTarget::playSkillEffect Error : Invalid EffectObject Name:{0}", gameObject.name);
                Destroy(uiEffectObj);
                yield break;
            }
            uiEffectCom.enabled = true;

            #region Skill Cut-In Card Set
            CutInCard cutInCard = uiEffectObj.GetComponent<CutInCard>();
            if (null != cutInCard)
            {
                cutInCard.SetCard(_dtSkillCard);
            }
            #endregion

            // The coroutine waits out the cut-in's lifetime before any shoot effect starts.
            yield return new WaitForSeconds(uiEffectCom._LifeTime);
        }

        // 0.1 Shoot
        if (null != _ShootEffectRes)
        {
            for (int i = 0; i < _targetList.Count; i++)
            {
                // Only BattleMonster targets get shoot effects; other actors in the list are
                // skipped, and all monsters start the effect in the same frame.
                BattleMonster monster = _targetList[i] as BattleMonster;
                if (null == monster)
                {
                    continue;
                }

                monster.PlayEffect(_ShootEffectRes);
            }
        }
        //1. shoot ~ area 이동 시간
        yield return new WaitForSeconds(_AreaEffectApplyTime);

        //1.5 Area Effect Play
        if (null != _AreaEffectRes)
        {
            // The area effect is spawned once under the battle root node, not once per target.
            EffectObject uiEffectCom = EffectManager.Inst.PlayEffect(_AreaEffectRes, StageManager.Inst._BattleRootNode, false);
            if (null == uiEffectCom)
            {
                Log.Error(LogModule.Skill, "SkillTarget::playSkillEffect Error : Invalid EffectObject2 Name:{0}", gameObject.name);
                yield break;
            }
            uiEffectCom.enabled = true;
        }


        // 2. Hit Effect ~ 등장 이동 시간
        yield return new WaitForSeconds(_HitEffectApplyTime);

        // The skill animation plays once, before the per-target loop; with no hit effect set, no
        // animation plays and no damage is dealt.
        if (null != _HitEffectRes)
        {
            // 2.0 Attack or Heal Action
            _ownerUnit.PlaySkillAnim();

            for (int i = 0; i < _targetList.Count;i++)
            {
                BattleMonster monster = _targetList[i] as BattleMonster;
                if (null == monster)
                {
                    continue;
                }
                //2.1 Hit Effect
                monster.PlayEffect(_HitEffectRes);

                //2.2 Damage Text
                DamageInfo damageInfo = _ownerUnit.GetSkillDamageInfo(monster, 1, _dtSkill);

                // The damage info applied here is built with a level argument of 1 and no combo
                // result, unlike SkillTemplate, which passes the level from SkillParam.
                monster.OnDamage(damageInfo);
            }
        }
        
        //3. 딜레이
        yield return new WaitForSeconds(0.2f);

        //4. 스킬 완료
        if (null != _callBack)
        {
            _callBack();
        }
    }

    #endregion

}

//전투 Template
public class SkillTemplate : Skill
{
    /// <summary>
    /// One timed visual effect. IsPlayed is set when the effect fires, and Play does not reset it,
    /// so on a given component each entry fires only during the first playback.
    /// </summary>
    [Serializable]
    public class SkillEffectInfo
    {
        public GameObject EffectRes;
        public float ApplyTime;
        public eSkillEffectTargetType SkillEffectTargetType;
        public AudioClip SoundClip;

        [HideInInspector]
        public bool IsPlayed;

        public SkillEffectInfo()
        {
            EffectRes = null;
            ApplyTime = 0f;
            SkillEffectTargetType = eSkillEffectTargetType.TargetOne;
            SoundClip = null;
            IsPlayed = false;
        }
    };

    /// <summary>
    /// One damage moment: when its time is reached, every target gets the effect and a damage or
    /// heal application, and the last entry in the array also casts modifiers.
    /// </summary>
    [Serializable]
    public class HitApplyInfo
    {
        public float ApplyTime;
        public GameObject EffectRes;
        public AudioClip SoundClip;

        [HideInInspector]
        public bool IsApplyed;

        public HitApplyInfo()
        {
            ApplyTime = 0f;
            EffectRes = null;
            SoundClip = null;
            IsApplyed = false;
        }
    };

    /// <summary>
    /// A timed shake; ShakeAmount and Duration are passed to PlayCameraShake in that order.
    /// </summary>
    [Serializable]
    public class CameraShakeInfo
    {
        public float ApplyTime;
        public float Duration;
        public float ShakeAmount;

        [HideInInspector]
        public bool IsApplyed;

        public CameraShakeInfo()
        {
            ApplyTime = 0f;
            Duration = 0f;
            ShakeAmount = 0f;
        }
    };

    //res
    public GameObject _UIEffectRes;

    public SkillEffectInfo[] _SkillEffectInfoList;
    public HitApplyInfo[] _HitApplyInfoList;
    public CameraShakeInfo[] _CameraShakeInfoList;

    /// <summary>
    /// Total seconds the frame loop runs. An entry whose ApplyTime is at or beyond this value never
    /// fires, because the loop ends first.
    /// </summary>
    public float _SkillPlayTime;

    //play
    private bool _isPlayedUIEffect;
    private BattleUnit _ownerUnit;
    private List<BattleActor> _targetList;
    private DTSkillCard _dtSkillCard;

    //Combo 
    private ComboResult _comboResult;

    //성장
    private DTSkill _dtSkill;
    /// <summary>
    /// Passed to both damage calculation and modifier casting.
    /// </summary>
    private int _skillLevel;
    
    private Action _callBack;

    #region Skill Play

    public override void Play(BattleUnit ownerUnit, List<BattleActor> targetList, ref SkillParam skillParam, Action callBack)
    {
        _ownerUnit = ownerUnit;
        _targetList = targetList;
        _dtSkillCard = skillParam.dtSkillCard;
        _dtSkill = skillParam.dtSkill;
        _skillLevel = skillParam.skillLevel;
        _comboResult = skillParam.comboResult;
        _callBack = callBack;

        // 스킬 완료 시간이 0이하이면 내부 처리가 완료 되지 않는다
        if (_SkillPlayTime <= 0f)
        {
            Log.Error(LogModule.Skill, "SkillTemplate::Play Error : Invalid SkillPlayTime Name:{0}", gameObject.name);
            return;
        }

        StartCoroutine("playSkillEffect");
    }

    /// <summary>
    /// Each frame checks every timed entry against the elapsed time and fires those that are due
    /// and not yet marked. playTime advances only after the checks, so entries with ApplyTime 0
    /// fire in the first frame.
    /// </summary>
    IEnumerator playSkillEffect()
    {
        //스킬 발동 시 액션 처리 플레그
        bool playSkillAnim = false;
        float playSkillAnimTime = 0f;

        // 스킬 콤보 체크
        if (_comboResult != null && null != StageManager.Inst.GetUIBattlePanel())
        {
            StageManager.Inst.GetUIBattlePanel()._UISkillCombo.ShowSkillCombo(_comboResult);
        }

        float playTime = 0f;
        // Elapsed time is summed from Time.deltaTime; at 60 fps a _SkillPlayTime of 1.5 gives
        // about 90 frames. One long frame can make several entries fire together.
        while (playTime < _SkillPlayTime)
        {
            #region CutIn Effect

            //1. Skill Cut in Play
            if (null != _UIEffectRes && false == _isPlayedUIEffect)
            {
                GameObject uiEffectObj = GameObjectHelper.AddChild(StageManager.Inst._BattleRootNode, _UIEffectRes);
                EffectObject uiEffectCom = uiEffectObj.GetComponent<EffectObject>();
                if (null == uiEffectCom)
                {
                    Log.Error(LogModule.Skill, "SkillTemplate::playSkillEffect Error : Invalid EffectObject Name:{0}", gameObject.name);
                    Destroy(uiEffectObj);
                    yield break;
                }
                uiEffectCom.enabled = true;
                // The owner's animation is held back until this lifetime has elapsed. If the
                // cut-in spawns at playTime 0 with a lifetime of 0.8, the animation starts in the
                // first frame where playTime reaches 0.8.
                playSkillAnimTime = uiEffectCom._LifeTime;

                #region Skill Cut-In Card Set
                CutInCard cutInCard = uiEffectObj.GetComponent<CutInCard>();
                if (null != cutInCard)
                {
                    cutInCard.SetCard(_dtSkillCard);
                }
                #endregion

                // This flag is not reset by Play either, so later playbacks on this component skip
                // the cut-in and start the animation at once.
                _isPlayedUIEffect = true;
            }
            #endregion

            #region Unit Action
            // Runs once per playback; with no cut-in, playSkillAnimTime stays 0 and the animation
            // starts in the first frame.
            if (false == playSkillAnim && playSkillAnimTime <= playTime)
            {
                playSkillAnim = true;
                _ownerUnit.PlaySkillAnim();
            }
            #endregion

            #region Skill Effect 관련
            if (null != _SkillEffectInfoList && 0 < _SkillEffectInfoList.Length)
            {
                for (int i = 0; i < _SkillEffectInfoList.Length; i++)
                {
                    // Entries without a prefab are never marked; they are simply skipped again
                    // each frame.
                    if (null == _SkillEffectInfoList[i].EffectRes)
                    {
                        continue;
                    }

                    if (true == _SkillEffectInfoList[i].IsPlayed)
                    {
                        continue;
                    }

                    if (playTime < _SkillEffectInfoList[i].ApplyTime)
                    {
                        continue;
                    }

                    switch (_SkillEffectInfoList[i].SkillEffectTargetType)
                    {
                        case eSkillEffectTargetType.TargetOne:
                            {
                                // Plays the effect on every target, whatever its actor type.
                                for (int ii = 0; ii < _targetList.Count; ii++)
                                {
                                    _targetList[ii].PlayEffect(_SkillEffectInfoList[i].EffectRes);
                                }
                            }
                            break;

                        case eSkillEffectTargetType.Area:
                            {
                                // Spawned under the stage's skill-area node rather than on any
                                // target.
                                EffectObject uiEffectCom = EffectManager.Inst.PlayEffect(_SkillEffectInfoList[i].EffectRes, StageManager.Inst._SkillAreaNode, false);
                                if (null == uiEffectCom)
                                {
                                    Log.Error(LogModule.Skill, "SkillTemplate::playSkillEffect Error : Invalid EffectObject2 Name:{0}", gameObject.name);
                                    yield break;
                                }
                            }
                            break;

                        case eSkillEffectTargetType.TargetPierce:
                            {
                                // Only the first target is used, and only if it is a
                                // BattleMonster; otherwise nothing is spawned, but the entry is
                                // still marked as played after the switch.
                                if (null == _targetList || _targetList.Count <= 0)
                                {
                                    break;
                                }

                                BattleMonster monster = _targetList[0] as BattleMonster;
                                if (null == monster)
                                {
                                    break;
                                }

                                EffectObject uiEffectCom = EffectManager.Inst.PlayEffect(_SkillEffectInfoList[i].EffectRes, StageManager.Inst._BattleRootNode, false);
                                if (null == uiEffectCom)
                                {
                                    Log.Error(LogModule.Skill, "SkillTemplate::playSkillEffect Error : Invalid EffectObject3 Name:{0}", gameObject.name);
                                    yield break;
                                }

                                // The effect starts at the projectile start point for the
                                // monster's slot and is turned about Z to face the monster's
                                // default spawn position. The angle is atan(dx/dy): with dx 1 and
                                // dy 1 that is 45 degrees, applied as -45.
                                uiEffectCom.transform.position = StageManager.Inst.GetProjectileStartPos(monster.GetPosIndex());

                                Vector3 targetPos = StageManager.Inst.GetMonsterDefaultSpawnPos(monster.GetPosIndex());
                                float radian = Mathf.Atan((targetPos.x - uiEffectCom.transform.position.x) / (targetPos.y - uiEffectCom.transform.position.y));
                                uiEffectCom.transform.localRotation = Quaternion.Euler(0, 0, -radian * Mathf.Rad2Deg);
                            }
                            break;

                        case eSkillEffectTargetType.TargetRow:
                            {
                                if (null == _targetList || _targetList.Count <= 0)
                                {
                                    break;
                                }

                                BattleMonster monster = _targetList[0] as BattleMonster;
                                if (null == monster)
                                {
                                    break;
                                }
                                EffectObject uiEffectCom = EffectManager.Inst.PlayEffect(_SkillEffectInfoList[i].EffectRes, StageManager.Inst._BattleRootNode, false);
                                if (null == uiEffectCom)
                                {
                                    Log.Error(LogModule.Skill, "SkillTemplate::playSkillEffect Error : Invalid EffectObject4 Name:{0}", gameObject.name);
                                    yield break;
                                }

                                // Keeps the effect's spawned x and z and moves only its y to the
                                // first target's height, which lines it up with that monster's
                                // row.
                                Vector3 pos = uiEffectCom.transform.position;
                                pos.y = monster.transform.position.y;
                                uiEffectCom.transform.position = pos;
                            }
                            break;

                        default:
                            break;
                    }

                    // Marked here for every case of the switch, including the branches that
                    // spawned nothing.
                    _SkillEffectInfoList[i].IsPlayed = true;
                }
            }
            #endregion

            //2. Hit Effect
            #region Skill Hit
            if (null != _HitApplyInfoList && 0 < _HitApplyInfoList.Length)
            {
                for (int i = 0; i < _HitApplyInfoList.Length; i++)
                {
                    if (true == _HitApplyInfoList[i].IsApplyed)
                    {
                        continue;
                    }

                    if (playTime < _HitApplyInfoList[i].ApplyTime)
                    {
                        continue;
                    }

                    // Sums the damage dealt to all targets by this hit entry alone; the Inhale
                    // heal below uses it.
                    int totalDamage = 0;
                    for (int ii = 0; ii < _targetList.Count; ii++)
                    {
                        _targetList[ii].PlayEffect(_HitApplyInfoList[i].EffectRes);

                        // Skill types other than the three listed get the hit effect but no damage
                        // or heal.
                        switch (_dtSkill.SkillType)
                        {
                            case eSkillType.NormalAttack:
                            case eSkillType.SkillAttack:
                                {
                                    DamageInfo damageInfo = _ownerUnit.GetSkillDamageInfo(_targetList[ii], _skillLevel, _dtSkill, _comboResult);

                                    _targetList[ii].OnDamage(damageInfo);
                                    totalDamage += damageInfo.damage;
                                }
                                break;

                            case eSkillType.Heal:
                                {
                                    DamageInfo damageInfo = _ownerUnit.GetSkillDamageInfo(_targetList[ii], _skillLevel, _dtSkill, _comboResult);
                                    _targetList[ii].OnHeal(damageInfo);
                                }
                                break;
                        }
                    }

                    //Passive - 흡혈 : 스킬 총 피해량의 N% 회복
                    if (0 < totalDamage && eSkillType.SkillAttack == _dtSkill.SkillType && true == _ownerUnit.CheckInvokePassiveModifier(ePassiveModifierType.Inhale))
                    {
                        // Only a SkillAttack hit that dealt damage qualifies, and only when the
                        // owner's Inhale check passes. The heal is a percentage of the hit's
                        // total, truncated to int: 250 damage at a setting of 10 gives 25.
                        float healValue = totalDamage * (Config.P_SKILL_EFFECT_INHALE_POWER_PERCENT / 100f);
                        // Every field of this struct local is assigned before it is passed on, as
                        // C# requires for a struct declared without an initializer.
                        DamageInfo healDamageInfo;
                        healDamageInfo.damage = (int)healValue;
                        healDamageInfo.skillType = eSkillType.Heal;
                        healDamageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                        healDamageInfo.isCritical = false;
                        healDamageInfo.isGuard = false;
                        healDamageInfo.comboResult = null;
                        healDamageInfo.attacker = null;
                        healDamageInfo.isSmite = false;
                        _ownerUnit.OnHeal(healDamageInfo);
                        Log.Debug(LogModule.PassiveSkill, "SkillTemplate::playSkillEffect Inhale Passive Invoke Heal:{0}", healDamageInfo.damage);
                    }

                    // Modifiers are cast once, on the last entry by array index. This happens when
                    // that entry's time passes, even if earlier entries with larger ApplyTime have
                    // not fired yet.
                    if (i == (_HitApplyInfoList.Length - 1))
                    {
                        _ownerUnit.CastModifier(_targetList, _dtSkill, _skillLevel, _comboResult);
                    }

                    _HitApplyInfoList[i].IsApplyed = true;
                }
            }
            #endregion

            #region Camera Shake Effect
            if (null != _CameraShakeInfoList && 0 < _CameraShakeInfoList.Length)
            {
                for (int i = 0; i < _CameraShakeInfoList.Length; i++)
                {
                    if (true == _CameraShakeInfoList[i].IsApplyed)
                    {
                        continue;
                    }

                    if (playTime < _CameraShakeInfoList[i].ApplyTime)
                    {
                        continue;
                    }

                    // The shake is marked before the null check, so a shake that falls due while
                    // StageManager.Inst is null is dropped, not retried.
                    _CameraShakeInfoList[i].IsApplyed = true;
                    if (null != StageManager.Inst)
                    {
                        StageManager.Inst.PlayCameraShake(_CameraShakeInfoList[i].ShakeAmount, _CameraShakeInfoList[i].Duration);
                    }
                }
            }
            #endregion

            // Time is added after all checks, and the coroutine then resumes on the next frame.
            playTime += Time.deltaTime;
            yield return null;
        }

        // 스킬 완료    
        if (null != _callBack)
        {
            // The callback runs before the combo UI is hidden and before StopSkillAnim is called.
            _callBack();
        }

        // 스킬 콤보 체크
        if (_comboResult != null && null != StageManager.Inst.GetUIBattlePanel())
        {
            StageManager.Inst.GetUIBattlePanel()._UISkillCombo.HideSkillCombo();
        }

        //예외처리
        _ownerUnit.StopSkillAnim();
    }

    #endregion
}
