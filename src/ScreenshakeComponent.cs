/*
 * Exposes a parameterless method that asks the UI feedback manager for a fixed downward screen
 * shake.
 */
using UnityEngine;

public class ScreenshakeComponent : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void TriggerScreenShake()
    {
        Main.UIFeedbackManager.ScreenShakeNew(Vector3.down * 0.2f, 1f, false);
    }
}
