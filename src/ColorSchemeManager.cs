/*
 * Switches the scene between four colour schemes using three post-processing volumes: yellow is
 * the base look with every volume at zero weight, and blue, red and green each fade one volume to
 * full weight. BlendTo replaces any running blend with a coroutine that fades all volumes out and
 * applies the target's material and title-card colours unless the switch is a UI transition. It
 * then fades the target's volume in. A game reset blends back to yellow, and a small extension
 * method makes a volume's weight tweenable with DOTween.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

public class ColorSchemeManager : MonoBehaviour
{
    public enum ColorScheme
    {
        Yellow,
        Blue,
        Red,
        Green,
    }
    
    public float BlendTimeDefault => blendTime;
    public float BlendTimeUI => blendTimeToUI;
    
    /// <summary>
    /// Title-card colours from the last non-UI blend; they keep their default values until the
    /// first such blend.
    /// </summary>
    public Color TitleCardColorCurrentGraphics { get; private set; }
    public Color TitleCardColorCurrentText { get; private set; }
    
    public ColorScheme CurrentColorScheme
    {
        get
        {
            return currentColorScheme;
        }
        set
        {
            currentColorScheme = value;
            
            if (debugPrints)
            {
                Debug.Log($"Current Color Scheme changed to {currentColorScheme}");
            }
        }
    }

    /// <summary>
    /// Each volume carries one non-yellow look; FormerlySerializedAs lets data saved under the
    /// listed names load into these fields.
    /// </summary>
    [FormerlySerializedAs("colorSchemeAVolume")]
    [SerializeField]
    private Volume colorSchemeVolumeBlue;
    [FormerlySerializedAs("colorSchemeBVolume")]
    [SerializeField]
    private Volume colorSchemeVolumeRed;
    [FormerlySerializedAs("colorSchemeCVolume")]
    [SerializeField]
    private Volume colorSchemeVolumeGreen;

    [SerializeField]
    [ColorUsage(true, true)]
    private Color mainColorYellow;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardYellowGraphics;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardYellowText;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color gradientColorYellow;
    
    [SerializeField]
    [ColorUsage(true, true)]
    private Color mainColorBlue;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardBlueGraphics;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardBlueText;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color gradientColorBlue;
    
    [SerializeField]
    [ColorUsage(true, true)]
    private Color mainColorRed;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardRedGraphics;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardRedText;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color gradientColorRed;
    
    [SerializeField]
    [ColorUsage(true, true)]
    private Color mainColorGreen;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardGreenGraphics;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color titleCardGreenText;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color gradientColorGreen;
    
    /// <summary>
    /// Material whose vegetation and gradient colours are set per scheme on non-UI blends.
    /// </summary>
    [SerializeField]
    private Material encounterMaterial;
    
    [SerializeField] 
    private float blendTime = 3f;
    [SerializeField] 
    private float blendTimeToUI = 3f;
    
    [SerializeField] 
    private bool debugPrints = false;

    private ColorScheme currentColorScheme;
    
    /// <summary>
    /// Running weight tween per volume, killed before a new fade starts so two tweens never drive
    /// one weight.
    /// </summary>
    private Tween tweenBlue;
    private Tween tweenRed;
    private Tween tweenGreen;
    
    /// <summary>
    /// Handle of the running blend; BlendTo stops it so a pending fade-in from an earlier blend
    /// cannot start after a newer one.
    /// </summary>
    private Coroutine blendDelayedCoroutine;

    /// <summary>
    /// caller is used only for the debug log line.
    /// </summary>
    public void BlendTo(ColorScheme targetColorScheme, float tweenDuration, MonoBehaviour caller, bool isUITransition = false)
    {
        if (debugPrints)
        {
            Debug.Log($"Blending to Color Scheme {targetColorScheme} ({tweenDuration}s) from {caller.gameObject.name} {(isUITransition ? "(UI Transition)" : "")}");
        }
        
        if (blendDelayedCoroutine != null)
        {
            StopCoroutine(blendDelayedCoroutine);
        }
        blendDelayedCoroutine = StartCoroutine(TweenToColorScheme(targetColorScheme, tweenDuration, isUITransition));
    }
    
    // Blends the tint to the new color scheme, but only after the active one has been faded to zero.
    private IEnumerator TweenToColorScheme(ColorScheme targetColorScheme, float tweenDuration, bool isUITransition = false)
    {
        // True while any non-yellow look is still partly visible.
        bool colorSchemeNotZero =
            colorSchemeVolumeBlue.weight != 0 ||
            colorSchemeVolumeRed.weight != 0 ||
            colorSchemeVolumeGreen.weight != 0;
        
        // The duration drops to 70% unless the target is yellow and every volume is already at
        // zero. With 3 s, blending to red fades out for 2.1 s, waits 2.1 s and fades in for 2.1 s,
        // 4.2 s in all.
        if (targetColorScheme != ColorScheme.Yellow || colorSchemeNotZero)
        {
            tweenDuration *= 0.7f;
        }
        
        // All three volumes fade out, including the target's own, so the new look always rises
        // from zero weight.
        tweenRed?.Kill();
        tweenRed = colorSchemeVolumeRed.DOFadeWeight(0, tweenDuration).SetUpdate(true);
        tweenGreen?.Kill();
        tweenGreen = colorSchemeVolumeGreen.DOFadeWeight(0, tweenDuration).SetUpdate(true);
        tweenBlue?.Kill();
        tweenBlue = colorSchemeVolumeBlue.DOFadeWeight(0, tweenDuration).SetUpdate(true);

        // UI transitions fade the volumes but leave the material, the title-card colours and
        // CurrentColorScheme unchanged.
        if (!isUITransition)
        {
            switch (targetColorScheme)
            {
                case ColorScheme.Yellow:
                    encounterMaterial.SetColor("_VegetationColor", mainColorYellow);
                    encounterMaterial.SetColor("_GradientColor", gradientColorYellow);
                    TitleCardColorCurrentGraphics = titleCardYellowGraphics;
                    TitleCardColorCurrentText = titleCardYellowText;
                    CurrentColorScheme = ColorScheme.Yellow;
                    break;
                case ColorScheme.Blue:
                    encounterMaterial.SetColor("_VegetationColor", mainColorBlue);
                    encounterMaterial.SetColor("_GradientColor", gradientColorBlue);
                    TitleCardColorCurrentGraphics = titleCardBlueGraphics;
                    TitleCardColorCurrentText = titleCardBlueText;
                    CurrentColorScheme = ColorScheme.Blue;
                    break;
                case ColorScheme.Red:
                    encounterMaterial.SetColor("_VegetationColor", mainColorRed);
                    encounterMaterial.SetColor("_GradientColor", gradientColorRed);
                    TitleCardColorCurrentGraphics = titleCardRedGraphics;
                    TitleCardColorCurrentText = titleCardRedText;
                    CurrentColorScheme = ColorScheme.Red;
                    break;
                case ColorScheme.Green:
                    encounterMaterial.SetColor("_VegetationColor", mainColorGreen);
                    encounterMaterial.SetColor("_GradientColor", gradientColorGreen);
                    TitleCardColorCurrentGraphics = titleCardGreenGraphics;
                    TitleCardColorCurrentText = titleCardGreenText;
                    CurrentColorScheme = ColorScheme.Green;
                    break;
            }
        }
        
        // Yellow has no volume of its own, so fading everything out is the whole blend.
        if (targetColorScheme == ColorScheme.Yellow)
        {
            yield break;
        }
        
        // The real-time wait matches the fade-out, so the fade-in starts from zero weight even at
        // a time scale of zero.
        yield return new WaitForSecondsRealtime(tweenDuration);

        switch (targetColorScheme)
        {
            case ColorScheme.Blue:
                tweenBlue = colorSchemeVolumeBlue.DOFadeWeight(1, tweenDuration).SetUpdate(true);
                break;
            case ColorScheme.Red:
                tweenRed = colorSchemeVolumeRed.DOFadeWeight(1, tweenDuration).SetUpdate(true);
                break;
            case ColorScheme.Green:
                tweenGreen = colorSchemeVolumeGreen.DOFadeWeight(1, tweenDuration).SetUpdate(true);
                break;
        }
    }
    
    /// <summary>
    /// Subscribes only if the game manager exists when this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (Main.GameManager != null)
        {
            Main.GameManager.OnResetGameEnter += HandleResetGameEnter;
        }
    }
    
    private void OnDisable()
    {
        if (Main.GameManager != null)
        {
            Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
        }
    }
    
    private void HandleResetGameEnter()
    {
        BlendTo(ColorScheme.Yellow, blendTime, this);
    }
}

public static class VolumeDOTweenExtensions
{
    /// <summary>
    /// Wraps DOTween.To around a getter and setter on Volume.weight and ignores the time scale, so
    /// fades run while the game is paused.
    /// </summary>
    public static Tweener DOFadeWeight(this Volume volume, float endValue, float duration)
    {
        return DOTween.To(
            () => volume.weight,
            (x) => volume.weight = x,
            endValue,
            duration).SetUpdate(true);
    }
}
