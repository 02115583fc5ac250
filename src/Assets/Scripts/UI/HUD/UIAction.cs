/*
 * Relays input on a UI widget to the UIBase found above it in the hierarchy by calling a method on
 * it by name through Unity's SendMessage. Each kind of input (click, hold, hold release, touch,
 * drag, drag end) has its own configurable method name, and an empty name turns that kind off. The
 * parent is looked up once in Awake and can be replaced later with SetParentBase, so a copied
 * widget can report to a different panel. Click, hold and hold release can pass this component as
 * the argument; drag events always pass a UIActionDragInfo.
 */
using UnityEngine;

public class UIAction : MonoBehaviour
{
	public UIPanel panel;

	public string actionName = string.Empty;
	public bool _UseObjectParam = false;

	public string holdName = string.Empty;
	public string holdOutName = string.Empty;

	public string touchName = string.Empty;

	public string dragName = string.Empty;
	public string dragCompleteName = string.Empty;

    /// <summary>
    /// Receiver of every message; while it is null, every handler does nothing.
    /// </summary>
    private UIBase _parentBase;

    /// <summary>
    /// Finds the nearest UIBase among the parents once; this runs before any input arrives, and
    /// SetParentBase can override it afterwards.
    /// </summary>
    private void Awake()
    {
        _parentBase = GameObjectHelper.FindInParents<UIBase>(this.gameObject);
    }

    /// <summary>
    /// Redirects all later messages to another UIBase, for example a panel that owns a copy of this
    /// widget.
    /// </summary>
    public void SetParentBase(UIBase parentBase)
    {
        _parentBase = parentBase;
    }

    public UIBase GetParentBase()
    {
        return _parentBase;
    }

    // ========================================================================

    public void onClick(Vector3 v)
    {
        // Both a receiver and a method name are required; DontRequireReceiver below means a name
        // with no matching method is silently ignored.
        if (_parentBase != null && false == ContainerHelper.IsNullOrEmpty(actionName) )
        {
            // With no panel assigned, every click is forwarded; with one assigned, the click point
            // v must pass panel.IsVisible, so clicks on parts the panel hides are dropped.
            if (panel == null || (panel != null && panel.IsVisible(v)))
            {
                Log.Debug(LogModule.UIAction, "UIAction::onClick parentBaseName : {0} actionName : {1}", this._parentBase.gameObject.name, actionName);

                // _UseObjectParam chooses between calling a parameterless method and calling one
                // that takes this UIAction.
                if (_UseObjectParam == false)
                    this._parentBase.SendMessage(actionName, SendMessageOptions.DontRequireReceiver);
                else
                    this._parentBase.SendMessage(actionName, this, SendMessageOptions.DontRequireReceiver);
            }
            
        }
    }

    // ========================================================================

    public void onHold()
    {
        if (_parentBase != null && false == ContainerHelper.IsNullOrEmpty(holdName)) 
        {
            if (_UseObjectParam == false)
                this._parentBase.SendMessage(holdName, SendMessageOptions.DontRequireReceiver);
            else
                this._parentBase.SendMessage(holdName, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    // ========================================================================

    public void onHoldOut()
    {
        if (_parentBase != null && false == ContainerHelper.IsNullOrEmpty(holdOutName))
        {
            if (_UseObjectParam == false)
                this._parentBase.SendMessage(holdOutName, SendMessageOptions.DontRequireReceiver);
            else
                this._parentBase.SendMessage(holdOutName, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    // ========================================================================

    public void onTouch()
    {
        // Touch ignores _UseObjectParam and always calls the target method with no argument.
        if (_parentBase != null && false == ContainerHelper.IsNullOrEmpty(touchName))
        {
            this._parentBase.SendMessage(touchName, SendMessageOptions.DontRequireReceiver);
        }
    }

    // ========================================================================

    public void onDrag(Vector3 startPos, Vector3 curPos)
    {
        if (_parentBase != null && false == ContainerHelper.IsNullOrEmpty(dragName))
        {
            // A new info object is built for each call and carries the source component, the start
            // point and the current point.
            UIActionDragInfo dragActionInfo = new UIActionDragInfo();
            dragActionInfo.uiAction = this;
            dragActionInfo.dragStartPos = startPos;
            dragActionInfo.dragPos = curPos;


            this._parentBase.SendMessage(dragName, dragActionInfo, SendMessageOptions.DontRequireReceiver);
        }
    }

    // ========================================================================

    public void onDragComplete(Vector3 startPos, Vector3 curPos)
    {
        // Same payload as onDrag but sent under dragCompleteName, with curPos as the final
        // position.
        if (_parentBase != null && false == ContainerHelper.IsNullOrEmpty(dragCompleteName))
        {
            UIActionDragInfo dragActionInfo = new UIActionDragInfo();
            dragActionInfo.uiAction = this;
            dragActionInfo.dragStartPos = startPos;
            dragActionInfo.dragPos = curPos;


            this._parentBase.SendMessage(dragCompleteName, dragActionInfo, SendMessageOptions.DontRequireReceiver);
        }
    }
}
