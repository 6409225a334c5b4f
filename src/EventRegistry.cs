/*
 * Registers UI Toolkit callbacks and remembers how to undo each one, so a single Dispose call
 * unregisters everything registered through this instance.
 */
using System;
using UnityEngine.UIElements;

public class EventRegistry : IDisposable
{
    /// <summary>
    /// Multicast delegate of unregister steps; each registration appends one.
    /// </summary>
    private Action m_UnregisterActions;

    public void RegisterCallback<TEvent>(VisualElement visualElement, Action<TEvent> callback)
        where TEvent : EventBase<TEvent>, new()
    {
        // The wrapper is kept in a local so the unregister step removes the exact delegate
        // instance that was registered.
        EventCallback<TEvent> eventCallback = (evt) => callback(evt);
        visualElement.RegisterCallback(eventCallback);
        m_UnregisterActions += () => visualElement.UnregisterCallback(eventCallback);
    }

    public void RegisterCallback<TEvent>(VisualElement visualElement, Action callback)
        where TEvent : EventBase<TEvent>, new()
    {
        EventCallback<TEvent> eventCallback = (_) => callback();
        visualElement.RegisterCallback(eventCallback);
        m_UnregisterActions += () => visualElement.UnregisterCallback(eventCallback);
    }

    public void RegisterValueChangedCallback<T>(BindableElement bindableElement, Action<T> callback)
        where T : struct
    {
        EventCallback<ChangeEvent<T>> eventCallback = (evt) => callback(evt.newValue);
        bindableElement.RegisterCallback(eventCallback);
        m_UnregisterActions += () => bindableElement.UnregisterCallback(eventCallback);
    }


    public void Dispose()
    {
        // Running the steps and then dropping them makes a second Dispose do nothing.
        m_UnregisterActions?.Invoke();
        m_UnregisterActions = null;
    }
}
