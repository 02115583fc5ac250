using UnityEngine;

/// <summary> 언어 변경 씬 (sc_changelanguage) : 바뀐 언어로 데이터를 다시 읽고 로비로 </summary>
public class ChangeLanguageScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        DataManager.ReLoadGameData();

        SBehaviourSingleton<GameManager>.Inst.ChangeLobby(false);
    }
}
