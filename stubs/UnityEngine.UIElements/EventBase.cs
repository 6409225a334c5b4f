// Stand-in for UnityEngine.UIElements' event base types, ChangeEvent and EventCallback (Unity engine, UnityEngine.UIElementsModule).
namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase { }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new() { }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; set; }
        public T newValue { get; set; }
    }
}
