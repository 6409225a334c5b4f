// Stand-in for UnityEngine.InputSystem.Controls.Vector2Control, a two-axis control (Unity Input System).
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        public Vector2 ReadValue() => Vector2.zero;
    }
}
