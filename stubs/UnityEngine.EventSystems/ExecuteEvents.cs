// Stand-in for UnityEngine.EventSystems.ExecuteEvents, which sends an event to the handlers on an object (Unity UI, com.unity.ugui).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only the twelve event functions below exist here, while Unity UI also offers
    /// ExecuteHierarchy, GetEventHandler and event functions for drop, scroll, move and others.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (data is T typed)
            {
                return typed;
            }
            throw new System.ArgumentException("Invalid type: " + data?.GetType() + " passed to event expecting " + typeof(T));
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } =
            (handler, data) => handler.OnPointerEnter(ValidateEventData<PointerEventData>(data));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } =
            (handler, data) => handler.OnPointerExit(ValidateEventData<PointerEventData>(data));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } =
            (handler, data) => handler.OnPointerDown(ValidateEventData<PointerEventData>(data));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
            (handler, data) => handler.OnPointerUp(ValidateEventData<PointerEventData>(data));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (handler, data) => handler.OnPointerClick(ValidateEventData<PointerEventData>(data));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } =
            (handler, data) => handler.OnBeginDrag(ValidateEventData<PointerEventData>(data));
        public static EventFunction<IDragHandler> dragHandler { get; } =
            (handler, data) => handler.OnDrag(ValidateEventData<PointerEventData>(data));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } =
            (handler, data) => handler.OnEndDrag(ValidateEventData<PointerEventData>(data));
        public static EventFunction<ISelectHandler> selectHandler { get; } =
            (handler, data) => handler.OnSelect(data);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } =
            (handler, data) => handler.OnDeselect(data);
        public static EventFunction<ISubmitHandler> submitHandler { get; } =
            (handler, data) => handler.OnSubmit(data);
        public static EventFunction<ICancelHandler> cancelHandler { get; } =
            (handler, data) => handler.OnCancel(data);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetEventList<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        private static List<T> GetEventList<T>(GameObject go) where T : IEventSystemHandler
        {
            var results = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return results;
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    results.Add(handler);
                }
            }
            return results;
        }
    }
}
