/*
 * Gives the rest of the game one static place to reach each scene-wide manager component, plus a
 * few world positions taken from two Inspector-assigned transforms. Each accessor checks a static
 * cache field with Unity's null test, which also treats destroyed objects as null, and only then
 * calls FindFirstObjectByType, storing whatever it returns. The first read after a scene load pays
 * for one scene search, and later reads return the cached reference. The accessors can be called
 * in any order. Each one returns null when no matching active component exists, and that miss is
 * searched for again on every call.
 */
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// Meant to sit on one object in the scene: the position properties reach its fields through
/// Instance. The manager accessors are static and search the scene themselves, so they work even
/// when no Main component exists.
/// </summary>
public class Main : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector; ScreenCenterPosition, EncounterSceneCentrePosition and
    /// WheelCenterPosition all read it through Instance, so leaving it unassigned breaks all three
    /// at once.
    /// </summary>
    public Transform screenCenter;
    /// <summary>
    /// Set in the Inspector and read only by PlayerHealthValuePosition.
    /// </summary>
    public Transform playerHealthAnchor;

    /// <summary>
    /// Static caches like these outlive the scene that filled them; once that scene's objects are
    /// destroyed, Unity's overloaded null check reports them as missing and the getters search the
    /// scene that is now loaded.
    /// </summary>
    static Main _instance;
    static SpinnerWheelManager _spinnerWheelManager;
    static EndlessModeManager _endlessModeManager;
    static AttackManager _attackManager;
    static MultiplierManager _multiplierManager;
    static PowerUpsManager _powerUpsManager;
    static PlayerInventory _playerInventory;
    static WeatherManager _weatherManager;
    static GameManager _gameManager;
    static UIFeedbackManager _uiFeedbackManager;
    static EncounterManager _encounterManager;
    static CoroutineManager _coroutineManager;
    static ModifierManager _modifierManager;
    static ScoreManager _scoreManager;
    static AudioManager _audioManager;
    static SkillCheckManager _skillCheckManager;
    static SaveGameManager _saveGameManager;
    static InGameConsole _ingameConsole;
    static UIManager _uiManager;
    static LocalizationManager _localizationManager;
    /// <summary>
    /// Unlike the private caches, these three fields are public, so other code can assign them
    /// directly; the matching getter then returns the assigned object while it is alive and
    /// searches only once the field is null or destroyed.
    /// </summary>
    public static DiceManager _diceManager;
    public static DemoManager _demoManager;
    public static CursorManager _cursorManager;
    static StoryBeatManager _storyBeatManager;
    static ApplicationManager _applicationManager;
    static LevelSelectionManager _levelSelectionManager;
    static EquipmentSelectionManager _equipmentSelectionManager;
    static LevelManager _levelManager;
    static LidManager _lidManager;
    static StartSequenceManager _startSequenceManager;
    static PlayerSpawnPosition _playerSpawnPosition;
    static UpgradeShopManager _upgradeShopManager;
    static StartStopButton _startStopButton;
    static ContinueButtonManager _continueButtonManager;
    static AnalysisManager _analysisManager;
    static BonusManager _bonusManager;
    static ColorSchemeManager _colorSchemeManager;
    static SettingsManager _settingsManager;
    static SteamManager _steamManager;
    static TutorialManager _tutorialManager;
    static BalancingManager _balancingManager;
    static HealthManager _healthManager;
    static LightBulbManager _lightBulbManager;
    /// <summary>
    /// Holds Unity's built-in Terrain component rather than a game manager, but it is found and
    /// cached the same way.
    /// </summary>
    static Terrain _terrain;
    static UnlockManager _unlockManager;

    /// <summary>
    /// Computed on every read from the transform's current world position, so moving the anchor at
    /// runtime moves every value derived from it.
    /// </summary>
    public static Vector3 ScreenCenterPosition => Instance.screenCenter.position;
    public static Vector3 PlayerHealthValuePosition => Instance.playerHealthAnchor.position;
    /// <summary>
    /// The offset is in world units: with the screen centre at (0, 0, 0), this yields (0, 0.8, 0).
    /// </summary>
    public static Vector3 EncounterSceneCentrePosition => Instance.screenCenter.position +
                                                          Vector3.up * 0.8f;
    /// <summary>
    /// Uses the same anchor shifted down: a screen centre at (2, 1, 0) gives a wheel centre at (2,
    /// -0.8, 0).
    /// </summary>
    public static Vector3 WheelCenterPosition => Instance.screenCenter.position + Vector3.down * 1.8f;
    /// <summary>
    /// The &amp;&amp; short-circuits, so with no GameManager in the scene this returns false
    /// instead of reading CurrentGameMode on null. The second GameManager read hits the cache
    /// filled by the first.
    /// </summary>
    public static bool IsEndlessMode => (GameManager && GameManager.CurrentGameMode == GameMode.Endless);
    
    /// <summary>
    /// Resolves the scene's Main component for the position properties. If none is active, this
    /// returns null and those properties throw a NullReferenceException when read.
    /// </summary>
    public static Main Instance
    {
        get
        {
            // Uses Unity's overloaded bool conversion rather than a plain reference comparison, so
            // a destroyed Main also triggers a new search.
            if (!_instance)
            {
                // If no Main exists, the field stays null and the next read searches again.
                _instance = FindFirstObjectByType<Main>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The manager accessors from here to the end of the class all follow this lazy pattern, each
    /// with its own cache field, so they never interfere with one another.
    /// </summary>
    public static SpinnerWheelManager SpinnerWheelManager
    {
        get
        {
            // The null test sits in front of the search so that the scene is scanned only when the
            // cache is empty or its object has been destroyed. FindFirstObjectByType skips
            // inactive objects by default, so a disabled manager counts as missing.
            if (!_spinnerWheelManager)
            {
                // A miss is never remembered, so callers must handle null, and each read repeats
                // the scene search until a matching component appears.
                _spinnerWheelManager = FindFirstObjectByType<SpinnerWheelManager>();
            }
            return _spinnerWheelManager;
        }
    }
        
    public static EndlessModeManager EndlessModeManager
    {
        get
        {
            if (!_endlessModeManager)
            {
                _endlessModeManager = FindFirstObjectByType<EndlessModeManager>();
            }
            return _endlessModeManager;
        }
    }
        
    public static AttackManager AttackManager
    {
        get
        {
            if (!_attackManager)
            {
                _attackManager = FindFirstObjectByType<AttackManager>();
            }
            return _attackManager;
        }
    }
    
    public static MultiplierManager MultiplierManager
    {
        get
        {
            if (!_multiplierManager)
            {
                _multiplierManager = FindFirstObjectByType<MultiplierManager>();
            }
            return _multiplierManager;
        }
    }

    public static PowerUpsManager PowerUpsManager
    {
        get
        {
            if (!_powerUpsManager)
            {
                _powerUpsManager = FindFirstObjectByType<PowerUpsManager>();
            }
            return _powerUpsManager;
        }
    }

    public static PlayerInventory PlayerInventory
    {
        get
        {
            if (!_playerInventory)
            {
                _playerInventory = FindFirstObjectByType<PlayerInventory>();
            }
            return _playerInventory;
        }
    }
    
    public static WeatherManager WeatherManager
    {
        get
        {
            if (!_weatherManager)
            {
                _weatherManager = FindFirstObjectByType<WeatherManager>();
            }
            return _weatherManager;
        }
    }

    /// <summary>
    /// IsEndlessMode goes through this accessor as well as any direct callers, so the first
    /// endless-mode check is what fills this cache.
    /// </summary>
    public static GameManager GameManager
    {
        get
        {
            if (!_gameManager)
            {
                _gameManager = FindFirstObjectByType<GameManager>();
            }
            return _gameManager;
        }
    }

    public static UIFeedbackManager UIFeedbackManager
    {
        get
        {
            if (!_uiFeedbackManager)
            {
                _uiFeedbackManager = FindFirstObjectByType<UIFeedbackManager>();
            }
            return _uiFeedbackManager;
        }
    }
    
    public static EncounterManager EncounterManager
    {
        get
        {
            if (!_encounterManager)
            {
                _encounterManager = FindFirstObjectByType<EncounterManager>();
            }
            return _encounterManager;
        }
    }

    public static CoroutineManager CoroutineManager
    {
        get
        {
            if (!_coroutineManager)
            {
                _coroutineManager = FindFirstObjectByType<CoroutineManager>();
            }
            return _coroutineManager;
        }
    }
    
    public static ModifierManager ModifierManager
    {
        get
        {
            if (!_modifierManager)
            {
                _modifierManager = FindFirstObjectByType<ModifierManager>();
            }
            return _modifierManager;
        }
    }

    public static ScoreManager ScoreManager
    {
        get
        {
            if (!_scoreManager)
            {
                _scoreManager = FindFirstObjectByType<ScoreManager>();
            }
            return _scoreManager;
        }
    }

    public static AudioManager AudioManager
    {
        get
        {
            if (!_audioManager)
            {
                _audioManager = FindFirstObjectByType<AudioManager>();
            }
            return _audioManager;
        }
    }

    public static SkillCheckManager SkillCheckManager
    {
        get
        {
            if (!_skillCheckManager)
            {
                _skillCheckManager = FindFirstObjectByType<SkillCheckManager>();
            }
            return _skillCheckManager;
        }
    }
    
    public static SaveGameManager SaveGameManager
    {
        get
        {
            if (!_saveGameManager)
            {
                _saveGameManager = FindFirstObjectByType<SaveGameManager>();
            }
            return _saveGameManager;
        }
    }

    public static InGameConsole InGameConsole
    {
        get
        {
            if (!_ingameConsole)
            {
                _ingameConsole = FindFirstObjectByType<InGameConsole>();
            }
            return _ingameConsole;
        }
    }

    public static UIManager UIManager
    {
        get
        {
            if (!_uiManager)
            {
                _uiManager = FindFirstObjectByType<UIManager>();
            }
            return _uiManager;
        }
    }
    
    public static LocalizationManager LocalizationManager
    {
        get
        {
            if (!_localizationManager)
            {
                _localizationManager = FindFirstObjectByType<LocalizationManager>();
            }
            return _localizationManager;
        }
    }

    /// <summary>
    /// Reads the public _diceManager field, so an object assigned from outside takes the place of
    /// the search here for as long as it is alive.
    /// </summary>
    public static DiceManager DiceManager
    {
        get
        {
            if (!_diceManager)
            {
                _diceManager = FindFirstObjectByType<DiceManager>();
            }
            return _diceManager;
        }
    }

    /// <summary>
    /// As with DiceManager, a live object assigned to _demoManager from outside is returned without
    /// any search; assigning null or a destroyed object sends the next read back to
    /// FindFirstObjectByType.
    /// </summary>
    public static DemoManager DemoManager
    {
        get
        {
            if (!_demoManager)
            {
                _demoManager = FindFirstObjectByType<DemoManager>();
            }
            return _demoManager;
        }
    }

    public static CursorManager CursorManager
    {
        get
        {
            if (!_cursorManager)
            {
                _cursorManager = FindFirstObjectByType<CursorManager>();
            }
            return _cursorManager;
        }
    }

    public static StoryBeatManager StoryBeatManager
    {
        get
        {
            if (!_storyBeatManager)
            {
                _storyBeatManager = FindFirstObjectByType<StoryBeatManager>();
            }
            return _storyBeatManager;
        }
    }

    public static ApplicationManager ApplicationManager
    {
        get
        {
            if (!_applicationManager)
            {
                _applicationManager = FindFirstObjectByType<ApplicationManager>();
            }
            return _applicationManager;
        }
    }

    public static LevelSelectionManager LevelSelectionManager
    {
        get
        {
            if (!_levelSelectionManager)
            {
                _levelSelectionManager = FindFirstObjectByType<LevelSelectionManager>();
            }
            return _levelSelectionManager;
        }
    }

    public static EquipmentSelectionManager EquipmentSelectionManager
    {
        get
        {
            if (!_equipmentSelectionManager)
            {
                _equipmentSelectionManager = FindFirstObjectByType<EquipmentSelectionManager>();
            }
            return _equipmentSelectionManager;
        }
    }

    public static LevelManager LevelManager
    {
        get
        {
            if (!_levelManager)
            {
                _levelManager = FindFirstObjectByType<LevelManager>();
            }
            return _levelManager;
        }
    }

    public static LidManager LidManager
    {
        get
        {
            if (!_lidManager)
            {
                _lidManager = FindFirstObjectByType<LidManager>();
            }
            return _lidManager;
        }
    }

    public static StartSequenceManager StartSequenceManager
    {
        get
        {
            if (!_startSequenceManager)
            {
                _startSequenceManager = FindFirstObjectByType<StartSequenceManager>();
            }
            return _startSequenceManager;
        }
    }

    public static PlayerSpawnPosition PlayerSpawnPosition
    {
        get
        {
            if (!_playerSpawnPosition)
            {
                _playerSpawnPosition = FindFirstObjectByType<PlayerSpawnPosition>();
            }
            return _playerSpawnPosition;
        }
    }

    public static UpgradeShopManager UpgradeShopManager
    {
        get
        {
            if (!_upgradeShopManager)
            {
                _upgradeShopManager = FindFirstObjectByType<UpgradeShopManager>();
            }
            return _upgradeShopManager;
        }
    }

    public static StartStopButton StartStopButton
    {
        get
        {
            if (!_startStopButton)
            {
                _startStopButton = FindFirstObjectByType<StartStopButton>();
            }
            return _startStopButton;
        }
    }
    
    public static ContinueButtonManager ContinueButtonManager
    {
        get
        {
            if (!_continueButtonManager)
            {
                _continueButtonManager = FindFirstObjectByType<ContinueButtonManager>();
            }
            return _continueButtonManager;
        }
    }
    
    public static AnalysisManager AnalysisManager
    {
        get
        {
            if (!_analysisManager)
            {
                _analysisManager = FindFirstObjectByType<AnalysisManager>();
            }
            return _analysisManager;
        }
    }

    public static BonusManager BonusManager
    {
        get
        {
            if (!_bonusManager)
            {
                _bonusManager = FindFirstObjectByType<BonusManager>();
            }
            return _bonusManager;
        }
    }

    public static ColorSchemeManager ColorSchemeManager
    {
        get
        {
            if (!_colorSchemeManager)
            {
                _colorSchemeManager = FindFirstObjectByType<ColorSchemeManager>();
            }
            return _colorSchemeManager;
        }
    }

    public static SettingsManager SettingsManager
    {
        get
        {
            if (!_settingsManager)
            {
                _settingsManager = FindFirstObjectByType<SettingsManager>();
            }
            return _settingsManager;
        }
    }

    public static SteamManager SteamManager
    {
        get
        {
            if (!_steamManager)
            {
                _steamManager = FindFirstObjectByType<SteamManager>();
            }
            return _steamManager;
        }
    }

    public static TutorialManager TutorialManager
    {
        get
        {
            if (!_tutorialManager)
            {
                _tutorialManager = FindFirstObjectByType<TutorialManager>();
            }
            return _tutorialManager;
        }
    }

    /// <summary>
    /// BalancingConfig reads through this accessor, so whether that property succeeds depends on
    /// what this returns.
    /// </summary>
    public static BalancingManager BalancingManager
    {
        get
        {
            if (!_balancingManager)
            {
                _balancingManager = FindFirstObjectByType<BalancingManager>();
            }
            return _balancingManager;
        }
    }

    /// <summary>
    /// Requires a BalancingManager in the scene: unlike the accessors, it dereferences the lookup
    /// result without a check, so a missing manager throws a NullReferenceException rather than
    /// returning null.
    /// </summary>
    public static BalancingConfig BalancingConfig => BalancingManager.BalancingConfig;

    public static HealthManager HealthManager
    {
        get
        {
            if (!_healthManager)
            {
                _healthManager = FindFirstObjectByType<HealthManager>();
            }
            return _healthManager;
        }
    }

    public static LightBulbManager LightBulbManager
    {
        get
        {
            if (!_lightBulbManager)
            {
                _lightBulbManager = FindFirstObjectByType<LightBulbManager>();
            }
            return _lightBulbManager;
        }
    }
    
    /// <summary>
    /// Matches any active Terrain in the loaded scenes, not one tagged or named for the game, so a
    /// scene with several terrains gives whichever one the search returns first.
    /// </summary>
    public static Terrain Terrain
    {
        get
        {
            if (!_terrain)
            {
                _terrain = FindFirstObjectByType<Terrain>();
            }
            return _terrain;
        }
    }

    /// <summary>
    /// Last of the cached lookups. A new manager needs its own static field plus an accessor of
    /// this same shape; no registration step happens anywhere else in this class.
    /// </summary>
    public static UnlockManager UnlockManager
    {
        get
        {
            if (!_unlockManager)
            {
                _unlockManager = FindFirstObjectByType<UnlockManager>();
            }
            return _unlockManager;
        }
    }
}
