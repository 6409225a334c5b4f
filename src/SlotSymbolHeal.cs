/*
 * Applies a heal when the symbol executes. The heal starts from the level-scaled base value and is
 * multiplied on 3- and 5-matches, which also raise max health and heal fully. A skill check can
 * then scale it. It is applied once per execution, and coins are paid out instead whenever health
 * is already full. Afterwards it prints a message and registers an analysis report. A critical
 * skill check may then respin its own wheel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Slots/Slot Symbols/Heal", fileName = "Slot Symbol Heal")]
public class SlotSymbolHeal : SlotSymbol
{
    [SerializeField] private float healthGain;
    [SerializeField] private bool canIncreaseMaxHealth;

    [SerializeField] private int multiplierCritical = 3;
    [SerializeField] int coinsIfFullHealth = 1;
    [SerializeField] float maxHealthIncr = 20;
    
    public float AnalysisOnlyBaseHeal => healthGain;
    public int AnalysisOnlyMultiplierCritical => multiplierCritical;
    /// <summary>
    /// Rounded up after level scaling: healthGain 10 at level 3 with addEffectPerLevel 0.5 gives 10
    /// * (0.5 * 2 + 1) = 20.
    /// </summary>
    int CurrentHealthGain => Mathf.CeilToInt(healthGain * CurrentLevelMultiplier);
    
    protected override IEnumerator ExecuteCoroutine(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions)
    {
        float actualHeal = CurrentHealthGain;
        // A 3-match only counts as critical when canIncreaseMaxHealth is set; otherwise it heals
        // like a normal hit. A 5-match always applies multiplierCritical times
        // megaCriticalMultiplier, e.g. 20 * 3 * megaCriticalMultiplier.
        if (symbolCount == 3 && canIncreaseMaxHealth)
        {
            actualHeal *= multiplierCritical;
            Main.HealthManager.IncreaseMaxHealth(maxHealthIncr);
            Main.HealthManager.HealFully();
        }
        else if (symbolCount == 5)
        {
            actualHeal *= multiplierCritical * Main.BalancingConfig.megaCriticalMultiplier;
            Main.HealthManager.IncreaseMaxHealth(maxHealthIncr * Main.BalancingConfig.megaCriticalMultiplier);
            Main.HealthManager.HealFully();
        }
        
        // Defaults keep the heal unchanged when no skill check runs; the callbacks passed to
        // PerformSkillCheck overwrite them.
        float skillCheckResult = 1;
        bool skillCheckCritical = false;
        if (UseSkillCheck)
        {
            yield return Main.CoroutineManager.StartACoroutine(Main.SkillCheckManager.PerformSkillCheck(actualHeal, executingWheel, SkillCheckDuration, (x) => { skillCheckResult = x; },
                SkillCheck, 2, (x) => { skillCheckCritical = x; }));
        }
        actualHeal *= skillCheckResult;

        bool wasMaxHealth = false;
        int coinsSpawned = 0;
        
        // Health is checked again on each iteration, so a later execution can find health full and
        // pay coins instead of healing.
        for (int i = 0; i < executions; i++)
        {
            if (Main.HealthManager.CurrentHealth < Main.HealthManager.MaxHealth)
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.heal, executingWheel, 0);
                Main.HealthManager.AddHealth(actualHeal * Main.MultiplierManager.CurrentMultiplierHeal);
            }
            else
            {
                wasMaxHealth = true;
                Main.AudioManager.PlayEvent(Main.AudioManager.healFailed, executingWheel, 0);

                // Assigned, not summed, so the report counts coinsIfFullHealth once even when
                // several executions hit full health.
                coinsSpawned = coinsIfFullHealth; 
                Main.UIFeedbackManager.SpawnCoins(coinsIfFullHealth);
            }

            // With several executions, the loop stops early once the encounter is gone or
            // defeated, and it waits only between iterations, not after the last.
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

        string messageToPrint = "";
        // wasMaxHealth is true if any execution found full health, so that message wins even when
        // other executions healed. The shown value is the per-execution heal rounded down, without
        // the heal multiplier.
        if (!wasMaxHealth)
        {
            messageToPrint = Main.LocalizationManager.slotSymbolHealthRestoredMessage.GetLocalizedString();
            messageToPrint = messageToPrint.Replace("{value}", Mathf.FloorToInt(actualHeal).ToString());
        }
        else
        {
            messageToPrint = Main.LocalizationManager.slotSymbolHealthMaxAlready.GetLocalizedString();
        }
        
        // A 3-match that raised the max health replaces whichever message was chosen above.
        if (symbolCount == 3 && canIncreaseMaxHealth)
        {
            messageToPrint = Main.LocalizationManager.slotSymbolHealthMaxIncreasedMessage.GetLocalizedString();
        }
        Main.UIFeedbackManager.PrintMessageToDisplay(messageToPrint);
        // The reported heal is the single per-execution amount, and the last argument flags a
        // 3-match.
        Main.AnalysisManager.CurrentRunAnalysis.RegisterSlotSymbolReport(this, 0, 0, coinsSpawned, actualHeal, 0, symbolCount == 3);
        
        // A critical skill check respins this wheel only while the encounter is still running and
        // the wheel's crit respins this turn stay below maxCritRespins. The wheel is deselected
        // first.
        if (Main.MultiplierManager.CurrentCriticalRespinEnabled && skillCheckCritical && Main.EncounterManager.CurrentEncounter != null && !Main.EncounterManager.CurrentEncounter.Defeated && executingWheel.CritRespinsThisTurn < Main.BalancingConfig.maxCritRespins)
        {
            executingWheel.DeSelect();
            yield return Main.SpinnerWheelManager.RespinAndExecuteWheels(new List<int>() { executingWheel.WheelIndex }, executingWheel.WheelIndex + 1, null, true);
        }
    }
    
    protected override string GetDescriptionInternal()
    {
        string description = "";
        string descriptionCanIncreaseMaxHealth = "";
        string descriptionCriticalHit = "";
        string descriptionSkillCheck = "";
        // GetNuclearDescription may append the nested symbol's text from the base class; each
        // optional paragraph below is prefixed by a blank line.
        description = GetNuclearDescription();
        if(canIncreaseMaxHealth)
        {
            descriptionCanIncreaseMaxHealth = Main.LocalizationManager.slotSymbolHealthDescriptionUpgrade.GetLocalizedString();
            descriptionCanIncreaseMaxHealth = descriptionCanIncreaseMaxHealth.Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}>+{maxHealthIncr}</color>");
            descriptionCanIncreaseMaxHealth = "\n\n" + descriptionCanIncreaseMaxHealth;
        }
        if(multiplierCritical > 1)
        {
            descriptionCriticalHit= Main.LocalizationManager.miscCriticalHit.GetLocalizedString();
            descriptionCriticalHit = descriptionCriticalHit.Replace("{value}", "<color=#" + Main.UIManager.TextColorHighlight + ">x" + multiplierCritical + "</color>");
            descriptionCriticalHit = "\n\n" + descriptionCriticalHit;
        }
        if(UseSkillCheck)
        {
            descriptionSkillCheck = "\n\n" + Main.LocalizationManager.slotSymbolAttackUseSkillCheck.GetLocalizedString();
        }

        return description + descriptionCanIncreaseMaxHealth + descriptionCriticalHit + descriptionSkillCheck;
    }
    
    public override string GetNuclearDescriptionInternal()
    {
        string nuclearDescription = "";
        if (UseSkillCheck)
            nuclearDescription = Main.LocalizationManager.slotSymbolHealthGainHealthUseSkillCheck.GetLocalizedString();
        else
            nuclearDescription = Main.LocalizationManager.slotSymbolHealthGainHealthFixed.GetLocalizedString();
            
        // Shows the level-scaled heal before any match or skill-check multiplier.
        nuclearDescription = nuclearDescription.Replace("{value}", $"<color=#{Main.UIManager.TextColorHeal}>" + CurrentHealthGain + "</color>");
        return nuclearDescription;
    }

    public override string GetLevelUpDescription()
    {
        // addEffectPerLevel 0.5 is displayed as +50%.
        return Main.LocalizationManager.slotSymbolHealthDescriptionUpgrade.GetLocalizedString().Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}> +{addEffectPerLevel * 100}%</color>");
    }
}
