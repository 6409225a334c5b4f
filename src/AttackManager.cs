/*
 * Gathers physical and magical strength plus life steal during a round, shows the running totals
 * on a display, and spends them in one hit when the player attacks. GameManager events drive it. A
 * spin resets the totals and slides the display into view. AddToAttack and AddMultiplier raise the
 * totals, while shake, sparks and colours scale with their sum. ExecuteAttack hits the current
 * encounter, heals by the life steal and hands control on by switching state. The effects read the
 * same strength fields, so each change to them is followed by a refresh of the visuals.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AttackManager : MonoBehaviour
{
    [SerializeField]
    private Transform attackDisplayParent;
    [SerializeField]
    private Transform shakeParent;

    [SerializeField]
    private TextMeshProUGUI attackDisplayPhysical;
    [SerializeField]
    private TextMeshProUGUI attackDisplayMagical;

    [SerializeField]
    private ParticleSystem attackDisplaySparks;

    /// <summary>
    /// When off, the spin and attack handlers never show or shake the display. ExecuteAttack then
    /// skips straight to the state switch without applying a hit or life steal.
    /// </summary>
    [SerializeField]
    private bool useAttackPhase;

    [SerializeField]
    private SpriteRenderer displayBackground;
    [SerializeField]
    [ColorUsage(showAlpha: true, hdr: true)]
    private Color blinkColorBackground = Color.white;

    [SerializeField]
    private SpriteRenderer physicalIcon;
    [SerializeField]
    private SpriteRenderer magicalIcon;
    [SerializeField]
    [ColorUsage(showAlpha: true, hdr: true)]
    private Color blinkColorIcon = Color.white;

    [SerializeField]
    [ColorUsage(showAlpha: true, hdr: true)]
    private Color blinkColorText = Color.white;

    [SerializeField]
    private float maxShakeIntensity = 1f;

    /// <summary>
    /// Combined strength at which shake, sparks and colour tint reach their maximum; with 200, a
    /// total of 100 gives half intensity.
    /// </summary>
    [SerializeField]
    private float strengthForMaxIntensity = 200f;

    [SerializeField]
    private float shakeDuration = 0.1f;
    [SerializeField]
    private int shakeVibrato = 4;
    [SerializeField]
    private int shakeRandomness = 99;
    [SerializeField]
    private int maxParticles = 99;

    private float currentStrengthPhysical;
    private float currentStrengthMagical;
    /// <summary>
    /// Summed without any multiplier and added to health when the attack lands.
    /// </summary>
    private float currentLifeSteal;

    /// <summary>
    /// These scale each later AddToAttack amount; ResetAttack sets them back to 1.
    /// </summary>
    private float currentMultiplierPhysical;
    private float currentMultiplierMagical;

    private Vector3 displayPosVisible;
    private Vector3 displayPosHidden;

    private Sequence backgroundBlinkSequence;
    private Sequence physicalTextBlinkSequence;
    private Sequence magicalTextBlinkSequence;
    private Color originalBackgroundColor;
    private Color originalTextColor;
    private Color originalIconColor;

    public bool UseAttackPhase => useAttackPhase;

    /// <summary>
    /// Tint factor is the combined strength over strengthForMaxIntensity, clamped to 0..1; totals
    /// of 60 and 40 against 200 put the text halfway to blinkColorText.
    /// </summary>
    private Color CurrentTextColor => Color.Lerp(originalTextColor, blinkColorText, Mathf.Clamp01((currentStrengthMagical + currentStrengthPhysical) / strengthForMaxIntensity) * 1f);

    private Color CurrentIconColor => Color.Lerp(originalIconColor, blinkColorIcon, Mathf.Clamp01((currentStrengthMagical + currentStrengthPhysical) / strengthForMaxIntensity) * 1f);

    /// <summary>
    /// The background uses half the factor, so it never moves more than halfway to
    /// blinkColorBackground; 100 of 200 moves it a quarter of the way.
    /// </summary>
    private Color CurrentBackgroundColor => Color.Lerp(originalBackgroundColor, blinkColorBackground, Mathf.Clamp01((currentStrengthMagical + currentStrengthPhysical) / strengthForMaxIntensity) * 0.5f);

    /// <summary>
    /// Captures the visible position and original colours before any tween runs. The physical text
    /// and icon colours stand for both the physical and magical elements whenever colours are
    /// restored.
    /// </summary>
    private void Start()
    {
        displayPosVisible = attackDisplayParent.position;
        // The hidden spot is one world unit below, and the display waits there until a spin shows
        // it.
        displayPosHidden = displayPosVisible + Vector3.down * 1f;
        attackDisplayParent.position = displayPosHidden;
        originalBackgroundColor = displayBackground.color;
        originalTextColor = attackDisplayPhysical.color;
        originalIconColor = physicalIcon.color;
    }

    private void OnEnable()
    {
        // Subscriptions happen only if the GameManager exists when this component is enabled, and
        // OnDisable checks the same way.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
            Main.GameManager.OnPlayerAttackEnter += HandlePlayerAttackEnter;
            Main.GameManager.OnPlayerAttackExit += HandlePlayerAttackExit;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
            Main.GameManager.OnPlayerAttackEnter -= HandlePlayerAttackEnter;
            Main.GameManager.OnPlayerAttackExit -= HandlePlayerAttackExit;
        }
    }

    private void HandleGameResetEnter()
    {
        ResetAttack();
    }

    private void HandleSpinningEnter()
    {
        if (useAttackPhase)
        {
            ResetAttack();
            ShowDisplay();
        }
    }

    /// <summary>
    /// Starts the coroutine whether or not the attack phase is used, because the coroutine always
    /// ends by switching state.
    /// </summary>
    private void HandlePlayerAttackEnter()
    {
        StartCoroutine(ExecuteAttack());
    }

    private void HandlePlayerAttackExit()
    {
        if (useAttackPhase)
        {
            HideDisplay();
            ResetAttack();
        }
    }

    /// <summary>
    /// Timed sequence: 0.3 s pause, two background blinks with a punch, 0.5 s, the hit and heal, a
    /// 0.3 s sideways punch, then reset and 0.5 s more before switching to EncounterAttack.
    /// </summary>
    public IEnumerator ExecuteAttack()
    {
        if (useAttackPhase)
        {
            yield return new WaitForSeconds(0.3f);

            BlinkDisplayBackground(2, 0.1f);
            PunchScaleDisplay();

            yield return new WaitForSeconds(0.5f);

            // Kill the current Tween, store its current position, execute attack and restore position
            DOTween.Kill(attackDisplayParent);
            Vector3 originalPos = attackDisplayParent.localPosition;
            Main.EncounterManager.CurrentEncounter.Hit(currentStrengthPhysical, currentStrengthMagical);
            Main.HealthManager.AddHealth(currentLifeSteal);
            attackDisplayParent.localPosition = originalPos;

            // Punch the DisplayParent position as a feedback
            Sequence sequence = DOTween.Sequence();
            sequence.Append(attackDisplayParent.DOPunchPosition(Vector3.left * 1f, 0.3f, 2, 0.2f).SetEase(Ease.OutQuad));
            // Both callbacks put the display back at the stored spot, so it settles there whether
            // the punch finishes or a later tween kills it.
            sequence.OnComplete(() => attackDisplayParent.localPosition = originalPos);
            sequence.OnKill(() => attackDisplayParent.localPosition = originalPos);
            yield return sequence.WaitForCompletion();

            // Shake, sparks and colours are cleared before the totals are zeroed, so nothing
            // carries into the next spin.
            StopShakingDisplay();
            ResetAttack();

            yield return new WaitForSeconds(0.5f);
        }
        
        Main.GameManager.SwitchState(GameState.EncounterAttack, gameObject);
    }

    /// <summary>
    /// Amounts are scaled by the current multipliers: physical 10 at a multiplier of 1.5 adds 15.
    /// The text shows floored totals, so 15.7 reads 15.
    /// </summary>
    public void AddToAttack(float physical, float magical, float lifeSteal = 0)
    {
        PunchScaleDisplay();
        currentStrengthPhysical += physical * currentMultiplierPhysical;
        currentStrengthMagical += magical * currentMultiplierMagical;
        currentLifeSteal += lifeSteal;

        BlinkText(attackDisplayPhysical, ref physicalTextBlinkSequence);
        BlinkText(attackDisplayMagical, ref magicalTextBlinkSequence);

        attackDisplayPhysical.SetText(Mathf.FloorToInt(currentStrengthPhysical).ToString());
        attackDisplayMagical.SetText(Mathf.FloorToInt(currentStrengthMagical).ToString());

        if (useAttackPhase)
        {
            ApplyShakeEffect();
        }
    }

    /// <summary>
    /// Multiplies the strength already gathered and, when applyToDamageAfterThis is set, raises the
    /// multiplier for later damage; a 2x then a 1.5x leaves the multiplier at 2.5 by addition, not 3.
    /// </summary>
    public void AddMultiplier(float multiplierPhysical = 1, float multiplierMagical = 1, bool applyToDamageAfterThis = false)
    {
        PunchScaleDisplay();
        currentStrengthPhysical *= multiplierPhysical;
        currentStrengthMagical *= multiplierMagical;
        // Adding the multiplier minus 1 means the default arguments of 1 change neither the
        // strength nor later multipliers.
        if (applyToDamageAfterThis)
        {
            currentMultiplierPhysical += multiplierPhysical - 1;
            currentMultiplierMagical += multiplierMagical - 1;
        }

        BlinkText(attackDisplayPhysical, ref physicalTextBlinkSequence);
        BlinkText(attackDisplayMagical, ref magicalTextBlinkSequence);

        attackDisplayPhysical.SetText(Mathf.FloorToInt(currentStrengthPhysical).ToString());
        attackDisplayMagical.SetText(Mathf.FloorToInt(currentStrengthMagical).ToString());

        if (useAttackPhase)
        {
            ApplyShakeEffect();
        }
    }

    /// <summary>
    /// Punches by 20% of the current x and y scale with no z change. Killing the parent's tweens
    /// first keeps an earlier punch or slide from stacking with this one.
    /// </summary>
    private void PunchScaleDisplay()
    {
        DOTween.Kill(attackDisplayParent);
        attackDisplayParent.DOPunchScale(new Vector3(attackDisplayParent.localScale.x, attackDisplayParent.localScale.y, 0f) * 0.2f, 0.3f, 3, 0.3f);
    }

    private void ShowDisplay()
    {
        // Kill any current Tween
        DOTween.Kill(attackDisplayParent);

        // Animates the AttackDisplay movement to the visible position
        attackDisplayParent.DOMove(displayPosVisible, 0.2f).SetEase(Ease.OutBack);
        // The shake starts at once, at the intensity of the strength already held; right after a
        // reset that is zero.
        ApplyShakeEffect();
    }

    private void HideDisplay()
    {
        StopShakingDisplay();
        // Kill any current Tween
        DOTween.Kill(attackDisplayParent);
        // Animates the AttackDisplay movement to the hidden position
        attackDisplayParent.DOMove(displayPosHidden, 0.2f).SetEase(Ease.InBack);
    }

    /// <summary>
    /// CurrentBackgroundColor is read while the sequence is built, so each fade-back targets the
    /// tint of that moment. Afterwards the background returns to its original colour, not to the
    /// tint.
    /// </summary>
    private void BlinkDisplayBackground(int blinks, float blinkDuration)
    {
        backgroundBlinkSequence?.Kill();
        backgroundBlinkSequence = DOTween.Sequence();

        for (int i = 0; i < blinks; i++)
        {
            // Fade to the blink color
            backgroundBlinkSequence.Append(displayBackground.DOColor(blinkColorBackground, 0.05f).SetEase(Ease.OutSine));

            // Fade back to the intensity based color
            backgroundBlinkSequence.Append(displayBackground.DOColor(CurrentBackgroundColor, blinkDuration).SetEase(Ease.InSine));
        }

        // Ensure the background color is reset at the end of the blinking sequence
        backgroundBlinkSequence.OnComplete(() => displayBackground.color = originalBackgroundColor);
        backgroundBlinkSequence.OnKill(() => displayBackground.color = originalBackgroundColor);
    }

    /// <summary>
    /// The sequence field is passed by reference, so the earlier blink on the same text is killed
    /// and replaced. The final colour is read from the strength at the moment the sequence ends or
    /// is killed.
    /// </summary>
    private void BlinkText(TextMeshProUGUI textElement, ref Sequence textBlinkSequence)
    {
        textBlinkSequence?.Kill();
        textBlinkSequence = DOTween.Sequence();

        // Fade to white
        textBlinkSequence.Append(textElement.DOColor(Color.white, 0.05f).SetEase(Ease.OutSine));
        // Fade back to the intensity based color
        textBlinkSequence.Append(textElement.DOColor(CurrentTextColor, 0.1f).SetEase(Ease.InSine));

        // Ensure the text color is set to the intensity based color at the end of the blinking sequence
        textBlinkSequence.OnComplete(() => textElement.color = CurrentTextColor);
        textBlinkSequence.OnKill(() => textElement.color = CurrentTextColor);
    }

    /// <summary>
    /// Undoes what ApplyShakeEffect sets: kills the looping shake, which returns shakeParent to its
    /// local origin, turns the sparks off and restores every colour.
    /// </summary>
    private void StopShakingDisplay()
    {
        DOTween.Kill(shakeParent);
        ParticleSystem.EmissionModule emission = attackDisplaySparks.emission;
        emission.rateOverTime = 0f;
        attackDisplayPhysical.color = originalTextColor;
        attackDisplayMagical.color = originalTextColor;
        displayBackground.color = originalBackgroundColor;
        physicalIcon.color = originalIconColor;
        magicalIcon.color = originalIconColor;
    }

    /// <summary>
    /// With the defaults, totals of 100 give t = 0.5, a shake strength of 0.5 on x and y, and 49.5
    /// sparks per second.
    /// </summary>
    private void ApplyShakeEffect()
    {
        float t = Mathf.Clamp01((currentStrengthPhysical + currentStrengthMagical) / strengthForMaxIntensity);
        float intensity = Mathf.Clamp(t * maxShakeIntensity, 0f, maxShakeIntensity);

        DOTween.Kill(shakeParent);
        // The shake loops until killed, either by the next call here or by StopShakingDisplay.
        shakeParent.DOShakePosition(shakeDuration, new Vector3(intensity, intensity, 0), shakeVibrato, shakeRandomness).SetLoops(-1).OnKill(()=> shakeParent.localPosition = Vector3.zero);

        // Calculate the emission rate based on the intensity
        ParticleSystem.EmissionModule emission = attackDisplaySparks.emission;
        emission.rateOverTime = t * maxParticles;
        attackDisplayMagical.color = CurrentTextColor;
        attackDisplayPhysical.color = CurrentTextColor;
        // The background keeps its original colour here; only the blink fades it toward the
        // intensity tint.
        displayBackground.color = originalBackgroundColor;
        physicalIcon.color = CurrentIconColor;
        magicalIcon.color = CurrentIconColor;
    }

    /// <summary>
    /// Multipliers return to 1, not 0, so AddToAttack again counts amounts at face value.
    /// </summary>
    private void ResetAttack()
    {
        StopShakingDisplay();
        currentStrengthPhysical = 0f;
        currentStrengthMagical = 0f;
        currentMultiplierPhysical = 1f;
        currentMultiplierMagical = 1f;
        currentLifeSteal = 0f;
        attackDisplayPhysical.SetText("0");
        attackDisplayMagical.SetText("0");
    }
}
