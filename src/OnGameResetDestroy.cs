using UnityEngine;

/// <summary>
/// This script destroys the attached gameobject once the game has been reset
/// </summary>
public class OnGameResetDestroy : MonoBehaviour
{
    /// <summary>
    /// Unlike OnDisable, this does not check that GameManager exists.
    /// </summary>
    private void OnEnable()
    {
        Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
    }

    private void OnDisable()
    {
        // Checked so teardown order at scene unload does not hit a destroyed manager.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
        }
    }

    private void HandleGameResetEnter()
    {
        Destroy(gameObject);
    }
}
