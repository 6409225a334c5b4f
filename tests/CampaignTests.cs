/*
 * Drives the game with text commands through a Harness and reads its state back from the static
 * Main managers, covering the campaign from the splash screen and a new game through the story
 * beat, the equipment choice, spins, skill checks, power-ups and game over. The helpers build on
 * one another: NewGame reaches the level map, ToEquipment goes on from there to the equipment
 * choice, and FirstSpin equips the given symbols and waits for the first spin. Resume writes a
 * save file into a fresh folder and continues that run instead, so a test can begin mid-run with
 * chosen symbols, health and session fields. Each Harness seeds UnityEngine.Random with the seed
 * given, and the exact wheel results asserted here rely on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests that run several games one after another dispose each Harness before building the
    /// next, because Dispose resets the engine host; the harness assembly also turns off test
    /// parallelization.
    /// </summary>
    public class CampaignTests
    {
        /// <summary>
        /// From the start menu's New Game button to the level map.
        /// </summary>
        static Harness NewGame(int seed = 1)
        {
            var game = new Harness(seed);
            // The first wait, the interact and the second wait take the game from the splash
            // screen to the start menu, the same sequence MenuTests.Started uses; the last wait
            // gives the New Game press time to reach the level map.
            game.Run("wait 8", "interact", "press m_NewGameButton", "wait 3");
            return game;
        }

        /// <summary>
        /// Presses (or only selects) the Nth button named buttonComponent that sits under a component
        /// of type T matching the condition (the level map's gates, the equipment choice, the continue button).
        /// </summary>
        internal static string Press<T>(Harness game, Func<T, bool> which = null, string command = "press")
        {
            var buttons = game.Host.Buttons("buttonComponent");
            // GetComponentInParent looks at the button and its ancestors. FindIndex gives a
            // zero-based position among all buttons of that name, while the command counts from 1,
            // so the third matching button (index 2) becomes "press buttonComponent 3"; when
            // nothing matches, FindIndex returns -1 and n is 0.
            int n = buttons.FindIndex(b => b.GetComponentInParent<T>() is T t && (which == null || which(t))) + 1;
            // Passing "select" instead of "press" lets a test highlight a choice without taking
            // it, as the Heart description check does.
            return game.Run(command + " buttonComponent " + n);
        }

        /// <summary>
        /// With no condition, this takes the first button that sits under a ContinueButtonManager.
        /// </summary>
        static string Continue(Harness game) => Press<ContinueButtonManager>(game);

        static void Equip(Harness game, params string[] symbols)
        {
            // Symbol names are matched against each offer's slot symbol name, one press per name,
            // in the order given.
            foreach (var symbol in symbols) Press<EquipmentSelectionButton>(game, b => b.equipment.slotSymbol.name == symbol);
        }

        /// <summary>
        /// New game, the first level and its story beat, up to the equipment choice.
        /// </summary>
        static Harness ToEquipment(int seed = 1)
        {
            var game = NewGame(seed);
            Press<LevelSelectButton>(game, b => b.Level.name == "PlainsOfPain");
            game.Run("wait 1");
            // A Continue pressed while a line is still typing only finishes that line, as the
            // story beat test shows, so the four presses with short waits are spent both
            // completing and advancing lines until the equipment choice appears.
            for (int i = 0; i < 4; i++) { Continue(game); game.Run("wait 0.1"); }
            game.Run("wait 1");
            return game;
        }

        /// <summary>
        /// With this equipment, up to the first spin.
        /// </summary>
        static Harness FirstSpin(int seed, params string[] symbols)
        {
            var game = ToEquipment(seed);
            Equip(game, symbols);
            Continue(game);
            // The wait covers the level title and the encounter's entrance, after which the game
            // is in its Spinning state.
            game.Run("wait 5");
            return game;
        }

        /// <summary>
        /// Starts the game on a save whose run is in progress at the Bandit Chief, and resumes it.
        /// </summary>
        internal static Harness Resume(int seed, string symbols, string save = "", float maxHealth = 100, string session = "")
        {
            string folder = Harness.NewSaveFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            // Ids are separated by single spaces; each becomes the GUID "symbol-<id>" with level
            // 1, so "fireball whirl clover" yields three GUIDs and levels [1,1,1].
            var ids = symbols.Split(' ');
            // The save string is spliced into the top level just before savedGameSession, and the
            // session string just before slotSymbolsInInventoryGUIDs, so both must end with a
            // comma; the session stands at encounter index 1 of the queue [0,1] on level 0, with
            // one encounter already defeated.
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"), "{\"saveGameVersion\":1.1,\"unlockLevelsIndices\":[0]," + save + "\"savedGameSession\":{"
                + "\"currentEncounterIndex\":1,\"currentEncounterIndexGlobal\":1,\"encountersDefeatedThisRun\":1,\"currentEncounterQueue\":[0,1],\"currentLevelIndex\":0,\"currentMaxHealth\":" + maxHealth + "," + session
                + "\"slotSymbolsInInventoryGUIDs\":[" + string.Join(",", ids.Select(i => "\"symbol-" + i + "\"")) + "],\"slotSymbolLevels\":[" + string.Join(",", ids.Select(i => "1")) + "]}}");
            var game = new Harness(seed, folder);
            // Pressing m_ContinueButton on the start menu resumes the saved session rather than
            // starting a new one.
            game.Run("wait 8", "interact", "wait 3", "press m_ContinueButton", "wait 3");
            return game;
        }

        /// <summary>
        /// Stops the three wheels and lets the turn play out.
        /// </summary>
        internal static void Spin(Harness game) => game.Run("press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.3", "press StartStopButton", "wait 10");

        [Fact]
        public void InputDuringTheSplashFinishesItsText()
        {
            using var game = new Harness();
            // At 4.1 seconds the subtitle is still typing: its first letters are on screen but not
            // the whole line.
            string typing = game.Run("wait 4.1", "look");
            Assert.Contains("Sub", typing);
            Assert.DoesNotContain("Subtitle placeholder", typing);
            // A single interact completes the typing at once, yet the game stays on the splash
            // screen.
            Assert.Contains("Subtitle placeholder", game.Run("interact", "look"));
            Assert.Equal(GameState.SplashScreen, game.State);
        }

        [Fact]
        public void NewGameResetsTheRunAndSavesAFreshSession()
        {
            string folder = Harness.NewSaveFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            // The same five zero vectors serve as both the coin positions and the coin rotations;
            // the loaded run counts one coin per entry, as the later assertion of five coins
            // shows.
            string coins = string.Join(",", Enumerable.Repeat("{\"x\":0,\"y\":0,\"z\":0}", 5));
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"), "{\"saveGameVersion\":1.1,\"unlockLevelsIndices\":[0],\"savedGameSession\":{"
                + "\"currentEncounterIndex\":1,\"currentEncounterIndexGlobal\":1,\"encountersDefeatedThisRun\":1,\"currentEncounterQueue\":[0,1],\"currentLevelIndex\":0,"
                + "\"currentMaxHealth\":150,\"slotSymbolsInInventoryGUIDs\":[\"symbol-sword\",\"symbol-coin\"],\"slotSymbolLevels\":[1,1],\"savedScore\":120,"
                + "\"coinsPositions\":[" + coins + "],\"coinRotations\":[" + coins + "]}}");
            using var game = new Harness(1, folder);
            // Merely reaching the start menu already loads the saved session's health, coins and
            // score.
            game.Run("wait 8", "interact", "wait 3");
            Assert.Equal(150f, Main.HealthManager.CurrentHealth);
            Assert.Equal(5, Main.PlayerInventory.TotalCoins);
            Assert.Equal(120, Main.ScoreManager.CurrentScore);

            // Because a session exists, New Game asks first, so the safety dialogue has to be
            // confirmed.
            game.Run("press m_NewGameButton", "press safetyDialogueConfirmButton", "wait 3");
            Assert.Equal(GameState.LevelSelect, game.State);
            Assert.Equal(100f, Main.HealthManager.CurrentHealth);
            Assert.Equal(0, Main.PlayerInventory.TotalCoins);
            Assert.Equal(0, Main.ScoreManager.CurrentScore);
            Assert.Empty(Main.SpinnerWheelManager.SlotSymbolsInInventory);
            Assert.Equal(3, Main.SpinnerWheelManager.Wheels.Count(w => w.Unlocked));
            string save = File.ReadAllText(Path.Combine(folder, "Save", "saveFile0.save"));
            // The session written after the reset has encounter index -1 and an empty symbol list.
            Assert.Contains("\"savedGameSession\":{\"arenaMode\":false,\"currentEncounterIndex\":-1,", save);
            Assert.Contains("\"slotSymbolsInInventoryGUIDs\":[],", save);
        }

        [Fact]
        public void StoryBeatShowsItsLinesAndContinueFinishesThenAdvances()
        {
            using var game = NewGame();
            Press<LevelSelectButton>(game, b => b.Level.name == "PlainsOfPain");
            // At 0.8 seconds the story beat's first line has not finished typing.
            string typing = game.Run("wait 0.8", "look");
            Assert.Equal(GameState.StoryBeat, game.State);
            Assert.DoesNotContain("The slot machine hums. A road of pain lies ahead.", typing);
            Continue(game);
            Assert.Contains("The slot machine hums. A road of pain lies ahead.", game.Run("look"));
            // The first Continue finished the line; this second one moves on to the next line.
            Continue(game);
            string next = game.Run("wait 0.3", "look");
            Assert.Contains("Spin", next);
            Assert.DoesNotContain("A road of pain", next);
            game.Run("wait 3");
            // After the last line has had time to type out, one more Continue ends the beat.
            Continue(game);
            game.Run("wait 1");
            Assert.Equal(GameState.EquipmentSelect, game.State);
        }

        [Fact]
        public void EquipmentChoiceKeepsThreeNeedsAnAttackAndFillsTheWheels()
        {
            using var game = ToEquipment();
            Assert.Equal(GameState.EquipmentSelect, game.State);
            var offered = Main.EquipmentSelectionManager.GetComponentsInChildren<EquipmentSelectionButton>().Select(b => b.equipment.slotSymbol.name);
            Assert.Equal(new[] { "Sword", "Heart", "Coin", "Shield" }, offered);
            var look = game.Run("look");
            Assert.All(offered, name => Assert.Contains("[image] Symbol" + name, look));
            // Selecting only shows the Heart's description; it does not equip it.
            Press<EquipmentSelectionButton>(game, b => b.equipment.slotSymbol.name == "Heart", "select");
            Assert.Contains("Restores 10 health.", game.Run("wait 1", "look"));

            // With nothing picked, Continue is refused and a message is shown.
            Continue(game);
            Assert.Contains("Choose your equipment first.", game.Run("wait 0.5", "look"));
            Equip(game, "Heart");
            Continue(game);
            // A Heart alone is refused as well, because at least one attack symbol is required.
            Assert.Contains("Pick at least one attack symbol.", game.Run("wait 0.5", "look"));
            Assert.Equal(GameState.EquipmentSelect, game.State);

            // The Heart was picked first, so after three more picks the inventory holds only Coin,
            // Shield and Sword, in the order they were picked.
            Equip(game, "Coin", "Shield", "Sword");
            Continue(game);
            var equipped = Main.SpinnerWheelManager.SlotSymbolsInInventory.Select(s => s.name).ToList();
            Assert.Equal(new[] { "Coin", "Shield", "Sword" }, equipped);
            // Every symbol shown on any wheel comes from the equipped set.
            Assert.All(Main.SpinnerWheelManager.Wheels.SelectMany(w => w.SlotSymbolDisplays), d => Assert.Contains(d.slotSymbol.name, equipped));
            Assert.Equal(GameState.NewLevel, game.State);
        }

        [Fact]
        public void LevelShowsItsTitleThenTheEncounterWithNameAndHealth()
        {
            using var game = ToEquipment();
            Equip(game, "Sword");
            Continue(game);
            Assert.Equal(GameState.NewLevel, game.State);
            // One second in, the level title shows; four seconds later the encounter has appeared.
            Assert.Contains("[text] Plains of Pain", game.Run("wait 1", "look"));
            string encounter = game.Run("wait 4", "look");
            Assert.Equal("Scarecrow", Main.EncounterManager.CurrentEncounter.displayName);
            Assert.Equal(30f, Main.EncounterManager.CurrentEncounter.CurrentHealth);
            Assert.Contains("[text] Scarecrow", encounter);
            Assert.Contains("[text] 30", encounter);
        }

        [Fact]
        public void StopButtonStopsTheWheelsLeftToRightAndTheSymbolsExecute()
        {
            using var game = FirstSpin(12, "Sword", "Coin", "Shield");
            var wheels = Main.SpinnerWheelManager.Wheels.Take(3).ToList();
            Assert.Equal(GameState.Spinning, game.State);
            Assert.All(wheels, w => Assert.True(w.IsSpinning));
            for (int stopped = 1; stopped <= 3; stopped++)
            {
                game.Run("press StartStopButton", "wait 0.5");
                // After the k-th press the first k wheels have stopped and the rest still spin:
                // for k = 2, two falses followed by true, true, cut to three, gives false, false,
                // true.
                Assert.Equal(new[] { false, false, false }.Take(stopped).Concat(new[] { true, true }).Take(3), wheels.Select(w => w.IsSpinning));
            }
            // With seed 12 the stopped wheels show Coin, Sword and Shield, in that order.
            Assert.Equal(new[] { "Coin", "Sword", "Shield" }, wheels.Select(w => w.SelectedSymbol.name));
            var shown = game.Run("look").Split('\n').Where(l => l.StartsWith("[image] Symbol")).Take(3);
            Assert.Equal(new[] { "[image] SymbolCoin", "[image] SymbolSword", "[image] SymbolShield" }, shown);
            game.Run("wait 4");
            // The Sword took the Scarecrow from 30 to 20, the Coin gave 2 coins and the Shield
            // gave 8 shield.
            Assert.Equal(20f, Main.EncounterManager.CurrentEncounter.CurrentHealth);
            Assert.Equal(2, Main.PlayerInventory.TotalCoins);
            Assert.Equal(8f, Main.HealthManager.CurrentShield);
            game.Run("wait 3");
            Assert.Equal(4f, Main.HealthManager.CurrentShield); // the Scarecrow's attack of 4 meets the shield first
            Assert.Equal(100f, Main.HealthManager.CurrentHealth);
        }

        [Fact]
        public void DefeatEncounterCheatKeyWorksOnlyWithCheatsOn()
        {
            using var game = FirstSpin(1, "Sword");
            // Without cheats enabled, K leaves the encounter untouched.
            game.Run("keys K", "wait 1");
            Assert.Equal(GameState.Spinning, game.State);
            Assert.Equal(30f, Main.EncounterManager.CurrentEncounter.CurrentHealth);
            // Typing CHEAT turns cheats on, and the K hint appears on screen.
            Assert.Contains("[K] defeat encounter", game.Run("keys CHEAT", "wait 0.5", "look"));
            game.Run("keys K", "wait 1");
            Assert.Equal(GameState.EncounterDefeat, game.State);
            Assert.Equal(1, Main.EncounterManager.EncountersDefeatedThisRun);
        }

        [Fact]
        public void SkillCheckTakesInteractAndScalesTheValueAndRespinRespins()
        {
            var game = Resume(3, "fireball whirl clover");
            // With seed 3 this lands Fireball, Whirl, Whirl, and the 1.6-second wait leaves the
            // skill check prompt showing.
            game.Run("press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.3", "press StartStopButton", "wait 1.6");
            var wheels = Main.SpinnerWheelManager.Wheels;
            Assert.Equal(new[] { "Fireball", "Whirl", "Whirl" }, wheels.Take(3).Select(w => w.SelectedSymbol.name));
            Assert.Contains("Skill check! Press to stop.", game.Run("look"));
            game.Run("wait 1");
            // A second later the Bandit Chief still has its full 20 health, since the check has
            // not yet been answered.
            Assert.Equal(20f, Main.EncounterManager.CurrentEncounter.CurrentHealth);
            game.Run("interact", "wait 0.3");
            float damage = 20f - Main.EncounterManager.CurrentEncounter.CurrentHealth;
            // The damage depends on when interact stopped the check, so only the range from 1 to
            // 11 is asserted.
            Assert.InRange(damage, 1f, 11f);
            game.Run("wait 1");
            Assert.True(wheels[0].IsSpinning);
            // Disposing resets the engine host before Resume builds a second game.
            game.Dispose();

            // The aiming check: a press in its intro counts at the crosshairs' accuracy, and the shop ends a running check.
            using var pouch = Resume(1, "gold-pouch");
            pouch.Run("press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.85");
            Assert.True(Main.SkillCheckManager.SkillCheckInProgress); // the check is up, in its half-second intro
            pouch.Run("interact");
            // The interact came during the check's intro, and the result reports 54% accuracy.
            Assert.Contains("54% accuracy", pouch.Run("wait 0.55", "look"));
            pouch.Run("wait 0.2");
            Assert.Equal(2, Main.PlayerInventory.TotalCoins); // 54% of the pouch's 3 coins, not all 3
            pouch.Run("wait 1");
            Assert.True(Main.SkillCheckManager.SkillCheckInProgress); // the next wheel's check
            // The cheat defeats the encounter while the next wheel's check is still running.
            pouch.Run("keys CHEAT", "keys K", "wait 4");
            Assert.Equal(GameState.UpgradeShop, pouch.State);
            Assert.False(Main.SkillCheckManager.SkillCheckInProgress);
        }

        [Fact]
        public void EncounterAttackKillsThenTheReviveIsUsedThenTheRunEnds()
        {
            // The reviveLevel field goes into the top level of the save, and the run starts with a
            // maximum health of only 3.
            using var game = Resume(1, "coin", "\"reviveLevel\":1,", maxHealth: 3);
            Spin(game);
            Assert.Equal(GameState.Spinning, game.State);
            // After the first spin one revive has been used and health stands at the full 3 again,
            // so the run keeps spinning.
            Assert.Equal(1, Main.HealthManager.RevivesUsedThisRun);
            Assert.Equal(3f, Main.HealthManager.CurrentHealth);
            Spin(game); // the Bandit Chief's second turn raises its shield
            Spin(game);
            // The third spin's attack brings health to 0 and ends the run.
            Assert.Equal(0f, Main.HealthManager.CurrentHealth);
            Assert.Equal(GameState.GameOver, game.State);
        }

        [Fact]
        public void PowerUpSpendsCoinsAndWorksUntilTheCoinsRunOutAndContinueEndsThePhase()
        {
            // The session sets a maximum shield of 50 and carries the barrier power-up at level 1.
            var game = Resume(1, "coin", session: "\"currentMaxShield\":50,\"powerUpsInInventoryGUIDs\":[\"powerup-barrier\"],\"powerUpLevels\":[1],");
            game.Run("press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.3", "press StartStopButton", "wait 4");
            Assert.Equal(GameState.UsePowerUps, game.State);
            Assert.Equal(10, Main.PlayerInventory.TotalCoins);
            // One use costs 2 coins (10 to 8) and adds 15 shield.
            game.Run("press powerUpButtonPrefab(Clone)", "wait 0.5");
            Assert.Equal(8, Main.PlayerInventory.TotalCoins);
            Assert.Equal(15f, Main.HealthManager.CurrentShield);
            // Four presses at 2 coins each spend the remaining 8 coins exactly.
            game.Run("press powerUpButtonPrefab(Clone)", "press powerUpButtonPrefab(Clone)", "press powerUpButtonPrefab(Clone)", "press powerUpButtonPrefab(Clone)", "wait 0.5");
            Assert.Equal(0, Main.PlayerInventory.TotalCoins);
            Assert.Equal(60f, Main.HealthManager.CurrentShield); // the shield outgrows its max once, then is full
            // With 0 coins, a further press is refused with a message, and the phase does not end.
            Assert.Contains("Not enough coins!", game.Run("press powerUpButtonPrefab(Clone)", "wait 0.5", "look"));
            Assert.Equal(GameState.UsePowerUps, game.State);
            // Continue closes the power-up phase and hands the turn to the encounter's attack.
            Continue(game);
            Assert.Equal(GameState.EncounterAttack, game.State);
            game.Dispose();

            // Lucky Find pays from its minimum up to its maximum; a new game during its lights stops their looping sound.
            var find = Resume(1, "coin", session: "\"powerUpsInInventoryGUIDs\":[\"powerup-lucky-find\"],\"powerUpLevels\":[1],");
            find.Run("press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.3", "press StartStopButton", "wait 4");
            var gains = new List<int>();
            for (int i = 0; i < 12; i++)
            {
                int coins = Main.PlayerInventory.TotalCoins;
                find.Run("press powerUpButtonPrefab(Clone)", "wait 0.5");
                // Adding back the cost of 1 gives the find's payout: going from 5 coins to 7
                // records 7 - 5 + 1 = 3.
                gains.Add(Main.PlayerInventory.TotalCoins - coins + 1); // a use costs 1
            }
            // Twelve uses with seed 1 are enough to see both the minimum and the maximum of the
            // ordinary range.
            Assert.Equal((1, 6), (gains.Min(), gains.Where(g => g != 10).Max())); // 1 to 6 coins, or the critical 10
            find.Dispose();

            using var lights = Resume(5, "coin", session: "\"powerUpsInInventoryGUIDs\":[\"powerup-lucky-find\"],\"powerUpLevels\":[1],");
            lights.Run("press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.3", "press StartStopButton", "wait 4");
            lights.Run("press powerUpButtonPrefab(Clone)", "wait 1.15"); // a critical find: the last of its five light sweeps runs
            // The FMOD Studio event description of the light-bulb blink loop, looked up by its
            // GUID, lets the test count that sound's live instances.
            RuntimeManager.StudioSystem.getEventByID(Main.AudioManager.lightBulbBlinkLoop.Guid, out var blink);
            Assert.NotEmpty(Loops(blink));
            // Starting a new game from the pause menu during the lights must stop every blink
            // instance.
            lights.Run("menu", "press m_NewGameButton", "press safetyDialogueConfirmButton", "wait 3");
            Assert.Equal(GameState.LevelSelect, lights.State);
            Assert.Empty(Loops(blink));
        }

        static EventInstance[] Loops(EventDescription sound)
        {
            // getInstanceList fills the array with the event's current instances, so an empty
            // array means the sound is not playing.
            sound.getInstanceList(out var playing);
            return playing;
        }

        [Fact]
        public void PowerUpPressedOutsideItsPhaseDoesNothing()
        {
            string coins = "[" + string.Join(",", Enumerable.Repeat("{\"x\":0,\"y\":0,\"z\":0}", 5)) + "]";
            using var game = Resume(1, "coin", session: "\"powerUpsInInventoryGUIDs\":[\"powerup-barrier\"],\"powerUpLevels\":[1],\"coinsPositions\":" + coins + ",\"coinRotations\":" + coins + ",");
            Assert.Equal(GameState.Spinning, game.State);
            // During the spin the power-up button cannot be used; both presses report that, and
            // the second one's output is the one checked.
            Assert.Contains("is not interactable", game.Run("press powerUpButtonPrefab(Clone)", "wait 0.5", "press powerUpButtonPrefab(Clone)"));
            // The five coins from the save and the zero shield are unchanged.
            Assert.Equal((5, 0f), (Main.PlayerInventory.TotalCoins, Main.HealthManager.CurrentShield));
        }

        [Fact]
        public void ThreeBonusSymbolsCarryTheBonusOverAndHeartsHeal()
        {
            using var game = Resume(7, "clover heart");
            Spin(game);
            // The Bandit Chief's attack leaves 96 health, and the turn comes back to spinning.
            Assert.Equal(96f, Main.HealthManager.CurrentHealth);
            Assert.Equal(GameState.Spinning, game.State);
            Assert.Equal(0.6f, Main.BonusManager.TempBonusAttackPhysical, 3); // three clovers' 0.2 each, kept into this spin
            game.Run("press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.3", "press StartStopButton", "wait 0.6");
            Assert.Equal(new[] { "Heart", "Heart", "Clover" }, Main.SpinnerWheelManager.Wheels.Take(3).Select(w => w.SelectedSymbol.name));
            game.Run("wait 4");
            // The hearts bring health from 96 back to exactly 100, the maximum health Resume
            // writes by default.
            Assert.Equal(100f, Main.HealthManager.CurrentHealth);
        }
    }
}
