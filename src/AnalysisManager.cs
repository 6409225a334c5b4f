/*
 * Tracks statistics for each game run as RunAnalysis objects and keeps the latest runs in one JSON
 * file under the persistent data path. On Awake it loads the first JSON file found there and takes
 * the player ID from its first run, or builds a new ID from the current UTC time. Game-state
 * events then start new runs and trigger saves. Each save fills in the current run's modifiers,
 * version and play time, drops runs with no last encounter, keeps the last ten, and rewrites the
 * file named after the player ID. RunAnalysis holds per-run totals and per-turn snapshots that
 * other code adds to through its Register methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// I create and keep track of the <see cref="RunAnalysis">RunAnalysis</see> of every run, and log it to file.
/// </summary>
public class AnalysisManager : MonoBehaviour
{
    /// <summary>
    /// Subfolder of the persistent data path that holds the analysis JSON. It is static, so every
    /// instance shares it.
    /// </summary>
    public static string AnalysisDirectoryName = "Analysis";

    /// <summary>
    /// Taken from the first saved run or generated in LoadAllRunAnalysis. It is copied into each
    /// new run and becomes part of the file name.
    /// </summary>
    [NonSerialized] private string playerID;

    /// <summary>
    /// Runs kept in memory and written as a whole on each save. The current run is one element of
    /// this list once it has been added.
    /// </summary>
    [NonSerialized] public List<RunAnalysis> allRunAnalysis;
    [NonSerialized] private RunAnalysis currentRunAnalysis;
    /// <summary>
    /// Lazily starts a run on first access, which also triggers a save through NewRunAnalysis.
    /// </summary>
    public RunAnalysis CurrentRunAnalysis
    {
        get
        {
            if (currentRunAnalysis == null)
                NewRunAnalysis();

            return currentRunAnalysis;
        }
    }

    [SerializeField] private bool debugPrints;

    /// <summary>
    /// Accumulates scaled frame time, so it does not advance while Time.timeScale is 0. It is reset
    /// only when a new game starts.
    /// </summary>
    private float timePlayed;
    public float TimePlayed => timePlayed;

    /// <summary>
    /// Loading in Awake sets playerID and the list before any run is created or saved.
    /// </summary>
    private void Awake()
    {
        LoadAllRunAnalysis();
    }

    private void Update()
    {
        timePlayed += Time.deltaTime;
    }

    private void OnApplicationQuit()
    {
        SaveAllRunAnalysis();
    }

    /// <summary>
    /// Subscribes only if Main.GameManager exists when this component is enabled. OnDisable removes
    /// the same handlers.
    /// </summary>
    private void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnStartNewGameEnter += HandleStartNewGameEnter;
            Main.GameManager.OnEncounterAttackExit += SaveAllRunAnalysis;
            Main.GameManager.OnGameOverEnter += SaveAllRunAnalysis;
            Main.GameManager.OnUpgradeShopExit += SaveAllRunAnalysis;
            Main.GameManager.OnSpinningEnter += SaveAllRunAnalysis;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnStartNewGameEnter -= HandleStartNewGameEnter;
            Main.GameManager.OnEncounterAttackExit -= SaveAllRunAnalysis;
            Main.GameManager.OnGameOverEnter -= SaveAllRunAnalysis;
            Main.GameManager.OnUpgradeShopExit -= SaveAllRunAnalysis;
            Main.GameManager.OnSpinningEnter -= SaveAllRunAnalysis;
        }
    }

    /// <summary>
    /// NewRunAnalysis saves first, so the old run is written with its play time before the timer is
    /// reset.
    /// </summary>
    private void HandleStartNewGameEnter()
    {
        NewRunAnalysis();

        timePlayed = 0f;
    }

    /// <summary>
    /// Saves first, so the previous run is written and filtered before the new run is added. Run
    /// numbers continue from the last kept run: with saved runs 7 and 8 the new one is 9, and with
    /// an empty list it is 1. The new run starts with an empty lastEncounter, so a save made while
    /// it is still empty drops it from the list.
    /// </summary>
    public void NewRunAnalysis()
    {
        SaveAllRunAnalysis();

        currentRunAnalysis = new RunAnalysis();

        if (allRunAnalysis == null)
        {
            allRunAnalysis = new List<RunAnalysis>();
        }

        currentRunAnalysis.playerID = playerID;
        currentRunAnalysis.runNumber = allRunAnalysis.Count > 0 ? allRunAnalysis[allRunAnalysis.Count - 1].runNumber + 1 : 1;
        currentRunAnalysis.encountersDefeated = 0;
        currentRunAnalysis.lastEncounter = "";

        allRunAnalysis.Add(currentRunAnalysis);
    }

    /// <summary>
    /// Deletes every JSON file in the analysis folder and empties the in-memory list, leaving
    /// currentRunAnalysis as it is.
    /// </summary>
    public void ClearRunAnalysis()
    {
        if (Directory.Exists(AnalysisDirectory))
        {
            string[] files = Directory.GetFiles(AnalysisDirectory, "*.json");
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }

        allRunAnalysis = new List<RunAnalysis>();
    }

    public void SaveAllRunAnalysis()
    {
        #region Flesh out current run analysis

        // modifiersActive is rebuilt from scratch on each save, listing every modifier above level
        // 0 as "ModType lvl N".
        if (currentRunAnalysis != null)
        {
            currentRunAnalysis.modifiersActive = new List<string>();

            foreach (var modifier in Main.ModifierManager.AllModifiers)
            {
                if (modifier.CurrentLevel > 0)
                    currentRunAnalysis.modifiersActive.Add($"{modifier.ModType} lvl {modifier.CurrentLevel}");
            }

            currentRunAnalysis.buildVersion = Application.version;
            // Play time is stored as hh:mm:ss text through TimeToTimeString.
            currentRunAnalysis.time = Main.AnalysisManager.TimeToTimeString(Main.AnalysisManager.TimePlayed);
        }

        #endregion

        if (!Directory.Exists(AnalysisDirectory))
        {
            Directory.CreateDirectory(AnalysisDirectory);
        }

        // Runs whose lastEncounter is null or empty are discarded before writing, and this
        // includes a freshly created current run.
        allRunAnalysis.RemoveAll(run => string.IsNullOrEmpty(run.lastEncounter));

        // Runs are appended, so the end of the list holds the newest. With 13 runs, Skip(3) keeps
        // the last ten.
        if (allRunAnalysis.Count > 10)
        {
            allRunAnalysis = allRunAnalysis.Skip(allRunAnalysis.Count - 10).ToList();
        }

        // JsonUtility cannot serialize a bare list at the root, so the list goes inside the
        // wrapper object.
        string json = JsonUtility.ToJson(new RunAnalysisListWrapper { list = allRunAnalysis });
        // Overwrites the file for the current playerID.
        File.WriteAllText(AnalysisFilePath, json);
        
        if (debugPrints)
            Debug.Log($"All RunAnalysis saved to {AnalysisFilePath}");
    }
    
    [System.Serializable]
    public class RunAnalysisListWrapper
    {
        public List<RunAnalysis> list;
    }

    /// <summary>
    /// Reads only the first JSON file returned for the folder. A missing folder, no files, or a
    /// null wrapper or list all give an empty list.
    /// </summary>
    public void LoadAllRunAnalysis()
    {
        if (Directory.Exists(AnalysisDirectory))
        {
            string[] files = Directory.GetFiles(AnalysisDirectory, "*.json");

            if (files.Length > 0)
            {
                string filePath = files[0];
                string json = File.ReadAllText(filePath);
                RunAnalysisListWrapper wrapper = JsonUtility.FromJson<RunAnalysisListWrapper>(json);
                allRunAnalysis = wrapper != null && wrapper.list != null ? wrapper.list : new List<RunAnalysis>();
                if (debugPrints)
                    Debug.Log($"All RunAnalysis loaded from {filePath}");
            }
            else
            {
                allRunAnalysis = new List<RunAnalysis>();
                if (debugPrints)
                    Debug.Log("No analysis file found, starting with empty list.");
            }
        }
        else
        {
            allRunAnalysis = new List<RunAnalysis>();
            if (debugPrints)
                Debug.Log("No analysis directory found, starting with empty list.");
        }

        // When the first loaded run has a non-empty playerID, the same ID is kept across sessions.
        if (allRunAnalysis != null && allRunAnalysis.Count > 0 && allRunAnalysis[0] != null && allRunAnalysis[0].playerID.Length > 0)
        {
            if (debugPrints)
                Debug.Log("Loading player ID from existing run analysis file.", gameObject);
            
            playerID = allRunAnalysis[0].playerID;
        }
        else
        {
            // Builds a new ID from four digits of the UTC time. For a formatted "ddHHmmss" string
            // "14093752", indices 1, 3, 5 and 6 give "4975".
            string utcNowString = System.DateTime.UtcNow.ToString("ddHHmmss");

            utcNowString = utcNowString.Substring(1, 1) + utcNowString.Substring(3, 1)
            + utcNowString.Substring(5, 1) + utcNowString.Substring(6, 1);

            Debug.Log(utcNowString);

            playerID = "";

            // Each digit becomes two letters, so "4975" turns into "abuhoten", an eight-letter ID.
            foreach (var character in utcNowString)
            {
                if (char.IsDigit(character))
                {
                    playerID += DigitToSyllable(character);
                }
                else
                {
                    playerID += "X";
                }
            }

            if (debugPrints)
                Debug.Log($"Creating new playerID.", gameObject);
        }
        
        if (debugPrints)
            Debug.Log($"Player ID = {playerID}", gameObject);
    }

    /// <summary>
    /// The file name is runAnalysis_ followed by the player ID, so a different ID writes a
    /// different file. Loading, however, reads whichever JSON file comes first.
    /// </summary>
    private string AnalysisFileName => $"{"runAnalysis"}_{playerID}.json";
    /// <summary>
    /// The base path goes through Main.SaveGameManager.PersistentDataPathPlatformProof before the
    /// subfolder is appended.
    /// </summary>
    public string AnalysisDirectory => Path.Combine(Main.SaveGameManager.PersistentDataPathPlatformProof(Application.persistentDataPath), AnalysisDirectoryName);
    public string AnalysisFilePath => Path.Combine(AnalysisDirectory, AnalysisFileName);

    /// <summary>
    /// Starts Windows Explorer at the folder, with forward slashes turned into backslashes.
    /// </summary>
    public void OpenAnalysisDirectory()
    {
        System.Diagnostics.Process.Start("explorer.exe", AnalysisDirectory.Replace(@"/", @"\"));
    }
    
    /// <summary>
    /// Maps each decimal digit to a fixed two-letter syllable. Any other character gives an empty
    /// string.
    /// </summary>
    private string DigitToSyllable(char digit)
    {
        switch (digit)
        {
            case '0': return "am";
            case '1': return "ul";
            case '2': return "or";
            case '3': return "is";
            case '4': return "ab";
            case '5': return "en";
            case '6': return "if";
            case '7': return "ot";
            case '8': return "it";
            case '9': return "uh";
            default: return "";
        }
    }
    
    /// <summary>
    /// Shows only hours, minutes and whole seconds: 3725.7 s gives "01:02:05". TimeSpan.Hours drops
    /// whole days, so 90000 s (25 h) shows "01:00:00".
    /// </summary>
    public string TimeToTimeString(float duration)
    {
        TimeSpan time = TimeSpan.FromSeconds(duration);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
    }
}

/// <summary>
/// I log info about modifiers, slot symbols, power ups and encounters throughout a game run, and log it to file.
/// </summary>
[System.Serializable]
public class RunAnalysis
{
    /// <summary>
    /// Totals per slot symbol, matched by display name. numberOfRolls counts calls to
    /// RegisterSlotSymbolReport.
    /// </summary>
    [System.Serializable]
    public class SlotSymbolReport
    {
        public int numberOfRolls;
        public float totalDamagePhysical;
        public float totalDamageMagical;
        public float totalCoins;
        public float totalHeal;
        public float totalShield;
        public int criticalHits;
        public string name = "";
        public string unlockedAtEncounter = "";
    }
    /// <summary>
    /// Totals per power-up, matched by display name. coinsSpent sums ExecuteCost once per use.
    /// </summary>
    [System.Serializable]
    public class PowerUpReport
    {
        public int uses;
        public int coinsSpent;
        public float totalDamagePhysical;
        public float totalDamageMagical;
        public float totalCoins;
        public float totalShield;
        public float totalHeal;
        public string name = "";
        public string unlockedAtEncounter = "";
    }
    /// <summary>
    /// Running damage per encounter name. turnsPlayedAgainst rises in RegisterTurn for the most
    /// recently added report.
    /// </summary>
    [System.Serializable]
    public class EncounterReport
    {
        public int turnsPlayedAgainst;
        public float damageToPlayerPhys;
        public float damageToPlayerMag;
        public float damageToEncounterPhys;
        public float damageToEncounterMag;
        public string name = "";
    }

    /// <summary>
    /// Snapshot of player state recorded by RegisterTurn. physDealt and magDealt grow through
    /// RegisterSlotSymbolReport, and damageTaken is filled in when the next snapshot arrives.
    /// </summary>
    [System.Serializable]
    public class TurnReport   
    {
        public float health;
        public float shield;
        public int coins;
        public float damageTaken;
        public float physDealt;
        public float magDealt;
        public string encounter = "";
        public string time = "";

        public List<string> symbolsOwned = new List<string>();
        public List<string> powerUpsOwned = new List<string>();
        public List<string> symbolsRolled = new List<string>();
        public List<string> powerUpsUsed = new List<string>();
    }
    
    /// <summary>
    /// Hidden in the Inspector but still serialized, so it is saved and read back by
    /// LoadAllRunAnalysis.
    /// </summary>
    [UnityEngine.HideInInspector]
    public string playerID;

    public string buildVersion;
    public string time;
    public int runNumber;
    public int encountersDefeated;
    public string lastEncounter = "";
    public int wheelsUnlocked = 3;
    public bool gameOver;
    public bool gameWon;
    public bool cheats;
    public int coinsEarned;
    public int chipsEarned;
    public int turnsPlayed;

    public List<string> modifiersActive = new List<string>();
    public List<SlotSymbolReport> slotSymbolReports = new List<SlotSymbolReport>();
    public List<PowerUpReport> powerUpReports = new List<PowerUpReport>();
    public List<EncounterReport> encounterReports = new List<EncounterReport>();
    public List<TurnReport> turnReports = new List<TurnReport>();
    public List<string> unlockedItems = new List<string>();
    
    #region Foldouts
    
    /// <summary>
    /// Marked NonSerialized, so these display toggles are never written to the JSON file.
    /// </summary>
    [NonSerialized] public bool showModifiersInfo;
    [NonSerialized] public bool showSlotSymbolReportsInfo;
    [NonSerialized] public bool showPowerUpReportsInfo;
    [NonSerialized] public bool showEncounterReportsInfo;
    [NonSerialized] public bool showTurnReportsInfo;
    [NonSerialized] public bool showUnlockedItemsInfo;
    
    #endregion

    /// <summary>
    /// Finds or creates the symbol's report by name and appends the current encountersDefeated to a
    /// comma list. Levelling up after 2 and then after 5 defeats gives "2, 5".
    /// </summary>
    public void RegisterSlotSymbolLevelUp(SlotSymbol slotSymbol)
    {
        SlotSymbolReport report = slotSymbolReports.Find(r => r.name == slotSymbol.DisplayName);
        if (report == null)
        {
            report = new SlotSymbolReport { name = slotSymbol.DisplayName };
            slotSymbolReports.Add(report);
        }
        report.unlockedAtEncounter += $"{(report.unlockedAtEncounter.Length > 0 ? ", " : "")}{encountersDefeated}";
    }
    
    /// <summary>
    /// Follows the same pattern as the slot-symbol version, keyed on the power-up's displayName.
    /// </summary>
    public void RegisterPowerUpLevelUp(PowerUp powerUp)
    {
        PowerUpReport report = powerUpReports.Find(r => r.name == powerUp.displayName);
        if (report == null)
        {
            report = new PowerUpReport { name = powerUp.displayName };
            powerUpReports.Add(report);
        }
        report.unlockedAtEncounter += $"{(report.unlockedAtEncounter.Length > 0 ? ", " : "")}{encountersDefeated}";
    }
    
    /// <summary>
    /// Adds one roll's results to the symbol totals and credits its damage to the latest turn
    /// report. With no turn report yet, only the symbol totals change.
    /// </summary>
    public void RegisterSlotSymbolReport(SlotSymbol slotSymbol, float damagePhys, float damageMag, int coins, float heal, float shield, bool criticalHit)
    {
        SlotSymbolReport report = slotSymbolReports.Find(r => r.name == slotSymbol.DisplayName);
        if (report == null)
        {
            report = new SlotSymbolReport { name = slotSymbol.DisplayName };
            slotSymbolReports.Add(report);
        }
        report.totalDamagePhysical += damagePhys;
        report.totalDamageMagical += damageMag;
        report.totalCoins += coins;
        report.totalHeal += heal;
        report.totalShield += shield;
        report.criticalHits += criticalHit ? 1 : 0;
        report.numberOfRolls++;

        if (turnReports.Count > 0)
        {
            turnReports[turnReports.Count - 1].physDealt += damagePhys;
            turnReports[turnReports.Count - 1].magDealt += damageMag;
        }
    }

    /// <summary>
    /// Each call counts one use and adds the power-up's ExecuteCost, as read at call time, to
    /// coinsSpent.
    /// </summary>
    public void RegisterPowerUpReport(PowerUp powerUp, float damagePhys, float damageMag, int coins, float heal, float shield)
    {
        PowerUpReport report = powerUpReports.Find(r => r.name == powerUp.displayName);
        if (report == null)
        {
            report = new PowerUpReport { name = powerUp.displayName };
            powerUpReports.Add(report);
        }
        report.totalDamagePhysical += damagePhys;
        report.totalDamageMagical += damageMag;
        report.totalCoins += coins;
        report.totalShield += shield;
        report.totalHeal += heal;
        report.uses++;
        report.coinsSpent += powerUp.ExecuteCost;
    }

    /// <summary>
    /// Reports are merged by display name, so two encounters with the same name share one report.
    /// </summary>
    public void RegisterEncounterReport(Encounter encounter, float physToEncounter, float magToEncounter, float physToPlayer, float magToPlayer)
    {
        EncounterReport report = encounterReports.Find(r => r.name == encounter.displayName);
        if (report == null)
        {
            report = new EncounterReport { name = encounter.displayName };
            encounterReports.Add(report);
        }
        report.damageToEncounterPhys += physToEncounter;
        report.damageToEncounterMag += magToEncounter;
        report.damageToPlayerPhys += physToPlayer;
        report.damageToPlayerMag += magToPlayer;
    }
    
    /// <summary>
    /// Counts a turn, charges it to the latest encounter report, and snapshots inventory, health,
    /// shield, coins and time. The snapshot is added only while an encounter is current.
    /// </summary>
    public void RegisterTurn()
    {
        turnsPlayed++;

        if (encounterReports.Count > 0)
        {
            encounterReports[encounterReports.Count - 1].turnsPlayedAgainst++;
        }

        List<string> symbols = new List<string>();
        foreach (SlotSymbol symbol in Main.SpinnerWheelManager.SlotSymbolsInInventory)
        {
            symbols.Add($"{symbol.DisplayName} lvl {symbol.CurrentLevel}");
        }
        
        List<string> powerUps = new List<string>();
        foreach (PowerUpButton powerUpButton in Main.PowerUpsManager.PowerUpButtonsInInventory)
        {
            powerUps.Add($"{powerUpButton.PowerUp.displayName} lvl {powerUpButton.PowerUp.CurrentLevel}");
        }
        
        if (Main.EncounterManager.CurrentEncounter)
        {
            turnReports.Add(new TurnReport
            {
                encounter = Main.EncounterManager.CurrentEncounter.displayName,
                time = Main.AnalysisManager.TimeToTimeString(Main.AnalysisManager.TimePlayed),
                shield = Main.HealthManager.CurrentShield,
                health = Main.HealthManager.CurrentHealth,
                coins = Main.PlayerInventory.TotalCoins,
                symbolsOwned = symbols,
                powerUpsOwned = powerUps,
            });
        }

        // Damage taken in the previous turn is the drop in shield plus the drop in health, clamped
        // at 0. Shield 10→4 and health 50→45 give 11, while a heal from 50 to 60 gives -10, stored
        // as 0. The newest turn keeps 0 until the next snapshot.
        if (turnReports.Count > 1)
        {
            TurnReport prevReport = turnReports[turnReports.Count - 2];
            TurnReport currReport = turnReports[turnReports.Count - 1];

            prevReport.damageTaken = Mathf.Clamp(prevReport.shield - currReport.shield
            + (prevReport.health - currReport.health), 0, Mathf.Infinity);
        }
    }
}
