/*
 * Destroys its GameObject when the game-over phase begins.
 */
using UnityEngine;

public class OnGameOverDestroy : MonoBehaviour
{
    private void OnEnable()
    {
        Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
        Main.GameManager.OnGameOverEnterLate += HandleGameOverEnterLate;
    }

    /// <summary>
    /// Destroying the object triggers this, so the handlers are removed once the object is gone.
    /// </summary>
    private void OnDisable()
    {
        Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
        Main.GameManager.OnGameOverEnterLate -= HandleGameOverEnterLate;
    }

    private void HandleGameOverEnter()
    {
        Destroy(gameObject);
    }

    private void HandleGameOverEnterLate()
    {

    }
}
