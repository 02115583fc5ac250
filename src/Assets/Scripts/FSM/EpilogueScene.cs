using UnityEngine;

/// <summary> 에필로그 씬 (sc_epilogue) : 마지막 스테이지의 종료 스토리 -> 크레딧 -> 로비 </summary>
public class EpilogueScene : MonoBehaviour
{
    public UIEpiloguePanel _UIEpiloguePanel;

    // Use this for initialization
    void Start()
    {
        // 마지막 스테이지의 종료 스토리 (전투에서는 재생하지 않는다: StageManager)
        DTStage dtStage = DataManager.GetDTStage(ContentsHelper.STORY_STAGE_LAST_ID);
        int storyStartID = (null != dtStage) ? dtStage.CloseStoryStartID : 0;
        int storyEndID = (null != dtStage) ? dtStage.CloseStoryEndID : 0;

        _UIEpiloguePanel.PlayEpliogue(storyStartID, storyEndID, OnEndEpilogue);
    }

    public void OnEndEpilogue()
    {
        _UIEpiloguePanel.gameObject.SetActive(false);

        UICreditPanel uiCreditPanel = SBehaviourSingleton<UIManager>.Inst.OpenRootEventPanel<UICreditPanel>();
        uiCreditPanel.SetEndAction(() =>
        {
            // 월드맵의 클리어 연출 예약 정보는 남아 있다.
            SBehaviourSingleton<GameManager>.Inst.ChangeLobby(true);
        });
    }
}
