/*
 * Resolves an attack symbol against the current encounter. Physical and magical damage are built
 * from level-scaled base strength plus bonuses for current shield and total coins. They are then
 * scaled by the critical multiplier for a count of 3 or 5, raised by a per-roll bonus, and scaled
 * by an optional skill check. Each execution hits with those values, heals by life steal, shows a
 * message, and may stun and poison; executions stop early once the encounter is gone or defeated.
 * A critical skill check can then respin the executing wheel, and the description methods turn the
 * same stats into localized rich text.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "Slot Symbol Attack", menuName = "Slots/Slot Symbols/Attack")]
public class SlotSymbolAttack : SlotSymbol
{
    #region Properties
    /// <summary>
    /// Base strengths; every use goes through the Current properties below, which multiply them by
    /// the level multiplier.
    /// </summary>
    [SerializeField] private float strengthPhysical;
    [SerializeField] private float strengthMagical;
    /// <summary>
    /// Applied to damage and poison on a count of 3, and multiplied further by the balancing
    /// config's mega multiplier on a count of 5.
    /// </summary>
    [SerializeField] private int multiplierCritical = 3;
    /// <summary>
    /// Handed to the skill check manager together with the skill check; its effect on the result is
    /// decided there.
    /// </summary>
    [SerializeField] private float multiplierCriticalSkillcheck = 2f;
    /// <summary>
    /// Percent units, divided by 100 in the life steal formula, so 10 means a tenth of the dealt
    /// damage.
    /// </summary>
    [SerializeField] private float lifeStealPercentPhysical = 10f;
    [SerializeField] private float lifeStealPercentMagical = 10f;
    /// <summary>
    /// Only one of three conditions that turn on life steal; the two percentages above are also
    /// used when just the multiplier manager grants life steal.
    /// </summary>
    [SerializeField] private bool lifeSteal;
    [SerializeField] private float poisonDamage;
    /// <summary>
    /// Added to strength once per point of the player's current shield, after level scaling.
    /// </summary>
    [SerializeField] private float physicalDamagePerShield;
    [SerializeField] private float magicalDamagePerShield;
    /// <summary>
    /// Added to strength once per coin in the player's inventory, after level scaling.
    /// </summary>
    [SerializeField] private float physicalDamagePerCoin;
    [SerializeField] private float magicalDamagePerCoin;
    [Tooltip("If true, the damage this symbol deals will increase with every time it is shown")]
    [SerializeField] private bool increaseDamage;
    [SerializeField] private float increasePhysical;
    [SerializeField] private float increaseMagical;
    /// <summary>
    /// Probability from 0 to 1, compared with Random.value; the description shows it times 100.
    /// </summary>
    [SerializeField] private float stunChance;
    /// <summary>
    /// Unscaled values, exposed for run analysis without the level multiplier.
    /// </summary>
    public float AnalysisOnlyBaseStrengthPhysical => strengthPhysical;
    public float AnalysisOnlyBaseStrengthMagical => strengthMagical;
    public int AnalysisOnlyMultiplierCritical => multiplierCritical;
    public float AnalysisOnlyMultiplierCriticalSkillCheck => multiplierCriticalSkillcheck;
    /// <summary>
    /// Level-scaled values used by both the attack and the description, so the shown numbers match
    /// the base part of the damage.
    /// </summary>
    public float CurrentStrengthPhysical => strengthPhysical * CurrentLevelMultiplier;
    public float CurrentStrengthMagical => strengthMagical * CurrentLevelMultiplier;
    public float CurrentPoisonDamage => poisonDamage * CurrentLevelMultiplier;
    public float CurrentPhysicalDamagePerShield => physicalDamagePerShield * CurrentLevelMultiplier;
    public float CurrentMagicalDamagePerShield => magicalDamagePerShield * CurrentLevelMultiplier;
    public float CurrentPhysicalDamagePerCoin => physicalDamagePerCoin * CurrentLevelMultiplier;
    public float CurrentMagicalDamagePerCoin => magicalDamagePerCoin * CurrentLevelMultiplier;
    #endregion

    #region Execution
    protected override IEnumerator ExecuteCoroutine(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions)
    {
        // Without a current encounter the coroutine ends at once, with no hit, heal, message or
        // analysis entry.
        if (Main.EncounterManager.CurrentEncounter)
        {
            //Calculate modified attack values
            float actualStrengthPhysical = CurrentStrengthPhysical;
            float actualStrengthMagical = CurrentStrengthMagical;
            // Example: base physical 10 at level multiplier 1, with shield 4 and 2 damage per
            // shield, gives 18 before critical scaling.
            actualStrengthPhysical += CurrentPhysicalDamagePerShield * Main.HealthManager.CurrentShield;
            actualStrengthMagical += CurrentMagicalDamagePerShield * Main.HealthManager.CurrentShield;
            actualStrengthPhysical += CurrentPhysicalDamagePerCoin * Main.PlayerInventory.TotalCoins;
            actualStrengthMagical += CurrentMagicalDamagePerCoin * Main.PlayerInventory.TotalCoins;

            // Only exact counts of 3 and 5 change damage; every other count keeps the plain value.
            if (symbolCount == 3)
            {
                actualStrengthPhysical *= multiplierCritical;
                actualStrengthMagical *= multiplierCritical;
            }
            else if (symbolCount == 5)
            {
                actualStrengthPhysical *= multiplierCritical * Main.BalancingConfig.megaCriticalMultiplier;
                actualStrengthMagical *= multiplierCritical * Main.BalancingConfig.megaCriticalMultiplier;
            }

            // The per-roll increase is added after the critical multiplier, so it is not
            // multiplied by it. Continuing the example with a count of 3 and multiplier 3, 18
            // becomes 54, and increasePhysical 2 with rolledTimes 5 makes 64.
            if (increaseDamage)
            {
                actualStrengthPhysical += increasePhysical * rolledTimes;
                actualStrengthMagical += increaseMagical * rolledTimes;
            }

            //Perform a skill check
            float skillCheckResult = 1;
            bool skillCheckCritical = false;
            if (UseSkillCheck)
            {
                // The larger of the two strengths is handed to the skill check, and the coroutine
                // waits for it to finish. The callbacks write the result factor and the critical
                // flag into the locals. Without a skill check the factor stays 1 and the flag
                // stays false.
                yield return Main.CoroutineManager.StartACoroutine(Main.SkillCheckManager.PerformSkillCheck(Mathf.Max(actualStrengthPhysical, actualStrengthMagical), executingWheel, SkillCheckDuration, (x) => { skillCheckResult = x; }, SkillCheck, multiplierCriticalSkillcheck, (y) => { skillCheckCritical = y; }));
            }

            // Both damage types get the same factor, so a result of 1.5 turns 64 into 96.
            actualStrengthPhysical *= skillCheckResult;
            actualStrengthMagical *= skillCheckResult;


            //Calculate life steal
            float addLife = 0;
            // Life steal is computed once from the final strengths, with the manager values added
            // as fractions to percent/100. Example: 96 physical damage, 10 percent and a manager
            // value of 0.05 give 96 × 0.15 = 14.4.
            if (lifeSteal || Main.MultiplierManager.CurrentLifeStealPhysical > 0 || Main.MultiplierManager.CurrentLifeStealMagical > 0)
            {
                addLife = actualStrengthPhysical * (lifeStealPercentPhysical / 100 + Main.MultiplierManager.CurrentLifeStealPhysical);
                addLife += actualStrengthMagical * (lifeStealPercentMagical / 100 + Main.MultiplierManager.CurrentLifeStealMagical);
            }

            // Every pass uses the same precomputed values, so damage and healing repeat unchanged
            // per execution.
            for (int i = 0; i < executions; i++)
            {
                // The hit comes before the steps below, so the stun and poison checks see whether
                // this hit defeated the encounter.
                Main.EncounterManager.CurrentEncounter.Hit(actualStrengthPhysical, actualStrengthMagical, false, symbolCount, skillCheckCritical);

                //Prepare message to print
                float floorStrengthPhysical = Mathf.Floor(actualStrengthPhysical);
                float floorStrengthMagical = Mathf.Floor(actualStrengthMagical);
                string actualMessage = Main.LocalizationManager.slotSymbolAttackMessage.GetLocalizedString();
                string physicalAttackPart = Main.LocalizationManager.slotSymbolAttackMessagePhysical.GetLocalizedString();
                string magicalAttackPart = Main.LocalizationManager.slotSymbolAttackMessageMagical.GetLocalizedString();
                // These placeholders are filled here, so the later replace on the whole message
                // fills only the one still left, such as the one in the critical text.
                physicalAttackPart = "\n\n" + physicalAttackPart.Replace("{value}", floorStrengthPhysical.ToString());
                magicalAttackPart = "\n\n" + magicalAttackPart.Replace("{value}", floorStrengthMagical.ToString());
                actualMessage = actualMessage + (floorStrengthPhysical > 0 ? physicalAttackPart : "") + (floorStrengthMagical > 0 ? magicalAttackPart : "");

                //Generate the fire explosion vfx and append critical text on 3 and 5
                if (symbolCount == 3)
                {
                    // Checked again because the hit above may have changed the current encounter.
                    if (Main.EncounterManager.CurrentEncounter)
                    {
                        Main.UIFeedbackManager.EmitImpactFireParticlesA(Main.EncounterManager.CurrentEncounter.HitFXPositionAnchor.position + Vector3.up * 0.4f + Vector3.back * 0.2f, 4, 1, 0, null);
                    }

                    actualMessage += "\n\n" + Main.LocalizationManager.miscCriticalHit.GetLocalizedString();
                    // Shows the plain critical multiplier, for example x3.
                    actualMessage = actualMessage.Replace("{value}", string.Format("<color=#{0}>x{1}</color>", Main.UIManager.TextColorHighlight, multiplierCritical));
                }
                else if (symbolCount == 5)
                {
                    if (Main.EncounterManager.CurrentEncounter)
                    {
                        Main.UIFeedbackManager.EmitImpactFireParticlesA(Main.EncounterManager.CurrentEncounter.HitFXPositionAnchor.position + Vector3.up * 0.4f + Vector3.back * 0.2f, 4, 1, 0, null);
                    }

                    actualMessage += "\n\n" + Main.LocalizationManager.miscMegaCriticalHit.GetLocalizedString();
                    // Shows the combined factor; with multiplier 3 and a mega multiplier of 2,
                    // this reads x6.
                    actualMessage = actualMessage.Replace("{value}", string.Format("<color=#{0}>x{1}</color>", Main.UIManager.TextColorHighlight, multiplierCritical * Main.BalancingConfig.megaCriticalMultiplier));
                }

                //Perform life steal
                if (addLife > 0)
                {
                    // Healing is applied on each execution, so two executions heal twice addLife.
                    Main.HealthManager.AddHealth(addLife);
                }

                //Print damage message
                Main.UIFeedbackManager.PrintMessageToDisplay(actualMessage, 70, 0.5f);


                //Stun the Enemy if applicable
                if (Main.EncounterManager.CurrentEncounter && !Main.EncounterManager.CurrentEncounter.Defeated && stunChance > 0)
                {
                    // A critical skill check moves the chance 30% of the way to 1, so 0.2 becomes
                    // 0.2 + 0.8 × 0.3 = 0.44.
                    float actualStunChance = skillCheckCritical ? Mathf.Lerp(stunChance, 1, 0.3f) : stunChance;

                    // With a count of 3 the stun happens regardless of the roll, as long as
                    // stunChance is above zero; a count of 5 only rolls.
                    if (Random.value < actualStunChance || symbolCount == 3)
                    {
                        //HIT!
                        Main.EncounterManager.CurrentEncounter.Stun();
                        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.EncounterSceneCentrePosition, Main.LocalizationManager.slotSymbolAttackMessageStun.GetLocalizedString(), .3f, 100, 0);
                    }
                }

                //Apply Poison if applicable
                if (Main.EncounterManager.CurrentEncounter && !Main.EncounterManager.CurrentEncounter.Defeated)
                {
                    // Poison uses the same critical scaling as damage, but no skill check factor
                    // and no shield or coin bonus.
                    float realPoison = CurrentPoisonDamage;
                    if (symbolCount == 3)
                    {
                        realPoison *= multiplierCritical;
                    }
                    else if (symbolCount == 5)
                    {
                        realPoison *= multiplierCritical * Main.BalancingConfig.megaCriticalMultiplier;
                    }
                    // AddPoison is called even when the amount is zero; only the popup depends on
                    // a positive value.
                    Main.EncounterManager.CurrentEncounter.AddPoison(realPoison);
                    if (realPoison > 0)
                    {
                        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.EncounterSceneCentrePosition + Vector3.down * 0.4f, Main.LocalizationManager.slotSymbolAttackMessagePoison.GetLocalizedString(), .3f, 100, 0);
                    }
                }


                //Multiple executions handling
                if (executions > 1)
                {
                    // The early stop applies only to multi-execution runs; a single execution
                    // always finishes its one pass.
                    if (!Main.EncounterManager.CurrentEncounter || Main.EncounterManager.CurrentEncounter.Defeated)
                    {
                        break;
                    }

                    // No spin or delay follows the last pass, so the coroutine moves straight on
                    // to the analysis report.
                    if (i < executions - 1) //If there are still executions remaining
                    {
                        //Trigger a spin on the cog wheel that executed this symbol
                        Main.UIFeedbackManager.SpinMirrorCogWheels(executingWheel.transform.position, executingWheel);

                        //Wait a little while before the next execution
                        yield return new WaitForSeconds(Main.SpinnerWheelManager.MultiExecutionDelay * 1);
                    }
                }
            }

            //Print Analysis
            Main.AnalysisManager.CurrentRunAnalysis.RegisterSlotSymbolReport(this, actualStrengthPhysical, actualStrengthMagical, 0, addLife, 0, symbolCount == 3);

            // If this is a kritical kill and there is a crit respin available, do a kritical respin
            if (Main.MultiplierManager.CurrentCriticalRespinEnabled && skillCheckCritical && Main.EncounterManager.CurrentEncounter && !Main.EncounterManager.CurrentEncounter.Defeated && executingWheel.CritRespinsThisTurn < Main.BalancingConfig.maxCritRespins)
            {
                // Reached only when crit respin is enabled, the skill check was critical, the
                // encounter is still alive and this wheel is under the balancing limit of crit
                // respins this turn. The analysis report just above records one execution's damage
                // and heal, and marks a critical only for a count of 3.
                executingWheel.DeSelect();
                // Only this wheel's index is respun, and this coroutine waits until that respin
                // and its execution finish.
                yield return Main.SpinnerWheelManager.RespinAndExecuteWheels(new System.Collections.Generic.List<int>() { executingWheel.WheelIndex }, executingWheel.WheelIndex + 1, null, true);
            }

            yield return null;
        }
    }
    #endregion

    #region Description
    /// <summary>
    /// The full description is the same as the core description returned through
    /// GetNuclearDescription.
    /// </summary>
    protected override string GetDescriptionInternal()
    {
        return GetNuclearDescription();
    }

    /// <summary>
    /// Builds the text section by section. Each later section is prefixed by a blank line only when
    /// text already exists, so the first shown section never starts with one. Damage, poison,
    /// shield and coin numbers are level-scaled, while life steal percent, stun chance and per-roll
    /// increase are shown as set.
    /// </summary>
    public override string GetNuclearDescriptionInternal()
    {
        //Create the first of the two damage descriptions
        string part1 = "";
        // The connector is placed between the two damage parts only when both are non-empty.
        string connector = Main.LocalizationManager.slotSymbolAttackConnectorAnd.GetLocalizedString();
        string part2 = "";
        string descPoison = "";
        string descLifeSteal = "";
        string descStunChance = "";
        string descIncreaseDamage = "";
        string descShield1 = "";
        string descShield2 = "";
        string descCoin1 = "";
        string descCoin2 = "";
        string descCrit = "";
        string descSkillCheck = "";
        string descDamage = "";

        // Each damage part picks its template depending on whether a skill check scales the
        // damage.
        if (CurrentStrengthPhysical > 0)
        {
            if (!UseSkillCheck)
            {
                part1 = Main.LocalizationManager.slotSymbolAttackPhysFixed.GetLocalizedString();
            }
            else
            {
                part1 = Main.LocalizationManager.slotSymbolAttackPhysSkillcheck.GetLocalizedString();
            }

            part1 = part1.Replace("{value}", "<color=#" + Main.UIManager.TextColorDamagePhysical + ">" + CurrentStrengthPhysical.ToString() + "</color>");
        }

        if (CurrentStrengthMagical > 0)
        {
            if (!UseSkillCheck)
            {
                part2 = Main.LocalizationManager.slotSymbolAttackMagFixed.GetLocalizedString();
            }
            else
            {
                part2 = Main.LocalizationManager.slotSymbolAttackMagSkillcheck.GetLocalizedString();
            }

            part2 = part2.Replace("{value}", "<color=#" + Main.UIManager.TextColorDamageMagical + ">" + CurrentStrengthMagical.ToString() + "</color>");
        }

        //Combine both damage values
        descDamage = part1 + (part1 != "" && part2 != "" ? " " + connector + " " : "") + part2;

        //Append skill check part
        if (UseSkillCheck)
        {
            // The skill check note goes in parentheses after the damage text, with a leading space
            // only if damage text exists.
            descSkillCheck = (descDamage.Length > 0 ? " " : "") + "(" + Main.LocalizationManager.slotSymbolAttackUseSkillCheck.GetLocalizedString() + ")";
            descDamage += descSkillCheck;
        }

        //Create the poison description
        if (poisonDamage > 0)
        {
            descPoison = Main.LocalizationManager.slotSymbolAttackPoison.GetLocalizedString();
            // Equals CurrentPoisonDamage, without critical scaling.
            descPoison = descPoison.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorHeal, poisonDamage * CurrentLevelMultiplier));
            descPoison = (descDamage.Length > 0 ? "\n\n" : "") + descPoison;
            descDamage += descPoison;
        }

        //Create the life steal description
        if (lifeSteal)
        {
            descLifeSteal = Main.LocalizationManager.slotSymbolAttackLifeSteal.GetLocalizedString();
            // A single number is shown for life steal, the larger of the two percentages, so 10
            // and 15 show 15.
            descLifeSteal = descLifeSteal.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorLifeSteal, Mathf.Max(lifeStealPercentPhysical, lifeStealPercentMagical)));
            descLifeSteal = (descDamage.Length > 0 ? "\n\n" : "") + descLifeSteal;
            descDamage += descLifeSteal;
        }

        //Create the stun chance description
        if (stunChance > 0)
        {
            descStunChance = Main.LocalizationManager.slotSymbolAttackStunChance.GetLocalizedString();
            // A chance of 0.25 is shown as 25.
            descStunChance = descStunChance.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorDamagePhysical, stunChance * 100));
            descStunChance = (descDamage.Length > 0 ? "\n\n" : "") + descStunChance;
            descDamage += descStunChance;
        }

        //Create the increase damage description
        if (increaseDamage)
        {
            descIncreaseDamage = Main.LocalizationManager.slotSymbolAttackIncreaseDamage.GetLocalizedString();
            // Shows the larger of the two per-roll increases.
            descIncreaseDamage = descIncreaseDamage.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorDamagePhysical, Mathf.Max(increasePhysical, increaseMagical)));
            descIncreaseDamage = (descDamage.Length > 0 ? "\n\n" : "") + descIncreaseDamage;
            descDamage += descIncreaseDamage;
        }

        //Create the damage scaling with shield description
        if (physicalDamagePerShield > 0)
        {
            descShield1 = Main.LocalizationManager.slotSymbolAttackPhysPerShield.GetLocalizedString();
            descShield1 = descShield1.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorDamagePhysical, physicalDamagePerShield * CurrentLevelMultiplier));
            descShield1 = (descDamage.Length > 0 ? "\n\n" : "") + descShield1;
            descDamage += descShield1;
        }
        //Create the damage scaling with shield description
        if (magicalDamagePerShield > 0)
        {
            descShield2 = Main.LocalizationManager.slotSymbolAttackMagPerShield.GetLocalizedString();
            descShield2 = descShield2.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorDamageMagical, magicalDamagePerShield * CurrentLevelMultiplier));
            descShield2 = (descDamage.Length > 0 ? "\n\n" : "") + descShield2;
            descDamage += descShield2;
        }

        //Create the damage scaling with coin description
        if (physicalDamagePerCoin > 0)
        {
            descCoin1 = Main.LocalizationManager.slotSymbolAttackPhysPerCoin.GetLocalizedString();
            descCoin1 = descCoin1.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorDamagePhysical, physicalDamagePerCoin * CurrentLevelMultiplier));
            descCoin1 = (descDamage.Length > 0 ? "\n\n" : "") + descCoin1;
            descDamage += descCoin1;
        }
        //Create the damage scaling with coin description
        if (magicalDamagePerCoin > 0)
        {
            descCoin2 = Main.LocalizationManager.slotSymbolAttackMagPerCoin.GetLocalizedString();
            descCoin2 = descCoin2.Replace("{value}", string.Format("<color=#{0}>{1}</color>", Main.UIManager.TextColorDamageMagical, magicalDamagePerCoin * CurrentLevelMultiplier));
            descCoin2 = (descDamage.Length > 0 ? "\n\n" : "") + descCoin2;
            descDamage += descCoin2;
        }

        //Create the multiplier crit description
        if (multiplierCritical > 1)
        {
            // Only the base critical multiplier is shown, not the mega-critical factor used for a
            // count of 5.
            descCrit = Main.LocalizationManager.slotSymbolAttackMultiplierCritical.GetLocalizedString();
            descCrit = descCrit.Replace("{value}", "<color=#" + Main.UIManager.TextColorHighlight + ">x" + multiplierCritical.ToString() + "</color>");
            descCrit = (descDamage.Length > 0 ? "\n\n" : "") + descCrit;
            descDamage += descCrit;
        }

        return descDamage;
    }

    public override string GetLevelUpDescription()
    {
        // addEffectPerLevel is shown as a percent, so 0.1 reads +10%.
        return Main.LocalizationManager.slotSymbolAttackUpgrade.GetLocalizedString().Replace("{value}", string.Format("<color=#{0}> +{1}%</color>", Main.UIManager.TextColorHighlight, addEffectPerLevel * 100));
    }
    #endregion
}
