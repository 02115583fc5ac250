using UnityEngine;

/// <summary> 전투 씬 (sc_battle) : 스테이지 시작 </summary>
public class BattleScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        SBehaviourSingleton<TutorialManager>.Inst.InitStageTutorial();
        SBehaviourSingleton<StageManager>.Inst.InitializeStage();
    }
}
