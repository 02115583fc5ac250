/*
 * Shows a confirmation popup that remembers a callback. The OK button runs the callback, and the
 * other button opens the gear options; both buttons then close the popup.
 */
using System;
using Stores;
using UnityEngine;


public class UIInvenSlotWarningConfirm : UIBase
{
    System.Action _okAction;

    public void Show(System.Action okAction)
    {
        _okAction = okAction;
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void OnClickOk()
    {
        // With a null callback, OK just closes the popup.
        if (_okAction != null)
            _okAction();
        Hide();
    }
    public void OnClickGoToGearOption()
    {
        SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.ShowGearOptionPanel();
        Hide();
    }
}
