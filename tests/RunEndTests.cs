/*
 * Resumes runs from hand-written saves and plays them to their ends: a won encounter, a lost run,
 * a finished level, the final boss, the endless arena and the upgrade shop's purchases. Resume
 * writes the save and tutorial progress files before creating a seeded Harness, then continues the
 * run from the pause menu; Fight builds the session most tests pass in, and SpinUntil presses the
 * spin button until a wanted state appears. Results are checked in Main's managers, on screen
 * through look, and in the JSON files the game writes under its save folder, which SaveFile reads.
 * Restart disposes a Harness and starts another on the same folder to check what a run keeps
 * across starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using FMODUnity;
using Xunit;

namespace Tests
{
    public class RunEndTests
    {
        /// <summary>
        /// Starts the game on a save whose run is in progress, as SaveGameManager loads it at the
        /// start, and resumes it through the pause menu that the load opens.
        /// </summary>
        static Harness Resume(object session, bool canBuyPowerUps = false, int coins = 0, int seed = 1)
        {
            // A new folder per call keeps one test's saves from reaching another.
            string folder = Harness.NewSaveFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            Directory.CreateDirectory(Path.Combine(folder, "Progress"));
            // Coins are saved by position and rotation; only the number of entries matters, so
            // coins 5 gives a run holding 5 coins.
            var zero = new { x = 0, y = 0, z = 0 };
            var coinList = Enumerable.Repeat(zero, coins).ToArray();
            // The anonymous session becomes a mutable JSON object so the coin lists and a default
            // max health can be added to it.
            var json = JsonSerializer.SerializeToNode(session).AsObject();
            json["coinsPositions"] = JsonSerializer.SerializeToNode(coinList);
            json["coinRotations"] = JsonSerializer.SerializeToNode(coinList);
            // ??= keeps a max health the session already set and fills in 100 otherwise; Fight
            // always sets one, the shop test's session does not.
            json["currentMaxHealth"] ??= 100;
            // Only level 0 is unlocked in this save.
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"),
                JsonSerializer.Serialize(new { saveGameVersion = 1.1f, unlockLevelsIndices = new[] { 0 }, savedGameSession = json }));
            // The tutorial file decides whether power-ups can be bought and lists no tutorials as
            // shown.
            File.WriteAllText(Path.Combine(folder, "Progress", "tutorialProgress.tutProg"),
                JsonSerializer.Serialize(new { tutorialProgressVersion = 1.5f, canBuyPowerUps, tutorialsShown = new string[0] }));
            // The seed fixes the rolls, so tests pick seeds such as 2 or 45 whose spins give the
            // outcome they check.
            var game = new Harness(seed, folder);
            // The continue button resumes the run from the pause menu that the load opens.
            game.Run("wait 8", "interact", "wait 3", "press m_ContinueButton", "wait 1");
            return game;
        }

        static int Coins => Main.PlayerInventory.TotalCoins;

        // A run at level 1's Scarecrow, met third (90 health), with attack symbols that need no skill check.
        static object Fight(int encounterGlobal = 0, int[] queue = null, int maxHealth = 100, int level = 0) => new
        {
            currentMaxHealth = maxHealth, currentEncounterIndex = 3, currentEncounterIndexGlobal = encounterGlobal, encountersDefeatedThisRun = 1, currentEncounterQueue = queue ?? new[] { 1 }, currentLevelIndex = level, savedScore = 100,
            slotSymbolsInInventoryGUIDs = new[] { "symbol-sword", "symbol-venom-dagger" }, slotSymbolLevels = new[] { 1, 1 },
        };

        /// <summary>
        /// Spins and stops the wheels, turn after turn, until the encounter is over.
        /// </summary>
        static void SpinUntil(Harness game, params GameState[] states)
        {
            // The 60-turn cap ends the loop if no wanted state ever comes; the caller's asserts
            // then report the failure.
            for (int i = 0; i < 60 && !states.Contains(game.State); i++) game.Run("press StartStopButton", "wait 1");
        }

        [Fact]
        public void DefeatPaysCoinsChipsAndScoreHealsFullyThenOpensTheShop()
        {
            using var game = Resume(Fight(), coins: 5, seed: 2);
            SpinUntil(game, GameState.EncounterDefeat);
            // Health below maximum shows the Scarecrow hit back, so the full heal checked after
            // the shop opens is real.
            Assert.True(Main.HealthManager.CurrentHealth < Main.HealthManager.MaxHealth);
            game.Run("wait 4");
            Assert.Equal(GameState.UpgradeShop, game.State);
            Assert.Contains(Coins - 5 - 10, new[] { 10, 6, 3, 0 }); // the Scarecrow's reward and a quick kill's
            Assert.Equal(10, Main.PlayerInventory.Chips);
            // The score grows from the saved 100 to 200.
            Assert.Equal(200, Main.ScoreManager.CurrentScore);
            Assert.Equal(Main.HealthManager.MaxHealth, Main.HealthManager.CurrentHealth);
            Assert.Contains("Upgrade shop", game.Run("look"));
        }

        [Fact]
        public void ThreeEqualDiceFacesPayThreeCoinsAFace()
        {
            using var game = Resume(Fight(), seed: 45);
            // At most eight spins, stopping as soon as the triple text appears.
            for (int i = 0; i < 8 && !game.Run("look").Contains("[text] Triple 6!"); i++) game.Run("press StartStopButton", "wait 1");
            Assert.Equal(0, Coins);
            game.Run("wait 2");
            // The coins arrive two seconds after the text: three faces of 6 at 3 coins a face
            // value gives 3 × 6 = 18.
            Assert.Equal(18, Coins);
        }

        static JsonElement SaveFile(Harness game, string folder, string pattern) =>
            JsonDocument.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(game.SaveFolder, folder), pattern).Single())).RootElement;

        [Fact]
        public void GameOverTalliesTheScoreKeepsTheHighscoreEarnsChipsSavesUnlocksAndOpensTheModShop()
        {
            // A max health of 3 lets the Scarecrow end the run.
            using var game = Resume(Fight(maxHealth: 3), coins: 5, seed: 2);
            SpinUntil(game, GameState.GameOver);
            Assert.Equal(GameState.GameOver, game.State);
            game.Run("wait 15");
            string screen = game.Run("look");
            Assert.Contains("[text] GAME OVER", screen);
            // The tally shows the saved score of 100, which becomes the highscore because the save
            // held none.
            Assert.Contains("[text] 100", screen);
            Assert.Equal(100, Main.ScoreManager.CurrentHighscore);
            Assert.Equal(25, Main.PlayerInventory.Chips); // 10 for the score, topped up by the beginner bonus
            var save = SaveFile(game, "Save", "saveFile0.save");
            Assert.Equal(100, save.GetProperty("currentHighscore").GetInt32());
            Assert.Equal(25, save.GetProperty("totalGems").GetInt32());
            Assert.Equal("symbol-venom-dagger", save.GetProperty("unlockedSlotSymbolGUIDs")[0].GetString()); // first in the unlock order

            // The first button ends the session; a back button must then be on screen.
            game.Run("press buttonComponent 1", "wait 2");
            Assert.Equal(GameState.NoGameSession, game.State);
            Assert.Contains("m_BackButton", game.Run("look"));
        }

        [Fact]
        public void RunAnalysisFileHoldsTheEncountersAndTurns()
        {
            using var game = Resume(Fight(), coins: 5, seed: 2);
            SpinUntil(game, GameState.UpgradeShop);
            game.Run("wait 1", "press buttonComponent 1", "wait 1");
            var run = SaveFile(game, "Analysis", "runAnalysis_*.json").GetProperty("list")[0];
            Assert.Equal(1, run.GetProperty("encountersDefeated").GetInt32());
            var encounter = run.GetProperty("encounterReports")[0];
            Assert.Equal("Scarecrow", encounter.GetProperty("name").GetString());
            int turns = run.GetProperty("turnsPlayed").GetInt32();
            // With one encounter fought, the run's turn count, the encounter's and the number of
            // turn reports must all agree.
            Assert.True(turns > 1);
            Assert.Equal(turns, encounter.GetProperty("turnsPlayedAgainst").GetInt32());
            Assert.Equal(turns, run.GetProperty("turnReports").GetArrayLength());
        }

        [Fact]
        public void FirstKillFinishedLevelAndFirstModifierTriggerTheirAchievements()
        {
            // Global encounter 1 with an empty queue makes the Scarecrow the level's last fight,
            // so beating it draws first blood and finishes level 1 in one kill.
            using var game = Resume(Fight(encounterGlobal: 1, queue: new int[0]), coins: 5, seed: 2);
            var steam = Main.SteamManager;
            Assert.False(steam.isFirstBloodUnlocked || steam.isPlainsOfPainUnlocked || steam.isBlackMarketUnlocked);
            SpinUntil(game, GameState.UpgradeShop);
            Assert.True(steam.isFirstBloodUnlocked);
            Assert.True(steam.isPlainsOfPainUnlocked);
            // The achievement is checked in Steamworks too, not only in SteamManager's flag.
            Assert.True(new Steamworks.Data.Achievement("PLAINS_OF_PAIN").State);
            // The next level's achievement must stay locked.
            Assert.False(steam.isTheBlackCemeteryUnlocked);

            game.Run("wait 1", "press buttonComponent 1", "wait 2");
            Assert.Equal(GameState.LevelSelect, game.State); // the level is done: the shop's continue leads back to the map
            game.Run("menu", "wait 1", "press m_ModifierShopButton", "wait 1");
            Assert.Contains("physical damage per level", game.Run("look"));
            game.Run("press buttonComponent 4", "wait 1");
            // The modifier costs 5 of the 10 chips earned, and the first purchase unlocks its
            // achievement.
            Assert.Equal(10 - 5, Main.PlayerInventory.Chips);
            Assert.True(steam.isBlackMarketUnlocked);
        }

        [Fact]
        public void FinishingALevelOpensTheNextOnTheMapAndInTheSaveAndEntersIt()
        {
            using var game = Resume(Fight(encounterGlobal: 1, queue: new int[0]), coins: 5, seed: 2);
            var levels = Main.BalancingConfig.Levels;
            // Level index 1 starts locked, so the later check shows finishing level 0 opened it.
            Assert.False(levels[1].unlocked);
            SpinUntil(game, GameState.UpgradeShop);
            game.Run("wait 1", "press buttonComponent 1", "wait 2");
            Assert.Equal(GameState.LevelSelect, game.State);
            Assert.True(levels[1].unlocked);
            Assert.Contains(1, SaveFile(game, "Save", "saveFile0.save").GetProperty("unlockLevelsIndices").EnumerateArray().Select(i => i.GetInt32()));
            // The level map button tied to the newly opened level is pressed.
            CampaignTests.Press<LevelSelectButton>(game, b => b.Level == levels[1]);
            game.Run("wait 1");
            Assert.Same(levels[1], Main.LevelManager.currentLevel);
            Assert.NotEqual(GameState.LevelSelect, game.State);
        }

        /// <summary>
        /// Starts the game again on what the last one saved, and resumes the run.
        /// </summary>
        static Harness Restart(Harness game)
        {
            // The old Harness is disposed before the new one opens the same save folder, always
            // with seed 2.
            game.Dispose();
            var again = new Harness(2, game.SaveFolder);
            again.Run("wait 8", "interact", "wait 3", "press m_ContinueButton", "wait 1");
            return again;
        }

        [Fact]
        public void ShopOffersAreSavedOnEnteringAndComeBackAfterARestart()
        {
            var game = Resume(Fight(), coins: 5, seed: 2);
            SpinUntil(game, GameState.UpgradeShop);
            var offers = Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol.UniqueID).ToList();
            // The offers on screen must match the GUIDs saved on entering the shop, in the same
            // order.
            Assert.Equal(offers, SaveFile(game, "Save", "saveFile0.save").GetProperty("savedGameSession").GetProperty("optionsSlotSymbolsGUIDs").EnumerateArray().Select(g => g.GetString()));
            using var again = Restart(game);
            Assert.Equal(GameState.UpgradeShop, again.State);
            // After the restart the same offers come back instead of a new roll.
            Assert.Equal(offers, Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol.UniqueID));
        }

        [Fact]
        public void RestartOnTheMapAfterAFinishedLevelResumesAtItsShopNotAFight()
        {
            var game = Resume(Fight(encounterGlobal: 1, queue: new int[0]), coins: 5, seed: 2);
            SpinUntil(game, GameState.UpgradeShop);
            game.Run("wait 1", "press buttonComponent 1", "wait 2");
            Assert.Equal(GameState.LevelSelect, game.State);
            // The run was left on the map after its level ended; the restart must put it back in
            // that shop, whose continue leads to the map again.
            using var again = Restart(game);
            Assert.Equal(GameState.UpgradeShop, again.State);
            Assert.True(Main.BalancingConfig.Levels[1].unlocked);
            again.Run("press buttonComponent 1", "wait 2");
            Assert.Equal(GameState.LevelSelect, again.State);
        }

        [Fact]
        public void BeatingTheFinalBossWinsTheGameAndEndsTheRun()
        {
            // Global encounter 3 on level index 1 with an empty queue puts the Bone King in front;
            // 400 health lets the run last the fight.
            using var game = Resume(Fight(encounterGlobal: 3, queue: new int[0], maxHealth: 400, level: 1), coins: 5, seed: 2);
            Assert.Equal("Bone King", Main.EncounterManager.CurrentEncounter.displayName);
            SpinUntil(game, GameState.GameWon);
            Assert.Equal(GameState.GameWon, game.State);
            // The won story beat: each line waits for the continue button.
            for (int i = 0; i < 8 && !Main.AnalysisManager.CurrentRunAnalysis.gameWon; i++) game.Run("wait 1", "press buttonComponent 1");
            Assert.True(Main.AnalysisManager.CurrentRunAnalysis.gameWon);
            Assert.Equal(GameState.GameWon, game.State);
            Assert.Contains("You have won the game!", game.Run("look"));
            // After the won screen the game moves on to GameOver, and by then the analysis records
            // the win and the save unlocks the arena.
            game.Run("wait 4");
            Assert.Equal(GameState.GameOver, game.State);
            var run = SaveFile(game, "Analysis", "runAnalysis_*.json").GetProperty("list")[0];
            Assert.True(run.GetProperty("gameWon").GetBoolean());
            Assert.Equal(1, SaveFile(game, "Save", "saveFile0.save").GetProperty("arenaModeUnlocked").GetInt32());
        }

        /// <summary>
        /// Presses the button named buttonComponent that sits under a component of type T.
        /// </summary>
        static void Press<T>(Harness game, Func<T, bool> which)
        {
            var buttons = game.Host.Buttons("buttonComponent");
            // A component that matches nothing makes FindIndex return -1, so index 0 is pressed.
            game.Run("press buttonComponent " + (buttons.FindIndex(b => b.GetComponentInParent<T>() is T t && which(t)) + 1));
        }

        [Fact]
        public void EndlessOnceUnlockedRunsTheArenaFromEquipmentAndTheStartShopAndScoresItsDamage()
        {
            string folder = Harness.NewSaveFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            // The save sets arenaModeUnlocked directly, so no game needs to be won first.
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"), "{\"saveGameVersion\":1.1,\"arenaModeUnlocked\":1,\"unlockLevelsIndices\":[0]}");
            using var game = new Harness(2, folder);
            game.Run("wait 8", "interact", "wait 3", "press m_EndlessModeButton", "wait 3");
            // The endless button leads to equipment selection in the Arena level.
            Assert.Equal(GameState.EquipmentSelect, game.State);
            Assert.Equal("Arena", Main.LevelManager.currentLevel.name);
            Press<EquipmentSelectionButton>(game, b => b.equipment.slotSymbol.name == "Sword");
            Press<ContinueButtonManager>(game, c => true);
            game.Run("wait 3");
            Assert.Equal(GameState.UpgradeShop, game.State);
            Assert.Equal(20, Coins); // the arena's start coins

            game.Run("press buttonComponent 1", "wait 6");
            Assert.Equal(GameState.Spinning, game.State);
            // The "(Clone)" suffix is stripped because Unity names instantiated copies with it.
            Assert.Equal("ArenaBrute", Main.EncounterManager.CurrentEncounter.name.Replace("(Clone)", ""));
            Assert.Contains("[text] 01", game.Run("look").Split('\n')); // the first arena fight's counter
            SpinUntil(game, GameState.EncounterAttack);
            game.Run("wait 1");
            // In the arena the damage dealt is the score, shown zero-padded to six digits, so 37
            // reads 000037.
            int damage = Main.EndlessModeManager.CurrentDamageCached;
            Assert.True(damage > 0);
            Assert.Equal(damage, Main.ScoreManager.CurrentScore);
            Assert.Contains("[text] " + damage.ToString().PadLeft(6, '0'), game.Run("look"));

            // A new game started while the counter still ticks up after a hit stops its looping sounds.
            SpinUntil(game, GameState.UpgradeShop);
            game.Run("press buttonComponent 1", "wait 6");
            // Spins in 0.1 second steps until the damage changes, at most 100 times, so the new
            // game below starts while the counter still ticks up.
            for (int i = 0; i < 100 && Main.EndlessModeManager.CurrentDamageCached == damage; i++) game.Run("press StartStopButton", "wait 0.1");
            game.Run("menu", "wait 0.5", "press m_NewGameButton", "press safetyDialogueConfirmButton", "wait 1");
            // FMOD's studio system lists the live instances of the tick-up event; none may remain.
            RuntimeManager.StudioSystem.getEventByID(Main.AudioManager.arenaDamageCounterTickUp.Guid, out var tickUp);
            tickUp.getInstanceList(out var playing);
            Assert.Empty(playing);
        }

        [Fact]
        public void UpgradeShopBuysRerollsRemovesAndContinuesToTheNextEncounter()
        {
            // Fourteen coins, four symbols, three symbol offers and one potion offer, with
            // power-ups buyable, in a run paused in the shop.
            using var game = Resume(new
            {
                currentEncounterIndex = 1, currentEncounterIndexGlobal = 0, encountersDefeatedThisRun = 1, currentEncounterQueue = new[] { 1 }, currentLevelIndex = 0,
                slotSymbolsInInventoryGUIDs = new[] { "symbol-sword", "symbol-coin", "symbol-heart", "symbol-shield" }, slotSymbolLevels = new[] { 1, 1, 1, 1 },
                optionsSlotSymbolsGUIDs = new[] { "symbol-fireball", "symbol-gold-pouch", "symbol-shield" }, optionsPowerUpsGUIDs = new[] { "powerup-potion" }, wasUpgradeShop = 1,
            }, canBuyPowerUps: true, coins: 14);
            Assert.Equal(GameState.UpgradeShop, game.State);
            var symbols = Main.SpinnerWheelManager.SlotSymbolsInInventory;

            game.Run("press optionPrefab(Clone) 1", "wait 1");
            // The fireball costs 5: 14 becomes 9.
            Assert.Equal(9, Coins);
            Assert.Contains(symbols, s => s.UniqueID == "symbol-fireball");
            game.Run("press optionPrefab(Clone) 2", "wait 1");
            Assert.Equal(9, Coins);
            Assert.Equal(5, symbols.Count);
            // The next symbol is refused because five symbols fill the inventory; coins stay at 9.
            Assert.Contains("You can't carry more symbols.", game.Run("look"));

            game.Run("press optionPrefabPowerUps(Clone) 1", "wait 1");
            // The potion costs 4: 9 becomes 5.
            Assert.Equal(5, Coins);
            Assert.Contains(Main.PowerUpsManager.PowerUpsInInventory, p => p.UniqueID == "powerup-potion");

            var before = Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol).ToList();
            // Option 5 rerolls the offers for 2 coins (5 to 3) and cannot be pressed a second
            // time.
            game.Run("press optionPrefab(Clone) 5", "wait 1");
            Assert.Equal(3, Coins);
            Assert.NotEqual(before, Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol).ToList());
            Assert.Contains("button 'optionPrefab(Clone)' is not interactable", game.Run("press optionPrefab(Clone) 5"));

            game.Run("press optionPrefab(Clone) 4", "wait 1", "submit", "wait 1"); // the remove card focuses the first symbol
            Assert.Equal(2, Coins); // 3 paid, half the sword's price refunded
            Assert.Equal(4, symbols.Count);
            Assert.DoesNotContain(symbols, s => s.UniqueID == "symbol-sword");
            game.Run("press optionPrefab(Clone) 3", "wait 1");
            // With only 2 coins left the third option is refused and nothing is paid.
            Assert.Contains("Not enough coins!", game.Run("look"));
            Assert.Equal(2, Coins);

            game.Run("press buttonComponent 1", "wait 3");
            Assert.Equal(GameState.Spinning, game.State);
            // Continuing leads to the next encounter in the queue, the Bandit Chief.
            Assert.Equal("BanditChief", Main.EncounterManager.CurrentEncounter.displayName.Replace(" ", ""));
        }
    }
}
