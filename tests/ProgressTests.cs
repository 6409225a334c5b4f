/*
 * Drives the game through a Harness from its splash screen into the start menu and checks what can
 * be reached from there: the progress screen's lock icons and descriptions, the credits, the quit
 * dialogue from both menus, the cheat keys and console, and slot 0's save. Saved writes a save
 * into a new folder before any Harness exists, so it must run before Started for the game to find
 * the file on its first read. Started then runs the same wait, interact, wait sequence to leave
 * the splash screen. Tests read the screen through the text that "look" returns and game state
 * through Main's managers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// A save folder holding this slot-0 save, as an earlier run left it.
        /// </summary>
        static string Saved(string json)
        {
            // The save goes to Save/saveFile0.save under a new folder; the Save directory is
            // created first because File.WriteAllText does not create missing directories.
            string folder = Harness.NewSaveFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"), json);
            return folder;
        }

        /// <summary>
        /// From the splash screen to the start menu (or the resumed run).
        /// </summary>
        static Harness Started(string saveFolder = null)
        {
            var game = new Harness(saveFolder: saveFolder);
            // Eight seconds for the splash screen, an interact to leave it, and three more so the
            // start menu or resumed run is in place before the test presses anything.
            game.Run("wait 8", "interact", "wait 3");
            return game;
        }

        [Fact]
        public void ProgressIconsAreLockedAsTheSaveSaysAndFocusShowsTheDescription()
        {
            // The save unlocks only the whetstone, so the second chance power-up must be followed
            // by a lock icon and the whetstone must not.
            using var game = Started(Saved("{\"saveGameVersion\":1.1,\"unlockedPowerUpGUIDs\":[\"powerup-whetstone\"]}"));
            game.Run("press m_ProgressButton", "wait 1");
            // Lines are trimmed so leading spaces in the printout don't break the equality checks;
            // a lock icon is expected on the line right after the power-up's own image.
            var lines = game.Run("look").Split('\n').Select(l => l.Trim()).ToList();
            Assert.Equal("[image] lockIcon", lines[lines.IndexOf("[image] PowerUpSecondChance") + 1]);
            Assert.NotEqual("[image] lockIcon", lines[lines.IndexOf("[image] PowerUpWhetstone") + 1]);

            var buttons = game.Host.Buttons("buttonComponent");
            // Several buttons share the name buttonComponent, so the one whose parent holds the
            // whetstone sprite is found by index; press counts from 1, hence the +1, and no match
            // gives FindIndex's -1 and so 0.
            int n = buttons.FindIndex(b => b.transform.parent.GetComponentsInChildren<Image>().Any(i => i.sprite != null && i.sprite.name == "PowerUpWhetstone")) + 1;
            game.Run("press buttonComponent " + n, "wait 0.5");
            // Focusing the whetstone's button shows its description, which begins with the name
            // and a slash.
            Assert.Contains("[text] Whetstone /", game.Run("look"));

            game.Run("press m_BackButton", "wait 1");
            // Back from the progress screen must return to the start menu, where the progress
            // button shows again.
            Assert.Contains("m_ProgressButton", game.Run("look"));
        }

        [Fact]
        public void CreditsOpenAndBackReturnsToTheStartMenu()
        {
            using var game = Started();
            game.Run("press m_CreditsButton", "wait 1");
            var look = game.Run("look");
            Assert.Contains("m_BackButton", look);
            // The credits replace the start menu, so its credits button is gone until back is
            // pressed.
            Assert.DoesNotContain("m_CreditsButton", look);
            game.Run("press m_BackButton", "wait 1");
            Assert.Contains("m_CreditsButton", game.Run("look"));
        }

        [Fact]
        public void QuitAsksFirstFromStartAndPauseMenusAndConfirmingEndsTheProgram()
        {
            using var game = Started();
            game.Run("press m_QuitButton", "wait 1");
            Assert.Contains("Quit the game?", game.Run("look"));
            game.Run("cancel", "wait 1");
            Assert.DoesNotContain("Quit the game?", game.Run("look"));
            // Cancelling only closes the dialogue; Host.Quit must stay false.
            Assert.False(game.Host.Quit);

            // A new game, then the menu key, opens the pause menu, whose quit button must ask the
            // same question.
            game.Run("press m_NewGameButton", "wait 3", "menu", "wait 1", "press m_QuitButton", "wait 1");
            Assert.Contains("Quit the game?", game.Run("look"));
            game.Run("press safetyDialogueConfirmButton");
            Assert.True(game.Host.Quit);
        }

        [Fact]
        public void CheatsShowTheirKeysAddPowerUpsAndTheConsoleShowsTheLog()
        {
            using var game = Started();
            // Typing CHEAT turns the cheats on and shows their key list; P and 1 together then add
            // the power strike.
            game.Run("keys CHEAT", "wait 0.5");
            Assert.Contains("[P] + [1] add powerup power strike", game.Run("look"));
            game.Run("keys P+1", "wait 0.5");
            Assert.Contains(Main.PowerUpsManager.PowerUpsInInventory, p => p.name == "PowerStrike");

            game.Run("keys CONSOLE", "wait 0.5");
            // The console shows the log line written when the cheats were turned on.
            Assert.Contains("Cheats enabled, you little sneak.", game.Run("look"));

            // The new game writes the run's analysis; STATS opens its folder in Windows' file explorer.
            string stats = Harness.Play(out string folder, "wait 8", "interact", "wait 3", "press m_NewGameButton", "wait 3", "keys STATS", "wait 0.5");
            // Play hands back through out the save folder it used, so the expected Analysis path
            // is built from that folder.
            Assert.Contains("Explorer: " + Path.Combine(folder, "Analysis"), stats);
            // Single fails unless exactly one run analysis file was written by that new game.
            string analysis = Directory.GetFiles(Path.Combine(folder, "Analysis"), "runAnalysis_*.json").Single();
            // The file name is expected indented by two spaces under the folder line.
            Assert.Contains("  " + Path.GetFileName(analysis), stats);
        }

        [Fact]
        public void SaveHoldsProgressAndTheRunAndIsReadBackOnTheNextStart()
        {
            // The save holds lasting progress (highscore, boost level, gems, unlocks) and a run
            // paused in the upgrade shop (wasUpgradeShop 1), so starting on it goes straight into
            // that shop.
            string folder = Saved("{\"saveGameVersion\":1.1,\"currentHighscore\":120,\"physicalAttackBoostLevel\":2,\"totalGems\":7,"
                + "\"unlockedPowerUpGUIDs\":[\"powerup-whetstone\"],\"unlockLevelsIndices\":[0,1],\"savedGameSession\":{\"currentEncounterIndex\":1,"
                + "\"encountersDefeatedThisRun\":1,\"currentEncounterQueue\":[1],\"currentLevelIndex\":0,\"currentMaxHealth\":100,"
                + "\"slotSymbolsInInventoryGUIDs\":[\"symbol-sword\",\"symbol-heart\",\"symbol-coin\"],\"slotSymbolLevels\":[1,1,1],\"wasUpgradeShop\":1,\"savedScore\":30}}");
            string file = Path.Combine(folder, "Save", "saveFile0.save");
            SaveData saved;
            using (var game = Started(folder))
            {
                Assert.Equal(GameState.UpgradeShop, game.State);
                // totalGems from the save becomes the inventory's Chips.
                Assert.Equal(7, Main.PlayerInventory.Chips);
                Assert.Equal(120, Main.ScoreManager.CurrentHighscore);
                // Read while the game still runs: the save the game has rewritten is what gets
                // checked, not the test's own JSON.
                saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(file));
            }
            Assert.Equal(120, saved.currentHighscore);
            Assert.Equal(2, saved.physicalAttackBoostLevel);
            Assert.Equal(7, saved.totalGems);
            Assert.Equal(new[] { 0, 1 }, saved.unlockLevelsIndices);
            Assert.Equal(new[] { "powerup-whetstone" }, saved.unlockedPowerUpGUIDs);
            Assert.Equal(1, saved.savedGameSession.currentEncounterIndex);
            // optionsSlotSymbolsGUIDs was not in the written save, so its three entries show the
            // game saved the shop's offers itself.
            Assert.Equal(3, saved.savedGameSession.optionsSlotSymbolsGUIDs.Count);

            // A second start on the same folder must restore the same state, including boost level
            // 2.
            using (var again = Started(folder))
            {
                Assert.Equal(GameState.UpgradeShop, again.State);
                Assert.Equal(7, Main.PlayerInventory.Chips);
                Assert.Equal(2, Main.ModifierManager.PhysicalAttackBoost.CurrentLevel);
            }
        }
    }
}
