/*
 * Owns the power-up inventory, a list of buttons under a layout group, and the bar that slides in
 * to show it. On the power-up phase it skips straight to PlayerAttack when only passives are held.
 * Otherwise it shows the bar and wires the continue button to EndPowerUpPhase. On reset every
 * button is destroyed. Adding levels the power-up up and creates its button. Removing refunds
 * coins, resets the level and animates the button out. Saved sessions are rebuilt from stored IDs
 * and levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpsManager : MonoBehaviour
{
    [SerializeField] private int maxPowerUps = 9;
    [SerializeField] private string resourceDirectoryPath;
    [SerializeField] private Transform powerUpBarTransform;
    [SerializeField] private CanvasGroup powerUpsCanvasGroup;
    [SerializeField] private PowerUpButton powerUpButtonPrefab;
    [SerializeField] private LayoutGroup powerUpsParentGroup;

    public bool debugPrints;

    Vector3 powerUpBarHiddenPos;
    Vector3 powerUpBarVisiblePos;

    /// <summary>
    /// Holds buttons in the order they were added. PowerUpsInInventory builds a new list on every
    /// access.
    /// </summary>
    private List<PowerUpButton> powerUpButtonsInInventory = new List<PowerUpButton>();
    public List<PowerUpButton> PowerUpButtonsInInventory => powerUpButtonsInInventory;
    public List<PowerUp> PowerUpsInInventory => powerUpButtonsInInventory.Select(p => p.PowerUp).ToList();

    public int MaxPowerUps => maxPowerUps;
    /// <summary>
    /// Passives are excluded. HandlePowerUpsEnter uses this count to decide whether the usage phase
    /// is skipped.
    /// </summary>
    public int ActivePowerUpsCount => powerUpButtonsInInventory
        .Where(p => p.PowerUp is not PowerUpPassive).Count();

    private void Start()
    {
        powerUpBarVisiblePos = powerUpBarTransform.localPosition;
        // The hidden position is 1.2 units above the visible one in local space, and the bar
        // starts there.
        powerUpBarHiddenPos = powerUpBarVisiblePos+ Vector3.up * 1.2f;
        powerUpBarTransform.localPosition = powerUpBarHiddenPos;
        HidePowerUpsBar();

        // Activated only after it has been moved to the hidden position and made non-interactive.
        powerUpBarTransform.gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        // Handlers attach only if GameManager exists at enable time; otherwise this enable leaves
        // them unattached.
        if (Main.GameManager)
        {
            Main.GameManager.OnUsePowerUpsEnter += HandlePowerUpsEnter;
            Main.GameManager.OnUsePowerUpsExit += HandlePowerUpsExit;
            Main.GameManager.OnResetGameEnter += HandleResetGameEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnUsePowerUpsEnter -= HandlePowerUpsEnter;
            Main.GameManager.OnUsePowerUpsExit -= HandlePowerUpsExit;
            Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
        }
        
    }

    private void HandleResetGameEnter()
    {
        foreach (var powerUpButton in powerUpButtonsInInventory)
        {
            // Unity's Destroy takes effect later in the frame, so the list is still walked in full
            // and cleared afterwards.
            Destroy(powerUpButton.gameObject);
        }
        
        powerUpButtonsInInventory?.Clear();
        HidePowerUpsBar();
    }

    private void HandlePowerUpsExit()
    {
        HidePowerUpsBar();
    }

    private void HandlePowerUpsEnter()
    {
        // If there are no power ups to use, continue to the next state
        if (ActivePowerUpsCount <= 0)
        {
            // Example: holding only passive power-ups gives a count of 0, so the bar is never
            // shown.
            Main.GameManager.SwitchState(GameState.PlayerAttack, gameObject);
            return;
        }
        
        // Otherwise, display the power-ups and allow usage
        
        // Indication to use power-ups
        Main.UIFeedbackManager.PrintMessageToDisplay("Use Power Ups!", size: 70);
        
        ShowPowerUpsBar(false, true);
    }
    
    /// <summary>
    /// powerUpsInInventoryGUIDs and powerUpLevels are parallel lists indexed by i, and IDs with no
    /// match in BalancingConfig are skipped. Each match is added at sibling index 0, so the buttons
    /// appear in reverse saved order while the inventory list keeps the saved order.
    /// </summary>
    public void ApplyLoadedGameSession(GameSession loadedGameSession)
    {
        for (int i = 0; i < loadedGameSession.powerUpsInInventoryGUIDs.Count; i++)
        {
            var powerUpId = loadedGameSession.powerUpsInInventoryGUIDs[i];

            foreach (var balancingPowerUp in Main.BalancingConfig.AllPowerUps)
            {
                if (balancingPowerUp.UniqueID == powerUpId)
                {
                    Debug.Log($"Matching: {powerUpId} vs {balancingPowerUp.UniqueID} ({balancingPowerUp.displayName})");
                    
                    balancingPowerUp.ResetLevel();
                    AddPowerUp(balancingPowerUp, 0);
                    
                    // Example: saved level 3 gives level 1 from AddPowerUp, then j = 1 and 2 add
                    // two more, for 3. Saved level 0 still ends at level 1.
                    for (int j = 0; j < loadedGameSession.powerUpLevels[i]; j++)
                    {
                        if(j != 0) // Skip first level, as AddPowerUp already increases it once.
                            balancingPowerUp.LevelUp();
                    }

                    break;
                }
            }
        }
        
        // Only moves the bar into view. Interactivity and the continue button are left as they
        // are.
        if(loadedGameSession.wasUpgradeShop == 1) // Show power-up bar if saved within the upgrade shop
            powerUpBarTransform.localPosition = powerUpBarVisiblePos;
    }

    public void EndPowerUpPhase()
    {
        HidePowerUpsBar();
        Main.GameManager.SwitchState(GameState.PlayerAttack, gameObject);
        
        Main.UIFeedbackManager.ClearMessageDisplay();
    }

    public void CheatsOnlyAddPowerup(PowerUp newPowerUp)
    {
        AddPowerUp(newPowerUp, powerUpsParentGroup.transform.childCount);
    }
    
    /// <summary>
    /// LevelUp runs before the button is created, so Initialize receives the power-up already at
    /// its new level. Nothing here rejects duplicates or checks maxPowerUps.
    /// </summary>
    public void AddPowerUp(PowerUp newPowerUp, int siblingIndex)
    {
        newPowerUp.LevelUp();
        
        var newPowerUpButton = Instantiate(powerUpButtonPrefab, powerUpsParentGroup.transform);
        // Callers pass childCount to append at the end, or 0 to put the button first.
        newPowerUpButton.transform.SetSiblingIndex(siblingIndex);
        
        newPowerUpButton.Initialize(newPowerUp);

        powerUpButtonsInInventory.Add(newPowerUpButton);
    }
    
    /// <summary>
    /// Matches by runtime class, not by asset. Any owned power-up of the same class, such as any
    /// PowerUpPassive, is levelled instead of adding the new one.
    /// </summary>
    public void CheatAddPowerup(PowerUp newPowerUp)
    {
        foreach (var powerUpButton in powerUpButtonsInInventory)
        {
            if (powerUpButton.PowerUp.GetType() == newPowerUp.GetType())
            {
                powerUpButton.PowerUp.LevelUp();
                return;
            }
        }
        AddPowerUp(newPowerUp, powerUpsParentGroup.transform.childCount);
    }

    /// <summary>
    /// The Contains guard makes repeat calls for the same button do nothing. RefundValue is read
    /// before ResetLevel runs.
    /// </summary>
    public void RemovePowerUp(PowerUpButton powerUpButton)
    {
        if (powerUpButtonsInInventory.Contains(powerUpButton))
        {
            Main.UIFeedbackManager.SpawnCoins(powerUpButton.PowerUp.RefundValue);
            if(debugPrints) Debug.Log($"Removed power-up {powerUpButton.PowerUp.displayName}. Refunded {powerUpButton.PowerUp.RefundValue}.");
            
            powerUpButton.PowerUp.ResetLevel();
            // The button leaves the inventory at once, but its object is destroyed only after the
            // 0.2-second shrink tween.
            powerUpButtonsInInventory.Remove(powerUpButton);
            
            // Animate destruction of power-up button
            powerUpButton.transform
                .DOScale(0, 0.2f)
                .SetEase(Ease.InBack)
                .OnComplete(() => Destroy(powerUpButton.gameObject));
        }
    }

    /// <summary>
    /// makeSelectable sets whether the bar takes input and whether the continue button ends the
    /// phase. The first power-up is selected only after the slide finishes, which replaces the
    /// continue button's earlier selection.
    /// </summary>
    public void ShowPowerUpsBar(bool selectFirstOption, bool makeSelectable)
    {
        powerUpsCanvasGroup.interactable = makeSelectable;
        powerUpsCanvasGroup.blocksRaycasts = makeSelectable;
        
        // Stops any running show or hide tween on the bar so the two moves don't overlap.
        DOTween.Kill(powerUpBarTransform);
        powerUpBarTransform
            .DOLocalMove(powerUpBarVisiblePos, 0.3f)
            .SetEase(Ease.OutBack, 1.2f)
            .OnComplete(() =>
            {
                if(selectFirstOption) powerUpsParentGroup.GetComponentInChildren<Button>().Select();
            });
        
        Main.ContinueButtonManager.Show(false);
        Main.ContinueButtonManager.SelectButton();
        Main.AudioManager.PlayEvent(Main.AudioManager.powerUpBarAppear, this);
        
        if(makeSelectable)
            Main.ContinueButtonManager.RegisterPointerDownEvent(() =>
            {
                EndPowerUpPhase();
            });
    }

    /// <summary>
    /// Locks the bar and hides the continue button while the skill check runs, and waits for it
    /// through CoroutineManager. It then restores the continue button with EndPowerUpPhase and
    /// unlocks the bar. Results reach the caller only through the callbacks passed in.
    /// </summary>
    public IEnumerator PerformPowerupSkillCheck(float maxResult, float skillCheckDurationMultiplier = 1f, Action<float> resultGetter = null, Action<bool> criticalGetter = null, SkillCheckManager.SkillCheckType skillCheckType = SkillCheckManager.SkillCheckType.FillBar)
    {
        DisableButtonInteractivity();
        
        Main.ContinueButtonManager.Hide();
        
        yield return Main.CoroutineManager.StartACoroutine(Main.SkillCheckManager.PerformSkillCheck(maxResult, null, skillCheckDurationMultiplier, resultGetter, skillCheckType, 2f, criticalGetter));
        
        Main.ContinueButtonManager.Show(false);
        Main.ContinueButtonManager.RegisterPointerDownEvent(() =>
        {
            EndPowerUpPhase();
        });
        Main.ContinueButtonManager.SelectButton();
        
        EnableButtonInteractivity();
    }

    /// <summary>
    /// Picks the first button in inventory order, which after a load may not be the first one
    /// displayed. It falls back to the continue button only if that is visible.
    /// </summary>
    public void SelectFirstPowerUp()
    {
        if (powerUpButtonsInInventory.Count > 0)
        {
            powerUpButtonsInInventory[0].ButtonComponent.Select();
        }
        else
        {
            if(Main.ContinueButtonManager.ButtonVisible)
            {
                Main.ContinueButtonManager.SelectButton();
            }
        }
    }

    public void HidePowerUpsBar()
    {
        // Input is cut off immediately, before the 0.3-second slide out starts.
        DisableButtonInteractivity();
        
        DOTween.Kill(powerUpBarTransform);
        powerUpBarTransform
            .DOLocalMove(powerUpBarHiddenPos, 0.3f)
            .SetEase(Ease.InBack, 1.2f);
        
        Main.ContinueButtonManager.Hide();
    }

    /// <summary>
    /// With interactable off, child selectables stop responding. With blocksRaycasts off, pointer
    /// clicks pass through the bar.
    /// </summary>
    public void DisableButtonInteractivity()
    {
        powerUpsCanvasGroup.interactable = false;
        powerUpsCanvasGroup.blocksRaycasts = false;
    }

    public void EnableButtonInteractivity()
    {
        powerUpsCanvasGroup.interactable = true;
        powerUpsCanvasGroup.blocksRaycasts = true;
    }
}
