/*
 * Drives the settings screen: it fills the quality and language dropdowns, binds the controls to
 * setters on Main.SettingsManager, and copies the stored settings back into the controls each time
 * the screen is shown. Both dropdowns get their options inside RegisterCallbacks, so that must run
 * before the screen is used. Edits reach the settings manager as the player makes them, and OnHide
 * saves them when the screen closes. Four tab toggles switch between four content panels, hiding
 * the inactive ones through their CanvasGroups rather than deactivating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Febucci.UI;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class SettingsMenuUGUI : UIMenuScreenUGUI
{
    [SerializeField] private ToggleGroup tabsToggleGroup;
    [SerializeField] private Toggle tabButtonGame;
    [SerializeField] private Toggle tabButtonVideo;
    [SerializeField] private Toggle tabButtonAudio;
    [SerializeField] private Toggle tabButtonDebug;

    [SerializeField] private CanvasGroup tabContentGame;
    [SerializeField] private CanvasGroup tabContentVideo;
    [SerializeField] private CanvasGroup tabContentAudio;
    [SerializeField] private CanvasGroup tabContentDebug;

    [SerializeField] private Button buttonDeleteProgress;
    [SerializeField] private Button buttonResetSettings;
    [SerializeField] private Toggle toggleShowTutorialsAgain;
    
    [SerializeField] private Button[] backButtons;
    [SerializeField] private TMP_Dropdown qualityDropdown;
    [SerializeField] private TMP_Dropdown languageDropdown;
    
    [SerializeField] private Slider sliderVolumeMusic;
    [SerializeField] private Slider sliderVolumeAmbience;
    [SerializeField] private Slider sliderVolumeSFX;

    [SerializeField] private Slider sliderScreenshake;

    [SerializeField] private Toggle toggleCameraMotion;
    
    [SerializeField] private Button buttonOpenLogLocation;
    
    /// <summary>
    /// Inspector-editable entry naming a locale code and whether that locale may appear in the
    /// language dropdown.
    /// </summary>
    [Serializable]
    private class LanguageSetting
    {
        public string code;
        public bool include = true;
    }

    /// <summary>
    /// Filter for PopulateLanguageDropdown: a locale is listed only if its code matches an entry
    /// here with include set, codes absent from this list are left out, and the order of this list
    /// does not affect dropdown order.
    /// </summary>
    [SerializeField] private List<LanguageSetting> languagesToInclude = new List<LanguageSetting>
    {
        new LanguageSetting { code = "en", include = true },
        new LanguageSetting { code = "de", include = true },
        new LanguageSetting { code = "fr", include = true },
        new LanguageSetting { code = "it", include = true },
        new LanguageSetting { code = "es", include = true },
        new LanguageSetting { code = "pt", include = true },
        new LanguageSetting { code = "ru", include = true },
        new LanguageSetting { code = "zh", include = true },
        new LanguageSetting { code = "ja", include = true },
        new LanguageSetting { code = "ko", include = true },
    };

    
    
    /// <summary>
    /// Both dropdowns are filled here, before their listeners are attached.
    /// </summary>
    public override void RegisterCallbacks()
    {
        foreach (var button in backButtons)
        {
            button.onClick.AddListener(() =>
            {
                Main.UIManager.CloseCurrentUIScreen();
            });
        }

        buttonDeleteProgress.onClick.AddListener(() =>
        {
            Main.SettingsManager.ShowSafetyDialogueResetProgress();
        });
        
        // Resets the settings, plays a click, then reruns OnShow and the UI refresh so the
        // controls show the default values.
        buttonResetSettings.onClick.AddListener(() =>
        {
            Main.SettingsManager.ResetSettings();
            Main.AudioManager.PlayEvent(Main.AudioManager.uiClickBig, this);
            OnShow();
            ApplySettingsToUI();
        });

        toggleShowTutorialsAgain.onValueChanged.AddListener((bool isOn) =>
        {
            Main.SettingsManager.SetShowTutorialsAgain(isOn);
        });

        PopulateQualityDropdown();
        PopulateLanguageDropdown();
        
        // The dropdown index goes straight to SetQualityLevel, and ApplySettingsToUI sets the
        // index from QualitySettings.GetQualityLevel, so option position must equal the Unity
        // quality level (High at 0, Low at 2).
        qualityDropdown.onValueChanged.AddListener(Main.SettingsManager.SetQualityLevel);
        sliderVolumeMusic.onValueChanged.AddListener(Main.SettingsManager.SetVolumeMusic);
        sliderVolumeSFX.onValueChanged.AddListener(Main.SettingsManager.SetVolumeSFX);
        sliderVolumeAmbience.onValueChanged.AddListener(Main.SettingsManager.SetVolumeAmbience);
        // Language goes through SetLanguageFromDropdown because the index must first be turned
        // into a native name.
        languageDropdown.onValueChanged.AddListener(SetLanguageFromDropdown);
        sliderScreenshake.onValueChanged.AddListener(Main.SettingsManager.SetScreenshakeIntensity);
        toggleCameraMotion.onValueChanged.AddListener(Main.SettingsManager.SetCameraMotion);
        
        buttonOpenLogLocation.onClick.AddListener(() =>
        {
            OpenLogLocation.OpenPlayerLogLocation();
        });
        
        // Each tab handler ignores isOn false, so turning a tab off never changes the visible
        // panel; only switching one on does.
        tabButtonGame.onValueChanged.AddListener(delegate(bool isOn)
        {
            if(isOn) ShowTabContent(tabContentGame);
        });
        tabButtonVideo.onValueChanged.AddListener(delegate(bool isOn)
        {
            if(isOn) ShowTabContent(tabContentVideo);
        });
        tabButtonAudio.onValueChanged.AddListener(delegate(bool isOn)
        {
            if(isOn) ShowTabContent(tabContentAudio);
        });
        tabButtonDebug.onValueChanged.AddListener(delegate(bool isOn)
        {
            if(isOn) ShowTabContent(tabContentDebug);
        });
        
    }

    /// <summary>
    /// Labels are localized at the moment of filling, so they stay in whatever language is active
    /// when this runs.
    /// </summary>
    public void PopulateQualityDropdown()
    {
        qualityDropdown.ClearOptions();
        List<string> qualityOptions = new List<string>()
        {
            Main.LocalizationManager.qualityLevelHigh.GetLocalizedString(),
            Main.LocalizationManager.qualityLevelMedium.GetLocalizedString(),
            Main.LocalizationManager.qualityLevelLow.GetLocalizedString(),
        };
        qualityDropdown.AddOptions(qualityOptions);
    }

    private void PopulateLanguageDropdown()
    {
        languageDropdown.ClearOptions();
        List<Locale> availableLocales = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales;
        List<string> languageOptions = new List<string>();

        foreach (Locale locale in availableLocales)
        {
            // Check if the language should be included based on our filter
            if (languagesToInclude.Any(lang => lang.code == locale.Identifier.Code && lang.include))
            {
                // Entries are stored as the locale's native name, e.g. German appears as
                // "Deutsch"; SetLanguageFromDropdown and SetLanguageSelectorToCurrentLocale both
                // match on this text, so it is the only link back to the locale.
                languageOptions.Add(locale.Identifier.CultureInfo.NativeName);
            }
        }

        languageDropdown.AddOptions(languageOptions);
    }

    public void SetLanguageFromDropdown(int index)
    {
        // Rejects an index outside the option list, such as -1 or Count, logging an error and
        // leaving the language unchanged.
        if (index < 0 || index >= languageDropdown.options.Count)
        {
            Debug.LogError($"Invalid language dropdown index: {index}");
            return;
        }

        string nativeName = languageDropdown.options[index].text;
        
        Main.SettingsManager.SetLanguageByNativeName(nativeName);

        Debug.Log("Selected language: " + nativeName);
    }
    
    /// <summary>
    /// Selects the entry whose text equals the current locale's native name without firing
    /// SetLanguageFromDropdown; if none matches, such as a filtered-out locale, the dropdown keeps
    /// its previous value.
    /// </summary>
    public void SetLanguageSelectorToCurrentLocale()
    {
        string nativeName = UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.CultureInfo.NativeName;
        for(int i=0; i < languageDropdown.options.Count; i++)
        {
            if(languageDropdown.options[i].text == nativeName)
            {
                languageDropdown.SetValueWithoutNotify(i);
                return;
            }
        }
    }
    
    /// <summary>
    /// Turns the tutorials option off silently so the toggle's listener does not fire, writes the
    /// flag directly and saves at once instead of waiting for OnHide.
    /// </summary>
    public void SetTutorialsShown()
    {
        toggleShowTutorialsAgain.SetIsOnWithoutNotify(false);
        Main.SettingsManager.Settings.showTutorialsAgain = false;
        Main.SettingsManager.SaveSettings();
    }

    
    
    public override void OnShow()
    {
        base.OnShow();
        ApplySettingsToUI();
    }

    private void ApplySettingsToUI()
    {
        // In uGUI, assigning value or isOn notifies listeners when the value changes, so the
        // quality, volume, screenshake and camera setters may run here; the language and tutorial
        // controls use WithoutNotify calls instead.
        qualityDropdown.value = UnityEngine.QualitySettings.GetQualityLevel();
        qualityDropdown.RefreshShownValue();

        SetLanguageSelectorToCurrentLocale();
        languageDropdown.RefreshShownValue();

        // Volumes are stored in decibels and converted to slider positions here.
        sliderVolumeMusic.value = Main.SettingsManager.VolumeDecibelToSlider(Main.SettingsManager.Settings.volumeMusic);
        sliderVolumeSFX.value = Main.SettingsManager.VolumeDecibelToSlider(Main.SettingsManager.Settings.volumeSFX);
        sliderVolumeAmbience.value = Main.SettingsManager.VolumeDecibelToSlider(Main.SettingsManager.Settings.volumeAmbience);

        sliderScreenshake.value = Main.SettingsManager.Settings.screenshakeIntensity;
        toggleCameraMotion.isOn = Main.SettingsManager.Settings.cameraMotion;

        toggleShowTutorialsAgain.SetIsOnWithoutNotify(Main.SettingsManager.Settings.showTutorialsAgain);
    }

    /// <summary>
    /// Saving on hide persists the edits made while the screen was open.
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();
        Main.SettingsManager.SaveSettings();
    }
    
    /// <summary>
    /// Hides the other three panels with alpha 0, no interaction and no raycast blocking, leaving
    /// their GameObjects active; a group that is none of the four hides all of them.
    /// </summary>
    private void ShowTabContent(CanvasGroup tabContent)
    {
        tabContentGame.alpha = tabContent == tabContentGame ? 1 : 0;
        tabContentVideo.alpha = tabContent == tabContentVideo ? 1 : 0;
        tabContentAudio.alpha = tabContent == tabContentAudio ? 1 : 0;
        tabContentDebug.alpha = tabContent == tabContentDebug ? 1 : 0;
        
        tabContentGame.interactable = tabContent == tabContentGame;
        tabContentVideo.interactable = tabContent == tabContentVideo;
        tabContentAudio.interactable = tabContent == tabContentAudio;
        tabContentDebug.interactable = tabContent == tabContentDebug;
        
        tabContentGame.blocksRaycasts = tabContent == tabContentGame;
        tabContentVideo.blocksRaycasts = tabContent == tabContentVideo;
        tabContentAudio.blocksRaycasts = tabContent == tabContentAudio;
        tabContentDebug.blocksRaycasts = tabContent == tabContentDebug;
    }
}
