/*
 * Holds the one current game state and routes every transition through SwitchState. SwitchState
 * fires the exit event of the old state, sets Time.timeScale, records the previous state, then
 * fires the new state's enter event, and for some states it also prints a localized title.
 * PauseGame and UnPauseGame set a flag, Time.timeScale and UI effects, and remember the selected
 * UI object so it can be selected again. Starting a new game and returning to the start screen
 * each run as a coroutine held in startNewGameSequence. While that handle is set, further requests
 * return at once. Both sequences pass through ResetGame first, so reset listeners run before the
 * target state is entered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Main class tracking the current game state.
/// Used by almost every object in the game!
/// </summary>
public class GameManager : MonoBehaviour
{
    #region UI titles
    /// <summary>
    /// Titles printed to the title display when SwitchState enters Spinning (titlePlayerTurn),
    /// PlayerAttack, UsePowerUps, UpgradeShop or EncounterAttack (titleEnemyTurn). NewLevel prints
    /// the current level's own display name instead.
    /// </summary>
    [SerializeField]
    private LocalizedString titlePlayerTurn;
    [SerializeField]
    private LocalizedString titlePlayerAttack;
    [SerializeField]
    private LocalizedString titleUsePowerUps;
    [SerializeField]
    private LocalizedString titleUpgradeShop;
    [SerializeField]
    private LocalizedString titleEnemyTurn;
    #endregion

    #region Debug
    /// <summary>
    /// When true, SwitchState logs every transition together with the object that requested it.
    /// </summary>
    [SerializeField] private bool debugPrints;
    #endregion

    #region References
    /// <summary>
    /// Handle of the running new-game or reset coroutine, used as a lock: while it is non-null,
    /// StartNewGame and ResetToStartScreen return without doing anything. Each sequence sets it
    /// back to null itself once its state switches are done.
    /// </summary>
    private Coroutine startNewGameSequence;
    #endregion

    #region Game state
    /// <summary>
    /// Serialized, so its value shows in the Inspector, but Awake resets it to NoState whatever was
    /// serialized.
    /// </summary>
    [SerializeField]
    private GameState currentGameState = GameState.NoState;
    public GameState CurrentGameState { get { return currentGameState; } }
    /// <summary>
    /// Written only by Awake and SwitchState, and read here only by the debug log line.
    /// </summary>
    private GameState lastGameState = GameState.NoState;

    /// <summary>
    /// Starts true, and Awake also zeroes Time.timeScale, so nothing advances until something
    /// resumes time. PauseGame sets this flag. UnPauseGame and StartNewGameSequence clear it.
    /// </summary>
    private bool gamePaused = true;
    public bool GamePaused { get { return gamePaused; } }
    #endregion

    #region Events
    /// <summary>
    /// One Enter/Exit pair per state, each invoked from SwitchState unless
    /// suppressEnterAndExitEvents is true. Listeners attach with +=, as Gem does in OnEnable.
    /// </summary>
    public Action OnSplashScreenEnter;
    public Action OnSplashScreenExit;
    public Action OnLevelSelectEnter;
    public Action OnLevelSelectExit;
    public Action OnEquipmentSelectEnter;
    public Action OnEquipmentSelectExit;
    public Action OnNewLevelEnter;
    public Action OnNewLevelExit;
    public Action OnStoryBeatEnter;
    public Action OnStoryBeatExit;
    public Action OnNewEncounterEnter;
    public Action OnNewEncounterExit;
    public Action OnSetupSlotsEnter;
    public Action OnSetupSlotsExit;
    public Action OnExecutingSlotsEnter;
    public Action OnExecutingSlotsExit;
    public Action OnUsePowerUpsEnter;
    public Action OnUsePowerUpsExit;
    public Action OnPlayerAttackEnter;
    public Action OnPlayerAttackExit;
    public Action OnEncounterAttackEnter;
    public Action OnEncounterAttackExit;
    public Action OnEncounterDefeatEnter;
    public Action OnEncounterDefeatExit;
    public Action OnUpgradeShopEnter;
    public Action OnUpgradeShopExit;
    public Action OnMoveToNextEncounterEnter;
    public Action OnMoveToNextEncounterExit;
    public Action OnSpinningEnter;
    public Action OnSpinningExit;
    public Action OnGameOverEnter;
    public Action OnGameOverEnterLate;
    public Action OnGameOverExit;
    public Action OnNoGameSessionEnter;
    public Action OnNoGameSessionExit;
    public Action OnStartNewGameEnter;
    public Action OnStartNewGameExit;
    public Action OnResetGameEnter;
    public Action OnResetGameExit;
    public Action OnGameWonEnter;
    public Action OnGameWonExit;
    public Action OnDemoWonEnter;
    public Action OnDemoWonExit;

    /// <summary>
    /// These fire only when a transition crosses between playing and non-playing states as
    /// IsPlayingState defines them. They fire even when the per-state events are suppressed.
    /// </summary>
    public Action OnAnyUIStateEnter;
    public Action OnAnyPlayStateEnter;
    public Action OnHarvestActionFinished;
    public Action OnGamePause;
    public Action OnGameUnPause;
    #endregion

    /// <summary>
    /// The UI object that was selected when PauseGame last ran with a selection, and UnPauseGame
    /// selects it again. A pause with nothing selected keeps the earlier value.
    /// </summary>
    GameObject lastSelected;
    /// <summary>
    /// Set by StartNewGame or ApplyLoadedGameSession. StartNewGameSequence branches on it after its
    /// delay.
    /// </summary>
    GameMode currentGameMode;
    public GameMode CurrentGameMode => currentGameMode;


    /// <summary>
    /// Forces a frozen start: the paused flag is set, timeScale is 0 and both states are NoState
    /// until a transition or UnPauseGame changes them.
    /// </summary>
    void Awake()
    { 
        gamePaused = true;
        Time.timeScale = 0;
        currentGameState = GameState.NoState;
        lastGameState = GameState.NoState;
    }

    public void ApplyLoadedGameSession(GameSession loadedSession)
    {
        // arenaMode true maps to Endless and false to Campaign. The mode is the only thing taken
        // from the session here.
        currentGameMode = loadedSession.arenaMode ? GameMode.Endless : GameMode.Campaign;
    }

    public void UnPauseGame()
    {
        // The event fires before the flag is cleared, so listeners still read GamePaused as true.
        // The game state itself is left unchanged.
        OnGameUnPause?.Invoke();
        gamePaused = false;
        Time.timeScale = 1;
        Main.UIManager.HideAllScreens();
        Main.UIManager.DisableDarkBlur(0.3f);
        Main.UIManager.DisableCameraTilt();

        if (lastSelected)
        {
            EventSystem.current.SetSelectedGameObject(lastSelected);
        }
    }

    public void PauseGame(bool suppressVisualEffects = false)
    {
        // The event fires before the flag is set, so listeners still read GamePaused as false.
        OnGamePause?.Invoke();
        gamePaused = true;

        // The selection is captured before the pause menu opens, so the object restored later is
        // the in-game one.
        if (EventSystem.current.currentSelectedGameObject)
        {
            lastSelected = EventSystem.current.currentSelectedGameObject;
        }
        
        Main.UIManager.OpenPauseMenu(true);

        // With suppressVisualEffects the menu still opens and time still stops; only the blur and
        // the camera tilt are skipped.
        if (!suppressVisualEffects)
        {
            Main.UIManager.EnableDarkBlur(0.3f);
            Main.UIManager.EnableCameraTilt();
        }
        
        Time.timeScale = 0;
    }

    public void StartNewGameSafetyDialog(GameMode mode)
    {
        // Passes StartNewGame with the chosen mode as the dialog's callback, with a localized
        // message as its text.
        Main.UIManager.ShowSafetyDialogue(() => StartNewGame(mode), Main.LocalizationManager.miscNewGameSafetyDialog.GetLocalizedString());
    }

    public void StartNewGame(GameMode mode)
    {
        currentGameMode = mode;

        // While either sequence is running, the request is dropped.
        if (startNewGameSequence != null)
        {
            return;
        }

        // Stops every coroutine on this component before starting the sequence. ResetToStartScreen
        // does not do this.
        StopAllCoroutines();
        startNewGameSequence = StartCoroutine(StartNewGameSequence());
    }

    public void ResetToStartScreen(bool enterModShop = false)
    {
        if (startNewGameSequence != null)
        {
            return;
        }

        startNewGameSequence = StartCoroutine(ResetToStartScreenSequence(enterModShop));
    }

    /// <summary>
    /// Restarts the music and fades to black, then waits. It passes through ResetGame into
    /// NoGameSession with events on, releases the lock, and fades back in with blur. Finally it
    /// pops out the unlock spinners and either opens the mod menu or tilts the camera.
    /// </summary>
    IEnumerator ResetToStartScreenSequence(bool enterModShop = false)
    {
        Main.AudioManager.RestartMusic();
        Main.UIFeedbackManager.FadeToBlack(0.3f);

        // The real-time wait still completes when timeScale is 0, for example when called from the
        // pause menu, where a scaled wait would never finish.
        yield return new WaitForSecondsRealtime(0.3f);

        // Example from Spinning: entering ResetGame keeps a playing state, so timeScale is 1 and
        // no any-state event fires. Entering NoGameSession then fires OnAnyUIStateEnter and sets
        // timeScale to 0.
        SwitchState(GameState.ResetGame, this.gameObject, suppressEnterAndExitEvents: false);
        SwitchState(GameState.NoGameSession, this.gameObject, suppressEnterAndExitEvents: false);

        // No further yields follow, so the remaining steps run in the same frame as the release.
        startNewGameSequence = null;

        Main.UIFeedbackManager.FadeFromBlack(0.3f);

        Main.UIManager.EnableDarkBlur(0.3f);

        Main.UnlockManager.PopOutAllUnlockSpinners(true);

        if (enterModShop)
        {
            Main.UIManager.OpenModMenu();
        }
        else
        {
            Main.UIManager.EnableCameraTilt();
        }
    }

    /// <summary>
    /// Clears the pause flag and UI effects, passes through ResetGame into StartNewGame, waits 0.3
    /// s of real time, then enters the first state for the mode. A mode that matches neither case
    /// stays in StartNewGame, and the lock is still released.
    /// </summary>
    IEnumerator StartNewGameSequence()
    {
        Main.UIManager.DisableDarkBlur(0.3f);
        Main.UIManager.DisableCameraTilt();
        Main.UIManager.HideAllScreens();

        // timeScale is not set here. Entering ResetGame, a playing state, sets it to 1.
        gamePaused = false;
        OnGameUnPause?.Invoke();

        // Example from NoGameSession: entering ResetGame crosses into a playing state, so
        // OnAnyPlayStateEnter fires and timeScale becomes 1.
        SwitchState(GameState.ResetGame, this.gameObject, suppressEnterAndExitEvents: false);
        SwitchState(GameState.StartNewGame, this.gameObject, suppressEnterAndExitEvents: false);

        // messing with visuals while the player is fiddling with the in-game UI looks weird if done immediately after
        yield return new WaitForSecondsRealtime(0.3f);

        switch(currentGameMode)
        {
            case GameMode.Campaign:
                SwitchState(GameState.LevelSelect, this.gameObject, suppressEnterAndExitEvents: false);
                break;
            case GameMode.Endless:
                // Assigned before the switch so that EquipmentSelect enter listeners already read
                // the endless level.
                Main.LevelManager.currentLevel = Main.EndlessModeManager.EndlessModeLevel;
                SwitchState(GameState.EquipmentSelect, this.gameObject, suppressEnterAndExitEvents: false);
                break;
        }
        
        startNewGameSequence = null;
    }

    public void GameOver()
    {
        // The run is marked and saved before the state changes, so game-over listeners see the
        // analysis already stored.
        Main.AnalysisManager.CurrentRunAnalysis.gameOver = true;
        Main.AnalysisManager.SaveAllRunAnalysis();

        Main.AudioManager.PlayEvent(Main.AudioManager.gameOver, this);
        Main.AudioManager.PlayGameOverMusic();

        // GameOver counts as a playing state, so timeScale stays at 1 after this switch.
        SwitchState(GameState.GameOver, this.gameObject);
    }

    // Whenever any script/object wants to change the game state, it uses this method.
    public void SwitchState(GameState newState, GameObject sourceScript, bool suppressEnterAndExitEvents = false)
    {
        // The exit event fires before currentGameState changes, so exit listeners still read the
        // old state. NoState has no exit case.
        if (!suppressEnterAndExitEvents)
        {
            switch (CurrentGameState)
            {
                case GameState.LevelSelect:
                    OnLevelSelectExit?.Invoke();
                    break;
                case GameState.EquipmentSelect:
                    OnEquipmentSelectExit?.Invoke();
                    break;
                case GameState.NewLevel:
                    OnNewLevelExit?.Invoke();
                    break;
                case GameState.StoryBeat:
                    OnStoryBeatExit?.Invoke();
                    break;
                case GameState.NewEncounter:
                    OnNewEncounterExit?.Invoke();
                    break;
                case GameState.SetupSlots:
                    OnSetupSlotsExit?.Invoke();
                    break;
                case GameState.ExecutingSlots:
                    OnExecutingSlotsExit?.Invoke();
                    break;
                case GameState.UsePowerUps:
                    OnUsePowerUpsExit?.Invoke();
                    break;
                case GameState.PlayerAttack:
                    OnPlayerAttackExit?.Invoke();
                    break;
                case GameState.EncounterAttack:
                    OnEncounterAttackExit?.Invoke();
                    break;
                case GameState.EncounterDefeat:
                    OnEncounterDefeatExit?.Invoke();
                    break;
                case GameState.UpgradeShop:
                    OnUpgradeShopExit?.Invoke();
                    break;
                case GameState.MoveToNextEncounter:
                    OnMoveToNextEncounterExit?.Invoke();
                    break;
                case GameState.Spinning:
                    OnSpinningExit?.Invoke();
                    break;
                case GameState.GameOver:
                    OnGameOverExit?.Invoke();
                    break;
                case GameState.NoGameSession:
                    OnNoGameSessionExit?.Invoke();
                    break;
                case GameState.StartNewGame:
                    OnStartNewGameExit?.Invoke();
                    break;
                case GameState.ResetGame:
                    OnResetGameExit?.Invoke();
                    break;
                case GameState.SplashScreen:
                    OnSplashScreenExit?.Invoke();
                    break;
                case GameState.GameWon:
                    OnGameWonExit?.Invoke();
                    break;
                case GameState.DemoWon:
                    OnDemoWonExit?.Invoke();
                    break;
            }
        }

        // enable any on ui state enter event listeners if we are leaving a playing state and going to a UI state
        if (IsPlayingState(currentGameState) && !IsPlayingState(newState))
        {
            OnAnyUIStateEnter?.Invoke();
        }

        // enable any on play state enter event listeners if we are leaving a UI state and going to a playing state
        if (!IsPlayingState(currentGameState) && IsPlayingState(newState))
        {
            OnAnyPlayStateEnter?.Invoke();
        }

        // Runs on every switch, even with events suppressed. States IsPlayingState counts as
        // playing, including menus such as LevelSelect and GameOver, get timeScale 1. NoState and
        // NoGameSession get 0.
        if (IsPlayingState(newState))
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }

        // The state is updated before the enter events below, so enter listeners read the new
        // CurrentGameState and can compare it against the last one.
        lastGameState = currentGameState;
        currentGameState = newState;

        // sourceScript serves only this line, as the name in the message and as the log's context
        // object, which highlights it in the editor when the entry is clicked.
        if (debugPrints)
            Debug.Log($"Switch GameState from {lastGameState} to {currentGameState}, triggered by: {sourceScript.name}", sourceScript);


        if (!suppressEnterAndExitEvents)
        {
            switch (CurrentGameState)
            {
                case GameState.NoState:
                    break;

                case GameState.LevelSelect:
                    OnLevelSelectEnter?.Invoke();
                    break;
                case GameState.EquipmentSelect:
                    OnEquipmentSelectEnter?.Invoke();
                    break;
                case GameState.NewLevel:
                    // Requires LevelManager.currentLevel to be set before switching to NewLevel,
                    // because its localized name is read here.
                    Main.UIFeedbackManager.PrintMessageToTitleDisplay(Main.LevelManager.currentLevel.displayNameLocalized.GetLocalizedString(), 70, 0.5f);
                    OnNewLevelEnter?.Invoke();
                    break;
                case GameState.StoryBeat:
                    OnStoryBeatEnter?.Invoke();
                    break;
                case GameState.NewEncounter:
                    OnNewEncounterEnter?.Invoke();
                    break;
                case GameState.SetupSlots:
                    OnSetupSlotsEnter?.Invoke();
                    break;
                case GameState.ExecutingSlots:
                    OnExecutingSlotsEnter?.Invoke();
                    break;
                case GameState.UsePowerUps:
                    Main.UIFeedbackManager.PrintMessageToTitleDisplay(titleUsePowerUps.GetLocalizedString(), 70, 0.5f);
                    OnUsePowerUpsEnter?.Invoke();
                    break;
                case GameState.PlayerAttack:
                    Main.UIFeedbackManager.PrintMessageToTitleDisplay(titlePlayerAttack.GetLocalizedString(), 70, 0.5f);
                    OnPlayerAttackEnter?.Invoke();
                    break;
                case GameState.EncounterAttack:
                    Main.UIFeedbackManager.PrintMessageToTitleDisplay(titleEnemyTurn.GetLocalizedString(), 70, 0.5f);
                    OnEncounterAttackEnter?.Invoke();
                    break;
                case GameState.EncounterDefeat:
                    OnEncounterDefeatEnter?.Invoke();
                    break;
                case GameState.UpgradeShop:
                    Main.UIFeedbackManager.PrintMessageToTitleDisplay(titleUpgradeShop.GetLocalizedString(), 70, 0.5f);
                    OnUpgradeShopEnter?.Invoke();
                    break;
                case GameState.MoveToNextEncounter:
                    OnMoveToNextEncounterEnter?.Invoke();
                    break;
                case GameState.Spinning:
                    Main.UIFeedbackManager.PrintMessageToTitleDisplay(titlePlayerTurn.GetLocalizedString(), 70, 0.5f);
                    OnSpinningEnter?.Invoke();
                    break;
                case GameState.GameOver:
                    OnGameOverEnter?.Invoke();
                    OnGameOverEnterLate?.Invoke(); // for stuff like Steam achievements, where we need to wait to make sure this Enter event has been triggered
                    break;
                case GameState.NoGameSession:
                    OnNoGameSessionEnter?.Invoke();
                    break;
                case GameState.StartNewGame:
                    OnStartNewGameEnter?.Invoke();
                    break;
                case GameState.ResetGame:
                    OnResetGameEnter?.Invoke();
                    break;
                case GameState.SplashScreen:
                    OnSplashScreenEnter?.Invoke();
                    break;
                case GameState.GameWon:
                   OnGameWonEnter?.Invoke();
                    break;
                case GameState.DemoWon:
                    OnDemoWonEnter?.Invoke();
                    break;
            }
        }
    }

    bool IsPlayingState(GameState state)
    {
        // Only NoState and NoGameSession count as non-playing; every other state, menus and win
        // screens included, counts as playing.
        return state != GameState.NoState && state != GameState.NoGameSession;
    }

}
