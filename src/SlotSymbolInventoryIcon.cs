/*
 * Represents one slot symbol in the inventory. Initialize stores the symbol and shows its sprite,
 * and Select prints the symbol's description and current level. While slot removal mode is active
 * and the cost can be paid, RemoveSymbolFromInventory removes the symbol from the wheels, closes
 * the removal UI, and shrinks and then destroys the icon.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotSymbolInventoryIcon : MonoBehaviour
{
    [SerializeField] SpriteRenderer icon;
    Button buttonComponent;
    SlotSymbol slotSymbol;

    public SlotSymbol SlotSymbol => slotSymbol;
    
    public Button ButtonComponent => buttonComponent;

    private void Start()
    {
        // Fetched in Start, so ButtonComponent is null until Start has run.
        buttonComponent = GetComponent<Button>();
    }
    
    public void Initialize(SlotSymbol _slotSymbol)
    {
        slotSymbol = _slotSymbol;
        icon.sprite = slotSymbol.Sprite;
    }

    public void Select()
    {
        Main.UIFeedbackManager.PrintMessageToDisplay("<size=90%>" + slotSymbol.GetDescription() +
                                                     "\n\n" + Main.LocalizationManager.miscItemLevel.GetLocalizedString() +
                                                     slotSymbol.CurrentLevel + "</size>");
    }

    public void RemoveSymbolFromInventory()
    {
        if (Main.UpgradeShopManager.SlotRemovalModeActive && Main.PlayerInventory.TryToPay(Main.BalancingConfig.RemoveSlotSymbolCost))
        {
            Main.SpinnerWheelManager.RemoveSlotSymbol(slotSymbol);
            Main.UpgradeShopManager.DisableSlotRemovalUI();
            transform.DOScale(0, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }
}
