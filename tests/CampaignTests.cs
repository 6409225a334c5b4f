using System;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CampaignTests
    {
        /// <summary>
        /// From the start menu's New Game button to the level map.
        /// </summary>
        static Harness NewGame(int seed = 1)
        {
            var game = new Harness(seed);
            game.Run("wait 8", "interact", "press m_NewGameButton", "wait 3");
            return game;
        }

        /// <summary>
        /// Presses the Nth button named buttonComponent that sits under a component of type T
        /// matching the condition (the level map's gates, the equipment choice, the continue button).
        /// </summary>
        static string Press<T>(Harness game, Func<T, bool> which = null)
        {
            var buttons = game.Host.Buttons("buttonComponent");
            int n = buttons.FindIndex(b => b.GetComponentInParent<T>() is T t && (which == null || which(t))) + 1;
            return game.Run("press buttonComponent " + n);
        }

        static string Continue(Harness game) => Press<ContinueButtonManager>(game);

        static void Equip(Harness game, params string[] symbols)
        {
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
            game.Run("wait 5");
            return game;
        }

        [Fact]
        public void InputDuringTheSplashFinishesItsText()
        {
            using var game = new Harness();
            string typing = game.Run("wait 3.9", "look");
            Assert.Contains("A slot", typing);
            Assert.DoesNotContain("A slot machine roguelike", typing);
            Assert.Contains("A slot machine roguelike", game.Run("interact", "look"));
            Assert.Equal(GameState.SplashScreen, game.State);
        }

        [Fact]
        public void NewGameResetsTheRunAndSavesAFreshSession()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            string coins = string.Join(",", Enumerable.Repeat("{\"x\":0,\"y\":0,\"z\":0}", 5));
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"), "{\"saveGameVersion\":1.1,\"unlockLevelsIndices\":[0],\"savedGameSession\":{"
                + "\"currentEncounterIndex\":1,\"currentEncounterIndexGlobal\":1,\"encountersDefeatedThisRun\":1,\"currentEncounterQueue\":[0,1],\"currentLevelIndex\":0,"
                + "\"currentMaxHealth\":150,\"slotSymbolsInInventoryGUIDs\":[\"symbol-sword\",\"symbol-coin\"],\"slotSymbolLevels\":[1,1],\"savedScore\":120,"
                + "\"coinsPositions\":[" + coins + "],\"coinRotations\":[" + coins + "]}}");
            using var game = new Harness(1, folder);
            game.Run("wait 8", "interact", "wait 3");
            Assert.Equal(150f, Main.HealthManager.CurrentHealth);
            Assert.Equal(5, Main.PlayerInventory.TotalCoins);
            Assert.Equal(120, Main.ScoreManager.CurrentScore);

            game.Run("press m_NewGameButton", "press safetyDialogueConfirmButton", "wait 3");
            Assert.Equal(GameState.LevelSelect, game.State);
            Assert.Equal(100f, Main.HealthManager.CurrentHealth);
            Assert.Equal(0, Main.PlayerInventory.TotalCoins);
            Assert.Equal(0, Main.ScoreManager.CurrentScore);
            Assert.Empty(Main.SpinnerWheelManager.SlotSymbolsInInventory);
            Assert.Equal(3, Main.SpinnerWheelManager.Wheels.Count(w => w.Unlocked));
            string save = File.ReadAllText(Path.Combine(folder, "Save", "saveFile0.save"));
            Assert.Contains("\"savedGameSession\":{\"arenaMode\":false,\"currentEncounterIndex\":-1,", save);
            Assert.Contains("\"slotSymbolsInInventoryGUIDs\":[],", save);
        }

        [Fact]
        public void StoryBeatShowsItsLinesAndContinueFinishesThenAdvances()
        {
            using var game = NewGame();
            Press<LevelSelectButton>(game, b => b.Level.name == "PlainsOfPain");
            string typing = game.Run("wait 0.8", "look");
            Assert.Equal(GameState.StoryBeat, game.State);
            Assert.DoesNotContain("The slot machine hums. A road of pain lies ahead.", typing);
            Continue(game);
            Assert.Contains("The slot machine hums. A road of pain lies ahead.", game.Run("look"));
            Continue(game);
            string next = game.Run("wait 0.3", "look");
            Assert.Contains("Spin", next);
            Assert.DoesNotContain("A road of pain", next);
            game.Run("wait 3");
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

            Continue(game);
            Assert.Contains("Choose your equipment first.", game.Run("wait 0.5", "look"));
            Equip(game, "Heart");
            Continue(game);
            Assert.Contains("Pick at least one attack symbol.", game.Run("wait 0.5", "look"));
            Assert.Equal(GameState.EquipmentSelect, game.State);

            Equip(game, "Coin", "Shield", "Sword");
            Continue(game);
            var equipped = Main.SpinnerWheelManager.SlotSymbolsInInventory.Select(s => s.name).ToList();
            Assert.Equal(new[] { "Coin", "Shield", "Sword" }, equipped);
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
            Assert.Contains("[text] Plains of Pain", game.Run("wait 1", "look"));
            string encounter = game.Run("wait 4", "look");
            Assert.Equal("Scarecrow", Main.EncounterManager.CurrentEncounter.displayName);
            Assert.Equal(30f, Main.EncounterManager.CurrentEncounter.CurrentHealth);
            Assert.Contains("[text] Scarecrow", encounter);
            Assert.Contains("[text] 30", encounter);
        }
    }
}
