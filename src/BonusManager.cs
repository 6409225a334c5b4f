/*
 * Tracks temporary physical, magical and coin bonuses for the current spin and shows them on a
 * panel that slides into view, shakes and emits sparks more strongly as the combined attack bonus
 * grows. Game state events from Main.GameManager drive it: entering a spin clears the bonuses and
 * then re-applies any banked carry-over, entering the shop or a reset wipes everything including
 * the bank, and game over clears and hides the panel. ActivateCarryOverToNextSpin only flags the
 * current bonuses, and the next non-ignoring ResetBonuses banks them. Start must run first,
 * because it caches the resting positions and colours that the display code tweens back to.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BonusManager : MonoBehaviour
{
    [SerializeField] private Transform bonusDisplayParent;
    [SerializeField] private Transform shakeParent;
    [SerializeField] private TextMeshProUGUI bonusDisplayPhysical;
    [SerializeField] private TextMeshProUGUI bonusDisplayMagical;
    [SerializeField] private TextMeshProUGUI bonusDisplayCoins;
    [SerializeField] private ParticleSystem bonusDisplaySparks;

    [SerializeField] private SpriteRenderer displayBackground;

    // carryOver
    [SerializeField] private GameObject carryOverIcon;

    [SerializeField] private SpriteRenderer physicalIcon;
    [SerializeField] private SpriteRenderer magicalIcon;
    [SerializeField] private SpriteRenderer coinIcon;

    /// <summary>
    /// The blink colours allow HDR values, so they can be brighter than plain white.
    /// </summary>
    [SerializeField] [ColorUsage(true, true)]
    private Color blinkColorBackground = Color.white;

    [SerializeField] [ColorUsage(true, true)]
    private Color blinkColorIcon = Color.white;

    [SerializeField] [ColorUsage(true, true)]
    private Color blinkColorText = Color.white;

    /// <summary>
    /// The shake amplitude, spark rate and tint all reach their peak when the combined physical and
    /// magical bonus equals bonusForMax, and they stay there above it.
    /// </summary>
    [SerializeField] private float maxShakeIntensity = 1f;
    [SerializeField] private float bonusForMax = 1f;

    [SerializeField] private float shakeDuration = 0.1f;
    [SerializeField] private int shakeVibrato = 4;
    [SerializeField] private int shakeRandomness = 99;
    /// <summary>
    /// Spark emission rate per second at full bonus; it is scaled down linearly below that.
    /// </summary>
    [SerializeField] private int maxParticles = 99;

    /// <summary>
    /// Banked bonuses that wait for the next spin; ResetBonuses adds to them, so repeated banking
    /// before a spin accumulates.
    /// </summary>
    private float carryOverPhysical;
    private float carryOverMagical;
    private float carryOverCoins;
    /// <summary>
    /// Set by ActivateCarryOverToNextSpin and consumed by the next ResetBonuses call that does not
    /// ignore carry-over.
    /// </summary>
    private bool carryOver = false;

    private Vector3 displayPosVisible;
    private Vector3 displayPosHidden;
    private bool displayVisible = false;

    private Sequence backgroundBlinkSequence;
    private Sequence physicalTextBlinkSequence;
    private Sequence magicalTextBlinkSequence;

    private Color originalBackgroundColor;
    private Color originalTextColor;
    private Color originalIconColor;
    /// <summary>
    /// The lerp factor is the combined attack bonus divided by bonusForMax and clamped to 0..1, and
    /// coins are ignored; with bonusForMax 1, physical 0.3 and magical 0.2 give a factor of 0.5.
    /// </summary>
    private Color CurrentTextColor => Color.Lerp(originalTextColor, blinkColorText,
        Mathf.Clamp01((tempBonusAttackPhysical + tempBonusAttackMagical) / bonusForMax) * 1f);

    private Color CurrentIconColor => Color.Lerp(originalIconColor, blinkColorIcon,
        Mathf.Clamp01((tempBonusAttackPhysical + tempBonusAttackMagical) / bonusForMax) * 1f);

    /// <summary>
    /// The factor is halved here, so the background never tints more than halfway toward its blink
    /// colour.
    /// </summary>
    private Color CurrentBackgroundColor => Color.Lerp(originalBackgroundColor, blinkColorBackground,
        Mathf.Clamp01((tempBonusAttackPhysical + tempBonusAttackMagical) / bonusForMax) * 0.5f);

    [SerializeField] private float tempBonusAttackPhysical = 0f;

    [SerializeField] private float tempBonusAttackMagical = 0f;
    [SerializeField] private float tempBonusCoins = 0f;

    public float TempBonusAttackPhysical => tempBonusAttackPhysical;
    public float TempBonusAttackMagical => tempBonusAttackMagical;
    public float TempBonusCoins => tempBonusCoins;

    private Sequence carryOverIconSequence;
    private Vector3 carryOverIconOriginalPosition;
    private Vector3 carryOverIconHiddenPosition;
    private bool carryOverIconActive = false;

    private void Start()
    {
        carryOverIconOriginalPosition = carryOverIcon.transform.localPosition;
        // The icon is parked 20 units below its resting spot and 4 units along local z. The
        // activate and deactivate sequences move it between these two positions.
        carryOverIconHiddenPosition = carryOverIconOriginalPosition + Vector3.forward * 4f + Vector3.down * 20f;
        carryOverIcon.transform.localPosition = carryOverIconHiddenPosition;

        displayPosVisible = bonusDisplayParent.position;
        // The panel hides one unit below its resting world position.
        displayPosHidden = displayPosVisible + Vector3.down * 1f;
        bonusDisplayParent.position = displayPosHidden;

        originalBackgroundColor = displayBackground.color;
        originalTextColor = bonusDisplayPhysical.color;
        originalIconColor = physicalIcon.color;

        // Shows "+0%" on all three labels before any bonus arrives.
        UpdateDisplayTexts();
    }

    private void OnEnable()
    {
        // Subscription only happens if Main.GameManager exists when the component is enabled;
        // OnEnable runs before Start.
        if (Main.GameManager)
        {
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
            Main.GameManager.OnResetGameEnter += HandleOnGameResetEnter;
            Main.GameManager.OnUpgradeShopEnter += HandleUpgradeShopEnter;
            Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
            Main.GameManager.OnResetGameEnter -= HandleOnGameResetEnter;
            Main.GameManager.OnUpgradeShopEnter -= HandleUpgradeShopEnter;
            Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
        }
    }

    private void HandleSpinningEnter()
    {
        // The reset must come first: if carry-over was flagged, it banks the current bonuses and
        // zeroes them, and the adds below then put them back. For example, a flagged physical
        // bonus of 0.4 is banked and re-added, so the label again shows +40% for the new spin.
        ResetBonuses();

        if (carryOverCoins + carryOverMagical + carryOverPhysical > 0)
        {
            AddToBonusPhysical(carryOverPhysical);
            AddToBonusMagical(carryOverMagical);
            AddToBonusCoins(carryOverCoins);

            carryOverPhysical = 0;
            carryOverMagical = 0;
            carryOverCoins = 0;
        }
    }

    private void HandleUpgradeShopEnter()
    {
        ResetBonuses(true);
    }

    private void HandleOnGameResetEnter()
    {
        ResetBonuses(true);
    }

    private void HandleGameOverEnter()
    {
        // Clearing the flag before the reset stops the current bonuses from being banked.
        carryOver = false;
        ResetBonuses();
        HideDisplay();
        carryOverPhysical = 0;
        carryOverMagical = 0;
        carryOverCoins = 0;
    }

    public void ResetBonuses(bool ignoreCarryOver = false)
    {
        // Banks the bonuses only when carry-over was requested; ignoreCarryOver also throws away
        // whatever is already banked.
        if (carryOver && !ignoreCarryOver)
        {
            carryOverPhysical += tempBonusAttackPhysical;
            carryOverMagical += tempBonusAttackMagical;
            carryOverCoins += tempBonusCoins;
            carryOver = false;
        }

        if (ignoreCarryOver)
        {
            carryOver = false;
            carryOverPhysical = 0;
            carryOverMagical = 0;
            carryOverCoins = 0;
        }

        // Hiding also stops the shake and restores the original colours before the values are
        // zeroed.
        HideDisplay();
        tempBonusAttackMagical = 0;
        tempBonusAttackPhysical = 0;
        tempBonusCoins = 0;
        DeactivateCarryOverIcon();
    }

    public void AddToBonusPhysical(float add)
    {
        tempBonusAttackPhysical += add;
        UpdateDisplay();
    }

    public void AddToBonusMagical(float add)
    {
        tempBonusAttackMagical += add;
        UpdateDisplay();
    }

    public void AddToBonusCoins(float add)
    {
        tempBonusCoins += add;
        UpdateDisplay();
    }

    public void ActivateCarryOverToNextSpin()
    {
        carryOver = true;
        ActivateCarryOverIcon();
    }

    /// <summary>
    /// The guard flag turns repeated calls into no-ops. Killing the previous sequence lets a
    /// reversal start from wherever the icon currently is. Each of the three linear steps takes 0.1
    /// s: the icon rises 10 above its rest height, shifts to the hidden z, then drops to the hidden
    /// height.
    /// </summary>
    private void DeactivateCarryOverIcon()
    {
        if (carryOverIconActive)
        {
            carryOverIconActive = false;
            carryOverIconSequence?.Kill();
            carryOverIconSequence = DOTween.Sequence();
            var ease = Ease.Linear;
            var animTime = 0.1f;
            carryOverIconSequence.Append(
                carryOverIcon.transform.DOLocalMoveY(carryOverIconOriginalPosition.y + 10, animTime)
                    .SetEase(ease));
            carryOverIconSequence.Append(
                carryOverIcon.transform.DOLocalMoveZ(carryOverIconHiddenPosition.z, animTime)
                    .SetEase(ease));
            carryOverIconSequence.Append(carryOverIcon.transform
                .DOLocalMoveY(carryOverIconHiddenPosition.y, animTime)
                .SetEase(ease));
        }
    }

    /// <summary>
    /// Mirrors the hide path: the icon rises, moves to its resting z, then settles at its resting
    /// height, in 0.3 s overall.
    /// </summary>
    private void ActivateCarryOverIcon()
    {
        if (!carryOverIconActive)
        {
            carryOverIconActive = true;
            carryOverIconSequence?.Kill();
            carryOverIconSequence = DOTween.Sequence();
            var ease = Ease.Linear;
            var animTime = 0.1f;
            carryOverIconSequence.Append(
                carryOverIcon.transform.DOLocalMoveY(carryOverIconOriginalPosition.y + 10, animTime)
                    .SetEase(ease));
            carryOverIconSequence.Append(carryOverIcon.transform
                .DOLocalMoveZ(carryOverIconOriginalPosition.z, animTime)
                .SetEase(ease));
            carryOverIconSequence.Append(carryOverIcon.transform
                .DOLocalMoveY(carryOverIconOriginalPosition.y, animTime)
                .SetEase(ease));
        }
    }

    private void UpdateDisplay()
    {
        ShowDisplay();
        UpdateDisplayTexts();
        ApplyShakeEffect();
    }

    private void UpdateDisplayTexts()
    {
        // Bonuses are stored as fractions and shown as whole percentages rounded down, so 0.256
        // shows "+25%".
        bonusDisplayPhysical.SetText($"+{Mathf.Floor(tempBonusAttackPhysical * 100)}%");
        bonusDisplayMagical.SetText($"+{Mathf.Floor(tempBonusAttackMagical * 100)}%");
        bonusDisplayCoins.SetText($"+{Mathf.Floor(tempBonusCoins * 100)}%");
    }

    private void PunchScaleDisplay()
    {
        // DOKill here also cancels any running show or hide move on the same transform.
        bonusDisplayParent.DOKill();
        // The punch adds 20% of the current x and y scale and springs back over 0.3 s with 3
        // vibrations and 0.3 elasticity.
        bonusDisplayParent.DOPunchScale(
            new Vector3(bonusDisplayParent.localScale.x, bonusDisplayParent.localScale.y, 0) * 0.2f, 0.3f, 3, 0.3f);
    }

    private void ShowDisplay()
    {
        if (!displayVisible)
        {
            // Killing the pending hide tween stops it from fighting the slide in; OutBack
            // overshoots slightly before it settles.
            bonusDisplayParent.DOKill();
            bonusDisplayParent.DOMove(displayPosVisible, 0.2f).SetEase(Ease.OutBack);
            ApplyShakeEffect();
            displayVisible = true;
        }
    }

    private void HideDisplay()
    {
        if (displayVisible)
        {
            // Stopping the shake first also resets the shake parent's position, the sparks and the
            // tint.
            StopShakingDisplay();
            bonusDisplayParent.DOKill();
            bonusDisplayParent.DOMove(displayPosHidden, 0.2f).SetEase(Ease.InBack);
            displayVisible = false;
        }
    }

    /// <summary>
    /// Each blink flashes to the blink colour in 0.05 s and fades to the current bonus tint over
    /// blinkDuration. Killing or finishing the sequence restores the original background, so the
    /// tint does not persist.
    /// </summary>
    private void BlinkDisplayBackground(int blinks, float blinkDuration)
    {
        backgroundBlinkSequence?.Kill();
        backgroundBlinkSequence = DOTween.Sequence();
        for (int i = 0; i < blinks; i++)
        {
            backgroundBlinkSequence.Append(displayBackground.DOColor(blinkColorBackground, 0.05f).SetEase(Ease.OutSine));
            backgroundBlinkSequence.Append(displayBackground.DOColor(CurrentBackgroundColor, blinkDuration)
                .SetEase(Ease.InSine));
        }

        backgroundBlinkSequence.OnKill(() => displayBackground.color = originalBackgroundColor)
            .OnComplete(() => displayBackground.color = originalBackgroundColor);
    }

    /// <summary>
    /// The sequence is passed by ref so the caller's field holds the new sequence, which lets the
    /// next call kill it. Killing or finishing it leaves the text at the current bonus tint.
    /// </summary>
    private void BlinkText(TextMeshProUGUI textElement, ref Sequence textBlinkSequence)
    {
        textBlinkSequence?.Kill();
        textBlinkSequence = DOTween.Sequence();
        textBlinkSequence.Append(textElement.DOColor(Color.white, 0.05f).SetEase(Ease.OutSine));
        textBlinkSequence.Append(textElement.DOColor(CurrentTextColor, 0.1f).SetEase(Ease.InSine));

        textBlinkSequence.OnKill(() => textElement.color = CurrentTextColor)
            .OnComplete(() => textElement.color = CurrentTextColor);
    }

    private void StopShakingDisplay()
    {
        // Killing the looping shake fires its OnKill, which puts the shake parent back at its
        // local origin.
        shakeParent.DOKill();
        var emission = bonusDisplaySparks.emission;
        emission.rateOverTime = 0;
        bonusDisplayPhysical.color = originalTextColor;
        bonusDisplayMagical.color = originalTextColor;
        displayBackground.color = originalBackgroundColor;
        physicalIcon.color = originalIconColor;
        magicalIcon.color = originalIconColor;
    }

    private void ApplyShakeEffect()
    {
        // Example: with bonusForMax 1 and maxShakeIntensity 1, a combined bonus of 0.5 shakes 0.5
        // units in x and y. With maxParticles 99 it emits 49.5 sparks per second.
        var bonus = Mathf.Clamp01((tempBonusAttackMagical + tempBonusAttackPhysical) / bonusForMax);
        var intensity = Mathf.Clamp(bonus * maxShakeIntensity, 0f, maxShakeIntensity);
        // The old shake is killed before the new one starts, so infinite loops never stack. The
        // loop runs until StopShakingDisplay or the next call kills it.
        shakeParent.DOKill();
        shakeParent.DOShakePosition(shakeDuration, new Vector3(intensity, intensity, 0), shakeVibrato, shakeRandomness)
            .OnKill(() => { shakeParent.localPosition = Vector3.zero; })
            .SetLoops(-1);
        var sparkEmission = bonusDisplaySparks.emission;
        sparkEmission.rateOverTime = bonus * maxParticles;
        bonusDisplayMagical.color = CurrentTextColor;
        bonusDisplayPhysical.color = CurrentTextColor;
        displayBackground.color = originalBackgroundColor;
        physicalIcon.color = CurrentIconColor;
        magicalIcon.color = CurrentIconColor;
    }
}
