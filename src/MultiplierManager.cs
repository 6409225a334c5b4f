/*
 * Keeps the run's combat and economy stats as serialized values that modifiers raise through the
 * AddTo methods and that start again from neutral whenever the game resets. Multiplicative stats
 * start at 1 and additive stats at 0. The physical, magical and coin getters also add
 * BonusManager's temporary bonuses. Extra executions are staged: they are added for the next turn,
 * moved into the current turn when spinning starts, and cleared on entering the upgrade shop. A
 * mirror symbol in the UI follows that staging.
 */
using UnityEngine;

public class MultiplierManager : MonoBehaviour
{
    [SerializeField]
    private float currentMultiplierPhysical = 1f;
    [SerializeField]
    private float currentMultiplierMagical = 1f;
    [SerializeField]
    private float currentMultiplierCoins = 1f;
    [SerializeField]
    private float currentAutoHealPerTurn;
    [SerializeField]
    private float currentLifeStealPhyiscal;
    [SerializeField]
    private float currentLifeStealMagical;
    [SerializeField]
    private float currentMultiplierHeal = 1f;
    [SerializeField]
    private float currentMultiplierShield = 1f;
    [SerializeField]
    private int currentAdditionalRevives;
    /// <summary>
    /// Stored as a counter and exposed as a bool, so it stays enabled while the total is above
    /// zero; two +1 calls and one −1 call leave it on.
    /// </summary>
    [SerializeField]
    private int criticalRespinEnabled;
    [SerializeField]
    private float coinsPerDamageDealt;
    [SerializeField]
    private int currentMaxCoinsFromDamage;
    [SerializeField]
    private int currentAdditionalWheelsToUnlock;
    [SerializeField]
    private float currentWheelSpeedMdifier = 1f;
    [SerializeField]
    private int additionalExecutionsThisTurn;
    /// <summary>
    /// Executions added during a turn wait here until the next spin starts; only
    /// HandleSpinningEnter moves them into the current turn.
    /// </summary>
    [SerializeField]
    private int additionalExecutionsNextTurn;
    [SerializeField]
    private bool debugPrints = false;

    /// <summary>
    /// Adds the temporary bonus on each read without storing it; a base of 1.5 plus a bonus of 0.25
    /// reads 1.75.
    /// </summary>
    public float CurrentMultiplierPhysical => currentMultiplierPhysical + Main.BonusManager.TempBonusAttackPhysical;
    public float CurrentMultiplierMagical => currentMultiplierMagical + Main.BonusManager.TempBonusAttackMagical;
    public float CurrentMultiplierCoins => currentMultiplierCoins + Main.BonusManager.TempBonusCoins;
    public float CurrentAutoHealPerTurn => currentAutoHealPerTurn;
    public float CurrentLifeStealPhysical => currentLifeStealPhyiscal;
    public float CurrentLifeStealMagical => currentLifeStealMagical;
    public float CurrentMultiplierHeal => currentMultiplierHeal;
    public float CurrentMultiplierShield => currentMultiplierShield;
    public int CurrentAdditionalRevives => currentAdditionalRevives;
    public bool CurrentCriticalRespinEnabled => criticalRespinEnabled > 0;
    public float CurrentCoinsPerDamageDealt => coinsPerDamageDealt;
    public int CurrentMaxCoinsFromDamage => currentMaxCoinsFromDamage;
    public int CurrentAdditionalWheelsToUnlock => currentAdditionalWheelsToUnlock;
    public float CurrentWheelSpeedModifier => currentWheelSpeedMdifier;
    /// <summary>
    /// Exposes only the current turn's count; executions still waiting for the next turn cannot be
    /// read from here.
    /// </summary>
    public int AdditionalExecutions => additionalExecutionsThisTurn;

    private void OnEnable()
    {
        // Skipped when the manager does not exist yet, so this component then gets no phase
        // events.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter += HandleOnGameResetEnter;
            Main.GameManager.OnUpgradeShopEnter += HandleUpgradeShopEnter;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleOnGameResetEnter;
            Main.GameManager.OnUpgradeShopEnter -= HandleUpgradeShopEnter;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
        }
    }

    private void HandleOnGameResetEnter()
    {
        ResetMultipliers();
    }

    private void HandleUpgradeShopEnter()
    {
        ResetAdditionalExecutions();
    }

    private void HandleSpinningEnter()
    {
        // Moves the pending executions into the current turn and clears the pending count. For
        // example, AddAdditionalExecutions(2) followed by one spin gives 2 this turn; the next
        // spin gives 0 and hides the mirror.
        additionalExecutionsThisTurn = additionalExecutionsNextTurn;
        additionalExecutionsNextTurn = 0;
        if (additionalExecutionsThisTurn == 0)
        {
            Main.UIFeedbackManager.HideMirrorSymbol();
        }
    }

    /// <summary>
    /// Sets every stat back to its neutral value. Unlike ResetAdditionalExecutions, it clears the
    /// executions without hiding the mirror symbol.
    /// </summary>
    private void ResetMultipliers()
    {
        currentMultiplierPhysical = 1f;
        currentMultiplierMagical = 1f;
        currentMultiplierCoins = 1f;
        currentAutoHealPerTurn = 0f;
        currentLifeStealPhyiscal = 0f;
        currentLifeStealMagical = 0f;
        currentMultiplierHeal = 1f;
        currentMultiplierShield = 1f;
        currentAdditionalRevives = 0;
        criticalRespinEnabled = 0;
        coinsPerDamageDealt = 0;
        currentMaxCoinsFromDamage = 0;
        currentAdditionalWheelsToUnlock = 0;
        currentWheelSpeedMdifier = 1f;
        additionalExecutionsThisTurn = 0;
        additionalExecutionsNextTurn = 0;
        if (debugPrints)
            Debug.Log("Multipliers have been reset.", gameObject);
    }

    /// <summary>
    /// Each single-stat reset uses the same neutral value that ResetMultipliers assigns to that
    /// stat.
    /// </summary>
    public void ResetMultiplierPhysical()
    {
        currentMultiplierPhysical = 1f;
    }

    public void ResetMultiplierMagical()
    {
        currentMultiplierMagical = 1f;
    }

    public void ResetMultiplierCoins()
    {
        currentMultiplierCoins = 1f;
    }

    public void ResetAutoHealPerTurn()
    {
        currentAutoHealPerTurn = 0f;
    }

    public void ResetLifeStealPhysical()
    {
        currentLifeStealPhyiscal = 0f;
    }

    public void ResetLifeStealMagical()
    {
        currentLifeStealMagical = 0f;
    }

    public void ResetMultiplierHeal()
    {
        currentMultiplierHeal = 1f;
    }

    public void ResetMultiplierShield()
    {
        currentMultiplierShield = 1f;
    }

    public void ResetAdditionalRevives()
    {
        currentAdditionalRevives = 0;
    }

    public void ResetCriticalRespin()
    {
        criticalRespinEnabled = 0;
    }

    public void ResetCoinsPerDamageDealt()
    {
        // The rate and the cap are cleared together, just as AddToCoinsPerDamageDealt raises them
        // together.
        coinsPerDamageDealt = 0;
        currentMaxCoinsFromDamage = 0;
    }

    public void ResetAdditionalWheelsToUnlock()
    {
        currentAdditionalWheelsToUnlock = 0;
    }

    public void ResetWheelSpeedModifier()
    {
        currentWheelSpeedMdifier = 1f;
    }

    public void ResetAdditionalExecutions()
    {
        additionalExecutionsThisTurn = 0;
        additionalExecutionsNextTurn = 0;
        Main.UIFeedbackManager.HideMirrorSymbol();
    }

    public void AddToMultiplierPhysical(float value)
    {
        // Adds with no clamping, so a negative value lowers the stat, even below its neutral
        // value.
        currentMultiplierPhysical += value;
    }

    public void AddToMultiplierMagical(float value)
    {
        currentMultiplierMagical += value;
    }

    public void AddToMultiplierCoins(float value)
    {
        currentMultiplierCoins += value;
    }

    public void AddToAutoHealPerTurn(float value)
    {
        currentAutoHealPerTurn += value;
    }

    public void AddToLifeStealPhysical(float value)
    {
        currentLifeStealPhyiscal += value;
    }

    public void AddToLifeStealMagical(float value)
    {
        currentLifeStealMagical += value;
    }

    public void AddToMultiplierHeal(float value)
    {
        currentMultiplierHeal += value;
    }

    public void AddToMultiplierShield(float value)
    {
        currentMultiplierShield += value;
    }

    public void AddToAdditionalRevives(int value)
    {
        currentAdditionalRevives += value;
    }

    public void AddToCriticalRespin(int value)
    {
        criticalRespinEnabled += value;
    }

    /// <summary>
    /// The per-damage rate and the cap both add up.
    /// </summary>
    public void AddToCoinsPerDamageDealt(float value, int maxCoins)
    {
        // Two calls with (0.1, 5) and (0.2, 10) leave a rate of 0.3 and a cap of 15.
        coinsPerDamageDealt += value;
        currentMaxCoinsFromDamage += maxCoins;
    }

    public void AddToAdditionalWheelsToUnlock(int value)
    {
        currentAdditionalWheelsToUnlock += value;
    }

    public void AddToWheelSpeedModifier(float value)
    {
        currentWheelSpeedMdifier += value;
    }

    public void AddAdditionalExecutions(int add)
    {
        // Goes to the pending count rather than the current turn, but the mirror symbol appears at
        // once.
        additionalExecutionsNextTurn += add;
        Main.UIFeedbackManager.ShowMirrorSymbol();
    }
}
