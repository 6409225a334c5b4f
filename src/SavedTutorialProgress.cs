/*
 * Tutorial progress that SaveGameManager serializes to its own version-checked file.
 */
using System.Collections.Generic;

[System.Serializable]
public class SavedTutorialProgress
{
    public int turnsPlayed;

    public bool canBuyPowerUps;
    public bool firstSymbolBought;
    public List<string> tutorialsShown;

    public float tutorialProgressVersion;

    public SavedTutorialProgress()
    {
        // default initialization
        turnsPlayed = 0;
        canBuyPowerUps = false;
        firstSymbolBought = false;
        tutorialsShown = new List<string>();
        // Stamping the current version lets fresh defaults pass the load-time check.
        tutorialProgressVersion = SaveGameManager.TutorialProgressVersion;
    }
}
