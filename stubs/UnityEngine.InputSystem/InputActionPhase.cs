// Stand-in for UnityEngine.InputSystem.InputActionPhase (Unity Input System).
namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }
}
