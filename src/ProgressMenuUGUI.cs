/*
 * Shows a grid with an icon for every power-up and slot symbol whose unlock level is above 0. The
 * grid is built once on the first OnShow, and each later show sets every icon to locked or
 * unlocked. The panel slides in from 14 units to the left and back out, with interaction and
 * raycasts disabled while it is hidden. All icons share one description text and are relocalized
 * when the selected locale changes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using TMPro;

public class ProgressMenuUGUI : UIMenuScreenUGUI
{
    [SerializeField] private Transform displayParent;
    [SerializeField] private Button m_BackButton;
    [SerializeField] private Transform iconGrid;
    [SerializeField] private ProgressIcon progressIconPrefab;
    [SerializeField] private TextMeshProUGUI descriptionDisplay;

    [SerializeField] private CanvasGroup progressDisplayCanvasGroup;

    private List<ProgressIcon> icons = new List<ProgressIcon>();

    private bool initialized;

    private Vector3 displayPositionVisible;
    private Vector3 displayPositionHidden;

    private bool isDisplayVisible;
    
    /// <summary>
    /// Records the position set in the editor as the visible spot, then parks the panel 14 units to
    /// its left with input disabled until ShowDisplay runs.
    /// </summary>
    private void Start()
    {
        displayParent.gameObject.SetActive(true);
        displayPositionVisible = displayParent.position;
        displayPositionHidden = displayPositionVisible + Vector3.left * 14;
        displayParent.position = displayPositionHidden;
        progressDisplayCanvasGroup.interactable = false;
        progressDisplayCanvasGroup.blocksRaycasts = false;
    }

    private void InitializeIcons()
    {
        var symbols = new List<object>();
        symbols.AddRange(Main.BalancingConfig.AllPowerUps);
        symbols.AddRange(Main.BalancingConfig.AllSlotSymbols);
        
        //Put the demo symbols in front...
        
        symbols.Sort((a, b) =>
        {
            // bool CompareTo orders false before true, so comparing b to a puts entries with
            // includeInDemo set first; List.Sort is not stable, so order within each group may
            // change.
            var aIncludeDemo = (a as PowerUp)?.includeInDemo ?? ((SlotSymbol)a).includeInDemo;
            var bIncludeDemo = (b as PowerUp)?.includeInDemo ?? ((SlotSymbol)b).includeInDemo;
            return bIncludeDemo.CompareTo(aIncludeDemo);
        });
        
        foreach (var symbolObject in symbols)
        {
            int unlockLevel = (symbolObject as PowerUp)?.unlockFromLevel ?? ((SlotSymbol)symbolObject).unlockFromLevel;
            // Entries with an unlock level of 0 or below get no icon.
            if (unlockLevel > 0)
            {
                ProgressIcon icon = Instantiate(progressIconPrefab, iconGrid);
                if(symbolObject is PowerUp powerup)
                    icon.Setup(powerup, descriptionDisplay);
                else if(symbolObject is SlotSymbol slotSymbol)
                    icon.Setup(slotSymbol, descriptionDisplay);
                icons.Add(icon);
            }
        }

        // Set once, so later shows do not instantiate the icons again.
        initialized = true;
    }

    public override void OnShow()
    {
        descriptionDisplay.SetText("");
        if (!initialized)
            InitializeIcons();

        base.OnShow();

        // Every show reapplies each icon's Unlocked state, so unlocks earned since the last visit
        // appear.
        foreach (var icon in iconGrid.GetComponentsInChildren<ProgressIcon>())
        {
            if (icon.Unlocked)
                icon.Unlock();
            else
                icon.Lock();
        }
        
        Main.UIManager.DisableBlurOnly();

        ShowDisplay();
        
        // Focuses the first grid child's button so controller navigation starts inside the grid.
        if (iconGrid.childCount > 0 && iconGrid.GetChild(0) != null)
        {
            Debug.Log("Setting initial focus to first icon in grid");
            iconGrid.GetChild(0).GetComponent<ProgressIcon>().buttonComponent.Select();
        }
    }

    public override void OnHide()
    {
        HideDisplay();
    }

    public override void RegisterCallbacks()
    {
        m_BackButton.onClick.AddListener(() =>
        {
            Main.UIManager.CloseCurrentUIScreen();
            descriptionDisplay.SetText("");
        });
    }

    private void ShowDisplay()
    {
        // The flag stops repeated show or hide calls from replaying the slide and the sound.
        if (!isDisplayVisible)
        {
            progressDisplayCanvasGroup.interactable = true;
            progressDisplayCanvasGroup.blocksRaycasts = true;
            displayParent.DOKill();
            // SetUpdate(true) runs the tween on unscaled time, so it still animates while the game
            // is paused with timeScale 0.
            displayParent.DOMove(displayPositionVisible, 0.3f).SetEase(Ease.OutBack, 1.2f).SetUpdate(true);
            Main.AudioManager.PlayEvent(Main.AudioManager.modShopAppear, this);
            isDisplayVisible = true;
        }
    }

    private void HideDisplay()
    {
        if (isDisplayVisible)
        {
            progressDisplayCanvasGroup.interactable = false;
            progressDisplayCanvasGroup.blocksRaycasts = false;
            displayParent.DOKill();
            displayParent.DOMove(displayPositionHidden, 0.3f).SetEase(Ease.InBack, 1.2f).SetUpdate(true);
            Main.AudioManager.PlayEvent(Main.AudioManager.modShopDisappear, this);
            isDisplayVisible = false;
            // Blur comes back only when the panel actually hides, undoing the DisableBlurOnly call
            // made in OnShow.
            Main.UIManager.EnableBlurOnly();
        }
    }

    /// <summary>
    /// Left empty and the base is not called; OnShow selects the first icon itself.
    /// </summary>
    protected override void SetInitialFocus()
    {
    }

    private void OnEnable()
    {
        // Subscribed while enabled and removed on disable, so a disabled menu receives no locale
        // events.
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
    }

    private void OnDisable()
    {
        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }

    private void OnLocaleChanged(UnityEngine.Localization.Locale newLocale)
    {
        foreach (var icon in icons)
        {
            icon.UpdateLocalization();
        }
    }
}
