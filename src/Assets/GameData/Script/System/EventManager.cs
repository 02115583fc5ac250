/*
 * Dispatches UI events to subscribed callbacks; ExecUIEventHandler calls each in subscription
 * order, and Clear drops all.
 */
using System;

/// <summary>
/// UIEvnet 등을 처리하기 위한 매니저
/// </summary>
public class EventManager : SSingleton<EventManager>
{
    #region UIEvnet

    private event Action<UIEvent> _uiEventHandler;

    public void AddUIEventHandler(Action<UIEvent> callback)
    {
        // Adding the same callback twice makes it run twice per event.
        _uiEventHandler += callback;
    }

    public void RemoveUIEventHandler(Action<UIEvent> callback)
    {
        _uiEventHandler -= callback;
    }

    public void ClearUIEventHandler()
    {
        _uiEventHandler = null;
    }

    public void ExecUIEventHandler(UIEvent uiEvent)
    {
        if (_uiEventHandler != null)
        {
            _uiEventHandler(uiEvent);
        }
    }

    #endregion UIEvnet
}
