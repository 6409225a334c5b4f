using System;
using System.IO;
using System.Linq;
using System.Text.Json;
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
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Save"));
            Directory.CreateDirectory(Path.Combine(folder, "Progress"));
            var zero = new { x = 0, y = 0, z = 0 };
            var coinList = Enumerable.Repeat(zero, coins).ToArray();
            var json = JsonSerializer.SerializeToNode(session).AsObject();
            json["coinsPositions"] = JsonSerializer.SerializeToNode(coinList);
            json["coinRotations"] = JsonSerializer.SerializeToNode(coinList);
            json["currentMaxHealth"] ??= 100;
            File.WriteAllText(Path.Combine(folder, "Save", "saveFile0.save"),
                JsonSerializer.Serialize(new { saveGameVersion = 1.1f, unlockLevelsIndices = new[] { 0 }, savedGameSession = json }));
            File.WriteAllText(Path.Combine(folder, "Progress", "tutorialProgress.tutProg"),
                JsonSerializer.Serialize(new { tutorialProgressVersion = 1.5f, canBuyPowerUps, tutorialsShown = new string[0] }));
            var game = new Harness(seed, folder);
            game.Run("wait 8", "interact", "wait 3", "press m_ContinueButton", "wait 1");
            return game;
        }

        static int Coins => Main.PlayerInventory.TotalCoins;

        // A run at level 1's Scarecrow, met third (90 health), with attack symbols that need no skill check.
        static object Fight(int encounterGlobal = 0, int[] queue = null) => new
        {
            currentEncounterIndex = 3, currentEncounterIndexGlobal = encounterGlobal, encountersDefeatedThisRun = 1, currentEncounterQueue = queue ?? new[] { 1 }, currentLevelIndex = 0, savedScore = 100,
            slotSymbolsInInventoryGUIDs = new[] { "symbol-sword", "symbol-venom-dagger" }, slotSymbolLevels = new[] { 1, 1 },
        };

        /// <summary>
        /// Spins and stops the wheels, turn after turn, until the encounter is over.
        /// </summary>
        static void SpinUntil(Harness game, params GameState[] states)
        {
            for (int i = 0; i < 60 && !states.Contains(game.State); i++) game.Run("press StartStopButton", "wait 1");
        }

        [Fact]
        public void DefeatPaysCoinsChipsAndScoreHealsFullyThenOpensTheShop()
        {
            using var game = Resume(Fight(), coins: 5, seed: int.Parse(Environment.GetEnvironmentVariable("RB_SEED") ?? "1"));
            SpinUntil(game, GameState.EncounterDefeat);
            Assert.True(Main.HealthManager.CurrentHealth < Main.HealthManager.MaxHealth, $"{game.State} {Main.HealthManager.CurrentHealth}");
            int chips = Main.PlayerInventory.Chips, coins = Coins;
            game.Run("wait 4");
            Assert.Equal(GameState.UpgradeShop, game.State);
            Assert.True(new[] { 10, 6, 3, 0 }.Contains(Coins - coins - 10), $"{coins} {Coins}"); // the Scarecrow's reward and a quick kill's
            Assert.Equal(chips + 10, Main.PlayerInventory.Chips);
            Assert.Equal(200, Main.ScoreManager.CurrentScore);
            Assert.Equal(Main.HealthManager.MaxHealth, Main.HealthManager.CurrentHealth);
            Assert.Contains("Upgrade shop", game.Run("look"));
        }

        [Fact]
        public void UpgradeShopBuysRerollsRemovesAndContinuesToTheNextEncounter()
        {
            using var game = Resume(new
            {
                currentEncounterIndex = 1, currentEncounterIndexGlobal = 0, encountersDefeatedThisRun = 1, currentEncounterQueue = new[] { 1 }, currentLevelIndex = 0,
                slotSymbolsInInventoryGUIDs = new[] { "symbol-sword", "symbol-coin", "symbol-heart", "symbol-shield" }, slotSymbolLevels = new[] { 1, 1, 1, 1 },
                optionsSlotSymbolsGUIDs = new[] { "symbol-fireball", "symbol-gold-pouch", "symbol-shield" }, optionsPowerUpsGUIDs = new[] { "powerup-potion" }, wasUpgradeShop = 1,
            }, canBuyPowerUps: true, coins: 14);
            Assert.Equal(GameState.UpgradeShop, game.State);
            var symbols = Main.SpinnerWheelManager.SlotSymbolsInInventory;

            game.Run("press optionPrefab(Clone) 1", "wait 1");
            Assert.Equal(9, Coins);
            Assert.Contains(symbols, s => s.UniqueID == "symbol-fireball");
            game.Run("press optionPrefab(Clone) 2", "wait 1");
            Assert.Equal(9, Coins);
            Assert.Equal(5, symbols.Count);
            Assert.Contains("You can't carry more symbols.", game.Run("look"));

            game.Run("press optionPrefabPowerUps(Clone) 1", "wait 1");
            Assert.Equal(5, Coins);
            Assert.Contains(Main.PowerUpsManager.PowerUpsInInventory, p => p.UniqueID == "powerup-potion");

            var before = Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol).ToList();
            game.Run("press optionPrefab(Clone) 5", "wait 1");
            Assert.Equal(3, Coins);
            Assert.NotEqual(before, Main.UpgradeShopManager.OptionsSlotSymbols.Select(o => o.SlotSymbol).ToList());
            Assert.Contains("button 'optionPrefab(Clone)' is not interactable", game.Run("press optionPrefab(Clone) 5"));

            game.Run("press optionPrefab(Clone) 4", "wait 1", "press slotSymbolInventoryIconPrefab(Clone) 1", "wait 1");
            Assert.Equal(2, Coins); // 3 paid, half the sword's price refunded
            Assert.Equal(4, symbols.Count);
            Assert.DoesNotContain(symbols, s => s.UniqueID == "symbol-sword");
            game.Run("press optionPrefab(Clone) 3", "wait 1");
            Assert.Contains("Not enough coins!", game.Run("look"));
            Assert.Equal(2, Coins);

            game.Run("press buttonComponent 1", "wait 3");
            Assert.Equal(GameState.Spinning, game.State);
            Assert.Equal("BanditChief", Main.EncounterManager.CurrentEncounter.displayName.Replace(" ", ""));
        }
    }
}
