/*
 * Snapshots game state into serializable fields for JsonUtility and puts it back. SaveData holds
 * permanent progress: upgrade levels, gems, flags, unlocks and unlocked level indices, plus an
 * optional GameSession for a run in progress. CollectSaveableData pulls each value from the Main
 * managers and asks the live session to fill itself only once an encounter has been beaten. On
 * load, GameSession.ApplyLoadedGameSession hands the same object to each manager, which reads back
 * the fields it owns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GameSession
{
	public bool arenaMode;

	public int currentEncounterIndex = -1;
	public int currentEncounterIndexGlobal = -1;
	public int encountersDefeatedThisRun = -1;
	/// <summary>
	/// Each queued encounter is stored by its indexInGlobalList rather than as an object, so the
	/// queue survives serialization.
	/// </summary>
	public List<int> currentEncounterQueue = new();

	public int currentLevelIndex = -1;

	public float currentHealth;
	public float currentShield;
	public int revivesUsedThisRun;
	public float currentMaxHealth;
	public float currentMaxShield;

	/// <summary>
	/// Parallel to powerUpLevels: both come from the same inventory enumeration, so entry i of each
	/// describes the same power-up.
	/// </summary>
	public List<string> powerUpsInInventoryGUIDs = new();
	public List<int> powerUpLevels = new();

	public List<string> slotSymbolsInInventoryGUIDs = new();
	public List<int> slotSymbolLevels = new();

	/// <summary>
	/// Parallel lists: position i and Euler rotation i belong to the same coin.
	/// </summary>
	public List<Vector3> coinsPositions = new();
	public List<Vector3> coinRotations = new();

	public List<string> optionsSlotSymbolsGUIDs = new();
	public List<string> optionsPowerUpsGUIDs = new();

	/// <summary>
	/// Stored as 1 or 0 instead of a bool; 1 when the save was taken while the upgrade shop was the
	/// current game state.
	/// </summary>
	public int wasUpgradeShop;

	public int savedScore;
	public int savedChipsEarnedThisRun;
	public int damageSaved;

	/// <summary>
	/// Overwrites every field from current manager state; SaveData.CollectSaveableData calls it on
	/// the live session instance.
	/// </summary>
	public void SaveGameSession()
	{
		powerUpsInInventoryGUIDs = Main.PowerUpsManager.PowerUpsInInventory.Select(p => p.UniqueID).ToList();
		powerUpLevels = Main.PowerUpsManager.PowerUpsInInventory.Select(p => p.CurrentLevel).ToList();

		currentEncounterIndex = Main.EncounterManager.CurrentEncounterIndex;
		currentEncounterIndexGlobal = Main.EncounterManager.CurrentEncounterIndexGlobal;
		encountersDefeatedThisRun = Main.EncounterManager.EncountersDefeatedThisRun;
		currentEncounterQueue = Main.EncounterManager.CurrentEncountersQueue.Select(e => e.indexInGlobalList).ToList();

		currentLevelIndex = Main.LevelManager.CurrentLevelIndex;
		arenaMode = Main.IsEndlessMode;

		currentHealth = Main.HealthManager.CurrentHealth;
		currentShield = Main.HealthManager.CurrentShield;
		revivesUsedThisRun = Main.HealthManager.RevivesUsedThisRun;
		currentMaxHealth = Main.HealthManager.MaxHealth;
		currentMaxShield = Main.HealthManager.MaxShield;

		slotSymbolsInInventoryGUIDs = Main.SpinnerWheelManager.SlotSymbolsInInventory.Select(s => s.UniqueID).ToList();
		slotSymbolLevels = Main.SpinnerWheelManager.SlotSymbolsInInventory.Select(s => s.CurrentLevel).ToList();

		coinsPositions = Main.PlayerInventory.CoinsInventory.Select(c => c.transform.position).ToList();
		coinRotations = Main.PlayerInventory.CoinsInventory.Select(c => c.transform.eulerAngles).ToList();

		wasUpgradeShop = Main.GameManager.CurrentGameState == GameState.UpgradeShop ? 1 : 0;
		optionsSlotSymbolsGUIDs = Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol.UniqueID).ToList();
		optionsPowerUpsGUIDs = Main.UpgradeShopManager.OptionsPowerUps.Select(o => o.PowerUp.UniqueID).ToList();

		savedScore = Main.ScoreManager.CurrentScore;
		savedChipsEarnedThisRun = Main.ScoreManager.ChipsEarnedThisRun;
		damageSaved = Main.EndlessModeManager.DamageForSaveGame;
	}

	/// <summary>
	/// Moves through ResetGame and then NoState before any manager receives this data, then each
	/// manager reads the fields it needs, in the order listed.
	/// </summary>
	public void ApplyLoadedGameSession()
	{
		Main.GameManager.SwitchState(GameState.ResetGame, Main.SaveGameManager.gameObject);
		Main.GameManager.SwitchState(GameState.NoState, Main.SaveGameManager.gameObject);

		Debug.Log("Applying Loaded Game Session Data.");

		Main.PowerUpsManager.ApplyLoadedGameSession(this);
		Main.EncounterManager.ApplyLoadedGameSession(this);
		Main.LevelManager.ApplyLoadedGameSession(this);
		Main.GameManager.ApplyLoadedGameSession(this);
		Main.HealthManager.ApplyLoadedGameSession(this);
		Main.SpinnerWheelManager.ApplyLoadedGameSession(this);
		Main.PlayerInventory.ApplyLoadedGameSession(this);
		Main.UpgradeShopManager.ApplyLoadedGameSession(this);
		Main.ScoreManager.ApplyLoadedGameSession(this);
		Main.EndlessModeManager.ApplyLoadedGameSession(this);
	}
}

/// <summary>
/// Master class for all saved data. It contains a bunch of sub-classes for different saved data.
/// </summary>
[System.Serializable]
public class SaveData
{
	//	Saved Settings
	public float saveGameVersion;

	//	Upgradables
	public int currentHighscore = 0;
	/// <summary>
	/// Each level field mirrors CurrentLevel of the matching ModifierManager upgrade and is
	/// restored through SetLevel in SaveGameManager.ApplySaveData.
	/// </summary>
	public int physicalAttackBoostLevel = 0;
	public int magicalAttackBoostLevel = 0;
	public int selfHealLevel = 0;
	public int healthBoostLevel = 0;
	public int upgradePriceReductionLevel= 0;
	public int additionalStartWheelLevel = 0;
	public int coinGainBoostLevel = 0;
	public int magicalAttackResistanceLevel = 0;
	public int physicalAttackResistanceLevel = 0;
	public int reducePowerUpUseCostLevel = 0;
	public int reviveLevel = 0;
	public int luckLevel = 0;

	public int totalGems = 0;
	/// <summary>
	/// demoMedalCollected and arenaModeUnlocked are flags stored as 1 or 0 and read back as value
	/// &gt; 0.
	/// </summary>
	public int beginnerBonusesPaid = 0;
	public int demoMedalCollected = 0;
	public int arenaModeUnlocked = 0;

	//	Unlocks
	public List<string> unlockedSlotSymbolGUIDs = new();
	public List<string> unlockedPowerUpGUIDs = new();
	/// <summary>
	/// Indices into BalancingConfig.Levels; on load a level is unlocked exactly when its index
	/// appears here.
	/// </summary>
	public List<int> unlockLevelsIndices = new();

	//	Extra Data for Loading
	public GameSession savedGameSession;

	/// <summary>
	/// Super important: Everything THAT YOU WANT TO SAVE CURRENTLY IN PLAY (outside of main menu) should be collected in this method and saved in the 'SaveData' class. 
	/// 
	/// When loading a game a previously saved game session will be loaded. This is only done during startup of the game (entering main menu). All data needed to re-instantiate the save state is collected here.
	/// </summary>
	public void CollectSaveableData()
	{
		saveGameVersion = Main.SaveGameManager.SaveGameVersion;
		
		currentHighscore = Main.ScoreManager.CurrentHighscore;
		physicalAttackBoostLevel = Main.ModifierManager.PhysicalAttackBoost.CurrentLevel;
		magicalAttackBoostLevel = Main.ModifierManager.MagicalAttackBoost.CurrentLevel;
		selfHealLevel = Main.ModifierManager.SelfHeal.CurrentLevel;
		healthBoostLevel = Main.ModifierManager.HealthBoost.CurrentLevel;
		upgradePriceReductionLevel = Main.ModifierManager.UpgradePriceReduction.CurrentLevel;
		additionalStartWheelLevel = Main.ModifierManager.AdditionalStartWheel.CurrentLevel;
		coinGainBoostLevel = Main.ModifierManager.CoinGainBoost.CurrentLevel;
		magicalAttackResistanceLevel = Main.ModifierManager.MagicalAttackResistance.CurrentLevel;
		physicalAttackResistanceLevel = Main.ModifierManager.PhysicalAttackResistance.CurrentLevel;
		reducePowerUpUseCostLevel = Main.ModifierManager.ReducePowerUpUseCost.CurrentLevel;
		reviveLevel = Main.ModifierManager.Revive.CurrentLevel;
		luckLevel = Main.ModifierManager.Luck.CurrentLevel;

		// totalGems holds the player's Chips count and is restored through SetChipsFromSaveGame.
		totalGems = Main.PlayerInventory.Chips;

		unlockedSlotSymbolGUIDs = Main.UnlockManager.unlockedSlotSymbols.Select(s => s.UniqueID).ToList();
		unlockedPowerUpGUIDs = Main.UnlockManager.unlockedPowerUps.Select(p => p.UniqueID).ToList();
		beginnerBonusesPaid = Main.PlayerInventory.beginnerBonusesPaid;
		demoMedalCollected = Main.DemoManager.demoMedalCollected ? 1 : 0;
		arenaModeUnlocked = Main.EndlessModeManager.ArenaModeUnlocked ? 1 : 0;

		// This is the manager's live session object, not a copy, so SaveGameSession writes into
		// that same instance. It is kept only when a session exists and at least one encounter was
		// defeated; otherwise the save stores null, so a run with no win yet is not stored.
		savedGameSession = Main.SaveGameManager.CurrentGameSession;

		//	If there are encounters defeated during this session, collect that too
		if (savedGameSession != null && Main.EncounterManager.EncountersDefeatedThisRun > 0)
			savedGameSession.SaveGameSession();
		else
			savedGameSession = null;

		// Adds each unlocked level's index once; with levels 0 and 2 unlocked the list becomes [0,
		// 2]. SaveGame builds a new SaveData every time, so the list starts empty.
		for (int i = 0; i < Main.BalancingConfig.Levels.Count; i++)
		{
			if (Main.BalancingConfig.Levels[i].unlocked && !unlockLevelsIndices.Contains(i))
			{
				unlockLevelsIndices.Add(i);
			}
		}
	}

    /// <summary>
    /// Stamps the running SaveGameVersion, so a default SaveData always passes the version check in
    /// LoadGame; Main.SaveGameManager must exist when this runs.
    /// </summary>
    public SaveData()
    {
        // default initialization
        saveGameVersion = Main.SaveGameManager.SaveGameVersion;
    }
}
