/*
 * Tracks which slot symbols and power-ups the player has from the start, which have been unlocked,
 * and the per-run pools that shop offers are drawn from. Start fills the start lists, and the
 * CheckIfUnlockSomething coroutine picks newly reachable items from the interleaved unlock order,
 * records them, spawns a spinner icon for each item that has a sprite and then saves the game. On
 * a game reset, each pool is rebuilt from its start and unlocked lists and the rotating pool
 * indices return to zero. The two GetRandomUnlocked methods then scan those pools from a
 * remembered index, so successive offers rotate through them. Spinners register in currentSpinners
 * and are popped out together once a realtime timer has run down.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UnlockManager : MonoBehaviour
{
    /// <summary>
    /// Unlock candidates in priority order. CheckIfUnlockSomething interleaves this list with the
    /// symbol list, so position here decides which item wins when the unlock count is limited.
    /// </summary>
    [SerializeField] private List<PowerUp> unlockOrderPowerUps = new List<PowerUp>();
    [SerializeField] private List<SlotSymbol> unlockOrderSlotSymbols = new List<SlotSymbol>();
                     
    [SerializeField] private UnlockSpinner unlockSpinnerPrefab;
    [SerializeField] private Transform unlockIconAnchor;
    [SerializeField] private bool debugPrints;
                     
    [HideInInspector] public List<SlotSymbol> startSlotSymbols = new List<SlotSymbol>(); // List of slot symbols that are always in the pool.
    [HideInInspector] public List<SlotSymbol> unlockedSlotSymbols = new List<SlotSymbol>(); // Slot symbols unlocked so far.
    [HideInInspector] public List<SlotSymbol> poolSlotSymbols = new List<SlotSymbol>(); // The actual pool of symbols the player can pull from.
    [HideInInspector] public List<PowerUp> startPowerUps = new List<PowerUp>(); // List of the power ups that are always in the pool.
    [HideInInspector] public List<PowerUp> unlockedPowerUps = new List<PowerUp>(); // Power ups unlocked so far.
    [HideInInspector] public List<PowerUp> poolPowerUps = new List<PowerUp>(); // The actual pool of power ups the player can pull from.
    /// <summary>
    /// Set to enablePlopOutAfter on every spawn and tweened down to zero in unscaled time.
    /// PopOutAllUnlockSpinners does nothing while it is above zero, unless the caller forces it.
    /// </summary>
    private float timer;
    /// <summary>
    /// Title text captured before an unlock batch starts, written back when the spinners pop out.
    /// </summary>
    private string previousTitleDisplayText;
    /// <summary>
    /// Rotates through upgradeable inventory symbols, one per call. HandleGameResetEnter does not
    /// reset it, unlike the two pool indices below.
    /// </summary>
    private int lastUpgradeItemIndex = 0;
    /// <summary>
    /// Start offset for the next pool scan, stored as one past the last chosen index. The modulo in
    /// the scan wraps it, so with a pool of 5 a stored 5 makes the next scan start at 0.
    /// </summary>
    [SerializeField] private int lastPoolIndexSlotSymbols = 0;
    [SerializeField] private int lastPoolIndexPowerUps = 0;
    /// <summary>
    /// These string lists are rebuilt by Update only while showLists is on.
    /// </summary>
    public List<string> debugStartSlotSymbols = new List<string>();
    public List<string> debugUnlockedSlotSymbols = new List<string>();
    public List<string> debugPoolSlotSymbols = new List<string>();
    [SerializeField] private bool showLists = false;
    public List<string> debugStartPowerUps = new List<string>();
    public List<string> debugUnlockedPowerUps = new List<string>();
    public List<string> debugPoolPowerUps = new List<string>();
    /// <summary>
    /// Spinners spawned and not yet passed to RemoveSpinnerFromList. While any remain,
    /// UnlockSpinnerActive is true.
    /// </summary>
    private List<UnlockSpinner> currentSpinners = new List<UnlockSpinner>();
    private float enablePlopOutAfter = 3.0f;
    /// <summary>
    /// Read through BalancingConfig on every access, so these return that config's lists rather
    /// than a copy held here.
    /// </summary>
    [SerializeField] public List<SlotSymbol> AllSlotSymbols => Main.BalancingConfig.AllSlotSymbols;
    [SerializeField] public List<PowerUp> AllPowerUps => Main.BalancingConfig.AllPowerUps;
    public bool UnlockSpinnerActive => currentSpinners.Count > 0;

    private void Start()
    {
        UnlockStartItems();
    }

    private void Update()
    {
        // Clears and refills all six string lists every frame while the flag is set.
        if (showLists)
        {
            debugStartSlotSymbols.Clear();
            foreach (var item in startSlotSymbols)
            {
                debugStartSlotSymbols.Add($"{item.DisplayName}, can buy @: {item.canBuyFromLevel}");
            }
            debugUnlockedSlotSymbols.Clear();
            foreach (var item in unlockedSlotSymbols)
            {
                debugUnlockedSlotSymbols.Add($"{item.DisplayName}, can buy @: {item.canBuyFromLevel}");
            }
            debugPoolSlotSymbols.Clear();
            foreach (var item in poolSlotSymbols)
            {
                debugPoolSlotSymbols.Add($"{item.DisplayName}, can buy @: {item.canBuyFromLevel}");
            }

            debugStartPowerUps.Clear();
            foreach (var item in startPowerUps)
            {
                debugStartPowerUps.Add($"{item.displayName}, always? {item.alwaysOffer}, unlock @: {item.unlockFromLevel}");
            }
            debugUnlockedPowerUps.Clear();
            foreach (var item in unlockedPowerUps)
            {
                debugUnlockedPowerUps.Add($"{item.displayName}, always? {item.alwaysOffer}, unlock @: {item.unlockFromLevel}");
            }
            debugPoolPowerUps.Clear();
            foreach (var item in poolPowerUps)
            {
                debugPoolPowerUps.Add($"{item.displayName}, always? {item.alwaysOffer}, unlock @: {item.unlockFromLevel}");
            }
        }
    }

    private void OnEnable()
    {
        Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
    }

    private void OnDisable()
    {
        // The implicit bool check skips unsubscribing when the manager no longer exists, for
        // example during teardown.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
        }
    }

    /// <summary>
    /// Drops symbols with unlockFromLevel at or below zero from the symbol order. Then appends,
    /// after the existing entries, every item from the All lists with a level above zero that is
    /// not already present.
    /// </summary>
    private void GetUnlockableItems()
    {
        // remove symbols with unlockFromLevel <= 0 from the unlock order
        unlockOrderSlotSymbols.RemoveAll(s => s.unlockFromLevel <= 0);

        // add new objects found in All lists but not in unlock lists
        foreach (var symbol in AllSlotSymbols)
        {
            if (symbol.unlockFromLevel > 0 && !unlockOrderSlotSymbols.Contains(symbol)) unlockOrderSlotSymbols.Add(symbol);
        }
        foreach (var powerUp in AllPowerUps)
        {
            if (powerUp.unlockFromLevel > 0 && !unlockOrderPowerUps.Contains(powerUp)) unlockOrderPowerUps.Add(powerUp);
        }
    }

    /// Moves all items from the master lists to the start lists based on their unlock level.
    public void UnlockStartItems()
    {
        // Symbols: level <= 0 = unlocked from start, level > 0 = unlocked later
        foreach (var symbol in AllSlotSymbols)
        {
            // The Contains checks let this run more than once without adding duplicates.
            if (symbol.unlockFromLevel <= 0 && !startSlotSymbols.Contains(symbol))
            {
                startSlotSymbols.Add(symbol);
                if (debugPrints) Debug.Log("Added to startSlotSymbols: " + symbol.DisplayName);
            }
        }

        // Power-ups: same rule
        foreach (var powerUp in AllPowerUps)
        {
            if (powerUp.unlockFromLevel <= 0 && !startPowerUps.Contains(powerUp))
            {
                startPowerUps.Add(powerUp);
                if (debugPrints) Debug.Log("Added to startPowerUps: " + powerUp.displayName);
            }
        }
    }

    /// Cheat for testing :)
    public void CheatUnlockItem()
    {
        // Uses 99 as the override, so any item with unlockFromLevel up to 99 passes the level
        // gate. The number of unlocks still comes from encounters defeated. Because the break
        // check follows the Add, even a count of zero unlocks the first qualifying item.
        StartCoroutine(CheckIfUnlockSomething(99));
    }

    /// Checks if a new item can be unlocked based on the current encounter index.
    public IEnumerator CheckIfUnlockSomething(int overrideCurrentEncounterIndex = -1)
    {
        int amountOfUnlockables = 0;
        // With no encounters defeated the count stays 0.
        if (Main.EncounterManager.EncountersDefeatedThisRun > 0)
        {
            // For example, 3 encounters defeated at a rate of 0.5 gives 1 + floor(1.5) = 2
            // unlocks.
            amountOfUnlockables = (1 + Mathf.FloorToInt(Main.EncounterManager.EncountersDefeatedThisRun * Main.BalancingConfig.unlockAdditionalItemsPerEncounter));
        }

        // The offset tables below hold four positions for an even item count and five for an odd
        // one.
        amountOfUnlockables = Mathf.Min(amountOfUnlockables, Main.BalancingConfig.maxUnlocksPerRun);

        List<ScriptableObject> unlockedItems = new List<ScriptableObject>();

        List<ScriptableObject> combinedList = new List<ScriptableObject>();

        // These alias the serialized order lists rather than copying them.
        List<SlotSymbol> symbols = unlockOrderSlotSymbols;
        List<PowerUp> powerUps = unlockOrderPowerUps;

        // Alternates symbol and power-up by index. When one list is shorter, the rest of the
        // longer list follows: 3 symbols and 1 power-up give S0, P0, S1, S2.
        for (int i = 0; i < Mathf.Max(powerUps.Count, symbols.Count); i++)
        {
            if (i < symbols.Count)
            {
                combinedList.Add(symbols[i]);
            }
            if (i < powerUps.Count)
            {
                combinedList.Add(powerUps[i]);
            }
        }

        if (debugPrints)
        {
            Debug.Log("Unlock pool order:");
            for (int i = 0; i < combinedList.Count; i++)
            {
                ScriptableObject item = combinedList[i];

                string itemName = (item as SlotSymbol)?.DisplayName ?? (item as PowerUp)?.displayName ?? "Unknown";
                Debug.Log($"{i}: {itemName}");
            }
        }

        if (debugPrints) foreach (ScriptableObject item in combinedList) Debug.Log("unlockable " + item.name + ".");

        // First fit in combined order. Already unlocked items are skipped, and the level gate uses
        // the larger of the current encounter index and the override. The default of -1 leaves the
        // current index in charge.
        foreach (ScriptableObject item in combinedList)
        {
            if (item is SlotSymbol && !(item as SlotSymbol).Unlocked) // SlotSymbol unlock condition
            {
                // Level above the gate: skip the symbol and keep scanning for later items.
                if ((item as SlotSymbol).unlockFromLevel > Mathf.Max(Main.EncounterManager.CurrentEncounterIndex, overrideCurrentEncounterIndex)) continue;

                unlockedItems.Add(item);

                // The check comes after the Add, so at least one item is taken whenever any
                // qualifies, even if amountOfUnlockables is 0.
                if (unlockedItems.Count >= amountOfUnlockables) break;
            }
            if (item is PowerUp && !(item as PowerUp).Unlocked && (item as PowerUp).unlockFromLevel <= Mathf.Max(Main.EncounterManager.CurrentEncounterIndex, overrideCurrentEncounterIndex)) // PowerUp unlock condition
            {
                unlockedItems.Add(item);

                if (unlockedItems.Count >= amountOfUnlockables) break;
            }
        }

        if (unlockedItems.Count > 0)
        {
            Main.UIFeedbackManager.ShowMessageDisplayBig();

            if (debugPrints) Debug.Log("Unlocked: " + string.Join(", ", unlockedItems.Select(i => i.name)));
            // Item names go into the run analysis only when a run analysis exists.
            if (Main.AnalysisManager.CurrentRunAnalysis != null) Main.AnalysisManager.CurrentRunAnalysis.unlockedItems.AddRange(unlockedItems.Select(i => i.name));

            // Saved before messages are printed, so PopOutAllUnlockSpinners can restore the title.
            previousTitleDisplayText = Main.UIFeedbackManager.TitleDisplayText;

            for (int i = 0; i < unlockedItems.Count; i++)
            {
                ScriptableObject item = unlockedItems[i];

                Sprite iconSprite = null;
                string displayName = string.Empty;
                string itemDescription = string.Empty;

                if (item is SlotSymbol)
                {
                    SlotSymbol symbol = item as SlotSymbol;
                    iconSprite = symbol.Sprite;
                    displayName = symbol.displayNameLocalized.GetLocalizedString();
                    itemDescription = symbol.GetDescription();

                    // Only the first item's description is printed to the message display.
                    if (i == 0) Main.UIFeedbackManager.PrintMessageToDisplay(itemDescription, 70f, 0.5f);

                    // Only the unlocked lists grow here. poolSlotSymbols and poolPowerUps are
                    // rebuilt from these lists in the reset handler, so a new unlock joins the
                    // offer pool at the next game reset.
                    if (!unlockedSlotSymbols.Contains(symbol)) unlockedSlotSymbols.Add(symbol);
                }
                else
                {
                    PowerUp powerUp = item as PowerUp;

                    // combinedList holds only symbols and power-ups, so this branch normally sees
                    // a power-up.
                    if (powerUp != null)
                    {
                        iconSprite = powerUp.icon;
                        displayName = powerUp.displayNameLocalized.GetLocalizedString();
                        itemDescription = powerUp.GetDescription();

                        if (i == 0) Main.UIFeedbackManager.PrintMessageToDisplay(itemDescription, 70f, 0.5f);

                        if (!unlockedPowerUps.Contains(powerUp)) unlockedPowerUps.Add(powerUp);
                    }
                }

                Vector3 spawnOffset = Vector3.zero;
                float spacing = 2.0f;
                float yOffset = 0.0f;

                // With spacing 2, an even count places items at -1, +1, -3 and +3 in order.
                Vector3[] evenOffsets = new Vector3[4] // gerade Anzahl
                {
                    new Vector3(-spacing * 0.5f, yOffset, 0.0f),
                    new Vector3(spacing * 0.5f, yOffset, 0.0f),
                    new Vector3(-spacing * 1.5f, yOffset, 0.0f),
                    new Vector3(spacing * 1.5f, yOffset, 0.0f)
                };

                // An odd count places the first item at the center, then at -2, +2, -4 and +4.
                Vector3[] oddOffsets = new Vector3[5] // ungerade Anzahl
                {
                    new Vector3(0.0f, 0.0f, 0.0f),
                    new Vector3(-spacing, yOffset, 0.0f),
                    new Vector3(spacing, yOffset, 0.0f),
                    new Vector3(-spacing * 2, yOffset, 0.0f),
                    new Vector3(spacing * 2, yOffset, 0.0f)
                };

                // The parity of the whole batch chooses the table, and the item's position in the
                // batch picks the entry.
                spawnOffset = unlockedItems.Count % 2 == 0 ? evenOffsets[i] : oddOffsets[i];

                // Traced: 3 items land at 0, -2 and +2, shifted to -1, -3 and +1. Four items at
                // -1, +1, -3 and +3 shift to -2.5, -0.5, -4.5 and +1.5.
                if (unlockedItems.Count == 3) spawnOffset += Vector3.left * 1.0f; // special case for 3 items
                if (unlockedItems.Count == 4) spawnOffset += Vector3.left * 1.5f; // special case for 4 items

                // An item without a sprite gets no spinner and no delay, but its offset slot is
                // still used up.
                if (iconSprite != null)
                {
                    SpawnUnlockIcon(iconSprite, displayName, itemDescription, spawnOffset);

                    // Realtime waits keep the 0.3 s stagger, and the 0.7 s pause below,
                    // independent of Time.timeScale.
                    yield return new WaitForSecondsRealtime(0.3f);
                }
            }

            // Short pause while spinners are shown.
            if (currentSpinners.Count > 0)
            {
                yield return new WaitForSecondsRealtime(0.7f);
            }
        }
        else
        {
            if (debugPrints) Debug.Log("No items available to unlock.");
        }

        // Update the game save file
        Main.SaveGameManager.SaveGame();
    }

    /// <summary>
    /// Builds an offer list in three stages. First comes one upgradeable inventory symbol, chosen
    /// by rotation. Next come pool symbols not yet owned that are below max level and buyable.
    /// Last, owned pool symbols below max level fill any gap.
    /// </summary>
    public List<SlotSymbol> GetRandomUnlockedSlotSymbols(int count)
    {
        List<SlotSymbol> result = new List<SlotSymbol>();

        List<SlotSymbol> upgradeable = Main.SpinnerWheelManager.SlotSymbolsInInventory
                                           .Where(s => s.CurrentLevel < s.MaxLevel)
                                           .ToList();

        if (upgradeable.Count > 0)
        {
            int index = lastUpgradeItemIndex % upgradeable.Count;
            result.Add(upgradeable[index]);
            lastUpgradeItemIndex++;
        }

        // Removes duplicates and reassigns the pool field before it is indexed.
        poolSlotSymbols = poolSlotSymbols.Distinct().ToList();

        for (int i = 0; i < poolSlotSymbols.Count; i++)
        {
            int currentIndex = (i + lastPoolIndexSlotSymbols) % poolSlotSymbols.Count;
            SlotSymbol symbol = poolSlotSymbols[currentIndex];

            // Strict less-than: a symbol with canBuyFromLevel 2 is first offered at encounter
            // index 3. Endless mode ignores the gate.
            bool canBuyFromLevel = symbol.canBuyFromLevel < Main.EncounterManager.CurrentEncounterIndex || Main.GameManager.CurrentGameMode == GameMode.Endless;

            if (!Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(symbol) && symbol.CurrentLevel < symbol.MaxLevel && canBuyFromLevel)
            {
                if (!result.Contains(symbol)) result.Add(symbol);

                if (result.Count >= count)
                {
                    // The offset only advances when the quota is met. If the scan runs out first,
                    // the next call starts from the same place.
                    lastPoolIndexSlotSymbols = (currentIndex + 1);
                    break;
                }
            }
        }

        if (result.Count < count)
        {
            // The gap is taken once, before result grows, so the loop tries to fill all of it.
            int missing = count - result.Count;
            for (int i = 0; i < missing; i++)
            {
                // Each pass takes the first qualifying owned symbol in pool order, ignoring the
                // rotation offset. Symbols outside the pool are never used.
                foreach (SlotSymbol item in poolSlotSymbols)
                {
                    if (Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(item) && item.CurrentLevel < item.MaxLevel && !result.Contains(item))
                    {
                        result.Add(item);
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// Returns a list of random unlocked power ups from the pool.
    public List<PowerUp> GetRandomUnlockedPowerUps(int count)
    {
        List<PowerUp> result = new List<PowerUp>();

        // Free inventory slots. Zero or fewer means only power-ups already held can be offered.
        int availablePowerUpSlots = Main.PowerUpsManager.MaxPowerUps - Main.PowerUpsManager.PowerUpButtonsInInventory.Count;

        for (int i = 0; i < poolPowerUps.Count; i++)
        {
            // Same rotation scheme as the symbol scan, with its own stored offset.
            int currentIndex = (i + lastPoolIndexPowerUps) % poolPowerUps.Count;
            PowerUp powerup = poolPowerUps[currentIndex];

            if (!(powerup.CurrentLevel < powerup.MaxLevel)) continue;
            // With no free slots, only power-ups already in the inventory pass, as upgrades.
            if (availablePowerUpSlots <= 0 && !Main.PowerUpsManager.PowerUpsInInventory.Contains(powerup)) continue;

            if (powerup.alwaysOffer) continue; // Always offered power ups should be added at the end

            if (Main.SpinnerWheelManager.WheelsLeftToUnlock <= 0 && powerup is PowerUpPassive && (powerup as PowerUpPassive).PowerUpType == PowerUpPassive.Type.UnlockWheel) continue; // Filter out wheel unlock power ups if no wheels left to unlock

            if (!result.Contains(powerup)) result.Add(powerup);

            if (result.Count >= count)
            {
                lastPoolIndexPowerUps = (currentIndex + 1);
                break;
            }
        }

        // Taken from the full config list rather than the pool, with no count limit, so the result
        // can grow past count. The main scan skipped alwaysOffer items, so they are not duplicated
        // here.
        foreach (var powerup in Main.BalancingConfig.AllPowerUps)
        {
            if (powerup.alwaysOffer && powerup.CurrentLevel < powerup.MaxLevel) result.Add(powerup); // Add always offered power ups at the end
        }

        return result;
    }

    /// <summary>
    /// Instantiates the prefab at the anchor plus the offset, sets it up, starts its spin and
    /// registers it. Each spawn restarts the countdown, so popping out is allowed 3 s after the
    /// latest spawn.
    /// </summary>
    public void SpawnUnlockIcon(Sprite iconSprite, string displayName, string itemDescription, Vector3 spawnOffset)
    {
        GameObject currentIcon = Instantiate(unlockSpinnerPrefab.gameObject, unlockIconAnchor.position + spawnOffset, Quaternion.identity);
        
        UnlockSpinner unlockSpinner = currentIcon.GetComponent<UnlockSpinner>();

        unlockSpinner.Setup(iconSprite, displayName, itemDescription);

        unlockSpinner.Spin();

        currentSpinners.Add(unlockSpinner);

        timer = enablePlopOutAfter;

        // SetUpdate(true) runs the tween on unscaled time, matching the realtime waits in the
        // coroutine.
        DOTween.To(() => timer, x => timer = x, 0.0f, enablePlopOutAfter).SetUpdate(true);
    }

    public void PopOutAllUnlockSpinners(bool ignoreTimer = false)
    {
        // The bitwise | binds tighter than &&, so this reads (timer <= 0 or ignoreTimer) and at
        // least one spinner exists.
        if (timer <= 0.0f | ignoreTimer && currentSpinners.Count > 0)
        {
            foreach (var spinner in currentSpinners)
            {
                spinner.PopOut();

                // Runs once per spinner with the same saved text.
                Main.UIFeedbackManager.PrintMessageToTitleDisplay(previousTitleDisplayText);
            }
        }
    }

    /// <summary>
    /// Once the last spinner is removed, UnlockSpinnerActive turns false.
    /// </summary>
    public void RemoveSpinnerFromList(UnlockSpinner spinner)
    {
        if (currentSpinners.Contains(spinner))
        {
            currentSpinners.Remove(spinner);
        }
    }

    /// <summary>
    /// Rebuilds both pools and restarts both rotating scans at the front of the new order.
    /// </summary>
    private void HandleGameResetEnter()
    {
        ResetSymbolsPool();
        ResetPowerUpsPool();
        lastPoolIndexSlotSymbols = 0;
        lastPoolIndexPowerUps = 0;
    }

    private void ResetPowerUpsPool()
    {
        // The HashSet union drops items found in both the start and the unlocked list. After
        // Shuffle, the list order sets where the rotating scans go next.
        HashSet<PowerUp> combinedPowerUpPool = new HashSet<PowerUp>(startPowerUps);
        combinedPowerUpPool.UnionWith(unlockedPowerUps);
        poolPowerUps = combinedPowerUpPool.ToList();
        poolPowerUps.Shuffle();
    }

    private void ResetSymbolsPool()
    {
        HashSet<SlotSymbol> combinedSymbolPool = new HashSet<SlotSymbol>(startSlotSymbols);
        combinedSymbolPool.UnionWith(unlockedSlotSymbols);
        poolSlotSymbols = combinedSymbolPool.ToList();
        poolSlotSymbols.Shuffle();
    }

    // Gives you an error log if something is hooked up badly
    // Needs to be called manually
    public bool VerifyUnlockItemsForBuild(out List<string> issues)
    {
        // Every offending entry is logged as an error and collected, so one call reports all
        // problems.
        issues = new List<string>();

        // verify powerups in unlock list have unlockLevel > 0
        foreach (var pu in unlockOrderPowerUps)
        {
            if (pu.unlockFromLevel <= 0)
            {
                string msg = $"PowerUp {pu.displayName} has unlockFromLevel <= 0 but is in the unlockOrderPowerUps list.";
                issues.Add(msg);
                Debug.LogError(msg);
            }
        }

        // verify slot symbols in unlock list have unlockLevel > 0
        foreach (var sym in unlockOrderSlotSymbols)
        {
            if (sym.unlockFromLevel <= 0)
            {
                string msg = $"SlotSymbol {sym.DisplayName} has unlockFromLevel <= 0 but is in the unlockOrderSlotSymbols list.";
                issues.Add(msg);
                Debug.LogError(msg);
            }
        }

        // Valid only if no issue was found
        return issues.Count == 0;
    }
}
