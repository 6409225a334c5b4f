/*
 * Connects to Steam when the object wakes, pumps Steam callbacks every frame and shuts the client
 * down on quit. It also keeps one public bool per achievement as a local mirror of Steam's unlock
 * state. Start fills the mirror after Awake's init, UnlockAchievement sets single flags, and
 * WipeStats refills them after a reset. If init fails, steamOnline turns false and every Steam
 * call below returns early, so the flags keep their default false.
 */
using UnityEngine;
using Steamworks;
using System;
using Steamworks.Data;

public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// Awake resets this to true and only a failed init sets it false, so it gates every method
    /// that touches the Steam client.
    /// </summary>
    private bool steamOnline = true;
    /// <summary>
    /// Until Start has run, these flags hold their default false rather than Steam's state.
    /// </summary>
    public bool isFirstBloodUnlocked;
    public bool isPlainsOfPainUnlocked;
    public bool isTheBlackCemeteryUnlocked;
    public bool isCursedSwampUnlocked;
    public bool isRedDesertUnlocked;
    public bool isSewersUnlocked;
    public bool isCathedralOfSmokeUnlocked;
    public bool isTheCitadelUnlocked;
    public bool isThePetrifiedForestUnlocked;
    public bool isTheMinistryUnlocked;
    public bool isKingslayerUnlocked;
    public bool isBlackMarketUnlocked;

    /// <summary>
    /// Reads each achievement's unlock state from Steam by its API name. These names must match the
    /// switch cases in UnlockAchievement and the wrapper methods.
    /// </summary>
    private void InitializeAchievementsStatus()
    {
        if (!steamOnline) return;

        isFirstBloodUnlocked = new Steamworks.Data.Achievement("FIRST_BLOOD").State;
        isPlainsOfPainUnlocked = new Steamworks.Data.Achievement("PLAINS_OF_PAIN").State;
        isTheBlackCemeteryUnlocked = new Steamworks.Data.Achievement("THE_BLACK_CEMETERY").State;
        isCursedSwampUnlocked = new Steamworks.Data.Achievement("CURSED_SWAMP").State;
        isRedDesertUnlocked = new Steamworks.Data.Achievement("RED_DESERT").State;
        isSewersUnlocked = new Steamworks.Data.Achievement("SEWERS").State;
        isCathedralOfSmokeUnlocked = new Steamworks.Data.Achievement("CATHEDRAL_OF_SMOKE").State;
        isTheCitadelUnlocked = new Steamworks.Data.Achievement("THE_CITADEL").State;
        isThePetrifiedForestUnlocked = new Steamworks.Data.Achievement("THE_PETRIFIED_FOREST").State;
        isTheMinistryUnlocked = new Steamworks.Data.Achievement("THE_MINISTRY").State;
        isKingslayerUnlocked = new Steamworks.Data.Achievement("KINGSLAYER").State;
        isBlackMarketUnlocked = new Steamworks.Data.Achievement("BLACK_MARKET").State;
    }
    void Awake()
    {
        steamOnline = true;
        try
        {
            // An exception here means the Steam client could not be reached, and the catch below
            // switches the manager to offline mode.
            SteamClient.Init(480, true);
        }
        catch (Exception e)
        {
            steamOnline = false;
            Debug.LogException(e);
            Debug.LogError(
                "Something went wrong with Facepunch / Steamworks: " +
                "it's one of these: Steam is closed? Can't find steam_api dll? " +
                "Don't have permission to play app?"
            );
        }
    }

    private void Start()
    {
        // Start runs after Awake, so by this point steamOnline reflects the outcome of init.
        if (!steamOnline) return;

        Debug.Log($"Steam Data, Steam ID = {SteamClient.SteamId}, Steam Name = {SteamClient.Name}");
        Console.WriteLine(SteamApps.GameLanguage);

        // The mirror is filled only once the client is up, so it reflects Steam's stored state.
        InitializeAchievementsStatus();
    }

    private void OnEnable()
    { }

    private void OnDisable()
    { }


    void Update()
    {
        if (!steamOnline) return;
        // Steam callbacks are delivered only when this is pumped, so it runs once per frame while
        // online.
        SteamClient.RunCallbacks();
    }

    void OnApplicationQuit()
    {
        if (!steamOnline) return;
        // Shutdown is paired with a successful Init, which is why the offline case returns above.
        SteamClient.Shutdown();
        Debug.Log("Shutting Down Steam Client from Steam Manager");
    }

    // Achievements
    public void UnlockAchievement(string _achievementName)
    {
        if (!steamOnline) return;

        Achievement achievement = new Achievement(_achievementName);
        // Trigger marks the achievement achieved on Steam. A name with no matching case below is
        // still triggered, but no local flag changes.
        achievement.Trigger();

        switch (_achievementName)
        {
            case "FIRST_BLOOD":
                isFirstBloodUnlocked = true;
                break;
            case "PLAINS_OF_PAIN":
                isPlainsOfPainUnlocked = true;
                break;
            case "THE_BLACK_CEMETERY":
                isTheBlackCemeteryUnlocked = true;
                break;
            case "CURSED_SWAMP":
                isCursedSwampUnlocked = true; 
                break;
            case "RED_DESERT":
                isRedDesertUnlocked = true;
                break;
            case "SEWERS":
                isSewersUnlocked = true;
                break;
            case "CATHEDRAL_OF_SMOKE":
                isCathedralOfSmokeUnlocked = true;
                break;
            case "THE_CITADEL":
                isTheCitadelUnlocked = true;
                break;
            case "THE_PETRIFIED_FOREST":
                isThePetrifiedForestUnlocked = true;
                break;
            case "THE_MINISTRY":
                isTheMinistryUnlocked = true;
                break;
            case "KINGSLAYER":
                isKingslayerUnlocked = true;
                break;
            case "BLACK_MARKET":
                isBlackMarketUnlocked = true;
                break;
        }
    }

    /// <summary>
    /// Parameterless wrappers that pass a fixed API name to UnlockAchievement.
    /// </summary>
    public void UnlockFirstBlood() { UnlockAchievement("FIRST_BLOOD"); }
    public void UnlockPlainsOfPain() { UnlockAchievement("PLAINS_OF_PAIN"); }
    public void UnlockTheBlackCemetery() { UnlockAchievement("THE_BLACK_CEMETERY"); }
    public void UnlockCursedSwamp() { UnlockAchievement("CURSED_SWAMP"); }
    public void UnlockRedDesert() { UnlockAchievement("RED_DESERT"); }
    public void UnlockSewers() { UnlockAchievement("SEWERS"); }
    public void UnlockCathedralOfSmoke() { UnlockAchievement("CATHEDRAL_OF_SMOKE"); }
    public void UnlockTheCitadel() { UnlockAchievement("THE_CITADEL"); }
    public void UnlockThePetrifiedForest() { UnlockAchievement("THE_PETRIFIED_FOREST"); }
    public void UnlockTheMinistry() { UnlockAchievement("THE_MINISTRY"); }
    public void UnlockKingslayer() { UnlockAchievement("KINGSLAYER"); }
    public void UnlockBlackMarket() { UnlockAchievement("BLACK_MARKET"); }


    public void WipeStats()
    {
        if (!steamOnline) return;
        Debug.Log("Wiping Steam Stats");
        // With true, achievements are reset along with stats. StoreStats then commits the reset,
        // and the re-read below turns the mirror flags back to false.
        SteamUserStats.ResetAll(true);
        SteamUserStats.StoreStats();

        InitializeAchievementsStatus();
    }
}
