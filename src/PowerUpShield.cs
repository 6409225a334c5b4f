/*
 * Grants shield points and can raise the maximum shield. On execute it first raises the maximum if
 * configured. It then adds shieldAmount times CurrentLevelMultiplier times the global shield
 * multiplier, unless shields were already full before that increase, playing a matching sound
 * either way. The analysis report records the gain without the global multiplier. Description and
 * level-up text follow the same pattern as the heal power-up.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "Power Up Shield", menuName = "Slots/Power Ups/Shield")]
public class PowerUpShield : PowerUp
{
    [SerializeField] private string powerUpType = "Shield";
    [SerializeField] private float shieldAmount = 10;
    [SerializeField] private int maxShieldIncrease;

    private void SuppressWarning()
    {
        if (powerUpType == string.Empty)
            powerUpType = string.Empty;
    }

    private float ActualShieldGain => shieldAmount * CurrentLevelMultiplier;

    protected override void ExecuteInternally()
    {
        // Taken before the max increase below. If shields were full, raising the maximum in the
        // same execution still leaves this execution adding nothing.
        bool IsShieldAlreadyMax = Main.HealthManager.CurrentShield >= Main.HealthManager.MaxShield;
        float actualShieldGain = ActualShieldGain;

        if (maxShieldIncrease > 0)
            Main.HealthManager.IncreaseMaxShields(maxShieldIncrease);

        // A zero or negative shieldAmount skips both the sound and the shield gain.
        if (shieldAmount > 0)
        {
            if (!IsShieldAlreadyMax)
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.shieldUp, Main.PowerUpsManager);
                // Example: shieldAmount 10, level multiplier 1 and shield multiplier 1.5 add 15
                // shields.
                Main.HealthManager.AddShields(actualShieldGain * Main.MultiplierManager.CurrentMultiplierShield);
            }
            else
            {
                // Reuses the heal failure sound when shields are already full.
                Main.AudioManager.PlayEvent(Main.AudioManager.healFailed, Main.PowerUpsManager);
            }
        }

        // The gain goes in the last report slot, the one after the slot the heal power-up uses. It
        // leaves out the global shield multiplier and is recorded even when nothing was added.
        Main.AnalysisManager.CurrentRunAnalysis.RegisterPowerUpReport(this, 0, 0, 0, 0, actualShieldGain);
    }

    /// <summary>
    /// Returns the unscaled shieldAmount.
    /// </summary>
    public float AnalysisOnlyBaseHeal => shieldAmount;

    protected override string GetDescriptionInternal()
    {
        String maxShieldText = "";

        // Shows ActualShieldGain without the global shield multiplier, using the highlight color
        // rather than a shield color.
        String shieldDescription = Main.LocalizationManager.slotSymbolShieldFixed.GetLocalizedString().Replace("{value}", "<color=#" + Main.UIManager.TextColorHighlight + ">" + ActualShieldGain.ToString() + "</color>");

        if (maxShieldIncrease > 0)
        {
            maxShieldText = Main.LocalizationManager.slotSymbolIncreaseMaxShieldDescription.GetLocalizedString();
            maxShieldText = maxShieldText.Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}>+{maxShieldIncrease}</color>");
            maxShieldText = "\n\n" + maxShieldText;
        }

        return shieldDescription + maxShieldText;
    }

    public override string GetLevelUpDescription()
    {
        // Shows addEffectPerLevel as a percentage, so 0.1 shows " +10%".
        return Main.LocalizationManager.slotSymbolShieldUpgrade.GetLocalizedString().Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}> +{addEffectPerLevel * 100}%</color>");
    }
}
