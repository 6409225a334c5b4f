/*
 * Owns the live Settings object. At Start it loads the settings, falling back to fresh defaults
 * initialized from the system. It then applies the stored values to quality, audio, localization,
 * camera noise and frame rate, and scales post-processing bloom and lens flare to the screen
 * height. Most setters write into the settings and save at once through the save game manager. It
 * also offers locale lookup by index or native name, and a confirmation dialogue that wipes
 * progress.
 */
using DG.Tweening;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class SettingsManager : MonoBehaviour
{
    private Settings settings;
    public Settings Settings => settings;

    [SerializeField]
    private Volume postFXVolume;

    [SerializeField]
    private Vector2 minMaxBloom = new Vector2(0.7f, 1.5f);

    [SerializeField]
    private float bloomMultiplier = 1f;

    [SerializeField]
    private Vector2 minMaxLenseFlare = new Vector2(0.7f, 1.5f);

    [SerializeField]
    private bool debugPrints;
    [SerializeField]
    private CinemachineBasicMultiChannelPerlin camMotionComponent;
    public SettingsMenuUGUI settingsMenuUGUI;

    private Tween camMotionTween;

    private void Start()
    {
        // Must run first, because ApplyAllSettings reads the settings field, which is null until
        // this assigns it.
        LoadSettings();

        ApplyAllSettings();

        // Runs only once, at start, so a later resolution change does not rescale bloom.
        SetBloomIntensityByResolution();
    }

    #region Save & Load
    private void LoadSettings()
    {
        // Attempt to load settings from the manager
        Settings loadedSettings = Main.SaveGameManager.LoadSettings();

        // Check if loading was successful
        if (loadedSettings != null)
        {
            settings = loadedSettings;
        }
        else
        {
            // Settings not found or error occurred, create a new one with default values
            if (debugPrints)
            {
                Debug.Log("No settings found, creating new settings with default values.");
            }
            settings = new Settings();
            // Overwrites the constructor's language and resolution with values read from the
            // system.
            settings.Initialize();
        }

        // Ensure settings are saved after loading
        SaveSettings();
    }

    public void SaveSettings()
    {
        // Save settings using the manager
        Main.SaveGameManager.SaveSettings(settings);
    }
    #endregion

    public void ResetSettings()
    {
        // Create a new settings object with default values
        settings = new Settings();

        // ResetSettings does not save itself, but the setters called by ApplyAllSettings save.
        settings.Initialize();

        // Apply the newly created default settings
        ApplyAllSettings();
    }

    public void SetVolumeMusic(float volume)
    {
        // The converted value is what gets stored, so ApplyAllSettings feeds stored values back
        // through the same conversion.
        volume = VolumeSliderToDecibel(volume);
        settings.volumeMusic = volume;

        if (debugPrints)
        {
            Debug.Log($"Volume Music set to = {volume}");
        }

        Main.AudioManager.SetMusicVolume(volume);

        SaveSettings();
    }

    public void SetVolumeSFX(float volume)
    {
        volume = VolumeSliderToDecibel(volume);
        settings.volumeSFX = volume;

        if (debugPrints)
        {
            Debug.Log($"Volume SFX set to = {volume}");
        }

        Main.AudioManager.SetSFXVolume(volume);

        SaveSettings();
    }

    public void SetVolumeAmbience(float volume)
    {
        volume = VolumeSliderToDecibel(volume);
        settings.volumeAmbience = volume;

        if (debugPrints)
        {
            Debug.Log($"Volume Ambience set to = {volume}");
        }

        Main.AudioManager.SetAmbienceVolume(volume);

        SaveSettings();
    }

    //Quality Settings
    public void SetQualityLevel(int index)
    {
        settings.qualityLevel = index;

        // The second argument also applies expensive changes such as anti-aliasing.
        QualitySettings.SetQualityLevel(index, true);

        SaveSettings();
    }

    /// <summary>
    /// Reapplies quality, the three volumes, language, camera motion and frame rate; screen shake
    /// is read from the settings where it is used. Each setter saves again.
    /// </summary>
    private void ApplyAllSettings()
    {
        SetQualityLevel(settings.qualityLevel);
        SetVolumeMusic(settings.volumeMusic);
        SetVolumeSFX(settings.volumeSFX);
        SetVolumeAmbience(settings.volumeAmbience);
        SetLanguage(settings.language);
        SetCameraMotion(settings.cameraMotion);
        SetTargetFPS(settings.targetFPS);
    }

    public void SetShowTutorialsAgain(bool showTutorialsAgain)
    {
        // Mirrors the flag into the save game's tutorial state: on clears tutorial progress, off
        // marks all tutorials as seen.
        if (showTutorialsAgain)
        {
            Main.SaveGameManager.ResetTutorialProgress();
        }
        else
        {
            Main.SaveGameManager.MarkTutorialsAsSeen();
        }

        settings.showTutorialsAgain = showTutorialsAgain;
        SaveSettings();
    }

    public void SetTargetFPS(int fps)
    {
        // Neither writes settings.targetFPS nor saves. ApplyAllSettings passes the stored value
        // in.
        Application.targetFrameRate = fps;
    }

    public void SetLanguageByNativeName(string nativeName)
    {
        // Compares each locale's native culture name. The first exact match wins, and no match
        // logs an error without changing anything.
        var selectedLocale = LocalizationSettings.AvailableLocales.Locales.FirstOrDefault(l => l.Identifier.CultureInfo.NativeName == nativeName);
        if (selectedLocale == null)
        {
            Debug.LogError("Invalid locale native name: " + nativeName);
            return;
        }

        SetLanguage(selectedLocale.Identifier.Code);
    }

    public void SetLanguage(string languageCode)
    {
        if (debugPrints)
        {
            Debug.Log("Setting language to " + languageCode);
        }
        settings.language = languageCode;
        // The code is stored and saved whether or not the lookup finds a locale.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(languageCode);

        SaveSettings();
    }

    public void SetCameraMotion(bool cameraMotion)
    {
        if (debugPrints)
        {
            Debug.Log($"Setting camera motion to {cameraMotion}");
        }

        settings.cameraMotion = cameraMotion;

        // Stopping the running tween keeps rapid toggles from having two tweens drive the
        // amplitude at once.
        camMotionTween?.Kill();
        // Fades the Perlin noise amplitude to 0.4 or to 0 over one second. SetUpdate(true) uses
        // unscaled time, so the fade also runs at timeScale 0.
        camMotionTween = DOTween.To(() => camMotionComponent.AmplitudeGain, x => camMotionComponent.AmplitudeGain = x, cameraMotion ? 0.4f : 0f, 1f).SetUpdate(true).SetEase(Ease.InOutSine);

        SaveSettings();
    }

    public void SetScreenshakeIntensity(float intensity)
    {
        if (debugPrints)
        {
            Debug.Log($"Setting screenshake intensity to {intensity}");
        }
        settings.screenshakeIntensity = intensity;
        SaveSettings();
    }

    public void ShowSafetyDialogueResetProgress()
    {
        Main.UIManager.ShowSafetyDialogue(
            () =>
            {
                Main.GameManager.SwitchState(GameState.ResetGame, gameObject, false);
                Main.GameManager.SwitchState(GameState.NoGameSession, gameObject, false);
                Main.AudioManager.PlayEvent(Main.AudioManager.resetProgress, this, 0f);
                Main.SaveGameManager.ResetTutorialProgress();
                Main.SaveGameManager.ClearSavedGames();
            }
            , Main.LocalizationManager.safetyDialogueResetProgress.GetLocalizedString());
    }

    private void SetBloomIntensityByResolution()
    {
        float verticalRes = Screen.height;
        if (postFXVolume.profile.TryGet(out Bloom bloom))
        {
            // The base is whatever the profile holds when this runs.
            float defaultBloom = bloom.intensity.value;

            // Neutral at 1080 lines. Below that, the multiplier rises toward minMaxBloom.y and
            // reaches it at 540, since InverseLerp clamps. Above that, it falls toward
            // minMaxBloom.x at 2160. For example, at 720 lines InverseLerp gives 0.667 and Lerp(1,
            // 1.5, 0.667) gives 1.33. At 1440 lines the result is 0.9.
            float multiplier = verticalRes == 1080 ? 1f : // Neutral at 1080p
                verticalRes < 1080 ? Mathf.Lerp(1f, minMaxBloom.y, Mathf.InverseLerp(1080f, 540f, verticalRes)) :
                Mathf.Lerp(1f, minMaxBloom.x, Mathf.InverseLerp(1080f, 2160f, verticalRes));

            bloom.intensity.value = defaultBloom * multiplier * bloomMultiplier;

            // From 2100 lines up, the scaled value is discarded: intensity returns to the base and
            // bloom is computed at quarter resolution.
            if (verticalRes >= 2100) // 4k content
            {
                bloom.intensity.value = defaultBloom;
                bloom.downscale.value = BloomDownscaleMode.Quarter;
            }
        }
        // Same curve with its own bounds, still scaled by bloomMultiplier, and with no 4K
        // override.
        if (postFXVolume.profile.TryGet(out ScreenSpaceLensFlare screenSpaceLensFlare))
        {
            float defaultFlareIntensity = screenSpaceLensFlare.intensity.value;

            float multiplier = verticalRes == 1080 ? 1f :
                   verticalRes < 1080 ? Mathf.Lerp(1f, minMaxLenseFlare.y, Mathf.InverseLerp(1080f, 540f, verticalRes)) :
                   Mathf.Lerp(1f, minMaxLenseFlare.x, Mathf.InverseLerp(1080f, 2160f, verticalRes));

            screenSpaceLensFlare.intensity.value = defaultFlareIntensity * multiplier * bloomMultiplier;
        }
    }

    /// <summary>
    /// Identity conversion: the value stored and passed to the audio manager is the raw slider
    /// value.
    /// </summary>
    public float VolumeSliderToDecibel(float sliderValue)
    {
        return sliderValue;
    }

    public float VolumeDecibelToSlider(float decibel)
    {
        return decibel;
    }

    public int GetCurrentLocaleIndex()
    {
        var currentLocale = LocalizationSettings.SelectedLocale;
        var availableLocales = LocalizationSettings.AvailableLocales.Locales;

        for (int i = 0; i < availableLocales.Count; i++)
        {
            if (availableLocales[i] == currentLocale)
                return i;
        }
        // Also returns 0 when no locale is selected, so callers cannot tell that case from a match
        // at index 0.
        return 0; // Default to first locale if not found
    }

    public void SetLocaleByIndex(int index)
    {
        var availableLocales = LocalizationSettings.AvailableLocales.Locales;
        // Out-of-range indices are ignored. Unlike SetLanguage, this neither updates
        // settings.language nor saves.
        if (index >= 0 && index < availableLocales.Count)
        {
            LocalizationSettings.SelectedLocale = availableLocales[index];
        }
    }
}
