/// <summary>
/// Names the stages a game session can be in, covering menus, slot spinning and encounter combat
/// rounds, the upgrade shop, and end results.
/// </summary>
[System.Serializable]
public enum GameState
{
    SplashScreen,
    LevelSelect,
    EquipmentSelect,
    NewLevel,
    StoryBeat,
    NewEncounter,
    SetupSlots,
    Spinning,
    ExecutingSlots,
    UsePowerUps,
    PlayerAttack,
    EncounterAttack,
    EncounterDefeat,
    UpgradeShop,
    MoveToNextEncounter,
    GameOver,
    NoGameSession,
    StartNewGame,
    ResetGame,
    NoState,
    GameWon,
    DemoWon
}
