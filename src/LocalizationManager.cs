/*
 * Holds references to string-table entries for slot symbols, power-ups, modifiers, encounters,
 * menus and settings, as public fields set in the Inspector for other components to turn into
 * text. Nothing in this class reads them. Its only behaviour runs while it is enabled: on each
 * change of the selected locale, it rebuilds the settings menu's quality dropdown and logs the new
 * locale code.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/**
 * All localized strings are stored here.
 */
public class LocalizationManager : MonoBehaviour
{
    // Slot Symbol Descriptions
    [SerializeField] public LocalizedString slotSymbolAttackPhysFixed;
    /// <summary>
    /// Each field is a reference to a table entry, not the text itself. A reader resolves it for
    /// whichever locale is selected, so these fields need no change when the locale switches.
    /// </summary>
    [SerializeField] public LocalizedString slotSymbolAttackPhysSkillcheck;
    [SerializeField] public LocalizedString slotSymbolAttackMagFixed;
    [SerializeField] public LocalizedString slotSymbolAttackMagSkillcheck;
    [SerializeField] public LocalizedString slotSymbolAttackConnectorAnd;
    [SerializeField] public LocalizedString slotSymbolAttackPoison;
    [SerializeField] public LocalizedString slotSymbolAttackLifeSteal;
    [SerializeField] public LocalizedString slotSymbolAttackPhysPerShield;
    [SerializeField] public LocalizedString slotSymbolAttackMagPerShield;
    [SerializeField] public LocalizedString slotSymbolAttackPhysPerCoin;
    [SerializeField] public LocalizedString slotSymbolAttackMagPerCoin;
    [SerializeField] public LocalizedString slotSymbolAttackStunChance;
    [SerializeField] public LocalizedString slotSymbolAttackStunChanceUpTo;
    [SerializeField] public LocalizedString slotSymbolAttackIncreaseDamage;
    [SerializeField] public LocalizedString slotSymbolAttackMultiplierCritical;
    [SerializeField] public LocalizedString slotSymbolAttackUseSkillCheck;
    [SerializeField] public LocalizedString slotSymbolAttackMessage;
    [SerializeField] public LocalizedString slotSymbolAttackMessagePhysical;
    [SerializeField] public LocalizedString slotSymbolAttackMessageMagical;
    [SerializeField] public LocalizedString slotSymbolAttackMessagePoison;
    [SerializeField] public LocalizedString slotSymbolAttackMessageStun;
    [SerializeField] public LocalizedString slotSymbolAttackUpgrade;

    /// <summary>
    /// Coin messages come as separate single and plural entries. Nothing in this class chooses
    /// between them, so whoever reads the fields must pick one by amount.
    /// </summary>
    [SerializeField] public LocalizedString slotSymbolCoinMessageCoinSingle;
    [SerializeField] public LocalizedString slotSymbolCoinMessageCoinPlural;
    [SerializeField] public LocalizedString slotSymbolCoinMessageJackpot;
    [SerializeField] public LocalizedString slotSymbolCoinDescriptionRandomized;
    [SerializeField] public LocalizedString slotSymbolCoinDescriptionFixed;
    [SerializeField] public LocalizedString slotSymbolCoinDescriptionWithSkillCheck;
    [SerializeField] public LocalizedString slotSymbolCoinDescriptionUpgrade;

    /// <summary>
    /// The health entries keep the same split as attacks: a fixed variant, a skill-check variant
    /// and an upgrade line, followed by result messages.
    /// </summary>
    [SerializeField] public LocalizedString slotSymbolHealthGainHealthFixed;
    [SerializeField] public LocalizedString slotSymbolHealthGainHealthUseSkillCheck;
    [SerializeField] public LocalizedString slotSymbolHealthDescriptionUpgrade;
    [SerializeField] public LocalizedString slotSymbolHealthRestoredMessage;
    [SerializeField] public LocalizedString slotSymbolHealthMaxIncreasedMessage;
    [SerializeField] public LocalizedString slotSymbolHealthMaxAlready;

    [SerializeField] public LocalizedString slotSymbolBonusPhysical;
    [SerializeField] public LocalizedString slotSymbolBonusMagical;
    [SerializeField] public LocalizedString slotSymbolBonusCoins;
    [SerializeField] public LocalizedString slotSymbolBonusUpgrade;
    [SerializeField] public LocalizedString slotSymbolBonusCriticalMessage;
    [SerializeField] public LocalizedString slotSymbolBonusCriticalDescription;

    [SerializeField] public LocalizedString slotSymbolRespinDescription;
    [SerializeField] public LocalizedString slotSymbolRespinThisWheelDescription;
    [SerializeField] public LocalizedString slotSymbolRespinUpgrade;

    /// <summary>
    /// Shield entries follow the same split, plus messages for raising the maximum and for reaching
    /// it.
    /// </summary>
    [SerializeField] public LocalizedString slotSymbolShieldFixed;
    [SerializeField] public LocalizedString slotSymbolIncreaseMaxShieldDescription;
    [SerializeField] public LocalizedString slotSymbolShieldSkillCheck;
    [SerializeField] public LocalizedString slotSymbolShieldUpgrade;
    [SerializeField] public LocalizedString slotSymbolMaxShieldIncreasedMessage;
    [SerializeField] public LocalizedString slotSymbolMaxShieldReached;

    // Power-up Descriptions
    [SerializeField] public LocalizedString powerUpRespinDescription;
    /// <summary>
    /// Each power-up description below is paired with a separate upgrade entry, rather than one
    /// entry covering both.
    /// </summary>
    [SerializeField] public LocalizedString powerUpRespinUpgrade;
    [SerializeField] public LocalizedString powerUpGainCoinsDescription;
    [SerializeField] public LocalizedString powerUpGainCoinsUpgrade;

    [SerializeField] public LocalizedString powerUpPassiveAttackPhysical;
    [SerializeField] public LocalizedString powerUpPassiveAttackMagical;
    [SerializeField] public LocalizedString powerUpPassiveHeal;
    [SerializeField] public LocalizedString powerUpPassiveCoin;
    [SerializeField] public LocalizedString powerUpPassiveVampirism;
    [SerializeField] public LocalizedString powerUpPassiveAutoHeal;
    [SerializeField] public LocalizedString powerUpPassiveShieldBonus;
    [SerializeField] public LocalizedString powerUpPassiveRevive;
    [SerializeField] public LocalizedString powerUpPassiveIncreaseMaxHealth;
    [SerializeField] public LocalizedString powerUpPassiveUnlockWheel;
    [SerializeField] public LocalizedString powerUpPassiveCritRespin;
    [SerializeField] public LocalizedString powerUpPassiveBounty;
    [SerializeField] public LocalizedString powerUpPassiveWheelSpeed;
    [SerializeField] public LocalizedString powerUpPassiveUpgrade;

    [SerializeField] public LocalizedString powerUpSpecialBonus;
    [SerializeField] public LocalizedString powerUpSpecialBonusUpgrade;
    [SerializeField] public LocalizedString powerUpSpecialMultipleExecutions;
    [SerializeField] public LocalizedString powerUpSpecialMultipleExecutionsUpgrade;
    [SerializeField] public LocalizedString powerUpSpecialNudgeWheel;
    [SerializeField] public LocalizedString powerUpSpecialNudgeWheelUpgrade;

    /// <summary>
    /// Uses-per-turn text is split into singular and plural entries, like the coin messages, so the
    /// reader chooses by count.
    /// </summary>
    [SerializeField] public LocalizedString powerUpsGeneralUsesPerTurnSingular;
    [SerializeField] public LocalizedString powerUpsGeneralUsesPerTurnPlural;
    [SerializeField] public LocalizedString powerUpsGeneralUseCost;
    [SerializeField] public LocalizedString powerUpsAlwayActive;

    // Modifier Descriptions
    [SerializeField] public LocalizedString modifierPhysicalAttackBoost;
    /// <summary>
    /// Modifier texts, including one for lacking chips, which sits beside modifierCostChips.
    /// </summary>
    [SerializeField] public LocalizedString modifierMagicalAttackBoost;
    [SerializeField] public LocalizedString modifierSelfHeal;
    [SerializeField] public LocalizedString modifierHealthBoost;
    [SerializeField] public LocalizedString modifierUpgradePriceReduction;
    [SerializeField] public LocalizedString modifierAdditionalStartWheel;
    [SerializeField] public LocalizedString modifierCoinGainBoost;
    [SerializeField] public LocalizedString modifierMagicalAttackResistance;
    [SerializeField] public LocalizedString modifierPhysicalAttackResistance;
    [SerializeField] public LocalizedString modifierReducePowerUpUseCost;
    [SerializeField] public LocalizedString modifierRevive;
    [SerializeField] public LocalizedString modifierCostChips;
    [SerializeField] public LocalizedString modifierLuck;
    [SerializeField] public LocalizedString modifierMaxLevel;
    [SerializeField] public LocalizedString modifierNotEnoughChips;
    
    // Misc
    [SerializeField] public LocalizedString miscNotInDemo;
    /// <summary>
    /// Mixed messages for critical hits, encounter actions, limits and confirmation dialogs.
    /// </summary>
    [SerializeField] public LocalizedString miscCriticalHit;
    [SerializeField] public LocalizedString miscMegaCriticalHit;
    [SerializeField] public LocalizedString miscNotEnoughCoins;
    [SerializeField] public LocalizedString miscEncounterAttacking;
    [SerializeField] public LocalizedString miscEncounterStunned;
    [SerializeField] public LocalizedString miscEncounterHealing;
    [SerializeField] public LocalizedString miscEncounterShielding;
    [SerializeField] public LocalizedString miscGameWonShort;
    [SerializeField] public LocalizedString miscGameWonMessage;
    [SerializeField] public LocalizedString miscMaxCoinsReached;
    [SerializeField] public LocalizedString miscArenaLockedMessage;
    [SerializeField] public LocalizedString miscNoNudgesLeft;
    [SerializeField] public LocalizedString miscNoWheelsToNudgeLeft;
    [SerializeField] public LocalizedString miscQuitGameSafetyDialog;
    [SerializeField] public LocalizedString miscNewGameSafetyDialog;
    [SerializeField] public LocalizedString miscUnblockWheels;
    [SerializeField] public LocalizedString miscCantRefundInRun;
    
    // UI
    [SerializeField] public LocalizedString usesPerFight;
    /// <summary>
    /// Game-over texts, including the three steps of a revive.
    /// </summary>
    [SerializeField] public LocalizedString gameOverTitle;
    [SerializeField] public LocalizedString gameOverYouDied;
    [SerializeField] public LocalizedString gameOverDead;
    [SerializeField] public LocalizedString gameOverReviveYoureDead;
    [SerializeField] public LocalizedString gameOverReviveWait;
    [SerializeField] public LocalizedString gameOverReviveYouveRevived;

    /// <summary>
    /// Each upgrade-shop option has a label entry and a matching description entry.
    /// </summary>
    [SerializeField] public LocalizedString upgradeShopOptionRemoveSymbol;
    [SerializeField] public LocalizedString upgradeShopOptionRemovePowerUp;
    [SerializeField] public LocalizedString upgradeShopOptionReroll;
    [SerializeField] public LocalizedString upgradeShopOptionRemoveSymbolDescription;
    [SerializeField] public LocalizedString upgradeShopOptionRemovePowerUpDescription;
    [SerializeField] public LocalizedString upgradeShopOptionRerollDescription;


    [SerializeField] public LocalizedString miscItemLevel;

    // Slot machine visual sidebar texts
    [SerializeField] public LocalizedString luckyMessage;

    // Slot machine visual sidebar & popup texts
    [SerializeField] public LocalizedString quickKillMessage;

    // Upgrade shop
    [SerializeField] public LocalizedString upgradeShopMaxLevelReached;
    [SerializeField] public LocalizedString upgradeShopBuyUpgrades;

    // Game over
    [SerializeField] public LocalizedString newHighScoreMessage;

    [SerializeField] public LocalizedString miscMaxSymbolsReached;

    // Settings - Dialog
    [SerializeField] public LocalizedString safetyDialogueHeader;
    /// <summary>
    /// The header and body text for the reset-progress confirmation.
    /// </summary>
    [SerializeField] public LocalizedString safetyDialogueResetProgress;

    // Settings - VFX
    [SerializeField] public LocalizedString qualityLevelHigh;
    /// <summary>
    /// With qualityLevelHigh, these name the three quality levels.
    /// </summary>
    [SerializeField] public LocalizedString qualityLevelMedium;
    [SerializeField] public LocalizedString qualityLevelLow;

    /// <summary>
    /// Empty; all of the references are assigned in the Inspector.
    /// </summary>
    void Start()
    {
    }

    private void OnEnable()
    {
        // SelectedLocaleChanged is static and keeps a reference to this handler. OnDisable must
        // remove it, or a disabled or destroyed manager would still be called.
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
    }

    private void OnDisable()
    {
        // Pairs with OnEnable, so a re-enabled object holds exactly one subscription.
        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }

    private void OnLocaleChanged(Locale newLocale)
    {
        // Main.SettingsManager and its settingsMenuUGUI must be set whenever the locale changes,
        // since this handler runs on every change.
        Main.SettingsManager.settingsMenuUGUI.PopulateQualityDropdown();
        // Identifier.Code is the locale's code, such as "en" or "de".
        Debug.Log("Locale changed to " + newLocale.Identifier.Code);
    }
}
