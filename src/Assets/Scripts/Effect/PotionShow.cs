/*
 * Runs a timed potion sequence for dungeon events. Initialize binds a dungeon event record and the
 * target actors. Play, run as a coroutine, then spends _PlayTime seconds spawning a UI effect
 * once, firing configured entries at their ApplyTime, and at the hit time healing each target by a
 * share of its maximum HP. Initialize has to succeed before Play, because the target loops and the
 * heal read the stored list and event data. The object destroys itself when the time runs out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary> 동적 이펙트 선언 처리 ( 물약)</summary>
public class PotionShow : MonoBehaviour
{
    public enum ePotionEffectTargetType
    {
        Target = 1,                /// < 타겟 누구의 위에 출력 >
        Area,                      /// < 지역에 출력 >
    }

    [System.Serializable]
    public class EffectInfo
    {
        public GameObject EffectRes = null;
        public float ApplyTime = 0.0f;
        public ePotionEffectTargetType PotionEffectTargetType = ePotionEffectTargetType.Target;
        public AudioClip SoundClip = null;
        [HideInInspector] public bool IsPlayed = false;
    }

    [System.Serializable]
    public class HitApplyInfo
    {
        public float ApplyTime;            /// 이펙트 적용 시간
        public GameObject EffectRes;       /// 이펙트 리소스
        public AudioClip SoundClip;        /// 효과음
        [HideInInspector] public bool IsApplyed = false;           /// 이펙트 적용 여부
    }

    /// 던전 이벤트 이펙트의 종류
    public EffectInfo[] _PotionEffectInfoList;      
    // 공격 처리 관련
    private List<BattleActor> _targetList;       /// 타겟 리스트
    public GameObject _UIEffectRes;   /// UI를 재생할 대상 프리팹
    public HitApplyInfo _HitApplyInfo;   /// 적중 이펙트 정보
    // 플레이 시간
    public float _PlayTime;             /// 플레이 시간
    // 이펙트 실행 유무
    private bool _isPlayedUIEffect = false;        /// UI 이펙트 실행 유무
    // 던전 이벤트
    private DTDungeonEvent _dtDungeonEvent;

    /// <summary> 초기 설정 ( ID부터 시작) </summary>
    public void Initialize(int dungeonEventDataId, List<BattleActor> targetList)
    {
        // A failed lookup leaves _dtDungeonEvent null and returns before the target list is
        // stored.
        _dtDungeonEvent = DataManager.GetDTDungeonEvent(dungeonEventDataId);
        if( _dtDungeonEvent == null)
        {
            // 에러 출력
            Log.Error(LogModule.Dungeon, "PotionShow::Initialize Error : Invalid DungeonEventDataID Name:{0} DataID:{1}", gameObject.name, dungeonEventDataId);
            return ;
        }

        // A non-positive play time is rejected after the event check, so both failures return
        // before the targets are stored.
        if ( _PlayTime <= 0f )
        {
            // 에러 출력
            Log.Error(LogModule.Dungeon, "PotionShow::Initialize Error : Invalid PlayTime Name:{0}", gameObject.name);
            return ;
        }

        // 타겟 리스트 정보 담기
        _targetList = targetList;
    }
    /// <summary> 초기 설정 ( 데이터부터 시작 ) </summary>
    public void Initialize(DTDungeonEvent dtDungeonEvent, List<BattleActor> targetList)
    {
        // Runs the same checks as the ID overload, for callers that already hold the event record.
        _dtDungeonEvent = dtDungeonEvent;
        if (_dtDungeonEvent == null)
        {
            // 에러 출력
            Log.Error(LogModule.Dungeon, "PotionShow::Initialize Error : Invalid DungeonEventDataID Name:{0} DataID:{1}", gameObject.name, "null");
            return;
        }

        if (_PlayTime <= 0f)
        {
            // 에러 출력
            Log.Error(LogModule.Dungeon, "PotionShow::Initialize Error : Invalid PlayTime Name:{0}", gameObject.name);
            return;
        }

        // 타겟 리스트 정보 담기
        _targetList = targetList;
    }

    /// <summary> 이펙트 재생 </summary>
    public IEnumerator Play()
    {

        float playTime = 0.0f;

        while (playTime < _PlayTime)
        {
            // UI 이펙트 재생
            if ((null != _UIEffectRes) && !_isPlayedUIEffect)
            {
                // 이벤트 출력
                GameObject effectNode = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, _UIEffectRes);

                // The UI prefab must carry EffectObject; if it does not, the instance is removed
                // and the coroutine ends at once, skipping the rest of the sequence and the final
                // Destroy.
                EffectObject effectCom = effectNode.GetComponent<EffectObject>();
                if (null == effectCom)
                {
                    Log.Error(LogModule.Dungeon, "PotionShow::Play Error : Invalid EffectObject Name:{0}", gameObject.name);
                    GameObject.Destroy(effectNode);
                    yield break;
                }

                // Enabling lets EffectObject.Start run, which times the UI instance's removal.
                effectCom.enabled = true;

                // 출력 완료 처리
                _isPlayedUIEffect = true;
            }

            // 포션 이펙트 재생처리
            if ( _PotionEffectInfoList != null && 0 < _PotionEffectInfoList.Length )
            {
                for ( int i = 0; i < _PotionEffectInfoList.Length; ++i )
                {
                    // 리소스 존재 체크
                    if ( null == _PotionEffectInfoList[i].EffectRes )
                        continue;
                    // 플레이 완료 체크
                    if( _PotionEffectInfoList[i].IsPlayed)
                        continue;
                    // 적용 시간 체크
                    if( playTime < _PotionEffectInfoList[i].ApplyTime )
                        continue;

                    // Entries fire as in EffectShow, once each on the first frame whose elapsed
                    // time reaches ApplyTime. Target plays on every stored target, and Area spawns
                    // at the battle root through EffectManager.
                    switch ( _PotionEffectInfoList[i].PotionEffectTargetType )
                    {
                        case ePotionEffectTargetType.Target:
                            for ( int k = 0; k < _targetList.Count; ++k )
                            {
                                _targetList[k].PlayEffect(_PotionEffectInfoList[i].EffectRes, null, true);
                            }
                            break;

                        case ePotionEffectTargetType.Area:
                            EffectObject effect = SBehaviourSingleton<EffectManager>.Inst.PlayEffect(_PotionEffectInfoList[i].EffectRes, SBehaviourSingleton<StageManager>.Inst._BattleRootNode.transform);
                            if (null == effect)
                            {
                                Log.Error(LogModule.Dungeon, "PotionShow::Play Error : Invalid EffectObject2 Name:{0}", gameObject.name);
                                // A failed area effect stops the whole sequence, including a hit
                                // and heal still pending.
                                yield break;
                            }

                            break;
                    }

                    // 사운드 시작 사운드 출력
                    if ( null != _PotionEffectInfoList[i].SoundClip )
                        SBehaviourSingleton<SoundManager>.Inst.PlaySound(_PotionEffectInfoList[i].SoundClip);

                    // 이펙트 출력 완료 처리
                    _PotionEffectInfoList[i].IsPlayed = true;
                }
            }

            // 적중 이펙트 재생
            if ( !_HitApplyInfo.IsApplyed && _HitApplyInfo.ApplyTime <= playTime )
            {
                // The hit runs once, on the first frame at or after its ApplyTime, and plays the
                // hit effect on each target before healing that target.
                for ( int k = 0; k < _targetList.Count; ++k )
                {
                    _targetList[k].PlayEffect(_HitApplyInfo.EffectRes, null, true);


                    // EffectValue is a fraction of maximum HP, and the heal is skipped when it is
                    // zero or negative.
                    if( 0 < _dtDungeonEvent.EffectValue )
                    {
                        // 대미지 인포 생성
                        DamageInfo damageInfo = new DamageInfo();
                        // 회복 양 설정 
                        damageInfo.damage = (int)(_targetList[k].HPMAX * _dtDungeonEvent.EffectValue);
                        // 속성 추가 보정치
                        if( _dtDungeonEvent.Attribute == _targetList[k].GetActorAttribute() )
                        {
                            // Example: HPMAX 1000 and EffectValue 0.25 give 250; on a matching
                            // attribute, 250 times Config.ATTRIBUTE_SKILL_HEAL_UP is added, so 50
                            // more if that value were 0.2. Each cast truncates toward zero.
                            damageInfo.damage += (int)(damageInfo.damage * Config.ATTRIBUTE_SKILL_HEAL_UP);
                        }
                        // The record is marked as a heal with no attacker, critical, guard, combo
                        // or smite, so OnHeal receives it without a source actor.
                        damageInfo.skillType = eSkillType.Heal;
                        damageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
                        damageInfo.isCritical = false;
                        damageInfo.isGuard = false;
                        damageInfo.comboResult = null;
                        damageInfo.attacker = null;
                        damageInfo.isSmite = false;

                        // 회복 적용
                        _targetList[k].OnHeal(damageInfo);
                    }
                }

                if (null != _HitApplyInfo.SoundClip)
                    SBehaviourSingleton<SoundManager>.Inst.PlaySound(_HitApplyInfo.SoundClip);

                // The flag is set after all targets and the sound are handled, so the hit and heal
                // never repeat on later frames.
                _HitApplyInfo.IsApplyed = true;
            }

            // 활성화 된 동안의 시간 처리
            playTime += Time.deltaTime;
            yield return null;
        }

        // Reached only when the full play time has elapsed; the yield break exits above skip this
        // line.
        Destroy(gameObject);
    }
}
