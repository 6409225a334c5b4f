/*
 * Central feedback hub for the game. It types messages into the message and title displays with a
 * slide and a blink. It spawns coins that are added to the inventory and then flown to a tray, and
 * tosses gems when chips are gained or paid. It also animates world-space popups, fades a black
 * screen, shakes the scene and the UI, pushes post-processing volume weights, and fires particles.
 * Awake records the resting positions, scales, sizes and colours that every reset returns to. Each
 * repeatable effect keeps its running tween or coroutine in a field and kills it before starting
 * again, so a new request replaces the old one instead of stacking on it.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// The game's shared feedback: the message, title and dialogue displays, the coins and chips that
/// reach the player, popups, tooltips, the black fade, screen shakes and the one-off effects.
/// UI animations run on unscaled time, so they finish while the game is paused.
/// </summary>
public class UIFeedbackManager : MonoBehaviour
{
    [Header("Displays")]
    [SerializeField] private TextMeshProUGUI messageDisplay;
    [SerializeField] private TextMeshProUGUI titleDisplay;
    [SerializeField] private TextMeshProUGUI dialogueDisplay;
    /// <summary>
    /// Base typing rate. Each print multiplies it by speedMul, so the default speedMul of 0.5 types
    /// 100 letters a second.
    /// </summary>
    [SerializeField] private float lettersPerSecond = 200f;
    /// <summary>
    /// The typing loop lasts at least this long even for an empty or instantly shown message, so
    /// the slide always completes.
    /// </summary>
    [SerializeField] private float messageSlideDuration = 0.3f;
    [SerializeField] private float messageBlinkDuration = 0.5f;
    /// <summary>
    /// Added only to the height recorded in Awake, so calling ShowMessageDisplayBig twice does not
    /// grow the display twice.
    /// </summary>
    [SerializeField] private float messageDisplayBigExtraHeight = 120f;

    [Header("Coins and chips")]
    [SerializeField] private Coin coinPrefab;
    [SerializeField] private Gem gemPrefab;
    [SerializeField] private Transform coinSpawnPosition;
    [SerializeField] private Transform coinSpawnFromAbovePosition;
    [SerializeField] private Transform coinLandingArea;
    /// <summary>
    /// Multiplied by the spread, which is 2 for critical coins, so critical coins land over a
    /// circle twice as wide.
    /// </summary>
    [SerializeField] private float coinLandingRadius = 1f;
    [SerializeField] private float coinFlightDuration = 0.6f;
    /// <summary>
    /// Coin i waits i times this before flying, so with the default 0.03 the tenth of ten coins
    /// starts 0.27 s after the first.
    /// </summary>
    [SerializeField] private float coinSpawnInterval = 0.03f;
    [SerializeField] private Transform chipSpawnPosition;
    [SerializeField] private Transform chipPayPosition;
    /// <summary>
    /// Caps only the gems shown. The chip balance always changes by the full amount.
    /// </summary>
    [SerializeField] private int maxFlyingChips = 20;

    [Header("Popups and tooltips")]
    [SerializeField] private TextPopup textPopupPrefab;
    [SerializeField] private Image imagePopupPrefab;
    [SerializeField] private Transform popupParent;
    /// <summary>
    /// Total rise time of a popup. Its shrink-out fills the last 0.2 s of this span.
    /// </summary>
    [SerializeField] private float popupLifetime = 1.5f;
    [SerializeField] private float popupRise = 0.6f;
    [SerializeField] private TooltipDisplay tooltipDisplay;
    [SerializeField] private float tooltipDelay = 0.5f;

    [Header("Screen")]
    [SerializeField] private CanvasGroup blackScreen;
    [SerializeField] private Transform screenShakeParent;
    [SerializeField] private Transform uiShakeParent;
    [SerializeField] private float screenShakeScale = 0.1f;
    [SerializeField] private float uiShakeScale = 2f;

    [Header("Effects")]
    [SerializeField] private Transform swirlParticlesParent;
    [SerializeField] private Transform ambientParticlesParent;
    [SerializeField] private Volume lensDistortionVolume;
    [SerializeField] private Volume lightBumpVolume;
    /// <summary>
    /// Converts BumpLightStrength's strength into volume weight. With 0.5, a strength of 2 already
    /// reaches the clamped maximum weight of 1.
    /// </summary>
    [SerializeField] private float lightBumpWeightPerStrength = 0.5f;
    [SerializeField] private Volume encounterGlitchVolume;
    [SerializeField] private ParticleSystem fireworkParticles;
    /// <summary>
    /// Half-extents of the random x and y offset around the fireworks' starting point.
    /// </summary>
    [SerializeField] private Vector2 fireworksSpread = new Vector2(4f, 2f);
    [SerializeField] private ParticleSystem wheelParticlesUp;
    [SerializeField] private ParticleSystem wheelParticlesDown;
    [SerializeField] private Transform playerShieldParent;
    [SerializeField] private ParticleSystem shieldUpParticles;
    [SerializeField] private Transform mirrorCogWheels;
    [SerializeField] private float mirrorCogsSpinDuration = 0.6f;
    [SerializeField] private Transform mirrorSymbol;

    [Header("Particles")]
    [SerializeField] private ParticleSystem dustBurstParticles;
    [SerializeField] private ParticleSystem dirtParticles;
    [SerializeField] private ParticleSystem impactSmokeParticlesSmall;
    [SerializeField] private ParticleSystem impactSmokeParticlesMedium;
    [SerializeField] private ParticleSystem impactSmokeParticlesLarge;
    [SerializeField] private ParticleSystem impactStrikeParticlesA;
    [SerializeField] private ParticleSystem impactFireParticlesA;
    [SerializeField] private ParticleSystem cloudParticlesEncounterHealth;
    [SerializeField] private ParticleSystem cloudParticlesWheels;
    [SerializeField] private ParticleSystem cloudParticlesHealth;
    [SerializeField] private ParticleSystem cloudParticlesCoins;
    [SerializeField] private ParticleSystem sparkParticlesLids;
    [SerializeField] private ParticleSystem coinSparkParticles;
    /// <summary>
    /// Particle count for every fixed-size burst that takes no count argument.
    /// </summary>
    [SerializeField] private int burstParticleCount = 20;

    [Header("Feedback switches")]
    public bool glassAnimation = true;
    public bool diceAnimation = true;
    public bool marqueeLights = true;
    public bool sparkParticles = true;

    /// <summary>
    /// While above zero, each screen shake request is skipped and counts it down by one.
    /// </summary>
    [HideInInspector] public int preventNextScreenShakeCount;

    /// <summary>
    /// A global shader float, so one value drives every material that reads it.
    /// </summary>
    private const string VegetationWiggleProperty = "_VegetationWiggle";
    /// <summary>
    /// Set after typing so the display's character limit no longer cuts off text that is written to
    /// it later by other means.
    /// </summary>
    private const int ShowAllCharacters = 99999;

    /// <summary>
    /// Handles kept so the next request can stop the running coroutine or tween on the same target
    /// before starting its own.
    /// </summary>
    private Coroutine messageCoroutine;
    private Coroutine titleCoroutine;
    private Tween messageDisplaySizeTween;
    private Tween fadeTween;
    private Tween vegetationTween;
    private Tween lensDistortionTween;
    private Tween lightBumpTween;
    private Tween glitchTween;

    private Vector2 messageDisplayPosition;
    private Vector2 titleDisplayPosition;
    private Vector2 messageDisplaySize;
    private float messageDisplayFontSize;
    private Color messageDisplayColor;
    private Color titleDisplayColor;
    private Vector3 screenShakeOrigin;
    private Vector3 uiShakeOrigin;
    private Vector3 ambientParticlesScale;
    private Vector3 playerShieldScale;
    private Vector3 mirrorSymbolScale;
    private Vector3 fireworksOrigin;
    /// <summary>
    /// Guards show and hide so repeated calls neither replay the pop-in nor restart the shrink.
    /// </summary>
    private bool mirrorSymbolShown;

    public Coin CoinPrefab => coinPrefab;
    public TextMeshProUGUI DialogueDisplay => dialogueDisplay;
    public string TitleDisplayText => titleDisplay.text;
    public float TooltipDelay => tooltipDelay;

    /// <summary>
    /// Everything is captured here rather than in Start, because StartSequenceManager calls
    /// SetScreenBlack in its own Start on the first frame.
    /// </summary>
    private void Awake()
    {
        messageDisplayPosition = messageDisplay.rectTransform.anchoredPosition;
        titleDisplayPosition = titleDisplay.rectTransform.anchoredPosition;
        messageDisplaySize = messageDisplay.rectTransform.sizeDelta;
        messageDisplayFontSize = messageDisplay.fontSize;
        messageDisplayColor = messageDisplay.color;
        titleDisplayColor = titleDisplay.color;
        screenShakeOrigin = screenShakeParent.localPosition;
        uiShakeOrigin = uiShakeParent.localPosition;
        ambientParticlesScale = ambientParticlesParent.localScale;
        playerShieldScale = playerShieldParent.localScale;
        mirrorSymbolScale = mirrorSymbol.localScale;
        fireworksOrigin = fireworkParticles.transform.position;

        // Starts hidden, which matches mirrorSymbolShown being false, so the first
        // ShowMirrorSymbol pops it in from zero.
        mirrorSymbol.gameObject.SetActive(false);
    }

    #region Messages
    /// <summary>
    /// Types the message into the message display, sliding it up from yOffset below its place.
    /// Typing runs at lettersPerSecond times speedMul; a size above zero sets the font size for
    /// this message.
    /// </summary>
    public void PrintMessageToDisplay(string message, float yOffset = 70f, float speedMul = 0.5f, float size = 0f)
    {
        // A size of zero or less restores the font size recorded in Awake, so a large message does
        // not pass its size on to the next one.
        messageDisplay.fontSize = size > 0f ? size : messageDisplayFontSize;
        // The new typing coroutine replaces the stored one, and Print stops the stored one before
        // starting.
        messageCoroutine = Print(messageDisplay, messageCoroutine, message, yOffset, speedMul, messageDisplayPosition, messageDisplayColor);
    }

    public void PrintMessageToTitleDisplay(string message, float yOffset = 70f, float speedMul = 0.5f)
    {
        // The title keeps its own coroutine and font size, so a title and a message can type at
        // the same time.
        titleCoroutine = Print(titleDisplay, titleCoroutine, message, yOffset, speedMul, titleDisplayPosition, titleDisplayColor);
    }

    public void ClearMessageDisplay()
    {
        // Typing is stopped first. Otherwise the coroutine would keep rewriting the text that was
        // just cleared.
        if (messageCoroutine != null)
        {
            StopCoroutine(messageCoroutine);
            messageCoroutine = null;
        }
        messageDisplay.SetText("");
        // The slide may have been stopped part way, so the display is put back at its resting
        // place.
        messageDisplay.rectTransform.anchoredPosition = messageDisplayPosition;
    }

    public void ShowMessageDisplayBig()
    {
        ResizeMessageDisplay(messageDisplaySize + new Vector2(0f, messageDisplayBigExtraHeight));
    }

    public void HideMessageDisplayBig()
    {
        ResizeMessageDisplay(messageDisplaySize);
    }

    private void ResizeMessageDisplay(Vector2 size)
    {
        RectTransform rect = messageDisplay.rectTransform;
        messageDisplaySizeTween?.Kill();
        // Tweened through a getter and setter on sizeDelta over 0.3 s of unscaled time, starting
        // from the current size so a reversal mid-way stays smooth.
        messageDisplaySizeTween = DOTween.To(() => rect.sizeDelta, x => rect.sizeDelta = x, size, 0.3f)
            .SetEase(Ease.OutQuad)
            .SetUpdate(true);
    }

    private Coroutine Print(TextMeshProUGUI display, Coroutine running, string message, float yOffset, float speedMul, Vector2 restPosition, Color restColor)
    {
        if (running != null)
        {
            // Only one typing coroutine per display: two would fight over the text, the position
            // and the visible character count.
            StopCoroutine(running);
        }
        // A null message is typed as an empty string. The rate is the base rate times speedMul,
        // for example 200 × 0.5 = 100 letters a second.
        Coroutine typing = StartCoroutine(TypeText(display, message ?? "", yOffset, lettersPerSecond * speedMul, restPosition));

        // The flash to white and back each take half of the blink.
        display.DOKill();
        // Resetting to the rest colour first means a blink cut off mid-flash does not start the
        // new one from white.
        display.color = restColor;
        display.DOColor(Color.white, messageBlinkDuration / 2f).SetEase(Ease.InSine).SetUpdate(true)
            .OnComplete(() => { display.DOColor(restColor, messageBlinkDuration / 2f).SetEase(Ease.OutSine).SetUpdate(true); });

        // Printing an empty string, which some callers use to blank the display, plays no typing
        // sound.
        if (!string.IsNullOrEmpty(message))
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.messageDisplayType, this);
        }
        return typing;
    }

    /// <summary>
    /// Reveals the text through maxVisibleCharacters on unscaled time, as
    /// ModifierManager.TypeText does, while easing the display back to its resting position.
    /// </summary>
    private IEnumerator TypeText(TextMeshProUGUI display, string fullText, float yOffset, float speed, Vector2 restPosition)
    {
        RectTransform rect = display.rectTransform;
        display.SetText(fullText);
        // Forces TextMeshPro to rebuild now, so characterCount reflects the new text in this frame
        // and excludes rich-text tags.
        display.ForceMeshUpdate();
        int totalChars = display.textInfo.characterCount;

        float visibleChars = 0f;
        float elapsed = 0f;
        // A speed of zero or less shows everything at once and only the slide animates.
        display.maxVisibleCharacters = speed > 0f ? 0 : totalChars;
        rect.anchoredPosition = restPosition - new Vector2(0f, yOffset);

        // Runs until both the typing and the slide are done. For example, 40 letters at 100 a
        // second take 0.4 s, which outlasts the 0.3 s slide.
        while (display.maxVisibleCharacters < totalChars || elapsed < messageSlideDuration)
        {
            elapsed += Time.unscaledDeltaTime;
            // Visible letters accumulate as a fraction, so slow rates still advance a letter once
            // enough frames add up.
            visibleChars += speed * Time.unscaledDeltaTime;
            display.maxVisibleCharacters = speed > 0f ? Mathf.Min(totalChars, Mathf.FloorToInt(visibleChars)) : totalChars;
            float remaining = 1f - Mathf.Clamp01(elapsed / messageSlideDuration);
            // Quadratic ease-out. With yOffset 70, halfway through the slide the remaining factor
            // is 0.5 and the text sits 70 × 0.25 = 17.5 below its rest.
            rect.anchoredPosition = restPosition - new Vector2(0f, yOffset * remaining * remaining);
            yield return null;
        }

        // Snaps exactly to rest, since the last frame's step can leave a small offset.
        rect.anchoredPosition = restPosition;
        display.maxVisibleCharacters = ShowAllCharacters;
    }
    #endregion

    #region Coins and chips
    /// <summary>
    /// Each coin goes into the inventory as it is spawned; its flight to the tray is only visual.
    /// Coins beyond PlayerInventory.MaxCoins are not spawned.
    /// </summary>
    public void SpawnCoins(int amount, bool critical = false)
    {
        // The sound plays only when at least one coin was really spawned, so a full inventory
        // produces only the max-coins message.
        if (SpawnCoinsFrom(coinSpawnPosition, amount, critical) > 0)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.coinSpawn, this);
        }
    }

    public void SpawnCoinsFromAbove(int amount)
    {
        if (SpawnCoinsFrom(coinSpawnFromAbovePosition, amount, false) > 0)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.coinSpawnFromAbove, this);
        }
    }

    public void StealCoins(int amount)
    {
        // Zero or negative amounts are ignored without sound.
        if (amount <= 0) return;

        Main.PlayerInventory.RemoveCoins(amount, true);
        Main.AudioManager.PlayEvent(Main.AudioManager.coinsSteal, this);
    }

    private int SpawnCoinsFrom(Transform origin, int amount, bool critical)
    {
        if (amount <= 0) return 0;

        PlayerInventory inventory = Main.PlayerInventory;
        // Room is clamped at zero when the total already exceeds the maximum. For example, a
        // maximum of 100, a total of 95 and a request for 10 spawn 5 coins and print the message.
        int room = Mathf.Max(0, inventory.MaxCoins - inventory.TotalCoins);
        if (amount > room)
        {
            amount = room;
            PrintMessageToDisplay(Main.LocalizationManager.miscMaxCoinsReached.GetLocalizedString());
        }

        // Critical coins double both the spawn jitter and the landing scatter.
        float spread = critical ? 2f : 1f;
        for (int i = 0; i < amount; i++)
        {
            Vector2 jitter = Random.insideUnitCircle * 0.3f * spread;
            Vector3 start = origin.position + new Vector3(jitter.x, jitter.y, 0f);
            Coin coin = Instantiate(coinPrefab, start, Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)));
            coin.gameObject.SetActive(true);
            // The coin counts for the inventory from this moment, before its flight has started.
            inventory.AddCoin(coin);
            FlyCoin(coin, i * coinSpawnInterval, spread);
        }

        // Checked after clamping, so a full inventory shows no critical sparks.
        if (critical && amount > 0)
        {
            EmitCoinSparkParticles();
        }
        // The clamped count, which decides whether the caller plays its sound.
        return amount;
    }

    /// <summary>
    /// Both tweens target the coin's transform, so PlayerInventory's DOTween.Kill on it stops the
    /// flight when the coin is paid or stolen mid-air.
    /// </summary>
    private void FlyCoin(Coin coin, float delay, float spread)
    {
        // Kinematic during the flight so physics does not fight the tween. Physics takes over
        // again on landing.
        if (coin.Rigidbody) coin.Rigidbody.isKinematic = true;

        Vector2 scatter = Random.insideUnitCircle * coinLandingRadius * spread;
        // Scatter is laid on the horizontal plane, and its depth component is squashed to a fifth.
        Vector3 landing = coinLandingArea.position + new Vector3(scatter.x, 0f, scatter.y * 0.2f);
        coin.transform.DORotate(new Vector3(Random.Range(-20f, 20f), Random.Range(-20f, 20f), Random.Range(0f, 360f)), coinFlightDuration)
            .SetDelay(delay);
        // Unlike the UI tweens, the flight runs on scaled time, so coins hang in the air while the
        // game is paused.
        coin.transform.DOMove(landing, coinFlightDuration)
            .SetDelay(delay)
            .SetEase(Ease.OutBounce)
            .OnComplete(() =>
            {
                // The coin may be destroyed before it lands, so it is checked before touching its
                // rigidbody.
                if (coin && coin.Rigidbody) coin.Rigidbody.isKinematic = false;
            });
    }

    /// <summary>
    /// The chips are added to the balance at once; the gems only show them flying out.
    /// </summary>
    public void SpawnChips(int amount)
    {
        if (amount <= 0) return;

        // The balance changes first, and the gems are only the show.
        Main.PlayerInventory.AddChips(amount);
        TossGems(chipSpawnPosition, amount, Vector3.up);
        Main.AudioManager.PlayEvent(Main.AudioManager.chipSpawn, this);
    }

    /// <summary>
    /// Only the animation: the caller has already removed the chips from the balance.
    /// </summary>
    public void PayChipsAnimation(int count)
    {
        if (count <= 0) return;

        TossGems(chipPayPosition, count, Vector3.up + Vector3.back);
        Main.AudioManager.PlayEvent(Main.AudioManager.chipSpawnPay, this);
    }

    /// <summary>
    /// Gems plop out on their own 0.8 s after they start, so the toss is blendable and shorter
    /// than that.
    /// </summary>
    private void TossGems(Transform origin, int amount, Vector3 direction)
    {
        // For example, 50 chips toss 20 gems.
        int count = Mathf.Min(amount, maxFlyingChips);
        for (int i = 0; i < count; i++)
        {
            Gem gem = Instantiate(gemPrefab, origin.position, Quaternion.Euler(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)));
            gem.gameObject.SetActive(true);
            // Each gem goes along the direction, scaled randomly between 0.8 and 1.5, plus a
            // random offset of up to 0.6 in any direction.
            Vector3 toss = direction * Random.Range(0.8f, 1.5f) + Random.insideUnitSphere * 0.6f;
            // Staggered by 0.01 s each, so 20 gems start over 0.19 s and all finish by 0.59 s,
            // before they plop out at 0.8 s.
            gem.transform.DOBlendableMoveBy(toss, 0.4f).SetEase(Ease.OutQuad).SetDelay(i * 0.01f).SetUpdate(true);
        }
    }
    #endregion

    #region Popups and tooltips
    /// <summary>
    /// The popup pops in, rises (drifting sideways by drift in a random direction), and is
    /// destroyed after popupLifetime.
    /// </summary>
    public void SpawnTextPopupWorldSpace(Vector3 position, string text, float size = 1f, float fontSize = 100f, float drift = 0f)
    {
        TextPopup popup = Instantiate(textPopupPrefab, popupParent);
        popup.gameObject.SetActive(true);
        popup.transform.position = position;
        popup.TextObject.fontSize = fontSize;
        popup.SetText(text);
        popup.SetSize(size);

        // Picks a random side, so drifting popups spread both ways. A drift of 0 gives a straight
        // rise.
        float side = Random.value > 0.5f ? 1f : -1f;
        AnimatePopup(popup.transform, position + Vector3.up * popupRise + Vector3.right * drift * side, 0f);
    }

    public void SpawnImagePopupWorldSpace(Vector3 position, Sprite sprite, float size = 1f, float delay = 0f)
    {
        Image popup = Instantiate(imagePopupPrefab, popupParent);
        popup.gameObject.SetActive(true);
        popup.transform.position = position;
        popup.sprite = sprite;
        // This scale becomes the target that AnimatePopup grows to.
        popup.transform.localScale = Vector3.one * size;

        AnimatePopup(popup.transform, position + Vector3.up * popupRise, delay);
    }

    private void AnimatePopup(Transform popup, Vector3 target, float delay)
    {
        // The target scale is read before zeroing, so the pop-in grows to the size the caller set.
        Vector3 scale = popup.localScale;
        popup.localScale = Vector3.zero;
        // Timeline: wait delay, then pop in over 0.2 s while rising for popupLifetime. The shrink
        // is inserted to end exactly at delay + popupLifetime, so with 1.5 s and no delay it runs
        // from 1.3 s to 1.5 s.
        DOTween.Sequence()
            .AppendInterval(delay)
            .Append(popup.DOScale(scale, 0.2f).SetEase(Ease.OutBack))
            .Join(popup.DOMove(target, popupLifetime).SetEase(Ease.OutQuad))
            .Insert(delay + popupLifetime - 0.2f, popup.DOScale(0f, 0.2f).SetEase(Ease.InBack))
            .SetUpdate(true)
            .OnComplete(() =>
            {
                // The popup may already be gone when the sequence ends.
                if (popup) Destroy(popup.gameObject);
            });
    }

    public void ShowTooltip(string text, Vector3 position)
    {
        tooltipDisplay.ShowTooltip(text, position);
    }
    #endregion

    #region Screen
    public void SetScreenBlack()
    {
        // A running fade is killed so it cannot pull the alpha away from full black afterwards.
        fadeTween?.Kill();
        blackScreen.alpha = 1f;
    }

    public void FadeToBlack(float duration)
    {
        Fade(1f, duration);
    }

    public void FadeFromBlack(float duration = 0.5f)
    {
        Fade(0f, duration);
    }

    private void Fade(float alpha, float duration)
    {
        // The getter reads the live alpha, so reversing a fade part way continues from where it
        // stands.
        fadeTween?.Kill();
        fadeTween = DOTween.To(() => blackScreen.alpha, x => blackScreen.alpha = x, alpha, duration)
            .SetEase(Ease.InOutSine)
            .SetUpdate(true);
    }

    /// <summary>
    /// Punches the scene by strength (scaled by the player's screenshake setting). Unless the
    /// caller wiggles the vegetation itself, the shake wiggles it too.
    /// </summary>
    public void ScreenShakeNew(Vector3 strength, float duration = 1f, bool wiggleVegetationSeparately = false)
    {
        // A skipped shake also skips its vegetation wiggle.
        if (SkipScreenShake()) return;

        float intensity = ScreenShakeIntensity;
        // Killing by target runs the old shake's OnKill reset. The explicit reset below also
        // covers a shake that has already ended.
        DOTween.Kill(screenShakeParent);
        screenShakeParent.localPosition = screenShakeOrigin;
        // With the setting at zero the scene stays still, but the vegetation still wiggles.
        if (intensity > 0f)
        {
            // For example, strength (0, 5, 0) at full intensity punches 5 × 0.1 = 0.5 units, with
            // 10 vibrations and 0.5 elasticity.
            screenShakeParent.DOPunchPosition(strength * screenShakeScale * intensity, duration, 10, 0.5f)
                .SetUpdate(true)
                .OnKill(() => screenShakeParent.localPosition = screenShakeOrigin);
        }

        if (!wiggleVegetationSeparately)
        {
            // Scaled by the strength's length, so (0, 5, 0) sets the wiggle to 2.5.
            WiggleVegetation(strength.magnitude * 0.5f, duration);
        }
    }

    /// <summary>
    /// Punches the UI by (horizontal, vertical) and rotates it by rotation degrees, all times
    /// strength and the player's screenshake setting.
    /// </summary>
    public void UIScreenShake(float strength = 1f, float vertical = 2f, float horizontal = 0f, float rotation = 0f, float duration = 0.3f)
    {
        if (SkipScreenShake()) return;

        // For example, strength 1 at a setting of 0.5 punches the default vertical 2 by 2 × 2 ×
        // 0.5 = 2 units.
        float scale = strength * ScreenShakeIntensity;
        DOTween.Kill(uiShakeParent);
        uiShakeParent.localPosition = uiShakeOrigin;
        uiShakeParent.localRotation = Quaternion.identity;
        // Returns only after the resets, so a zero setting still cancels a shake that is already
        // running.
        if (scale <= 0f) return;

        uiShakeParent.DOPunchPosition(new Vector3(horizontal, vertical, 0f) * uiShakeScale * scale, duration, 8, 0.5f)
            .SetUpdate(true)
            .OnKill(() => uiShakeParent.localPosition = uiShakeOrigin);
        if (rotation != 0f)
        {
            uiShakeParent.DOPunchRotation(Vector3.forward * rotation * scale, duration, 8, 0.5f)
                .SetUpdate(true)
                .OnKill(() => uiShakeParent.localRotation = Quaternion.identity);
        }
    }

    private bool SkipScreenShake()
    {
        // Nothing is consumed while the counter is at zero or below.
        if (preventNextScreenShakeCount <= 0) return false;

        preventNextScreenShakeCount--;
        return true;
    }

    /// <summary>
    /// Full strength until SettingsManager has loaded the settings in its Start.
    /// </summary>
    private float ScreenShakeIntensity
    {
        get
        {
            SettingsManager settingsManager = Main.SettingsManager;
            // Before the settings exist, shakes run at full strength.
            if (!settingsManager || settingsManager.Settings == null) return 1f;
            // A negative setting counts as zero, which disables the shake.
            return Mathf.Max(0f, settingsManager.Settings.screenshakeIntensity);
        }
    }
    #endregion

    #region Effects
    /// <summary>
    /// Sets the global vegetation wiggle to strength and lets it settle back to rest over
    /// duration.
    /// </summary>
    public void WiggleVegetation(float strength, float duration)
    {
        vegetationTween?.Kill();
        // Set straight to the peak, and the tween then eases it down.
        Shader.SetGlobalFloat(VegetationWiggleProperty, strength);
        // The getter returns the captured start value, so the tween runs from strength to 0. It
        // uses scaled time, so the wiggle freezes while paused.
        vegetationTween = DOTween.To(() => strength, x => Shader.SetGlobalFloat(VegetationWiggleProperty, x), 0f, duration)
            .SetEase(Ease.OutSine);
    }

    public void WiggleMedal()
    {
        // Does nothing when there is no demo manager.
        if (Main.DemoManager) Main.DemoManager.PunchMedalRotation();
    }

    public void SwirlParticles(float strength, float duration)
    {
        // Relative turns, for example strength 0.5 adds half a turn. Earlier swirls are not
        // stopped, so overlapping calls each add their turns.
        swirlParticlesParent.DOLocalRotate(Vector3.forward * 360f * strength, duration, RotateMode.FastBeyond360)
            .SetRelative()
            .SetEase(Ease.OutQuad);
    }

    public void PushParticlesOutward(float strength)
    {
        DOTween.Kill(ambientParticlesParent);
        ambientParticlesParent.localScale = ambientParticlesScale;
        // Punches to the recorded scale plus strength times it, so strength 1 briefly doubles the
        // scale, with a single vibration and no elasticity.
        ambientParticlesParent.DOPunchScale(ambientParticlesScale * strength, 0.5f, 1, 0f)
            .OnKill(() => ambientParticlesParent.localScale = ambientParticlesScale);
    }

    public void PushLensDistortion(float strength = 1f, float duration = 0.5f)
    {
        lensDistortionTween = PushVolume(lensDistortionVolume, lensDistortionTween, strength, duration);
    }

    public void BumpLightStrength(float strength, float duration)
    {
        // For example, strength 1 gives a weight of 0.5.
        lightBumpTween = PushVolume(lightBumpVolume, lightBumpTween, strength * lightBumpWeightPerStrength, duration);
    }

    public void EncounterGlitchFX(float strength, float duration)
    {
        glitchTween = PushVolume(encounterGlitchVolume, glitchTween, strength, duration);
    }

    /// <summary>
    /// Jumps the volume's weight to the given one (at most 1) and eases it back to 0.
    /// </summary>
    private Tween PushVolume(Volume volume, Tween running, float weight, float duration)
    {
        // The old tween is killed before setting the weight, or it would keep easing the weight it
        // was given.
        running?.Kill();
        // Weights above 1 are clamped, so a request of 1.6 starts at 1.
        volume.weight = Mathf.Clamp01(weight);
        return DOTween.To(() => volume.weight, x => volume.weight = x, 0f, duration)
            .SetEase(Ease.OutQuad)
            .SetUpdate(true);
    }

    public void PlayFireWorks(int count, float interval, int particlesPerFirework)
    {
        // The coroutine is not stored, so nothing in this class stops it once started.
        StartCoroutine(FireWorks(count, interval, particlesPerFirework));
    }

    private IEnumerator FireWorks(int count, float interval, int particlesPerFirework)
    {
        for (int i = 0; i < count; i++)
        {
            Vector3 offset = new Vector3(Random.Range(-fireworksSpread.x, fireworksSpread.x), Random.Range(-fireworksSpread.y, fireworksSpread.y), 0f);
            // The one particle system is moved before each burst, so every firework appears at its
            // own random point around the origin.
            fireworkParticles.transform.position = fireworksOrigin + offset;
            fireworkParticles.Emit(particlesPerFirework);
            Main.AudioManager.PlayEvent(Main.AudioManager.gameWonFireworkExplosion, this);
            // Real time, so fireworks keep going while the game is paused. The wait also follows
            // the last burst.
            yield return new WaitForSecondsRealtime(interval);
        }
    }

    public void PlayWheelParticlesUp()
    {
        wheelParticlesUp.Play();
    }

    public void PlayWheelParticlesDown()
    {
        wheelParticlesDown.Play();
    }

    public void PlayerShieldUpAnimation()
    {
        DOTween.Kill(playerShieldParent);
        playerShieldParent.localScale = playerShieldScale;
        // Punches 30% above the recorded scale. The OnKill reset restores that scale if a new
        // punch interrupts this one.
        playerShieldParent.DOPunchScale(playerShieldScale * 0.3f, 0.4f, 6, 0.5f)
            .OnKill(() => playerShieldParent.localScale = playerShieldScale);
        shieldUpParticles.Play();
    }

    /// <summary>
    /// Moves the cogs beside the executing wheel and turns them once, for a mirrored execution.
    /// </summary>
    public void SpinMirrorCogWheels(Vector3 position, SpinnerWheel wheel)
    {
        DOTween.Kill(mirrorCogWheels);
        // Only x follows the wheel. The cogs keep their height and depth.
        mirrorCogWheels.position = new Vector3(position.x, mirrorCogWheels.position.y, mirrorCogWheels.position.z);
        mirrorCogWheels.DOLocalRotate(Vector3.forward * 360f, mirrorCogsSpinDuration, RotateMode.FastBeyond360)
            .SetRelative()
            .SetEase(Ease.OutBack);
        // The sound comes from the wheel when one is given, otherwise from this component.
        Main.AudioManager.PlayEvent(Main.AudioManager.mirrorCogsSequence, wheel ? (MonoBehaviour)wheel : this);
    }

    public void ShowMirrorSymbol()
    {
        if (mirrorSymbolShown) return;

        mirrorSymbolShown = true;
        DOTween.Kill(mirrorSymbol);
        mirrorSymbol.gameObject.SetActive(true);
        mirrorSymbol.localScale = Vector3.zero;
        mirrorSymbol.DOScale(mirrorSymbolScale, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
        Main.AudioManager.PlayEvent(Main.AudioManager.mirrorSymbolAppear, this);
    }

    public void HideMirrorSymbol()
    {
        if (!mirrorSymbolShown) return;

        mirrorSymbolShown = false;
        DOTween.Kill(mirrorSymbol);
        // A ShowMirrorSymbol during the shrink kills this tween, so its deactivation never runs
        // and the symbol stays visible.
        mirrorSymbol.DOScale(0f, 0.2f).SetEase(Ease.InBack).SetUpdate(true)
            .OnComplete(() => mirrorSymbol.gameObject.SetActive(false));
    }
    #endregion

    #region Particles
    public void EmitDustBurstParticles()
    {
        dustBurstParticles.Emit(burstParticleCount);
    }

    public void EmitDirtParticles(int count, Vector3 position)
    {
        // Dirt always uses the system's own start size, with no delay and no parent.
        EmitAt(dirtParticles, position, count, 1f, 0f, null);
    }

    public void EmitImpactSmokeParticlesSmall(Vector3 position, int count, float size, float delay = 0f, Transform parent = null)
    {
        EmitAt(impactSmokeParticlesSmall, position, count, size, delay, parent);
    }

    public void EmitImpactSmokeParticlesMedium(Vector3 position, int count, float size, float delay = 0f, Transform parent = null)
    {
        EmitAt(impactSmokeParticlesMedium, position, count, size, delay, parent);
    }

    public void EmitImpactSmokeParticlesLarge(Vector3 position, int count, float size, float delay = 0f, Transform parent = null)
    {
        EmitAt(impactSmokeParticlesLarge, position, count, size, delay, parent);
    }

    public void EmitImpactStrikeParticlesA(Vector3 position, int count, float size, float delay = 0f, Transform parent = null)
    {
        EmitAt(impactStrikeParticlesA, position, count, size, delay, parent);
    }

    public void EmitImpactFireParticlesA(Vector3 position, int count, float size, float delay = 0f, Transform parent = null)
    {
        EmitAt(impactFireParticlesA, position, count, size, delay, parent);
    }

    public void EmitCloudParticlesEncounterHealth()
    {
        cloudParticlesEncounterHealth.Emit(burstParticleCount);
    }

    public void EmitCloudParticlesWheels()
    {
        cloudParticlesWheels.Emit(burstParticleCount);
    }

    public void EmitCloudParticlesHealth()
    {
        cloudParticlesHealth.Emit(burstParticleCount);
    }

    public void EmitCloudParticlesCoins()
    {
        cloudParticlesCoins.Emit(burstParticleCount);
    }

    public void EmitSparkParticlesLids()
    {
        sparkParticlesLids.Emit(burstParticleCount);
    }

    public void EmitCoinSparkParticles()
    {
        coinSparkParticles.Emit(burstParticleCount);
    }

    /// <summary>
    /// Emits count particles at position with their start size times size. With a delay and a
    /// parent, the point keeps its offset from the parent, so the burst follows it while it moves.
    /// </summary>
    private void EmitAt(ParticleSystem particles, Vector3 position, int count, float size, float delay, Transform parent)
    {
        if (delay > 0f)
        {
            // The offset from the parent is taken now. Without a parent the absolute position is
            // kept instead.
            Vector3 offset = parent ? position - parent.position : position;
            Timing.InvokeDelayed(() =>
            {
                // Recomputed when the delay ends. For example, a parent at (0,0,0) with a point at
                // (1,0,0) that moves to (3,0,0) emits at (4,0,0). If the parent is gone by then,
                // the original position is used.
                if (particles) EmitAt(particles, parent ? parent.position + offset : position, count, size, 0f, null);
            }, delay);
            return;
        }

        // The system itself is moved, so any emission from it lands at this point.
        particles.transform.position = position;
        var main = particles.main;
        float startSize = main.startSizeMultiplier;
        // Scaled only for this emission and then restored, so repeated calls do not compound the
        // size. For example, size 2 on a multiplier of 0.5 emits at 1, then returns to 0.5.
        main.startSizeMultiplier = startSize * size;
        particles.Emit(count);
        main.startSizeMultiplier = startSize;
    }
    #endregion
}
