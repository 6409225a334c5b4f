/*
 * Reads and writes three kinds of files under Unity's persistent data path: slot-based save games,
 * tutorial progress and settings, each serialized with JsonUtility. Game-state events from
 * Main.GameManager drive it: entering the splash screen loads the auto slot, while spinning, the
 * upgrade shop, a new game and game over each save it. LoadGame picks the new file or its legacy
 * fallback and rejects version mismatches, then ApplySaveData pushes the values into the managers
 * and restores or clears currentGameSession. Tutorial progress follows the same new-or-legacy,
 * version-checked pattern but is cached in a field and loaded at startup.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Environment = System.Environment;
using File = System.IO.File;
using SpecialFolder = System.Environment.SpecialFolder;

public class SaveGameManager : MonoBehaviour
{
	// Prefix and extension for the save files to search for and load
	private const string SaveFilePrefix = "saveFile";
	private const string SaveFileExtension = ".save";
	private const string SaveFileExtensionLegacy = ".json";

	/// <summary>
	/// Tutorial progress and settings use one fixed file name each instead of slots.
	/// </summary>
	private const string ProgressSaveFileName = "tutorialProgress.tutProg";
	private const string ProgressSaveFileNameLegacy = "tutorialProgress.json";

	private const string SettingsFileName = "settings.settings";
	private const string SettingsFileNameLegacy = "settings.json";


	/// <summary>
	/// Gates most of the informational log output in this class.
	/// </summary>
	public bool debugPrints = true;
	[SerializeField] public TextAsset overwriteSaveFile;

	/// <summary>
	/// Slot used by the parameterless SaveGame overload; set through SetSaveSlot.
	/// </summary>
	private int currentSlot;
	/// <summary>
	/// The run in progress; null means nothing to resume. It is created on a new game, cleared on
	/// game over, and replaced by LoadGame when a save carries a session.
	/// </summary>
	private GameSession currentGameSession;
	/// <summary>
	/// PersistentDataPathPlatformProof returns its input unchanged, so each directory resolves to
	/// the same folder as its legacy twin; only file names and extensions tell new files from
	/// legacy ones.
	/// </summary>
	public string SaveDirectory => Path.Combine(PersistentDataPathPlatformProof(Application.persistentDataPath), "Save");
	public string SaveDirectoryLegacy => Path.Combine(Application.persistentDataPath, "Save");
	private string ProgressSaveDirectory => Path.Combine(PersistentDataPathPlatformProof(Application.persistentDataPath), "Progress");
	private string ProgressSaveDirectoryLegacy => Path.Combine(Application.persistentDataPath, "Progress");
	private string SettingsDirectory => Path.Combine(PersistentDataPathPlatformProof(Application.persistentDataPath), "Settings");
	private string SettingsDirectoryLegacy => Path.Combine(Application.persistentDataPath, "Settings");
	/// <summary>
	/// LoadGame discards any save whose stored version differs from this value, so changing it
	/// resets all saved progress on the next load.
	/// </summary>
	private float saveGameVersion = 1.1f; //update after making changes to save file structure to display the new version in the game
	public float SaveGameVersion => saveGameVersion;
	public GameSession CurrentGameSession => currentGameSession;


	/// <summary>
	/// Returns the original path.
	/// </summary>
	public string PersistentDataPathPlatformProof(string originalPath)
	{
		return originalPath;
	}

	private SavedTutorialProgress tutorialProgress;
	/// <summary>
	/// Lazy: the first read loads from disk if Start has not done so yet.
	/// </summary>
	public SavedTutorialProgress TutorialProgress { get {
			if (tutorialProgress == null)
				tutorialProgress = LoadTutorialProgress();
			return tutorialProgress;
		} set => tutorialProgress = value; }

	/// <summary>
	/// Written into every progress file; LoadTutorialProgress rejects files that carry any other
	/// value.
	/// </summary>
	public const float TutorialProgressVersion = 1.5f;

	void Start()
	{
		tutorialProgress = LoadTutorialProgress();

		if (debugPrints)
		{
			Debug.Log("Save Location: " + SaveDirectory, gameObject);
			Debug.Log("Progress Location: " + ProgressSaveDirectory, gameObject);
			Debug.Log("Settings Location: " + SettingsDirectory, gameObject);
		}
	}

	void OnEnable()
	{
		// Subscribes only if Main.GameManager exists when this component is enabled; without it
		// none of the save and load handlers below ever run.
		if (Main.GameManager)
		{
			Main.GameManager.OnSplashScreenEnter += HandleSplashScreenEnter;
			Main.GameManager.OnStartNewGameEnter += HandleStartNewGameEnter;
			Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
			Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
			Main.GameManager.OnUpgradeShopEnter += HandleUpgradeShopEnter;
		}
	}

	void OnDisable()
	{
		if (Main.GameManager)
		{
			Main.GameManager.OnSplashScreenEnter -= HandleSplashScreenEnter;
			Main.GameManager.OnStartNewGameEnter -= HandleStartNewGameEnter;
			Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
			Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
			Main.GameManager.OnUpgradeShopEnter -= HandleUpgradeShopEnter;
		}
	}

	/// <summary>
	/// Startup path: the splash screen loads the auto slot, restoring permanent progress and any
	/// saved session.
	/// </summary>
	private void HandleSplashScreenEnter()
	{
		LoadGame(SaveSlot.AUTO);
	}
	/// <summary>
	/// Spinning and the upgrade shop are the autosave points during a run.
	/// </summary>
	private void HandleSpinningEnter()
	{
		SaveGame(SaveSlot.AUTO);
	}
	private void HandleUpgradeShopEnter()
	{
		SaveGame(SaveSlot.AUTO);
	}
	/// <summary>
	/// The save right after creating the session stores no session yet, because CollectSaveableData
	/// drops sessions with no defeated encounters.
	/// </summary>
	private void HandleStartNewGameEnter()
	{
		Debug.Log("Starting new game, setting up new empty game session.");
		currentGameSession = new GameSession();
		SaveGame(SaveSlot.AUTO);
	}
	/// <summary>
	/// Clearing first means this save writes no session, so a finished run cannot be resumed while
	/// permanent progress is still written.
	/// </summary>
	private void HandleGameOverEnter()
	{
		currentGameSession = null;
		Debug.Log("Cleared current game session on game over.");
		SaveGame(SaveSlot.AUTO);
	}

	public void SetSaveSlot(int _slot)
	{
		this.currentSlot = _slot;
	}

	private string GetSaveFilePath(int slotNumber)
	{
		return Path.Combine(SaveDirectory, SaveFilePrefix + slotNumber + SaveFileExtension);
	}

	/// <summary>
	/// Returns the path of files saved under the legacy system (.json).
	/// </summary>
	private string GetSaveFilePathLegacy(int slotNumber)
	{
		return Path.Combine(SaveDirectoryLegacy, SaveFilePrefix + slotNumber + SaveFileExtensionLegacy);
	}

	public void SaveGame() => SaveGame(currentSlot);

	/// <summary>
	/// Builds a fresh SaveData from the live managers, serializes it and overwrites the slot's
	/// .save file, creating the Save folder first if needed; file exceptions reach the caller.
	/// </summary>
	public void SaveGame(int slotNumber, bool _isAutoSave = false)
	{
		string saveFilePathNew = GetSaveFilePath(slotNumber);
		// Check if directory exists, make new one if not
		string saveFileDirectory = Path.GetDirectoryName(saveFilePathNew);
		if (!Directory.Exists(saveFileDirectory))
		{
			Directory.CreateDirectory(saveFileDirectory);
		}

		SaveData newSaveDataObject = new SaveData();
		newSaveDataObject.CollectSaveableData();

		string saveFileContent = JsonUtility.ToJson(newSaveDataObject);

		File.WriteAllText(saveFilePathNew, saveFileContent);

		if (debugPrints)
		{
			Debug.Log("Game Saved to slot " + slotNumber);
		}
	}


	/// <summary>
	/// Prefers the .save file, falls back to the legacy .json file, and uses a default SaveData
	/// when neither exists, the file reads back null, or its saveGameVersion differs. For example,
	/// a file stamped 1.0 while saveGameVersion is 1.1 is discarded, and defaults such as highscore
	/// 0, no unlocks and no session are applied instead. The returned object is never null.
	/// </summary>
	public SaveData LoadGame(int slotNumber)
	{
		SaveData loadedSaveData = null;

		string saveFilePathNew = GetSaveFilePath(slotNumber);
		string saveFilePathLegacy = GetSaveFilePathLegacy(slotNumber);

		//	Check if new save files exist, otherwise try to load legacy files
		bool saveFileFoundNew = File.Exists(saveFilePathNew);
		bool saveFileFoundLegacy = File.Exists(saveFilePathLegacy) && !saveFileFoundNew;
		if (!saveFileFoundNew && !saveFileFoundLegacy)
		{
			Debug.Log("Tried loading save file but couldn't find a save directory. This might be due to no save file existing and is not necessarily an error.", gameObject);
			loadedSaveData = new SaveData();
		}
		else
		{
			if (saveFileFoundNew) {
				loadedSaveData = ReadSaveDataFromDisk(saveFilePathNew);
			} else if (saveFileFoundLegacy){
				loadedSaveData = ReadSaveDataFromDisk(saveFilePathLegacy);
				Debug.Log("Loaded legacy save file.");
			}

			if (loadedSaveData != null)
			{
				if (loadedSaveData.saveGameVersion != saveGameVersion)
				{
					Debug.LogWarning("Loaded save file's version is not matching the current save game version.", gameObject);
					loadedSaveData = new SaveData();
				}
			}
			else
			{
				Debug.Log("No save data found, creating empty one.", gameObject);
				loadedSaveData = new SaveData();
			}
		}

		if (loadedSaveData == null)
			loadedSaveData = new SaveData();

		// Unity runs a coroutine synchronously up to its first yield, and ApplySaveData yields
		// only at its end, so every value is applied before LoadGame returns.
		StartCoroutine(ApplySaveData(loadedSaveData));
		return loadedSaveData;
	}

	/// <summary>
	/// Pushes each saved value into its manager, replacing the current value rather than merging
	/// with it.
	/// </summary>
	private System.Collections.IEnumerator ApplySaveData(SaveData _saveData)
	{
		Main.ScoreManager.CurrentHighscore = _saveData.currentHighscore;
		if (debugPrints)
		{
			Debug.Log($"Applied Highscore: {_saveData.currentHighscore}");
		}
		Main.ModifierManager.PhysicalAttackBoost.SetLevel(_saveData.physicalAttackBoostLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Physical Attack Boost Level: {_saveData.physicalAttackBoostLevel}");
		}
		Main.ModifierManager.MagicalAttackBoost.SetLevel(_saveData.magicalAttackBoostLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Magical Attack Boost Level: {_saveData.magicalAttackBoostLevel}");
		}
		Main.ModifierManager.SelfHeal.SetLevel(_saveData.selfHealLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Self Heal Level: {_saveData.selfHealLevel}");
		}
		Main.ModifierManager.HealthBoost.SetLevel(_saveData.healthBoostLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Health Boost Level: {_saveData.healthBoostLevel}");
		}
		Main.ModifierManager.UpgradePriceReduction.SetLevel(_saveData.upgradePriceReductionLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Upgrade Price Reduction Level: {_saveData.upgradePriceReductionLevel}");
		}
		Main.ModifierManager.AdditionalStartWheel.SetLevel(_saveData.additionalStartWheelLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Additional Start Wheel Level: {_saveData.additionalStartWheelLevel}");
		}
		Main.ModifierManager.CoinGainBoost.SetLevel(_saveData.coinGainBoostLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Coin Gain Boost Level: {_saveData.coinGainBoostLevel}");
		}
		Main.ModifierManager.MagicalAttackResistance.SetLevel(_saveData.magicalAttackResistanceLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Magical Attack Resistance Level: {_saveData.magicalAttackResistanceLevel}");
		}
		Main.ModifierManager.PhysicalAttackResistance.SetLevel(_saveData.physicalAttackResistanceLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Physical Attack Resistance Level: {_saveData.physicalAttackResistanceLevel}");
		}
		Main.ModifierManager.ReducePowerUpUseCost.SetLevel(_saveData.reducePowerUpUseCostLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Reduce Power-Up Use Cost Level: {_saveData.reducePowerUpUseCostLevel}");
		}
		Main.ModifierManager.Revive.SetLevel(_saveData.reviveLevel);
		if (debugPrints)
		{
			Debug.Log($"Applied Revive Level: {_saveData.reviveLevel}");
		}
		Main.ModifierManager.Luck.SetLevel(_saveData.luckLevel);
		Main.PlayerInventory.beginnerBonusesPaid = _saveData.beginnerBonusesPaid;
		if (debugPrints)
		{
			Debug.Log($"Applied Beginner Bonuses Paid: {_saveData.beginnerBonusesPaid}");
		}
		Main.DemoManager.demoMedalCollected = _saveData.demoMedalCollected > 0;
		if (debugPrints)
		{
			Debug.Log($"Applied Demo Medal Collected: {_saveData.demoMedalCollected}");
		}
		Main.EndlessModeManager.arenaModeUnlocked = _saveData.arenaModeUnlocked > 0;
		if (debugPrints)
		{
			Debug.Log($"Applied Arena Mode Unlocked: {_saveData.arenaModeUnlocked}");
		}
		Main.PlayerInventory.SetChipsFromSaveGame(_saveData.totalGems);
		if (debugPrints)
		{
			Debug.Log($"Applied Gems: Set to {_saveData.totalGems}");
		}

		//	Unlockables + Levels
		for (int i = 0; i < Main.BalancingConfig.Levels.Count; i++)
		{
			// Levels missing from the save are locked again: a save listing [0, 2] leaves level 1
			// locked even if it was unlocked before loading.
			bool unlocked = _saveData.unlockLevelsIndices.Contains(i);
			Main.BalancingConfig.Levels[i].unlocked = unlocked;
			if (debugPrints)
				Debug.Log("Unlocked level " + Main.BalancingConfig.Levels[i].displayName + " from save game.");
		}

		//	Game Session Data
		if (_saveData.savedGameSession != null && _saveData.savedGameSession.currentEncounterIndex > 0) {
			// A session is restored only when its currentEncounterIndex is above 0; otherwise any
			// session held in memory is dropped.
			currentGameSession = _saveData.savedGameSession;
			if (debugPrints)
				Debug.Log("Loaded Game Session Data.");
		}
		else {
			currentGameSession = null;
			if (debugPrints)
				Debug.Log("No Game Session Data to load.");
		}

		// Each saved GUID is matched against the full catalog and GUIDs with no match are dropped,
		// so two saved GUIDs with only one known yield a list of one. The unlocked list is
		// replaced, not merged.
		var AddedSlotSymbols = _saveData.unlockedSlotSymbolGUIDs.Select(guid => { return Main.UnlockManager.AllSlotSymbols.FirstOrDefault(s => s.UniqueID == guid); }).Where(symbol => symbol != null).ToList();
		Main.UnlockManager.unlockedSlotSymbols = AddedSlotSymbols;
		if (debugPrints)
			Debug.Log($"Added Unlocked Slot Symbols: {AddedSlotSymbols.Count}");
		var AddedPowerUps = _saveData.unlockedPowerUpGUIDs.Select(guid => { return Main.UnlockManager.AllPowerUps.FirstOrDefault(p => p.UniqueID == guid); }).Where(powerUp => powerUp != null).ToList();
		Main.UnlockManager.unlockedPowerUps = AddedPowerUps;
		if (debugPrints)
			Debug.Log($"Added Unlocked PowerUps: {AddedPowerUps.Count}");
		yield return null;
	}

	/// <summary>
	/// Returns null when the file is missing; LoadGame treats null as a reason to use defaults.
	/// </summary>
	public SaveData ReadSaveDataFromDisk(string _saveFilePath)
	{
		if (File.Exists(_saveFilePath))
		{
			string saveFileContent = File.ReadAllText(_saveFilePath);
			return JsonUtility.FromJson<SaveData>(saveFileContent);
		}
		else
		{
			Debug.Log("No save file found!", gameObject);
			return null;
		}
	}

	/// <summary>
	/// Overwrites slots 0 through 9 with default SaveData, each in its own try so one failed write
	/// does not stop the rest. Legacy .json files are untouched, but LoadGame ignores them while a
	/// .save file exists. In play mode the auto slot is then reloaded, so managers receive the
	/// default values and the current session is cleared.
	/// </summary>
	public void ClearSavedGames()
	{
		if (!Directory.Exists(SaveDirectory))
		{
			Directory.CreateDirectory(SaveDirectory);
		}

		for (int i = 0; i < 10; i++)
		{
			string saveFilePath = GetSaveFilePath(i);

			try
			{
				string newSaveFileContent = JsonUtility.ToJson(new SaveData());
				File.WriteAllText(saveFilePath, newSaveFileContent);
				if (debugPrints)
				{
					Debug.Log("Overwritten save file for slot " + i + " at: " + saveFilePath);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("Error overwriting save file: " + saveFilePath + " with exception: " + e.Message);
			}
		}

		if (Application.isPlaying)
		{
			LoadGame(SaveSlot.AUTO);
		}
	}
	
	/// <summary>
	/// Only forgets the in-memory session; nothing reaches disk until the next save.
	/// </summary>
	public void ClearGameSession()
	{
		currentGameSession = null;
	}

	/// <summary>
	/// The settings file sits directly in the persistent data folder, not in a subfolder, and is
	/// overwritten on each call.
	/// </summary>
	public void SaveSettings(Settings settings)
	{
		string saveFilePath = Path.Combine(PersistentDataPathPlatformProof(Application.persistentDataPath), SettingsFileName);
		string settingsContent = JsonUtility.ToJson(settings);
		File.WriteAllText(saveFilePath, settingsContent);
		if (debugPrints)
		{
			Debug.Log("Settings Saved to " + saveFilePath);
		}
	}

	/// <summary>
	/// Returns null when the file is missing, leaving the caller to choose defaults; a file that
	/// deserializes to null is returned as null too.
	/// </summary>
	public Settings LoadSettings()
	{
		string saveFilePath = Path.Combine(PersistentDataPathPlatformProof(Application.persistentDataPath), SettingsFileName);

		if (File.Exists(saveFilePath))
		{
			string settingsContent = File.ReadAllText(saveFilePath);
			if (debugPrints)
			{
				Debug.Log("Settings Loaded");
			}
			var loadedSettings = JsonUtility.FromJson<Settings>(settingsContent);

			#region Debug log area
			if (debugPrints && loadedSettings != null)
			{
				Debug.Log($"Resolution = {loadedSettings.resolution.width} x {loadedSettings.resolution.height}");
			}
			#endregion

			return loadedSettings;
		}
		else
		{
			if (debugPrints)
			{
				Debug.Log("No settings file found. Using default settings.");
			}

			return null;
		}
	}

	/// <summary>
	/// Saves the current tutorial progress (instance in this class) to the progress save file.
	/// </summary>
	public void SaveTutorialProgress()
	{
        string progressSaveFilePath = Path.Combine(ProgressSaveDirectory, ProgressSaveFileName);
        // Check if directory exists, make new one if not
        string progressSaveFileDirectory = Path.GetDirectoryName(progressSaveFilePath);
        if (!Directory.Exists(progressSaveFileDirectory))
        {
            Directory.CreateDirectory(progressSaveFileDirectory);
        }
        // Stamping the version on every write keeps the file valid for LoadTutorialProgress.
        // tutorialProgress must not be null here; Start and the TutorialProgress getter both fill
        // it.
        tutorialProgress.tutorialProgressVersion = TutorialProgressVersion;
        string newProgressFileContent = JsonUtility.ToJson(tutorialProgress);
        File.WriteAllText(progressSaveFilePath, newProgressFileContent);

        if (debugPrints)
		{
			Debug.Log("Progress Saved");
		}
    }

	/// <summary>
	/// Loads the current tutorial progress and returns it.
	/// </summary>
	public SavedTutorialProgress LoadTutorialProgress()
	{
		// Same new-then-legacy lookup as LoadGame. Empty content, a null parse result or a version
		// other than TutorialProgressVersion all yield fresh default progress; the rejected file
		// stays on disk until the next save overwrites the new one.
		string progressSaveFilePath = Path.Combine(ProgressSaveDirectory, ProgressSaveFileName);
        string progressSaveFilePathLegacy = Path.Combine(ProgressSaveDirectoryLegacy, ProgressSaveFileNameLegacy);

        bool progressFileFoundNew = File.Exists(progressSaveFilePath);
		bool progressFileFoundLegacy = File.Exists(progressSaveFilePathLegacy) && !progressFileFoundNew;
        SavedTutorialProgress loadedProgress = null;
        if (progressFileFoundNew || progressFileFoundLegacy)
		{
			string progressContent = "";
            if (progressFileFoundNew)
            {
                progressContent = File.ReadAllText(progressSaveFilePath);
            }
			else if (progressFileFoundLegacy)
			{
				progressContent = File.ReadAllText(progressSaveFilePathLegacy);
				Debug.Log("Loaded legacy progress save file.");
            }
			if (!string.IsNullOrEmpty(progressContent))
				loadedProgress = JsonUtility.FromJson<SavedTutorialProgress>(progressContent);
            if (loadedProgress != null && loadedProgress.tutorialProgressVersion == TutorialProgressVersion)
			{
                if (debugPrints)
                {
                    Debug.Log("Progress Loaded");
                }
                return loadedProgress;
            }
			else
			{
				if (debugPrints)
				{
					Debug.LogWarning("Progress file version mismatch or missing. Discarding progress file and using default progress.");
				}
                return new SavedTutorialProgress();
            }
        }
		else
		{
			if (debugPrints)
			{
				Debug.Log("No progress save file found. Using default progress.");
			}

			return new SavedTutorialProgress();
		}
	}

	public void ResetTutorialProgress()
	{
		// Replaces progress with defaults, writes it at once, then lets TutorialManager reset its
		// own record of shown tutorials to match.
		tutorialProgress = new SavedTutorialProgress();
		SaveTutorialProgress();
		Main.TutorialManager.ResetTutorialsShown();
	}

	public void MarkTutorialsAsSeen()
	{
		Main.TutorialManager.MarkAllTutorialsAsSeen();
	}

#region Debug Stuff

	/// <summary>
	/// Debug helpers: Process.Start hands a folder path to the operating system shell to open it.
	/// </summary>
	void OpenSaveDirectory()
	{
		Process.Start(SaveDirectory);
	}

	void OpenPersistentDataPath()
	{
		Process.Start(PersistentDataPathPlatformProof(Application.persistentDataPath));
	}

	/// <summary>
	/// Builds the player log folder under LocalLow by going one level up from the roaming
	/// ApplicationData folder, then into the company and product folders.
	/// </summary>
	public void OpenPlayerLogLocation()
	{
		Process.Start(
		 System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
		 "..", "LocalLow", Application.companyName, "Slots _ Daggers"));
	}

	public static void OpenPlayerPrefsLocation()
	{
		var playerPrefsPath = "";
		if (!string.IsNullOrEmpty(playerPrefsPath))
			Process.Start(playerPrefsPath);
	}

#endregion
}
