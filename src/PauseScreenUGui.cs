/*
 * A pause menu whose buttons each hand off to a manager: continue unpauses, and the two new-game
 * buttons open a safety dialog for campaign or endless mode. The remaining buttons open the shop,
 * progress, settings and credits screens or the quit dialog.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PauseScreenUGui : UIMenuScreenUGUI
{
    [SerializeField] private Button m_ContinueButton;
    [SerializeField] private Button m_NewGameButton;
    [SerializeField] private Button m_EndlessModeButton;
    [SerializeField] private Button m_ModifierShopButton;
    [SerializeField] private Button m_ProgressButton;
    [SerializeField] private Button m_SettingsButton;
    [SerializeField] private Button m_CreditsButton;
    [SerializeField] private Button m_QuitButton;

    public override void RegisterCallbacks()
    {
        m_ContinueButton.onClick.AddListener(() => { Main.GameManager.UnPauseGame(); });
        m_NewGameButton.onClick.AddListener(() => { Main.GameManager.StartNewGameSafetyDialog(GameMode.Campaign); });
        m_EndlessModeButton.onClick.AddListener(() => { Main.GameManager.StartNewGameSafetyDialog(GameMode.Endless); });
        m_ModifierShopButton.onClick.AddListener(() => { Main.UIManager.OpenModMenu(); });
        m_ProgressButton.onClick.AddListener(() => { Main.UIManager.OpenProgressMenu(); });
        m_SettingsButton.onClick.AddListener(() => { Main.UIManager.OpenSettingsMenu(); });
        m_CreditsButton.onClick.AddListener(() => { Main.UIManager.OpenCreditsMenu(); });
        m_QuitButton.onClick.AddListener(() => { Main.ApplicationManager.ShowQuitDialog(); });
    }

    public override void OnShow()
    {
        // After the base show logic runs, the endless mode manager refreshes button interactivity
        // each time the menu opens.
        base.OnShow();
        Main.EndlessModeManager.SetButtonInteractivity();
    }
}
