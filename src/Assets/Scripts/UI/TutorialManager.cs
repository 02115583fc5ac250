/*
 * Drives the tutorial overlay: it creates a UITutorialPanel per scene, decides whether a requested
 * tutorial may appear, sets up battle state for it, and chains to the next tutorial when one ends.
 * ShowTutorial records each shown type in _lastTutorialType, which both CheckShowTutorial and
 * OnEndTutorial read, so types without an explicit case advance one enum value at a time. Stage
 * tutorials freeze the stage with SetCurInState(true) and matching end steps release it, while
 * ambush steps toggle input blocking. InitLobbyTutorial or InitStageTutorial must run first,
 * because without a panel nothing is shown.
 */
using UnityEngine;

public class TutorialManager : SBehaviourSingleton<TutorialManager>
{
    UITutorialPanel _uiTutorialPanel = null;
    eTutorialType _lastTutorialType = eTutorialType.None;
    Camera _tutorialCamera;

    public void InitLobbyTutorial()
    {
        // The lobby creates a hidden panel for any tutorial step other than None.
        if (World.Inst.GetUser().GetTutorialStep() == eTutorialStep.None)
            return;

        GameObject tutorialRes = UIManager.Inst.FindUIPrefab("UITutorialPanel");
        _uiTutorialPanel = GameObjectHelper.AddChild<UITutorialPanel>(UIManager.Inst.UI_Root, tutorialRes);
        _uiTutorialPanel.Hide();
    }

    public void InitStageTutorial()
    {
        // Stage setup runs at StepStart alone, so later steps get no stage panel or camera.
        if (World.Inst.GetUser().GetTutorialStep() != eTutorialStep.StepStart)
            return;

        GameObject tutorialRes = UIManager.Inst.FindUIPrefab("UITutorialPanel");
        _uiTutorialPanel = GameObjectHelper.AddChild<UITutorialPanel>(UIManager.Inst.UI_Root, tutorialRes);
        _uiTutorialPanel.Hide();

        // A second camera is cloned from the battle camera under the battle root and placed at the
        // same position. It gets a restricted culling mask and depth 10, so it draws after cameras
        // with lower depth.
        _tutorialCamera = GameObjectHelper.AddChild(StageManager.Inst._BattleRootNode, StageManager.Inst._BattleCamera.gameObject).GetComponent<Camera>();
        _tutorialCamera.transform.position = StageManager.Inst._BattleCamera.transform.position;
        _tutorialCamera.cullingMask = 2048;
        _tutorialCamera.depth = 10f;
    }

    public bool CheckShowTutorial(eTutorialType tutorialType)
    {
        User user = World.Inst.GetUser();

        // With no tutorial step or no panel, nothing can show.
        if (World.Inst.GetUser().GetTutorialStep() == eTutorialStep.None)
            return false;

        if (null == _uiTutorialPanel)
            return false;

        switch(tutorialType)
        {
            // StageSelect types show at StepStart, StageMove shows whenever a panel exists, and
            // GearHelp and CardHelp show at StepDungeonClear.
            case eTutorialType.StageSelect1:
            case eTutorialType.StageSelect2:
            case eTutorialType.StageSelect3:
            {
                if (World.Inst.GetUser().GetTutorialStep() == eTutorialStep.StepStart)
                    return true;
            }
            break;
            case eTutorialType.StageMove:
            {
                return true;
            }
            case eTutorialType.GearHelp:
            case eTutorialType.CardHelp:
            {
                if (World.Inst.GetUser().GetTutorialStep() == eTutorialStep.StepDungeonClear)
                    return true;
            }
            break;
            default:
            {
                // Any other type must be the enum value right after the last shown type, so
                // skipping ahead or repeating a type returns false.
                if (_lastTutorialType + 1 == tutorialType)
                {
                    return true;
                }
            }
            break;
        }

        return false;
    }

    public void ShowTutorial(eTutorialType tutorialType, GameObject toCloneObj, System.Action clickAction)
    {
        if (false == CheckShowTutorial(tutorialType))
            return;

        // Recorded before showing so that OnEndTutorial knows which step just closed.
        _lastTutorialType = tutorialType;

        switch(tutorialType)
        {
            case eTutorialType.StageSelect1:
            case eTutorialType.StageSelect2:
            case eTutorialType.StageSelect3:
	        case eTutorialType.StageMove:
            {
                // These steps highlight a clone of the passed object.
                _uiTutorialPanel.CreateCloneObj(toCloneObj);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
            case eTutorialType.StageBattleStart:
            {
                // Battle start puts each unit in tutorial mode 0 and marks each monster as a
                // tutorial monster, skipping empty slots, then freezes the stage.
                BattleUnit[] list = StageManager.Inst.GetBattleUnitList();
                for (int i = 0; i < list.Length; ++ i)
                {
                    if (null != list[i])
                    {
                        list[i].SetTutorialUnit(0);
                    }
                }

                BattleMonster[] mList = StageManager.Inst.GetBattleMonsterList();
                for (int j = 0; j < mList.Length; ++j)
                {
                    if (null != mList[j])
                    {
                        mList[j].SetTutorialMonster();
                    }
                }

                StageManager.Inst.SetCurInState(true);

                if (null != toCloneObj)
                {
                    _uiTutorialPanel.CreateCloneObj(toCloneObj);
                }

                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
            case eTutorialType.StageBattleInfo5:
            case eTutorialType.StageBattleInfo6:
            {
                StageManager.Inst.SetCurInState(true);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
	        case eTutorialType.StageAmbush:
            {
                BattleUnit[] list = StageManager.Inst.GetBattleUnitList();
                for (int i = 0; i < list.Length; ++i)
                {
                    if (null != list[i])
                    {
                        // The ambush step uses tutorial mode 1 for units.
                        list[i].SetTutorialUnit(1);
                    }
                }

                BattleMonster[] mList = StageManager.Inst.GetBattleMonsterList();
                for (int j = 0; j < mList.Length; ++j)
                {
                    if (null != mList[j])
                    {
                        mList[j].SetTutorialMonster();
                    }
                }

                StageManager.Inst.SetCurInState(true);
                _uiTutorialPanel.Show(tutorialType, clickAction);

            }
            break;
            case eTutorialType.StageAmbushCard2:
            case eTutorialType.StageAmbushCard3:
            {
                // Card and combo steps lift input blocking so the player can act on the
                // highlighted object; OnEndTutorial blocks input again for the card steps.
                InputManager.Inst.SetBlockInput(false);
                StageManager.Inst.SetCurInState(true);
                _uiTutorialPanel.CreateCloneObj(toCloneObj);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
	        case eTutorialType.StageAmbushCombo1:
            {
                InputManager.Inst.SetBlockInput(false);
                StageManager.Inst.SetCurInState(true);
                _uiTutorialPanel.CreateCloneObj(toCloneObj);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
            case eTutorialType.StageAmbushCombo3:
            {
                StageManager.Inst.SetCurInState(true);
                _uiTutorialPanel.CreateCloneObj(toCloneObj);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
            case eTutorialType.StageBoss:
	        {
                StageManager.Inst.SetCurInState(true);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
            case eTutorialType.GearHelp:
            {
                // Gear and card help ignore toCloneObj and clone the main panel's tutorial buttons
                // instead.
                _uiTutorialPanel.CreateCloneObj(GameSceneManager.Inst._UIMainPanel._TutorialGearBtnObj);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
            case eTutorialType.CardHelp:
            {
                _uiTutorialPanel.CreateCloneObj(GameSceneManager.Inst._UIMainPanel._TutorialCardBtnObj);
                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
            default:
            {
                // Steps without their own case clone an object only when one is passed.
                if(null != toCloneObj)
                    _uiTutorialPanel.CreateCloneObj(toCloneObj);

                _uiTutorialPanel.Show(tutorialType, clickAction);
            }
            break;
        }
    }

    public void OnEndTutorial()
    {
        // Chains battle start through StageBattleInfo1 to 4. Each chained call still passes
        // through CheckShowTutorial, so it appears only if that check allows it.
        switch(_lastTutorialType)
        {
            case eTutorialType.StageBattleStart:
	        {		
                ShowTutorial(eTutorialType.StageBattleInfo1, null, null);
            }
            break;
            case eTutorialType.StageBattleInfo1:
	        {		
                ShowTutorial(eTutorialType.StageBattleInfo2, null, null);
            }
            break;
            case eTutorialType.StageBattleInfo2:
	        {		
                ShowTutorial(eTutorialType.StageBattleInfo3, null, null);
            }
            break;
            case eTutorialType.StageBattleInfo3:
	        {		
                ShowTutorial(eTutorialType.StageBattleInfo4, null, null);
            }
            break;
            case eTutorialType.StageBattleInfo4:
            case eTutorialType.StageBattleInfo5:
            case eTutorialType.StageBattleInfo6:
            {
                // These end steps release the frozen stage.
                StageManager.Inst.SetCurInState(false);
            }
            break;
            case eTutorialType.StageAmbushCard1:
            {
                // Card1 blocks input again but leaves the stage state alone.
                InputManager.Inst.SetBlockInput(true);
            }
            break;
            case eTutorialType.StageAmbushCard2:
            case eTutorialType.StageAmbushCard3:
            {
                InputManager.Inst.SetBlockInput(true);
                StageManager.Inst.SetCurInState(false);
            }
            break;
	        // Combo1 and Combo2 change nothing when they end.
	        case eTutorialType.StageAmbushCombo1:
            break;
	        case eTutorialType.StageAmbushCombo2:
            break;
	        case eTutorialType.StageAmbushCombo3:
            {
                StageManager.Inst.SetCurInState(false);
            }
            break;
            case eTutorialType.StageBoss:
	        {
                StageManager.Inst.SetCurInState(false);
            }
            break;
            case eTutorialType.GearHelp:
            {
                // Gear help leads straight into card help, and closing card help clears the user's
                // tutorial step.
                ShowTutorial(eTutorialType.CardHelp, null, null);
            }
            break;
            case eTutorialType.CardHelp:
            {
                World.Inst.GetUser().ClearTutorialSetp();
            }
            break;
        }
    }
}
