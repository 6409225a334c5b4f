/*
 * Adds shields when the symbol executes. It scales shieldPower by level, and multiplies it on 3-
 * and 5-matches, which also raise the max shield unless the balancing config ignores it. A skill
 * check can then scale it, and the result is added once per execution. Afterwards it registers an
 * analysis report, and a critical skill check may respin its own wheel.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(menuName = "Slots/Slot Symbols/Shield", fileName = "Slot Symbol Shield")]
public class SlotSymbolShield : SlotSymbol
{
    [SerializeField] private float shieldPower;
    
    [SerializeField] private int multiplierCritical = 3;
    [SerializeField] private int increaseMaxShieldOnCrit = 25;

    /// <summary>
    /// Rounded up: shieldPower 8 at level 2 with addEffectPerLevel 0.5 gives 8 * 1.5 = 12, and at
    /// level 1 it stays 8.
    /// </summary>
    int CurrentShieldPower => Mathf.CeilToInt(shieldPower * CurrentLevelMultiplier);
    
    protected override IEnumerator ExecuteCoroutine(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions)
    {
        float actualShieldGain = CurrentShieldPower;
        // Any 3-match counts as critical here. A 5-match applies multiplierCritical times
        // megaCriticalMultiplier, e.g. 12 * 3 * megaCriticalMultiplier.
        if (symbolCount == 3)
        {
            actualShieldGain *= multiplierCritical;
            if (!Main.BalancingConfig.ignoreMaxShield)
            {
                Main.HealthManager.IncreaseMaxShields(increaseMaxShieldOnCrit);
            }
        }
        else if (symbolCount == 5)
        {
            actualShieldGain *= multiplierCritical * Main.BalancingConfig.megaCriticalMultiplier;
            if (!Main.BalancingConfig.ignoreMaxShield)
            {
                Main.HealthManager.IncreaseMaxShields(increaseMaxShieldOnCrit * Main.BalancingConfig.megaCriticalMultiplier);
            }
        }
        
        // Defaults leave the gain unchanged when no skill check runs; the callbacks overwrite
        // them.
        float skillCheckResult = 1;
        bool skillCheckCritical = false;
        if (UseSkillCheck)
        {
            yield return Main.CoroutineManager.StartACoroutine(Main.SkillCheckManager.PerformSkillCheck(actualShieldGain, executingWheel, SkillCheckDuration, (x) => { skillCheckResult = x; },
                SkillCheck, 2, (x) => { skillCheckCritical = x; }));
        }
        actualShieldGain *= skillCheckResult;
        
        for (int i = 0; i < executions; i++)
        {
            // The full-shield branch only changes the sound and prints a message; AddShields below
            // is called in both branches.
            if (Main.HealthManager.CurrentShield < Main.HealthManager.MaxShield || Main.BalancingConfig.ignoreMaxShield)
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.shieldUp, executingWheel, 0);
            }
            else
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.healFailed, executingWheel, 0);
                Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.slotSymbolMaxShieldReached.GetLocalizedString());
            }
            Main.UIFeedbackManager.ScreenShakeNew(Vector3.up * 0.8f, 1, false);
            Main.HealthManager.AddShields(actualShieldGain * Main.MultiplierManager.CurrentMultiplierShield);

            // With several executions, the loop stops once the encounter is gone or defeated and
            // waits only before the next iteration.
            if (executions > 1)
            {
                if (Main.EncounterManager.CurrentEncounter == null || Main.EncounterManager.CurrentEncounter.Defeated)
                    break;
                
                if (i < executions - 1)
                {
                    Main.UIFeedbackManager.SpinMirrorCogWheels(executingWheel.transform.position, executingWheel);
                    yield return new WaitForSeconds(Main.SpinnerWheelManager.MultiExecutionDelay * 1);
                }
            }
        }
        // Records the per-execution shield gain, before the shield multiplier and not summed over
        // executions.
        Main.AnalysisManager.CurrentRunAnalysis.RegisterSlotSymbolReport(this, 0, 0, 0, 0, actualShieldGain, symbolCount == 3);

        // A respin needs critical respin enabled, a critical skill check, a running encounter, and
        // fewer crit respins this turn than maxCritRespins.
        if (Main.MultiplierManager.CurrentCriticalRespinEnabled && skillCheckCritical && Main.EncounterManager.CurrentEncounter != null && !Main.EncounterManager.CurrentEncounter.Defeated && executingWheel.CritRespinsThisTurn < Main.BalancingConfig.maxCritRespins)
        {
            executingWheel.DeSelect();
            yield return Main.SpinnerWheelManager.RespinAndExecuteWheels(new() {executingWheel.WheelIndex}, executingWheel.WheelIndex + 1, null, true);
        }
    }
    
    protected override string GetDescriptionInternal()
    {
        string description = "";
        string descriptionCriticalHit = "";
        
        description = GetNuclearDescription();
        // The critical-hit paragraph appears only when multiplierCritical exceeds 1.
        if(multiplierCritical > 1)
        {
            descriptionCriticalHit= Main.LocalizationManager.miscCriticalHit.GetLocalizedString();
            descriptionCriticalHit = descriptionCriticalHit.Replace("{value}", "<color=#" + Main.UIManager.TextColorHighlight + ">x" + multiplierCritical + "</color>");
            descriptionCriticalHit = "\n\n" + descriptionCriticalHit;
        }
        
        return description + descriptionCriticalHit;
    }

    public override string GetNuclearDescriptionInternal()
    {
        string nuclearDescription = "";
        if (!UseSkillCheck)
            nuclearDescription = Main.LocalizationManager.slotSymbolShieldFixed.GetLocalizedString();
        else
            nuclearDescription = Main.LocalizationManager.slotSymbolShieldSkillCheck.GetLocalizedString();

        nuclearDescription = nuclearDescription.Replace("{value}", $"<color=#{Main.UIManager.TextColorShield}>{CurrentShieldPower}</color>");
        return nuclearDescription;
    }

    public override string GetLevelUpDescription()
    {
        // Shows the per-level gain as a percentage, so 0.5 becomes +50%.
        return Main.LocalizationManager.slotSymbolShieldUpgrade.GetLocalizedString().Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}> +{addEffectPerLevel * 100}%</color>");
    }
}
