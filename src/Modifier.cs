/*
 * Holds one purchasable modifier's configuration and progress: its type, per-level costs, effect
 * strengths and current level. Costs are authored as four separate fields and copied into
 * levelCosts on every read of CurrentCost or LevelCosts, so edits to the fields show up on the
 * next read. UnlockNextLevel raises the level up to maxLevel and saves the game, while SetLevel
 * and Reset write the level without saving. Description builds localized text for the type,
 * filling the template's {value} placeholder and appending the current cost.
 */
using UnityEngine;

[System.Serializable]
public class Modifier
{
    public enum Type
    {
        PhysicalAttackBoost,
        MagicalAttackBoost,
        SelfHeal,
        HealthBoost,
        UpgradePriceReduction,
        AdditionalStartWheel,
        CoinGainBoost,
        MagicalAttackResistance,
        PhysicalAttackResistance,
        ReducePowerUpUseCost,
        Revive,
        Luck,
    }
    public Sprite icon;
    [SerializeField] private Type type;
    /// <summary>
    /// UnlockNextLevel uses this as the upper bound for currentLevel, and CurrentCost clamps its
    /// index to maxLevel - 1.
    /// </summary>
    public int maxLevel = 4;
    /// <summary>
    /// This counts levels bought, starting at 0. Being private without SerializeField, it is not
    /// serialized by Unity and changes only through UnlockNextLevel, SetLevel or Reset.
    /// </summary>
    private int currentLevel;
    /// <summary>
    /// This field is private and unserialized too; ConvertCostToArray refills it from the four cost
    /// fields.
    /// </summary>
    private int[] levelCosts = new int[4];
    public int costLevel1;
    public int costLevel2;
    public int costLevel3;
    public int costLevel4;
    public bool includeInDemo = true;

    void ConvertCostToArray()
    {
        if (levelCosts == null)
        {
            levelCosts = new int[4];
        }
        levelCosts[0] = costLevel1;
        levelCosts[1] = costLevel2;
        levelCosts[2] = costLevel3;
        levelCosts[3] = costLevel4;
    }

    /// <summary>
    /// The index is the current level clamped to the last level, so level 0 returns costLevel1, and
    /// with maxLevel 4 a maxed level 4 still returns costLevel4.
    /// </summary>
    public int CurrentCost { get { ConvertCostToArray(); return levelCosts[Mathf.Clamp(currentLevel, 0, maxLevel - 1)]; } }

    /// <summary>
    /// The internal array itself is returned, so anything a caller writes into it is overwritten
    /// from the fields on the next getter call.
    /// </summary>
    public int[] LevelCosts { get { ConvertCostToArray(); return levelCosts; } }

    [SerializeField] private float strengthPerLevel = 0.1f;
    [SerializeField] private float[] additionalHealthPerLevel = new float[4];
    [SerializeField] private float additionalCoinsPerLevel = 0.2f;
    [SerializeField] private float reduceCostPerLevel = 0.1f;
    [Tooltip("adds a slight chance to force a critical hit, based on the first rolled symbol")]
    [SerializeField] private float chanceCriticalPerLevel = 0.05f;
    [Tooltip("Increases the range in which a skillcheck counts as critical success by this amount per level")]
    [SerializeField] private float skillcheckCritReduction = 0.05f;

    [HideInInspector] public ModDongle modDongle;
    public Type ModType => type;
    public int CurrentLevel => currentLevel;
    public float StrengthPerLevel => strengthPerLevel;
    public float AdditionalHealth => additionalHealthPerLevel[currentLevel];
    public float AdditionalCoinsPerLevel => additionalCoinsPerLevel;
    public float ReduceCostPerLevel => reduceCostPerLevel;
    public float ChanceCriticalPerLevel => chanceCriticalPerLevel;
    public float SkillCheckCritReduction => skillcheckCritReduction;

    public string Description()
    {
        string descr = "NOT IMPLEMENTED.";
        // Types without a case keep the fallback text, and Revive has no {value} to fill.
        // Percentages multiply the per-level fraction by 100, so a strengthPerLevel of 0.1 renders
        // as 10%.
        switch (type)
        {
            case Type.PhysicalAttackBoost:
                descr = Main.LocalizationManager.modifierPhysicalAttackBoost.GetLocalizedString();
                descr = descr.Replace("{value}", $"{strengthPerLevel * 100}%");
                break;
            case Type.MagicalAttackBoost:
                descr = Main.LocalizationManager.modifierMagicalAttackBoost.GetLocalizedString();
                descr = descr.Replace("{value}", $"{strengthPerLevel * 100}%");
                break;
            case Type.SelfHeal:
                descr = Main.LocalizationManager.modifierSelfHeal.GetLocalizedString();
                descr = descr.Replace("{value}", $"{strengthPerLevel * 100}%");
                break;
            case Type.HealthBoost:
                descr = Main.LocalizationManager.modifierHealthBoost.GetLocalizedString();
                // This reads the entry at currentLevel + 1 through SafeGet, so at level 0 it shows
                // index 1 rather than the current level's index 0.
                descr = descr.Replace("{value}", $"{additionalHealthPerLevel.SafeGet(currentLevel + 1)}");
                break;
            case Type.UpgradePriceReduction:
                descr = Main.LocalizationManager.modifierUpgradePriceReduction.GetLocalizedString();
                descr = descr.Replace("{value}", $"{reduceCostPerLevel * 100}%");
                break;
            case Type.AdditionalStartWheel:
                descr = Main.LocalizationManager.modifierAdditionalStartWheel.GetLocalizedString();
                // This shows the next level's count, so level 0 displays 1.
                descr = descr.Replace("{value}", $"{currentLevel + 1}");
                break;
            case Type.CoinGainBoost:
                descr = Main.LocalizationManager.modifierCoinGainBoost.GetLocalizedString();
                descr = descr.Replace("{value}", $"{additionalCoinsPerLevel * 100}%");
                break;
            case Type.MagicalAttackResistance:
                descr = Main.LocalizationManager.modifierMagicalAttackResistance.GetLocalizedString();
                descr = descr.Replace("{value}", $"{strengthPerLevel * 100}%");
                break;
            case Type.PhysicalAttackResistance:
                descr = Main.LocalizationManager.modifierPhysicalAttackResistance.GetLocalizedString();
                descr = descr.Replace("{value}", $"{strengthPerLevel * 100}%");
                break;
            case Type.ReducePowerUpUseCost:
                descr = Main.LocalizationManager.modifierReducePowerUpUseCost.GetLocalizedString();
                descr = descr.Replace("{value}", $"{reduceCostPerLevel * 100}%");
                break;
            case Type.Revive:
                descr = Main.LocalizationManager.modifierRevive.GetLocalizedString();
                break;
            case Type.Luck:
                descr = Main.LocalizationManager.modifierLuck.GetLocalizedString();
                descr = descr.Replace("{value}", $"{chanceCriticalPerLevel * 100}%");
                break;
            default:
                break;
        }
        string costText = Main.LocalizationManager.modifierCostChips.GetLocalizedString();
        // TextColorPrice is placed after '#' inside a rich-text color tag, so it is used as a hex
        // color string.
        costText = costText.Replace("{value}", $"<color=#{Main.UIManager.TextColorPrice}>{CurrentCost}</color>");
        descr += " (" + costText + ")";
        return descr;
    }


    protected void UnlockNextLevelEffects()
    {

    }

    public void SetLevel(int level)
    {
        // The level is written as given, without the maxLevel check or save that UnlockNextLevel
        // performs.
        currentLevel = level;
    }

    public void UnlockNextLevel()
    {
        // The guard stops at maxLevel, so extra calls neither change the level nor save. At level
        // 3 of 4 one call moves to 4 and saves, and the next call does nothing.
        if (currentLevel < maxLevel)
        {
            currentLevel++;
            UnlockNextLevelEffects();
            //Save
            Main.SaveGameManager.SaveGame();
        }
    }

    public void Reset()
    {
        // This returns to no levels bought, so CurrentCost yields costLevel1 again. Nothing is
        // saved here.
        currentLevel = 0;
    }
}
