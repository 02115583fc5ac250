/*
 * Base for panels managed by UIManager: subclasses must implement Open and Close, may take
 * arguments through the virtual Open(params), and get a close animation helper plus default
 * handling for the close button and the escape key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasePanel : UIBase
{
	public Animation ani;
	// ========================================================================
	// public
	// ========================================================================

	// ========================================================================

	protected UIBasePanel() 
	{
	}

	// ========================================================================

	public virtual void Open(params object[] args)
	{

	}

	// ========================================================================

	public abstract void Open();

	public abstract void Close();

	/// <summary>
	/// Passes closing to UIManager instead of hiding the panel itself.
	/// </summary>
	public virtual void OnClickCloseBtn()
	{
		SBehaviourSingleton<UIManager>.Inst.ClosePopupPanel(this);
	}
	/// <summary>
	/// The coroutine runs on this component, so the panel has to be active when this is called.
	/// </summary>
	public void CloseAnimation(System.Action cb)
	{
		StartCoroutine(ClosePanel(cb));
	}

    public IEnumerator ClosePanel(System.Action cb)
	{
        // Without an Animation component, the callback runs at once, inside StartCoroutine, with
        // no wait.
        if(ani != null)
        {
            ani.Play("panelclose");

            yield return new WaitForSeconds(ani["panelclose"].length);
        }

        // Runs after the clip's full length, or at once when there is no animation; a null
        // callback is allowed.
        if (cb != null)
            cb();
	}

    /// <summary>
    /// The base version does nothing with the escape key and returns false.
    /// </summary>
    public virtual bool ProcessEscapeEvent()
    {
        return false;
    }
}
