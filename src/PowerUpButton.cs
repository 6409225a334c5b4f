/*
 * Drives one power-up slot in the UI. Initialize sets the icon, price and active or passive
 * visuals, and Execute either removes the power-up while removal mode is on or pays for it and
 * triggers it. Two counters limit use per turn and per fight, and GameManager events refill them
 * and switch interactability at the start and end of the power-up phase and on a new encounter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PowerUpButton : MonoBehaviour
{
    [SerializeField] private PowerUp powerUp;
    [SerializeField] private SpriteRenderer icon;
    [SerializeField] private GameObject backgroundActive;
    [SerializeField] private GameObject backgroundPassive;
    [SerializeField] private GameObject selectionFrameActive;
    [SerializeField] private GameObject selectionFramePassive;
    [SerializeField] private TextMeshProUGUI priceDisplay;
    [SerializeField] private Animator animator;
    [SerializeField] private RuntimeAnimatorController animatorControllerActive;
    [SerializeField] private RuntimeAnimatorController animatorControllerPassive;

    /// <summary>
    /// Remaining uses this turn and this fight; 999 per fight means no limit (see Execute), while
    /// the per-turn count is decremented on every use.
    /// </summary>
    private int usesLeft = 99;
    private int usesPerFightLeft = 999;
    private Button buttonComponent;

    public Button ButtonComponent
    {
        get { return buttonComponent; }
    }

    public PowerUp PowerUp
    {
        get { return powerUp; }
    }

    void Start()
    {
        if (this.PowerUp != null)
        {
            Initialize(this.PowerUp);    
        }
    }

    public void Initialize(PowerUp _powerUp)
    {
        powerUp = _powerUp;

        // Only the per-fight counter is refilled here; usesLeft is set when the power-up phase
        // begins.
        usesPerFightLeft = this.PowerUp.usesPerFight;

        icon.sprite = this.PowerUp.icon;
        priceDisplay.text = powerUp.ExecuteCost.ToString();

        // buttonComponent is set only here, so EnableButton, DisableButton and the use limits rely
        // on Initialize having run.
        buttonComponent = GetComponentInChildren<Button>();

        bool isPassive = _powerUp is PowerUpPassive;
        priceDisplay.gameObject.SetActive(!isPassive);
        
        selectionFrameActive.SetActive(!isPassive);
        selectionFramePassive.SetActive(isPassive);

        backgroundActive.SetActive(!isPassive);
        backgroundPassive.SetActive(isPassive);
        
        animator.runtimeAnimatorController = isPassive ? animatorControllerPassive : animatorControllerActive;
    }

    public void Execute()
    {
        if (Main.UpgradeShopManager.PowerUpRemovalModeActive)
        {
            // In removal mode the removal fee is charged instead of the use cost, and passives can
            // be removed as well.
            if (Main.PlayerInventory.TryToPay(Main.BalancingConfig.RemovePowerUpCost))
            {
                Main.PowerUpsManager.RemovePowerUp(this);
                Main.UpgradeShopManager.DisablePowerUpRemovalUI();
            }
        }
        else
        {
            // Passive power-ups cannot be triggered from the button.
            if (this.PowerUp is PowerUpPassive)
            {
                return;
            }
            if (Main.PlayerInventory.TryToPay(this.PowerUp.ExecuteCost))
            {
                // The name is added to the most recent turn report, if one exists.
                if (Main.AnalysisManager.CurrentRunAnalysis != null && Main.AnalysisManager.CurrentRunAnalysis.turnReports.Count > 0)
                {
                    Main.AnalysisManager.CurrentRunAnalysis.turnReports[Main.AnalysisManager.CurrentRunAnalysis.turnReports.Count - 1].powerUpsUsed.Add(this.PowerUp.displayName);
                }
                
                Main.AudioManager.PlayEvent(Main.AudioManager.powerUpButtonUse, this);
                
                this.PowerUp.Execute();
                usesLeft--;
                
                if (this.PowerUp.usesPerFight != 999)
                {
                    usesPerFightLeft--;
                    // Running out of per-fight or per-turn uses disables the button and moves the
                    // selection to its right-hand neighbour.
                    if (usesPerFightLeft <= 0)
                    {
                        buttonComponent.interactable = false;
                        buttonComponent.FindSelectableOnRight().Select();
                    }
                }
        
                if (usesLeft <= 0)
                {
                    buttonComponent.interactable = false;
                    buttonComponent.FindSelectableOnRight().Select();
                }
            }
            else
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.powerUpButtonNope, this);
            }

            // Runs after both a successful and a failed payment, so the cost stays on display
            // either way.
            Main.PlayerInventory.DisplayCoinCost(this.PowerUp.ExecuteCost);   
        }
    }

    public void SelectButton()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.powerUpButtonHighlight, this);
        Main.UIFeedbackManager.PrintMessageToDisplay(this.PowerUp.GetDescription(), 70f, 0.5f);
        if (!(this.PowerUp is PowerUpPassive))
        {
            Main.PlayerInventory.DisplayCoinCost(this.PowerUp.ExecuteCost);
        }
    }

    public void Deselect()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.powerUpButtonUnHighlight, this);
        Main.UIFeedbackManager.ClearMessageDisplay();
        if (!(this.PowerUp is PowerUpPassive))
        {
            Main.PlayerInventory.ClearCostDisplay();
        }
    }

    /// <summary>
    /// Keeps a button with no per-fight uses left disabled; the per-turn count is not checked
    /// because the phase-start handler refills it just before calling this.
    /// </summary>
    public void EnableButton()
    {
        if (usesPerFightLeft > 0)
        {
            buttonComponent.interactable = true;    
        }
    }

    public void DisableButton()
    {
        buttonComponent.interactable = false;
    }
    
    void HandleUsePowerUpsEnter()
    {
        usesLeft = this.PowerUp.usesPerTurn;
        EnableButton();
    }

    void HandleUsePowerUpsExit()
    {
        DisableButton();
    }

    void HandleNewEncounterEnter()
    {
        usesPerFightLeft = this.PowerUp.usesPerFight;
    }
    
    /// <summary>
    /// Subscribes only when Main.GameManager is present; a button enabled without it gets no phase
    /// or encounter events until it is enabled again.
    /// </summary>
    void OnEnable()
    {
        if(Main.GameManager)
        {
            Main.GameManager.OnUsePowerUpsEnter += HandleUsePowerUpsEnter;
            Main.GameManager.OnUsePowerUpsExit += HandleUsePowerUpsExit;
            Main.GameManager.OnNewEncounterEnter += HandleNewEncounterEnter;
        }
    }

    void OnDisable()
    {
        if(Main.GameManager)
        {
            Main.GameManager.OnUsePowerUpsEnter -= HandleUsePowerUpsEnter;
            Main.GameManager.OnUsePowerUpsExit -= HandleUsePowerUpsExit;
            Main.GameManager.OnNewEncounterEnter -= HandleNewEncounterEnter;
        }
    }
}
