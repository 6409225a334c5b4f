/*
 * Tests the start and pause menus, the settings, the modifier shop, the language choice, progress
 * deletion, tutorial notes and the saving of a run, by driving a Harness with text commands and
 * reading the Main managers or files in the save folder. Started brings a game to the start menu,
 * optionally in an existing save folder; that is how tests check what survives a restart: they
 * dispose one Harness and start another on its SaveFolder. ToEquipment and Equip walk a new run up
 * to the first spin, Press and Buy locate a buttonComponent by the component above it, and
 * SavedChips writes a save that holds only a chip total. One test instead runs the built program
 * as its own process through Harness.Play, and the last test also reuses CampaignTests.Resume and
 * Spin.
 */
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// From the splash screen to the start menu.
        /// </summary>
        static Harness Started(string saveFolder = null)
        {
            var game = new Harness(saveFolder: saveFolder);
            // The wait, interact and wait pass the splash screen and settle on the start menu.
            game.Run("wait 8", "interact", "wait 3");
            return game;
        }

        /// <summary>
        /// Presses the button named buttonComponent under a component of type T that matches.
        /// </summary>
        static string Press<T>(Harness game, System.Func<T, bool> which = null)
        {
            var buttons = game.Host.Buttons("buttonComponent");
            // The press command counts buttons from 1 while FindIndex counts from 0, hence the +1;
            // with no match n is 0.
            int n = buttons.FindIndex(b => b.GetComponentInParent<T>() is T t && (which == null || which(t))) + 1;
            return game.Run("press buttonComponent " + n);
        }

        /// <summary>
        /// A new run (confirmed when the pause menu asks): the first level and its story beat, up
        /// to the equipment selection.
        /// </summary>
        static void ToEquipment(Harness game, bool confirm = false)
        {
            // Without confirm, the second command is a zero-second wait, so one command list
            // serves both cases; the confirm is needed when a run already exists, such as a new
            // game started from the pause menu.
            game.Run("press m_NewGameButton", confirm ? "press safetyDialogueConfirmButton" : "wait 0", "wait 3");
            Press<LevelSelectButton>(game, b => b.Level.name == "PlainsOfPain");
            game.Run("wait 1");
            // Each Continue is preceded by a short wait; four of them carry the story beat through
            // to the equipment selection.
            for (int i = 0; i < 4; i++) { game.Run("wait 0.1"); Press<ContinueButtonManager>(game); }
            game.Run("wait 1");
        }

        /// <summary>
        /// Takes the first three pieces of equipment and continues to the first spin.
        /// </summary>
        static void Equip(Harness game)
        {
            // The three picks are the first equipment button and the two buttonComponent entries
            // right after it in the list.
            int first = game.Host.Buttons("buttonComponent").FindIndex(b => b.GetComponentInParent<EquipmentSelectionButton>() != null) + 1;
            for (int i = 0; i < 3; i++) game.Run("press buttonComponent " + (first + i));
            Press<ContinueButtonManager>(game);
        }

        /// <summary>
        /// What a saved run holds: health, coins, the symbols carried, the score, the shop's offers.
        /// </summary>
        static string SavedRun() => string.Join(" ", Main.HealthManager.CurrentHealth, Main.PlayerInventory.TotalCoins, Main.ScoreManager.CurrentScore,
            string.Join(",", Main.SpinnerWheelManager.SlotSymbolsInInventory.Select(s => s.UniqueID)), string.Join(",", Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol.UniqueID)));

        /// <summary>
        /// A save file left by an earlier run that earned these chips.
        /// </summary>
        static string SavedChips(int chips)
        {
            string folder = Harness.NewSaveFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            // The chip total is stored under totalGems; the tests read it back as
            // PlayerInventory.Chips.
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"), "{\"saveGameVersion\":1.1,\"totalGems\":" + chips + "}");
            return folder;
        }

        /// <summary>
        /// Clicks the mod shop's module of this modifier.
        /// </summary>
        static string Buy(Harness game, Modifier.Type type)
        {
            var buttons = game.Host.Buttons("buttonComponent");
            // The null-conditional makes buttons without a ModDongle above them compare unequal,
            // so only the module of this modifier type matches.
            int n = buttons.FindIndex(b => b.GetComponentInParent<ModDongle>()?.Modifier.ModType == type) + 1;
            return game.Run("press buttonComponent " + n, "wait 0.5");
        }

        [Fact]
        public void MenuPausesAndClosesScreensAndNewGameAsksFirst()
        {
            using var game = Started();
            // The menu command opens the pause menu, which stops time by setting the time scale to
            // 0.
            game.Run("press m_NewGameButton", "wait 3", "menu", "wait 1");
            Assert.True(Main.GameManager.GamePaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("m_ContinueButton", game.Run("look"));

            // Cancel closes only the settings screen and returns to the pause menu, which stays
            // open.
            game.Run("press m_SettingsButton", "wait 1", "cancel", "wait 1");
            var look = game.Run("look");
            Assert.Contains("m_ContinueButton", look);
            Assert.DoesNotContain("buttonResetSettings", look);

            game.Run("press m_NewGameButton", "wait 1");
            Assert.Contains("Start a new game?", game.Run("look"));
            // Cancelling the dialogue dismisses it without starting a run, leaving the game on the
            // level map.
            game.Run("cancel", "wait 1");
            Assert.DoesNotContain("Start a new game?", game.Run("look"));
            Assert.Equal(GameState.LevelSelect, game.State);

            // Pressing menu again closes the pause menu and restores normal time.
            game.Run("menu", "wait 1");
            Assert.False(Main.GameManager.GamePaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("m_ContinueButton", game.Run("look"));
        }

        [Fact]
        public void SettingsControlsAreKeptAfterRestartAndResetRestoresThem()
        {
            var game = Started();
            game.Run("press m_SettingsButton", "wait 1");
            Assert.Contains("no control 'sliderVolumeMusic'", game.Run("set sliderVolumeMusic 0.2")); // the Audio tab is hidden
            // Switching tabs changes which controls exist: the Audio sliders can be set only after
            // tabButtonAudio is on.
            game.Run("set toggleShowTutorialsAgain on", "set tabButtonVideo on", "set qualityDropdown Low", "set sliderScreenshake 0.5", "set toggleCameraMotion off",
                "set tabButtonAudio on", "set sliderVolumeMusic 0.2", "set sliderVolumeSFX 0.3", "set sliderVolumeAmbience 0.4");
            var shown = game.Run("look");
            Assert.Contains("[slider] sliderVolumeMusic 0.2", shown);
            // Only the open Audio tab's controls are listed, so the Video dropdown and the Game
            // toggle are hidden.
            Assert.DoesNotContain("qualityDropdown", shown);
            Assert.DoesNotContain("toggleShowTutorialsAgain", shown);
            game.Run("cancel", "wait 1");
            game.Dispose();

            // A second game in the same save folder shows which settings were written to disk.
            using var again = Started(game.SaveFolder);
            var settings = Main.SettingsManager.Settings;
            // Choosing "Low" is saved as quality level 2; after the reset, level 0 is shown as
            // "High".
            Assert.Equal((2, 0.2f, 0.3f, 0.4f, 0.5f, false, true), (settings.qualityLevel, settings.volumeMusic, settings.volumeSFX, settings.volumeAmbience, settings.screenshakeIntensity, settings.cameraMotion, settings.showTutorialsAgain));
            Assert.Contains("\"qualityLevel\":2", File.ReadAllText(Path.Combine(game.SaveFolder, "settings.settings")));
            // The saved SFX volume is applied to the FMOD bus at start, not only kept in the
            // settings object.
            RuntimeManager.GetBus("bus:/SFX").getVolume(out float sfx);
            Assert.Equal(0.3f, sfx);
            again.Run("press m_SettingsButton", "wait 1");
            Assert.Contains("[toggle] toggleShowTutorialsAgain on", again.Run("look"));
            var look = again.Run("set tabButtonVideo on", "look");
            Assert.Contains("[dropdown] qualityDropdown \"Low\"", look);
            Assert.Contains("[toggle] toggleCameraMotion off", look);
            Assert.Contains("[slider] sliderVolumeMusic 0.2", again.Run("set tabButtonAudio on", "look"));

            // The reset button sits on the Game tab; the Video tab is opened afterwards so the
            // look can show the quality dropdown.
            again.Run("set tabButtonGame on", "press buttonResetSettings", "wait 1", "set tabButtonVideo on");
            settings = Main.SettingsManager.Settings;
            Assert.Equal((0, 0.7f, 0.7f, 0.7f, 1f, true, false), (settings.qualityLevel, settings.volumeMusic, settings.volumeSFX, settings.volumeAmbience, settings.screenshakeIntensity, settings.cameraMotion, settings.showTutorialsAgain));
            Assert.Contains("[dropdown] qualityDropdown \"High\"", again.Run("look"));
        }

        [Fact]
        public void ModifierShopBuysRefusesKeepsLevelsAndRefundsInTheStartMenuOnly()
        {
            var game = Started(SavedChips(30));
            var modifiers = Main.ModifierManager;
            game.Run("press m_ModifierShopButton", "wait 1");
            Buy(game, Modifier.Type.Luck);
            Buy(game, Modifier.Type.Luck);
            // Two Luck levels take the 30 chips down to 10.
            Assert.Equal((2, 10), (modifiers.Luck.CurrentLevel, Main.PlayerInventory.Chips));
            Buy(game, Modifier.Type.Luck);
            // A third Luck level is refused with 10 chips left, so both the level and the chips
            // stay as they were.
            Assert.Equal((2, 10), (modifiers.Luck.CurrentLevel, Main.PlayerInventory.Chips));
            Assert.Contains("Not enough chips", game.Run("wait 1", "look"));
            Buy(game, Modifier.Type.PhysicalAttackBoost);
            // The physical attack boost costs 5, leaving 5 chips.
            Assert.Equal((1, 5), (modifiers.PhysicalAttackBoost.CurrentLevel, Main.PlayerInventory.Chips));

            game.Run("press m_BackButton", "wait 1", "press m_NewGameButton", "wait 3", "menu", "wait 1", "press m_ModifierShopButton", "wait 1");
            // Opened from the pause menu during a run, the shop shows the refund button disabled.
            Assert.Contains("[button] refundButton (disabled)", game.Run("look"));
            game.Dispose();

            using var again = Started(game.SaveFolder);
            modifiers = Main.ModifierManager;
            // After the restart the bought levels and the remaining 5 chips have been restored
            // from the save.
            Assert.Equal((2, 1, 5), (modifiers.Luck.CurrentLevel, modifiers.PhysicalAttackBoost.CurrentLevel, Main.PlayerInventory.Chips));
            again.Run("press m_ModifierShopButton", "wait 1", "press refundButton", "wait 1");
            // The refund in the start menu undoes every level and returns all 25 chips spent, back
            // to 30.
            Assert.Equal((0, 0, 30), (modifiers.Luck.CurrentLevel, modifiers.PhysicalAttackBoost.CurrentLevel, Main.PlayerInventory.Chips));
        }

        [Fact]
        public void OpenLogLocationShowsThePlayerLogOfThisRunInItsFolder()
        {
            // The program runs as its own process, so the opened log location is reported in its
            // standard output.
            string shown = Harness.Play(out string folder, "wait 8", "interact", "wait 3", "press m_SettingsButton", "wait 1",
                "set tabButtonDebug on", "press buttonOpenLogLocation", "wait 0.5");
            Assert.Contains("Explorer: " + folder + "\nSelected: Player.log\n", shown);
            // Player.log sits in the persistent-data folder of this run and records where the
            // settings were saved.
            Assert.Contains("Settings Saved to " + Path.Combine(folder, "settings.settings"), File.ReadAllText(Path.Combine(folder, "Player.log")));
        }

        [Fact]
        public void ChosenLanguageTurnsTheTextsAndIsKeptAfterRestart()
        {
            var game = Started();
            var look = game.Run("press m_SettingsButton", "wait 1", "set languageDropdown Deutsch", "look");
            Assert.Contains("[dropdown] languageDropdown \"Deutsch\"", look);
            // With German chosen, the Video tab's quality option reads "Hoch".
            Assert.Contains("[text] Hoch", game.Run("set tabButtonVideo on", "look"));
            game.Run("cancel", "wait 1");
            game.Dispose();

            using var again = Started(game.SaveFolder);
            again.Run("press m_ModifierShopButton", "wait 1");
            // After the restart the language is still German, as the modifier shop's texts show.
            Assert.Contains("physischer Schaden pro Stufe", again.Run("look"));
        }

        [Fact]
        public void DeleteProgressAsksThenClearsTheSavesAndTheTutorialProgress()
        {
            string folder = SavedChips(30);
            string progress = Path.Combine(folder, "Progress", "tutorialProgress.tutProg");
            Directory.CreateDirectory(Path.GetDirectoryName(progress));
            // A tutorial progress file with turns played and one seen tutorial, so the reset has
            // something to clear.
            File.WriteAllText(progress, "{\"turnsPlayed\":3,\"tutorialsShown\":[\"seen\"],\"tutorialProgressVersion\":1.5}");
            using var game = Started(folder);
            Assert.Equal(30, Main.PlayerInventory.Chips);

            game.Run("press m_SettingsButton", "wait 1", "press buttonDeleteProgress", "wait 1");
            Assert.Contains("Reset all progress?", game.Run("look"));
            // The confirmation dialogue is up, and until it is confirmed nothing is cleared.
            Assert.Equal(30, Main.PlayerInventory.Chips);
            game.Run("press safetyDialogueConfirmButton", "wait 1");
            Assert.Equal(0, Main.PlayerInventory.Chips);
            Assert.Contains("\"totalGems\":0", File.ReadAllText(Path.Combine(folder, "Save", "saveFile0.save")));
            // Deletion rewrites the tutorial progress with turnsPlayed at 0 and drops the seen
            // entries.
            Assert.Contains("\"turnsPlayed\":0,", File.ReadAllText(progress));
            Assert.DoesNotContain("seen", File.ReadAllText(progress));
        }

        [Fact]
        public void TutorialNotesShowOnTheFirstRunAndAgainOnlyWhenAsked()
        {
            var game = Started();
            string progress = Path.Combine(game.SaveFolder, "Progress", "tutorialProgress.tutProg");
            ToEquipment(game);
            Assert.Contains("Pick up to three symbols.", game.Run("look"));
            Equip(game);
            Assert.Contains("Spin, then stop the wheels", game.Run("wait 5", "look"));
            // The equipment note has been recorded as shown, so it will not appear again.
            Assert.Contains("tutorial-equipment-selection", File.ReadAllText(progress));
            // Pressing the note dismisses it and records the first-spin tutorial as seen.
            game.Run("press animationParent", "wait 1");
            Assert.DoesNotContain("Spin, then stop the wheels", game.Run("look"));
            Assert.Contains("tutorial-first-spin", File.ReadAllText(progress));
            game.Dispose();

            var again = Started(game.SaveFolder);
            ToEquipment(again);
            Assert.Equal(GameState.EquipmentSelect, again.State);
            // In the second game both notes are already recorded, so neither is shown.
            Assert.DoesNotContain("Pick up to three symbols.", again.Run("look"));
            Equip(again);
            Assert.DoesNotContain("Spin, then stop the wheels", again.Run("wait 5", "look"));
            again.Run("menu", "wait 1", "press m_SettingsButton", "wait 1", "set toggleShowTutorialsAgain on", "cancel", "wait 1");
            // The run from this game is still in progress, so this new game has to be confirmed.
            ToEquipment(again, confirm: true);
            Assert.Contains("Pick up to three symbols.", again.Run("look"));
            again.Dispose();

            // The first encounter falls in the first spin, the next in the third: the second and third spins' notes close with it.
            using var swords = CampaignTests.Resume(1, string.Join(" ", Enumerable.Repeat("sword", 8)));
            CampaignTests.Spin(swords);
            // After the first spin's defeat, Continue moves on and the wait brings in the next
            // encounter.
            Press<ContinueButtonManager>(swords);
            swords.Run("wait 5");
            CampaignTests.Spin(swords);
            // The second spin shows the critical-hit note.
            Assert.Contains("hit critically", swords.Run("look"));
            CampaignTests.Spin(swords);
            Assert.Equal(GameState.UpgradeShop, swords.State);
            Assert.DoesNotContain("hit critically", swords.Run("look"));
        }
    
        [Fact]
        public void ASavedRunComesBackPausedAtItsShopAndContinues()
        {
            var game = Started();
            ToEquipment(game);
            Equip(game);
            game.Run("wait 5");
            // Pressing StartStopButton every second, for at most 60 rounds, plays turns until the
            // shop is reached, so the loop ends even if the shop never comes.
            for (int i = 0; i < 60 && game.State != GameState.UpgradeShop; i++) game.Run("press StartStopButton", "wait 1");
            Assert.Equal(GameState.UpgradeShop, game.State);
            // A snapshot of the run at the shop, compared with the resumed run after the restart.
            string run = SavedRun();
            game.Run("quit");
            game.Dispose();

            var again = Started(game.SaveFolder);
            // The saved run comes back straight at the upgrade shop, but paused behind the pause
            // menu.
            Assert.Equal(GameState.UpgradeShop, again.State);
            Assert.True(Main.GameManager.GamePaused);
            Assert.Contains("m_ContinueButton", again.Run("look"));
            Assert.Equal(run, SavedRun());
            again.Run("press m_ContinueButton", "wait 1");
            Assert.False(Main.GameManager.GamePaused);
            Assert.Equal(GameState.UpgradeShop, again.State);
            again.Dispose();

            string save = Path.Combine(game.SaveFolder, "Save", "saveFile0.save");
            // Lowering the save's version to 1.0 makes the next start ignore the saved session.
            File.WriteAllText(save, File.ReadAllText(save).Replace("\"saveGameVersion\":1.1", "\"saveGameVersion\":1.0"));
            using var older = Started(game.SaveFolder);
            Assert.Equal(GameState.NoGameSession, older.State);
        }
    }
}
