using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One entry of the progress screen's grid: a power-up or slot symbol that unlocks from a level,
/// shown locked or unlocked. While its button has focus, the item's name and description are
/// written into the screen's shared description display.
/// </summary>
public class ProgressIcon : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] public Button buttonComponent;

    private PowerUp powerUp;
    private SlotSymbol slotSymbol;
    private TextMeshProUGUI descriptionDisplay;
    private string shownDescription;
    private bool selected;

    /// <summary>
    /// Read live, so unlocks made since the grid was built show on the next visit.
    /// </summary>
    public bool Unlocked => powerUp != null ? powerUp.Unlocked : slotSymbol.Unlocked;

    public void Setup(PowerUp _powerUp, TextMeshProUGUI _descriptionDisplay)
    {
        powerUp = _powerUp;
        descriptionDisplay = _descriptionDisplay;
        icon.sprite = _powerUp.icon;
    }

    public void Setup(SlotSymbol _slotSymbol, TextMeshProUGUI _descriptionDisplay)
    {
        slotSymbol = _slotSymbol;
        descriptionDisplay = _descriptionDisplay;
        icon.sprite = _slotSymbol.Sprite;
    }

    public void Lock()
    {
        lockIcon.SetActive(true);
        icon.color = Main.UIManager.buttonColorLocked;
    }

    public void Unlock()
    {
        lockIcon.SetActive(false);
        icon.color = Main.UIManager.buttonColorUnlocked;
    }

    /// <summary>
    /// Rewrites the description only while the display still shows this icon's text.
    /// </summary>
    public void UpdateLocalization()
    {
        if (shownDescription != null && descriptionDisplay.text == shownDescription)
        {
            ShowDescription();
        }
    }

    /// <summary>
    /// Follows the EventSystem's selection, so focus moved by keys, pad or pointer all show the
    /// description, wherever the button sits under this icon.
    /// </summary>
    private void Update()
    {
        bool isSelected = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == buttonComponent.gameObject;
        if (isSelected && !selected)
        {
            ShowDescription();
        }
        selected = isSelected;
    }

    private void OnDisable()
    {
        // A hidden screen starts over, so focus landing here on the next show writes the text again.
        selected = false;
    }

    private void ShowDescription()
    {
        string displayName = powerUp != null ? powerUp.displayNameLocalized.GetLocalizedString() : slotSymbol.displayNameLocalized.GetLocalizedString();
        string description = powerUp != null ? powerUp.GetDescription() : slotSymbol.GetDescription();
        shownDescription = displayName + "\n\n<size=90%>" + description + "</size>";
        descriptionDisplay.SetText(shownDescription);
    }
}
