/*
 * Invokes onKeyPress on each frame the configured key goes down, using the legacy Input class.
 */
using UnityEngine;
using UnityEngine.Events;

public class DebugButtonEvent : MonoBehaviour {
    #region Inspector Variables
    public KeyCode key;
    public UnityEvent onKeyPress;
    #endregion

    #region Unity Lifecycle Methods
    private void Start() {}

    private void Update() {
      if (Input.GetKeyDown(key)) {
        onKeyPress.Invoke();
      }
    }
    #endregion
}
