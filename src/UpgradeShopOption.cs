/*
 * Drives one card in the upgrade shop: a setup method fills it as a power-up, slot symbol, symbol
 * removal, power-up removal or reroll offer, then Initialize resets its button and animations.
 * Click dispatches on that kind to the shop manager or player inventory, and on success marks
 * bought items, moves focus to a neighbour and makes the card non-interactable. Update polls the
 * button's interactable flag each frame and plays the lid and price tweens whenever it flips, so
 * other methods only toggle the flag. Select and Deselect show and clear the name, description and
 * cost, and the event-system handlers play sounds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using TMPro;

public class UpgradeShopOption : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerDownHandler, ISubmitHandler
{
    enum Type
    {
        PowerUp,
        SlotSymbol,
        RemoveSymbol,
        RemovePowerUp,
        Reroll,
    }
    /// <summary>
    /// Kind set by the last setup call; Click and CheckIfUpgradeOption branch on it.
    /// </summary>
    Type type;

    public SlotSymbol SlotSymbol => slotSymbol;
    public PowerUp PowerUp => powerUp;
    public bool interactivityEnabled => buttonComponent.interactable;
    public bool HasBeenBought => hasBeenBought;

    [SerializeField] SlotSymbol slotSymbol;
    [SerializeField] PowerUp powerUp;
    string description;
    string displayName;
    int upgradeCost;
    [SerializeField] Image icon;
    [SerializeField] Transform lid;
    [SerializeField] GameObject levelUpArrow;
    [SerializeField] GameObject priceParent;
    [SerializeField] TextMeshProUGUI cardPrice;
    bool selected;
    Button buttonComponent;

    /// <summary>
    /// Tracks which visual state Update last animated to, so each flip of interactable starts its
    /// tweens once instead of every frame.
    /// </summary>
    bool visualsEnabled = true;

    void Update()
    {
        // Turning non-interactable shrinks the price and closes the lid; DOKill first stops any
        // running tween on the same transform so the two don't fight.
        if (!buttonComponent.interactable && visualsEnabled)
        {
            visualsEnabled = false;
            cardPrice.transform.parent.DOKill();
            cardPrice.transform.parent.DOScale(0, .3f).SetEase(Ease.InBack);
            lid.DOKill();
            lid.DOScaleY(1, .2f).SetEase(Ease.OutBack);
        }
        if (buttonComponent.interactable && !visualsEnabled)
        {
            visualsEnabled = true;
            cardPrice.transform.parent.DOKill();
            cardPrice.transform.parent.DOScale(1, .3f).SetEase(Ease.OutBack);
            lid.DOKill();
            lid.DOScaleY(0, .2f).SetEase(Ease.InBack);
        }
    }

    public void Select()
    {
        // The selected flag keeps repeated Select calls from reprinting the message, and disabled
        // cards show nothing.
        if (!selected && buttonComponent.interactable)
        {
            selected = true;

            Main.UIFeedbackManager.PrintMessageToDisplay(displayName + "\n\n" + description, 70f, .5f);
            Main.PlayerInventory.DisplayCoinCost(upgradeCost);
        }
    }

    public void Deselect()
    {
        // Clears only what a previous Select showed.
        if (selected)
        {
            selected = false;

            Main.UIFeedbackManager.ClearMessageDisplay();
            Main.PlayerInventory.ClearCostDisplay();
        }
    }

    public void SetupIcon(SlotSymbol _slotSymbol)
    {
        isLevelUpOption = false;
        // A symbol already owned is offered as a level-up, which switches the description and
        // shows the arrow in Initialize.
        if (Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(_slotSymbol))
        {
            isLevelUpOption = true;
            if (Main.UpgradeShopManager.debugPrints)
                Debug.Log("Setting up level up option for " + _slotSymbol.DisplayName);
        }

        slotSymbol = _slotSymbol;
        icon.sprite = _slotSymbol.Sprite;
        upgradeCost = _slotSymbol.UpgradeShopCost;
        cardPrice.text = _slotSymbol.UpgradeShopCost.ToString();
        // Wrapped in a TextMeshPro size tag so the text renders at 90%.
        description = "<size=90%>" + (isLevelUpOption ? slotSymbol.GetLevelUpDescription() : slotSymbol.GetDescription()) + "</size>";
        displayName = slotSymbol.displayNameLocalized.GetLocalizedString();
        type = Type.SlotSymbol;

        Initialize();
    }

    public void SetupIcon(PowerUp _powerUp)
    {
        isLevelUpOption = false;
        // Same level-up check, made against the power-up buttons held in inventory.
        if (Main.PowerUpsManager.PowerUpButtonsInInventory.Exists(button => button.PowerUp == _powerUp))
        {
            isLevelUpOption = true;
            if (Main.UpgradeShopManager.debugPrints)
                Debug.Log("Setting up level up option for " + _powerUp.displayName);
        }
        powerUp = _powerUp;
        icon.sprite = _powerUp.icon;
        upgradeCost = powerUp.UpgradeShopCost;
        cardPrice.text = _powerUp.UpgradeShopCost.ToString();
        description = "<size=90%>" + (isLevelUpOption ? powerUp.GetLevelUpDescription() : powerUp.GetDescription()) + "</size>";
        displayName = _powerUp.displayNameLocalized.GetLocalizedString();
        type = Type.PowerUp;

        Initialize();
    }

    public void SetupIconForSlotRemoval(int _cost, Sprite _sprite)
    {
        powerUp = null;
        slotSymbol = null;
        icon.sprite = _sprite;
        upgradeCost = _cost;
        cardPrice.text = _cost.ToString();
        // Removal cards hide the price, while the reroll card shows it.
        priceParent.SetActive(false);
        displayName = Main.LocalizationManager.upgradeShopOptionRemoveSymbol.GetLocalizedString();
        description = Main.LocalizationManager.upgradeShopOptionRemoveSymbolDescription.GetLocalizedString();
        type = Type.RemoveSymbol;

        Initialize();
    }

    public void SetupIconForPowerUpRemoval(int _cost, Sprite _sprite)
    {
        powerUp = null;
        slotSymbol = null;
        icon.sprite = _sprite;
        upgradeCost = _cost;
        cardPrice.text = _cost.ToString();
        priceParent.SetActive(false);
        displayName = Main.LocalizationManager.upgradeShopOptionRemovePowerUp.GetLocalizedString();
        description = Main.LocalizationManager.upgradeShopOptionRemovePowerUpDescription.GetLocalizedString();
        type = Type.RemovePowerUp;

        Initialize();
    }

    public void SetupIconForReroll(int _cost, Sprite _sprite)
    {
        powerUp = null;
        slotSymbol = null;
        icon.sprite = _sprite;
        upgradeCost = _cost;
        cardPrice.text = _cost.ToString();
        priceParent.SetActive(true);
        displayName = Main.LocalizationManager.upgradeShopOptionReroll.GetLocalizedString();
        description = Main.LocalizationManager.upgradeShopOptionRerollDescription.GetLocalizedString();
        // Fills the {value} placeholder in the localized text with the cost, so a cost of 5 puts 5
        // into the description.
        description = description.Replace("{value}", _cost.ToString());
        type = Type.Reroll;

        Initialize();
    }

    /// <summary>
    /// buttonComponent is assigned only here, so a setup method has to run before Update or the
    /// enable, disable, select and click methods use it.
    /// </summary>
    void Initialize()
    {
        levelUpArrow.SetActive(isLevelUpOption);

        cardPrice.transform.parent.DOKill();
        lid.DOKill();

        // SetUpdate(true) during the splash screen makes these tweens ignore Time.timeScale;
        // otherwise they follow scaled time.
        cardPrice.transform.parent.DOScale(1, .2f).SetEase(Ease.OutBack).SetUpdate(Main.GameManager.CurrentGameState == GameState.SplashScreen);
        lid.transform.DOScaleY(0, .2f).SetEase(Ease.InBack).SetUpdate(Main.GameManager.CurrentGameState == GameState.SplashScreen);

        buttonComponent = GetComponent<Button>();
        // Resets purchase state so a reused card can be bought again.
        buttonComponent.interactable = true;
        visualsEnabled = true;
        hasBeenBought = false;
    }

    bool hasBeenBought;

    public void DisableButton()
    {
        buttonComponent.interactable = false;
    }

    public void EnableButton()
    {
        // Bought cards stay disabled; otherwise the level-up check may turn the button straight
        // back off.
        if (!hasBeenBought)
        {
            buttonComponent.interactable = true;
            CheckIfUpgradeOption();
        }
    }

    public void Click()
    {
        bool canPick = false;
        bool hasToSelectAnotherOption = false;

        switch (type)
        {
            case Type.PowerUp:

                // Power-ups also pass the card's position among its siblings to the shop manager.
                if (Main.UpgradeShopManager.TryPickOption(powerUp, transform.GetSiblingIndex()))
                {
                    canPick = true;
                    hasBeenBought = true;
                    hasToSelectAnotherOption = true;
                }
                break;

            case Type.SlotSymbol:

                if (Main.UpgradeShopManager.TryPickOption(slotSymbol))
                {
                    hasToSelectAnotherOption = true;
                    hasBeenBought = true;
                    canPick = true;
                }
                break;

            case Type.RemoveSymbol:

                // Removal only checks that the player can afford it before opening the removal UI;
                // nothing is paid here, and the card is not marked bought.
                if (Main.PlayerInventory.HasCoins(upgradeCost))
                {
                    Main.UpgradeShopManager.EnableSlotRemovalUI();
                    canPick = true;
                    hasToSelectAnotherOption = false;
                }
                break;

            case Type.RemovePowerUp:

                if (Main.PlayerInventory.HasCoins(upgradeCost))
                {
                    Main.UpgradeShopManager.EnablePowerUpRemovalUI();
                    canPick = true;
                    hasToSelectAnotherOption = false;
                }
                break;

            case Type.Reroll:

                // Reroll pays at once and is not marked bought, so EnableInteractivity can
                // reactivate it.
                if (Main.PlayerInventory.TryToPay(upgradeCost))
                {
                    Main.UpgradeShopManager.Reroll();
                    canPick = true;
                    hasToSelectAnotherOption = false;
                }

                break;
        }

        if (canPick)
        {
            // After a purchase, focus moves to the first neighbour found right, down, up, then
            // left, so controller navigation keeps a target once this card goes dark.
            if (hasToSelectAnotherOption)
                (buttonComponent?.FindSelectableOnRight() ?? buttonComponent.FindSelectableOnDown() ?? buttonComponent.FindSelectableOnUp() ?? buttonComponent.FindSelectableOnLeft())?.Select();

            DisableInteractivity();
        }
    }

    public void DisableInteractivity()
    {
        // Only cards showing the level-up arrow shrink it away.
        if (levelUpArrow.activeSelf)
            levelUpArrow.transform.DOScale(0, .3f).SetEase(Ease.OutBack);

        // Update sees this change next frame and plays the closing animation.
        buttonComponent.interactable = false;
    }

    public virtual void EnableInteractivity()
    {
        // Bought cards never come back.
        if (hasBeenBought)
            return;

        if (levelUpArrow.activeSelf)
            levelUpArrow.transform.DOScale(1, .3f).SetEase(Ease.OutBack);

        buttonComponent.interactable = true;
        CheckIfUpgradeOption();
    }

    void CheckIfUpgradeOption()
    {
        // A level-up offer whose item is no longer in the inventory is disabled, so it cannot be
        // picked.
        if (type == Type.PowerUp)
        {
            if (powerUp != null && isLevelUpOption)
            {
                if (!Main.PowerUpsManager.PowerUpButtonsInInventory.Exists(button => button.PowerUp == powerUp))
                    buttonComponent.interactable = false;
            }
        }
        else if (type == Type.SlotSymbol)
        {
            if (slotSymbol != null && isLevelUpOption)
            {
                if (!Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(slotSymbol))
                    buttonComponent.interactable = false;
            }
        }
    }

    /// <summary>
    /// Scales the card to zero with an InBack overshoot of 1.1 over 0.2 seconds, then destroys its
    /// GameObject; SetUpdate(true) keeps this running even when Time.timeScale is zero.
    /// </summary>
    public void Destroy()
    {

        transform.DOScale(0, 0.2f).SetEase(Ease.InBack, 1.1f).OnComplete(() =>
        {
            Destroy(gameObject);
        }).SetUpdate(true);
    }
    /// <summary>
    /// True when the offered item was already owned at setup; only the two SetupIcon overloads set
    /// it.
    /// </summary>
    bool isLevelUpOption = false;

    #region Sounds

    public void OnSelect(BaseEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.upgradeShopOptionHighlight, this);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.upgradeShopOptionUnHighlight, this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Picks the buy or refusal sound only from whether the player holds upgradeCost coins.
        if (Main.PlayerInventory.HasCoins(upgradeCost))
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.upgradeShopOptionBuy, this);
        }
        else
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.upgradeShopOptionNope, this);
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        // Keyboard or controller submit gets the same sound choice as a pointer press.
        if (Main.PlayerInventory.HasCoins(upgradeCost))
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.upgradeShopOptionBuy, this);
        }
        else
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.upgradeShopOptionNope, this);
        }
    }

    #endregion
}
