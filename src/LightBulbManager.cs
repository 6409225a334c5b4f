/*
 * Drives a ring of marquee bulbs and three separate skill-check bulbs as feedback. Each bulb is a
 * SpriteRenderer whose colour is tweened toward an active colour and back with DOTween. Every
 * public method returns early when Main.UIFeedbackManager.marqueeLights is off. The sweep methods
 * queue one coroutine per round through Timing.InvokeDelayed, and each coroutine flashes bulbs in
 * order with real-time waits. FlashLights and the skill-check methods tween at once, and every
 * flash ends in the FlashBulb overload that takes a SpriteRenderer. Sweeps share one looping FMOD
 * instance in loopSound, and Start must run first because it fills the bulb array and stores the
 * rest colours.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMOD.Studio;
using UnityEngine;
using Random = UnityEngine.Random;

public class LightBulbManager : MonoBehaviour
{
    [SerializeField] private Transform lightBulbsParent;
    /// <summary>
    /// Filled in Start from every SpriteRenderer under lightBulbsParent, including one on the
    /// parent itself, in hierarchy order. That order sets the sweep order: a forward circle starts
    /// at index 0, and the arc starts from the middle index.
    /// </summary>
    private SpriteRenderer[] lightBulbs;

    /// <summary>
    /// Kept out of lightBulbs. Each one flashes on its own call and fades back to
    /// originalBulbColorSkillcheck.
    /// </summary>
    [SerializeField] private SpriteRenderer lightBulbSkillCheckA;
    [SerializeField] private SpriteRenderer lightBulbSkillCheckB;
    [SerializeField] private SpriteRenderer lightBulbSkillCheckC;

    /// <summary>
    /// An HDR colour, so its components may go above 1. Flashes blend from a bulb's rest colour
    /// toward this colour.
    /// </summary>
    [SerializeField] [ColorUsage(true, true)]
    private Color lightActiveColor;

    [SerializeField] private bool debugPrints;

    /// <summary>
    /// The rest colour for every ring bulb, taken from bulb 0. A bulb tinted differently in the
    /// scene ends up matching bulb 0 after its first flash.
    /// </summary>
    private Color originalBulbColor;
    private Color originalBulbColorSkillcheck;

    /// <summary>
    /// Seconds between the steps of a sweep, before intervalMultiplier is applied. For example,
    /// 0.05 with 20 bulbs makes one circle round last about 1 s.
    /// </summary>
    [SerializeField] private float intervalCircleLights = 0.05f;

    /// <summary>
    /// The loop instance of the sweep that started most recently. PlaySound replaces it, and each
    /// sweep compares against it before stopping the sound.
    /// </summary>
    private EventInstance loopSound;

    private void Start()
    {
        lightBulbs = lightBulbsParent.GetComponentsInChildren<SpriteRenderer>();
        // Needs at least one bulb under the parent; with none, indexing element 0 throws here.
        originalBulbColor = lightBulbs[0].color;

        // This is a less error prone approach vs entering number index to the array of lights
        originalBulbColorSkillcheck = lightBulbSkillCheckA.color;
    }

    private void OnEnable()
    {
        // If Main.GameManager is not set when this object is enabled, no reset handler is
        // registered, and a later reset will not stop running sweeps.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter += HandleResetGameEnter;
        }
    }

    private void OnDisable()
    {
        // Uses the same guard as OnEnable, so a handler is only removed from a manager that
        // exists.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
        }
    }

    private void HandleResetGameEnter()
    {
        // This stops sweeps that are already running, and the loop that a stopped sweep can no
        // longer stop. Rounds still queued through Timing.InvokeDelayed start afterwards, and
        // tweens already started finish on their own.
        StopAllCoroutines();
        Main.AudioManager.StopLoopingSound(loopSound, this);
    }

    public void RunMarqueeLightsCircle(
        int rounds = 1,
        float roundDelay = 0.25f,
        float intervalMultiplier = 1f,
        bool useOneShotSounds = false,
        bool reverseDirection = false,
        float blinkDuration = 0.3f
    )
    {
        // With marqueeLights off, nothing is queued and no sound plays.
        if (!Main.UIFeedbackManager.marqueeLights) return;

        for (int i = 0; i < rounds; i++)
        {
            // Round i starts roundDelay * i seconds after the call, so rounds = 3 with roundDelay
            // = 0.25 starts at 0, 0.25 and 0.5 s. A round lasts about bulb count × interval, so a
            // shorter delay makes rounds overlap on the ring. A rounds value of 0 or less queues
            // nothing.
            Timing.InvokeDelayed(() =>
                StartCoroutine(RunMarqueeLightsCircleCoroutine(
                    intervalCircleLights * intervalMultiplier,
                    useOneShotSounds,
                    reverseDirection,
                    blinkDuration
                )), roundDelay * i);
        }
    }

    public void RunMarqueeLightsArc(
        int rounds = 1,
        float roundDelay = 0.25f,
        float intervalMultiplier = 1f,
        bool useOneShotSounds = false,
        float blinkDuration = 0.3f,
        float brightness = 1f,
        float randomizeBrightnessPerBulb = 0.1f
    )
    {
        if (!Main.UIFeedbackManager.marqueeLights) return;

        for (int i = 0; i < rounds; i++)
        {
            // Scheduled like the circle, but one arc round takes about (bulb count / 2 + 1) steps,
            // because bulbs light in pairs.
            Timing.InvokeDelayed(() =>
                StartCoroutine(RunMarqueeLightsArcCoroutine(
                    intervalCircleLights * intervalMultiplier,
                    useOneShotSounds,
                    blinkDuration,
                    brightness,
                    randomizeBrightnessPerBulb
                )), roundDelay * i);
        }
    }

    public void BlinkLights(int rounds, float roundDelay = 0.25f, bool useOneShotSounds = false,
        float blinkDuration = 0.3f)
    {
        if (!Main.UIFeedbackManager.marqueeLights) return;
        // Runs a single arc round at 0.4 × intervalCircleLights per step, which is 0.02 s at the
        // default 0.05. With one round, its start delay is roundDelay × 0 = 0.
        RunMarqueeLightsArc(1, 0.05f, 0.4f, useOneShotSounds, blinkDuration);
    }

    public void FlashLights()
    {
        // Shield-style values: 0.5 s blinks at 0.2 brightness, a ±0.06 brightness spread and ±10%
        // timing.
        FlashLights(0.5f, 0.2f, 0.06f, 0.1f);
    }

    /**
     * Lights flash briefly randomly so indexes are not sorted. Use this when the light is briefly flashed
     * maybe half a second or less.
     *
     * Good: blinkDuration = 0.3.f, brightness = 1f, randomizeBrightnessPerLight = 0.1f, randomizeTiming = 0.1f
     *
     * Good for high intensity events: blinkDuration = 0.3.f, brightness = 1f,
     * randomizeBrightnessPerLight = 0.1f, randomizeTiming = 0.1f
     *
     * Good for low intensity or shield: blinkDuration = 0.5.f, brightness = 0.6f,
     * randomizeBrightnessPerBulb = 0.07f, randomizeTiming = 0.25f
     **/
    public void FlashLights(float blinkDuration = 0.3f, float brightness = 1f, float randomizeBrightnessPerBulb = 0.1f,
        float randomizeTiming = 0.1f)
    {
        if (!Main.UIFeedbackManager.marqueeLights) return;

        for (int i = 0; i < lightBulbs.Length; i++)
        {
            // Each bulb draws its own brightness, clamped to 0–1. For example, 0.2 with a spread
            // of 0.06 lands between 0.14 and 0.26.
            float randomizedBrightness = Mathf.Clamp01(brightness + Random.Range(-randomizeBrightnessPerBulb, randomizeBrightnessPerBulb));
            if (debugPrints) Debug.Log("Flashing bulb " + i + " with brightness: " + randomizedBrightness);
            
            // A randomizeTiming of 0.1 scales blinkDuration by a factor between 0.9 and 1.1.
            float randomizedBlinkDuration = blinkDuration * Random.Range(1 - randomizeTiming, 1 + randomizeTiming);

            // Uses 7% of the time to rise and 90% to fall, so 0.5 s becomes 0.035 s up and 0.45 s
            // down. All bulbs start in this frame and differ only in length and brightness; no
            // sound is played.
            FlashBulb(i, randomizedBlinkDuration * 0.07f, randomizedBlinkDuration * 0.9f, randomizedBrightness);
        }
    }

    public void BlinkSkillCheckLightA()
    {
        if (!Main.UIFeedbackManager.marqueeLights) return;
        // Rises for 0.05 s to full active colour, holds for 0.2 s, then fades for 0.8 s to the
        // skill-check rest colour.
        FlashBulb(lightBulbSkillCheckA, 0.05f, 0.8f, originalBulbColorSkillcheck, 0.2f, 1f);
    }

    public void BlinkSkillCheckLightB()
    {
        if (!Main.UIFeedbackManager.marqueeLights) return;
        FlashBulb(lightBulbSkillCheckB, 0.05f, 0.8f, originalBulbColorSkillcheck, 0.2f, 1f);
    }

    public void BlinkSkillCheckLightC()
    {
        if (!Main.UIFeedbackManager.marqueeLights) return;
        FlashBulb(lightBulbSkillCheckC, 0.05f, 0.8f, originalBulbColorSkillcheck, 0.2f, 1f);
    }

    private IEnumerator RunMarqueeLightsCircleCoroutine(
        float interval,
        bool useOneShotSounds = false,
        bool reverseDirection = false,
        float blinkDuration = 0.3f
    )
    {
        PlaySound(useOneShotSounds);
        // Captured right after PlaySound, so the check at the end can tell whether a later round
        // has replaced the loop since.
        EventInstance roundLoopSound = loopSound;

        if (reverseDirection)
        {
            for (int i = lightBulbs.Length - 1; i >= 0; i--)
            {
                // Splits blinkDuration evenly between rise and fall, at full brightness.
                FlashBulb(i, blinkDuration);
                // Waits in unscaled time, like the tweens' SetUpdate(true), so sweeps keep running
                // when Time.timeScale is 0. An interval of 0 or less lights the whole ring in one
                // frame.
                if (interval > 0)
                    yield return new WaitForSecondsRealtime(interval);
            }
        }
        else
        {
            for (int i = 0; i < lightBulbs.Length; i++)
            {
                FlashBulb(i, blinkDuration);
                if (interval > 0)
                    yield return new WaitForSecondsRealtime(interval);
            }
        }

        // With a looping sound, this stops the loop only while it is still this round's own. An
        // overlapping round that started later replaced it and stops its own when it finishes.
        if (loopSound.Equals(roundLoopSound)) StopSound(useOneShotSounds);
    }

    private IEnumerator RunMarqueeLightsArcCoroutine(
        float interval,
        bool useOneShotSounds = false,
        float blinkDuration = 0.3f,
        float brightness = 1f,
        float randomizeBrightnessPerBulb = 0.1f
    )
    {
        PlaySound(useOneShotSounds);
        EventInstance roundLoopSound = loopSound;

        // Lights spread outward from the centre. With 6 bulbs, mid is 3, and with 5 bulbs, mid is
        // 2.
        int mid = lightBulbs.Length / 2;
        bool isEven = lightBulbs.Length % 2 == 0;

        for (int offset = 0; offset <= mid; offset++)
        {
            // Drawn once per step, so both bulbs of a pair share one brightness.
            float randomizedBrightness = Mathf.Clamp01(brightness + Random.Range(-randomizeBrightnessPerBulb, randomizeBrightnessPerBulb));
            
            if (isEven)
            {
                // Even count, 6 bulbs: the steps light (2,3), (1,4), (0,5), then (-1,6). Both
                // indexes in that last step are skipped by the range check, so the step only
                // waits.
                FlashBulb(mid - offset - 1, blinkDuration, randomizedBrightness);
                FlashBulb(mid + offset, blinkDuration, randomizedBrightness);
            }
            else
            {
                // Odd count, 5 bulbs: the steps light 2 alone, then (1,3) and (0,4).
                if (offset == 0)
                {
                    FlashBulb(mid, blinkDuration, randomizedBrightness);
                }
                else
                {
                    FlashBulb(mid - offset, blinkDuration, randomizedBrightness);
                    FlashBulb(mid + offset, blinkDuration, randomizedBrightness);
                }
            }

            if (interval > 0)
                yield return new WaitForSecondsRealtime(interval);
        }

        if (loopSound.Equals(roundLoopSound)) StopSound(useOneShotSounds);
    }

    private void PlaySound(bool useOneShotSounds)
    {
        if (!useOneShotSounds)
        {
            // Stops the previous loop before replacing the handle, so only one loop instance is
            // held. The earlier round then sees that loopSound changed and does not stop the new
            // one.
            if (loopSound.isValid()) Main.AudioManager.StopLoopingSound(loopSound, this);
            loopSound = Main.AudioManager.PlayLoopingSound(Main.AudioManager.lightBulbBlinkLoop, this, 1f);
        }
        else
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.lightBulbBlinkOneShot, this, 0f);
        }
    }

    private void StopSound(bool useOneShotSounds)
    {
        // One-shot events end by themselves, so only the loop needs stopping.
        if (!useOneShotSounds)
        {
            Main.AudioManager.StopLoopingSound(loopSound, this);
        }
    }

    private void FlashBulb(int index, float blinkDuration, float brightness = 1f)
    {
        // For example, 0.3 s becomes 0.15 s up and 0.15 s down.
        FlashBulb(index, blinkDuration / 2, blinkDuration / 2, brightness);
    }

    private void FlashBulb(int index, float blinkUpDuration, float blinkDownDuration, float brightness = 1f)
    {
        // Out-of-range indexes are ignored silently; the even arc's last step relies on this.
        if (index < 0 || index >= lightBulbs.Length) return;

        FlashBulb(lightBulbs[index], blinkUpDuration, blinkDownDuration, originalBulbColor, 0f, brightness);
    }

    private void FlashBulb(SpriteRenderer bulb, float blinkUpDuration, float blinkDownDuration, Color originalColor,
        float pause = 0f, float brightness = 1f)
    {
        // Kills tweens that target this bulb: the previous sequence, set by SetTarget, and its
        // DOColor tweens. Their OnKill callbacks reset the colour, and the assignment below makes
        // a retriggered flash start from rest.
        DOTween.Kill(bulb);
        bulb.color = originalColor;

        // Color.Lerp clamps brightness to 0–1, so a brightness of 0.2 moves a fifth of the way
        // from originalColor toward lightActiveColor.
        Sequence blinkSequence = DOTween.Sequence();
        
        // Blend between original and active based on brightness
        Color targetColor = Color.Lerp(originalColor, lightActiveColor, brightness);
        if (debugPrints) Debug.Log("Flashing bulb actually. Colors: " + originalColor + " to " + targetColor + " with brightness: " + brightness);

        // The InExpo rise stays low until near its end, and InSine eases the fall. With OnKill on
        // the sequence and on both tweens, the bulb returns to originalColor whether the flash
        // completes or is cut short. SetUpdate(true) runs the flash on unscaled time.
        blinkSequence
            .Append(
                bulb.DOColor(targetColor, blinkUpDuration)
                    .SetEase(Ease.InExpo)
                    .OnKill(() => { bulb.color = originalColor; })
            )
            .AppendInterval(pause)
            .Append(
                bulb.DOColor(originalColor, blinkDownDuration)
                    .SetEase(Ease.InSine)
                    .OnKill(() => { bulb.color = originalColor; })
            )
            .OnKill(() => { bulb.color = originalColor; })
            .SetTarget(bulb)
            .SetUpdate(true);
    }
}
