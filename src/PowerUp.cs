/*
 * Base asset for a power-up that holds its shop and use prices, level, refund value and
 * description texts, while subclasses supply the effect and texts through the abstract members.
 * Prices are worked out on each read from the serialized base values, the modifier levels in
 * Main.ModifierManager and the current level. LevelUp and ResetLevel change the runtime level and
 * refund value, which are not serialized. Execute hands ExecuteInternally to a delayed call.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Localization;

public abstract class PowerUp : ScriptableObject
{
    [SerializeField] public Sprite icon;
    [SerializeField] public string displayName;
    [SerializeField] public LocalizedString displayNameLocalized;
    [SerializeField] private int upgradeShopCost;
    [SerializeField] private int executeCost;
    [SerializeField] public float executionDelay;
    [SerializeField] public int unlockFromLevel;
    [SerializeField] [Tooltip("Will this power ups always be offered in the upgrade shop?")] public bool alwaysOffer;
    [SerializeField] public bool includeInDemo = true;
    [SerializeField] private int addCostPerLevel = 4;
    [SerializeField] private int maxPrice = -1;
    [SerializeField] public int usesPerTurn = 99;
    [SerializeField] public int usesPerFight = 999;
    [SerializeField] private int maxLevel = 1;
    [FormerlySerializedAs("addEffect")] [SerializeField] protected float addEffectPerLevel = 0.5f;
    /// <summary>
    /// Each asset gets a GUID when it is created; UniqueID makes a new one lazily if the stored
    /// value is empty, and AssignNewID replaces it on demand.
    /// </summary>
    [SerializeField][HideInInspector] private string uniqueID = System.Guid.NewGuid().ToString();
    private int refundValue;
    private int currentLevel;

    public abstract string GetLevelUpDescription();
    protected abstract string GetDescriptionInternal();
    
    protected abstract void ExecuteInternally();

    /// <summary>
    /// Example with addEffectPerLevel 0.5: level 3 gives 0.5 * 2 + 1 = 2, while levels 0 and 1 both
    /// give 1 because of the clamp.
    /// </summary>
    protected float CurrentLevelMultiplier
    {
        //       base * (value added per level (1 - 0.5) * current level 2 -> 0.5 + 1 (to make sure we are 100% at level 1)
        get { return addEffectPerLevel * Mathf.Clamp(CurrentLevel -1, 0, Mathf.Infinity) + 1; }
    }

    public int MaxLevel
    {
        get { return maxLevel; }
    }

    public int RefundValue
    {
        get { return refundValue; }
    }

    public int CurrentLevel
    {
        get { return currentLevel; }
    }

    public int UpgradeShopCost
    {
        get
        {
            // The reduction is rounded up and the level surcharge is added after it: base 10,
            // reduction level 2 at 0.1 per level and current level 1 with addCostPerLevel 4 give
            // 10 - 2 + 4 = 12.
            int value = upgradeShopCost - Mathf.CeilToInt(Main.ModifierManager.UpgradePriceReduction.CurrentLevel * Main.ModifierManager.UpgradePriceReduction.ReduceCostPerLevel * upgradeShopCost);
            value += Mathf.CeilToInt(currentLevel * addCostPerLevel);
            // A maxPrice of zero or below, such as the default -1, means no cap; with maxPrice 10,
            // the 12 above becomes 10.
            if (maxPrice > 0 && value > maxPrice)
            {
                value = maxPrice;
            }
            return value;
        }
    }
    
    public int UpgradeShopCostAnalysisOnly
    {
        get
        {
            return upgradeShopCost;
        }
    }

    public int ExecuteCost
    {
        get
        {
            // The reduction is rounded up, so executeCost 5 with a total reduction of 0.25 gives 5
            // - ceil(1.25) = 3. No level surcharge applies to the use cost.
            return executeCost - Mathf.CeilToInt(Main.ModifierManager.ReducePowerUpUseCost.CurrentLevel * Main.ModifierManager.ReducePowerUpUseCost.ReduceCostPerLevel * executeCost);
        }
    }

    public int ExecuteCostAnalysisOnly
    {
        get { return executeCost; }
    }

    public bool Unlocked
    {
        get
        {
            // Counts as unlocked when listed either among the unlocked power-ups or among the
            // starting power-ups.
            return Main.UnlockManager.unlockedPowerUps.Contains(this) || Main.UnlockManager.startPowerUps.Contains(this);
        }
    }

    public string GetDescription()
    {
        // Passive power-ups get the always-active line; the price block comes last and stays empty
        // for passives.
        return GetDescriptionInternal() + ((this is PowerUpPassive) ? $"\n\n{Main.LocalizationManager.powerUpsAlwayActive.GetLocalizedString()} " : "") + $"\n\n{PriceDescription}";
    }

    protected string PriceDescription
    {
        get
        {
            string usage = "";

            if (this is PowerUpPassive)
            {
                usage = "";
            }
            else
            {
                string priceUsageString = "";
                // 99 uses per turn is treated as unlimited and shows no usage line.
                if (usesPerTurn == 99) {
                    priceUsageString = "";
                }
                else if (usesPerTurn == 1)
                {
                    priceUsageString = Main.LocalizationManager.powerUpsGeneralUsesPerTurnSingular.GetLocalizedString();
                    priceUsageString = priceUsageString.Replace("{value}", usesPerTurn.ToString());
                }
                else
                {
                    priceUsageString = Main.LocalizationManager.powerUpsGeneralUsesPerTurnPlural.GetLocalizedString();
                    priceUsageString = priceUsageString.Replace("{value}", usesPerTurn.ToString());
                }

                // Any per-fight limit other than 999 replaces the per-turn text rather than adding
                // to it.
                if (usesPerFight != 999)
                {
                    priceUsageString = Main.LocalizationManager.usesPerFight.GetLocalizedString();
                    priceUsageString = priceUsageString.Replace("{value}", usesPerFight.ToString());
                }

                usage = priceUsageString;

                string usageCost = Main.LocalizationManager.powerUpsGeneralUseCost.GetLocalizedString();
                usageCost = usageCost.Replace("{value}", $"<color=#{Main.UIManager.TextColorPrice}>{ExecuteCost}$</color>");

                
                usage += (usage.Length > 0 ? $"\n\n" : "") + usageCost;
            }
            return usage;
        }
    }

    public string UniqueID
    {
        get
        {
            if (string.IsNullOrEmpty(uniqueID))
            {
                uniqueID = System.Guid.NewGuid().ToString();
            }
            return uniqueID;
        }
    }

    public void AssignNewID()
    {
        uniqueID = System.Guid.NewGuid().ToString();    
    }
    
    protected virtual void OnLevelUp()
    {
        
    }

    public void LevelUp()
    {
        if (currentLevel < maxLevel)
        {
            // The refund grows by a share of the shop price taken before currentLevel increases,
            // so the level surcharge in that price reflects the old level.
            refundValue += Mathf.FloorToInt(UpgradeShopCost * Main.BalancingConfig.symbolRefundValue);
            
            if (this is PowerUpPassive)
            {
                // Only passives get the OnLevelUp hook, and it runs while currentLevel still holds
                // the old value.
                OnLevelUp();
            }
            
            currentLevel++;
            if (currentLevel > maxLevel)
            {
                currentLevel = maxLevel;
            }
            if (Main.PowerUpsManager.debugPrints)
            {
                Debug.Log($"Leveled up {this.displayName} to level {currentLevel}");
            }
            
            Main.AnalysisManager.CurrentRunAnalysis.RegisterPowerUpLevelUp(this);
        }
    }

    public void ResetLevel()
    {
        // The subclass hook runs before the level and refund are set to zero, so it can still read
        // them.
        ResetLevelInternally();
        currentLevel = 0;
        refundValue = 0;
    }

    protected virtual void ResetLevelInternally()
    {
        
    }

    public void Execute()
    {
        // ExecuteInternally is not called here directly; it is passed to Timing.InvokeDelayed
        // along with executionDelay.
        Timing.InvokeDelayed(() =>
        {
            ExecuteInternally();
        }, executionDelay);
    }
}
