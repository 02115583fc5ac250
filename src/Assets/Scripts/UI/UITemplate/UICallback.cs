/*
 * Turns input calls on an object into optional delegate calls that code sets at run time; each
 * method calls its delegate if one is set, and subclasses can override the methods.
 */
using System;
using UnityEngine;

public class UICallback : MonoBehaviour
{
    public Action cbClick;
    public Action cbPress;
	public Action cbRelease;
	public Action cbHold;

    // ========================================================================
    // public
    // ========================================================================

    public virtual void onClick()
    {
        // An unset delegate makes the call a no-op.
        if (cbClick != null)
            cbClick();
    }

    // ========================================================================

    public virtual void onPress()
    {
        if (cbPress != null)
            cbPress();
    }

	// ========================================================================

	public virtual void onRelease()
	{
		if (cbRelease != null)
			cbRelease();
	}

	// ========================================================================

	public virtual void onHold()
	{
		if (cbHold != null)
			cbHold();
	}
}
