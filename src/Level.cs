using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Slots/Level", fileName = "Level")]
[System.Serializable]
public class Level : ScriptableObject {
    [SerializeField] public string displayName = "Level";

    public LocalizedString displayNameLocalized;

    /// <summary>
    /// This field is not serialized, so the unlock state lives only at runtime and is restored by
    /// the save system.
    /// </summary>
    [System.NonSerialized] public bool unlocked;
    
    // [INSPECTOR]: The prefab that is spawned when the level is entered. 
    public GameObject levelVisuals;
    
    // [INSPECTOR]: The color scheme that is applied when the level is entered.
    public Color colorText = Color.white;
    public Color colorGraphics = Color.white;
    public ColorSchemeManager.ColorScheme colorScheme;
    
    // [INSPECTOR]: Whether the the currently active color should blend to the colorsceme of the level
    public bool overwriteColors;
    public bool randomizeEncounters;
    public List<Encounter> encounters;

    // [INSPECTOR]: Which achievement is unlocked when this level is completed?
    public string achievementToUnlock;

    // [INSPECTOR]: If this level is about to begin, is there a special story beat / boss fight / cutscene that needs to play?
    public StoryBeat storyBeat;

    public bool includedInDemo;

    /// <summary>
    /// These entries must match the achievement API names configured on Steam, or unlocking fails
    /// to find them.
    /// </summary>
    private static List<string> GetAchievementOptions () {
        // This must correspond  to name of  achievement from the steamworks site.
        return new List<string> {
            "PLAINS_OF_PAIN", 
            "THE_BLACK_CEMETERY",
            "CURSED_SWAMP", 
            "RED_DESERT",
            "SEWERS",
            "CATHEDRAL_OF_SMOKE",
            "THE_CITADEL",
            "THE_PETRIFIED_FOREST",
            "THE_MINISTRY",
            "KINGSLAYER",
            "NONE"
        };
    }

    public void UnlockCorrespondingAchievement () {
        // Both an empty value and "NONE" (in any letter case) mean that no achievement is
        // unlocked.
        if (!string.IsNullOrEmpty(achievementToUnlock) && !achievementToUnlock.Equals("NONE", System.StringComparison.OrdinalIgnoreCase)) {
            Main.SteamManager.UnlockAchievement(achievementToUnlock);
        }
    }
}
