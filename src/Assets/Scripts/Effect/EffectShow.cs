/*
 * Runs a timed effect sequence as a coroutine. For _PlayTime seconds it checks each frame which
 * configured entries have reached their ApplyTime. It fires each of those once, either on every
 * target actor or at the battle root, and plays its sound. When the time is up it destroys its own
 * GameObject. The IsPlayed flags record fired entries and are never reset here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary> 동적 이펙트 선언 처리 </summary>
public class EffectShow : MonoBehaviour
{
    public enum eEffectTargetType
    {
        Target = 1,                /// < 타겟 누구의 위에 출력 >
        Area,                      /// < 지역에 출력 >
    }

    [System.Serializable]
    public class EffectInfo
    {
        public GameObject EffectRes		    = null;
        public float      ApplyTime         = 0.0f;
        public eEffectTargetType EffectTargetType = eEffectTargetType.Target;
        public AudioClip  SoundClip         = null;
        [HideInInspector] public bool IsPlayed = false;
    }

    public EffectInfo[]             _EffectInfoList;
    private List<BattleActor>       _targetList;            /// <타겟 리스트>
    public float                    _PlayTime;              /// <플레이 시간>

    public System.Collections.IEnumerator Play()
    {
        // playTime is 0 on the first frame, so entries with ApplyTime 0 fire at once; with
        // _PlayTime of 0 or less the loop never runs and the object is destroyed immediately.
        float playTime = 0f;

        // 시간 동안
        while( playTime < _PlayTime )
        {
            // 이펙트 처리
            if ( _EffectInfoList != null && 0 < _EffectInfoList.Length )
            {
                for (int i = 0; i < _EffectInfoList.Length; ++i)
                {
                    // 리소스 존재 체크
                    if ( null == _EffectInfoList[i].EffectRes )
                        continue;
                 
                    // 플레이 완료 체크
                    if ( _EffectInfoList[i].IsPlayed )
                        continue;

                    // 적용 시간 체크
                    if ( playTime < _EffectInfoList[i].ApplyTime )
                        continue;

                    // An entry fires on the first frame whose accumulated time reaches its
                    // ApplyTime; an entry with ApplyTime at or beyond _PlayTime never fires.
                    switch (_EffectInfoList[i].EffectTargetType)
                    {
                        case eEffectTargetType.Target :
                            // With no target list, a Target entry shows nothing but is still
                            // marked played, and its sound still plays.
                            if ( null == _targetList ) break;
                            for ( int k = 0; k < _targetList.Count; ++k )
                            {
                                _targetList[k].PlayEffect(_EffectInfoList[i].EffectRes, null, true);
                            }
                            break;

                        case eEffectTargetType.Area: 
                            EffectObject effect = SBehaviourSingleton<EffectManager>.Inst.PlayEffect(_EffectInfoList[i].EffectRes, SBehaviourSingleton<StageManager>.Inst._BattleRootNode.transform);
                            if( null == effect )
                            {
                                Log.Error(LogModule.Dungeon, "EffectShow::Play Error : Invalid EffectObject2 Name:{0}", gameObject.name);
                                // A failed area effect ends the coroutine here, leaving later
                                // entries unplayed and skipping the final Destroy.
                                yield break;
                            }
                            effect.enabled = true;
                            break;
                    }

                    // 시작 사운드 존재 시
                    if ( null != _EffectInfoList[i].SoundClip )
                        SBehaviourSingleton<SoundManager>.Inst.PlaySound(_EffectInfoList[i].SoundClip);

                    // 이펙트 출력 완료 처리
                    _EffectInfoList[i].IsPlayed = true;
                }
            }

            // 활성화된 동안의 시간 처리
            playTime += Time.deltaTime;
            // Time advances by scaled deltaTime after the entries are handled, so a zero time
            // scale holds the sequence in place.
            yield return null;
        }

        // 오브젝트 제거
        Destroy(gameObject);
    }
}
