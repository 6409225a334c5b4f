using System.Collections;
using Febucci.UI.Core.Parsing;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public abstract class SlotSymbol : ScriptableObject
{
    [SerializeField] private string uniqueID = System.Guid.NewGuid().ToString();
    [SerializeField] private string displayName;
    [SerializeField] public LocalizedString displayNameLocalized;
    [SerializeField] private Sprite sprite;

    [SerializeField] public bool includeInDemo = true;
    
    [SerializeField] private bool addToDescription;
    [SerializeField] private LocalizedString addToDescriptionLocalized;
    [SerializeField] private int upgradeShopCost = 1;
    
    [SerializeField] int addCostPerLevel = 4;

    [SerializeField] public int unlockFromLevel = 0;

    [SerializeField] public int canBuyFromLevel = 1;
    
    [SerializeField, FormerlySerializedAs("isStartSymbol")] private bool isEquipment;
    [SerializeField] private SkillCheckManager.SkillCheckType skillCheck;
    [SerializeField] private int maxLevel = 1;
    [SerializeField] protected float addEffectPerLevel = 0.5f;
    [SerializeField] private Vector2 skillCheckDurationMinMax = new Vector2(0.7f, 1.5f);
    [SerializeField] protected bool isNested;
    [SerializeField] protected bool addNestedDescription = true;
    [SerializeField] private SlotSymbol nestedSymbol;
    
    private int currentLevel;

    protected int rolledTimes = 0;
    private int refundValue;

    public System.Action OnPick;
    public System.Action OnExecute;

    protected abstract IEnumerator ExecuteCoroutine(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions);
    
    public abstract string GetNuclearDescriptionInternal();
    protected abstract string GetDescriptionInternal();
    public abstract string GetLevelUpDescription();

    protected float CurrentLevelMultiplier => addEffectPerLevel * (Mathf.Max(1, CurrentLevel) - 1) + 1;

    public int MaxLevel => maxLevel;

    public bool IsNested => isNested;
    public float SkillCheckDuration => skillCheckDurationMinMax.GetRandomFromVector2Range();
    
    public string DisplayName => displayName;
    protected bool UseSkillCheck => skillCheck != SkillCheckManager.SkillCheckType.None;
    protected SkillCheckManager.SkillCheckType SkillCheck => skillCheck;
    public int UpgradeShopCost => upgradeShopCost - Mathf.CeilToInt( Main.ModifierManager.UpgradePriceReduction.CurrentLevel * Main.ModifierManager.UpgradePriceReduction.ReduceCostPerLevel * upgradeShopCost) + Mathf.CeilToInt(currentLevel * addCostPerLevel);
    public int UpgradeShopCostAnalysisOnly => upgradeShopCost;
    public Sprite Sprite => sprite;
    public bool IsEquipment => isEquipment;
    public int CurrentLevel => currentLevel;

    public bool Unlocked => Main.UnlockManager.unlockedSlotSymbols.Contains(this) || Main.UnlockManager.unlockedSlotSymbols.Contains(this);

    public int RefundValue => refundValue;

    private void OnEnable()
    {
        currentLevel = 0;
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
    
    public IEnumerator Execute(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions)
    {
        if (!isNested)
        {
            executingWheel.executionsThisTurn++;
            executingWheel.UpdateDebugDisplays();
        }
        
        rolledTimes++;
        if (isNested) // if executed by other symbol
        {
            skillCheck = SkillCheckManager.SkillCheckType.None;
        }
        if (Main.EncounterManager.CurrentEncounter != null && !Main.EncounterManager.CurrentEncounter.Defeated)
            yield return Main.CoroutineManager.StartACoroutine(ExecuteCoroutine(symbolCount, position,
                executingWheel, executions));

        if (nestedSymbol && !isNested)
        {
            yield return Main.CoroutineManager.StartACoroutine(nestedSymbol.Execute(symbolCount, position,
                executingWheel, executions));
        }
    }

    public string GetDescription()
    {
        return GetDescriptionInternal() + (addToDescription ? "\n\n" + addToDescriptionLocalized.GetLocalizedString() : "");
    }

    public string GetNuclearDescription()
    {
        string nuclearDescription = GetNuclearDescriptionInternal();
        if (nestedSymbol != null && addNestedDescription && !isNested)
        {
            nuclearDescription = nuclearDescription + "\n\n" + nestedSymbol.GetNuclearDescription();
        }

        return nuclearDescription;
    }

    public void LevelUp()
    {
        if (currentLevel < maxLevel)
        {
            refundValue += Mathf.FloorToInt(UpgradeShopCost * Main.BalancingConfig.symbolRefundValue);
        }
        
        currentLevel++;
        if (currentLevel > maxLevel)
            currentLevel = maxLevel;

        if (Main.SpinnerWheelManager.debugPrints)
            Debug.Log($"Leveled up {displayName} to level {currentLevel}");

        Main.AnalysisManager.CurrentRunAnalysis.RegisterSlotSymbolLevelUp(this);
    }

    public void ResetLevel()
    {
        currentLevel = 0;
        rolledTimes = 0;
        refundValue = 0;
    }

    public void RenameAsset()
    {
#if UNITY_EDITOR
        displayNameLocalized.SetLocalizedText(displayNameLocalized.GetLocalizedString());
        string path = AssetDatabase.GetAssetPath(this);
        AssetDatabase.RenameAsset(path, displayNameLocalized.GetLocalizedString());
        if (nestedSymbol != null)
        {
            string nestedsymbolpath = AssetDatabase.GetAssetPath(nestedSymbol);
            AssetDatabase.RenameAsset(nestedsymbolpath, "Slot Symbol Shield Morphed");
        }
#endif
    }
}
