/*
 * Wraps the modifier shop: showing it turns off only the blur and opens the shop display, hiding
 * it closes the shop and its tutorial notes, and the back button closes this screen.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ModMenuUGUI : UIMenuScreenUGUI
{
    [SerializeField] private Button m_BackButton;

    public override void RegisterCallbacks()
    {
        m_BackButton.onClick.AddListener(() =>
        {
            Main.UIManager.CloseCurrentUIScreen();
        });
    }

    public override void OnShow()
    {
        Main.UIManager.DisableBlurOnly();
        Main.ModifierManager.ShowShopDisplay();
    }

    public override void OnHide()
    {
        Main.ModifierManager.HideShopDisplay();
        Main.TutorialManager.CloseTutorialNotesModShop();
    }

    protected override void SetInitialFocus()
    {
        return;
    }
}
