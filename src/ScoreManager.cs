/*
 * Tracks the score, the highscore and the chips earned in the current run. Score accumulates
 * through AddScore and chips through RegisterSpawnedChips. Both run values are cleared when the
 * game manager raises its reset-game event, which this component listens to while enabled. A
 * loaded session restores score and chips, and CheckAndUpdateHighscore raises the highscore to the
 * score when the score is larger, then autosaves.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    [SerializeField]
    private int currentScore;

    public int CurrentScore => currentScore;

    [SerializeField]
    private int currentHighscore;

    public int CurrentHighscore
    {
        get => currentHighscore;
        set => currentHighscore = value;
    }

    //For Gui Calculation
    [System.NonSerialized]
    private int chipsEarnedThisRun;

    public int CurrentEncounter => Main.EncounterManager.CurrentEncounterIndex;
    public int ChipsEarnedThisRun => chipsEarnedThisRun;

    [SerializeField]
    private bool debugPrints;

    private void OnEnable()
    {
        Main.GameManager.OnResetGameEnter += HandleResetGameEnter;
    }

    private void OnDisable()
    {
        // Unity's bool check is false once the game manager object is destroyed, so unsubscribing
        // is skipped in that case.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
        }
    }

    private void HandleResetGameEnter()
    {
        ResetCurrentScore();
        chipsEarnedThisRun = 0;
    }

    #region Save & Loading

    public void ApplyLoadedGameSession(GameSession loadedGameSession)
    {
        // The highscore is not restored here. Only the score and chips come from the session.
        currentScore = loadedGameSession.savedScore;
        chipsEarnedThisRun = loadedGameSession.savedChipsEarnedThisRun;
    }

    #endregion

    public void AddScore(int incomingScore, string reason)
    {
        currentScore += incomingScore;

        if (debugPrints)
        {
            Debug.Log($"{incomingScore} points added for {reason} to new total of {currentScore}");
        }
    }

    public void RegisterSpawnedChips(int amount)
    {
        chipsEarnedThisRun += amount;
    }

    private void ResetCurrentScore()
    {
        currentScore = 0;
    }

    public void CheckAndUpdateHighscore()
    {
        currentHighscore = currentScore > currentHighscore ? currentScore : currentHighscore;

        // Saves to the auto slot even when the highscore did not change.
        Main.SaveGameManager.SaveGame(SaveSlot.AUTO, false);
    }
}
