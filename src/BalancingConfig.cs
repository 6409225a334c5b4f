/*
 * Holds the game's balancing data as a Unity asset: slot symbols, power-ups, levels, chip-priced
 * modifiers, and shop, scoring, combat and endless-mode tuning. Private helpers rewrite modifier
 * costs in place, either by offset and scale or by exact value translation, and total them. Other
 * helpers build campaign and endless tables of encounter health, attack strength and difficulty
 * from a base, a linear step, a per-level growth factor and cumulative step bonuses. Every table
 * generator ends by pushing campaign health, campaign attack and the difficulty multiplier into
 * each non-null encounter of each level, so both campaign tables must already hold an entry per
 * such encounter. Runtime code reads these through properties, and shop costs are discounted by
 * the current price-reduction upgrade level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "Balancing Config", menuName = "Slots/Balancing Config", order = 0)]
public class BalancingConfig : ScriptableObject
{
    [SerializeField]
    private List<Encounter> unassignedEncounters = new List<Encounter>();

    /// <summary>
    /// Applied after addPrice in BatchApplyPriceChange; the default 1 leaves the offset cost
    /// unchanged apart from flooring.
    /// </summary>
    [SerializeField]
    [Tooltip("Value to multiply the price of each modifier.")]
    private float multiplyPrice = 1f;

    [SerializeField]
    private SlotSymbolLists slotSymbols;

    [SerializeField]
    private string directorySlotSymbols;

    [SerializeField]
    private List<PowerUp> powerUps;

    [SerializeField]
    private string directoryPowerUps;

    [SerializeField]
    private List<Encounter> encounters;

    [SerializeField]
    private string directoryEncounters;

    [SerializeField]
    private List<Level> levels;

    [SerializeField]
    private string directoryLevels;

    [SerializeField]
    private List<Level> endlessModeLevel;

    [SerializeField]
    private Modifier[] modifiers;

    [SerializeField]
    [Tooltip("Value to add to the price of each modifier.")]
    private float addPrice;

    /// <summary>
    /// Entries match a cost exactly and are processed in list order by TranslateModifiers.
    /// </summary>
    [SerializeField]
    private List<TranslatorEntry> translationTable;

    /// <summary>
    /// Only CalculateTotalChipsRequired writes this, so it goes stale when costs change until that
    /// method runs again.
    /// </summary>
    [SerializeField]
    private int totalChipsRequired;

    /// <summary>
    /// Regenerated with exactly 500 entries; the index is the running count of non-null encounters
    /// across all levels, not the level number.
    /// </summary>
    [SerializeField]
    [Tooltip("Encounter health levels.")]
    private int[] encounterHealthLevels;

    [SerializeField]
    private int baseHealth = 50;
    [SerializeField]
    private float additionalHealthPerLevel = 5f;
    [SerializeField]
    private float multiplyHealthEachLevel = 1f;
    /// <summary>
    /// Each entry raises every generated value from its fromLevel onward; see AddValue.
    /// </summary>
    [SerializeField]
    private List<AddValue> addValuesToHealthLevels = new List<AddValue>();

    [SerializeField]
    [Tooltip("Encounter Attack Strength")]
    private int[] encounterAttackStrength;

    [SerializeField]
    private int baseStrength = 50;
    [SerializeField]
    private float additionalStrengthPerLevel = 5f;
    [SerializeField]
    private float multiplyStrengthEachLevel = 1f;
    [SerializeField]
    private List<AddValue> addValuesToAttackStrengths = new List<AddValue>();

    /// <summary>
    /// Sets the length of all four endless tables; a negative value makes their generators throw
    /// when allocating.
    /// </summary>
    [SerializeField]
    private int endlessLevelsToGenerate = 100;

    [SerializeField]
    [Tooltip("Encounter health levels.")]
    private int[] encounterHealthLevelsEndless;

    [SerializeField]
    private int baseHealthEndless = 50;
    [SerializeField]
    private float additionalHealthPerLevelEndless = 5f;
    [SerializeField]
    private float multiplyHealthEachLevelEndless = 1f;
    [SerializeField]
    private List<AddValue> addValuesToHealthLevelsEndless = new List<AddValue>();

    [SerializeField]
    [Tooltip("Encounter Difficulty")]
    private float[] encounterDifficultyEndless;

    [SerializeField]
    private float baseDifficultyEndless = 50f;
    [SerializeField]
    private float additionalDifficultyPerLevelEndless = 5f;
    [SerializeField]
    private float multiplyDifficultyEachLevelEndless = 1f;
    [SerializeField]
    private List<AddValue> addValuesToDifficultiesEndless = new List<AddValue>();

    [SerializeField]
    [Tooltip("Encounter Attack Strength")]
    private float[] encounterAttackStrengthEndless;

    [SerializeField]
    private float baseStrengthEndless = 50f;
    [SerializeField]
    private float additionalStrengthPerLevelEndless = 5f;
    [SerializeField]
    private float multiplyStrengthEachLevelEndless = 1f;
    [SerializeField]
    private List<AddValue> addValuesToAttackStrengthsEndless = new List<AddValue>();

    [SerializeField]
    public int[] addCoinsEndlessMode = new int[0];

    [Header("UPGRADE SHOP")]

    [SerializeField]
    private int removeSlotSymbolCost = 5;
    [SerializeField]
    private int removePowerUpCost = 5;
    [SerializeField]
    public int maxRerolls = 1;
    [SerializeField]
    public bool rerollUnlocksBoughtItems;
    [SerializeField]
    public float symbolRefundValue = 0.5f;
    [SerializeField]
    private int rerollShopCost = 5;

    [Header("DIFFICULTY")]

    [SerializeField]
    private float difficultyMultiplier = 1f;
    [SerializeField]
    private float difficultyMultiplierDemo = 1f;

    [Header("SCORING AND REWARDS")]

    [SerializeField]
    public int scorePerDefeatedEncounter = 100;
    [SerializeField]
    public int scorePerCompletedLevel = 100;
    [SerializeField]
    public int scorePerUnlockedItem = 50;
    [SerializeField]
    public float unlockAdditionalItemsPerEncounter = 0.5f;
    [SerializeField]
    public int maxUnlocksPerRun = 5;
    [SerializeField]
    public int beginnerBonusChips = 25;
    [SerializeField]
    public int beginnerBonuses = 3;
    [SerializeField]
    public float chipsPerScore = 0.1f;
    [SerializeField]
    public float chipsPerScoreEndlessMode = 0.01f;
    [SerializeField]
    public int[] quickKillRewards;

    [Header("STARTING BONUS SHOP")]

    [SerializeField]
    public float coinsPerSkippedEncounter = 3.5f;
    [SerializeField]
    public int maxStartCoins = 50;
    [SerializeField]
    public int startCoinsArena = 50;
    [SerializeField]
    public float itemUpgradesPerSkippedEncounter = 0.66f;

    [SerializeField]
    public float healthPowerUpsPerSkippedEncounter = 0.33f;
    [SerializeField]
    public PowerUp healthPowerUp;

    [Header("CRITICAL HITS")]
    [SerializeField]
    public int megaCriticalMultiplier = 2;
    [SerializeField]
    public bool criticalMustBeNeighbors = true;
    [SerializeField]
    public int maxCritRespins = 99;

    [Header("MISCELLANEOUS")]
    [SerializeField]
    public int maxPoisonSum = 100000;
    [SerializeField]
    public float poisonDecayPerTurn = 0.2f;
    [SerializeField]
    public float baseLuckValue = 0.05f;
    [SerializeField]
    public float baseSpinSpeedWheels = 360f;
    
    [SerializeField]
    public bool ignoreMaxShield = true;
    [SerializeField]
    public bool endlessModeClampDamageToBossHealth = true;

    [SerializeField]
    public int minAttackSymbolsDefault = 2;
    [SerializeField]
    public int minAttackSymbolsLowHealth = 4;
    [SerializeField]
    public float thresholdLowHealth = 0.4f;

    [SerializeField]
    private List<DesignNote> designNotes = new List<DesignNote>();

    [SerializeField]
    private int addToCosts;
    [SerializeField]
    private float multiplyCostsBy;
    [SerializeField]
    private bool setToAbsoluteValue;
    [SerializeField]
    private int absoluteValue;
    [SerializeField]
    private ChangeTarget target;
    [SerializeField]
    private SubTarget subTarget;

    /// <summary>
    /// Returns the serialized list itself, so changes made by callers change the config.
    /// </summary>
    public List<PowerUp> AllPowerUps => powerUps;

    void UpdateUnassignedEncounters()
    {
    }

    /// <summary>
    /// Only the first entry is used; an empty list makes this getter throw.
    /// </summary>
    public Level EndlessModeLevel => endlessModeLevel[0];


    /// <summary>
    /// Global price change for all Modifiers
    /// </summary>
    void BatchApplyPriceChange()
    {
        // Each level becomes floor((cost + addPrice) * multiplyPrice) and is written back, so
        // repeated calls compound. Example: cost 7, addPrice 2, multiplyPrice 1.5 gives 9 * 1.5 =
        // 13.5, floored to 13.
        foreach (var modifier in modifiers)
        {
            modifier.costLevel1 = Mathf.FloorToInt((modifier.costLevel1 + addPrice) * multiplyPrice);
            modifier.costLevel2 = Mathf.FloorToInt((modifier.costLevel2 + addPrice) * multiplyPrice);
            modifier.costLevel3 = Mathf.FloorToInt((modifier.costLevel3 + addPrice) * multiplyPrice);
            modifier.costLevel4 = Mathf.FloorToInt((modifier.costLevel4 + addPrice) * multiplyPrice);
        }
    }

    /// <summary>
    /// Changes all chip costs of certain values into other values.
    /// </summary>
    void TranslateModifiers()
    {
        // Entries form the outer loop, so later entries see costs already changed by earlier ones:
        // with 3 to 5 followed by 5 to 8, a cost of 3 ends at 8.
        foreach (var translatorEntry in translationTable)
        {
            foreach (var modifier in modifiers)
            {
                // Every cost level holding the value is changed, so two equal levels both move.
                if (modifier.costLevel1 == translatorEntry.from)
                {
                    modifier.costLevel1 = translatorEntry.to;
                }
                if (modifier.costLevel2 == translatorEntry.from)
                {
                    modifier.costLevel2 = translatorEntry.to;
                }
                if (modifier.costLevel3 == translatorEntry.from)
                {
                    modifier.costLevel3 = translatorEntry.to;
                }
                if (modifier.costLevel4 == translatorEntry.from)
                {
                    modifier.costLevel4 = translatorEntry.to;
                }
            }
        }
    }

    /// <summary>
    /// Calculates how many chips need to be purchased to buy everything.
    /// </summary>
    void CalculateTotalChipsRequired()
    {
        // Reset first so a second call recomputes instead of adding onto the old total. Example:
        // two modifiers each costing 1, 2, 3 and 4 give 20.
        totalChipsRequired = 0;
        foreach (var modifier in modifiers)
        {
            totalChipsRequired += modifier.costLevel1;
            totalChipsRequired += modifier.costLevel2;
            totalChipsRequired += modifier.costLevel3;
            totalChipsRequired += modifier.costLevel4;
        }
    }

    /// <summary>
    /// Returns the stored array itself, so callers share and can modify the table.
    /// </summary>
    public int[] BossHealthLevels => encounterHealthLevels;

    /// <summary>
    /// Attack Strength values
    /// </summary>
    public int[] EncounterAttackStrength => encounterAttackStrength;

    void GenerateEncounterHealthLevels()
    {
        // The table length is fixed at 500 regardless of how many encounters exist.
        int maxLevels = 500;
        encounterHealthLevels = new int[maxLevels];
        // Never reset inside the loop, so once an AddValue is reached it keeps applying to every
        // later level; entries with the same fromLevel both apply, and entries outside 0 to 499
        // never apply.
        int additionalAdd = 0;
        for (int i = 0; i < maxLevels; i++)
        {
            foreach (var item in addValuesToHealthLevels)
            {
                if (i == item.fromLevel)
                {
                    additionalAdd += item.add;
                }
            }
            // Example: base 50, step 5, growth 1.1, i = 2 gives (50 + 10) * 1.21 = 72.6, rounded
            // to 73, plus any accumulated adds. The bonus is added after rounding, so growth never
            // scales it.
            encounterHealthLevels[i] = Mathf.RoundToInt((baseHealth + additionalHealthPerLevel * i) * Mathf.Pow(multiplyHealthEachLevel,i)) + additionalAdd;
        }

        // The push also reads the attack table, which must already hold enough entries.
        NotifyEncountersToUpdate();
    }

    void GenerateEncounterAttackStrengthLevels()
    {
        int maxLevels = 500;
        encounterAttackStrength = new int[maxLevels];
        int additionalAdd = 0;
        for (int i = 0; i < maxLevels; i++)
        {
            foreach (var item in addValuesToAttackStrengths)
            {
                if (i == item.fromLevel)
                {
                    additionalAdd += item.add;
                }
            }

            // Same formula as health: base 50, step 5, growth 1 at level 10 gives 100 plus
            // accumulated adds.
            encounterAttackStrength[i] = Mathf.RoundToInt((baseStrength + additionalStrengthPerLevel * i) *
                                                          Mathf.Pow(multiplyStrengthEachLevel, i)) + additionalAdd;
        }

        NotifyEncountersToUpdate();
    }

    public int[] BossHealthLevelsEndless => encounterHealthLevelsEndless;

    void GenerateEncounterHealthLevelsEndless()
    {
        // Only the endless tables follow endlessLevelsToGenerate; the campaign tables stay at 500.
        encounterHealthLevelsEndless = new int[endlessLevelsToGenerate];
        int additionalAdd = 0;
        for (int i = 0; i < endlessLevelsToGenerate; i++)
        {
            foreach (var item in addValuesToHealthLevelsEndless)
            {
                if (i == item.fromLevel)
                {
                    additionalAdd += item.add;
                }
            }

            encounterHealthLevelsEndless[i] = Mathf.RoundToInt((baseHealthEndless + additionalHealthPerLevelEndless * i) *
                Mathf.Pow(multiplyHealthEachLevelEndless, i)) + additionalAdd;
        }

        // The push uses the campaign tables and difficulty multiplier, not the endless table just
        // built.
        NotifyEncountersToUpdate();
    }

    public float[] EncounterDifficultyEndless => encounterDifficultyEndless;

    void GenerateEncounterDifficultyLevelsEndless()
    {
        encounterDifficultyEndless = new float[endlessLevelsToGenerate];
        // Integer adds accumulate into a float and join the value before the two-decimal rounding
        // below.
        float additionalAdd = 0f;
        for (int i = 0; i < endlessLevelsToGenerate; i++)
        {
            foreach (var item in addValuesToDifficultiesEndless)
            {
                if (i == item.fromLevel)
                {
                    additionalAdd += item.add;
                }
            }

            float value = (baseDifficultyEndless + additionalDifficultyPerLevelEndless * i) *
                          Mathf.Pow(multiplyDifficultyEachLevelEndless, i) + additionalAdd;
            // Keeps two decimals: 57.456 becomes 5745.6, rounds to 5746, and returns as 57.46.
            value = Mathf.Round(value * 100) / 100;
            encounterDifficultyEndless[i] = value;
        }

        NotifyEncountersToUpdate();
    }

    public float[] EncounterAttackStrengthEndless => encounterAttackStrengthEndless;

    void GenerateEncounterAttackStrengthLevelsEndless()
    {
        encounterAttackStrengthEndless = new float[endlessLevelsToGenerate];
        float additionalAdd = 0f;
        for (int i = 0; i < endlessLevelsToGenerate; i++)
        {
            foreach (var item in addValuesToAttackStrengthsEndless)
            {
                if (i == item.fromLevel)
                {
                    additionalAdd += item.add;
                }
            }

            // Same pattern as endless difficulty. Unlike the campaign tables, the bonus is added
            // before rounding, and the result keeps two decimals instead of becoming an integer.
            float value = (baseStrengthEndless + additionalStrengthPerLevelEndless * i) *
                          Mathf.Pow(multiplyStrengthEachLevelEndless, i) + additionalAdd;
            value = Mathf.Round(value * 100) / 100;
            encounterAttackStrengthEndless[i] = value;
        }

        NotifyEncountersToUpdate();
    }

    /// <summary>
    /// The discount is level * reduction per level * base, rounded up, then subtracted. Example:
    /// base 5, level 3, 0.1 per level gives 1.5, ceiled to 2, so the cost is 3.
    /// Main.ModifierManager is read on every access.
    /// </summary>
    public int RemoveSlotSymbolCost =>
        removeSlotSymbolCost - Mathf.CeilToInt(Main.ModifierManager.UpgradePriceReduction.CurrentLevel *
                                               Main.ModifierManager.UpgradePriceReduction.ReduceCostPerLevel *
                                               removeSlotSymbolCost);

    /// <summary>
    /// Same discount rule as RemoveSlotSymbolCost, applied to removePowerUpCost.
    /// </summary>
    public int RemovePowerUpCost =>
        removePowerUpCost - Mathf.CeilToInt(Main.ModifierManager.UpgradePriceReduction.CurrentLevel *
                                            Main.ModifierManager.UpgradePriceReduction.ReduceCostPerLevel *
                                            removePowerUpCost);

    /// <summary>
    /// Same discount rule again, applied to rerollShopCost.
    /// </summary>
    public int RerollShopCost =>
        rerollShopCost - Mathf.CeilToInt(Main.ModifierManager.UpgradePriceReduction.CurrentLevel *
                                         Main.ModifierManager.UpgradePriceReduction.ReduceCostPerLevel *
                                         rerollShopCost);

    public float DifficultyMultiplier => difficultyMultiplier;

    void LoadEncounters()
    {
    }

    void LoadSlotSymbols()
    {
    }

    void LoadPowerUps()
    {
    }

    void LoadLevels()
    {
    }

    void RenameLevelNumbers()
    {
    }

    public List<Level> Levels => levels;

    public Modifier[] Modifiers => modifiers;

    /// <summary>
    /// Builds a new list on every access, in the order attack, heal, coin, shield, special. A
    /// symbol listed under two categories appears twice, and changing the result leaves the
    /// config's lists untouched.
    /// </summary>
    public List<SlotSymbol> AllSlotSymbols
    {
        get
        {
            List<SlotSymbol> result = new List<SlotSymbol>();
            result.AddRange(slotSymbols.attack);
            result.AddRange(slotSymbols.heal);
            result.AddRange(slotSymbols.coin);
            result.AddRange(slotSymbols.shield);
            result.AddRange(slotSymbols.special);
            return result;
        }
    }

    /// <summary>
    /// Filters the combined list, so category order and any duplicates carry over.
    /// </summary>
    public List<SlotSymbol> StartSlotSymbols => AllSlotSymbols.Where(s => s.IsEquipment).ToList();

    /// <summary>
    /// Walks the combined symbol list, so a symbol in two categories gets AssignNewID twice; then
    /// each power-up in powerUps gets one call.
    /// </summary>
    void AssignGUIDs()
    {
        foreach (var symbol in AllSlotSymbols)
        {
            symbol.AssignNewID();
        }

        foreach (var powerUp in AllPowerUps)
        {
            powerUp.AssignNewID();
        }
    }

    void ModifyCosts()
    {
    }

    void NotifyEncountersToUpdate()
    {
        // Counts non-null encounters across all levels in list order and uses that count as the
        // table index; a null entry is skipped without consuming an index.
        int levelCounter = 0;
        foreach (var level in levels)
        {
            foreach (var encounter in level.encounters)
            {
                if (encounter != null)
                {
                    encounter.SetBaseDifficultyDisplayOnly(DifficultyMultiplier);
                    // Throws if there are more non-null encounters than entries in either campaign
                    // table.
                    encounter.SetBaseHealthDisplayOnly(encounterHealthLevels[levelCounter]);
                    encounter.SetBaseAttackDisplayOnly(encounterAttackStrength[levelCounter]);
                    encounter.CalculateHealth();
                    encounter.CalculateAttackStrength();
                    levelCounter++;
                }
            }
        }
    }

    void Save()
    {
    }

    /// <summary>
    /// Groups symbols by category; AllSlotSymbols concatenates the five lists.
    /// </summary>
    [Serializable]
    class SlotSymbolLists
    {
        public List<SlotSymbol> attack = new List<SlotSymbol>();
        public List<SlotSymbol> heal = new List<SlotSymbol>();
        public List<SlotSymbol> coin = new List<SlotSymbol>();
        public List<SlotSymbol> shield = new List<SlotSymbol>();
        public List<SlotSymbol> special = new List<SlotSymbol>();
    }

    [Serializable]
    class TranslatorEntry
    {
        public int from;
        public int to;
    }
    
    [Serializable]
    public class AddValue
    {
        [SerializeField]
        public int fromLevel;
        [SerializeField]
        public int add;
    }

    [Serializable]
    class DesignNote
    {
        [TextArea(0, 10)]
        public string title;
        [TextArea(0, 10)]
        public string note;
    }
    
    enum ChangeTarget
    {
        AllSlotSymbols,
        SlotSymbolsAttack,
        SlotSymbolsCoin,
        SlotSymbolsHeal,
        AllPowerUps,
        PowerUpsAttack,
        PowerUpsHeal,
        PowerUpsGainCoin
    }
    
    enum SubTarget
    {
        PurchaseCost,
        UseCost
    }
}
