/*
 * Drives the endless-mode damage counter. Damage reported through AddDamageToDisplay is added at
 * once to a cached total and to the score. A tween then counts the visible number up toward that
 * total while it plays looping sounds, particles, a shake and a text flash. GameManager events,
 * subscribed while the component is enabled, slide the counter in after a delay when an endless
 * encounter starts, slide it out after defeat or game over, and zero it on reset. The cached total
 * is copied into the save value at encounter start and defeat, and a loaded session restores both
 * totals.
 */
using DG.Tweening;
using FMOD.Studio;
using System;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class EndlessModeManager : MonoBehaviour
{
    public Level EndlessModeLevel {  get { return Main.BalancingConfig.EndlessModeLevel; } }

    [SerializeField] private UIMenuButton endlessModeButtonStartMenu;
    [SerializeField] private UIMenuButton endlessModeButtonPauseMenu;

    /// <summary>
    /// Captured in Start so each flash in SetDisplayText restarts from the text's inspector colour.
    /// </summary>
    Color displayTextOriginalColor;
    /// <summary>
    /// Read by SetButtonInteractivity to lock or unlock both endless-mode menu buttons;
    /// UnlockArenaMode sets it and saves.
    /// </summary>
    public bool arenaModeUnlocked;
    public bool ArenaModeUnlocked
    {
        get { return arenaModeUnlocked; }
    }


    [Header("Damage Display")]
    [SerializeField] private Transform damageDisplayAnimationParent;
    [SerializeField] Transform damageDisplayShakeParent;

    /// <summary>
    /// Tick-up duration range in seconds: x applies to hits of 10 or less, y to hits of 50 or more,
    /// and values in between are interpolated.
    /// </summary>
    [SerializeField] Vector2 minMaxTickUpDuration = new Vector2( 0.3f, 1f);
    /// <summary>
    /// Minimum digit count; shorter totals are padded with leading zeros and longer ones are shown
    /// in full.
    /// </summary>
    [SerializeField] int damageDisplayDigits = 6;
    /// <summary>
    /// Seconds to wait before sliding the counter in or out after encounter and game-over events.
    /// </summary>
    [SerializeField] float displayHideDelay = 1f;

    [SerializeField] private TextMeshProUGUI damageDisplayDamageText;
    [SerializeField] private TextMeshProUGUI encounterCounterText;

    Vector3 damageDisplayVisiblePos;
    Vector3 damageDisplayHiddenPos;

    /// <summary>
    /// Value currently on screen; it lags behind currentDamageCached while a tick-up tween runs.
    /// </summary>
    int currentDamageDisplayed = 0;
    public int CurrentDamageDisplayed
    {
        get { return currentDamageDisplayed; }
    }
    /// <summary>
    /// Running total, including damage not yet counted up on screen.
    /// </summary>
    int currentDamageCached = 0;
    public int CurrentDamageCached
    {
        get { return currentDamageCached; }
    }
    /// <summary>
    /// Snapshot of the cached total, taken only at encounter start and defeat, so it does not
    /// follow damage dealt mid-fight.
    /// </summary>
    int damageForSaveGame = 0;
    public int DamageForSaveGame
    {
        get { return damageForSaveGame; }
    }

    [Header("Particles")]
    [SerializeField] private ParticleSystem[] damageDisplayHitParticles;
    [SerializeField] private ParticleSystem damageDisplayFireParticles;

    [SerializeField] private bool debugPrints;

    /// <summary>
    /// The inspector position becomes the visible slot, the hidden slot sits 3 local units above
    /// it, and the counter starts hidden.
    /// </summary>
    private void Start()
    {
        displayTextOriginalColor = damageDisplayDamageText.color;

        damageDisplayVisiblePos = damageDisplayAnimationParent.localPosition;
        damageDisplayHiddenPos = damageDisplayVisiblePos + new Vector3(0f, 3f, 0f);
        damageDisplayAnimationParent.localPosition = damageDisplayHiddenPos;

        SetButtonInteractivity();
    }

    /// <summary>
    /// Sets both totals to the saved damage with no tick-up, so the saved value shows at once;
    /// damageForSaveGame stays unchanged until the next encounter event.
    /// </summary>
    public void ApplyLoadedGameSession(GameSession loadedSession)
    {
        currentDamageCached = loadedSession.damageSaved;
        currentDamageDisplayed = loadedSession.damageSaved;
        SetDisplayText();
    }

    private void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnNewEncounterEnter += HandleNewEncounterEnter;
            Main.GameManager.OnEncounterDefeatEnter += HandleEncounterDefeatEnter;
            Main.GameManager.OnGameOverExit += HandleGameOverExit;
            Main.GameManager.OnResetGameEnter += HandleResetGameEnter;

        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnNewEncounterEnter -= HandleNewEncounterEnter;
            Main.GameManager.OnEncounterDefeatEnter -= HandleEncounterDefeatEnter;
            Main.GameManager.OnGameOverExit -= HandleGameOverExit;
            Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
        }
    }

    private void HandleNewEncounterEnter()
    {
        if (Main.GameManager.CurrentGameMode == GameMode.Endless)
        {
            // The encounter label is one-based and two digits wide, so index 0 shows "01".
            Timing.InvokeDelayed(() => { ShowDamageDisplay(); }, displayHideDelay);
            encounterCounterText.SetText((Main.EncounterManager.CurrentEncounterIndex + 1).ToString("00"));
            damageForSaveGame = currentDamageCached;
        }
        else
        {
            // Outside endless mode the counter is hidden at once, with no delay.
            HideDamageDisplay();
        }
    }

    private void HandleEncounterDefeatEnter()
    {
        if (Main.GameManager.CurrentGameMode == GameMode.Endless)
        {
            Timing.InvokeDelayed(() => { HideDamageDisplay(); }, displayHideDelay);
            damageForSaveGame = currentDamageCached;
        }
    }

    private void HandleGameOverExit()
    {
        // Runs in every game mode, not only endless.
        Timing.InvokeDelayed(() => { HideDamageDisplay(); }, displayHideDelay);
    }

    private void HandleResetGameEnter()
    {
        ResetDamageDisplay();
        HideDamageDisplay();
        encounterCounterText.SetText("00");
    }

    public void AddDamageToDisplay(float damage)
    {
        if (!Main.IsEndlessMode) return;

        // Mathf.RoundToInt rounds halves to even, so 12.5 damage counts as 12 for both the total
        // and the score.
        int damageInt = Mathf.RoundToInt(damage);

        currentDamageCached += damageInt;
        Main.ScoreManager.AddScore(damageInt, "Damage dealt in Endless Mode");

        TickUpDisplayValue(damageInt);
    }

    Tween tickTween;
    float currentDamageTicking;

    void TickUpDisplayValue(int damageDealt)
    {
        // Each call starts new tick-up and flame loops; the flame loop starts paused and is
        // unpaused only for big hits.
        EventInstance tickUpLoop = Main.AudioManager.PlayLoopingSound(Main.AudioManager.arenaDamageCounterTickUp, this);
        EventInstance flameLoop = Main.AudioManager.PlayLoopingSound(Main.AudioManager.arenaDamageCounterFlames, this);
        flameLoop.setPaused(true);

        float damagePercentOfCurrentEnemy = damageDealt / (Main.EncounterManager.CurrentEncounter.FullHealth + Main.EncounterManager.CurrentEncounter.FullShield);
        if(debugPrints) Debug.Log($"Endless Score Display: {damageDealt} damage, {damagePercentOfCurrentEnemy * 100}% of enemy health ({Main.EncounterManager.CurrentEncounter.FullHealth}) + shield ({Main.EncounterManager.CurrentEncounter.FullShield}).");

        // t maps the hit onto 0..1 between 10 and 50 damage; with the default range a 30-damage
        // hit gives t 0.5 and a 0.65 s tick-up.
        float t = Mathf.InverseLerp(10f, 50f, damageDealt);
        float animationDuration = Mathf.Lerp(minMaxTickUpDuration.x, minMaxTickUpDuration.y, t);

        ParticleSystem.EmissionModule emission = damageDisplayFireParticles.emission;
        // Hits worth more than a tenth of the encounter's full health plus shield unpause the
        // flame sound and emit 20 fire particles per second; smaller hits stop the flame loop and
        // the particles.
        if (damagePercentOfCurrentEnemy > 0.1f)
        {
            flameLoop.setPaused(false);
            emission.rateOverTime = 20f;
        }
        else
        {
            Main.AudioManager.StopLoopingSound(flameLoop, this);
            emission.rateOverTime = 0f;
        }


        // A running shake is cut off first, and its OnKill puts the parent back at local zero
        // whenever a shake ends or is cut off. Amplitude scales with t, so hits of 10 or less do
        // not move it.
        damageDisplayShakeParent.DOKill();
        damageDisplayShakeParent.DOShakePosition(animationDuration, new Vector3(0f, 0.04f, 0f) * t, 25, 10, false, false).SetEase(Ease.OutQuad).OnKill(() => { damageDisplayShakeParent.localPosition = Vector3.zero; }).SetUpdate(true);

        // The count restarts from the value already shown and runs to the new cached total, so a
        // hit during a tick-up continues from where the display stands. OnComplete stops both
        // loops and the fire particles.
        tickTween?.Kill();
        currentDamageTicking = currentDamageDisplayed;
        tickTween = DOTween.To(() => currentDamageTicking, x => currentDamageTicking = x, currentDamageCached, animationDuration).SetEase(Ease.OutQuad).OnComplete(() => { Main.AudioManager.StopLoopingSound(flameLoop, this); Main.AudioManager.StopLoopingSound(tickUpLoop, this); emission.rateOverTime = 0f; }).OnUpdate(() => 
        {
            // The elapsed fraction drives the tick-up sound's frequency parameter from 0 to 1
            // across the tween.
            float elapsedPercent = tickTween.ElapsedPercentage();
            tickUpLoop.setParameterByName("damageCounterTickUp_frequency", elapsedPercent);

            // Only whole-number increases update the text, so going from 100 to 130 runs
            // SetDisplayText, with its particles and flash, at most 30 times.
            if (Mathf.FloorToInt(currentDamageTicking) > currentDamageDisplayed)
            {
                currentDamageDisplayed = Mathf.FloorToInt(currentDamageTicking);
                SetDisplayText();
            }
        });
    }

    void ResetDamageDisplay()
    {
        // Completing the tween runs its OnComplete, which stops the tick-up and flame loops.
        tickTween?.Kill(true);
        currentDamageDisplayed = 0;
        currentDamageCached = 0;
        damageForSaveGame = 0;

        var emission = damageDisplayFireParticles.emission;
        emission.rateOverTime = 0f;

        SetDisplayText();
    }

    void SetDisplayText()
    {
        // With 6 digits, 1234 becomes "001234".
        string damageText = currentDamageDisplayed.ToString().PadLeft(damageDisplayDigits, '0');
        damageDisplayDamageText.SetText(damageText);

        foreach (ParticleSystem ps in damageDisplayHitParticles)
        {
            ps.Play();
        }

        // Stops a running flash and resets the colour, then fades to white and back over 0.2 s;
        // SetUpdate(true) keeps it running when the time scale is zero.
        DOTween.Kill(damageDisplayDamageText);
        damageDisplayDamageText.color = displayTextOriginalColor;
        damageDisplayDamageText.DOColor(Color.white, 0.1f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
    }

    void ShowDamageDisplay()
    {
        // Killing tweens on the parent first lets show and hide interrupt each other without two
        // moves competing.
        DOTween.Kill(damageDisplayAnimationParent);
        damageDisplayAnimationParent.DOLocalMove(damageDisplayVisiblePos, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
    }

    void HideDamageDisplay()
    {
        DOTween.Kill(damageDisplayAnimationParent);
        damageDisplayAnimationParent.DOLocalMove(damageDisplayHiddenPos, 0.3f).SetEase(Ease.InBack).SetUpdate(true);
    }

    /// <summary>
    /// Refreshes the menu buttons and writes the auto slot at once, so the unlock is stored.
    /// </summary>
    public void UnlockArenaMode()
    {
        arenaModeUnlocked = true;
        SetButtonInteractivity();
        Main.SaveGameManager.SaveGame(SaveSlot.AUTO, false);
    }

    public void SetButtonInteractivity()
    {
        if(ArenaModeUnlocked)
        {
            // The start-menu button starts an endless game directly, while the pause-menu button
            // goes through the safety dialog.
            endlessModeButtonStartMenu.UnlockButton(() => { Main.GameManager.StartNewGame(GameMode.Endless); });
            endlessModeButtonPauseMenu.UnlockButton(() => { Main.GameManager.StartNewGameSafetyDialog(GameMode.Endless); });
        }
        else
        {
            endlessModeButtonStartMenu.LockButton();
            endlessModeButtonPauseMenu.LockButton();
        }
    }
}
