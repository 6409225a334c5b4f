/*
 * Holds the player's health and shield values and draws them as two sprite bars with number
 * labels. OnEnable subscribes to game-state events: reset loads the start values, spinning adds
 * self-heal, and leaving equipment select refills health. Every change goes through SetHealth,
 * SetShield or RemoveHealth. These clamp the value, call AnimateBar to tween the fill sprites, and
 * refresh the text. Attacks take resistances off and then pass through RemoveHealth. A death runs
 * a timed coroutine that either spends a revive or ends the game.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class HealthManager : MonoBehaviour
{
    [SerializeField] 
    private float startHealth = 100;

    [SerializeField]
    private float maxHealth = 100;

    [SerializeField]
    private float currentHealth = 100;
    [SerializeField]
    private TextMeshProUGUI currentHealthDisplayText;

    [SerializeField]
    private float maxShieldAtStart = 100;

    [SerializeField]
    private float startShield;
    [SerializeField]
    private float currentShield;
    /// <summary>
    /// Not serialized. It is set from maxShieldAtStart on reset, from a loaded session, and raised
    /// by IncreaseMaxShields or by SetShield when the max shield is ignored.
    /// </summary>
    private float currentMaxShield;
    [SerializeField]
    private TextMeshProUGUI currentShieldDisplayText;

    private int revivesUsedThisRun;

    [SerializeField] private SpriteRenderer healthFill;
    [SerializeField] private SpriteRenderer healthDelayed;
    [SerializeField] private SpriteRenderer healthBackground;
    [SerializeField] private SpriteRenderer shieldFill;
    [SerializeField] private SpriteRenderer shieldDelayed;
    [SerializeField] private SpriteRenderer shieldBackground;
    [SerializeField] private Color delayedFillPositive;
    [SerializeField] private Color delayedFillNegative;

    /// <summary>
    /// The background heights read in Start count as a full bar. Every fill height is the value's
    /// fraction of these.
    /// </summary>
    private float healthFullSizeY;
    private float shieldFullSizeY;

    // DOTween
    [SerializeField] private float tweenDuration = 0.4f;
    [SerializeField] private float tweenDelay    = 0.3f;
    [SerializeField] private Ease tweenEase      = Ease.OutCubic;

    /// <summary>
    /// Each bar keeps its two running tweens so that AnimateBar can kill them before it starts new
    /// ones.
    /// </summary>
    private Tween healthTween;
    private Tween healthDelayedTween;
    private Tween shieldTween;
    private Tween shieldDelayedTween;

    public Color DelayedFillPositive => delayedFillPositive;
    public Color DelayedFillNegative => delayedFillNegative;

    public float CurrentHealth => currentHealth;
    public float MaxHealth => maxHealth;

    public float CurrentShield => currentShield;
    public float MaxShield => currentMaxShield;

    /// <summary>
    /// Example: 20 health out of 100 gives a ratio of 0.2. This counts as low when the balancing
    /// threshold is 0.2 or higher.
    /// </summary>
    public bool HasLowHealth => (currentHealth / maxHealth <= Main.BalancingConfig.thresholdLowHealth);

    /// <summary>
    /// Revive modifier level plus bonus revives minus those already spent. Example: level 1 plus 1
    /// bonus minus 1 used leaves 1.
    /// </summary>
    [SerializeField]
    public int RevivesLeft => Main.ModifierManager.Revive.CurrentLevel + Main.MultiplierManager.CurrentAdditionalRevives - revivesUsedThisRun;

    public int RevivesUsedThisRun => revivesUsedThisRun;

    private void Start()
    {
        healthFullSizeY = healthBackground.size.y;
        shieldFullSizeY = shieldBackground.size.y;
    }

    private void OnEnable()
    {
        // If the game manager does not exist yet when this is enabled, no handlers are subscribed
        // and the state events are ignored.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
            Main.GameManager.OnEncounterDefeatEnter += HandleEncounterDefeatEnter;
            Main.GameManager.OnEquipmentSelectExit += HandleEquipmentSelectExit;
        }
    }
    private void OnDisable()
    {
        if (Main.GameManager)
        {
            // Removes the same handlers that OnEnable added, so a disabled instance stops reacting
            // to state changes.
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
            Main.GameManager.OnEncounterDefeatEnter -= HandleEncounterDefeatEnter;
            Main.GameManager.OnEquipmentSelectExit -= HandleEquipmentSelectExit;
        }
    }

    public void ApplyLoadedGameSession(GameSession loadedSession)
    {
        // A loaded session starts at full loaded max health with an empty shield. Bars are drawn
        // without animation.
        currentHealth              = loadedSession.currentMaxHealth;
        currentShield              = 0;
        revivesUsedThisRun         = loadedSession.revivesUsedThisRun;
        currentMaxShield           = loadedSession.currentMaxShield;
        maxHealth                  = loadedSession.currentMaxHealth;
        
        UpdateAllBarsImmediate();
    }
    
    private void HandleEncounterDefeatEnter()
    {
    }

    private void HandleSpinningEnter()
    {
        // Example: 0.05 strength per level × 100 max health × level 2 gives 10. The flat auto-heal
        // per turn is then added.
        var finalAmount = Main.ModifierManager.SelfHeal.StrengthPerLevel * maxHealth * Main.ModifierManager.SelfHeal.CurrentLevel;
        finalAmount     = finalAmount + Main.MultiplierManager.CurrentAutoHealPerTurn;
        AddHealth(finalAmount); 
    }

    private void HandleGameResetEnter()
    {
        // The chained assignment sets both current and max health to the start value plus the
        // health boost.
        currentHealth              = maxHealth = startHealth + Main.ModifierManager.HealthBoost.AdditionalHealth;
        currentShield              = startShield;
        revivesUsedThisRun         = 0;
        currentMaxShield           = maxShieldAtStart;
        
        UpdateAllBarsImmediate();
    }

    private void HandleEquipmentSelectExit()
    {
        // Sets the value and shows it at once on the bar and the text, without animating.
        currentHealth = maxHealth;
        UpdateAllBarsImmediate();
    }

    public void StartDeathSequence()
    {
        StartCoroutine(DeathSequence());
    }
    
    private IEnumerator DeathSequence()
    {
        Main.LidManager.CloseAllWheelLids();
        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.gameOverYouDied.GetLocalizedString().ToUpper(), 70, 0.5f);
        Main.UIFeedbackManager.PrintMessageToTitleDisplay(Main.LocalizationManager.gameOverDead.GetLocalizedString().ToUpper(), 70, 0.5f);
        
        // Before the wait, the revive buildup plays if revives remain. Otherwise the saved session
        // is cleared and the game is autosaved.
        if (RevivesLeft > 0)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.reviveBuildUp, this);
        }
        else
        {
            Main.SaveGameManager.ClearGameSession();
            Main.SaveGameManager.SaveGame(SaveSlot.AUTO);
        }

        // Revives are counted again after the wait, and that count picks between reviving and game
        // over.
        yield return new WaitForSeconds(0.5f);

        if (RevivesLeft > 0)
        {
            Revive();
        }
        else
        {
            Main.GameManager.GameOver();    
        }
    }

    private void Revive()
    {
        // The count goes up before the coroutine runs, so RevivesLeft drops at once.
        revivesUsedThisRun ++;
        StartCoroutine(ReviveCoroutine());
    }

    private IEnumerator ReviveCoroutine()
    {
        // A timed run of hiss sounds, screen messages and world popups above the encounter anchor.
        // It ends by healing fully and switching back to Spinning.
        yield return new WaitForSeconds(1f);
        
        Main.AudioManager.PlayEvent(Main.AudioManager.noiseHiss, this);
        
        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.EncounterManager.EncounterSpawnPositionAnchor.position + Vector3.back * 2f + Vector3.down * -1.5f, Main.LocalizationManager.gameOverReviveYoureDead.GetLocalizedString().ToUpper(), 1, 120);
        
        yield return new WaitForSeconds(1.3f);
        
        Main.AudioManager.PlayEvent(Main.AudioManager.noiseHiss, this);
        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.gameOverReviveWait.GetLocalizedString().ToUpper(), 70, 0.5f);
        
        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.EncounterManager.EncounterSpawnPositionAnchor.position + Vector3.back * 2f + Vector3.down * -1.5f, Main.LocalizationManager.gameOverReviveWait.GetLocalizedString().ToUpper(), 1, 120);
        
        Main.AudioManager.PlayEvent(Main.AudioManager.revive, this);

        yield return new WaitForSeconds(1.3f);
        
        Main.AudioManager.PlayEvent(Main.AudioManager.noiseHiss, this);
        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.gameOverReviveYouveRevived.GetLocalizedString().ToUpper(), 70, 0.5f);
        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.EncounterManager.EncounterSpawnPositionAnchor.position + Vector3.back * 2f + Vector3.down * -1.5f, Main.LocalizationManager.gameOverReviveYouveRevived.GetLocalizedString().ToUpper(), 1, 120);
        
        Main.HealthManager.HealFully();
        Main.GameManager.SwitchState(GameState.Spinning, gameObject);
    }

    public void HealFully()
    {
        SetHealth(maxHealth);
    }

    public void AddHealth(float amount)
    {
        // The popup shows only the health actually gained. Example: max 100, current 95 and amount
        // 20 clamp to 5, shown as "+5". Nothing is shown when health is full.
        var finalAmount = Mathf.RoundToInt(Mathf.Clamp(amount, 0, maxHealth - currentHealth) * 10) / 10;
        
        if (finalAmount > 0)
        {
            var range = 0.3f;
            Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.PlayerHealthValuePosition + new Vector3(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range), 0), "+" + finalAmount.ToString(), 0.75f, 100, Random.Range(0.5f, 1f));
        }
        
        // The raw amount is passed on because SetHealth does its own clamp to max health.
        SetHealth(currentHealth + amount);
    }
    
    public void IncreaseMaxHealth(float amount)
    {
        // The sound plays only outside ResetGame and NoState, and only on the first encounter or
        // after at least one win.
        var validGameState = Main.GameManager.CurrentGameState != GameState.ResetGame && Main.GameManager.CurrentGameState != GameState.NoState;
        
        if ((Main.EncounterManager.CurrentEncounterIndex == 0 || Main.EncounterManager.EncountersDefeatedThisRun > 0) && validGameState)
            Main.AudioManager.PlayEvent(Main.AudioManager.maxHealthIncreased, this);
        
        maxHealth += amount;
        // Re-applying the current value redraws the bar against the new max.
        SetHealth(currentHealth); 
    }
    
    public void DecreaseMaxHealth(float amount)
    {
        // Max health never goes below 1, so current/max ratios always have a nonzero divisor.
        maxHealth = Mathf.Max(1, maxHealth - amount);
        SetHealth(currentHealth); 
    }

    private void RemoveHealth(float amount, bool ignoreShields = false)
    {
        float oldShield = currentShield;
        float oldHealth = currentHealth;

        if (!ignoreShields)
        {
            // The shield takes damage first, up to its current value. Example: shield 30 and
            // damage 50 leave shield 0 and 20 for health. Negative damage takes nothing.
            float removal = Mathf.Min(currentShield, Mathf.Max(0, amount));
            currentShield -= removal;
            amount        -= removal;
                
            AnimateBar(shieldFill, shieldDelayed, shieldFullSizeY, oldShield, currentShield, currentMaxShield, ref shieldTween, ref shieldDelayedTween);
        }

        // If the shield absorbed everything, the health value and bar stay unchanged.
        if (amount > 0)
        {
            currentHealth = Mathf.Clamp(currentHealth - amount, 0, maxHealth);
            AnimateBar(healthFill, healthDelayed, healthFullSizeY, oldHealth, currentHealth, maxHealth, ref healthTween, ref healthDelayedTween);
        }

        UpdateHealthText();
    }

    private void SetHealth(float value)
    {
        float oldHealth = currentHealth;
        currentHealth = Mathf.Clamp(value, 0, maxHealth);
        AnimateBar(healthFill, healthDelayed, healthFullSizeY, oldHealth, currentHealth, maxHealth, ref healthTween, ref healthDelayedTween);
        UpdateHealthText();
    }

    public void ResetShields()
    {
        SetShield(0);
    }
    
    public void AddShields(float amount)
    {
        // The shield-up animation plays only when there is room or the cap is ignored. The value
        // is passed on either way.
        if (currentShield < currentMaxShield || Main.BalancingConfig.ignoreMaxShield)
        {
            Main.UIFeedbackManager.PlayerShieldUpAnimation();
        }
        
        SetShield(currentShield + amount);
    }
    
    public void IncreaseMaxShields(float amount)
    {
        currentMaxShield += amount;
        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.slotSymbolMaxShieldIncreasedMessage.GetLocalizedString(), 70, 0.5f);
        SetShield(currentShield);
    }

    private void SetShield(float value)
    {
        float oldShield = currentShield;
        currentShield = value;

        // With ignoreMaxShield on, the cap rises to the new value. Otherwise the value is cut to
        // the cap. Example: shield 80, cap 100, add 40 gives either cap 120 or shield 100.
        if (currentShield > currentMaxShield)
        {
            if (Main.BalancingConfig.ignoreMaxShield)
            {
                currentMaxShield = currentShield;
            }
            else
            {
                currentShield = currentMaxShield;    
            }
        }
     
        AnimateBar(shieldFill, shieldDelayed, shieldFullSizeY, oldShield, currentShield, currentMaxShield, ref shieldTween, ref shieldDelayedTween);
        UpdateHealthText();
    }

    public void AttackPlayerPhysical(float strength)
    {
        AttackPlayer(strength, 0);
    }
    
    public void AttackPlayerMagical(float strength)
    {
        AttackPlayer(0, strength);
    }
    
    private void AttackPlayer(float physicalStrength, float magicalStrength)
    {
        // Each resistance takes a fraction off its damage. Example: 0.1 per level × level 3 = 30%,
        // so 50 becomes 35.
        physicalStrength -= Main.ModifierManager.PhysicalAttackResistance.StrengthPerLevel * Main.ModifierManager.PhysicalAttackResistance.CurrentLevel * physicalStrength;
        magicalStrength  -= Main.ModifierManager.MagicalAttackResistance.StrengthPerLevel * Main.ModifierManager.MagicalAttackResistance.CurrentLevel * magicalStrength;
        
        RemoveHealth(physicalStrength);
        // Magical damage skips the shield and goes straight to health.
        RemoveHealth(magicalStrength, true);
        
        // Particles appear only when the reduced total damage is positive.
        if(physicalStrength + magicalStrength > 0)
            Main.UIFeedbackManager.EmitCloudParticlesHealth();
        
        // Every attack rolls the dice with a random, mostly backward-facing push.
        Main.DiceManager.RollDice((new Vector3(UnityEngine.Random.Range(-0.1f, 0.3f), UnityEngine.Random.Range(-0.2f, 0.1f), -1)).normalized * UnityEngine.Random.Range(0.3f, 1f));
    }
    
    // --- Helper to tween from old value to new value ---
    private void AnimateBar(
        SpriteRenderer main,
        SpriteRenderer delayed,
        float fullSizeY,
        float from,
        float to,
        float maxValue,
        ref Tween mainTween,
        ref Tween delayedTween)
    {
        // Values become fill heights as a clamped fraction of full. Example: 30 of 120 with a full
        // height of 2 gives 0.5. A zero max gives an empty bar.
        var fromY = maxValue != 0f ? Mathf.Clamp01(from/maxValue) * fullSizeY : 0f;
        var toY   = maxValue != 0f ? Mathf.Clamp01(to/maxValue) * fullSizeY : 0f;
    
        // Both tweens are killed first, so an earlier animation cannot keep resizing the sprites
        // after this change.
        KillTween(ref mainTween);
        KillTween(ref delayedTween);
    
        // Equal values take the damage branch: the main bar is set and the delayed bar tweens to
        // the same height.
        bool positive = to > from;
    
        if (positive)
        {
            // healing => "delayed" jumps immediately, "main" is delayed
            delayed.color = delayedFillPositive;
            SetFillSize(delayed, toY); 
            SetFillSize(main, fromY);
            mainTween = TweenFillSize(main, toY);
        }
        else
        {
            // damage => "main" jumps immediately, "delayed" is delayed
            SetFillSize(main, toY);
            delayed.color = delayedFillNegative;
            SetFillSize(delayed, fromY);
            delayedTween = TweenFillSize(delayed, toY);
        }
    }

    private Tween TweenFillSize(SpriteRenderer target, float toY)
    {
        // Return a Tween with a SetDelay, ease, etc.
        return DOTween.To(
            () => target.size.y, 
            y  => SetFillSize(target, y), 
            toY, 
            tweenDuration
        ).SetEase(tweenEase).SetDelay(tweenDelay);
    }

    private void SetFillSize(SpriteRenderer sprite, float y)
    {
        sprite.size = new Vector2(sprite.size.x, y);
    }

    private void UpdateHealthText()
    {
        currentHealthDisplayText.text = $"{Mathf.FloorToInt(currentHealth)}";
        currentShieldDisplayText.text = $"{Mathf.FloorToInt(currentShield)}";
    }

    private void UpdateAllBarsImmediate()
    {
        // Set health fill
        SetFillSize(healthFill, maxHealth != 0 ? (currentHealth / maxHealth) * healthFullSizeY : 0f);
        // The delayed sprite is matched to the fill so that no colored strip is left behind after
        // an instant update.
        SetFillSize(healthDelayed, healthFill.size.y);
    
        // Set shield fill
        SetFillSize(shieldFill, currentMaxShield != 0 ? (currentShield / currentMaxShield) * shieldFullSizeY : 0f);
        SetFillSize(shieldDelayed, shieldFill.size.y);

        UpdateHealthText();
    }
    
    private void KillTween(ref Tween tween)
    {
        // Works on a null handle. An inactive tween is not killed, but its handle is still
        // cleared.
        if (tween?.IsActive() == true) tween.Kill();
        tween = null;
    }
}
