/*
 * Holds the player's settings as a serializable object, with defaults set in the constructor.
 * Initialize replaces the language with one matched from the operating system and the resolution
 * with the largest one the screen reports. SerializableResolution mirrors Unity's Resolution with
 * plain fields, and implicit conversions in both directions let either type be assigned to the
 * other.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;

[System.Serializable]
public class Settings
{
    public SerializableResolution resolution;

    public bool fullscreen;

    public int targetFrameRate;

    public float volumeMusic;

    public float volumeSFX;

    public float volumeAmbience;

    public string language;

    public int qualityLevel;

    public bool cameraMotion;

    public float screenshakeIntensity;

    public int targetFPS;

    public bool showTutorialsAgain;

    public Settings()
    {
        // Goes through the implicit conversion from Resolution, so width, height and refresh rate
        // are all zero until Initialize runs.
        resolution = new Resolution();
        fullscreen = true;
        targetFrameRate = 60;
        volumeMusic = 0.7f;
        volumeSFX = 0.7f;
        volumeAmbience = 0.7f;
        language = "en";
        qualityLevel = 0;
        cameraMotion = true;
        screenshakeIntensity = 1f;
        targetFPS = 60;
        showTutorialsAgain = false;
    }

    public void Initialize()
    {
        // Set system language
        language = GetSystemLocale();

        // Determine highest system resolution
        Resolution highestResolution = new Resolution();
        foreach (Resolution res in Screen.resolutions)
        {
            Debug.Log($"Found resolution: {res.width} x {res.height}");
            // A candidate wins when either dimension is larger than the current pick. For example,
            // after 1920x1080, the candidate 1280x1440 is taken because of its height.
            if (res.width > highestResolution.width || res.height > highestResolution.height)
            {
                highestResolution = res;
            }
        }
        Debug.Log($"Max res found: {highestResolution}");

        // If the screen reports no resolutions, this stays all zeros.
        resolution = highestResolution;
    }

    //Language
    private string GetSystemLocale()
    {
        // Get the system language as a SystemLanguage enum
        SystemLanguage systemLanguage = Application.systemLanguage;

        // Check if the system language is not SystemLanguage.Unknown
        if (systemLanguage != SystemLanguage.Unknown)
        {
            // Map the system language to a LocaleIdentifier
            var locale = LocalizationSettings.AvailableLocales.GetLocale(systemLanguage);

            // If the system language is supported, return the locale code
            if (locale)
            {
                // Returns the project's locale code, which may differ in form from the system
                // language name.
                return locale.Identifier.Code;
            }
            else
            {
                // Fallback: Use the current UI culture
                var cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;
                locale = LocalizationSettings.AvailableLocales.GetLocale(cultureInfo);
                // English is the last fallback and is returned even if the project has no English
                // locale.
                return locale ? locale.Identifier.Code : "en";
            }
        }
        else
        {
            // If the system language is unknown, return a default locale (e.g., English)
            return "en";
        }
    }
}

[System.Serializable]
public class SerializableResolution
{
    public int width;
    public int height;
    public uint refreshRateNumerator;
    public uint refreshRateDenominator;

    public SerializableResolution(int width, int height, uint refreshRateNumerator, uint refreshRateDenominator)
    {
        this.width = width;
        this.height = height;
        this.refreshRateNumerator = refreshRateNumerator;
        this.refreshRateDenominator = refreshRateDenominator;
    }

    /// <summary>
    /// Rebuilds refreshRateRatio from the stored numerator and denominator. For example, 60000/1001
    /// gives about 59.94 Hz.
    /// </summary>
    public static implicit operator Resolution(SerializableResolution serializableResolution)
    {
        return new Resolution
        {
            width = serializableResolution.width,
            height = serializableResolution.height,
            refreshRateRatio = new RefreshRate
            {
                numerator = serializableResolution.refreshRateNumerator,
                denominator = serializableResolution.refreshRateDenominator
            }
        };
    }

    /// <summary>
    /// Lets a Resolution be assigned straight to a SerializableResolution field, as the constructor
    /// and Initialize do.
    /// </summary>
    public static implicit operator SerializableResolution(Resolution resolution)
    {
        return new SerializableResolution(
            resolution.width,
            resolution.height,
            resolution.refreshRateRatio.numerator,
            resolution.refreshRateRatio.denominator
        );
    }
}
