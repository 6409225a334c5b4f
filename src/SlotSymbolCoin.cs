/*
 * Grants coins from a fixed or randomly rolled base amount. The amount is scaled by level,
 * multiplied on critical counts of 3 and 5, scaled by an optional skill check, and spawned once
 * per execution. One message for the per-execution amount follows the loop, and a critical skill
 * check can then respin the wheel. The description methods show the fixed amount or the
 * level-scaled range.
 */
using UnityEngine;
using System.Collections;

[CreateAssetMenu(fileName = "Slot Symbol Coin", menuName = "Slots/Slot Symbols/Coin")]
public class SlotSymbolCoin : SlotSymbol
{
    #region Properties
    [SerializeField] private bool randomize;
    [SerializeField] private int coin;
    [SerializeField] private Vector2Int coinMinMax;
    [SerializeField] private int multiplierCritical = 3;

    /// <summary>
    /// Each read rolls a new value when randomize is set, so a caller must read it once and keep
    /// the result. The value is rounded up after level scaling, so 5 at multiplier 1.1 gives 6.
    /// </summary>
    private int CurrentAmount => Mathf.CeilToInt((randomize ? coinMinMax.GetRandomFromVector2Range() : coin) * CurrentLevelMultiplier);
    /// <summary>
    /// Expected value of the range for analysis, without level scaling.
    /// </summary>
    public float AnalysisOnlyBaseCoinValue => randomize ? UtilityBasic.ExpectedValueFromRange(coinMinMax) : coin;
    public int AnalysisOnlyMultiplierCritical => multiplierCritical;
    #endregion

    #region Execution
    protected override IEnumerator ExecuteCoroutine(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions)
    {
        // Read once, so one random roll serves every execution.
        int amount = CurrentAmount;

        if (symbolCount == 3)
        {
            amount *= multiplierCritical;
        }
        else if (symbolCount == 5)
        {
            // Example: 6 coins with multiplier 3 and a mega multiplier of 2 give 36.
            amount *= multiplierCritical * Main.BalancingConfig.megaCriticalMultiplier;
        }

        //Perform a skill check
        float skillCheckResult = 1;
        bool skillCheckCritical = false;
        // The coin amount is handed to the skill check with a critical factor of 2.
        if (UseSkillCheck)
            yield return Main.CoroutineManager.StartACoroutine(Main.SkillCheckManager.PerformSkillCheck(amount, executingWheel, SkillCheckDuration, (x) => { skillCheckResult = x; }, SkillCheck, 2f, (y) => { skillCheckCritical = y; }));

        // Rounded up again, so a factor of 0.5 on 18 gives 9, and 0.3 on 5 gives 2.
        amount = Mathf.CeilToInt(skillCheckResult * amount);

        for (int i = 0; i < executions; i++)
        {
            // The first spawn happens even without an encounter; only multi-execution runs check
            // for one.
            Main.UIFeedbackManager.SpawnCoins(amount);

            if (executions > 1) //Multiple executions handling
            {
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

        // The singular text is used only for exactly one coin. A count of 3 then replaces the
        // whole text with the jackpot message, dropping the number.
        string message = amount == 1 ? Main.LocalizationManager.slotSymbolCoinMessageCoinSingle.GetLocalizedString() : Main.LocalizationManager.slotSymbolCoinMessageCoinPlural.GetLocalizedString();

        message = message.Replace("{value}", amount.ToString());

        if (symbolCount == 3)
        {
            message = Main.LocalizationManager.slotSymbolCoinMessageJackpot.GetLocalizedString();
        }

        Main.UIFeedbackManager.PrintMessageToDisplay(message, 70, 0.5f);

        //Print Analysis
        Main.AnalysisManager.CurrentRunAnalysis.RegisterSlotSymbolReport(this, 0, 0, amount, 0, 0, symbolCount == 3);

        // If this is a kritical kill and there is a crit respin available, do a kritical respin
        if (Main.MultiplierManager.CurrentCriticalRespinEnabled && skillCheckCritical && Main.EncounterManager.CurrentEncounter && !Main.EncounterManager.CurrentEncounter.Defeated && executingWheel.CritRespinsThisTurn < Main.BalancingConfig.maxCritRespins)
        {
            // Same respin conditions as the attack symbol: respin enabled, critical skill check,
            // living encounter, and this wheel below the per-turn limit.
            executingWheel.DeSelect();
            yield return Main.SpinnerWheelManager.RespinAndExecuteWheels(new System.Collections.Generic.List<int>() { executingWheel.WheelIndex }, executingWheel.WheelIndex + 1, null, true);
        }

        yield return null;
    }
    #endregion

    #region Description
    protected override string GetDescriptionInternal()
    {
        string desc = "";
        string descCrit = "";
        string descSkillCheck = "";

        desc = GetNuclearDescription();


        // The critical line reuses the attack symbol's critical template.
        if (multiplierCritical > 1)
        {
            descCrit = Main.LocalizationManager.slotSymbolAttackMultiplierCritical.GetLocalizedString();
            descCrit = descCrit.Replace("{value}", "<color=#" + Main.UIManager.TextColorHighlight + ">x" + multiplierCritical.ToString() + "</color>");
            descCrit = "\n\n" + descCrit;
        }

        // The skill check note is added for randomized coins as well, whose core text has no skill
        // check variant.
        if (UseSkillCheck)
        {
            descSkillCheck = "\n\n" + Main.LocalizationManager.slotSymbolAttackUseSkillCheck.GetLocalizedString();
        }

        return desc + descCrit + descSkillCheck;
    }

    public override string GetNuclearDescriptionInternal()
    {
        string part1 = "";

        if (randomize)
        {
            part1 = Main.LocalizationManager.slotSymbolCoinDescriptionRandomized.GetLocalizedString();
            // The color tag opens before the minimum and closes after the maximum, so the whole
            // range shares one color. Both ends are level-scaled and rounded up like
            // CurrentAmount.
            part1 = part1.Replace("{min}", "<color=#" + Main.UIManager.TextColorPrice + ">" + Mathf.CeilToInt(coinMinMax.x * CurrentLevelMultiplier).ToString());
            part1 = part1.Replace("{max}", Mathf.CeilToInt(coinMinMax.y * CurrentLevelMultiplier).ToString() + "</color>");
        }
        else
        {
            if (!UseSkillCheck)
            {
                part1 = Main.LocalizationManager.slotSymbolCoinDescriptionFixed.GetLocalizedString();
            }
            else
            {
                part1 = Main.LocalizationManager.slotSymbolCoinDescriptionWithSkillCheck.GetLocalizedString();
            }

            // CurrentAmount does not roll here, because this branch runs only without randomize.
            part1 = part1.Replace("{value}", "<color=#" + Main.UIManager.TextColorPrice + ">" + CurrentAmount.ToString() + "</color>");
        }

        return part1;
    }

    public override string GetLevelUpDescription()
    {
        return Main.LocalizationManager.slotSymbolCoinDescriptionUpgrade.GetLocalizedString().Replace("{value}", string.Format("<color=#{0}> +{1}%</color>", Main.UIManager.TextColorHighlight, addEffectPerLevel * 100));
    }
    #endregion
}
