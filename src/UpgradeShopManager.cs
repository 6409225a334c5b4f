using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Febucci.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UpgradeShopManager : MonoBehaviour
{
    [SerializeField]
    private int slotSymbolOptions = 3;

    [SerializeField]
    private int powerUpOptions = 3;

    [SerializeField]
    private Transform pickerParent;

    [SerializeField]
    private Transform titleSymbols;

    [SerializeField]
    private LayoutGroup layoutGroupSlotOptions;

    [SerializeField]
    private LayoutGroup layoutGroupPowerUpOptions;

    [SerializeField]
    private UpgradeShopOption optionPrefab;

    [SerializeField]
    private UpgradeShopOption optionPrefabPowerUps;

    [SerializeField]
    private CanvasGroup canvasGroup;

    private List<UpgradeShopOption> optionsSlotSymbols = new List<UpgradeShopOption>();

    private List<UpgradeShopOption> optionsPowerUps = new List<UpgradeShopOption>();

    [SerializeField]
    private Sprite spriteRemoveSymbol;

    [SerializeField]
    private Sprite spriteReroll;

    private bool pickerActive;

    public bool PickerActive => pickerActive;

    public List<UpgradeShopOption> OptionsSlotSymbols => optionsSlotSymbols;

    public List<UpgradeShopOption> OptionsPowerUps => optionsPowerUps;

    private UpgradeShopOption optionSlotRemoval;

    private UpgradeShopOption optionPowerupRemoval;

    private UpgradeShopOption optionReroll;

    [SerializeField]
    private bool slotRemovalModeActive;

    public bool SlotRemovalModeActive => slotRemovalModeActive;

    [SerializeField] private bool powerUpRemovalModeActive;
    public bool PowerUpRemovalModeActive => powerUpRemovalModeActive;

    private Coroutine buttonDisableRoutine;

    private bool powerUpGroupVisible = true;

    private Vector3 powerUpGroupPosHidden;

    private Vector3 powerUpGroupPosVisible;

    private bool titlesVisible;

    private bool IsStartShop =>
        Main.EncounterManager.CurrentEncounterIndex > 0 && Main.EncounterManager.EncountersDefeatedThisRun == 0 ||
        Main.GameManager.CurrentGameMode == GameMode.Endless && Main.EncounterManager.EncountersDefeatedThisRun == 0;

    private Coroutine rerollCoroutine;

    private Vector3 titleSymbolsPosHidden;

    private Vector3 titleSymbolsPosVisible;

    private float titleSymbolsOriginalScaleY;

    [SerializeField]
    [Header("Debug")]
    public bool debugPrints;

    [SerializeField]
    private bool overrideShopOptions = true;

    [SerializeField]
    private SlotSymbol[] symbolsAlwaysShowInEditor;

    [SerializeField]
    private PowerUp[] powerUpsAlwaysShowInEditor;

    private List<SlotSymbol> symbolsLoadedFromPreviousSession = new List<SlotSymbol>();

    private List<PowerUp> powerUpsLoadedFromPreviousSession = new List<PowerUp>();

    private void Start()
    {
        pickerParent.gameObject.SetActive(true);

        powerUpGroupPosVisible = layoutGroupPowerUpOptions.transform.position;
        powerUpGroupPosHidden = powerUpGroupPosVisible + Vector3.up * 2;

        titleSymbolsPosVisible = titleSymbols.transform.localPosition;
        titleSymbolsPosHidden = titleSymbolsPosVisible + Vector3.down * 75;

        titleSymbols.transform.localPosition = titleSymbolsPosHidden;
        titleSymbolsOriginalScaleY = titleSymbols.transform.localScale.y;
        Vector3 localScale = titleSymbols.transform.localScale;
        localScale.y = 0;
        titleSymbols.transform.localScale = localScale;
    }

    public void ApplyLoadedGameSession(GameSession loadedGameSession)
    {
        if (loadedGameSession.wasUpgradeShop == 1)
        {
            foreach (string guid in loadedGameSession.optionsSlotSymbolsGUIDs)
            {
                SlotSymbol symbol = Main
                    .BalancingConfig.AllSlotSymbols.FirstOrDefault(s => s.UniqueID == guid);
                if (symbol != null)
                {
                    symbolsLoadedFromPreviousSession.Add(symbol);
                }
            }

            foreach (string guid in loadedGameSession.optionsPowerUpsGUIDs)
            {
                PowerUp powerUp = Main.BalancingConfig.AllPowerUps.FirstOrDefault(p => p.UniqueID == guid);
                if (powerUp != null)
                {
                    powerUpsLoadedFromPreviousSession.Add(powerUp);
                }
            }

            HandleUpgradeShopEnter();
            wasPopulatedFromLoadedSession = true;
        }
    }

    public void ShowPicker(bool showPowerUps)
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        StartCoroutine(ShowPickerCoroutine(showPowerUps));

        if (Main.SaveGameManager.TutorialProgress.firstSymbolBought)
        {
            Main.SpinnerWheelManager.ShowSymbolsInventory();
        }

        if (showPowerUps)
        {
            Main.LidManager.ClosePowerUpsLid();
        }

        ShowTitles();
    }

    public void HidePicker()
    {
        Main.SpinnerWheelManager.HideSymbolsInventory();
        StartCoroutine(HidePickerCoroutine(default));

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        Main.LidManager.OpenPowerUpsLid(null);

        HideTitles();
    }

    private void ShowTitles()
    {
        if (!titlesVisible)
        {
            DOTween.Kill(titleSymbols);
            titlesVisible = true;
            titleSymbols.DOScaleY(titleSymbolsOriginalScaleY, 0.2f);
            titleSymbols.transform.DOLocalMove(titleSymbolsPosVisible, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        }
    }

    private void HideTitles()
    {
        if (titlesVisible)
        {
            DOTween.Kill(titleSymbols);
            titlesVisible = false;
            titleSymbols.DOScaleY(0, 0.2f);
            titleSymbols.transform.DOLocalMove(titleSymbolsPosHidden, 0.2f).SetEase(Ease.InBack).SetUpdate(true);
        }
    }

    private IEnumerator ShowPickerCoroutine(bool showPowerUps)
    {
        if (showPowerUps)
        {
            Main.PowerUpsManager.ShowPowerUpsBar(false, false);
        }

        // Show message
        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.upgradeShopBuyUpgrades.GetLocalizedString(), yOffset: 70.0f, speedMul: 0.5f);

        pickerActive = true;

        Main.LidManager.CloseEncounterLid();
        Main.LidManager.CloseWheelsLid();

        if (showPowerUps)
        {
            Main.LidManager.ClosePowerUpsLid();
        }

        SelectFirstSymbolOption();

        Timing.InvokeDelayed(() =>
        {
            Main.ContinueButtonManager.Show();
            Main.ContinueButtonManager.RegisterPointerDownEvent(() => { HidePicker(); });
        }, 0.75f);

        yield return null;
    }

    private IEnumerator HidePickerCoroutine(SlotSymbol pickedOption)
    {
        Main.ContinueButtonManager.Hide();
        Main.UIFeedbackManager.ClearMessageDisplay();

        pickerActive = false;

        Main.LidManager.OpenEncounterLid(null);
        Main.LidManager.OpenWheelsLid(null);
        Main.PowerUpsManager.HidePowerUpsBar();
        Main.LidManager.OpenPowerUpsLid(null);

        DestroyOptions();

        if (pickedOption)
        {
            Main.SpinnerWheelManager.AddSlotSymbol(pickedOption);
        }

        if (IsStartShop)
        {
            Main.GameManager.SwitchState(GameState.NewLevel, gameObject);
        }
        else
        {
            Main.GameManager.SwitchState(GameState.MoveToNextEncounter, gameObject);
        }

        Main.PowerUpsManager.HidePowerUpsBar();

        yield return null;
    }

    private void DestroyOptions()
    {
        if (rerollCoroutine != null)
        {
            StopCoroutine(rerollCoroutine);
            rerollCoroutine = null;
        }

        List<UpgradeShopOption> copy = new List<UpgradeShopOption>();
        copy.AddRange(optionsSlotSymbols);
        copy.AddRange(optionsPowerUps);
        optionsSlotSymbols.Clear();
        optionsPowerUps.Clear();
        foreach (UpgradeShopOption option in copy)
        {
            if (option)
            {
                option.Destroy();
            }
        }

        if (optionSlotRemoval)
        {
            optionSlotRemoval.Destroy();
            optionSlotRemoval = null;
        }

        if (optionPowerupRemoval)
        {
            optionPowerupRemoval.Destroy();
            optionPowerupRemoval = null;
        }

        if (optionReroll)
        {
            optionReroll.Destroy();
            optionReroll = null;
        }
    }

    public void AddUpgradeOptionSlotSymbol(SlotSymbol slotSymbol)
    {
        if (optionsSlotSymbols == null)
        {
            optionsSlotSymbols = new List<UpgradeShopOption>();
        }

        UpgradeShopOption option = Instantiate(optionPrefab, layoutGroupSlotOptions.transform);
        option.SetupIcon(slotSymbol);

        optionsSlotSymbols.Add(option);
    }

    public void AddUpgradeOptionPowerUp(PowerUp powerUp)
    {
        if (optionsPowerUps == null)
        {
            optionsPowerUps = new List<UpgradeShopOption>();
        }

        UpgradeShopOption option = Instantiate(optionPrefabPowerUps, layoutGroupPowerUpOptions.transform);
        option.SetupIcon(powerUp);

        optionsPowerUps.Add(option);
    }

    public void AddUpgradeOptionRemoveSlotSymbol()
    {
        UpgradeShopOption option = Instantiate(optionPrefab, layoutGroupSlotOptions.transform);
        option.SetupIconForSlotRemoval(Main.BalancingConfig.RemoveSlotSymbolCost, spriteRemoveSymbol);
        optionSlotRemoval = option;
    }

    public void AddUpgradeOptionRemovePowerUps()
    {
        UpgradeShopOption option = Instantiate(optionPrefabPowerUps, layoutGroupPowerUpOptions.transform);
        option.SetupIconForPowerUpRemoval(Main.BalancingConfig.RemovePowerUpCost, spriteRemoveSymbol);
        optionPowerupRemoval = option;
    }

    public void AddOptionReroll()
    {
        UpgradeShopOption option = Instantiate(optionPrefab, layoutGroupSlotOptions.transform);
        int rerollCost = IsStartShop ? 0 : Main.BalancingConfig.RerollShopCost;
        option.SetupIconForReroll(rerollCost, spriteReroll);
        optionReroll = option;
    }

    /// <summary>
    /// Tries to pay for the symbol -> adds it to inventory in that case. Returns true if symbol was added, returns false if not enough currency or max symbols reached
    /// </summary>
    public bool TryPickOption(SlotSymbol pickedOption)
    {
        if (!Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(pickedOption) && Main.SpinnerWheelManager.SlotSymbolsInInventory.Count >= Main.SpinnerWheelManager.MaxSymbols)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscMaxSymbolsReached.GetLocalizedString(), yOffset: 70.0f, speedMul: 0.5f);

            return false;
        }

        if (Main.PlayerInventory.TryToPay(pickedOption.UpgradeShopCost))
        {
            if (Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(pickedOption))
            {
                Main.SpinnerWheelManager.SlotSymbolsInInventory.Find(s => s == pickedOption).LevelUp();
            }
            else
            {
                Main.SpinnerWheelManager.AddSlotSymbol(pickedOption);
            }

            if (Main.SpinnerWheelManager.SlotSymbolsInInventory.Count > 3 && optionSlotRemoval)
            {
                optionSlotRemoval.EnableInteractivity();
            }

            Main.SaveGameManager.TutorialProgress.firstSymbolBought = true;
            Main.SaveGameManager.SaveTutorialProgress();
            Main.SpinnerWheelManager.ShowSymbolsInventory();

            return true;
        }

        return false;
    }

    public bool TryPickOption(PowerUp pickedOption, int siblingIndex)
    {
        foreach (PowerUpButton button in Main.PowerUpsManager.PowerUpButtonsInInventory)
        {
            if (button.PowerUp == pickedOption && button.PowerUp.CurrentLevel >= button.PowerUp.MaxLevel)
            {
                Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.upgradeShopMaxLevelReached.GetLocalizedString(), yOffset: 70.0f, speedMul: 0.5f);

                return false;
            }
        }

        if (Main.PlayerInventory.TryToPay(pickedOption.UpgradeShopCost))
        {
            bool added = false;
            foreach (PowerUpButton button in Main.PowerUpsManager.PowerUpButtonsInInventory)
            {
                if (button.PowerUp == pickedOption)
                {
                    added = true;

                    button.PowerUp.LevelUp();
                    return true;
                }
            }

            if (optionPowerupRemoval)
            {
                optionPowerupRemoval.EnableInteractivity();
            }

            if (!added)
            {
                Main.PowerUpsManager.AddPowerUp(pickedOption, siblingIndex);
            }

            return true;
        }

        return false;
    }

    public void EnableSlotRemovalUI()
    {
        if (buttonDisableRoutine != null)
        {
            StopCoroutine(buttonDisableRoutine);
        }

        buttonDisableRoutine = StartCoroutine(DisableOptionButtonsCoroutine());

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        slotRemovalModeActive = true;

        Main.ContinueButtonManager.Show();
        Main.ContinueButtonManager.SetToCancelSprite();
        Main.ContinueButtonManager.RegisterPointerDownEvent(() =>
        {
            CancelSlotRemoval();
        });

        Main.SpinnerWheelManager.SelectFirstSlotSymbolInventoryButton();
    }

    public void DisableSlotRemovalUI()
    {
        if (buttonDisableRoutine != null)
        {
            StopCoroutine(buttonDisableRoutine);
        }

        buttonDisableRoutine = StartCoroutine(EnableOptionButtonsCoroutine());

        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        slotRemovalModeActive = false;

        Main.ContinueButtonManager.Show();
        Main.ContinueButtonManager.ResetSprite();
        Main.ContinueButtonManager.RegisterPointerDownEvent(() =>
        {
            HidePicker();
        });

        SelectFirstSymbolOption();

        if (Main.SpinnerWheelManager.SlotSymbolsInInventory.Count <= 3)
        {
            optionSlotRemoval.DisableInteractivity();
        }
        else
        {
            optionSlotRemoval.EnableInteractivity();
        }

        if (IsStartShop)
        {
            optionReroll.EnableInteractivity();
        }
    }

    public void CancelSlotRemoval()
    {
        if (buttonDisableRoutine != null)
        {
            StopCoroutine(buttonDisableRoutine);
        }

        buttonDisableRoutine = StartCoroutine(EnableOptionButtonsCoroutine());

        DisableSlotRemovalUI();
        optionSlotRemoval.SetupIconForSlotRemoval(Main.BalancingConfig.RemoveSlotSymbolCost, spriteRemoveSymbol);
    }

    public void EnablePowerUpRemovalUI()
    {
        if (buttonDisableRoutine != null)
        {
            StopCoroutine(buttonDisableRoutine);
        }

        buttonDisableRoutine = StartCoroutine(DisableOptionButtonsCoroutine());

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        powerUpRemovalModeActive = true;

        Main.SpinnerWheelManager.DisableSymbolsInventoryInteraction();

        Main.ContinueButtonManager.Show();
        Main.ContinueButtonManager.SetToCancelSprite();
        Main.ContinueButtonManager.RegisterPointerDownEvent(() =>
        {
            CancelPowerUpRemoval();
        });

        foreach (PowerUpButton button in Main.PowerUpsManager.PowerUpButtonsInInventory)
        {
            button.EnableButton();
        }

        HidePowerUpOptions();
        Main.LidManager.OpenPowerUpsLid(null);
        Main.PowerUpsManager.EnableButtonInteractivity();
        Main.PowerUpsManager.SelectFirstPowerUp();
    }

    public void DisablePowerUpRemovalUI()
    {
        if (buttonDisableRoutine != null)
        {
            StopCoroutine(buttonDisableRoutine);
        }

        buttonDisableRoutine = StartCoroutine(EnableOptionButtonsCoroutine());

        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        powerUpRemovalModeActive = false;

        Main.SpinnerWheelManager.EnableSymbolsInventoryInteraction();

        ShowPowerUpOptions();
        Main.LidManager.ClosePowerUpsLid();
        Main.PowerUpsManager.DisableButtonInteractivity();

        Main.ContinueButtonManager.Show();
        Main.ContinueButtonManager.ResetSprite();
        Main.ContinueButtonManager.RegisterPointerDownEvent(() =>
        {
            HidePicker();
        });

        SelectFirstPowerUpOption();

        if (Main.PowerUpsManager.PowerUpButtonsInInventory.Count > 0)
        {
            optionPowerupRemoval.EnableInteractivity();
        }
        else
        {
            optionPowerupRemoval.DisableInteractivity();
        }

        foreach (PowerUpButton button in Main.PowerUpsManager.PowerUpButtonsInInventory)
        {
            button.EnableButton();
        }

        if (IsStartShop)
        {
            optionReroll.EnableInteractivity();
        }
    }

    public void CancelPowerUpRemoval()
    {
        if (buttonDisableRoutine != null)
        {
            StopCoroutine(buttonDisableRoutine);
        }

        buttonDisableRoutine = StartCoroutine(EnableOptionButtonsCoroutine());

        DisablePowerUpRemovalUI();
        optionPowerupRemoval.SetupIconForPowerUpRemoval(Main.BalancingConfig.RemovePowerUpCost, spriteRemoveSymbol);
    }

    private IEnumerator DisableOptionButtonsCoroutine()
    {
        foreach (UpgradeShopOption option in optionsSlotSymbols)
        {
            if (!option.HasBeenBought)
            {
                option.DisableButton();
                yield return new WaitForSeconds(0.02f);
            }
        }

        foreach (UpgradeShopOption option in optionsPowerUps)
        {
            if (!option.HasBeenBought)
            {
                option.DisableButton();
                yield return new WaitForSeconds(0.02f);
            }
        }

        optionReroll.DisableButton();
    }

    private IEnumerator EnableOptionButtonsCoroutine()
    {
        foreach (UpgradeShopOption option in optionsSlotSymbols)
        {
            if (!option.HasBeenBought)
            {
                option.EnableButton();
                yield return new WaitForSeconds(0.02f);
            }
        }

        foreach (UpgradeShopOption option in optionsPowerUps)
        {
            if (!option.HasBeenBought)
            {
                option.EnableButton();
                yield return new WaitForSeconds(0.02f);
            }
        }

        if (rerollsLeft > 0)
        {
            optionReroll.EnableButton();
        }
    }

    private void ShowPowerUpOptions()
    {
        if (!powerUpGroupVisible)
        {
            DOTween.Kill(layoutGroupPowerUpOptions.transform);

            layoutGroupPowerUpOptions.transform.DOMove(powerUpGroupPosVisible, 0.3f).SetEase(Ease.OutBack);
            layoutGroupPowerUpOptions.transform.DOScaleY(1, 0.3f).SetEase(Ease.OutBack);
            powerUpGroupVisible = true;
        }
    }

    private void HidePowerUpOptions()
    {
        if (powerUpGroupVisible)
        {
            DOTween.Kill(layoutGroupPowerUpOptions.transform);

            layoutGroupPowerUpOptions.transform.DOMove(powerUpGroupPosHidden, 0.3f).SetEase(Ease.InBack);
            layoutGroupPowerUpOptions.transform.DOScaleY(0, 0.3f).SetEase(Ease.InBack);
            powerUpGroupVisible = false;
        }
    }

    private int rerollsLeft;

    public void Reroll()
    {
        rerollCoroutine = StartCoroutine(RerollCoroutine());
    }

    private IEnumerator RerollCoroutine()
    {
        List<SlotSymbol> newSymbols = Main.UnlockManager.GetRandomUnlockedSlotSymbols(optionsSlotSymbols.Count);
        List<PowerUp> newPowerUps = Main.UnlockManager.GetRandomUnlockedPowerUps(optionsPowerUps.Count);

        Main.AudioManager.PlayEvent(Main.AudioManager.upgradeShopReroll, this);

        optionReroll.DisableInteractivity();
        for (int i = 0; i < optionsSlotSymbols.Count; i++)
        {
            optionsSlotSymbols[i].DisableInteractivity();
        }
        for (int i = 0; i < optionsPowerUps.Count; i++)
        {
            optionsPowerUps[i].DisableInteractivity();
        }

        yield return new WaitForSecondsRealtime(0.2f);

        for (int i = 0; i < optionsSlotSymbols.Count; i++)
        {
            UpgradeShopOption option = optionsSlotSymbols[i];

            if (!option.HasBeenBought || Main.BalancingConfig.rerollUnlocksBoughtItems || IsStartShop)
            {
                if (newSymbols.Count > 0)
                {
                    option.SetupIcon(newSymbols[0]);
                    newSymbols.RemoveAt(0);
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        for (int i = 0; i < optionsPowerUps.Count; i++)
        {
            UpgradeShopOption option = optionsPowerUps[i];

            if (!option.HasBeenBought || Main.BalancingConfig.rerollUnlocksBoughtItems || IsStartShop)
            {
                if (newPowerUps.Count > 0)
                {
                    option.SetupIcon(newPowerUps[0]);
                    newPowerUps.RemoveAt(0);
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        rerollsLeft--;
        if (rerollsLeft > 0 || IsStartShop)
        {
            optionReroll.EnableInteractivity();
        }

        yield return new WaitForSecondsRealtime(0.1f);

        SelectFirstSymbolOption();

        rerollCoroutine = null;
    }

    private void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnUpgradeShopEnter += HandleUpgradeShopEnter;
            Main.GameManager.OnUpgradeShopExit += HandleUpgradeShopExit;
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnUpgradeShopEnter -= HandleUpgradeShopEnter;
            Main.GameManager.OnUpgradeShopExit -= HandleUpgradeShopExit;
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
        }
    }

    private bool wasPopulatedFromLoadedSession;

    private void HandleUpgradeShopEnter()
    {
        if (wasPopulatedFromLoadedSession)
        {
            wasPopulatedFromLoadedSession = false;
            return;
        }

        int symbolsAdded = 0;
#if UNITY_EDITOR
        if (overrideShopOptions)
        {
            foreach (SlotSymbol symbol in symbolsAlwaysShowInEditor)
            {
                AddUpgradeOptionSlotSymbol(symbol);
                symbolsAdded++;
            }
        }
#endif

        rerollsLeft = Main.BalancingConfig.maxRerolls;

        List<SlotSymbol> collection = symbolsLoadedFromPreviousSession.Count > 0
            ? symbolsLoadedFromPreviousSession
            : Main.UnlockManager.GetRandomUnlockedSlotSymbols(slotSymbolOptions - symbolsAdded);

        foreach (SlotSymbol symbol in collection)
        {
            if (symbol != null)
            {
                AddUpgradeOptionSlotSymbol(symbol);
            }
        }

        AddUpgradeOptionRemoveSlotSymbol();

        if (Main.SpinnerWheelManager.SlotSymbolsInInventory.Count <= 3)
        {
            optionSlotRemoval.DisableInteractivity();
        }

        AddOptionReroll();

        if (Main.SaveGameManager.TutorialProgress.canBuyPowerUps)
        {
            int powerUpsAdded = 0;
#if UNITY_EDITOR
            if (overrideShopOptions)
            {
                foreach (var powerUp in powerUpsAlwaysShowInEditor)
                {
                    AddUpgradeOptionPowerUp(powerUp);
                    powerUpsAdded++;
                }
            }
#endif

            List<PowerUp> powerUpCollection = powerUpsLoadedFromPreviousSession.Count > 0
                ? powerUpsLoadedFromPreviousSession
                : Main.UnlockManager.GetRandomUnlockedPowerUps(powerUpOptions - powerUpsAdded);

            foreach (PowerUp powerUp in powerUpCollection)
            {
                if (powerUp != null)
                {
                    AddUpgradeOptionPowerUp(powerUp);
                }
            }

            AddUpgradeOptionRemovePowerUps();

            if (Main.PowerUpsManager.PowerUpButtonsInInventory.Count == 0)
            {
                optionPowerupRemoval.DisableInteractivity();
            }
        }

        symbolsLoadedFromPreviousSession.Clear();
        powerUpsLoadedFromPreviousSession.Clear();

        ShowPicker(Main.SaveGameManager.TutorialProgress.canBuyPowerUps);

        Main.UIFeedbackManager.ShowMessageDisplayBig();
        Main.LidManager.CloseHealthLid();
    }

    private void HandleUpgradeShopExit()
    {
        Main.AudioManager.ResumeBattleMusic();

        Main.UIFeedbackManager.ClearMessageDisplay();
        Main.PlayerInventory.ClearCostDisplay();
        Main.UIFeedbackManager.HideMessageDisplayBig();

        if (Main.EncounterManager.CurrentEncounterIndex > 0 && Main.EncounterManager.EncountersDefeatedThisRun == 0)
        {
            int eligibleUpgrades = Main.LevelManager.CurrentLevelIndex * 5;
            int extraHealthPowerUps = Mathf.FloorToInt(eligibleUpgrades * Main.BalancingConfig.healthPowerUpsPerSkippedEncounter);
            int extraUpgradesOntoSlotSymbolsAndPowerUps = Mathf.FloorToInt(eligibleUpgrades * Main.BalancingConfig.itemUpgradesPerSkippedEncounter);

            for (int i = 0; i < extraHealthPowerUps; i++)
            {
                if (!Main.PowerUpsManager.PowerUpsInInventory.Contains(Main.BalancingConfig.healthPowerUp))
                {
                    Main.PowerUpsManager.AddPowerUp(Main.BalancingConfig.healthPowerUp, 0);
                }
                else
                {
                    Main.BalancingConfig.healthPowerUp.LevelUp();
                }
            }

            List<ScriptableObject> upgradableItems = new List<ScriptableObject>();
            upgradableItems.AddRange(Main.SpinnerWheelManager.SlotSymbolsInInventory);
            upgradableItems.AddRange(Main.PowerUpsManager.PowerUpsInInventory);

            if (upgradableItems.Contains(Main.BalancingConfig.healthPowerUp))
            {
                upgradableItems.Remove(Main.BalancingConfig.healthPowerUp);
            }

            for (int i = 0; i < extraUpgradesOntoSlotSymbolsAndPowerUps; i++)
            {
                if (upgradableItems.Count == 0)
                {
                    // Cannot upgrade anything more
                    break;
                }

                // Try to upgrade the same items until they are maxed out - starting with the ones first acquired
                int itemIndex = i % upgradableItems.Count;
                if (upgradableItems[itemIndex] is SlotSymbol symbol)
                {
                    symbol.LevelUp();
                    if (symbol.CurrentLevel == symbol.MaxLevel)
                    {
                        upgradableItems.RemoveAt(itemIndex);
                    }
                }
                else if (upgradableItems[itemIndex] is PowerUp powerUp)
                {
                    powerUp.LevelUp();
                    if (powerUp.CurrentLevel == powerUp.MaxLevel)
                    {
                        upgradableItems.RemoveAt(itemIndex);
                    }
                }
            }
        }
    }

    private void HandleGameResetEnter()
    {
        DestroyOptions();

        layoutGroupPowerUpOptions.transform.position = powerUpGroupPosVisible;
        layoutGroupPowerUpOptions.transform.localScale = Vector3.one;
        powerUpGroupVisible = true;
        HideTitles();

        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        slotRemovalModeActive = false;
        powerUpRemovalModeActive = false;
    }

    private void SelectFirstSymbolOption()
    {
        UpgradeShopOption option = optionsSlotSymbols.Find(o => !o.HasBeenBought);
        if (option)
        {
            option.gameObject.GetComponent<Button>().Select();
        }
        else
        {
            Main.ContinueButtonManager.SelectButton();
        }
    }

    private void SelectFirstPowerUpOption()
    {
        UpgradeShopOption option = optionsPowerUps.Find(o => !o.HasBeenBought);
        if (option)
        {
            option.gameObject.GetComponent<Button>().Select();
        }
        else
        {
            Main.ContinueButtonManager.SelectButton();
        }
    }
}
