// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity UI, com.unity.ugui).
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Keeps only three of Unity UI's many pointer properties.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; } = InputButton.Left;
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
    }
}
