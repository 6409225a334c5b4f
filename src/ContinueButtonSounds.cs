/*
 * Plays the continue button's highlight, unhighlight and click sounds through Main.AudioManager
 * from Unity's event system callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Handles sound playback in response to various UI events on the Continue button.
/// </summary>
public class ContinueButtonSounds : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler {
    #region Interface Implementations

    /// <summary>
    /// Keyboard or gamepad selection and mouse hover share the same highlight and unhighlight
    /// sounds.
    /// </summary>
    public void OnSelect(BaseEventData eventData) {
      Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonHighlight, this);
    }

    public void OnDeselect(BaseEventData eventData) {
      Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonUnHighlight, this);
    }

    public void OnPointerEnter(PointerEventData eventData) {
      Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonHighlight, this);
    }

    public void OnPointerExit(PointerEventData eventData) {
      Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonUnHighlight, this);
    }

    /// <summary>
    /// Fires on press rather than on release, before the Button's own click listeners run.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
      Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonClick, this);
    }

    #endregion
}
