/*
 * Heals the player and can raise max health. The heal amount is healthGain times
 * CurrentLevelMultiplier, then times the global heal multiplier. At full health it plays a failure
 * sound instead of healing. The max-health increase applies either way, and the run analysis
 * records the gain without the global multiplier. The description substitutes the same
 * level-scaled amount into localized templates.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "Power Up Heal", menuName = "Slots/Power Ups/Heal")]
public class PowerUpHeal : PowerUp
{
    [SerializeField] private string powerUpType = "Heal";
    [SerializeField] private float healthGain = 10;
    [SerializeField] private int maxHealthIncrease;

    /// <summary>
    /// Assigns the empty string to powerUpType only when it already holds the empty string, so a
    /// call changes nothing.
    /// </summary>
    private void SuppressWarning()
    {
        if (powerUpType == string.Empty)
            powerUpType = string.Empty;
    }

    private float ActualHealthGain => healthGain * CurrentLevelMultiplier;

    protected override void ExecuteInternally()
    {
        // The full-health check is taken before any change. At full health the heal is skipped and
        // the failure sound plays.
        bool IsHealthAlreadyMax = (Main.HealthManager.CurrentHealth >= Main.HealthManager.MaxHealth);
        float actualHealthGain = ActualHealthGain;
        // Tests the base healthGain, not the scaled value, so zero or a negative amount skips both
        // sound and heal.
        if (healthGain > 0)
        {
            if (!IsHealthAlreadyMax)
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.heal, Main.PowerUpsManager);
                // Example: healthGain 10, CurrentLevelMultiplier 1.5 and heal multiplier 2 add 30
                // health.
                Main.HealthManager.AddHealth(actualHealthGain * Main.MultiplierManager.CurrentMultiplierHeal);
            }
            else
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.healFailed, Main.PowerUpsManager);
            }
        }

        // Runs whether or not the heal happened, because it sits outside the heal branch.
        if (maxHealthIncrease > 0)
            Main.HealthManager.IncreaseMaxHealth(maxHealthIncrease);

        // The recorded value leaves out the global heal multiplier. It is recorded even when the
        // heal was skipped at full health.
        Main.AnalysisManager.CurrentRunAnalysis.RegisterPowerUpReport(this, 0, 0, 0, actualHealthGain, 0);
    }

    public float AnalysisOnlyBaseHeal => healthGain;

    protected override string GetDescriptionInternal()
    {
        String maxHealthText = "";

        // The text shows ActualHealthGain without the global heal multiplier, so the number shown
        // can differ from what AddHealth receives.
        String healDescription = Main.LocalizationManager.slotSymbolHealthGainHealthFixed.GetLocalizedString().Replace("{value}", "<color=#" + Main.UIManager.TextColorHeal + ">" + ActualHealthGain.ToString() + "</color>");

        if (maxHealthIncrease > 0)
        {
            maxHealthText = Main.LocalizationManager.slotSymbolHealthDescriptionUpgrade.GetLocalizedString();
            maxHealthText = maxHealthText.Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}>+{maxHealthIncrease}</color>");
            maxHealthText = "\n\n" + maxHealthText;
        }

        return healDescription + maxHealthText;
    }

    public override string GetLevelUpDescription()
    {
        // Shows addEffectPerLevel as a percentage, so 0.25 shows " +25%". It uses the same
        // localized template as the max-health line in the description.
        return Main.LocalizationManager.slotSymbolHealthDescriptionUpgrade.GetLocalizedString().Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}> +{addEffectPerLevel * 100}%</color>");
    }
}
