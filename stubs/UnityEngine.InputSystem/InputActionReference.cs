// Stand-in for UnityEngine.InputSystem.InputActionReference, an asset pointing at an action (Unity Input System).
namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action?.name;
            return reference;
        }
    }
}
