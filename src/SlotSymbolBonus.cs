/*
 * Adds a level-scaled bonus to one of three pools kept by the bonus manager (physical attack,
 * magical attack or coins), once per execution while an encounter is alive. Counts of 3 and 5 add
 * a flat hit or coins on top. A count of 3 also carries the bonus over to the next spin once all
 * executions are done. The description methods show the level-scaled bonus as a percentage.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "Slot Symbol Bonus", menuName = "Slots/Slot Symbols/Bonus")]
public class SlotSymbolBonus : SlotSymbol
{
    public enum Type
    {
        AttackPhysical = 0,
        AttackMagical = 1,
        Coins = 2
    }

    [SerializeField] private Type type;
    /// <summary>
    /// A fraction; the description multiplies it by 100, so 0.1 reads +10% at level multiplier 1.
    /// </summary>
    [SerializeField] private float bonus = 0.1f;
    /// <summary>
    /// Flat critical damage, not level-scaled.
    /// </summary>
    [SerializeField] private float criticalAttackPhys = 10;
    [SerializeField] private float criticalAttackMag = 10;
    /// <summary>
    /// Coins granted on critical counts; for the attack types, only a count of 5 grants them.
    /// </summary>
    [SerializeField] private int criticalReward = 1;

    float CurrentBonus => bonus * CurrentLevelMultiplier;

    protected override IEnumerator ExecuteCoroutine(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions)
    {
        // The whole effect, coin type included, needs a living encounter; otherwise nothing
        // happens, not even the sound or the analysis entry.
        if (!Main.EncounterManager.CurrentEncounter || Main.EncounterManager.CurrentEncounter.Defeated)
            yield break;

        // Played once before the loop, however many executions follow.
        Main.AudioManager.PlayEvent(Main.AudioManager.heal, executingWheel);

        for (int i = 0; i < executions; i++)
        {
            switch (type)
            {
                case Type.AttackPhysical:
                    Main.BonusManager.AddToBonusPhysical(CurrentBonus);

                    if (symbolCount == 3)
                    {
                        // The critical hit uses the unscaled flat value. A count of 5 multiplies
                        // it by the mega multiplier and also spawns criticalReward coins,
                        // unmultiplied.
                        Main.EncounterManager.CurrentEncounter.Hit(criticalAttackPhys, 0, false, 0);
                    }
                    else if (symbolCount == 5)
                    {
                        Main.EncounterManager.CurrentEncounter.Hit(criticalAttackPhys * Main.BalancingConfig.megaCriticalMultiplier, 0, false, 0);
                        Main.UIFeedbackManager.SpawnCoins(criticalReward);
                    }

                    break;
                case Type.AttackMagical:
                    Main.BonusManager.AddToBonusMagical(CurrentBonus);

                    if (symbolCount == 3)
                    {
                        Main.EncounterManager.CurrentEncounter.Hit(0, criticalAttackMag, false, 0);
                    }
                    else if (symbolCount == 5)
                    {
                        Main.EncounterManager.CurrentEncounter.Hit(0, criticalAttackMag * Main.BalancingConfig.megaCriticalMultiplier, false, 0);
                        Main.UIFeedbackManager.SpawnCoins(criticalReward);
                    }

                    break;
                case Type.Coins:
                    Main.BonusManager.AddToBonusCoins(CurrentBonus);

                    if (symbolCount == 3)
                    {
                        Main.UIFeedbackManager.SpawnCoins(criticalReward);
                    }
                    else if (symbolCount == 5)
                    {
                        // Here the mega multiplier applies to the coins, so a reward of 1 with
                        // multiplier 2 spawns 2.
                        Main.UIFeedbackManager.SpawnCoins(criticalReward * Main.BalancingConfig.megaCriticalMultiplier);
                    }

                    break;
                default:
                    break;
            }

            if (executions > 1) //Multiple executions handling
            {
                // A hit above can defeat the encounter, which ends the remaining executions.
                if (!Main.EncounterManager.CurrentEncounter || Main.EncounterManager.CurrentEncounter.Defeated)
                {
                    break;
                }

                if (i < executions - 1) //If there are still executions remaining
                {
                    //Trigger a spin on the cog wheel that executed this symbol
                    Main.UIFeedbackManager.SpinMirrorCogWheels(executingWheel.transform.position, executingWheel);

                    //Wait a little while before the next execution
                    yield return new WaitForSeconds(Main.SpinnerWheelManager.MultiExecutionDelay * 1);
                }
            }
        }

        //Print critical message and carry the bonus over to the next spin if applicable
        if (symbolCount == 3)
        {
            // Only a count of 3 prints this message and activates carry-over; a count of 5 gets
            // neither.
            string messageToPrint = Main.LocalizationManager.slotSymbolBonusCriticalMessage.GetLocalizedString();
            Main.UIFeedbackManager.PrintMessageToDisplay(messageToPrint, 70, 0.5f);
            Main.BonusManager.ActivateCarryOverToNextSpin();
        }

        //Print Analysis
        Main.AnalysisManager.CurrentRunAnalysis.RegisterSlotSymbolReport(this, 0, 0, 0, 0, 0, false);
    }

    protected override string GetDescriptionInternal()
    {
        string descFromSymbol = GetNuclearDescription();
        string descCritical = "";
        // The critical description is appended on every call, after a blank line.
        descCritical = "\n\n" + Main.LocalizationManager.slotSymbolBonusCriticalDescription.GetLocalizedString();

        return descFromSymbol + descCritical;
    }

    public override string GetNuclearDescriptionInternal()
    {
        string desc = "";

        // An unmatched type leaves the text empty, so the replace below has nothing to fill.
        switch (type)
        {
            case Type.AttackPhysical:
                desc = Main.LocalizationManager.slotSymbolBonusPhysical.GetLocalizedString();
                break;
            case Type.AttackMagical:
                desc = Main.LocalizationManager.slotSymbolBonusMagical.GetLocalizedString();
                break;
            case Type.Coins:
                desc = Main.LocalizationManager.slotSymbolBonusCoins.GetLocalizedString();
                break;
            default:
                break;
        }

        // The level-scaled bonus is shown, as the symbol adds it.
        desc = desc.Replace("{value}", "<color=#" + Main.UIManager.TextColorHighlight + "> +" + (CurrentBonus * 100).ToString() + "%</color>");

        return desc;
    }

    public override string GetLevelUpDescription()
    {
        // Uses the same percent format as the other symbols, but in the shield color.
        return Main.LocalizationManager.slotSymbolBonusUpgrade.GetLocalizedString().Replace("{value}", string.Format("<color=#{0}> +{1}%</color>", Main.UIManager.TextColorShield, addEffectPerLevel * 100));
    }
}
