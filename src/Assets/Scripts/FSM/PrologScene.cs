/*
 * Runs the prolog. The intro panel plays the story entries from _StoryStartID to _StoryEndID, then
 * a unit-acquisition panel opens, and when it finishes a saved flag is set and the game starts.
 */
using UnityEngine;

public class PrologScene : MonoBehaviour
{
    public UIIntroPanel _UIIntroPanel;

    public int _StoryStartID;
    public int _StoryEndID;

    private bool _skipTutorial = false;

    // Use this for initialization
    void Start ()
    {
        _skipTutorial = false;
        _UIIntroPanel.PlayProlog(_StoryStartID, _StoryEndID, OnEndProlog);
	}

    public void OnEndProlog(bool skipTutorial)
    {
        // The intro's tutorial-skip choice is kept here because StartGame needs it only later,
        // after the unit panel's callback fires.
        _skipTutorial = skipTutorial;
        _UIIntroPanel.gameObject.SetActive(false);
        UIGetUnitPanel uiGetUnitPanel = SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIGetUnitPanel>((int) eGetUnitUIType.Prolog);
        uiGetUnitPanel.SetPrologEndAction(OnEndPrologGetUnitAction);
    }

    public void OnEndPrologGetUnitAction()
    {
        PlayerPrefs.SetInt("Prolog", 1);
        PlayerPrefs.Save();
        SBehaviourSingleton<GameManager>.Inst.StartGame(_skipTutorial);
    }

}
