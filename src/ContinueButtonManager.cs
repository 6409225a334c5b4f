/*
 * Slides a continue button in and out with DOTween, gates its input through a CanvasGroup, and
 * wires click callbacks that also play a sound and shake the screen. Start records the authored
 * local position as the visible spot and parks the button 1.5 units above it. Show and Hide tween
 * between the two spots, and a game reset snaps the button back without animation. Each Hide and
 * reset clears all click listeners, so the click action has to be registered again after them.
 * Sprite swaps and a color blink change the icon, falling back to the sprite and color cached in
 * Start.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the behavior and appearance of a continue button.
/// </summary>
public class ContinueButtonManager : MonoBehaviour {
  #region Public Properties

  /// <summary>
  /// HDR color the icon fades to during BlinkButton; the picker allows both alpha and HDR values.
  /// </summary>
  [SerializeField] [ColorUsage(true, true)] private Color blinkColor = Color.white;

  /// <summary>
  /// Set to true at the start of Show and to false at the start of Hide or a reset, so it reports
  /// the requested state even while the slide tween is still running.
  /// </summary>
  public bool ButtonVisible => buttonVisible;

  #endregion


  #region Serialized Fields

  [SerializeField] private GameObject animationParent;
  [SerializeField] private Button buttonComponent;
  [SerializeField] private SpriteRenderer buttonIcon;
  [SerializeField] private CanvasGroup canvasGroup;
  [SerializeField] private Sprite cancelIcon;

  #endregion


  #region Private Fields

  private Vector3 posHidden;
  private Vector3 posVisible;
  private Sequence colorBlink;
  private Color originalColorButton;
  private Sprite originalSprite;
  private bool buttonVisible;

  #endregion


  #region Unity Callbacks

  private void Start() {
    originalSprite = buttonIcon.sprite;
    originalColorButton = buttonIcon.color;

    posVisible = animationParent.transform.localPosition;
    // The hidden spot is 1.5 local units above the visible one; e.g. a visible position of (0, -3,
    // 0) gives a hidden one of (0, -1.5, 0).
    posHidden = posVisible + Vector3.up * 1.5f;
    animationParent.transform.localPosition = posHidden;

    DisableButtonInteractivity();
  }

  private void OnEnable() {
    if (Main.GameManager) {
      Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
      Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
    }
  }

  private void OnDisable() {
    if (Main.GameManager) {
      Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
      Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
    }
  }

  #endregion


  #region Event Handlers

  private void HandleSpinningEnter() {
    // Skips Hide when the button is already hidden, so it is not tweened out a second time.
    if (buttonVisible) {
      Hide();
    }
  }

  private void HandleGameResetEnter() {
    DisableButtonInteractivity();
    // Kills any running slide first, otherwise a Show tween would keep moving the button away from
    // the hidden spot; the object's active state is left as it was.
    DOTween.Kill(animationParent.transform);
    animationParent.transform.localPosition = posHidden;
    buttonComponent.onClick.RemoveAllListeners();
    buttonVisible = false;
  }

  #endregion


  #region Button Mechanics

  public void SelectButton() {
    // Checks the Button's own interactable flag, not the CanvasGroup that Enable and
    // DisableButtonInteractivity toggle.
    if (buttonComponent.interactable) {
      buttonComponent.Select();
    }
  }

  public void Show(bool ignoreParentCanvasGroups = false) {
    Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonAppear, this);
    canvasGroup.ignoreParentGroups = ignoreParentCanvasGroups;
    EnableButtonInteractivity();

    animationParent.SetActive(true);
    DOTween.Kill(animationParent.transform);
    // Ease.OutBack with 1.7 overshoots the visible spot before settling; SetUpdate(true) runs the
    // 0.2 second slide on unscaled time, so it still plays when Time.timeScale is 0.
    animationParent.transform.DOLocalMove(posVisible, 0.2f).SetEase(Ease.OutBack, 1.7f).SetUpdate(true);
    buttonVisible = true;
  }

  public void Hide() {
    DisableButtonInteractivity();

    DOTween.Kill(animationParent.transform);
    animationParent.transform.DOLocalMove(posHidden, 0.2f)
        .SetEase(Ease.InBack, 1.7f)
        .OnComplete(() => { animationParent.SetActive(false); })
        .SetUpdate(true);

    buttonVisible = false;
    buttonComponent.onClick.RemoveAllListeners();
  }

  public void RegisterPointerDownEvent(Action onClick, Sprite buttonSprite = null) {
    // Unity object truth test: a null or destroyed sprite leaves the current icon in place.
    if (buttonSprite) {
      buttonIcon.sprite = buttonSprite;
    }

    // Clears earlier listeners so a click runs only the latest action, followed by the click sound
    // and then a downward screen shake.
    buttonComponent.onClick.RemoveAllListeners();
    buttonComponent.onClick.AddListener(() => { onClick(); });
    buttonComponent.onClick.AddListener(() => { Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonClick, this); });
    buttonComponent.onClick.AddListener(() => { Main.UIFeedbackManager.ScreenShakeNew(Vector3.down, 1f, false); });
  }

  public void SetSprite(Sprite newSprite) {
    buttonIcon.sprite = newSprite;
  }

  public void ResetSprite() {
    buttonIcon.sprite = originalSprite;
  }

  public void SetToCancelSprite() {
    buttonIcon.sprite = cancelIcon;
  }

  public void BlinkButton(int blinks, float blinkDuration) {
    // Kills any running blink so two sequences never fight over the icon color. Each blink spends
    // half of blinkDuration fading to blinkColor and half fading back; e.g. 3 blinks of 0.4 give
    // six 0.2 second tweens, 1.2 seconds in total, while 0 blinks gives an empty sequence.
    colorBlink?.Kill();
    colorBlink = DOTween.Sequence();
    for (int i = 0; i < blinks; i++) {
      colorBlink.Append(buttonIcon.DOColor(blinkColor, blinkDuration / 2).SetEase(Ease.InSine));
      colorBlink.Append(buttonIcon.DOColor(originalColorButton, blinkDuration / 2).SetEase(Ease.OutSine));
    }
  }

  public void DisableButtonInteractivity() {
    // Turning off both flags blocks clicks and stops the button from catching raycasts, while
    // Button.interactable itself stays unchanged.
    canvasGroup.interactable = false;
    canvasGroup.blocksRaycasts = false;
  }

  public void EnableButtonInteractivity() {
    canvasGroup.interactable = true;
    canvasGroup.blocksRaycasts = true;
  }

  #endregion
}
