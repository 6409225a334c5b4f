// Stand-in for UnityEngine.InputSystem.InputAction, an action raised by the host (Unity Input System).
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly InputAction source;
            private readonly InputActionPhase contextPhase;

            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                source = action;
                contextPhase = phase;
            }

            public InputAction action => source;
            public InputActionPhase phase => contextPhase;
            public bool started => contextPhase == InputActionPhase.Started;
            public bool performed => contextPhase == InputActionPhase.Performed;
            public bool canceled => contextPhase == InputActionPhase.Canceled;
            /// <summary>
            /// Derived from the phase alone, whereas the Input System compares the control's actual
            /// value against the press threshold.
            /// </summary>
            public bool ReadValueAsButton() => contextPhase == InputActionPhase.Started || contextPhase == InputActionPhase.Performed;
        }

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
        }

        public void Disable()
        {
            if (!enabled) return;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
            {
                Raise(canceled, InputActionPhase.Canceled);
            }
            enabled = false;
            phase = InputActionPhase.Disabled;
        }

        /// <summary>
        /// Runs a whole press in one call: started, performed, then canceled. It stops early if a
        /// handler moves the phase, for example by calling Disable, which leaves it Disabled.
        /// </summary>
        public void SimulatePress()
        {
            if (!enabled) return;
            Raise(started, InputActionPhase.Started);
            if (phase != InputActionPhase.Started) return;
            Raise(performed, InputActionPhase.Performed);
            if (phase != InputActionPhase.Performed) return;
            Raise(canceled, InputActionPhase.Canceled);
            if (phase == InputActionPhase.Canceled) phase = InputActionPhase.Waiting;
        }

        private void Raise(Action<CallbackContext> handlers, InputActionPhase newPhase)
        {
            phase = newPhase;
            if (handlers == null) return;
            var context = new CallbackContext(this, newPhase);
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                try
                {
                    ((Action<CallbackContext>)handler)(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
