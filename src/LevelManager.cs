/*
 * Holds the level being played, spawns its visuals and applies its color scheme, and drives level
 * entry from the GameManager state events it subscribes to in OnEnable. On new-level entry it
 * prints a message and runs a coroutine that closes the encounter lid, replaces the old visuals,
 * blends colors, shows a title card, loads encounters and then switches to NewEncounter.
 * currentLevel, levelVisuals and currentTitleCard are shared by these handlers, and currentLevel
 * must be set before the new-level event fires.
 */
using UnityEngine;
using UnityEngine.Localization;

public class LevelManager : MonoBehaviour {
    public Level currentLevel;
    public Transform levelVisualsPositionAnchor;
    // [INSPECTOR]: The title card UI prefab used for showing the level name when entering the level
    public TitleCard newLevelTitleCard;

    private GameObject levelVisuals;
    private TitleCard currentTitleCard;

    [SerializeField] private LocalizedString messageEnteringLevel;

    /// <summary>
    /// Finds currentLevel in Levels by reference and returns 0 when it is absent or null, so
    /// UnlockNextLevel would then unlock index 1.
    /// </summary>
    public int CurrentLevelIndex {
        get {
            for (int i = 0; i < Main.BalancingConfig.Levels.Count; i++) {
                if (Main.BalancingConfig.Levels[i] == currentLevel) {
                    return i;
                }
            }
            return 0;
        }
    }

    public void ApplyLoadedGameSession (GameSession loadedSession) {
        if (loadedSession.arenaMode) {
            currentLevel = Main.BalancingConfig.EndlessModeLevel;
        }
        else {
            // Out-of-range saved indices are clamped, so index 12 with 10 levels loads index 9 and
            // -1 loads index 0.
            currentLevel = Main.BalancingConfig.Levels[Mathf.Clamp(loadedSession.currentLevelIndex, 0, Main.BalancingConfig.Levels.Count - 1)];
        }

        levelVisuals = Instantiate(currentLevel.levelVisuals, levelVisualsPositionAnchor.position, Quaternion.identity);
        // Sets the scheme at once, unlike the timed blend used on new-level entry.
        Main.ColorSchemeManager.CurrentColorScheme = currentLevel.colorScheme;
    }

    public void UnlockNextLevel () {
        // Score is granted even when the current level is the last one and nothing more gets
        // unlocked.
        Main.ScoreManager.AddScore(Main.BalancingConfig.scorePerCompletedLevel, "Level Unlock");

        int nextLevelIndex = CurrentLevelIndex + 1;
        if (nextLevelIndex < Main.BalancingConfig.Levels.Count) {
            Main.BalancingConfig.Levels[nextLevelIndex].unlocked = true;
        }
        Main.SaveGameManager.SaveGame();
    }

    public void UnlockAllLevels () {
        for (int i = 0; i < Main.BalancingConfig.Levels.Count; i++) {
            Main.BalancingConfig.Levels[i].unlocked = true;
            Main.SaveGameManager.SaveGame();
        }
    }

    private bool NextLevelAvailable () {
        // True when the encounter manager reports no encounters left in the level.
        return !Main.EncounterManager.EncountersLeftInLevel;
    }

    private void OnEnable () {
        if (Main.GameManager) {
            Main.GameManager.OnNewLevelEnter += HandleOnNewLevelEnter;
            Main.GameManager.OnMoveToNextEncounterEnter += HandleMoveToNextEncounterEnter;
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
            Main.GameManager.OnGameOverEnter += HandleGameOver;
        }
    }

    private void OnDisable () {
        if (Main.GameManager) {
            Main.GameManager.OnNewLevelEnter -= HandleOnNewLevelEnter;
            Main.GameManager.OnMoveToNextEncounterEnter -= HandleMoveToNextEncounterEnter;
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
            Main.GameManager.OnGameOverEnter -= HandleGameOver;
        }
    }

    /// <summary>
    /// With no encounters left the game returns to level select; otherwise it moves on to the next
    /// encounter.
    /// </summary>
    private void HandleMoveToNextEncounterEnter () {
        if (NextLevelAvailable()) {
            Main.GameManager.SwitchState(GameState.LevelSelect, gameObject);
        }
        else {
            Main.GameManager.SwitchState(GameState.NewEncounter, gameObject);
        }
    }

    private void HandleGameResetEnter () {
        currentLevel = null;
        // Stopping coroutines keeps a running NewLevelCoroutine from switching state after the
        // reset.
        StopAllCoroutines();
        ResetLevelVisuals();
    }

    private void HandleGameOver () {
        ResetLevelVisuals();
    }

    private void HandleOnNewLevelEnter () {
        // Reads currentLevel directly, so it throws if the level was not assigned before this
        // state.
        Main.UIFeedbackManager.PrintMessageToDisplay(messageEnteringLevel.GetLocalizedString() + " " + currentLevel.displayNameLocalized.GetLocalizedString());
        StartCoroutine(NewLevelCoroutine());
    }

    private System.Collections.IEnumerator NewLevelCoroutine () {
        Main.LidManager.CloseEncounterLid();
        
        // Clear previous level.
        ResetLevelVisuals();

        // Set up new level.
        levelVisuals = Instantiate(currentLevel.levelVisuals, levelVisualsPositionAnchor.position, Quaternion.identity);
        Main.ColorSchemeManager.BlendTo(currentLevel.colorScheme, Main.ColorSchemeManager.BlendTimeDefault, this);
        
        // Animate title card UI.
        if (currentTitleCard)
            currentTitleCard.AnimateOut();
        currentTitleCard = Instantiate(newLevelTitleCard, Main.EncounterSceneCentrePosition, Quaternion.identity);
        currentTitleCard.Animate(messageEnteringLevel.GetLocalizedString(), currentLevel.displayNameLocalized.GetLocalizedString());

        // Fill the level with encounters.
        Main.EncounterManager.LoadNewLevelEncounters();

        // The card shows for 1.8 s, the lid opens 0.3 s after it animates out, and NewEncounter
        // follows 0.3 s later, about 2.4 s in all.
        yield return new WaitForSeconds(1.8f);
        currentTitleCard.AnimateOut();
        yield return new WaitForSeconds(0.3f);
        Main.LidManager.OpenEncounterLid();
        yield return new WaitForSeconds(0.3f);
        
        Main.GameManager.SwitchState(GameState.NewEncounter, gameObject);
    }

    private void ResetLevelVisuals () {
        // Unity's bool check skips references that are unassigned or already destroyed.
        if (levelVisuals) Destroy(levelVisuals);
        if (currentTitleCard) Destroy(currentTitleCard.gameObject);
    }
}
