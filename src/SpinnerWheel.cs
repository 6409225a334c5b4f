/*
 * Drives one slot wheel that turns around its local X axis. Spin tweens a velocity up, and Update
 * turns that velocity into an angle each frame. WindDown and Stop then hand off to angle tweens
 * that settle the wheel on the nearest 45-degree slot. The symbol in front is always read back
 * from the angle through GetSymbolDisplayIndexFromAngle, while SelectedSymbolCache is cleared when
 * a spin or nudge starts and refilled once a stop or nudge settles. Nudging, the lid, the curse
 * overlay and selection build on that state, while game manager events reset counters, deselect
 * the wheel or undo the curse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpinnerWheel : MonoBehaviour
{
    [Header("Symbol Data")]
    [SerializeField] private SlotSymbolDisplay[] slotSymbolDisplays;
    
    [Header("Wheel Setup")]
    [SerializeField] private Transform wheelTransform;
    [SerializeField] private SpriteRenderer wheelLid;
    [SerializeField] private GameObject selectionFrame;
    /// <summary>
    /// unlocked is changed by Unlock and Lock, and unlockedAtStart decides which of the two
    /// HandleGameReset calls.
    /// </summary>
    [SerializeField] private bool unlocked;
    [SerializeField] private bool unlockedAtStart;
    
    /// <summary>
    /// stopParticlesDownwards play for positive nudges, hard stops and refused spins, and
    /// stopParticles play for the other nudges.
    /// </summary>
    [SerializeField] private ParticleSystem[] stopParticles;
    [SerializeField] private ParticleSystem[] stopParticlesDownwards;
    [SerializeField] private ParticleSystem[] runningParticles;
    [SerializeField] private ParticleSystem symbolParticles;
    [SerializeField] private ParticleSystem frameParticles;
    
    [Tooltip("How long it takes to accelerate from 0 to max spin speed.")] [SerializeField] private float spinUpDuration = 0.5f;
    [Tooltip("How long it takes to decelerate from current speed to 0.")] [SerializeField] private float windDownDuration = 1.0f;
    [Tooltip("How long it takes when a hard stop is requested.")] [SerializeField] private float stopDuration = 0.5f;
    
    [Header("Easing")]
    [SerializeField] private Ease spinUpEase = Ease.OutQuad;
    [SerializeField] private Ease windDownEase = Ease.OutQuad;
    [SerializeField] private Ease stopEase = Ease.OutBack;
    
    [SerializeField] private CanvasGroup nudgeModeCanvasGroup;
    [SerializeField] private Canvas nudgeModeCanvas;
    [SerializeField] private Button nudgeButtonUp;
    [SerializeField] private Button nudgeButtonDown;
    [SerializeField] private TextMeshProUGUI currentNudgesDisplay;
    
    [SerializeField] private Transform cursedWheelOverlay;
    [SerializeField] private Transform[] cursedWheelHands;
    
    [Header("Debug")]
    [SerializeField] private TextMeshProUGUI debugDisplaySelfRespins;
    [SerializeField] private TextMeshProUGUI debugDisplayCritRespins;
    [SerializeField] private TextMeshProUGUI debugDisplayExecutions;
    /// <summary>
    /// Overwritten by every call to GetSymbolDisplayIndexFromAngle, so it holds the index last
    /// computed for whatever angle was passed.
    /// </summary>
    [SerializeField] private int currentIndex;
    
    public SlotSymbolDisplay[] SlotSymbolDisplays => slotSymbolDisplays;
    public bool UnlockedAtStart => unlockedAtStart;
    public int WheelIndex => wheelIndex;
    public float CurrentAngle => currentAngle;
    public bool IsCursed => isCursed;
    public bool IsSpinning => isSpinning;
    public bool IsWindingDown { get => isWindingDown; set => isWindingDown = value; }
    public bool Unlocked => unlocked;
    public int CritRespinsThisTurn => critRespinsThisTurn;
    public int SelfRespinsThisTurn => selfRespinsThisTurn;
    public bool Selected => selected;
    /// <summary>
    /// Gives the size of this turn's nudges without their direction; the signed tally stays in
    /// stepsNudgedThisTurn, where positive values are shown with a plus sign.
    /// </summary>
    public int StepsNudgedThisTurn => Mathf.Abs(stepsNudgedThisTurn);
    public SlotSymbol SelectedSymbolCache => selectedSymbolCache;
    /// <summary>
    /// Stays -99 until SetWheelIndex is called, and here it is only used in debug logs.
    /// </summary>
    private int wheelIndex = -99;
    private float currentAngle;
    /// <summary>
    /// In degrees per second; velocityTween drives it, and Update adds it to currentAngle only
    /// while spinning or winding down.
    /// </summary>
    private float currentVelocity;
    private Tween velocityTween;
    private Tween angleTween;
    private bool isSpinning;
    private bool isWindingDown;
    private bool lidClosed = true;
    private bool isCursed;
    private int critRespinsThisTurn;
    private int selfRespinsThisTurn;
    /// <summary>
    /// Public field, reset together with the respin counters on a game reset and on entering
    /// Spinning.
    /// </summary>
    public int executionsThisTurn;
    private bool selected;
    private int stepsNudgedThisTurn;
    private SlotSymbol selectedSymbolCache;
    private Quaternion originalWheelRotation;

    public void SetWheelIndex(int index) { wheelIndex = index; }

    /// <summary>
    /// Recomputed from currentAngle on each access, so it follows the wheel during a spin or nudge
    /// rather than the last settled slot.
    /// </summary>
    public SlotSymbolDisplay SelectedSymbolDisplay => slotSymbolDisplays[GetSymbolDisplayIndexFromAngle(currentAngle)];
    public SlotSymbol SelectedSymbol
    {
        get
        {
            // The cache is null while the wheel moves, so this check only compares after a stop or
            // nudge has filled it; a mismatch is logged, but the live symbol from the angle is
            // still returned.
            if (selectedSymbolCache && selectedSymbolCache != SelectedSymbolDisplay.slotSymbol)
                Debug.LogError("Mismatch between cached (" + selectedSymbolCache.DisplayName + ") and actual " + SelectedSymbolDisplay.slotSymbol.DisplayName + " symbol!");
            return SelectedSymbolDisplay.slotSymbol;
        }
    }

#region Core Unity Loop
    
    void Start()
    {
        // Captured once so HandleGameReset can put the wheel back to its starting pose.
        originalWheelRotation = wheelTransform.localRotation;
        
        debugDisplaySelfRespins.gameObject.SetActive(false);
        debugDisplayCritRespins.gameObject.SetActive(false);
        debugDisplayExecutions.gameObject.SetActive(false);
    }
    
    void Update()
    {
        if (isSpinning || IsWindingDown)
        {
            // Integrates velocity over frame time; at 720 degrees per second and 60 frames per
            // second the wheel turns 12 degrees per frame, and the angle is then folded into 0 to
            // 360.
            currentAngle += currentVelocity * Time.deltaTime;
            currentAngle = NormalizeAngle(currentAngle);
            wheelTransform.localEulerAngles = new Vector3(currentAngle, 0, 0); // rotate around X
        }
    }
#endregion

#region Subscriptions

    private void OnEnable()
    {
        // If Main.GameManager is missing when the wheel is enabled, no handlers are attached, so
        // the wheel gets no reset, deselect or curse-clear events.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter += HandleGameReset;
            Main.GameManager.OnExecutingSlotsExit += DeSelect;
            Main.GameManager.OnUsePowerUpsEnter += DeSelect;
            Main.GameManager.OnUpgradeShopEnter += DeSelect;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
            Main.GameManager.OnEncounterDefeatEnter += HandleEncounterDefeatEnter;
        }
        
        // Assigned on every enable, so the nudge canvas uses whichever camera is tagged main at
        // that moment.
        nudgeModeCanvas.worldCamera = Camera.main;
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleGameReset;
            Main.GameManager.OnExecutingSlotsExit -= DeSelect;
            Main.GameManager.OnUsePowerUpsEnter -= DeSelect;
            Main.GameManager.OnUpgradeShopEnter -= DeSelect;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
            Main.GameManager.OnEncounterDefeatEnter -= HandleEncounterDefeatEnter;
        }
    }
    
    #endregion
    
    #region Event Handling

    private void HandleGameReset()
    {
        wheelTransform.localRotation = originalWheelRotation;
        isSpinning = false;
        isWindingDown = false;
        currentVelocity = 0f;
        currentAngle = 0f;
        critRespinsThisTurn = 0;
        selfRespinsThisTurn = 0;
        executionsThisTurn = 0;
        // Cleared before Lock runs below, because CloseLid does nothing on a cursed wheel and
        // would leave the lid open after a reset.
        isCursed = false;
        nudgeModeCanvasGroup.interactable = false;
        nudgeModeCanvasGroup.blocksRaycasts = false;
        stepsNudgedThisTurn = 0;
        DeSelect();
        // Tweens are killed without completing, so a pending SnapAndStopWheel or nudge OnComplete
        // does not run after the reset; StopAllCoroutines ends any coroutines started on this
        // component.
        KillAllTweens();
        StopAllCoroutines();
        
        // Unlock opens the lid only in the Spinning, ExecutingSlots or UsePowerUps states.
        if (unlockedAtStart)
            Unlock(true);
        else
            Lock(true);
        
        ResetCurse();
    }

    private void HandleEncounterDefeatEnter()
    {
        ResetCurse();
    }

    private void HandleSpinningEnter()
    {
        // Per-turn counters start over each time the game enters the Spinning state.
        critRespinsThisTurn = 0;
        selfRespinsThisTurn = 0;
        executionsThisTurn = 0;
        UpdateDebugDisplays();
    }
    
    #endregion
    
    /// <summary>
    /// Rotates the wheel by whole slots, where one step is 360 divided by the number of displays
    /// and positive steps lower the angle. With eight displays and currentAngle 90, Nudge(1) tweens
    /// to 45 and Nudge(-2) tweens to 180 over 0.18 seconds, then the angle is snapped and the cache
    /// refilled. The tally is raised before the manager's counts are checked and lowered again if
    /// either count is negative, so a refused nudge leaves it unchanged.
    /// </summary>
    public void Nudge(int symbolSteps)
    {
        stepsNudgedThisTurn += symbolSteps;
        
        if (Main.SpinnerWheelManager.WheelNudgesLeft < 0)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscNoWheelsToNudgeLeft.GetLocalizedString(),  70, 0.5f);
            Main.SpinnerWheelManager.NudgeInterfaceNopeAnimation();
            stepsNudgedThisTurn -= symbolSteps;
            return;
        }
        else if (Main.SpinnerWheelManager.NudgesLeft < 0)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscNoNudgesLeft.GetLocalizedString(), 70f, 0.5f);
            Main.SpinnerWheelManager.NudgeInterfaceNopeAnimation();
            stepsNudgedThisTurn -= symbolSteps;
            return;
        }
        
        UpdateNudgeDisplay();
        
        if (Main.SpinnerWheelManager.debugPrints)
            Debug.Log($"Nudging wheel {wheelIndex} by {symbolSteps}");
        
        // A nudge still moving is finished first, so this one starts from the slot that it was
        // headed for.
        angleTween?.Kill(true);
        // Not normalized, so the tween can run past 0 or 360; from 0 with one step it tweens 0 to
        // -45, and the callback folds each value, showing 360 down to 315.
        float newAngle = currentAngle - symbolSteps * 360f / slotSymbolDisplays.Length;
        Main.AudioManager.PlayEvent(Main.AudioManager.nudgeWheel,  this, 0);
        Main.SpinnerWheelManager.UpdateNudgeInterface();
        // Cleared while the wheel moves, so SelectedSymbol skips its mismatch check until
        // OnComplete stores the new symbol.
        selectedSymbolCache = null;
        Main.UIFeedbackManager.ScreenShakeNew(Vector3.down * 0.8f, 1f,  false);
        
        angleTween = DOVirtual.Float(currentAngle, newAngle, 0.18f, value =>
            {
                currentAngle = value;
                currentAngle = NormalizeAngle(currentAngle);
                wheelTransform.localEulerAngles = new Vector3(currentAngle, 0, 0);
            })
            .OnComplete(() =>
            {
                if (symbolSteps > 0)
                {
                    foreach (ParticleSystem particle in stopParticlesDownwards)
                        particle.Play();
                }
                else
                {
                    foreach (ParticleSystem particle in stopParticles)
                        particle.Play();
                }

                // The ease can overshoot, so the final value is snapped to the exact 45-degree
                // slot before the symbol is cached.
                currentAngle = SnapAngle(currentAngle);
                wheelTransform.localEulerAngles = new Vector3(currentAngle, 0, 0);
                selectedSymbolCache = SelectedSymbol;
                
            })
            .SetEase(stopEase, 3f);
    }

    public void EnableNudgeMode()
    {
        // Entering and leaving nudge mode both reset the tally, so the display starts empty each
        // time.
        stepsNudgedThisTurn = 0;
        nudgeModeCanvasGroup.interactable = true;
        nudgeModeCanvasGroup.blocksRaycasts = true;
        nudgeButtonUp.Select();
        UpdateNudgeDisplay();
    }
    
    public void DisableNudgeMode()
    {
        stepsNudgedThisTurn = 0;
        nudgeModeCanvasGroup.interactable = false;
        nudgeModeCanvasGroup.blocksRaycasts = false;
        UpdateNudgeDisplay();
    }

    void UpdateNudgeDisplay()
    {
        // For example, 2 shows "+2", -1 shows "-1", and 0 shows nothing.
        string text = $"{stepsNudgedThisTurn}";
        if (stepsNudgedThisTurn > 0)
            text = $"+{stepsNudgedThisTurn}";
        if (stepsNudgedThisTurn == 0)
            text = "";
        currentNudgesDisplay.SetText(text);
    }

#region Unlock And Lid

    public void Unlock(bool openLid = true)
    {
        unlocked = true;
        
        // Outside these three states only the flag changes, and the lid stays as it is even when
        // openLid is true.
        if (Main.GameManager.CurrentGameState == GameState.Spinning ||
            Main.GameManager.CurrentGameState == GameState.ExecutingSlots || 
            Main.GameManager.CurrentGameState == GameState.UsePowerUps )
        {
            if (openLid)
                OpenLid();
        }
    }

    public void Lock(bool closeLid = true)
    {
        unlocked = false;
        if (closeLid)
            CloseLid();
    }
    
    public void OpenLid(float delay = 0)
    {
        // lidClosed keeps repeated calls from replaying the sound and clouds. Killing tweens on
        // the lid transform stops a running open or close, so two scale tweens never fight.
        // SetUpdate(true) lets the lid animate regardless of Time.timeScale, and scaling Y to 0
        // hides it.
        if (lidClosed)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.lidWheelOpen, this, delay);
            DOTween.Kill(wheelLid.transform);
            wheelLid.transform.DOScaleY(0, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).SetDelay(delay);
            lidClosed = false;
            Main.UIFeedbackManager.EmitCloudParticlesWheels();
        }
    }

    public void CloseLid(float delay = 0)
    {
        // A cursed wheel keeps its lid open, and nothing happens if the lid is already shut.
        if (!lidClosed && !IsCursed)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.lidWheelShut, this, delay);
            DOTween.Kill(wheelLid.transform);
            wheelLid.transform.DOScaleY(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).SetDelay(delay);;
            lidClosed = true;
        }
    }
    
    #endregion

#region Cursed Wheel
    /// <summary>
    /// Marks the wheel cursed after opening its lid, then grows the overlay and each hand from
    /// zero. The hands are staggered by 0.2 seconds each, so with three hands the last one starts
    /// at 0.4 seconds. While the wheel is cursed, Spin plays CantSpinAnimation instead of spinning,
    /// and CloseLid does nothing.
    /// </summary>
    public void CurseWheel()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.curseWheel, this, 0);
        foreach (var hand in cursedWheelHands)
            hand.localScale = Vector3.zero;
        
        OpenLid();
        isCursed = true;
        cursedWheelOverlay.gameObject.SetActive(true);
        // Killing the overlay tween without completing drops a pending ResetCurse OnComplete,
        // which would otherwise deactivate the overlay just after it was shown.
        DOTween.Kill(cursedWheelOverlay);
        cursedWheelOverlay.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        for (int i = 0; i < cursedWheelHands.Length; i++)
        {
            Transform hand = cursedWheelHands[i];
            DOTween.Kill(hand);
            hand.DOScale(1f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f * i);
        }
    }

    public void ResetCurse()
    {
        // The un-curse sound plays only in these states; calls in any other state clear the curse
        // silently.
        if (Main.GameManager.CurrentGameState == GameState.ExecutingSlots || Main.GameManager.CurrentGameState == GameState.UsePowerUps || Main.GameManager.CurrentGameState == GameState.EncounterAttack)
            Main.AudioManager.PlayEvent(Main.AudioManager.unCurseWheel, this, 0);
        
        // The shrink animations run whether or not the wheel was cursed.
        foreach (var hand in cursedWheelHands)
        {
            DOTween.Kill(hand);
            hand.DOScale(0f, 0.2f).SetEase(Ease.InBack);
        }

        isCursed = false;
        DOTween.Kill(cursedWheelOverlay);
        cursedWheelOverlay.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() => { cursedWheelOverlay.gameObject.SetActive(false); });
    }
    
    public void CantSpinAnimation()
    {
        // The shake, hand punches and sound are passed to Timing.InvokeDelayed with a 0.15 delay.
        // The wheel rocks 7 degrees about X, and each hand punch starts 0.1 seconds after the
        // previous one.
        Timing.InvokeDelayed(() =>
        {
            foreach (ParticleSystem particle in stopParticlesDownwards)
                particle.Play();
            
            // Removes an earlier punch on the wheel transform, so repeated refusals do not stack.
            DOTween.Kill(wheelTransform);
            wheelTransform.DOPunchRotation(new Vector3(1f, 0, 0) * 7f, 0.3f, 10, 0.7f);
            for (int i = 0; i < cursedWheelHands.Length; i++)
            {
                Transform hand = cursedWheelHands[i];
                DOTween.Kill(hand);
                hand.DOPunchPosition(new Vector3(0, -1, 0) * 0.1f, 0.3f, 10, 0.7f).SetDelay(0.1f * i);
            }
            
            Main.AudioManager.PlayEvent(Main.AudioManager.wheelCantSpin, this, 0);
        }, 0.15f);
    }

#endregion
#region Select and Deselect

    public void Select()
    {
        selected = true;
        Main.AudioManager.PlayEvent(Main.AudioManager.slotSymbolSelect, this, 0);
        selectionFrame.SetActive(true);
        // Keeps at most one wheel in the manager's list selected, and DeSelect on the others also
        // stops their frame particles.
        foreach (SpinnerWheel wheel in Main.SpinnerWheelManager.Wheels)
        {
            // Any other wheel start getting deselected imidiately
            if (wheel != this)
                wheel.DeSelect();
        }
    }

    public void DeSelect()
    {
        // Has no checks, so it can run on any of the subscribed state changes even when the wheel
        // was never selected.
        frameParticles.Stop();
        selectionFrame.SetActive(false);
        selected = false;
    }
    #endregion

    #region Spin, WindDown And Stop Methods
    /// <summary>
    /// A cursed wheel only plays CantSpinAnimation and counts nothing. Otherwise respins are
    /// counted, the slots are rolled again, and any nudge or stop tween is killed, so its
    /// OnComplete cannot snap the wheel mid-spin. Velocity then tweens from 0 to spinSpeed over
    /// spinUpDuration, and the tween's OnStart sets isSpinning, so Update begins turning the wheel.
    /// </summary>
    public void Spin(float spinSpeed, bool isCritRespin, bool isSelfRespin)
    {
        if (IsCursed)
        {
            CantSpinAnimation();
            return;
        }
            
        foreach (ParticleSystem particles in runningParticles)
            particles.Play();
        
        if (isCritRespin)
            critRespinsThisTurn++;
        
        if (isSelfRespin)
            selfRespinsThisTurn++;

        if (Main.SpinnerWheelManager.debugPrints)
            UpdateDebugDisplays();
        
        selectedSymbolCache = null;

        // Outside the Spinning state the symbol in front is kept while the other slots are rolled
        // again.
        bool keepFrontSymbol = Main.GameManager.CurrentGameState != GameState.Spinning;
        PopulateSymbolDisplays(keepFrontSymbol);

        KillAllTweens();

        currentVelocity = 0;
        velocityTween = DOTween.To(() => currentVelocity, val => currentVelocity = val, spinSpeed, spinUpDuration)
            .SetEase(spinUpEase)
            .OnStart(() =>
            {
                isSpinning = true;
                IsWindingDown = false;
            })
            .OnComplete(() => currentVelocity = spinSpeed);
    }

    /// <summary>
    /// Eases velocity to zero over windDownDuration while isWindingDown keeps Update integrating
    /// it, then SnapAndStopWheel eases into the nearest slot. It does nothing unless the wheel is
    /// spinning, so a second call during a wind-down is ignored.
    /// </summary>
    public void WindDown()
    {
        if (!isSpinning)
            return;

        KillAllTweens();

        isSpinning = false;
        isWindingDown = true;

        velocityTween = DOTween.To(() => currentVelocity, val => currentVelocity = val, 0f, windDownDuration)
            .SetEase(windDownEase)
            .OnComplete(() => SnapAndStopWheel());
    }

    /// <summary>
    /// On a spinning wheel, stops the running particles and clears both motion flags, so Update
    /// stops integrating velocity. angleTween then eases over stopDuration to the nearest 45-degree
    /// slot. The symbol is returned at once but matches the target slot, because
    /// GetSymbolDisplayIndexFromAngle rounds by the same 45 degrees as SnapAngle. A wheel that is
    /// not spinning, including one winding down, only returns its current symbol.
    /// </summary>
    public SlotSymbol Stop(bool particlesAndScreenShake = true)
    {
        if (isSpinning)
        {
            foreach (ParticleSystem particles in runningParticles)
                particles.Stop();
            
            KillAllTweens();
            
            if (particlesAndScreenShake && Main.UIFeedbackManager.sparkParticles)
            {
                foreach (ParticleSystem particle in stopParticlesDownwards)
                    particle.Play();
            }
            isSpinning = false;
            isWindingDown = false;

            // For example, 100 eases to 90 and 113 eases to 135, since 113 divided by 45 is 2.51.
            float toAngle = SnapAngle(currentAngle);
            if (Mathf.Approximately(toAngle, currentAngle))
                toAngle = SnapAngle(currentAngle);

            angleTween = DOVirtual.Float(currentAngle, toAngle, stopDuration, value =>
                {
                    currentAngle = value;
                    currentAngle = NormalizeAngle(currentAngle);
                    wheelTransform.localEulerAngles = new Vector3(currentAngle, 0, 0);
                })
                .SetEase(stopEase, 4f)
                .OnComplete(() => SnapAndStopWheel());
        }

        return SelectedSymbol;
    }
    
    /// <summary>
    /// Runs when the wind-down or stop tween completes. It eases the last few degrees into the slot
    /// over 0.3 seconds and then zeroes velocity. The cache is filled before the tween runs, and
    /// this holds because the index from the angle rounds to the same slot.
    /// </summary>
    private void SnapAndStopWheel()
    {
        float snappedAngle = SnapAngle(currentAngle);
        
        angleTween = DOVirtual.Float(currentAngle, snappedAngle, 0.3f, value =>
            {
                currentAngle = value;
                currentAngle = NormalizeAngle(currentAngle);
                wheelTransform.localEulerAngles = new Vector3(currentAngle, 0, 0);
            })
            .SetEase(stopEase , 4f)
            .OnComplete(() => currentVelocity = 0f);
        selectedSymbolCache = SelectedSymbol;
    }
    #endregion

    #region Execute Symbol
    /// <summary>
    /// Coroutine that selects this wheel and yields the selected symbol's Execute at a point 2
    /// units toward -Z and 0.7 below the wheel. It then holds the selection for 0.4 seconds plus
    /// the tutorial's extra time. The hold is skipped if the wheel was deselected during execution,
    /// for example by another wheel's Select or a subscribed state change.
    /// </summary>
    public IEnumerator ExecuteCurrentSymbol(int symbolCount, int executions, bool isSelfRespin)
    {
        if (Main.SpinnerWheelManager.debugPrints)
            UpdateDebugDisplays();
        
        Select();
        Vector3 wheelPos = wheelTransform.position + Vector3.back * 2f  + Vector3.down * 0.7f;
        yield return SelectedSymbol.Execute(symbolCount,wheelPos, this, executions);

        if (Selected)
        {
            yield return new WaitForSeconds(0.4f + Main.TutorialManager.CurrentAdditionalExecutionTime);
        }

        DeSelect();
    }
    #endregion

    #region Update UI and Feedback

    public void EmitSymbolParticles()
    {
        symbolParticles.Play();
    }

    public void EmitFrameParticles()
    {
        frameParticles.Play();
    }

    public void UpdateDebugDisplays()
    {
    }
    #endregion

    public void PopulateSymbolDisplays(bool keepFrontSymbol = false)
    {
        // Without a manager, or with an empty inventory, the displays are left unchanged.
        if (Main.SpinnerWheelManager == null ||
            Main.SpinnerWheelManager.SlotSymbolsInInventory.Count == 0)
            return;

        int slots = slotSymbolDisplays.Length;
        string debugText = "Wheel " + gameObject.name + " populated with: ";
        for (int i = 0; i < slots; i++)
        {
            // SelectedSymbolDisplay is recomputed from the current angle on each pass; only that
            // display is skipped, and only when keepFrontSymbol is true.
            if (slotSymbolDisplays[i] != SelectedSymbolDisplay || !keepFrontSymbol)
            {
                slotSymbolDisplays[i].Setup(
                    Main.SpinnerWheelManager.SlotSymbolsInInventory[
                        UnityEngine.Random.Range(0, Main.SpinnerWheelManager.SlotSymbolsInInventory.Count)]
                );
            }
            debugText += slotSymbolDisplays[i].slotSymbol.DisplayName + " ";
        }
        
        // Minimum attack symbol system
        int attackCount = 0;
        // Only symbols whose exact type is SlotSymbolAttack are counted, because the GetType
        // comparison does not match subclasses.
        foreach (SlotSymbolDisplay display in slotSymbolDisplays)
        {
            if (display.slotSymbol != null && display.slotSymbol.GetType() == typeof(SlotSymbolAttack))
                attackCount++;
        }

        int minRequired = Main.HealthManager.HasLowHealth
            ? Main.BalancingConfig.minAttackSymbolsLowHealth
            : Main.BalancingConfig.minAttackSymbolsDefault;

        if (attackCount < minRequired)
        {
            if (Main.SpinnerWheelManager.debugPrints)
                Debug.Log($"Forcing {minRequired - attackCount} attack symbol onto wheel {wheelIndex}, currently has {attackCount}.");
            // Find all attack symbols in the inventory
            List<SlotSymbol> candidateAttackSymbols = Main.SpinnerWheelManager.SlotSymbolsInInventory
                .FindAll(s => s.GetType() == typeof(SlotSymbolAttack));

            // If the inventory holds no attack symbol, the minimum is not enforced.
            if (candidateAttackSymbols.Count > 0)
            {
                int needed = minRequired - attackCount;
                // Non-attack displays are replaced in array order, at most needed of them. For
                // example, with a minimum of 2 and 0 attacks, the first two non-attack displays
                // each get a random attack symbol, which can be the same one twice.
                var validSlots = slotSymbolDisplays
                    .Where(d => d.slotSymbol.GetType() != typeof(SlotSymbolAttack))
                    .ToArray();

                for (int i = 0; i < needed && i < validSlots.Length; i++)
                {
                    SlotSymbol chosenAttack = candidateAttackSymbols[UnityEngine.Random.Range(0, candidateAttackSymbols.Count)];

                    validSlots[i].Setup(chosenAttack);
                }
            }
        }
        
        if (Main.SpinnerWheelManager.debugPrints)
            Debug.Log($"Populating wheel {wheelIndex} with {string.Join(", ", slotSymbolDisplays.Select(d => d.slotSymbol.DisplayName))}");
    }

    /// <summary>
    /// Maps an angle to one of eight display indices, counting down as the angle grows. For 0,
    /// RoundToInt gives 0, minus 1 is -1, the C# remainder keeps -1, and 7 minus -1 is 8, which
    /// wraps to 0. For 90 the steps give 2, then 1, then index 6. For 350 they give 8, then 7, then
    /// index 0.
    /// </summary>
    public int GetSymbolDisplayIndexFromAngle(float angle) 
    {
        currentIndex = ((Mathf.RoundToInt(angle / 45f)) - 1) % 8;
        
        currentIndex = 7 - currentIndex;

        if (currentIndex < 0)
            currentIndex += 8;
        if (currentIndex >= 8)
            currentIndex -= 8;
        return currentIndex;
    }
    
    /// <summary>
    /// Rounds to the nearest multiple of 45, so 100 becomes 90 and 350 becomes 360.
    /// </summary>
    private float SnapAngle(float angle) => Mathf.Round(angle / 45f) * 45f;
    
    /// <summary>
    /// The C# remainder keeps the sign of the dividend, so negative angles need the added 360; -30
    /// becomes 330 and 725 becomes 5.
    /// </summary>
    private float NormalizeAngle(float angle)
    {
        angle %= 360f;
        if (angle < 0) angle += 360f;
        return angle;
    }

    /// <summary>
    /// Kills without completing, so queued OnComplete callbacks such as SnapAndStopWheel never run;
    /// nulling the fields lets later ?. calls skip them.
    /// </summary>
    private void KillAllTweens()
    {
        velocityTween?.Kill();
        angleTween?.Kill();
        velocityTween = null;
        angleTween = null;
    }
    /// <summary>
    /// Builds a fresh array in display order on each access, so callers can change it without
    /// touching the wheel.
    /// </summary>
    public SlotSymbol[] AllSymbols
    {
        get
        {
            SlotSymbol[] symbols = new SlotSymbol[slotSymbolDisplays.Length];
            for (int i = 0; i < slotSymbolDisplays.Length; i++)
            {
                symbols[i] = slotSymbolDisplays[i].slotSymbol;
            }
            return symbols;
        }
    }
}
