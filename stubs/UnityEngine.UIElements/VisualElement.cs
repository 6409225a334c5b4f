// Stand-in for UnityEngine.UIElements.VisualElement and BindableElement (Unity engine, UnityEngine.UIElementsModule).
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
        /// <summary>
        /// Callbacks are only stored, never invoked; Unity dispatches events to them.
        /// </summary>
        private readonly List<Delegate> callbacks = new List<Delegate>();

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new()
        {
            if (!callbacks.Contains(callback))
            {
                callbacks.Add(callback);
            }
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new()
        {
            callbacks.Remove(callback);
        }
    }

    public class BindableElement : VisualElement { }
}
