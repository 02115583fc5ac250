/*
 * Simple modal dialog: Show sets the message, picks the button set by type and keeps one action,
 * which the OK and confirm buttons run before hiding; cancel only hides.
 */
using System;
using Constants;
using UnityEngine;

public class UIConfirm : UIBase
{
    public UILabel		_DescLabel;
    public GameObject	_OkCancelNode;
    public GameObject	_ConfirmNode;

    // ========================================================================
    // private
    // ========================================================================
    private Action _onClickAction;

    // ========================================================================
    // public
    // ========================================================================

    // ========================================================================

    public UIConfirm()
    {
    }

    // ========================================================================

    public void Show(eConfirmType confirmType, String descStr, Action clickAction)
    {
        // Both button groups are hidden first, so a type other than OkCancel or Confirm shows the
        // message with no buttons.
        this.gameObject.SetActive(true);

        _OkCancelNode.SetActive(false);
        _ConfirmNode.SetActive(false);

        switch (confirmType)
        {
            case eConfirmType.OkCancel:
                _OkCancelNode.SetActive(true);
                break;
            case eConfirmType.Confirm:
                _ConfirmNode.SetActive(true);
                break;
        }

        _DescLabel.text = descStr;
        _onClickAction = clickAction;
    }

    // ========================================================================

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    // ========================================================================

    public void OnClickOk()
    {
        // The action runs before Hide and is kept afterwards; the next Show replaces it.
        if (_onClickAction != null)
            _onClickAction();

        Hide();
    }

    // ========================================================================

    public void OnClickCancel()
    {
        // Closes without running the action.
        Hide();
    }

    // ========================================================================

    public void OnClickConfirm()
    {
        if (_onClickAction != null)
            _onClickAction();

        Hide();
    }
}
