/*
 * Runs three timed skill-check minigames: a filling bar, a drifting crosshair and a pulsing
 * pentagram. Each turns the moment of the player's press into an accuracy value and reports a
 * result, possibly multiplied, through callbacks. PerformSkillCheck picks a variant and starts it
 * as a tracked coroutine. Each variant slides its panel in, shows the button, blinks once, then
 * samples every frame until QueueInput sets the shared triggerInterruption flag, which also ends
 * the crosshair and pentagram helper coroutines. A press at or above the variant's critical
 * threshold multiplies the result, and the third critical for the same wheel symbol in a turn
 * triples it as well; that count comes from resultsThisTurn, which wheel-driven checks append to
 * and HandleSpinningEnter clears. Game-state events from Main.GameManager hide the panels, and
 * entering the upgrade shop also stops the running check and its looping sounds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SkillCheckManager : MonoBehaviour
{ 
    #region Inspector Variables

    /// <summary>
    /// Moved sideways to sit under the executing wheel and slid 2 units down to hide; deactivated
    /// while hidden.
    /// </summary>
    [SerializeField] private Transform skillCheckButtonParent;
    [SerializeField] private Button skillCheckButtonComponent;
    /// <summary>
    /// Interactable and raycast-blocking only while the button is shown; Start and the HideButton
    /// completion turn both off.
    /// </summary>
    [SerializeField] private CanvasGroup canvasGroup;

    #region SkillCheckA

    [SerializeField, FormerlySerializedAs("skillCheckParent")] private Transform skillCheckAParent;
    /// <summary>
    /// Fill sprite height at progress 1; bar height is this times the eased progress, so progress
    /// 0.5 gives 1.05 with the default.
    /// </summary>
    [SerializeField, FormerlySerializedAs("skillCheckFillFullY")] private float skillCheckAFillFullY = 2.1f;
    [SerializeField, FormerlySerializedAs("skillCheckFill")] private SpriteRenderer skillCheckAFill;
    [SerializeField, FormerlySerializedAs("skillCheckFillBackground")] private SpriteRenderer skillCheckAFillBackground;
    [SerializeField, FormerlySerializedAs("skillCheckDisplayBackground")] private SpriteRenderer skillCheckADisplayBackground;
    [SerializeField, FormerlySerializedAs("skillCheckResultDisplay")] private TextMeshProUGUI skillCheckAResultDisplay;
    [SerializeField, FormerlySerializedAs("skillCheckParticles")] private ParticleSystem skillCheckAParticles;
    /// <summary>
    /// Base length in seconds of one fill pass, before the duration multiplier and the random
    /// 0.9–1.1 jitter.
    /// </summary>
    [SerializeField, FormerlySerializedAs("skillCheckDuration")] private float skillCheckADuration = 1;
    [SerializeField, FormerlySerializedAs("criticalSuccessThreshold")] private float skillCheckACriticalSuccessThreshold = .92f;
    /// <summary>
    /// Maps the linear time fraction of a pass to fill progress, so its shape sets how long the bar
    /// spends in the critical band.
    /// </summary>
    [SerializeField, FormerlySerializedAs("skillCheckEaseCurve")] private AnimationCurve skillCheckAEaseCurve;

    /// <summary>
    /// Effective critical threshold: the base minus the luck reduction, moved 10% of the way toward
    /// 1 while a critical respin is active, and replaced outright by the cheat threshold in cheat
    /// mode. Example: 0.92 − 0.02 = 0.90, then Lerp(0.90, 1, 0.1) = 0.91. It is read at the moment
    /// of the press.
    /// </summary>
    private float CriticalSuccessThresholdA
    {
        get
        {
            float threshold = skillCheckACriticalSuccessThreshold - Main.ModifierManager.Luck.SkillCheckCritReduction;
            
            if(Main.MultiplierManager.CurrentCriticalRespinEnabled)
                threshold = Mathf.Lerp(threshold, 1, .1f);

            if (cheatSkillChecks)
                threshold = cheatSkillCheckCritThreshold;
            
            return threshold;
        }
    }

    #endregion
    
    #region SkillCheckB

    [SerializeField] private Transform skillCheckBParent;
    [SerializeField] private Transform skillCheckBCrossHairs;
    /// <summary>
    /// Point whose XY distance to skillCheckBCrossHairsSecondParent decides aiming accuracy.
    /// </summary>
    [SerializeField] private Transform skillCheckBTargetPos;
    /// <summary>
    /// Drawn position: the sine-driven crosshair pulled toward and past the target by
    /// MoveCrossHairs.
    /// </summary>
    [SerializeField] private Transform skillCheckBCrossHairsSecondParent;
    /// <summary>
    /// Amplitude of the crosshair's sine motion on each local axis; it also sets maxDistance, the
    /// distance at which aiming accuracy reaches 0.
    /// </summary>
    [SerializeField] private Vector2 skillCheckBCrosshairsMovementRange = new Vector2(0.65f, 0.65f);
    [SerializeField] private TextMeshProUGUI skillCheckBResultDisplay;
    [SerializeField] private SpriteRenderer skillCheckBDisplayBackground;
    [SerializeField] private ParticleSystem skillCheckBParticles;
    [SerializeField] private float skillCheckBCriticalSuccessThreshold = .92f;
    /// <summary>
    /// Rate at which the crosshair's sine phases advance per second; the x phase runs 1.7 times
    /// faster than y.
    /// </summary>
    [SerializeField] private float skillCheckBMoveSpeed;
    /// <summary>
    /// Base period in seconds of one pull toward the target; it is scaled by the duration
    /// multiplier, and each pull lasts a random 0.5–1.5 times it.
    /// </summary>
    [SerializeField] private float skillCheckBHitFrequency = 1;
    /// <summary>
    /// Maps pull progress 0..1 to a blend in which 0.5 lands exactly on the target and 1 reaches
    /// the mirror point beyond it.
    /// </summary>
    [SerializeField] private AnimationCurve skillCheckBEaseCurve;

    /// <summary>
    /// Same rule as CriticalSuccessThresholdA, compared against aiming accuracy.
    /// </summary>
    private float CriticalSuccessThresholdB
    {
        get
        {
            float threshold = skillCheckBCriticalSuccessThreshold - Main.ModifierManager.Luck.SkillCheckCritReduction;
            
            if(Main.MultiplierManager.CurrentCriticalRespinEnabled)
                threshold = Mathf.Lerp(threshold, 1, .1f);

            if (cheatSkillChecks)
                threshold = cheatSkillCheckCritThreshold;
            
            return threshold;
        }
    }

    #endregion
    
    #region SkillCheckC

    [SerializeField] private Transform skillCheckCParent;
    /// <summary>
    /// Punched on a critical; its local position is reset to zero whenever the punch completes or
    /// is killed.
    /// </summary>
    [SerializeField] private Transform skillCheckCShakeParent;
    [SerializeField] private TextMeshProUGUI skillCheckCResultDisplay;
    [SerializeField] private TextMeshProUGUI[] skillCheckCRunes;
    [SerializeField] private SpriteRenderer skillCheckCDisplayBackground;
    /// <summary>
    /// Flashed toward skillCheckCGlowColor in proportion to the pentagram accuracy at release.
    /// </summary>
    [SerializeField] private SpriteRenderer[] skillCheckCGlowSprites;
    /// <summary>
    /// Its _AlphaClipThreshold is held at 1 while the check runs, then dips to 1 − accuracy and
    /// back on release.
    /// </summary>
    [SerializeField] private Material skillCheckCOuterRingMat;
    /// <summary>
    /// Its _AlphaClipThreshold follows the pulsing accuracy, from 1 at accuracy 0 down to 0.01 at
    /// accuracy 1.
    /// </summary>
    [SerializeField] private Material skillCheckCPentagramMaterial;
    [SerializeField] private ParticleSystem[] skillCheckCParticles;
    [SerializeField] private float skillCheckCCriticalSuccessThreshold = .92f;
    /// <summary>
    /// Seconds for one full 0→1→0 pulse before the multiplier and jitter; each half takes half of
    /// it.
    /// </summary>
    [SerializeField] private float skillCheckCDuration = 0.5f;
    [SerializeField] private AnimationCurve skillCheckCEaseCurve;
    /// <summary>
    /// Resting and full-glow colors for the sprites and runes; OnApplicationQuit restores the
    /// resting ones.
    /// </summary>
    [SerializeField] private Color skillCheckCOriginalColor;
    [SerializeField] private Color skillCheckCGlowColor;
    [SerializeField] private Color skillCheckNumbersOriginalColor;
    [SerializeField] private Color skillCheckNumbersGlowColor;
    
    /// <summary>
    /// Same rule as CriticalSuccessThresholdA, compared against the pentagram pulse value.
    /// </summary>
    private float CriticalSuccessThresholdC 
    {
        get 
        {
            float threshold = skillCheckCCriticalSuccessThreshold - Main.ModifierManager.Luck.SkillCheckCritReduction;
            
            if(Main.MultiplierManager.CurrentCriticalRespinEnabled)
                threshold = Mathf.Lerp(threshold, 1, .1f);

            if (cheatSkillChecks)
                threshold = cheatSkillCheckCritThreshold;
            
            return threshold;
        }
    }

    #endregion
    
    #region Localization

    [SerializeField] private LocalizedString messageSkillCheck;
    [SerializeField] private LocalizedString messageSkillCheckCriticalSuccess;
    /// <summary>
    /// Suffix appended to the rounded percentage, for example 87 followed by this text.
    /// </summary>
    [SerializeField] private LocalizedString messageSkillCheckAccuracy;

    #endregion

    #region Cheats

    /// <summary>
    /// When set, the fixed cheat durations, the cheat curve and cheatSkillCheckCritThreshold
    /// replace the normal values across the variants; OverrideSkillCheckDuration toggles it.
    /// </summary>
    [SerializeField] private bool cheatSkillChecks = false;
    [SerializeField] private float cheatSkillCheckADuration = 1.5f;
    [SerializeField] private float cheatSkillCheckBDuration = 1.5f;
    [SerializeField] private float cheatSkillCheckBMoveSpeed = 1.5f;
    [SerializeField] private float cheatSkillCheckCDuration = 1.5f;
    /// <summary>
    /// Keys 0→1→0 make progress peak mid-pass and fall back; in cheat mode this curve also drives
    /// the crosshair pull.
    /// </summary>
    [SerializeField] private AnimationCurve cheatSkillCheckAEaseCurve = new()
    {
        keys = new[]
        {
            new Keyframe(0, 0),
            new Keyframe(.5f, 1),
            new Keyframe(1, 0),
        }
    };

    [SerializeField] private float cheatSkillCheckCritThreshold = 0.7f;

    #endregion
    #endregion
    

    #region Properties

    /// <summary>
    /// Set while a variant is running (A sets it after its intro, B and C at their start) and
    /// cleared after the result callbacks or on entering the upgrade shop.
    /// </summary>
    public bool SkillCheckInProgress => skillCheckInProgress;
    [SerializeField] private Color blinkColor = Color.white;

    #endregion
    
    #region Privates

    private bool skillCheckInProgress = false;
    /// <summary>
    /// The press signal: QueueInput and the upgrade shop set it, and the active variant reads it
    /// each frame. MoveCrossHairs and AnimatePentagram exit once it is true. Each variant clears it
    /// before listening.
    /// </summary>
    private bool triggerInterruption = false;

    
    /// <summary>
    /// Visible positions are read from the scene layout in Start; the hidden ones are fixed offsets
    /// from them.
    /// </summary>
    private Vector3 skillCheckAPosVisible;
    private Vector3 skillCheckBPosVisible;
    private Vector3 skillCheckAPosHidden;
    private Vector3 skillCheckBPosHidden;
    private Vector3 skillCheckCPosVisible;
    private Vector3 skillCheckCPosHidden;

    private Vector3 buttonPosVisible;
    private Vector3 buttonPosHidden;
    
    /// <summary>
    /// Looping sound handles are kept as fields so HandleUpgradeShopEnter can stop them if the
    /// owning coroutine is cut off.
    /// </summary>
    private EventInstance fillLoopA;
    private EventInstance fillLoopB;
    private EventInstance fillLoopC;

    #endregion

    #region Reset

    /// <summary>
    /// Returns the materials' clip thresholds to 0.01 and the glow sprites and runes to their
    /// resting colors, undoing whatever state the last pentagram release left on them.
    /// </summary>
    private void OnApplicationQuit()
    {
        skillCheckCPentagramMaterial.SetFloat("_AlphaClipThreshold", 0.01f);
        skillCheckCOuterRingMat.SetFloat("_AlphaClipThreshold", 0.01f);
        
        foreach (SpriteRenderer sprite in skillCheckCGlowSprites)
            sprite.color = skillCheckCOriginalColor;

        foreach (TextMeshProUGUI rune in skillCheckCRunes)
            rune.color = skillCheckNumbersOriginalColor;
    }

    #endregion

    #region Publics

    /// <summary>
    /// Panels are activated and their scene-placed positions captured as the visible spots, then
    /// each is parked offscreen: A and B 5 units above, C 5 units below, and the button 2 units
    /// below. The button is then deactivated and made non-interactive until ShowButton.
    /// </summary>
    private void Start()
    {
        skillCheckButtonParent.gameObject.SetActive(true);
        
        skillCheckAParent.gameObject.SetActive(true);
        skillCheckAPosVisible = skillCheckAParent.position;
        skillCheckAPosHidden = skillCheckAPosVisible + Vector3.up * 5;
        skillCheckAParent.position = skillCheckAPosHidden;
        
        skillCheckBParent.gameObject.SetActive(true);
        skillCheckBPosVisible = skillCheckBParent.position;
        skillCheckBPosHidden = skillCheckBPosVisible + Vector3.up * 5;
        skillCheckBParent.position = skillCheckBPosHidden;
        
        skillCheckCParent.gameObject.SetActive(true);
        skillCheckCPosVisible = skillCheckCParent.position;
        skillCheckCPosHidden = skillCheckCPosVisible + Vector3.down * 5;
        skillCheckCParent.position = skillCheckCPosHidden;
        
        buttonPosVisible = skillCheckButtonParent.position;
        buttonPosHidden = buttonPosVisible + Vector3.down* 2;
        skillCheckButtonParent.position = buttonPosHidden;
        skillCheckButtonParent.gameObject.SetActive(false);
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
    
    /// <summary>
    /// Hooks the four game-state handlers only when Main.GameManager is available; OnDisable
    /// removes the same four under the same check.
    /// </summary>
    private void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnExecutingSlotsExit += HandleSlotsExecuteExit;
            Main.GameManager.OnUpgradeShopEnter += HandleUpgradeShopEnter;
            Main.GameManager.OnUsePowerUpsExit += HandleUsePowerUpsExit;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnExecutingSlotsExit -= HandleSlotsExecuteExit;
            Main.GameManager.OnUpgradeShopEnter -= HandleUpgradeShopEnter;
            Main.GameManager.OnUsePowerUpsExit -= HandleUsePowerUpsExit;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
        }
    }

    /// <summary>
    /// Entering the spinning state empties the cache, so same-symbol critical counts start over
    /// from zero.
    /// </summary>
    private void HandleSpinningEnter()
    {
        ClearCachedResults();
    }

    /// <summary>
    /// Leaving slot execution hides all three panels; each Hide does nothing for a panel that isn't
    /// showing.
    /// </summary>
    private void HandleSlotsExecuteExit()
    {
        HideSkillCheckA();
        HideSkillCheckB();
        HideSkillCheckC();
    }

    /// <summary>
    /// Only the coroutine started by PerformSkillCheck is tracked here. Helpers started inside it
    /// (crosshair motion, pentagram) stop on their own once triggerInterruption is set, so it is set
    /// here along with clearing the in-progress flag that the cut-off coroutine would have cleared.
    /// The looping sounds are stopped explicitly because the coroutine may be cut off before it
    /// reaches its own StopLoopingSound.
    /// </summary>
    private void HandleUpgradeShopEnter()
    {
        HideSkillCheckA();
        HideSkillCheckB();
        HideSkillCheckC();

        if (skillCheckCoroutine != null)
            StopCoroutine(skillCheckCoroutine);
        skillCheckInProgress = false;
        triggerInterruption = true;

        Main.AudioManager.StopLoopingSound(fillLoopA, this);
        Main.AudioManager.StopLoopingSound(fillLoopB, this);
        Main.AudioManager.StopLoopingSound(fillLoopC, this);

    }

    /// <summary>
    /// PerformSkillCheckA, and PerformSkillCheckC outside UsePowerUps, leave their panels up, so
    /// handlers like this one take them down.
    /// </summary>
    private void HandleUsePowerUpsExit()
    {
        HideSkillCheckA();
        HideSkillCheckB();
        HideSkillCheckC();
    }

    /// <summary>
    /// Handle of the last variant started by PerformSkillCheck; variants started directly are not
    /// stored here.
    /// </summary>
    private Coroutine skillCheckCoroutine;


    /// <summary>
    /// Each critical respin already taken this turn shortens the check by 25%: two respins give 1 ×
    /// 0.75 × 0.75 = 0.5625. The chosen variant runs as a stored coroutine, and this routine yields
    /// until it finishes. SkillCheckType.None matches no case, so it returns at once without
    /// calling either getter. No power-up is passed on, so results cached through this path record
    /// none.
    /// </summary>
    public IEnumerator PerformSkillCheck(float maxResult, SpinnerWheel executingWheel, float skillCheckDurationMultiplier = 1f, System.Action<float> resultGetter = null, SkillCheckType skillCheckType = SkillCheckType.FillBar, float criticalMultiplier = 2f, System.Action<bool> resultCriticalGetter = null)
    {
        if(executingWheel != null)
        {
            for (int i = 0; i < executingWheel.CritRespinsThisTurn; i++)
            {
                skillCheckDurationMultiplier *= 0.75f;
            }
        }

        switch (skillCheckType)
        {
            case SkillCheckType.FillBar:
                // Assigning inside the yield stores the handle before waiting, so
                // HandleUpgradeShopEnter can stop the variant mid-run.
                yield return skillCheckCoroutine = StartCoroutine(PerformSkillCheckA(maxResult, executingWheel, skillCheckDurationMultiplier, resultGetter, criticalMultiplier, resultCriticalGetter));
                break;
            case SkillCheckType.Aiming:
                yield return skillCheckCoroutine = StartCoroutine(PerformSkillCheckB(maxResult, executingWheel, skillCheckDurationMultiplier, resultGetter, criticalMultiplier, resultCriticalGetter));
                break;
            case SkillCheckType.Spell:
                yield return skillCheckCoroutine = StartCoroutine(PerformSkillCheckC(maxResult, executingWheel, skillCheckDurationMultiplier, resultGetter, criticalMultiplier, resultCriticalGetter));
                break;
        }
    }
    
    /// <summary>
    /// Fill-bar check. The bar fills over one pass along the ease curve and restarts from empty if
    /// no press arrives; a press freezes the last sampled progress as the result. A critical
    /// multiplies it by criticalMultiplier, after tripling it first on a third same-symbol
    /// critical; the cache gets the unmultiplied value. With a null executingWheel the button is
    /// placed at screen center, and neither mega criticals nor caching happen.
    /// </summary>
    public IEnumerator PerformSkillCheckA(float maxResult, SpinnerWheel executingWheel, float skillCheckDurationMultiplier = 1f, System.Action<float> resultGetter = null, float criticalMultiplier = 2f, System.Action<bool> resultCriticalGetter = null, PowerUp executingPowerUp = null)
    {
        if (cheatSkillChecks)
            skillCheckDurationMultiplier = cheatSkillCheckADuration;

        Main.UIFeedbackManager.PrintMessageToDisplay(messageSkillCheck.GetLocalizedString(), 70f, .5f);
        // Only the x of this position is used, to place the button under the wheel.
        Vector3 position = executingWheel ? executingWheel.transform.position : Main.ScreenCenterPosition;
        ShowSkillCheckA(position);

        yield return new WaitForSeconds(.3f);
        // Gives the button focus so submit input reaches it.
        skillCheckButtonComponent.Select();
        // Reset here as well as in ShowSkillCheckA, because Show skips its reset when the panel is
        // already up.
        skillCheckAFill.size = new Vector2(skillCheckAFill.size.x, 0);
        skillCheckAResultDisplay.SetText("");

        var originalBackgroundColor = skillCheckAFillBackground.color;
        var originalDisplayColor = skillCheckADisplayBackground.color;
        var blinkCount = 1;
        
        // One blink: both backgrounds go to blinkColor over .1s while '!' and the blink sound
        // fire, then return over .1s.
        var sequence = DOTween.Sequence();
        for (int i = 0; i < blinkCount; i++)
        {
            // Counted now: the callbacks run after the loop, when i has reached blinkCount.
            var marks = new string('!', i + 1);
            sequence.Append(skillCheckAFillBackground.DOColor(blinkColor, .1f).SetEase(Ease.InSine))
                .Join(skillCheckADisplayBackground.DOColor(blinkColor, .1f).SetEase(Ease.InSine))
                .JoinCallback(() => skillCheckAResultDisplay.SetText(marks))
                .JoinCallback(() => Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckBlink, this))
                .Append(skillCheckAFillBackground.DOColor(originalBackgroundColor, .1f).SetEase(Ease.OutSine))
                .Join(skillCheckADisplayBackground.DOColor(originalDisplayColor, .1f).SetEase(Ease.OutSine));
        }
        
        // The start/stop button blinks with the same count and interval as the panel.
        Main.StartStopButton.BlinkButton(blinkCount,.1f);

        yield return new WaitForSeconds(.2f);

        // Cleared only now, after the intro, so a press during the intro is dropped for this
        // variant; B and C clear the flag before their intro.
        triggerInterruption = false;
        var unmodifiedResult = 0f;
        var criticalSuccess = false;
        var result = 1f;
        skillCheckInProgress = true;
        // The pitch parameter of this loop is driven by progress every frame.
        fillLoopA = Main.AudioManager.PlayLoopingSound(Main.AudioManager.skillCheckFill, this, volumeScale: 1);
        
        // Each iteration is one fill pass; a pass that runs out without a press simply starts
        // another from empty.
        while (!triggerInterruption)
        {
            var timer = 0f;
            var progress = 0f;
            // Per-pass length is base × multiplier × random 0.9–1.1, for example 1 × 0.5625 × 1.05
            // ≈ 0.59s.
            float randomizedDuration =  skillCheckADuration * skillCheckDurationMultiplier * Random.Range(.9f,1.1f);
        
            if (cheatSkillChecks)
                randomizedDuration = cheatSkillCheckADuration;

            // Input that arrives as the pass runs out is still judged by this pass.
            while (timer <= randomizedDuration || triggerInterruption)
            {
                // Sampling after the end of the frame means a QueueInput call made during this
                // frame's updates is seen in the same frame.
                yield return new WaitForEndOfFrame();

                if (triggerInterruption)
                {
                    Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckStop, this);
                    
                    // The critical test uses progress, the value the bar last showed.
                    if (progress >= CriticalSuccessThresholdA)
                    {
                        criticalSuccess = true;
                        // Counts earlier criticals this turn on the same symbol, then adds this
                        // one: 2 earlier plus this one makes 3, the mega case. Without a wheel the
                        // count stays 0.
                        var triggersThisTurn = 0;
                        if (executingWheel != null)
                        {
                            foreach (var resultData in resultsThisTurn)
                            {
                                if (resultData.triggeringSymbol != null
                                    &&resultData.triggeringSymbol == executingWheel.SelectedSymbol
                                    && resultData.criticalSuccess)
                                {
                                    triggersThisTurn++;
                                }
                            }
                        
                            triggersThisTurn++;
                        }

                        if(debugPrints)
                            Debug.Log("Same Symbol Crits This Turn = " + triggersThisTurn);
                        
                        // Exactly 3 triggers the mega, so the fourth and later criticals on that
                        // symbol get normal feedback. Mega example: 0.95 × 3 × 2 = 5.7.
                        if (triggersThisTurn == 3 && executingWheel != null)
                        {
                            MegaCritFeedback(SkillCheckType.FillBar);
                            result *= 3;
                        }
                        else
                            CritFeedback(SkillCheckType.FillBar);
                        skillCheckAParticles.Play();
                        // Applied on every critical, after any mega tripling.
                        result *= criticalMultiplier;
                    }
                    
                    break;
                }

                // Linear time fraction, then eased; for example, timer 0.3 of a 0.6s pass gives
                // 0.5 before the curve.
                progress = timer / randomizedDuration;
                if (cheatSkillChecks)
                    progress = cheatSkillCheckAEaseCurve.Evaluate(progress);
                else
                    progress = skillCheckAEaseCurve.Evaluate(progress);
                skillCheckAFill.size = new Vector2(skillCheckAFill.size.x, skillCheckAFillFullY * progress);
                result = progress;
                unmodifiedResult = result;

                timer += Time.deltaTime;

                // The shown number is progress scaled to maxResult, rounded half to even by
                // Mathf.Round: 0.61 × 50 = 30.5 shows 30.
                skillCheckAResultDisplay.SetText((Mathf.Round(result * maxResult * 1f) / 1f).ToString());
                fillLoopA.setParameterByName("skillCheckFill_pitch", progress);
                yield return null;
            }
        }
        Main.AudioManager.StopLoopingSound(fillLoopA, this);
        // Accuracy is shown as a whole percent of the unmultiplied value, so 0.873 gives 87.
        Main.UIFeedbackManager.PrintMessageToDisplay($"{Mathf.RoundToInt(unmodifiedResult * 100)}{messageSkillCheckAccuracy.GetLocalizedString()}", 70f, .5f);

        yield return new WaitForSeconds(.2f);
        
        // Callbacks fire after a .2s pause; after the critical multipliers, result may exceed 1.
        resultGetter?.Invoke(result);
        resultCriticalGetter?.Invoke(criticalSuccess);
        
        // Only wheel-driven checks are cached, with the unmultiplied value, so they feed the
        // same-symbol count later this turn.
        if(executingWheel != null)
            CacheResult(executingWheel.SelectedSymbol, executingPowerUp, unmodifiedResult, criticalSuccess);
        
        skillCheckInProgress = false;

        // The button leaves after a 1s delay; the fill panel stays up until a game-state handler
        // hides it.
        HideButton(1f);
    }
    
    /// <summary>
    /// Aiming check. The crosshair drifts under MoveCrossHairs, and a press takes accuracy from the
    /// distance between its drawn position and the target in that frame. Criticals, mega tripling,
    /// callbacks and caching follow PerformSkillCheckA. Unlike A, the flag is cleared and the
    /// crosshair started before the intro, so a press during the intro counts and the crosshair
    /// moves throughout.
    /// </summary>
    public IEnumerator PerformSkillCheckB(float maxResult, SpinnerWheel executingWheel, float skillCheckDurationMultiplier = 1f, System.Action<float> resultGetter = null, float criticalMultiplier = 2f, System.Action<bool> resultCriticalGetter = null, PowerUp executingPowerUp = null)
    {
        if (cheatSkillChecks)
            skillCheckDurationMultiplier = cheatSkillCheckADuration;

        Main.UIFeedbackManager.PrintMessageToDisplay(messageSkillCheck.GetLocalizedString(), 70f, .5f);
        Vector3 position = executingWheel ? executingWheel.transform.position : Main.ScreenCenterPosition;
        ShowSkillCheckB(position);
        var unmodifiedResult = 0f;
        var criticalSuccess = false;
        var result = 1f;
        skillCheckInProgress = true;
        triggerInterruption = false;
        fillLoopB = Main.AudioManager.PlayLoopingSound(Main.AudioManager.skillCheckAim, this, volumeScale: 1);
        // Runs alongside this coroutine and stops on its own once triggerInterruption is set.
        StartCoroutine(MoveCrossHairs(skillCheckDurationMultiplier));

        yield return new WaitForSeconds(.3f);
        skillCheckButtonComponent.Select();
        
        skillCheckBResultDisplay.SetText("");
        var originalDisplayColor = skillCheckBDisplayBackground.color;
        var blinkCount = 1;
        var sequence = DOTween.Sequence();
        for (int i = 0; i < blinkCount; i++)
        {
            var marks = new string('!', i + 1);
            sequence.Join(skillCheckBDisplayBackground.DOColor(blinkColor, .1f).SetEase(Ease.InSine))
                .JoinCallback(() => skillCheckBResultDisplay.SetText(marks))
                .JoinCallback(() => Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckBlink, this))
                .Join(skillCheckBDisplayBackground.DOColor(originalDisplayColor, .1f).SetEase(Ease.OutSine));
        }
        Main.StartStopButton.BlinkButton(blinkCount,.1f);
        
        yield return new WaitForSeconds(.2f);
        
        while (true)
        {
            yield return new WaitForEndOfFrame();

            // Distance is measured in the XY plane only, ignoring depth.
            var distance = Vector2.Distance(new Vector2(skillCheckBTargetPos.position.x, skillCheckBTargetPos.position.y), new Vector2(skillCheckBCrossHairsSecondParent.position.x, skillCheckBCrossHairsSecondParent.position.y));
            // maxDistance is the world length of the movement-range corner vector; (0.65, 0.65) is
            // about 0.92 local units before parent scaling. accuracy = 1 − distance/maxDistance,
            // so 0.23 of 0.92 gives 0.75, and any distance beyond maxDistance drives accuracy
            // below 0.
            var maxDistance = Vector2.Distance(skillCheckBParent.parent.TransformPoint(new Vector3(skillCheckBCrosshairsMovementRange.x, skillCheckBCrosshairsMovementRange.y, skillCheckBParent.localPosition.z)), skillCheckBParent.parent.TransformPoint(Vector3.zero));
            var accuracy = 1 - (distance / maxDistance);
            if (debugPrints)
                Debug.Log("Accuracy = " + accuracy);
            if (triggerInterruption)
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckStop, this);
                // Input during the intro ends the check on its first pass, before the lines below
                // have set any result, so the result is taken from this frame's accuracy.
                result = accuracy;
                unmodifiedResult = result;
                
                if (accuracy >= CriticalSuccessThresholdB )
                {
                    criticalSuccess = true;
                    
                    var triggersThisTurn = 0;

                    if (executingWheel != null)
                    {
                        foreach (var resultData in resultsThisTurn)
                        {
                            if (resultData.triggeringSymbol != null
                                &&resultData.triggeringSymbol == executingWheel.SelectedSymbol
                                && resultData.criticalSuccess)
                            {
                                triggersThisTurn++;
                            }
                        }
                        
                        triggersThisTurn++;
                    }

                    if(debugPrints)
                        Debug.Log("Same Symbol Crits This Turn = " + triggersThisTurn);
                        
                    if (triggersThisTurn == 3 && executingWheel != null)
                    {
                        MegaCritFeedback(SkillCheckType.Aiming);
                        result *= 3;
                    }
                    else
                        CritFeedback(SkillCheckType.Aiming);
                    skillCheckBParticles.Play();
                    result *= criticalMultiplier;
                }
                break;
            }

            result = accuracy;
            unmodifiedResult = result;
            skillCheckBResultDisplay.SetText((Mathf.Round(result * maxResult * 1f) / 1f).ToString());
            // Clamped for the sound only; the result and display keep the raw accuracy.
            fillLoopB.setParameterByName("skillCheckFill_pitch", Mathf.Clamp01(accuracy));
            yield return null;
        }


        if(debugPrints)
            Debug.Log("Result = " + result);
        Main.AudioManager.StopLoopingSound(fillLoopB, this);
        Main.UIFeedbackManager.PrintMessageToDisplay($"{Mathf.RoundToInt(unmodifiedResult * 100)}{messageSkillCheckAccuracy.GetLocalizedString()}", 70f, .5f);

        yield return new WaitForSeconds(.2f);
        
        resultGetter?.Invoke(result);
        resultCriticalGetter?.Invoke(criticalSuccess);
        
        if(executingWheel != null)
            CacheResult(executingWheel.SelectedSymbol, executingPowerUp, unmodifiedResult, criticalSuccess);
        
        skillCheckInProgress = false;
        
        HideButton(1f);
        // Unlike A, the aiming panel hides itself at the end.
        HideSkillCheckB();
    }

    /// <summary>
    /// Moves the crosshair on a Lissajous-like path: x and y are sines whose phases advance at
    /// jittered speeds, x 1.7 times faster. On top of that, t2 is tweened 0→1 again and again, and
    /// the eased t2 blends the drawn position from the crosshair toward the point mirrored past the
    /// target.
    /// </summary>
    IEnumerator MoveCrossHairs(float skillCheckDurationMultiplier)
    {
        // Scaled by the duration multiplier, so shorter checks pull more often: base 1 × 0.5625
        // gives pulls of about 0.28–0.84s.
        float currentHitFrequency = skillCheckBHitFrequency * skillCheckDurationMultiplier;
        
        if (cheatSkillChecks)
            currentHitFrequency = skillCheckBHitFrequency * cheatSkillCheckBDuration;
        
        float t0 = 0f;
        float t1 = 0f;
        // Starting at 1 makes the first frame start the first pull tween.
        float t2 = 1f;
        
        while (!triggerInterruption)
        {
            var speed = cheatSkillChecks ? cheatSkillCheckBMoveSpeed : skillCheckBMoveSpeed;
            // Jitter is redrawn every frame, so the phase speed wanders between 0.8 and 1.2 times
            // nominal.
            t0 +=  Time.deltaTime * speed * Random.Range(.8f, 1.2f) * 1.7f ;
            t1 +=  Time.deltaTime * speed * Random.Range(.8f, 1.2f);
            var x = Mathf.Sin(t0) * skillCheckBCrosshairsMovementRange.x;
            var y = Mathf.Sin(t1) * skillCheckBCrosshairsMovementRange.y;
            
            skillCheckBCrossHairs.localPosition = new Vector3(x, y, skillCheckBCrossHairs.localPosition.z);
        
            // A new pull starts only once the previous tween has brought t2 to 1.
            if (t2 >= 1)
            {
                t2 = 0;
                DOTween.To(()=> t2, value=> t2 = value, 1f, Random.Range(currentHitFrequency * .5f, currentHitFrequency * 1.5f)).SetEase(Ease.Linear);
            }

            float easedPull = 0f;
            
            if(cheatSkillChecks)
                easedPull = cheatSkillCheckAEaseCurve.Evaluate(t2);
            else
                easedPull = skillCheckBEaseCurve.Evaluate(t2);
            
            // Lerp from the crosshair to crosshair + 2 × (target − crosshair): eased 0 stays on
            // the crosshair, 0.5 sits exactly on the target, and 1 is the mirror point.
            skillCheckBCrossHairsSecondParent.position = Vector3.Lerp(skillCheckBCrossHairs.position, skillCheckBCrossHairs.position + (skillCheckBTargetPos.position - skillCheckBCrossHairs.position) * 2f , easedPull);
            
            yield return null;
        }
    }
    
    
    /// <summary>
    /// Spell check. AnimatePentagram pulses skillCheckCAccuracy between 0 and 1, and a press takes
    /// that value as the result. Criticals also punch-shake the panel and play the spell critical
    /// sound; a mega triples the result before criticalMultiplier, as in A.
    /// </summary>
    public IEnumerator PerformSkillCheckC(float maxResult, SpinnerWheel executingWheel, float skillCheckDurationMultiplier = 1f, System.Action<float> resultGetter = null, float criticalMultiplier = 2f, System.Action<bool> resultCriticalGetter = null, PowerUp executingPowerUp = null)
    {
        if (cheatSkillChecks)
            skillCheckDurationMultiplier = cheatSkillCheckCDuration;

        Main.UIFeedbackManager.PrintMessageToDisplay(messageSkillCheck.GetLocalizedString(), 70f, .5f);
        Vector3 position = executingWheel ? executingWheel.transform.position : Main.ScreenCenterPosition;
        ShowSkillCheckC(position);
        var unmodifiedResult = 0f;
        var criticalSuccess = false;
        var result = 1f;
        skillCheckInProgress = true;
        triggerInterruption = false;
        fillLoopC = Main.AudioManager.PlayLoopingSound(Main.AudioManager.skillCheckSpellCast, this, volumeScale: 1);
        // Pulse cycle is base × multiplier × random 0.9–1.1, for example 0.5 × 0.5625 × 1 ≈ 0.28s
        // per 0→1→0; cheat mode replaces it inside AnimatePentagram.
        StartCoroutine(AnimatePentagram(skillCheckCDuration * skillCheckDurationMultiplier * Random.Range(.9f,1.1f)));
        
        yield return new WaitForSeconds(.3f);
        skillCheckButtonComponent.Select();
        
        skillCheckCResultDisplay.SetText("");

        var originalDisplayColor = skillCheckCDisplayBackground.color;
        var blinkCount = 1;
        var sequence = DOTween.Sequence();
        for (int i = 0; i < blinkCount; i++)
        {
            var marks = new string('!', i + 1);
            sequence.Join(skillCheckCDisplayBackground.DOColor(blinkColor, .1f).SetEase(Ease.InSine))
                .JoinCallback(() => skillCheckCResultDisplay.SetText(marks))
                .JoinCallback(() => Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckBlink, this))
                .Join(skillCheckCDisplayBackground.DOColor(originalDisplayColor, .1f).SetEase(Ease.OutSine));
        }
        Main.StartStopButton.BlinkButton(blinkCount,.1f);
        
        yield return new WaitForSeconds(.2f);
        
        while (true)
        {
            yield return new WaitForEndOfFrame();

            // Read from the field AnimatePentagram tweens; once the flag stops that tween, the
            // value stays frozen.
            var accuracy = skillCheckCAccuracy;
            
            if (debugPrints)
                Debug.Log("Accuracy = " + accuracy);
            
            if (triggerInterruption)
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckStop, this);
                result = accuracy;
                unmodifiedResult = result;
                
                if (accuracy >= CriticalSuccessThresholdC)
                {
                    criticalSuccess = true;
                    
                    var triggersThisTurn = 0;

                    if (executingWheel != null)
                    {
                        foreach (var resultData in resultsThisTurn)
                        {
                            if (resultData.triggeringSymbol != null
                                &&resultData.triggeringSymbol == executingWheel.SelectedSymbol
                                && resultData.criticalSuccess)
                            {
                                triggersThisTurn++;
                            }
                        }
                        
                        triggersThisTurn++;
                    }

                    if(debugPrints)
                        Debug.Log("Same Symbol Crits This Turn = " + triggersThisTurn);
                        
                    if (triggersThisTurn == 3 && executingWheel != null)
                    {
                        // Killing first drops any running punch; the OnComplete and OnKill resets
                        // return the panel to zero offset either way.
                        skillCheckCShakeParent.DOKill();
                        skillCheckCShakeParent.DOPunchPosition(new Vector3(.03f,0.1f ,0), .3f, 25, .7f).OnComplete(()=> skillCheckCShakeParent.localPosition = Vector3.zero).OnKill(() => skillCheckCShakeParent.localPosition = Vector3.zero);
                        Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckSpellCrit, this);
                        // The mega path plays the mega feedback instead of CritFeedback, with a
                        // smaller vertical punch than a normal critical.
                        MegaCritFeedback(SkillCheckType.Spell);
                        result *= 3;
                    }
                    else
                    {
                        skillCheckCShakeParent.DOKill();
                        skillCheckCShakeParent.DOPunchPosition(new Vector3(.03f,0.2f ,0), .3f, 25, .7f).OnComplete(()=> skillCheckCShakeParent.localPosition = Vector3.zero).OnKill(() => skillCheckCShakeParent.localPosition = Vector3.zero);
                        Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckSpellCrit, this);
                        CritFeedback(SkillCheckType.Spell);
                    }
                    result *= criticalMultiplier;
                }
                break;
            }
            
            result = accuracy;
            unmodifiedResult = result;
            skillCheckCResultDisplay.SetText((Mathf.Round(result * maxResult * 1f) / 1f).ToString());
            // Drives the loop's frequency parameter with the pulse value.
            fillLoopC.setParameterByName("skillCheckSpallCast_frequency", accuracy);
            yield return null;
        }
        

        if(debugPrints)
            Debug.Log("Result = " + result);
        
        Main.AudioManager.StopLoopingSound(fillLoopC, this);
        
        // Stop then Play restarts the bursts even if earlier ones are still running.
        if (criticalSuccess)
            foreach (ParticleSystem particleSys in skillCheckCParticles)
            {
                particleSys.Stop();
                particleSys.Play();
            }
        
        Main.UIFeedbackManager.PrintMessageToDisplay($"{Mathf.RoundToInt(unmodifiedResult * 100)}{messageSkillCheckAccuracy.GetLocalizedString()}", 70f, .5f);

        yield return new WaitForSeconds(.2f);
        
        resultGetter?.Invoke(result);
        resultCriticalGetter?.Invoke(criticalSuccess);
        
        if(executingWheel != null)
            CacheResult(executingWheel.SelectedSymbol, executingPowerUp, unmodifiedResult, criticalSuccess);
        
        skillCheckInProgress = false;
        
        HideButton(1f);
        // The panel is hidden here only during the power-up phase; otherwise it stays until a
        // game-state handler hides it.
        if(Main.GameManager.CurrentGameState == GameState.UsePowerUps)
            HideSkillCheckC();
    }

    /// <summary>
    /// Shared between AnimatePentagram, which tweens it, and PerformSkillCheckC, which samples it
    /// each frame.
    /// </summary>
    float skillCheckCAccuracy = 0;
    
    /// <summary>
    /// Resets the runes and outer ring, then yoyo-tweens skillCheckCAccuracy 0→1→0 endlessly,
    /// mirroring it into the pentagram's clip threshold, until the press. On release it kills the
    /// tween to freeze the value. It then flashes sprites, runes and the outer ring out and back
    /// once (two yoyo loops of 0.3s), with strength set by that value.
    /// </summary>
    IEnumerator AnimatePentagram(float duration)
    {
        foreach (var rune in skillCheckCRunes)
            rune.color = skillCheckNumbersOriginalColor;
        skillCheckCOuterRingMat.SetFloat("_AlphaClipThreshold", 1f);
        skillCheckCAccuracy = 0;
        
        if(cheatSkillChecks)
            duration = cheatSkillCheckCDuration;
        
        // Each half of the yoyo takes duration/2, so a 0.28s cycle rises for 0.14s and falls for
        // 0.14s; the curve shapes each half.
        var tween = DOTween.To(
            () => skillCheckCAccuracy, 
            x => skillCheckCAccuracy = x, 
            1f, 
            duration/2
        ).SetEase(skillCheckCEaseCurve)
            .SetLoops(-1, LoopType.Yoyo)
            .OnUpdate(() =>
            {
                // Threshold is 1 at accuracy 0, falling to 0.01 at accuracy 1.
                skillCheckCPentagramMaterial.SetFloat("_AlphaClipThreshold", Mathf.Lerp(1, 0.01f, skillCheckCAccuracy));
            });

        while (!triggerInterruption)
            yield return null;
        
        tween.Kill();
        
        // Glow target scales with accuracy, so 0.5 is halfway between the two colors; at or above
        // the critical threshold it snaps to full glow.
        var colorProgress = Color.Lerp(skillCheckCOriginalColor, skillCheckCGlowColor, skillCheckCAccuracy);
        if (skillCheckCAccuracy >= CriticalSuccessThresholdC)
        {
            colorProgress = skillCheckCGlowColor;
        }
        foreach (var sprite in skillCheckCGlowSprites)
        {
            // Killing and resetting the color first keeps an earlier flash from leaving the sprite
            // tinted.
            sprite.DOKill();
            sprite.color = skillCheckCOriginalColor;
            
            sprite.DOColor(colorProgress, 0.3f)
                .SetEase(Ease.OutSine)
                .SetLoops(2, LoopType.Yoyo);
        }

        foreach (var rune in skillCheckCRunes)
        {
            rune.DOKill();
            rune.color = skillCheckNumbersOriginalColor;
            
            rune.DOColor(
                    Color.Lerp(skillCheckNumbersOriginalColor, skillCheckNumbersGlowColor, skillCheckCAccuracy),
                    0.3f)
                .SetLoops(2, LoopType.Yoyo);
        }

        skillCheckCOuterRingMat.DOKill();
        // The outer ring threshold goes from 1 to 1 − accuracy and back.
        skillCheckCOuterRingMat.DOFloat(
                1f - skillCheckCAccuracy,
                "_AlphaClipThreshold", 
                            0.3f)
            .SetEase(Ease.OutSine)
            .SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Blinks the variant's light, plays the critical sound and pops the localized critical text at
    /// screen center. For None no light blinks, but the rest still plays.
    /// </summary>
    void CritFeedback(SkillCheckType skillCheckType)
    {
        switch (skillCheckType)
        {
            case SkillCheckType.FillBar:
                Main.LightBulbManager.BlinkSkillCheckLightA();
                break;
            case SkillCheckType.Aiming:
                Main.LightBulbManager.BlinkSkillCheckLightB();
                break;
            case SkillCheckType.Spell:
                Main.LightBulbManager.BlinkSkillCheckLightC();
                break;
        }
                
        Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckCriticalSuccess, this);

        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.ScreenCenterPosition,
            messageSkillCheckCriticalSuccess.GetLocalizedString(), 1f, 120);
    }

    /// <summary>
    /// Used instead of CritFeedback on a third same-symbol critical. It blinks the variant's light,
    /// plays the mega sound, wheel and cloud particles, and pops the mega text at the wheel center.
    /// </summary>
    void MegaCritFeedback(SkillCheckType skillCheckType)
    {
        switch (skillCheckType)
        {
            case SkillCheckType.FillBar:
                Main.LightBulbManager.BlinkSkillCheckLightA();
                break;
            case SkillCheckType.Aiming:
                Main.LightBulbManager.BlinkSkillCheckLightB();
                break;
            case SkillCheckType.Spell:
                Main.LightBulbManager.BlinkSkillCheckLightC();
                break;
        }
                
        Main.AudioManager.PlayEvent(Main.AudioManager.megaCriticalHit, this);
        Main.UIFeedbackManager.PlayWheelParticlesUp();
        Main.UIFeedbackManager.PlayWheelParticlesDown();
        Main.UIFeedbackManager.EmitCloudParticlesEncounterHealth();
        Main.UIFeedbackManager.EmitCloudParticlesWheels();
        
        // Fireworks are scheduled .4s later, through Timing.InvokeDelayed, rather than fired with
        // the particles.
        Timing.InvokeDelayed(() => Main.UIFeedbackManager.PlayFireWorks(3, .2f, 10), .4f);
        
        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(
            Main.WheelCenterPosition,
            Main.LocalizationManager.miscMegaCriticalHit.GetLocalizedString(),
            2f,
            180
        );
    }
    #endregion
    
    #region Results Cache

    /// <summary>
    /// Per-turn record of wheel-driven checks; here it is read only for the same-symbol critical
    /// count, and it is cleared on entering spinning.
    /// </summary>
    List<SkillCheckResult> resultsThisTurn = new();

    void CacheResult(SlotSymbol _triggeringSymbol, PowerUp _triggeringPowerup, float _result, bool _wasCriticalSuccess)
    {
        resultsThisTurn.Add(new SkillCheckResult(_triggeringSymbol, _triggeringPowerup, _result, _wasCriticalSuccess));
    }

    void ClearCachedResults()
    {
        resultsThisTurn.Clear();
    }
    #endregion

    #region Region Display

    /// <summary>
    /// Tracks whether each panel is on screen, so Show doesn't replay the appear sound or restart
    /// the slide, and Hide does nothing for a panel already away.
    /// </summary>
    bool skillCheckAVisible = false;
    bool skillCheckBVisible = false;
    bool skillCheckCVisible = false;
    
    /// <summary>
    /// The button is moved on every call, even when the panel is already visible, so it follows the
    /// new wheel.
    /// </summary>
    void ShowSkillCheckA(Vector3 position)
    {
        if (!skillCheckAVisible)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckAppear, this);
            skillCheckAResultDisplay.SetText("0");
            skillCheckAFill.size = new Vector2(skillCheckAFill.size.x, 0);
            
            // Kills a hide slide still in flight so the two tweens don't fight.
            skillCheckAParent.DOKill();
            // OutBack with overshoot 1.3 makes the panel slide past its spot and settle back.
            skillCheckAParent.DOMove(skillCheckAPosVisible, 0.3f).SetEase(Ease.OutBack, 1.3f);
            skillCheckAVisible = true;
        }
        ShowButton(position);
    }
    
    public void HideSkillCheckA()
    {
        if (skillCheckAVisible)
        {
            skillCheckAParent.DOKill();
            skillCheckAParent.DOMove(skillCheckAPosHidden, 0.3f).SetEase(Ease.InBack, 1.3f);
            skillCheckAVisible = false;
            // Hiding a panel also hides the button at once, with no delay.
            HideButton();
        }
    }

    void ShowSkillCheckB(Vector3 position)
    {
        if (!skillCheckBVisible)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckAppear, this);
            skillCheckBResultDisplay.SetText("0");
            
            skillCheckBParent.DOKill();
            skillCheckBParent.DOMove(skillCheckBPosVisible, 0.3f).SetEase(Ease.OutBack, 1.3f);
            skillCheckBVisible = true;
        }
        ShowButton(position);
    }
    
    public void HideSkillCheckB()
    {
        if (skillCheckBVisible)
        {
            skillCheckBParent.DOKill();
            skillCheckBParent.DOMove(skillCheckBPosHidden, 0.3f).SetEase(Ease.InBack, 1.3f);
            skillCheckBVisible = false;
            HideButton();
        }

    }
    
    void ShowSkillCheckC(Vector3 position)
    {
        if (!skillCheckCVisible)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.skillCheckAppear, this);
            skillCheckCResultDisplay.SetText("0");
            
            skillCheckCParent.DOKill();
            skillCheckCParent.DOMove(skillCheckCPosVisible, 0.3f).SetEase(Ease.OutBack, 1.3f);
            skillCheckCVisible = true;
        }
        ShowButton(position);
    }
    
    public void HideSkillCheckC()
    {
        if (skillCheckCVisible)
        {
            skillCheckCParent.DOKill();
            skillCheckCParent.DOMove(skillCheckCPosHidden, 0.3f).SetEase(Ease.InBack, 1.3f);
            skillCheckCVisible = false;
            HideButton();
        }

    }

    /// <summary>
    /// Only x comes from the given position; y and z stay at the visible row.
    /// </summary>
    public void ShowButton(Vector3 position)
    {
        skillCheckButtonParent.gameObject.SetActive(true);
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        
        // Killing here also drops a delayed HideButton, whose OnComplete would otherwise
        // deactivate the button after it is shown again.
        skillCheckButtonParent.DOKill();
        var targetPosition = new Vector3(position.x, buttonPosVisible.y, buttonPosVisible.z);
        skillCheckButtonParent.DOMove(targetPosition, .2f).SetEase(Ease.OutBack);
    }
    
    /// <summary>
    /// Keeps the current x and drops to the hidden row. Deactivation and disabling input wait until
    /// the slide completes, so the button stays clickable during the delay.
    /// </summary>
    public void HideButton(float delay = 0f)
    {
        skillCheckButtonParent.DOKill();
        var targetPosition = new Vector3(skillCheckButtonParent.position.x, buttonPosHidden.y, buttonPosHidden.z);
        skillCheckButtonParent.DOMove(targetPosition, .2f).SetEase(Ease.OutBack).SetDelay(delay).OnComplete(() =>
        {
            skillCheckButtonParent.gameObject.SetActive(false);
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        });
    }
    #endregion

    #region Chain Input

    /// <summary>
    /// Only raises the flag; the running variant reacts at its next end-of-frame sample. Each
    /// variant clears the flag before listening, so a call made with no check running does not
    /// carry into the next check.
    /// </summary>
    public void QueueInput()
    {
        if(debugPrints)
            Debug.Log("Queued Skillcheck Input");
        triggerInterruption = true;
    }

    #endregion



    [Header("Debug")]
    [SerializeField] private bool debugPrints = false;

    /// <summary>
    /// Toggles cheat mode as a whole: durations, curves and thresholds all switch together.
    /// </summary>
    public void OverrideSkillCheckDuration()
    {
        cheatSkillChecks = !cheatSkillChecks;
    }

    /// <summary>
    /// None is handled by no variant, and PerformSkillCheck does nothing for it.
    /// </summary>
    public enum SkillCheckType
    {
        None,
        FillBar,
        Aiming,
        Spell
    }

    /// <summary>
    /// One cached check: the symbol and power-up that triggered it, the unmultiplied result, and
    /// whether it was critical.
    /// </summary>
    public class SkillCheckResult
    {
        public SlotSymbol triggeringSymbol;
        public PowerUp triggeringPowerup;
        public float result;
        public bool criticalSuccess;

        public SkillCheckResult(SlotSymbol _triggeringSymbol, PowerUp _triggeringPowerup, float _result, bool _criticalSuccess)
        {
            triggeringSymbol = _triggeringSymbol;
            triggeringPowerup = _triggeringPowerup;
            result = _result;
            criticalSuccess = _criticalSuccess;
        }
    }
}
