using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the LevelSelect state of a campaign run: shows the level map with one button a level,
/// focuses the next level after a finished one, and enters the level the player picks. Also ends
/// the run when the final boss is beaten.
/// </summary>
public class LevelSelectionManager : MonoBehaviour
{
    [SerializeField] private Transform levelMapParent;
    [SerializeField] private LevelSelectButton levelSelectButtonPrefab;

    private List<LevelSelectButton> levelButtons = new List<LevelSelectButton>();
    private LevelSelectButton currentButton;

    private void Start()
    {
        levelMapParent.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnLevelSelectEnter += HandleLevelSelectEnter;
            Main.GameManager.OnLevelSelectExit += HandleLevelSelectExit;
            Main.GameManager.OnGameWonEnter += HandleGameWonEnter;
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnLevelSelectEnter -= HandleLevelSelectEnter;
            Main.GameManager.OnLevelSelectExit -= HandleLevelSelectExit;
            Main.GameManager.OnGameWonEnter -= HandleGameWonEnter;
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
        }
    }

    /// <summary>
    /// Called after any story beat of the level. The first level of a run goes on to the equipment
    /// choice; a later level goes straight in, because the equipment choice would replace the
    /// symbols of the running game and lead back through the shop to this map.
    /// </summary>
    public void EnterLevel(Level level)
    {
        Main.LevelManager.currentLevel = level;

        if (Main.EncounterManager.EncountersDefeatedThisRun > 0)
        {
            Main.GameManager.SwitchState(GameState.NewLevel, gameObject);
        }
        else
        {
            Main.GameManager.SwitchState(GameState.EquipmentSelect, gameObject);
        }
    }

    public void FocusCurrentButton()
    {
        if (currentButton)
        {
            currentButton.ButtonComponent.Select();
        }
    }

    private void HandleLevelSelectEnter()
    {
        List<Level> levels = Main.BalancingConfig.Levels;
        // The first level is always open; the save only restores the ones unlocked later.
        levels[0].unlocked = true;

        // A new game clears the current level, so a configured level here means the player comes
        // back from it. Its last encounter is beaten, which opened the next level, so that gets the focus.
        int currentIndex = 0;
        if (levels.Contains(Main.LevelManager.currentLevel))
        {
            currentIndex = Main.LevelManager.CurrentLevelIndex;
            if (!Main.EncounterManager.EncountersLeftInLevel)
            {
                currentIndex = Mathf.Min(currentIndex + 1, levels.Count - 1);
            }
        }

        // Buttons are built once; the level list does not change during the game.
        if (levelButtons.Count == 0)
        {
            foreach (Level level in levels)
            {
                LevelSelectButton button = Instantiate(levelSelectButtonPrefab, levelMapParent);
                button.Level = level;
                levelButtons.Add(button);
            }
        }

        levelMapParent.gameObject.SetActive(true);

        foreach (LevelSelectButton button in levelButtons)
        {
            if (button.Level.unlocked)
                button.Unlock();
            else
                button.Lock();
        }

        currentButton = levelButtons[currentIndex];
        FocusCurrentButton();
    }

    private void HandleLevelSelectExit()
    {
        levelMapParent.gameObject.SetActive(false);
    }

    private void HandleGameWonEnter()
    {
        StartCoroutine(GameWonSequence());
    }

    private void HandleGameResetEnter()
    {
        // Stops a running won sequence so it cannot end the next run.
        StopAllCoroutines();
        levelMapParent.gameObject.SetActive(false);
        currentButton = null;
    }

    /// <summary>
    /// Plays the won story beat, records the win in the run analysis, shows the won message, and
    /// then ends the run through the game-over path, which saves the analysis and shows the final
    /// score.
    /// </summary>
    private IEnumerator GameWonSequence()
    {
        yield return StartCoroutine(Main.StoryBeatManager.StoryBeatToGameWon());

        Main.AnalysisManager.CurrentRunAnalysis.gameWon = true;

        Main.AudioManager.PlayEvent(Main.AudioManager.gameWonFanfare, this);
        Main.UIFeedbackManager.PrintMessageToTitleDisplay(Main.LocalizationManager.miscGameWonShort.GetLocalizedString(), 70f, 0.5f);
        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscGameWonMessage.GetLocalizedString(), 70f, 0.5f);

        // Leaves the message up for a while before the game-over screen takes over.
        yield return new WaitForSeconds(3f);

        Main.GameManager.GameOver();
    }
}
