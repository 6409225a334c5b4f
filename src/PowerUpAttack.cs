/*
 * Attack power-up that resolves an optional skill check, deals level-scaled physical and magical
 * damage to the current encounter, then applies life steal, poison and a stun roll and reports the
 * outcome for analysis. ExecuteInternally starts the ExecuteAttack coroutine, which waits for the
 * skill check before anything is applied. GetDescriptionInternal builds the matching localized
 * text from the same scaled values.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "Power Up Attack", menuName = "Slots/Power Ups/Attack")]
public class PowerUpAttack : PowerUp
{
    [SerializeField][UsedImplicitly] private string powerUpType = "Attack";

    [FormerlySerializedAs("damage")] [SerializeField] private float damagePhysical = 10;
    [SerializeField] private float damageMagical;
    [SerializeField] private float poisonDamage;
    [SerializeField] private float stunChance;
    [SerializeField] private SkillCheckManager.SkillCheckType skillcheck = SkillCheckManager.SkillCheckType.None;
    [SerializeField] private Vector2 skillcheckDurationMinMax = new Vector2(1, 1);
    [SerializeField] private float addStunChanceOnCritSkillcheck;

    private void SuppressWarning()
    {
        if (powerUpType == "")
        {
            powerUpType = "";
        }
    }

    /// <summary>
    /// With damagePhysical 10 and a multiplier of 2 (level 3 at 0.5 per level) this yields 20; the
    /// magical and poison values scale the same way.
    /// </summary>
    private float ActualDamagePhysical
    {
        get
        {
            return damagePhysical * CurrentLevelMultiplier;
        }
    }

    private float ActualDamageMagical
    {
        get
        {
            return damageMagical * CurrentLevelMultiplier;
        }
    }

    private float ActualDamagePoison
    {
        get
        {
            return poisonDamage * CurrentLevelMultiplier;
        }
    }

    public float AnalysisOnlyBaseStrengthPhysical
    {
        get { return damagePhysical; }
    }
    
    public float AnalysisOnlyBaseStrengthMagical
    {
        get { return damageMagical; }
    }

    protected override void ExecuteInternally()
    {
        Main.CoroutineManager.StartACoroutine(ExecuteAttack());
    }

    private IEnumerator ExecuteAttack()
    {
        // Damages are read once at the start, so a level change during the skill check does not
        // affect this attack.
        float currentDamagePhysical = ActualDamagePhysical;
        float currentDamageMagical = ActualDamageMagical;
        
        bool skillCheckCritical = false;
        
        if (skillcheck != SkillCheckManager.SkillCheckType.None)
        {
            // Stays 1 unless the result callback runs, which leaves the damage unchanged.
            float skillcheckResult = 1;
            // The larger of the two damages is passed to the check. The coroutine is yielded on,
            // so damage waits until the check finishes, and the two lambdas receive its multiplier
            // and whether it was critical.
            yield return Main.CoroutineManager.StartACoroutine(Main.PowerUpsManager.PerformPowerupSkillCheck(Mathf.Max(currentDamagePhysical, currentDamageMagical), UtilityBasic.GetRandomFromVector2Range(skillcheckDurationMinMax),
                (x) =>
                {
                    skillcheckResult = x;
                },
                (x) =>
                {
                    skillCheckCritical = x;
                },
                skillcheck));
            if (Main.PowerUpsManager.debugPrints)
            {
                Debug.Log($"Skill check result: {skillcheckResult}, current Phys = {currentDamagePhysical}");
            }
            // Scaled results are rounded to whole numbers: 20 * 0.75 gives 15, and 20 * 0.33 = 6.6
            // becomes 7.
            currentDamagePhysical = Mathf.RoundToInt(currentDamagePhysical * skillcheckResult);
            currentDamageMagical = Mathf.RoundToInt(currentDamageMagical * skillcheckResult);
        }

        float lifeRestored = 0;
        
        // The physical sound plays only when physical damage is strictly larger; a tie plays the
        // magical one.
        Main.AudioManager.PlayEvent(currentDamagePhysical > currentDamageMagical ? Main.AudioManager.attackPhysicalHitsShield : Main.AudioManager.attackMagical, Main.PowerUpsManager);

        // With no encounter the hit is skipped, yet the life steal below still uses the computed
        // damage and the report is still registered.
        Main.EncounterManager.CurrentEncounter?.Hit(currentDamagePhysical, currentDamageMagical, false, 0, skillCheckCritical);
        if (Main.MultiplierManager.CurrentLifeStealPhysical > 0 || Main.MultiplierManager.CurrentLifeStealMagical > 0)
        {
            // Example: 20 physical at 0.1 steal plus 10 magical at 0.2 steal restores 4 health.
            lifeRestored = (currentDamagePhysical * Main.MultiplierManager.CurrentLifeStealPhysical + currentDamageMagical * Main.MultiplierManager.CurrentLifeStealMagical);
            Main.HealthManager.AddHealth(lifeRestored);
        }

        // Checked after the hit, so an enemy defeated by it gets no poison and no stun.
        if (Main.EncounterManager.CurrentEncounter != null && !Main.EncounterManager.CurrentEncounter.Defeated)
        {
            // Poison uses the level-scaled value without the skill-check multiplier and is added
            // even when zero; only the popup requires it to be above zero.
            Main.EncounterManager.CurrentEncounter.AddPoison(ActualDamagePoison);

            if (ActualDamagePoison > 0)
            {
                Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.EncounterSceneCentrePosition + Vector3.down * 0.4f, Main.LocalizationManager.slotSymbolAttackMessagePoison.GetLocalizedString(), 0.3f, 100, 0);
            }
        }

        // A critical skill check adds addStunChanceOnCritSkillcheck to the base chance before the
        // roll.
        float totalStunChance = stunChance + (skillCheckCritical ? addStunChanceOnCritSkillcheck : 0);
        
        if (Main.EncounterManager.CurrentEncounter != null && !Main.EncounterManager.CurrentEncounter.Defeated && totalStunChance > 0 && UnityEngine.Random.value < totalStunChance)
        {
            Main.EncounterManager.CurrentEncounter.Stun();
            Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.EncounterSceneCentrePosition, Main.LocalizationManager.slotSymbolAttackMessageStun.GetLocalizedString(), 0.3f, 100, 0);
        }
        
        Main.AnalysisManager.CurrentRunAnalysis.RegisterPowerUpReport(this, currentDamagePhysical, currentDamageMagical, 0, lifeRestored, 0);
    }

    protected override string GetDescriptionInternal()
    {
        string description = "";
        string phys = "";
        string connector = Main.LocalizationManager.slotSymbolAttackConnectorAnd.GetLocalizedString();
        string mag = "";
        string poison = "";
        string stun = "";
        string skillcheckDescription = "";
        
        if (ActualDamagePhysical > 0)
        {
            if (skillcheck == SkillCheckManager.SkillCheckType.None)
            {
                phys = Main.LocalizationManager.slotSymbolAttackPhysFixed.GetLocalizedString();
            }
            else
            {
                phys = Main.LocalizationManager.slotSymbolAttackPhysSkillcheck.GetLocalizedString();
            }

            phys = phys.Replace("{value}", "<color=#" + Main.UIManager.TextColorDamagePhysical + ">" + ActualDamagePhysical + "</color>");
        }

        if (ActualDamageMagical > 0)
        {
            if (skillcheck == SkillCheckManager.SkillCheckType.None)
            {
                mag = Main.LocalizationManager.slotSymbolAttackMagFixed.GetLocalizedString();
            }
            else
            {
                mag = Main.LocalizationManager.slotSymbolAttackMagSkillcheck.GetLocalizedString();
            }

            mag = mag.Replace("{value}", "<color=#" + Main.UIManager.TextColorDamageMagical + ">" + ActualDamageMagical + "</color>");
        }
        // The connector appears only when both damage texts are present.
        description = phys + ((phys != "" && mag != "" ? " " + connector + " " : "")) + mag;

        if (skillcheck != SkillCheckManager.SkillCheckType.None)
        {
            skillcheckDescription = (description.Length > 0 ? " " : "") + $"({Main.LocalizationManager.slotSymbolAttackUseSkillCheck.GetLocalizedString()})";
            description += skillcheckDescription;
        }
        
        
        // The poison and stun texts each start a new paragraph when some text comes before them.
        if (poisonDamage > 0)
        {
            poison = Main.LocalizationManager.slotSymbolAttackPoison.GetLocalizedString();
            poison = poison.Replace("{value}", $"<color=#{Main.UIManager.TextColorHeal}>{poisonDamage * CurrentLevelMultiplier}</color>");
            poison = (description.Length > 0 ? "\n\n" : "") + poison;
            description += poison;
        }

        if (stunChance > 0)
        {
            // Shows the highest possible chance, base plus critical bonus, rounded to two
            // decimals: 0.2 + 0.133 = 0.333 becomes 0.33 and is shown as 33.
            float actualChance = stunChance + addStunChanceOnCritSkillcheck;
            actualChance = Mathf.RoundToInt(actualChance * 100) / 100f;
            stun = Main.LocalizationManager.slotSymbolAttackStunChance.GetLocalizedString();
            // A nonzero critical bonus switches to the up-to wording, because the shown value is
            // only reached on a critical check.
            if (addStunChanceOnCritSkillcheck > 0)
            {
                stun = Main.LocalizationManager.slotSymbolAttackStunChanceUpTo.GetLocalizedString();    
            }
            stun = stun.Replace("{value}", $"<color=#{Main.UIManager.TextColorDamagePhysical}>{actualChance * 100}</color>");
            stun = (description.Length > 0 ? "\n\n" : "") + stun;
            description += stun;
        }
        
        return description;
    }

    public override string GetLevelUpDescription()
    {
        // Shows the per-level gain as a percentage, so addEffectPerLevel 0.5 appears as +50%.
        return Main.LocalizationManager.slotSymbolAttackUpgrade.GetLocalizedString().Replace("{value}", $"<color=#{Main.UIManager.TextColorHighlight}> +{addEffectPerLevel * 100}%</color>");
    }
}
