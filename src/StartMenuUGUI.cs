/*
 * Main menu screen that maps each button to a single manager call: starting a campaign or endless
 * game, opening the modifier shop, progress, settings or credits menus, or the quit dialog. Every
 * listener only delegates, so what each action actually does lives in the managers.
 */
using UnityEngine;
using TMPro;
using GamedevHelpers;
using UnityEngine.UI;
using DG.Tweening;

public class StartMenuUGUI : UIMenuScreenUGUI
{
    [SerializeField] private Button m_NewGameButton;
    [SerializeField] private Button m_EndlessModeButton;
    [SerializeField] private Button m_ModifierShopButton;
    [SerializeField] private Button m_ProgressButton;
    [SerializeField] private Button m_SettingsButton;
    [SerializeField] private Button m_CreditsButton;
    [SerializeField] private Button m_QuitButton;
    
    public override void RegisterCallbacks()
    {
        m_NewGameButton.onClick.AddListener(() => 
        {
            Main.GameManager.StartNewGame(GameMode.Campaign);
        });
        
        m_EndlessModeButton.onClick.AddListener(() => 
        {
            Main.GameManager.StartNewGame(GameMode.Endless);
        });
        
        m_ModifierShopButton.onClick.AddListener(() => 
        {
            Main.UIManager.OpenModMenu();
        });
        
        m_ProgressButton.onClick.AddListener(() => 
        {
            Main.UIManager.OpenProgressMenu();
        });
        
        m_SettingsButton.onClick.AddListener(() =>
        {
            Main.UIManager.OpenSettingsMenu();
        });

        m_CreditsButton.onClick.AddListener(() =>
        {
            Main.UIManager.OpenCreditsMenu();
        });

        m_QuitButton.onClick.AddListener(() =>
        {
            // Quit shows a dialog through ApplicationManager instead of closing the application
            // here.
            Main.ApplicationManager.ShowQuitDialog();
        });
    }

    /// <summary>
    /// Lets EndlessModeManager update button interactivity every time the menu appears, not just
    /// once.
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();
        Main.EndlessModeManager.SetButtonInteractivity();
    }
}
