using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary> 로그인 씬 (sc_login) : 데이터 로드, 권한 안내, 로그인 후 프롤로그 또는 게임 시작 </summary>
public class LoginScene : MonoBehaviour
{
    public const string PROLOG_SCENE_NAME = "sc_prolog";

    private bool _isLoginResult = false;
    private UIAccessPanel _accessPanel;

    // Use this for initialization
    void Start()
    {
        // 설정, 게임 데이터 로드
        Config.LoadConfig();
        DataManager.LoadGameData();

        // 로그인 상태 (기존 UI 이벤트 핸들러도 제거된다.)
        SBehaviourSingleton<GameManager>.Inst.ChangeLogin();

        SSingleton<EventManager>.Inst.AddUIEventHandler(ProcessUIEventHandler);

        // 권한 안내 (다음 버튼: UIAccessPanel.OnClickNext, 로그인을 기다리지 않는다)
        _accessPanel = SBehaviourSingleton<UIManager>.Inst.OpenRootPanel<UIAccessPanel>();

        StartCoroutine(playLogin());
    }

    void OnDestroy()
    {
        SSingleton<EventManager>.Inst.RemoveUIEventHandler(ProcessUIEventHandler);
    }

    private IEnumerator playLogin()
    {
        // 로그인 (실패하면 게스트로 진행)
        if (false == LoginManager.Inst.IsLogin())
        {
            _isLoginResult = false;
            LoginManager.Inst.Login();

            while (false == _isLoginResult && false == LoginManager.Inst.IsLogin())
            {
                yield return null;
            }
        }

        SSingleton<EventManager>.Inst.RemoveUIEventHandler(ProcessUIEventHandler);

        // 권한 안내를 다음 버튼으로 닫을 때까지 기다린다.
        while (_accessPanel.gameObject.activeSelf)
        {
            yield return null;
        }

        if (PlayerPrefs.GetInt("Prolog") != 1)
        {
            SceneManager.LoadScene(PROLOG_SCENE_NAME);
        }
        else
        {
            SBehaviourSingleton<GameManager>.Inst.StartGame(false);
        }
    }

    public void ProcessUIEventHandler(UIEvent uiEvent)
    {
        switch (uiEvent.cmd)
        {
            case UIEventCmd.LoginOk:
            case UIEventCmd.LoginFail:
                _isLoginResult = true;
                break;
        }
    }
}
