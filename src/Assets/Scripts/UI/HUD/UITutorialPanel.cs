/*
 * Runs one tutorial step: types the step's text into a lobby or a stage speech box, then either
 * ends the step or waits for the player to press a highlighted control. Show starts the step.
 * CreateCloneObj places a copy of a real control at the tutorial panel's depth and routes the
 * copy's clicks back here. showIndicator enables the arrow for the current step. Every way out (a
 * click on the copy, the end click node, or AutoProgress) goes through Hide, then
 * TutorialManager.OnEndTutorial, then the step's callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class UITutorialPanel : UIBasePanel 
{
    public enum PanelType
    {
        Lobby,
        Stage
    }

    public GameObject _LobbyTalkNode;
    public GameObject _StageTalkNode;
    public UILabel _LobbyTutorialTalkLabel;
    public UILabel _StageTutorialTalkLabel;

    public GameObject _CloneNode;
    public GameObject _IndicatorNode;

    public GameObject _EndClickNode;

    // ========================================================================
    // private
    // ========================================================================

    System.Action _onClickTutorialAction;

    /// <summary>
    /// _cloneObj is a wrapper object created here that holds the copied control; Hide and
    /// CreateCloneObj destroy it.
    /// </summary>
    GameObject _originObj;
    GameObject _cloneObj;

    /// <summary>
    /// Set by a tap during typing and cleared when playTutorial uses it.
    /// </summary>
    bool _isTalkPass;

    eTutorialType _curTutorialType;

    // ========================================================================
    // public
    // ========================================================================

    public UITutorialPanel() 
    {
    }

    // ========================================================================

    public override void Open()
    {
	}

	// ========================================================================

	public override void Close()
    {
	}

    // ========================================================================

    public void Show(eTutorialType tutorialType, System.Action clickAction)
    {
        // The step type selects both the tutorial data row and the indicator to show.
        _curTutorialType = tutorialType;

        _onClickTutorialAction = clickAction;

        // The panel is activated before the coroutine starts, because StartCoroutine fails on an
        // inactive object.
        this.gameObject.SetActive(true);

        // The end click node stays hidden until showIndicator turns it on for the step types
        // listed there.
        _EndClickNode.SetActive(false);

        _isTalkPass = false;

        StartCoroutine(playTutorial());
    }

    // ========================================================================

    public void Hide()
    {
        // Destroys the copy along with its wrapper so a finished step leaves nothing behind.
        if(_cloneObj != null)
        {
            DestroyObject(_cloneObj);
            _cloneObj = null;
        }

        this.gameObject.SetActive(false);
    }

	// ========================================================================

    public void CreateCloneObj(GameObject toCloneObj)
    {
        // Only one copy exists at a time; an earlier copy is destroyed even when the new target is
        // null.
        if (_cloneObj != null)
        {
            DestroyObject(_cloneObj);
            _cloneObj = null;
        }

        if (toCloneObj == null)
            return;

        // The wrapper sits at local zero under the original's parent, and the copy keeps the
        // original's local transform, so the copy lands at the original's world position.
        _cloneObj = new GameObject();

        _cloneObj.transform.parent = toCloneObj.transform.parent;
        _cloneObj.transform.localPosition = Vector3.zero;
        _cloneObj.transform.localScale = Vector3.one;
        _cloneObj.transform.localRotation = Quaternion.identity;

        // NGUITools.AddChild instantiates toCloneObj under the wrapper.
        GameObject clone = NGUITools.AddChild(_cloneObj, toCloneObj);
        clone.transform.localPosition = toCloneObj.transform.localPosition;
        clone.transform.localRotation = toCloneObj.transform.localRotation;
        clone.transform.localScale = toCloneObj.transform.localScale;

        // A separate UIPanel on the wrapper lets the copy draw with _CloneNode's depth and sorting
        // order, above the tutorial overlay, instead of with its original panel.
        UIPanel newPanel = _cloneObj.AddComponent<UIPanel>();
        newPanel.depth = _CloneNode.GetComponent<UIPanel>().depth;
        newPanel.sortingOrder = _CloneNode.GetComponent<UIPanel>().sortingOrder;

        // z값만 변경 되도록
        var curPos = _cloneObj.transform.position;
        // Only z is taken from _CloneNode; x and y stay where the original is.
        curPos.z = _CloneNode.transform.position.z;
        _cloneObj.transform.position = curPos;

        // The layer is changed before the copy is shown so that the tutorial panel's camera
        // renders it.
        GameObjectHelper.ChangeLayers(_cloneObj, _CloneNode.layer);

        _cloneObj.SetActive(true);

        // GetComponentsInChildren includes the wrapper itself and all of the copy's descendants.
        var childList = _cloneObj.transform.GetComponentsInChildren<Transform>();
        for(int i = 0; i < childList.Length; ++i)
        {
            var go = childList[i].gameObject;

            // 타 pannel에서 clone된 대상의 Action이 실행되도록 조치
            var childUIAction = go.GetComponent<UIAction>();
            if (null != childUIAction)
            {
                // Every UIAction in the copy now sends a parameterless OnClickTutorial to this
                // panel, whatever it was wired to in the original.
                childUIAction.SetParentBase(this);

                childUIAction.actionName = "OnClickTutorial";
                childUIAction._UseObjectParam = false;
            }
        }
    }

	// ========================================================================

    // 튜토리얼 해당 타입 버튼 클릭(튜토리얼이 끝났다는걸 알려준다.)
    public void OnClickTutorial()
    {
		// Hide runs first, so the copy is gone before the manager and the callback react.
		Hide();

        SBehaviourSingleton<TutorialManager>.Inst.OnEndTutorial();

        if (_onClickTutorialAction != null)
            _onClickTutorialAction();
    }

    // 튜토리얼 해당 타입 버튼 클릭(튜토리얼이 끝났다는걸 알려준다.)
    public void OnClickTutorialEnd()
    {
        // Has the same effect as OnClickTutorial; playTutorial calls it for AutoProgress steps,
        // and it is public for other callers.
        Hide();

        SBehaviourSingleton<TutorialManager>.Inst.OnEndTutorial();

        if (_onClickTutorialAction != null)
            _onClickTutorialAction();
    }

    // ========================================================================

    public void OnClickTalkPass()
    {
        // Checked during typing to show the whole text at once, and after typing to end the pause.
        _isTalkPass = true;
    }
	
    // ========================================================================

	IEnumerator playTutorial()
    {
        // Typing uses the story's default character delay, with no speed option applied.
        float textDelay = Config.STORY_DEFALUT_TEXT_DELAY;
        float talkDelay = 0.5f;

        _LobbyTalkNode.SetActive(false);
        _StageTalkNode.SetActive(false);

        // With no data row for the type, the coroutine ends at once and the panel stays open
        // without text, copy or indicator.
        DTTutorial dtTutorial = DataManager.GetDTTutorial(_curTutorialType);

        if(dtTutorial == null)
            yield break;

        // Text "0" means the step has no speech, so it goes straight to the progress check.
        if (dtTutorial.Text != "0")
        {
            UILabel talkLabel = null;

            // The speech box depends on whether the game is in the lobby or in a stage.
            if (SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Lobby)
            {
                _LobbyTalkNode.SetActive(true);
                talkLabel = _LobbyTutorialTalkLabel;
            }
            else
            {
                _StageTalkNode.SetActive(true);
                talkLabel = _StageTutorialTalkLabel;
            }

            // While text is typing, the copy, its overlay node and the indicator are hidden so
            // they cannot be clicked.
            _CloneNode.SetActive(false);
            
            if(_cloneObj != null)
                _cloneObj.SetActive(false);

            _IndicatorNode.SetActive(false);

            string oneworld = string.Empty;

            float delay = 0f;


			// 튜토리얼

			for (int charInx = 0; charInx < dtTutorial.Text.Length; ++charInx)
            {
                // Same typewriter as the story panel: spaces cost no time, leftover time carries
                // to the next character, and a tap shows the whole text.
                oneworld += dtTutorial.Text[charInx];
                talkLabel.text = oneworld;

                if (dtTutorial.Text[charInx] == ' ')
                    continue;


                while (delay < textDelay)
                {
                    delay += Time.deltaTime;

                    if (_isTalkPass == true)
                        break;

                    yield return null;
                }

                delay -= textDelay;

                // 2016.06.17 대화텍스트 진행중 터치시, 텍스트 모두 출력후 대화텍스트 종료처리 되도록 수정
                if (_isTalkPass == true)
                {
                    _isTalkPass = false;
                    talkLabel.text = dtTutorial.Text;
                    break;
                }
            }


            delay = 0f;

            // 모두 출력 후 잠시 기다림
            while (delay < talkDelay)
            {
                if (_isTalkPass == true)
                {
                    _isTalkPass = false;
                    break;
                }

                yield return null;
            }


            // Both boxes are hidden before the step ends or waits for the highlighted click.
            _LobbyTalkNode.SetActive(false);
            _StageTalkNode.SetActive(false);
        }

        // AutoProgress steps end right after their text; the others show the copy and the
        // indicator and wait for a click.
        if (dtTutorial.AutoProgress == true)
        {
            OnClickTutorialEnd();
        }
        else
        {
            _CloneNode.SetActive(true);

            if (_cloneObj != null)
                _cloneObj.SetActive(true);


            // Indicator Show
            showIndicator();
        }
    }

    // ========================================================================

    private void showIndicator()
    {
        // Of the indicator children, only the one named "Indicator" followed by the step type's
        // name is shown; all the others are hidden.
        _IndicatorNode.SetActive(true);

        for(int i = 0; i < _IndicatorNode.transform.childCount; ++i)
        {
            var child = _IndicatorNode.transform.GetChild(i);

            if (child.gameObject.name == string.Format("Indicator{0}", _curTutorialType.ToString()))
            {
                child.gameObject.SetActive(true);

                // For StageSelect2 the arrow follows the copied control's first child, so a copy
                // must exist for that step.
                if (_curTutorialType == eTutorialType.StageSelect2)
                {
                    child.transform.position = _cloneObj.transform.GetChild(0).position;
                }
            }
            else
                child.gameObject.SetActive(false);
        }

        // For these step types the end click node is shown, so a click on it can also end the step
        // through its own handler; other types end only through the copy.
        switch (_curTutorialType)
        {
            case eTutorialType.StageBattleStart:
            case eTutorialType.StageBattleInfo1:
            case eTutorialType.StageBattleInfo2:
            case eTutorialType.StageBattleInfo3:
            case eTutorialType.StageBattleInfo4:
            case eTutorialType.StageBattleInfo5:
            case eTutorialType.StageBattleInfo6:
            case eTutorialType.StageAmbush:
            case eTutorialType.StageAmbushCard2:
            case eTutorialType.StageAmbushCard3:
            case eTutorialType.StageAmbushCombo3:
            case eTutorialType.StagePotion:
            case eTutorialType.StageTreasure:
            case eTutorialType.StageBoss:
            case eTutorialType.StageComplete:
            case eTutorialType.GearHelp:
            case eTutorialType.CardHelp:
                _EndClickNode.SetActive(true);
                break;
        }
	}
}
