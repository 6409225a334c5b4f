/*
 * Sends a fixed title or message to Main.UIFeedbackManager's displays, taking the localized
 * strings instead when localized is set; both calls pass 70 and 0.5 as their other arguments.
 */
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// Provides functionality to print title and message to the display, with optional localization support.
/// </summary>
public class ContinueButton : MonoBehaviour {
    [SerializeField] private string title = "Title";
    [SerializeField] private string message = "Message";
    [SerializeField] private bool localized;
    [SerializeField] private LocalizedString titleLocalized;
    [SerializeField] private LocalizedString messageLocalized;

  public void PrintTitle() {
    Main.UIFeedbackManager.PrintMessageToTitleDisplay(localized ? titleLocalized.GetLocalizedString() : title, 70f, 0.5f);
    }

  public void PrintMessage() {
    // Messages are dropped while the game state is GameOver; titles are printed in every state.
    if (Main.GameManager.CurrentGameState != GameState.GameOver) {
      Main.UIFeedbackManager.PrintMessageToDisplay(localized ? messageLocalized.GetLocalizedString() : message, 70f, 0.5f);
    }
  }
}
