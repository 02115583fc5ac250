using UnityEngine;

/// <summary> 로비 씬 (sc_game) : 메인 UI 를 연다 </summary>
public class GameSceneManager : SBehaviourSingleton<GameSceneManager>
{
    public UIMainPanel _UIMainPanel;

    // Use this for initialization
    void Start()
    {
        // 튜토리얼 패널은 메인 UI 보다 먼저 (UIMainPanel.Open 에서 튜토리얼 체크)
        SBehaviourSingleton<TutorialManager>.Inst.InitLobbyTutorial();

        // 월드맵 예약시 UIMainPanel.Open 이 월드맵 BGM 을 다시 튼다.
        SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Lobby");

        _UIMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenRootPanel<UIMainPanel>();
    }
}
