using UnityEngine;

/// <summary>
/// Quits the game after the player confirms the safety dialogue; cancelling just closes the
/// dialogue.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    public void ShowQuitDialog()
    {
        Main.UIManager.ShowSafetyDialogue(QuitApplication, Main.LocalizationManager.miscQuitGameSafetyDialog.GetLocalizedString());
    }

    private void QuitApplication()
    {
        Application.Quit();
    }
}
