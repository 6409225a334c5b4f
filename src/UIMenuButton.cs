using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;
using Febucci.UI;


/// <summary>
/// Feedback for one menu entry: highlight sound and small shake on select, click sound and larger
/// shake on submit or pointer down, and an optional typed tooltip while selected.
/// </summary>
public class UIMenuButton : MonoBehaviour, ISelectHandler, ISubmitHandler, IDeselectHandler, IPointerDownHandler
{
    [SerializeField] private TextMeshProUGUI buttonLabel;
    [SerializeField] private Image selectionLine;
    [SerializeField] private Image lockIcon;
    [SerializeField] private Button buttonComponent;

    [Header("Tooltip")]
    [SerializeField] private TypewriterByCharacter tooltipDisplay;
    [SerializeField] private bool useToolTip;
    [SerializeField] private LocalizedString tooltipText;
    [SerializeField] private LocalizedString tooltipTextDemo;

    private void Start()
    {
    }

    /// <summary>
    /// Locks the button, making it unclickable.
    /// </summary>
    public void LockButton()
    {
        lockIcon.gameObject.SetActive(true);
        buttonLabel.color = Main.UIManager.buttonColorLocked;
        selectionLine.color = Main.UIManager.buttonColorLocked;
        buttonComponent.onClick.RemoveAllListeners(); // Remove any listeners
    }

    /// <summary>
    /// Unlocks the button, making it clickable.
    /// </summary>
    public void UnlockButton(System.Action onClickActions)
    {
        lockIcon.gameObject.SetActive(false);
        buttonLabel.color = Main.UIManager.buttonColorUnlocked;
        selectionLine.color = Main.UIManager.buttonColorUnlocked;
        // Listeners accumulate, so unlocking twice without a LockButton in between runs the action
        // twice per click.
        buttonComponent.onClick.AddListener(() => onClickActions?.Invoke());
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.uiClickA, this);
        Main.UIFeedbackManager.ScreenShakeNew(Vector3.up * 1f);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.uiClickA, this);
        Main.UIFeedbackManager.ScreenShakeNew(Vector3.up * 1f);
    }

    // Handle the onSelect event to play a sound when the button is highlighted
    public void OnSelect(BaseEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.uiHighlightA, this);
        Main.UIFeedbackManager.ScreenShakeNew(Vector3.up * 0.4f);

        if (useToolTip && tooltipDisplay != null)
        {
            tooltipDisplay.gameObject.SetActive(true);

            // SetActive(true) does not make it active in the hierarchy if a parent is inactive;
            // the typewriter is only started when it can actually run.
            if (tooltipDisplay.gameObject.activeInHierarchy)
            {
                tooltipDisplay.ShowText(tooltipText.GetLocalizedString());
            }
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (useToolTip && tooltipDisplay != null)
        {
            // The text is cleared before hiding so the old tooltip does not flash when the object
            // is shown again.
            tooltipDisplay.GetComponent<TextMeshProUGUI>().SetText("");
            tooltipDisplay.gameObject.SetActive(false);
        }
    }
}
