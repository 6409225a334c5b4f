/*
 * Runs one enemy encounter of a turn-based fight: it derives the enemy's health and attack
 * strength from balancing tables, takes damage from the player, and carries out its own attack
 * turn. Initialize must run first, because it fills the base values that CalculateHealth and
 * CalculateAttackStrength read. After that, Hit absorbs incoming damage, while
 * AttackPlayerCoroutine plays one scripted enemy turn and then hands the game back to the Spinning
 * state. Defeat stops that turn and starts the reward sequence, which destroys the object at its
 * end. A timer in Update plays localized dialogue lines by typing them out and erasing them, while
 * bar tweens and particle effects mirror every change to health, shield, stun and poison.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using System.Collections;
using Steamworks;
using Unity.Cinemachine;

/// <summary>
/// MonoBehaviour for one enemy. It keeps health, shield, stun count and poison for the fight, and
/// counts the turns it has taken (attacksExecuted). That count selects scripted special actions and
/// quick-kill rewards, and it raises attack strength by additionalStrengthPerAttack each turn.
/// </summary>
[Serializable]
public class Encounter : MonoBehaviour
{
    /// <summary>
    /// One scripted turn, chosen when its atAttackIndex equals the number of turns the encounter
    /// has already finished. Only the fields that match its type are read: strengths and attack
    /// counts for Attack, shieldStrength for Shield, healStrength for Heal, and the coin amounts
    /// for SpawnCoins and StealCoins.
    /// </summary>
    [Serializable]
    public class SpecialAction
    {
        /// <summary>
        /// Attack is the first member, so it is the default. A SpecialAction created in code
        /// without a type, as in GetNextAction, counts as an Attack.
        /// </summary>
        public enum Type { Attack, Shield, Heal, SpawnCoins, StealCoins, CurseWheels }
        
        /// <summary>
        /// Compared against attacksExecuted, which rises once per completed enemy turn. A value of
        /// 0 therefore scripts the first turn.
        /// </summary>
        [SerializeField] public int atAttackIndex;
        [SerializeField] public Type type;
        /// <summary>
        /// Used only when type is Attack. This value replaces the encounter's current physical
        /// strength for that turn, and in endless mode it is scaled by the physical endless
        /// multiplier.
        /// </summary>
        [SerializeField] public float physicalStrength;
        [SerializeField] public float magicalStrength;

        [SerializeField] public float shieldStrength;
        [SerializeField] public float healStrength;
        /// <summary>
        /// Attack counts for a scripted Attack turn. A count is forced to 0 when its matching
        /// strength is not positive.
        /// </summary>
        [SerializeField] public int physicalAttacks = 1, magicalAttacks = 1;
        [SerializeField] public int spawnCoinsAmount = 1, stealCoinsAmount = 1;
    }

    // Serializable fields

    [SerializeField]
    [HideInInspector]
    private float baseValueDifficultyMultiplier;

    [SerializeField] 
    [HideInInspector]
    private float baseHealthValue;


    [SerializeField] 
    [HideInInspector]
    private float baseAttackValue;
    
    /// <summary>
    /// Scales both health and attack. For attack it is multiplied into
    /// baseValueDifficultyMultiplier together with the global DifficultyMultiplier, but health uses
    /// only this factor.
    /// </summary>
    [SerializeField] 
    public float difficultyMultiplierPerEncounter = 1.0f;

    /// <summary>
    /// These three display-only fields are filled by the DebugOnly calculations and by
    /// CalculateHealth and CalculateAttackStrength. Combat never reads them back.
    /// </summary>
    private float calculatedHealthDisplayOnly = 0;
    private float calculatedAttackStrengthDisplayOnlyPhysical = 0;
    private float calculatedAttackStrengthDisplayOnlyMagical = 0;
    
    [SerializeField] 
    private Sprite mainSprite;

    [SerializeField] 
    public string displayName;

    /// <summary>
    /// Checked at defeat: a final boss restarts the music and moves to GameWon instead of the
    /// upgrade shop.
    /// </summary>
    [SerializeField]
    public bool isFinalBoss = false;
    [SerializeField]
    public bool isDemoBoss = false;
    /// <summary>
    /// When true, defeating this encounter calls UnlockArenaMode on the endless mode manager.
    /// </summary>
    [SerializeField]
    public bool unlocksArenaMode = false;

    /// <summary>
    /// Base coin payout on defeat. In endless mode it gets a per-index bonus from
    /// addCoinsEndlessMode.
    /// </summary>
    [SerializeField] 
    private int rewardAmount = 10;

    [SerializeField] 
    private int physicalAttacks = 1;
    [SerializeField] 
    private float attackStrengthMultiplier = 1;
    [SerializeField] 
    private float attackStrengthAdd = 0;
    /// <summary>
    /// Flat amount added to the per-hit strength for each completed turn. For example, with a base
    /// of 20 and 0.05, the fourth turn (attacksExecuted 3) hits for 20.15 before endless scaling.
    /// </summary>
    [SerializeField] 
    private float additionalStrengthPerAttack = 0.05f;

    [SerializeField]
    private int magicalAttacks = 0;
    [SerializeField]
    private float magicalAttackStrengthMultiplier; 
    [SerializeField]
    private float magicalAttackStrengthAdd = 0f;
    /// <summary>
    /// Written by CalculateMagicalAttackDebugOnly with a single magical hit's strength, for
    /// display. Combat does not read it.
    /// </summary>
    [SerializeField]
    private float magicalAttackStrengthSingleAttackDebug = 0;

    [SerializeField]
    private float healthMultiplier = 1;
    [SerializeField]
    private float healthAdd = 0;
    /// <summary>
    /// Starting shield, copied into currentShield by Initialize. AddShield overwrites it, so it
    /// also acts as the shield bar's maximum.
    /// </summary>
    [SerializeField]
    private float fullShield = 0f;

    /// <summary>
    /// Seconds before the first dialogue line appears. Later lines wait dialogueLinesInterval
    /// instead (see Update).
    /// </summary>
    [SerializeField]
    private float firstDialogueLineDelay = 1;
    [SerializeField]
    private List<LocalizedString> dialogueLines;
    [SerializeField]
    private float dialogueLinesInterval = 5;
    /// <summary>
    /// Seconds a fully typed line stays on screen before TypeText starts erasing it.
    /// </summary>
    [SerializeField]
    private float dialogueLinesDuration = 2;

    /// <summary>
    /// Scripted turns keyed by atAttackIndex. Turns with no matching entry fall back to the normal
    /// physical and magical attacks.
    /// </summary>
    [SerializeField]
    public List<SpecialAction> specialActions;


    [SerializeField, TextArea(0, 10)]
    private string designNotes;


    // Serialized references
    [SerializeField]
    private Transform animationParent;
    [SerializeField]
    private SpriteRenderer mainSpriteRenderer;
    [SerializeField]
    private Transform hitFXPositionAnchor;
    [SerializeField]
    private Material hitFXMaterial;
    /// <summary>
    /// Shared fog materials: Initialize sets their _BaseOpacity to 1 and DefeatAnimation fades it
    /// to 0. Because these are material assets and not per-renderer instances, the change affects
    /// every renderer using them.
    /// </summary>
    [SerializeField]
    private Material[] bossFogMaterials;

    [SerializeField]
    private GameObject attackFXPrefabPhysical, attackFXPrefabMagical;

    [SerializeField]
    private ParticleSystem stunParticles;
    [SerializeField]
    private ParticleSystem poisonParticles;

    [SerializeField]
    float tweenDuration = 0.4f;
    [SerializeField]
    float tweenDelay = 0.3f;
    [SerializeField]
    Ease tweenEase = Ease.OutCubic;

    /// <summary>
    /// Each child SpriteRenderer mapped to the material it had at Start, so the hit flash in
    /// HitAnimation can put it back after swapping in hitFXMaterial.
    /// </summary>
    Dictionary<SpriteRenderer, Material> originalMaterials = new Dictionary<SpriteRenderer, Material>();

    [SerializeField]
    BalancingConfig balancingConfig;

    [SerializeField]
    private float magicalAttackStrength;

    [SerializeField]
    public LocalizedString displayNameLocalized;
    [SerializeField]
    private LocalizedString messageEncounterHealed;
    [SerializeField]
    private LocalizedString messageEncounterShieldUp;
    [SerializeField]
    private LocalizedString messageEncounterStunned;
    [SerializeField]
    private LocalizedString messageEncounterPoisoned;

    /// <summary>
    /// Left at -1 by this class. Nothing in this class assigns or reads it.
    /// </summary>
    public int indexInGlobalList = -1;

    /// <summary>
    /// Per-hit strengths worked out by CalculateAttackStrength, before the per-turn increase and
    /// the endless multipliers that the Current* properties apply.
    /// </summary>
    private float attackStrengthPhysical;
    private float attackStrengthMagical;
    /// <summary>
    /// 50 is only the value before Initialize. Initialize replaces it with CalculateHealth's
    /// rounded result.
    /// </summary>
    private float fullHealth = 50f;
    private float currentHealth;
    private float currentShield;
    /// <summary>
    /// Accumulated poison, kept between 0 and BalancingConfig.maxPoisonSum by AddPoison and
    /// SetPoison. PoisonCoroutine deals it as magical damage and then decays it.
    /// </summary>
    private float poisonSum;
    /// <summary>
    /// Pending stuns. Each stunned attack slot, or one stunned special action, uses up one stun
    /// through BreakStunAnimation, and EndStun clears the rest at the end of the turn.
    /// </summary>
    private int stuns;

    /// <summary>
    /// They start at 1 and change only in endless mode. There Initialize leaves physical at 1 and
    /// sets magical and special to EncounterDifficultyEndless for this index.
    /// </summary>
    private float endlessMultiplierPhysical = 1f;
    private float endlessMultiplierMagical = 1f;
    private float endlessMultiplierSpecial = 1f;

    private Tween healthTween;
    private Tween healthDelayedTween;
    private Tween shieldTween;
    private Tween shieldDelayedTween;
    private Tween bossHealthBarPunchTween;
    private Tween hitTween;

    private Coroutine dialogueLineCoroutine;
    private int currentDialogueLine;
    /// <summary>
    /// Counts completed enemy turns, not single hits. It rises once at the end of
    /// AttackPlayerCoroutine, or once on the player-death path, and it indexes specialActions and
    /// quickKillRewards.
    /// </summary>
    private int attacksExecuted;
    /// <summary>
    /// Counts hits landed in the current enemy turn. HandleEncounterAttackEnter resets it, and it
    /// speeds up later hits through AttackSpeedModifier.
    /// </summary>
    private int attacksExecutedThisTurn;
    /// <summary>
    /// Counts time since the last dialogue activity. TypeText and ClearDialogueText reset it every
    /// frame, so the wait before the next line starts only once the text has been fully erased.
    /// </summary>
    private float dialogueLineTimer;
    /// <summary>
    /// Set inside DefeatAnimation. The attack loops check it at each iteration so they stop once
    /// the encounter has fallen.
    /// </summary>
    private bool defeated;
    /// <summary>
    /// Side output of GetEncounterIndexDebugOnly: true when the match was found in the endless
    /// list. The DebugOnly calculations read it right after calling that method.
    /// </summary>
    private bool debugOnlyIsEndlessEncounter;


    // Properties

    private Sprite MainSprite => mainSprite;
    public float FullHealth => fullHealth;
    public float CurrentHealth => currentHealth;
    public float CurrentShield => currentShield;
    public float FullShield => fullShield;
    /// <summary>
    /// A strength of 0 or less stays 0, so the per-turn increase cannot give strength to an attack
    /// type the encounter lacks. Example: 21 + 0.05 × 4 turns = 21.2, then multiplied by the
    /// endless factor.
    /// </summary>
    public float CurrentAttackStrengthPhysical => attackStrengthPhysical > 0 ? (attackStrengthPhysical + additionalStrengthPerAttack * attacksExecuted) * endlessMultiplierPhysical : 0;
    public float CurrentAttackStrengthMagical => attackStrengthMagical > 0 ? (attackStrengthMagical + additionalStrengthPerAttack * attacksExecuted) * endlessMultiplierMagical : 0;
    /// <summary>
    /// These totals assume every hit of a turn uses the same strength, taking the current per-hit
    /// strength times the configured attack count.
    /// </summary>
    public float TotalAttackStrengthPhysical => CurrentAttackStrengthPhysical * physicalAttacks;
    public float TotalAttackStrengthMagical => CurrentAttackStrengthMagical * magicalAttacks;

    public float AnalysisOnlyHealthMultiply => healthMultiplier;
    public float AnalysisOnlyHealthAdd => healthAdd;

    public float DifficultyMultiplierPerEncounter => difficultyMultiplierPerEncounter;

    public float PoisonSum => poisonSum;
    public int AttacksExecuted => attacksExecuted;
    public int AttacksExecutedThisTurn => attacksExecutedThisTurn;
    public bool Defeated => defeated;
    public Transform HitFXPositionAnchor => hitFXPositionAnchor;

    public int AnalysisOnlyPhysicalAttacks => physicalAttacks;
    public float AnalysisOnlyAttackStrengthAdd => attackStrengthAdd;
    public float AnalysisOnlyAttackStrengthMultiplier => attackStrengthMultiplier;
    public float AnalysisOnlyAdditionalStrengthPerAttack => additionalStrengthPerAttack;

    public float AnalysisOnlyMagicalAttackStrength => attackStrengthMagical;
    public List<SpecialAction> AnalysisOnlySpecialActions => specialActions;
    public int AnalysisOnlyMagicalAttacks => magicalAttacks;
    
    /// <summary>
    /// Shortens the waits between hits as the turn goes on: 0.85 raised to the number of hits
    /// landed this turn. After 3 hits the waits are about 0.61 times their base length.
    /// </summary>
    private float AttackSpeedModifier => Mathf.Pow(0.85f, attacksExecutedThisTurn);

    /// <summary>
    /// Finds this encounter's position by searching the balancing config instead of using runtime
    /// state. Campaign levels are counted as one flat list: three encounters in level 0 put the
    /// second encounter of level 1 at index 4. If there is no campaign match, the endless list is
    /// searched with its own index starting from 0, and the debug flag records which list matched.
    /// </summary>
    private int GetEncounterIndexDebugOnly()
    {
        int index = -1;
        for (int levelIndex = 0; levelIndex < balancingConfig.Levels.Count; levelIndex++)
        {
            for (int encIndex = 0; encIndex < balancingConfig.Levels[levelIndex].encounters.Count; encIndex++)
            {
                index += 1;
                if (balancingConfig.Levels[levelIndex].encounters[encIndex] == this)
                {
                    debugOnlyIsEndlessEncounter = false;
                    return index;    
                }
            }
        }

        index = -1;
        for (int encIndex = 0; encIndex < balancingConfig.EndlessModeLevel.encounters.Count; encIndex++)
        {
            index += 1;
            if (balancingConfig.EndlessModeLevel.encounters[encIndex] == this)
            {
                debugOnlyIsEndlessEncounter = true;
                return index;    
            }
        }
        return index;
    }


    public void CalculatePhysicalAttackDebugOnly()
    {
        // The index call in this line runs before the flag check, so debugOnlyIsEndlessEncounter
        // is already set when the if tests it.
        float baseValue = balancingConfig.EncounterAttackStrength[GetEncounterIndexDebugOnly()];
        if (debugOnlyIsEndlessEncounter)
        {
            baseValue = balancingConfig.EncounterAttackStrengthEndless[GetEncounterIndexDebugOnly()];
        }
        // The same formula as CalculateAttackStrength, but here the global and per-encounter
        // difficulty factors are applied to the total for all physical attacks, for display only.
        baseValue = (baseValue * attackStrengthMultiplier
            + attackStrengthAdd);
        calculatedAttackStrengthDisplayOnlyPhysical = baseValue * physicalAttacks * balancingConfig.DifficultyMultiplier * difficultyMultiplierPerEncounter;
    }
    public void CalculateMagicalAttackDebugOnly()
    {
        float baseValue = balancingConfig.EncounterAttackStrength[GetEncounterIndexDebugOnly()];
        if (debugOnlyIsEndlessEncounter)
        {
            baseValue = balancingConfig.EncounterAttackStrengthEndless[GetEncounterIndexDebugOnly()];
        }
        // Uses the magical multiplier and add on the same base attack value, so physical and
        // magical strength share one balancing row.
        baseValue = (baseValue * magicalAttackStrengthMultiplier
            + magicalAttackStrengthAdd);
        magicalAttackStrengthSingleAttackDebug = baseValue;
        calculatedAttackStrengthDisplayOnlyMagical = baseValue * magicalAttacks * balancingConfig.DifficultyMultiplier * difficultyMultiplierPerEncounter;
    }

    public void CalculateHealthDebugOnly()
    {
        // Health ignores the global DifficultyMultiplier, both here and in CalculateHealth. Only
        // difficultyMultiplierPerEncounter scales it.
        float baseValue = balancingConfig.BossHealthLevels[GetEncounterIndexDebugOnly()];
        if (debugOnlyIsEndlessEncounter)
        {
            baseValue = balancingConfig.BossHealthLevelsEndless[GetEncounterIndexDebugOnly()];
        }
        float value = baseValue * healthMultiplier
            + healthAdd;

        value *= difficultyMultiplierPerEncounter;
        Debug.Log($"Calculating health debug only for encounter {displayName}, (index = {GetEncounterIndexDebugOnly()}) with base value {baseValue}, health multiplier {healthMultiplier}, health add {healthAdd}, resulting in {value}.");
        // Rounded to the nearest 10 in the same way as CalculateHealth, so the displayed value
        // matches what Initialize would produce.
        calculatedHealthDisplayOnly = Mathf.Round(value/10) * 10;
    }

    private void CalculateAllDebugOnly()
    {
        CalculateHealthDebugOnly();
        CalculatePhysicalAttackDebugOnly();
        CalculateMagicalAttackDebugOnly();
    }

    /// <summary>
    /// Caches the shared materials of every child SpriteRenderer that exists at this point.
    /// Renderers added later are not flashed or restored by HitAnimation.
    /// </summary>
    private void Start()
    {
        foreach (var renderer in animationParent.GetComponentsInChildren<SpriteRenderer>())
        {
            originalMaterials[renderer] = renderer.sharedMaterial;
        }
    }

    /// <summary>
    /// Plays dialogue lines on a timer: the first after firstDialogueLineDelay, each later one
    /// after dialogueLinesInterval. The typing and erasing coroutines keep resetting the timer, so
    /// the interval runs only while no text is being animated. When the lines run out,
    /// PrintNextDialogueLine does nothing.
    /// </summary>
    private void Update()
    {
        dialogueLineTimer += Time.deltaTime;
        if (dialogueLineTimer > (currentDialogueLine > 0 ? dialogueLinesInterval : firstDialogueLineDelay))
        {
            dialogueLineTimer = 0;
            PrintNextDialogueLine();
        }
    }

    /// <summary>
    /// Subscribes only when the game manager exists. An encounter enabled without one gets no
    /// reset, game-over or attack-phase callbacks.
    /// </summary>
    void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
            Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
            Main.GameManager.OnEncounterAttackEnter += HandleEncounterAttackEnter;
        }
    }

    /// <summary>
    /// Removes the same three handlers as OnEnable, so a destroyed or disabled encounter is not
    /// called back.
    /// </summary>
    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
            Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
            Main.GameManager.OnEncounterAttackEnter -= HandleEncounterAttackEnter;
        }
    }

    /// <summary>
    /// Prepares the encounter for a new fight at encounterIndex in the current mode's balancing
    /// tables. The base values must be set before CalculateHealth and CalculateAttackStrength run,
    /// because both read them. Health, shield, turn count, dialogue and bars are reset here. The
    /// stun count and the per-turn hit count are not.
    /// </summary>
    public void Initialize(int encounterIndex)
    {
        if (Main.EncounterManager.debugPrints)
        {
            Debug.Log($"Initializing encounter {displayName} at index {encounterIndex}.");
        }

        poisonSum = 0;

        // health and attack strength
        baseValueDifficultyMultiplier = Main.BalancingConfig.DifficultyMultiplier * difficultyMultiplierPerEncounter;
        // Campaign reads the campaign tables, and any other mode reads the endless tables at the
        // same index. The endless multipliers below are set separately, based on
        // Main.IsEndlessMode.
        baseHealthValue = Main.GameManager.CurrentGameMode == GameMode.Campaign ? Main.BalancingConfig.BossHealthLevels[encounterIndex] : Main.BalancingConfig.BossHealthLevelsEndless[encounterIndex];
        baseAttackValue = Main.GameManager.CurrentGameMode == GameMode.Campaign ? Main.BalancingConfig.EncounterAttackStrength[encounterIndex] : Main.BalancingConfig.EncounterAttackStrengthEndless[encounterIndex];
        // Outside endless mode the multipliers are not touched and keep whatever value they
        // already have, which starts at 1.
        if (Main.IsEndlessMode)
        {
            endlessMultiplierPhysical = 1f;
            endlessMultiplierMagical = Main.BalancingConfig.EncounterDifficultyEndless[encounterIndex];
            endlessMultiplierSpecial = Main.BalancingConfig.EncounterDifficultyEndless[encounterIndex];
        }

        fullHealth = CalculateHealth();
        CalculateAttackStrength();

        defeated = false;

        attacksExecuted = 0;

        currentDialogueLine = 0;
        dialogueLineTimer = 0;

        // Health and shield start full, and the bars then jump to that state with no tween.
        currentHealth = fullHealth;
        currentShield = fullShield;

        UpdateAllBarsImmediate();
        
        mainSpriteRenderer.sprite = mainSprite;

        transform.position = Main.EncounterManager.EncounterSpawnPositionAnchor.position;

        Main.UIFeedbackManager.DialogueDisplay.text = "";

        // Makes the fog fully opaque again, undoing the fade from a previous DefeatAnimation on
        // these shared materials.
        foreach (Material mat in bossFogMaterials)
        {
            mat.SetFloat("_BaseOpacity", 1);
        }
    }

    /// <summary>
    /// These setters let tools fill the base values without Initialize, so CalculateHealth and
    /// CalculateAttackStrength can be run for display outside a fight.
    /// </summary>
    public void SetBaseDifficultyDisplayOnly(float value)
    {
        baseValueDifficultyMultiplier = value;
    }

    public void SetBaseHealthDisplayOnly(float value)
    {
        baseHealthValue = value;
    }

    public void SetBaseAttackDisplayOnly(float value)
    {
        baseAttackValue = value;
    }

    /// <summary>
    /// Health = (base × healthMultiplier + healthAdd) × per-encounter difficulty, rounded to the
    /// nearest 10. Example: base 200, ×1.5, +20, ×1.1 gives 352, and 352 / 10 = 35.2 rounds to 35,
    /// giving 350. Mathf.Round sends exact halves to the even integer, so 25 becomes 20.
    /// </summary>
    public float CalculateHealth()
    {
        float value = baseHealthValue * healthMultiplier
            + healthAdd;

        value *= difficultyMultiplierPerEncounter;
        value = Mathf.Round(value/10) * 10;

        calculatedHealthDisplayOnly = value;

        return value;
    }

    /// <summary>
    /// Per-hit strength = (base × multiplier + add) × baseValueDifficultyMultiplier, worked out
    /// separately for physical and magical. Example: base 10, ×1.2, +2, difficulty 1.5 gives 21. A
    /// magical multiplier and add of 0 give a magical strength of 0, which the Current* properties
    /// and the attack loops treat as no magical attack.
    /// </summary>
    public void CalculateAttackStrength()
    {
        if (Main.EncounterManager.debugPrints)
        {
            Debug.Log($"Calculating attack strength for {displayName} with (baseAttackValue {baseAttackValue} * attackStrengthMultiplier {attackStrengthMultiplier} + attackStrengthAdd {attackStrengthAdd}) * baseValueDifficultyMultiplier {baseValueDifficultyMultiplier}");
        }
        attackStrengthPhysical = (baseAttackValue * attackStrengthMultiplier
            + attackStrengthAdd) * baseValueDifficultyMultiplier;
        attackStrengthMagical = (baseAttackValue * magicalAttackStrengthMultiplier
            + magicalAttackStrengthAdd) * baseValueDifficultyMultiplier;
        calculatedAttackStrengthDisplayOnlyPhysical = attackStrengthPhysical * physicalAttacks;
        calculatedAttackStrengthDisplayOnlyMagical = attackStrengthMagical * magicalAttacks;
        if (Main.EncounterManager.debugPrints)
        {
            Debug.Log($"{attackStrengthPhysical} physical attack strength, {attackStrengthMagical} magical attack strength.");
        }
    }

    /// <summary>
    /// Starts the enemy turn as a coroutine on this object, so Defeat's StopAllCoroutines or
    /// HandleGameOverEnter can cut it short.
    /// </summary>
    public void AttackPlayer()
    {
        StartCoroutine(AttackPlayerCoroutine());
    }

    /// <summary>
    /// Returns the first special action whose atAttackIndex matches the completed-turn count.
    /// Otherwise it returns a new default Attack built from the current strengths and attack
    /// counts.
    /// </summary>
    public SpecialAction GetNextAction()
    {
        SpecialAction action = new SpecialAction() {
            physicalStrength = CurrentAttackStrengthPhysical,
            physicalAttacks = physicalAttacks,
            magicalStrength = CurrentAttackStrengthMagical,
            magicalAttacks = magicalAttacks
        };
        foreach (var actionCandidate in specialActions)
        {
            if (actionCandidate.atAttackIndex == attacksExecuted)
            {
                return actionCandidate;
            }
        }
        return action;
    }

    /// <summary>
    /// Plays one enemy turn. It closes the wheel lids, picks the scripted action for this turn if
    /// there is one, and then runs a special effect or the physical and then magical hit loops.
    /// Every hit can be replaced by breaking a stun. The turn stops early if the encounter is
    /// defeated or the player dies. Otherwise it counts the turn, clears stuns and switches to
    /// Spinning.
    /// </summary>
    IEnumerator AttackPlayerCoroutine()
    {
        Main.UIFeedbackManager.ClearMessageDisplay();
        Main.LidManager.CloseAllWheelLids();

        yield return new WaitForSeconds(.4f);

        Main.EncounterManager.aggrParticles.Play();

        yield return new WaitForSeconds(.3f);

        SpecialAction executeSpecialAction = null;

        // The loop does not break, so if several entries share the same atAttackIndex, the last
        // one in the list is used.
        foreach (var specialAction in specialActions)
        {
            if (specialAction.atAttackIndex == attacksExecuted)
            {
                executeSpecialAction = specialAction;
            }
        }

        Main.EncounterManager.BlinkAttackDisplayTexts(2, 0.3f, true);
                
        // These defaults are the normal attack. A scripted Attack below overwrites them, and the
        // other action types leave them unused.
        var actualPhysicalStrength = CurrentAttackStrengthPhysical;
        var actualMagicalStrength = CurrentAttackStrengthMagical;
        int actualPhysicalAttacks = physicalAttacks;
        int actualMagicalAttacks = magicalAttacks;
        
        // The light pattern tells the player ahead of time whether this turn is an attack or a
        // special action.
        if (executeSpecialAction == null || executeSpecialAction.type == SpecialAction.Type.Attack)
        {
            Main.LightBulbManager.RunMarqueeLightsCircle(1, 0.25f, 0.25f, false, true, 0.5f);
        }
        else
        {
            Main.LightBulbManager.RunMarqueeLightsArc(1, 0.25f, 1f, false, 0.3f, 1f, 0.1f);
        }
        yield return new WaitForSeconds(0.8f);

        if (executeSpecialAction != null)
        {
            // While stunned, a non-Attack special action is lost completely and one stun is used
            // up. A scripted Attack is not cancelled here, because each of its hits checks the
            // stun on its own.
            if (stuns > 0 && executeSpecialAction.type != SpecialAction.Type.Attack)
            {
                Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterStunned.GetLocalizedString(), 70f, 0.5f);

                yield return StartCoroutine(BreakStunAnimation());
            }
            else
            {
                switch (executeSpecialAction.type)
                {
                    case SpecialAction.Type.Attack:
                        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterAttacking.GetLocalizedString(), 70f, 0.5f);

                        // The scripted strengths replace the per-turn-increased strengths, so
                        // additionalStrengthPerAttack does not apply to scripted attacks.
                        actualPhysicalStrength = executeSpecialAction.physicalStrength;
                        actualMagicalStrength = executeSpecialAction.magicalStrength;
                        if (Main.IsEndlessMode)
                        {
                            actualPhysicalStrength *= endlessMultiplierPhysical;
                            actualMagicalStrength *= endlessMultiplierMagical;
                        }
                        // An attack type with a strength of 0 or less gets a count of 0, so a
                        // scripted Attack can be purely physical or purely magical.
                        actualPhysicalAttacks = actualPhysicalStrength > 0 ? executeSpecialAction.physicalAttacks : 0;
                        actualMagicalAttacks = actualMagicalStrength > 0 ? executeSpecialAction.magicalAttacks : 0;
                        break;
                    case SpecialAction.Type.Shield:
                        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterShielding.GetLocalizedString(), 70f, 0.5f);

                        var shieldUpVisual = UnityEngine.Object.Instantiate(Main.EncounterManager.actionVisualizerPrefab, Main.EncounterSceneCentrePosition + (Vector3.down * 0.2f), Quaternion.identity);
                        shieldUpVisual.Animate(ActionVisualizer.ActionType.Shield, false, 0.6f, true);

                        Main.UIFeedbackManager.PrintMessageToDisplay(messageEncounterShieldUp.GetLocalizedString(), 70f, 0.5f);

                        yield return new WaitForSeconds(.2f);

                        Main.AudioManager.PlayEvent(Main.AudioManager.shieldUp, this);
                        // In endless mode the shield amount is scaled by the special multiplier,
                        // which matches the magical one for this index.
                        float shieldStrength = executeSpecialAction.shieldStrength;
                        if (Main.IsEndlessMode)
                        {
                            shieldStrength = shieldStrength * endlessMultiplierSpecial;
                        }
                        AddShield(shieldStrength);
                        Main.UIFeedbackManager.WiggleVegetation(1, 3);
                        Main.UIFeedbackManager.WiggleMedal();
                        Main.UIFeedbackManager.SwirlParticles(1f, 0.7f);
                        Main.UIFeedbackManager.PushLensDistortion(1, 0.5f);
                        Main.UIFeedbackManager.PushParticlesOutward(0.1f);

                        Main.UIFeedbackManager.EncounterGlitchFX(1, 0.4f);

                        yield return new WaitForSeconds(1);

                        break;
                    case SpecialAction.Type.Heal:
                        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterHealing.GetLocalizedString(), 70f, 0.5f);

                        var healVisual = UnityEngine.Object.Instantiate(Main.EncounterManager.actionVisualizerPrefab, Main.EncounterSceneCentrePosition + (Vector3.down * 0.2f), Quaternion.identity);

                        Main.UIFeedbackManager.PrintMessageToDisplay(messageEncounterHealed.GetLocalizedString(), 70f, 0.5f);

                        healVisual.Animate(ActionVisualizer.ActionType.Heal, false, 0.6f, true);

                        // remove poison
                        HealPoisonComplete();

                        yield return new WaitForSeconds(.2f);

                        Main.AudioManager.PlayEvent(Main.AudioManager.heal, this);
                        // Healing is capped at fullHealth by AddHealth, so a heal larger than the
                        // missing health fills the bar and no more.
                        float healStrength = executeSpecialAction.healStrength;
                        if (Main.IsEndlessMode)
                        {
                            healStrength = healStrength * endlessMultiplierSpecial;
                        }
                        AddHealth(healStrength);
                        Main.UIFeedbackManager.WiggleVegetation(1, 3);
                        Main.UIFeedbackManager.WiggleMedal();
                        Main.UIFeedbackManager.SwirlParticles(1f, 0.7f);
                        Main.UIFeedbackManager.PushLensDistortion(1, 0.5f);
                        Main.UIFeedbackManager.PushParticlesOutward(0.1f);

                        Main.UIFeedbackManager.EncounterGlitchFX(1, 0.4f);
                        yield return new WaitForSeconds(1);
                        break;
                    case SpecialAction.Type.SpawnCoins:
                        Main.UIFeedbackManager.WiggleVegetation(1, 3);
                        Main.UIFeedbackManager.PushLensDistortion(1, 0.5f);
                        Main.UIFeedbackManager.SpawnCoins(executeSpecialAction.spawnCoinsAmount);
                        yield return new WaitForSeconds(1);
                        break;
                    case SpecialAction.Type.StealCoins:
                        Main.UIFeedbackManager.WiggleVegetation(1, 3);
                        Main.UIFeedbackManager.PushLensDistortion(1, 0.5f);
                        Main.UIFeedbackManager.StealCoins(executeSpecialAction.stealCoinsAmount);
                        yield return new WaitForSeconds(1);
                        break;
                    case SpecialAction.Type.CurseWheels:
                        Main.UIFeedbackManager.WiggleVegetation(1, 3);
                        Main.UIFeedbackManager.PushLensDistortion(1, 0.5f);
                        Main.SpinnerWheelManager.CurseWheels(1);
                        yield return new WaitForSeconds(1);
                        break;
                }
            }

        }

        // Only normal turns and scripted Attack turns deal damage. The other action types fall
        // through to the end-of-turn steps.
        if(executeSpecialAction == null || executeSpecialAction.type == SpecialAction.Type.Attack)
        {
            // Strengths are floored to whole numbers before any hit, so 21.7 deals 21. The popups
            // below use these same floored values.
            actualPhysicalStrength = Mathf.FloorToInt(actualPhysicalStrength);
            actualMagicalStrength = Mathf.FloorToInt(actualMagicalStrength);

            // Execute physical attacks.
            if (actualPhysicalStrength > 0 && actualPhysicalAttacks > 0)
            {
                // Each iteration is one hit slot. A pending stun uses up the slot without dealing
                // damage and without counting toward attacksExecutedThisTurn.
                for (int attackIndex = 0; attackIndex < actualPhysicalAttacks; attackIndex++)
                {
                    // Abort attack logic if enemy has been defeated this turn.
                    if (defeated)
                    {
                        yield break;
                    }

                    if (stuns > 0)
                    {
                        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterStunned.GetLocalizedString(), 70f, 0.5f);
                        yield return StartCoroutine(BreakStunAnimation());
                    }
                    else
                    {
                        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterAttacking.GetLocalizedString(), 70f, 0.5f);

                        Main.AudioManager.PlayEvent(Main.AudioManager.enemyAttackPhysicalWhoosh, this);

                        // Animate strike display
                        Main.EncounterManager.AttackDisplayHitAnimation();

                        // Each wait in the hit sequence is scaled by AttackSpeedModifier, so later
                        // hits in a long turn play faster.
                        yield return new WaitForSeconds(0.1f * AttackSpeedModifier);

                        animationParent.DOPunchPosition(Vector3.up * 2f, 0.3f, 6, 1f, false);
                        Main.UIFeedbackManager.UIScreenShake(1f, 5f, 1f, 0f, 0.3f);
                        Main.LightBulbManager.BlinkLights(2, 0.25f, false, 0.3f);

                        yield return new WaitForSeconds(0.2f * AttackSpeedModifier);

                        // The impact spot depends on whether the player still has shields, so the
                        // effects land on the bar that will take the damage.
                        Vector3 attackFXPos = Main.HealthManager.CurrentShield > 0 ? Main.EncounterManager.attackFXPositionAnchorShields.position : Main.EncounterManager.attackFXPositionAnchorHearts.position;

                        if (attackFXPrefabPhysical)
                        {
                            var angleRange = 30f;
                            // Fans the slashes across 30 degrees, starting at 45 and going down.
                            // Three hits get 45, 30 and 15 degrees. One hit gets 45, because the
                            // divisor is clamped to at least 1.
                            var angleDistance = angleRange/Mathf.Max(actualPhysicalAttacks - 1, 1);
                            var angle = 45f + attackIndex * -angleDistance;
                            var go = UnityEngine.Object.Instantiate(attackFXPrefabPhysical, attackFXPos + (Vector3.back * 0.2f) , Quaternion.Euler(0, 0, angle));
                            // Effect size follows strength: 10 or less gives half size, 70 or more
                            // gives full size, and 40 gives 0.75.
                            go.transform.localScale = Vector3.one * Mathf.Lerp(0.5f, 1f, Mathf.Clamp01(Mathf.InverseLerp(10, 70, actualPhysicalStrength)));
                        }

                        Main.AudioManager.PlayEvent(Main.AudioManager.enemyAttackPhysicalHitsHealth, this);

                        yield return new WaitForSeconds(0.1f * AttackSpeedModifier);

                        Main.UIFeedbackManager.EmitImpactSmokeParticlesLarge(attackFXPos, 4, 1f);
                        Main.UIFeedbackManager.EmitImpactSmokeParticlesMedium(attackFXPos, 4, 1f);
                        Main.UIFeedbackManager.EmitImpactStrikeParticlesA(attackFXPos, 4, 2f);
                        
                        float randomOffset = 0.3f;
                        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.PlayerHealthValuePosition + new Vector3(
                            UnityEngine.Random.Range(-randomOffset, randomOffset), UnityEngine.Random.Range(-randomOffset, randomOffset), 0),
                            ((-Mathf.FloorToInt(actualPhysicalStrength * 10))/10).ToString(), 0.75f, 100, UnityEngine.Random.Range(0.5f, 1f));
                        Main.UIFeedbackManager.EmitDirtParticles(20, attackFXPos + Vector3.forward * -0.3f);
                        Main.UIFeedbackManager.ScreenShakeNew(new Vector3(1.5f, 0f, 0f), 1.3f, false);
                        Main.UIFeedbackManager.UIScreenShake(1f, 5f, 1f, 0f, 0.3f);

                        yield return new WaitForSeconds(0.1f * AttackSpeedModifier);

                        Main.HealthManager.AttackPlayerPhysical(actualPhysicalStrength);
                        Main.UIFeedbackManager.WiggleVegetation(1, 3);
                        Main.UIFeedbackManager.WiggleMedal();
                        Main.UIFeedbackManager.SwirlParticles(1f, 0.7f);

                        // Records the damage taken by the player in the run analysis, in the
                        // physical slot.
                        Main.AnalysisManager.CurrentRunAnalysis.RegisterEncounterReport(this, 0, 0, actualPhysicalStrength, 0);

                        // On a lethal hit the turn still counts, but the coroutine ends right
                        // after starting the death sequence, with no EndStun and no switch to
                        // Spinning.
                        if (Main.HealthManager.CurrentHealth <= 0)
                        {
                            attacksExecuted += 1;
                            Main.HealthManager.StartDeathSequence();
                            yield break;
                        }
                    
                        attacksExecutedThisTurn += 1;
                    }
                }

                // Pause after the physical volley only. It is skipped if the player died or the
                // encounter was defeated during the loop.
                yield return new WaitForSeconds(0.5f * AttackSpeedModifier);
            }

            // execute magical attacks
            if (actualMagicalStrength > 0 && actualMagicalAttacks > 0)
            {
                // Uses the same hit-slot rules as the physical loop: a defeat check, then stun
                // consumption, then a hit. Unlike the physical loop, each magical hit waits again
                // at its end.
                for (int attackIndex = 0; attackIndex < actualMagicalAttacks; attackIndex++)
                {
                    // Abort attack logic if enemy has been defeated this turn.
                    if (defeated)
                    {
                        yield break;
                    }

                    if (stuns > 0)
                    {
                        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterStunned.GetLocalizedString(), 70f, 0.5f);
                        yield return StartCoroutine(BreakStunAnimation());
                    }
                    else
                    {
                        Main.UIFeedbackManager.PrintMessageToDisplay(Main.LocalizationManager.miscEncounterAttacking.GetLocalizedString(), 70f, 0.5f);

                        // Animate strike display
                        Main.EncounterManager.AttackDisplayHitAnimation();

                        yield return new WaitForSeconds(0.1f * AttackSpeedModifier);
                        
                        animationParent.DOPunchPosition(Vector3.up * 2f, 0.3f, 6, 1f, false);
                        Main.UIFeedbackManager.UIScreenShake(1f, 5f, 1f, 0f, 0.3f);
                        Main.LightBulbManager.BlinkLights(2, 0.25f, false, 0.3f);

                        yield return new WaitForSeconds(0.1f * AttackSpeedModifier);

                        Vector3 attackFXPos = Main.HealthManager.CurrentShield > 0 ? Main.EncounterManager.attackFXPositionAnchorShields.position : Main.EncounterManager.attackFXPositionAnchorHearts.position;

                        if (attackFXPrefabMagical)
                        {
                            // Magical effects get a small random tilt of up to 5 degrees, not a
                            // fixed fan.
                            var rotation = UnityEngine.Random.Range(-5f, 5);
                            var go = UnityEngine.Object.Instantiate(attackFXPrefabMagical, attackFXPos + (Vector3.back * 0.2f), Quaternion.Euler(0, 0, rotation));
                        }

                        Main.AudioManager.PlayEvent(Main.AudioManager.enemyAttackMagical, this);

                        yield return new WaitForSeconds(0.3f * AttackSpeedModifier);

                        Main.UIFeedbackManager.EmitImpactSmokeParticlesLarge(attackFXPos, 4, 1f);
                        Main.UIFeedbackManager.EmitImpactSmokeParticlesMedium(attackFXPos, 4, 1f);

                        Main.UIFeedbackManager.EmitImpactStrikeParticlesA(attackFXPos, 4, 1f);
                        Main.UIFeedbackManager.EmitImpactFireParticlesA(attackFXPos + Vector3.forward * -0.2f, 4, 1f);
                        Main.UIFeedbackManager.EmitDirtParticles(20, attackFXPos + Vector3.forward * -0.3f);

                        float randomOffset = 0.3f;
                        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.PlayerHealthValuePosition + new Vector3(
                            UnityEngine.Random.Range(-randomOffset, randomOffset), UnityEngine.Random.Range(-randomOffset, randomOffset), 0),
                            ((- Mathf.FloorToInt(actualMagicalStrength * 10))/10).ToString(), 0.75f, 100, UnityEngine.Random.Range(0.5f, 1f));

                        Main.UIFeedbackManager.ScreenShakeNew(new Vector3(1.5f, 0f, 0f), 1.3f, false);
                        Main.UIFeedbackManager.UIScreenShake(1f, 5f, 1f, 0f, 0.3f);

                        yield return new WaitForSeconds(0.1f * AttackSpeedModifier);

                        // Magical damage goes through the health manager's magical path, separate
                        // from the physical path used above.
                        Main.HealthManager.AttackPlayerMagical(actualMagicalStrength);
                        Main.UIFeedbackManager.WiggleVegetation(1, 3);
                        Main.UIFeedbackManager.WiggleMedal();
                        Main.UIFeedbackManager.SwirlParticles(1f, 0.7f);

                        Main.AnalysisManager.CurrentRunAnalysis.RegisterEncounterReport(this, 0, 0, 0, actualMagicalStrength);

                        if (Main.HealthManager.CurrentHealth <= 0)
                        {
                            attacksExecuted += 1;
                            Main.HealthManager.StartDeathSequence();
                            yield break;
                        }
                    
                        attacksExecutedThisTurn += 1;
                        yield return new WaitForSeconds(0.3f * AttackSpeedModifier);
                    }
                }
            }
        }


        // Counted once per completed turn, however many hits landed. This moves the next turn to
        // the next specialActions index and quick-kill threshold.
        attacksExecuted += 1;
        // The tutorial can add extra time here before control goes back to the player.
        yield return new WaitForSeconds(0.5f + Main.TutorialManager.CurrentAdditionalExecutionTime);
        
        // Any stuns left unused, for example more stuns than hit slots, are dropped at the end of
        // the turn.
        EndStun();
        Main.GameManager.SwitchState(GameState.Spinning, gameObject);
        
    }

    /// <summary>
    /// Feedback for one player hit on this encounter. It shrinks and restores the sprite, punches
    /// the boss bar, flashes the hit material for 0.05 s, and scales shake and particles by
    /// strength relative to health plus shield. The critical flags add extra effects.
    /// </summary>
    void HitAnimation(float strength, bool criticalHit, bool skillCheckCritical)
    {
        // Killing the previous scale tween and resetting the scale first lets fast repeated hits
        // restart the squash cleanly.
        hitTween?.Kill();
        animationParent.localScale = Vector3.one * 0.9f;
        hitTween = animationParent.DOScale(1f, 0.3f).SetEase(Ease.OutCirc);


        Transform target = Main.EncounterManager.bossHealthBarParent;
        target.localScale = Vector3.one * 1.1f;
        bossHealthBarPunchTween?.Kill();
        // The OnKill callback resets scale and rotation, so a punch interrupted by the next hit
        // does not leave the bar tilted or scaled.
        bossHealthBarPunchTween = DOTween.Sequence()
            .Append(target.DOScale(Vector3.one, 0.3f))
            .Join(target.DOPunchRotation(Vector3.forward * -1f, 0.2f, 1, 0.7f))
            .OnKill(() =>
            {
                target.localScale = Vector3.one;
                target.localRotation = Quaternion.identity;
            });
        
        foreach (var sr in originalMaterials.Keys)
        {
            sr.sharedMaterial = hitFXMaterial;
        }
        // Restores each renderer's cached material after 0.05 s. The null check skips renderers
        // destroyed in the meantime.
        Timing.InvokeDelayed(() =>
        {
            foreach (var sr in originalMaterials.Keys)
            {
                if (sr != null) sr.sharedMaterial = originalMaterials[sr];
            }
        }, 0.05f);

        Vector3 attackFXPos = UnityEngine.Random.insideUnitCircle * 0.2f;
        attackFXPos.z = 0;

        // Strength as a share of full health plus full shield, clamped to 0..1. The shake is 0.5 +
        // 2.5 × share, so a camera shake only happens above a 20% share: 30 damage against 100
        // gives 1.25.
        float healthPerc = Mathf.Clamp01(strength / (fullHealth + fullShield));
        float shakeStrength = Mathf.Lerp(0.5f, 3f, healthPerc);
        if (Main.EncounterManager.debugPrints)
        {
            Debug.Log($"Attack strength factor: {healthPerc} (strength {strength} / full {fullHealth + fullShield}), shake strength: {shakeStrength}");
        }
          
        if (shakeStrength > 1)
        {
            Main.UIFeedbackManager.ScreenShakeNew(new Vector3(1f, 1f, 0f) * shakeStrength, 1.1f, true);
        }
        
        Main.LightBulbManager.FlashLights();


        Main.UIFeedbackManager.WiggleVegetation(1, 3);
        Main.UIFeedbackManager.WiggleMedal();
        Main.UIFeedbackManager.SwirlParticles(1f, 0.7f);
        Main.UIFeedbackManager.PushLensDistortion(1, 0.5f);
        Main.UIFeedbackManager.PushParticlesOutward(0.1f);
        Main.UIFeedbackManager.BumpLightStrength(1f, 1.5f);

        Main.UIFeedbackManager.EmitDustBurstParticles();
        Main.UIFeedbackManager.EmitCloudParticlesEncounterHealth();

        // The strike particle scale grows from 0.8 at strength 10 or less to 3 at strength 50 or
        // more. Random.Range(0, 0) always returns 0.
        Main.UIFeedbackManager.EmitImpactStrikeParticlesA(hitFXPositionAnchor.position + attackFXPos, 4, Mathf.Lerp(0.8f, 3f, Mathf.InverseLerp(10, 50, strength)), UnityEngine.Random.Range(0, 0), animationParent);
        Main.UIFeedbackManager.EmitImpactSmokeParticlesSmall(hitFXPositionAnchor.position + attackFXPos * 0.5f, 4, 1f, UnityEngine.Random.Range(0, 0), animationParent);
        // Integer division after rounding: 12.34 gives 123 / 10 = 12, so the popup shows whole
        // numbers.
        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(hitFXPositionAnchor.position + Vector3.up * 0.3f + Vector3.back * 0.5f + Vector3.left * UnityEngine.Random.Range(-0.5f, 0.5f), ((Mathf.RoundToInt(strength * 10))/10).ToString(), 0.75f, 100, UnityEngine.Random.Range(0.5f, 1f));

        Main.UIFeedbackManager.UIScreenShake(1f, 2f, 1f, 0f, 0.3f);

        if (criticalHit || skillCheckCritical)
        {
            Main.UIFeedbackManager.EncounterGlitchFX(1.5f, 1f);
        }

        // Each hit also rolls the dice, with a random strength between 0.3 and 1.
        Main.DiceManager.RollDice(UnityEngine.Random.Range(0.3f, 1f));

        // criticalHit is true when the hit came with three or more symbols (see Hit).
        if (criticalHit)
        {
            Main.UIFeedbackManager.EmitSparkParticlesLids();
            Main.UIFeedbackManager.EmitCoinSparkParticles();
            Main.UIFeedbackManager.EmitCloudParticlesWheels();
        }
    }

    /// <summary>
    /// Applies one player attack. It records the raw amounts, applies upgrade levels and
    /// multipliers, pays coins for damage, and takes physical damage from the shield first. The
    /// rest of the physical damage plus all magical damage goes to health. It then updates bars,
    /// text, effects and the endless damage counter, and calls Defeat at zero health. suppressSound
    /// is used by poison ticks.
    /// </summary>
    public void Hit(float physicalStrength, float magicalStrength, bool suppressSound = false, int symbolCount = 0, bool skillcheckCritical = false)
    {
        if (!suppressSound)
        {
            if (physicalStrength > magicalStrength)
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.attackPhysicalWhoosh, this);
            }
            else
            {
                Main.AudioManager.PlayEvent(Main.AudioManager.attackMagicalWhoosh, this);
            }
        }

        // The analysis records the amounts before boosts and multipliers are applied.
        Main.AnalysisManager.CurrentRunAnalysis.RegisterEncounterReport(this, physicalStrength, magicalStrength, 0, 0);
        // Each boost level adds StrengthPerLevel as a fraction of the base, and then the
        // multiplier is applied. At 0.1 per level, level 2 and multiplier 1.5, 10 becomes 12 and
        // then 18.
        physicalStrength += physicalStrength * (Main.ModifierManager.PhysicalAttackBoost.StrengthPerLevel * Main.ModifierManager.PhysicalAttackBoost.CurrentLevel);
        physicalStrength *= Main.MultiplierManager.CurrentMultiplierPhysical;
        magicalStrength += magicalStrength * (Main.ModifierManager.MagicalAttackBoost.StrengthPerLevel * Main.ModifierManager.MagicalAttackBoost.CurrentLevel);
        magicalStrength *= Main.MultiplierManager.CurrentMultiplierMagical;

        // Coin collection
        var coinsForHit = Mathf.FloorToInt((physicalStrength + magicalStrength) * Main.MultiplierManager.CurrentCoinsPerDamageDealt);
        coinsForHit = Mathf.Min(Main.MultiplierManager.CurrentMaxCoinsFromDamage, coinsForHit);
        if (coinsForHit > 0)
        {
            Main.UIFeedbackManager.SpawnCoins(coinsForHit);
        }

        float healthStart = currentHealth;
        float shieldStart = currentShield;

        // The shield absorbs only physical damage. With 20 shield, 30 physical and 5 magical, the
        // shield drops to 0 and health loses 10 + 5 = 15.
        float damageToShield = Mathf.Min(currentShield, physicalStrength);

        currentShield -= damageToShield;

        float healthDamage = physicalStrength - damageToShield;
        float physicalOverflow = healthDamage;

        if (!suppressSound)
        {
            Timing.InvokeDelayed(() =>
            {
                if (physicalOverflow <= 0 && magicalStrength <= 0)
                {
                    Main.AudioManager.PlayEvent(Main.AudioManager.attackPhysicalHitsShield, this);
                }
                else if (physicalOverflow > magicalStrength)
                {
                    Main.AudioManager.PlayEvent(Main.AudioManager.attackPhysicalHitsHealth, this);
                }
                else
                {
                    Main.AudioManager.PlayEvent(Main.AudioManager.attackMagical, this);
                }
            }, 0.1f);
        }
        
        // The delayed sound closure reads physicalOverflow, a copy taken before magic is added
        // here, so it compares pure physical overflow against magic.
        healthDamage += magicalStrength;
        // Damage is capped at the remaining health, so healthDamage is what was actually removed.
        // The clamped endless counter relies on that.
        healthDamage = Mathf.Min(healthDamage, currentHealth);
        currentHealth -= healthDamage;

        currentHealth = Mathf.Max(currentHealth, 0);
        currentShield = Mathf.Max(currentShield, 0);

        // The bars animate from the values before this hit, so each bar shows the drop with its
        // delayed fill.
        AnimateBar(Main.EncounterManager.bossHealthBarFill, Main.EncounterManager.bossHealthBarDelayedFill, Main.EncounterManager.HealthFullSizeY, healthStart, currentHealth, fullHealth, ref healthTween, ref healthDelayedTween);
        AnimateBar(Main.EncounterManager.bossShieldBarFill, Main.EncounterManager.bossShieldBarDelayedFill, Main.EncounterManager.ShieldFullSizeY, shieldStart, currentShield, fullShield, ref shieldTween, ref shieldDelayedTween);
        UpdateTextDisplays();

        HitAnimation(physicalStrength + magicalStrength, symbolCount >= 3, skillcheckCritical);

        // Clamping adds only what the shield and health actually lost, so overkill is not counted.
        // Otherwise the full boosted damage is added, even after a kill.
        if (Main.BalancingConfig.endlessModeClampDamageToBossHealth)
        {
            Main.EndlessModeManager.AddDamageToDisplay(healthDamage + damageToShield);
        }
        else
        {
            Main.EndlessModeManager.AddDamageToDisplay(physicalStrength + magicalStrength);
        }

        // Defeat runs at most once for this hit, and only when this hit took health to zero.
        if (currentHealth <= 0)
        {
            Defeat();
        }
    }

    /// <summary>
    /// Stuns stack. Each one cancels one hit slot, or one whole non-Attack special action, in the
    /// next enemy turn.
    /// </summary>
    public void Stun()
    {
        stuns += 1;
        Main.AudioManager.PlayEvent(Main.AudioManager.stun, this);
        stunParticles.Play();
    }

    void EndStun()
    {
        stuns = 0;
        stunParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    /// <summary>
    /// Plays a short side-to-side jiggle to show a stun breaking, and uses up one stun. The tweens
    /// run on unscaled time (SetUpdate(true)). The last step moves to local x 0 absolutely, so the
    /// sprite ends centred whatever the relative steps left behind.
    /// </summary>
    IEnumerator BreakStunAnimation()
    {
        float jiggleTime = 0.1f;
        float jiggleDistance = 0.5f;
        // Kills every tween on animationParent first, so a punch or scale tween already running
        // cannot fight the jiggle.
        DOTween.Kill(animationParent);
        DOTween.Sequence().Append(animationParent.DOLocalMoveX(jiggleDistance * 0.5f, jiggleTime * 0.5f).SetRelative().SetEase(Ease.OutCirc).SetUpdate(true)).Append(animationParent.DOLocalMoveX(-jiggleDistance, jiggleTime).SetRelative().SetEase(Ease.InOutCirc).SetUpdate(true)).Append(animationParent.DOLocalMoveX(jiggleDistance * 0.5f, jiggleTime * 0.5f).SetRelative().SetEase(Ease.InCirc).SetUpdate(true)).Append(animationParent.DOLocalMoveX(0, jiggleTime * 0.5f).SetEase(Ease.OutCirc).SetUpdate(true)).SetUpdate(true);

        Main.AudioManager.PlayEvent(Main.AudioManager.encounterBreakStun, this);

        stuns -= 1;
        if (stuns <= 0)
        {
            EndStun();
        }

        // The caller waits for this pause, because it starts this coroutine with yield return.
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Adds poison and starts particles if the unclamped sum is positive, then clamps to
    /// 0..maxPoisonSum. Negative input can lower the sum, but the particles are left running.
    /// </summary>
    public void AddPoison(float poison)
    {
        poisonSum += poison;
        if (poisonSum > 0)
        {
            poisonParticles.Play();
        }
        poisonSum = Mathf.Clamp(poisonSum, 0, Main.BalancingConfig.maxPoisonSum);
        Main.EncounterManager.UpdatePoisonDisplay();
    }

    public void HealPoisonComplete()
    {
        poisonSum = 0;
        poisonParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        Main.EncounterManager.UpdatePoisonDisplay();
    }

    /// <summary>
    /// Replaces the poison amount and turns the particles on or off based on the value before
    /// clamping. PoisonCoroutine uses it to apply decay.
    /// </summary>
    public void SetPoison(float poison)
    {
        poisonSum = poison;
        if (poisonSum > 0)
        {
            poisonParticles.Play();
        }
        else
        {
            poisonParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
        poisonSum = Mathf.Clamp(poisonSum, 0, Main.BalancingConfig.maxPoisonSum);
        Main.EncounterManager.UpdatePoisonDisplay();
    }

    /// <summary>
    /// One poison tick, run only when poison is positive. It shows the amount, deals it as silent
    /// magical damage through Hit, and then decays it. Because this goes through Hit, poison
    /// ignores the shield but is still increased by magical boosts and multipliers, and it can
    /// defeat the encounter.
    /// </summary>
    public IEnumerator PoisonCoroutine()
    {
        if (poisonSum > 0)
        {
            // Start Poison animation.
            yield return new WaitForSeconds(.4f);

            string poisonMessage = messageEncounterPoisoned.GetLocalizedString();
            // The localized message must contain the {value} token to show the amount. The float
            // is inserted in its default string form.
            poisonMessage = poisonMessage.Replace("{value}", poisonSum.ToString());
            Main.UIFeedbackManager.PrintMessageToDisplay(poisonMessage, 70f, 0.5f);

            // particles and icon here
            SpawnPoisonIcon();
            Main.EncounterManager.FlashPoisonDisplay();

            yield return new WaitForSeconds(.4f);

            Hit(0, poisonSum, true);

            yield return new WaitForSeconds(1f);
            Main.UIFeedbackManager.ClearMessageDisplay();

            // Decay logic
            SetPoison(poisonSum * Mathf.Clamp01(1f - Main.BalancingConfig.poisonDecayPerTurn));
        }
    }
    public void SpawnPoisonIcon()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.poison, this);
        var poisonVisual = UnityEngine.Object.Instantiate(Main.EncounterManager.actionVisualizerPrefab, Main.EncounterSceneCentrePosition + (Vector3.down * 0.2f), Quaternion.identity);
        poisonVisual.Animate(ActionVisualizer.ActionType.Poison, false, 0.6f, true);

    }

    /// <summary>
    /// Adds shield and sets fullShield to the new shield or 100, whichever is larger, so the bar's
    /// maximum never drops below 100. Example: 30 shield plus 50 gives current 80 and maximum 100.
    /// A shield of 150 raises the maximum to 150, which fills the bar.
    /// </summary>
    public void AddShield(float amount)
    {
        float shieldStart = currentShield;
        currentShield += amount;
        fullShield = Mathf.Max(currentShield, 100);
        AnimateBar(Main.EncounterManager.bossShieldBarFill, Main.EncounterManager.bossShieldBarDelayedFill, Main.EncounterManager.ShieldFullSizeY, shieldStart, currentShield, Mathf.Max(currentShield, 100), ref shieldTween, ref shieldDelayedTween);
        UpdateTextDisplays();
    }

    /// <summary>
    /// Heals up to fullHealth and animates from the old value. A negative amount lowers health
    /// without any lower bound here.
    /// </summary>
    public void AddHealth(float amount)
    {
        float healthStart = currentHealth;

        currentHealth += amount;
        if (currentHealth > fullHealth)
        {
            currentHealth = fullHealth;
        }

        AnimateBar(Main.EncounterManager.bossHealthBarFill, Main.EncounterManager.bossHealthBarDelayedFill, Main.EncounterManager.HealthFullSizeY,healthStart, currentHealth, fullHealth, ref healthTween, ref healthDelayedTween);
        UpdateTextDisplays();
    }

    /// <summary>
    /// Animates a bar pair toward a new value. On a rise, the delayed bar jumps to the end in the
    /// positive colour and the fill grows toward it. On a drop, the fill jumps down and the delayed
    /// bar shrinks after it in the negative colour. A maximum of 0 gives empty bars, and values
    /// outside 0..max are clamped to the bar size.
    /// </summary>
    void AnimateBar(SpriteRenderer fill, SpriteRenderer delayed, float fullSizeY, float from, float to, float maxValue, ref Tween fillTween, ref Tween delayedTween)
    {
        float startY = maxValue == 0 ? 0 : Mathf.Clamp01(from / maxValue) * fullSizeY;
        float endY = maxValue == 0 ? 0 : Mathf.Clamp01(to / maxValue) * fullSizeY;

        // Both old tweens are killed first, so a running tween cannot overwrite the sizes set just
        // below.
        KillTween(ref fillTween);
        KillTween(ref delayedTween);

        if (to > from)
        {
            delayed.color = Main.EncounterManager.DelayedFillPositive;
            SetFillSize(delayed, endY);
            SetFillSize(fill, startY);
            fillTween = TweenFillSize(fill, endY);
        }
        else
        {
            SetFillSize(fill, endY);
            delayed.color = Main.EncounterManager.DelayedFillNegative;
            SetFillSize(delayed, startY);
            delayedTween = TweenFillSize(delayed, endY);
        }
    }

    /// <summary>
    /// Tweens only the sprite height, reading the live size each step. It starts after tweenDelay,
    /// so the jump on the other bar is visible first.
    /// </summary>
    Tween TweenFillSize(SpriteRenderer target, float toY)
    {
        var t = DOTween.To(() => target.size.y, (y) => SetFillSize(target, y), toY, tweenDuration)
            .SetEase(tweenEase);

        return t.SetDelay(tweenDelay);
    }

    void SetFillSize(SpriteRenderer sprite, float y)
    {
        sprite.size = new Vector2(sprite.size.x, y);
    }

    /// <summary>
    /// Sets both bars and their delayed fills to the current values with no animation. It is used
    /// when a fight starts.
    /// </summary>
    void UpdateAllBarsImmediate()
    {
        SetFillSize(Main.EncounterManager.bossHealthBarFill, (fullHealth != 0 ? currentHealth / fullHealth : 0) * Main.EncounterManager.HealthFullSizeY);
        SetFillSize(Main.EncounterManager.bossHealthBarDelayedFill, Main.EncounterManager.bossHealthBarFill.size.y);

        SetFillSize(Main.EncounterManager.bossShieldBarFill, (fullShield != 0 ? currentShield / fullShield : 0) * Main.EncounterManager.ShieldFullSizeY);
        SetFillSize(Main.EncounterManager.bossShieldBarDelayedFill, Main.EncounterManager.bossShieldBarFill.size.y);

        UpdateTextDisplays();
    }

    /// <summary>
    /// Rounds up so any remaining fraction still shows at least 1. Values of 1000 and above are
    /// shortened: 1499 shows 1.5K, 123456 shows 123K through integer division, and 2345678 shows
    /// 2.3M. Each higher threshold overwrites the text set by the one below it.
    /// </summary>
    void UpdateTextDisplays()
    {
        int roundedUpCurrentHealth = Mathf.CeilToInt(currentHealth);
        int roundedUpCurrentShield = Mathf.CeilToInt(currentShield);

        string displayTextHealth = roundedUpCurrentHealth.ToString();
        string displayTextShield = roundedUpCurrentShield.ToString();

        if (roundedUpCurrentHealth >= 1000)
        {
            displayTextHealth = (roundedUpCurrentHealth / 1000f).ToString("0.#") + "K";
        }
        if (roundedUpCurrentShield >= 1000)
        {
            displayTextShield = (roundedUpCurrentShield / 1000f).ToString("0.#") + "K";
        }

        if (roundedUpCurrentHealth >= 100000)
        {
            displayTextHealth = (roundedUpCurrentHealth / 1000).ToString("0") + "K";
        }
        if (roundedUpCurrentShield >= 100000)
        {
            displayTextShield = (roundedUpCurrentShield / 1000).ToString("0") + "K";
        }

        if (roundedUpCurrentHealth >= 1000000)
        {
            displayTextHealth = (roundedUpCurrentHealth / 1000000f).ToString("0.#") + "M";
        }
        if (roundedUpCurrentShield >= 1000000)
        {
            displayTextShield = (roundedUpCurrentShield / 1000000f).ToString("0.#") + "M";
        }

        Main.EncounterManager.bossHealthDisplay.text = displayTextHealth;
        Main.EncounterManager.bossShieldDisplay.text = displayTextShield;
    }

    /// <summary>
    /// Stops every coroutine on this object, including a running enemy turn and dialogue, before
    /// changing state and starting the defeat sequence.
    /// </summary>
    public void Defeat()
    {
        StopAllCoroutines();
        Main.GameManager.SwitchState(GameState.EncounterDefeat, gameObject);
        StartCoroutine(DefeatAnimation());
    }

    /// <summary>
    /// Defeat sequence. It handles music, unlocks, the death animation and fog fade, pays the coin
    /// reward plus any endless bonus and quick-kill bonus, restores the player's health and
    /// shields, and pays chips. It then moves to GameWon for a final boss or UpgradeShop otherwise,
    /// and destroys the object.
    /// </summary>
    IEnumerator DefeatAnimation()
    {
        EndStun();
        if (!isFinalBoss)
        {
            Main.AudioManager.PlayShopMusic();
        }
        else
        {
            Main.AudioManager.RestartMusic();
        }
        if (unlocksArenaMode)
        {
            Main.EndlessModeManager.UnlockArenaMode();
        }
        Main.AudioManager.PlayEvent(Main.AudioManager.enemyDefeat, this);

        ClearDialogue();

        // Set here, after ClearDialogue has started. Only coroutines started after
        // StopAllCoroutines see it, since the attack turn was already stopped in Defeat.
        defeated = true;

        Main.EncounterManager.DefeatCurrentEncounter();

        animationParent.DOScale(0, 0.3f).SetEase(Ease.InBack);


        var defeatedFXPos = animationParent.position + UtilityBasic.RotatedUp * 0.5f + UtilityBasic.RotatedForward * -0.5f;
        Main.UIFeedbackManager.EmitImpactSmokeParticlesSmall(defeatedFXPos, 4, 1f);
        Main.UIFeedbackManager.EmitImpactSmokeParticlesMedium(defeatedFXPos, 4, 1f);
        Main.UIFeedbackManager.EmitImpactSmokeParticlesLarge(defeatedFXPos, 4, 1f);
        Main.UIFeedbackManager.EmitCloudParticlesEncounterHealth();
        Main.UIFeedbackManager.EmitCloudParticlesWheels();
        Main.UIFeedbackManager.EmitImpactFireParticlesA(defeatedFXPos + UtilityBasic.RotatedForward * -0.2f, 4, 1f);

        Main.UIFeedbackManager.BumpLightStrength(0.5f, 1f);


        foreach (var mat in bossFogMaterials)
        {
            mat.DOFloat(0, "_BaseOpacity", 1f);
        }
       
        yield return new WaitForSeconds(0.5f);

        var coinsForDefeat = rewardAmount;
        if (Main.IsEndlessMode)
        {
            // The endless bonus applies only while the current index is inside
            // addCoinsEndlessMode. Later encounters get no bonus.
            if (Main.EncounterManager.CurrentEncounterIndex < Main.BalancingConfig.addCoinsEndlessMode.Length)
            {
                coinsForDefeat += Main.BalancingConfig.addCoinsEndlessMode[Main.EncounterManager.CurrentEncounterIndex];
            }
        }
        Main.UIFeedbackManager.SpawnCoins(coinsForDefeat, true);

        // Quick kills are counted in turns: quickKillRewards[attacksExecuted] pays for defeating
        // the encounter after that many completed enemy turns. A turn count past the array end
        // pays nothing.
        var quickKillReward = 0;
        if (attacksExecuted < Main.BalancingConfig.quickKillRewards.Length)
        {
            quickKillReward = Main.BalancingConfig.quickKillRewards[attacksExecuted];
        }

        if (quickKillReward > 0)
        {
            yield return new WaitForSeconds(0.3f);

            if (quickKillReward > 0)
            {
                Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.ScreenCenterPosition + Vector3.left * 4f, Main.LocalizationManager.quickKillMessage.GetLocalizedString().Replace("{value}", $"+{quickKillReward}$"), 2f, 100, 0f);
                Main.UIFeedbackManager.SpawnCoins(quickKillReward, true);
            }
        }

        Main.HealthManager.HealFully();
        Main.HealthManager.ResetShields();

        yield return new WaitForSeconds(0.7f);

        // The chip count is the per-encounter score times chipsPerScore, rounded up.
        Main.UIFeedbackManager.SpawnChips(Mathf.CeilToInt(Main.BalancingConfig.scorePerDefeatedEncounter * Main.BalancingConfig.chipsPerScore));

        yield return new WaitForSeconds(1.2f);

        if (isFinalBoss)
        {
            Main.GameManager.SwitchState(GameState.GameWon, gameObject);
        }
        else
        {
            Main.GameManager.SwitchState(GameState.UpgradeShop, gameObject);
        }

        // Destroyed only after the state switch, so the state change runs while this encounter
        // object still exists.
        Destroy(gameObject);
    }

    /// <summary>
    /// Shows the next localized line, replacing any typing or clearing still running. After the
    /// last line nothing happens, and the lines do not restart until Initialize resets the index.
    /// </summary>
    void PrintNextDialogueLine()
    {
        if (currentDialogueLine < dialogueLines.Count)
        {
            if (dialogueLineCoroutine != null)
            {
                StopCoroutine(dialogueLineCoroutine);
            }
            var localizedString = dialogueLines[currentDialogueLine].GetLocalizedString();
            dialogueLineCoroutine = StartCoroutine(TypeText(Main.UIFeedbackManager.DialogueDisplay, localizedString, 60f));
            currentDialogueLine += 1;
        }
    }

    /// <summary>
    /// Starts erasing the current text, replacing any dialogue coroutine already running. Keeping a
    /// single handle means typing and erasing never overlap.
    /// </summary>
    public void ClearDialogue()
    {
        if (dialogueLineCoroutine != null)
        {
            StopCoroutine(dialogueLineCoroutine);
        }
        dialogueLineCoroutine = StartCoroutine(ClearDialogueText(Main.UIFeedbackManager.DialogueDisplay));
    }

    /// <summary>
    /// Erases the text at 80 characters per second by shrinking maxVisibleCharacters. For example,
    /// 40 characters take about half a second. It resets the dialogue timer every frame so no new
    /// line starts mid-erase. Empty text ends at once.
    /// </summary>
    public IEnumerator ClearDialogueText(TextMeshProUGUI targetDisplay)
    {
        // Ensure updated mesh info
        targetDisplay.ForceMeshUpdate();
        int totalChars = targetDisplay.textInfo.characterCount;
        float visibleChars = totalChars;

        targetDisplay.maxVisibleCharacters = totalChars;

        while (targetDisplay.maxVisibleCharacters > 0)
        {
            dialogueLineTimer = 0;
            visibleChars -= 80f * Time.deltaTime;
            targetDisplay.maxVisibleCharacters = Mathf.Max(Mathf.FloorToInt(visibleChars), 0);
            yield return null;
        }

        targetDisplay.maxVisibleCharacters = 0;
        targetDisplay.ForceMeshUpdate();
    }

    /// <summary>
    /// Reveals the text at lettersPerSecond using the visible-character count, so TMP tags are not
    /// shown one by one. It then holds for dialogueLinesDuration and starts erasing. The timer is
    /// reset during typing but not during the hold.
    /// </summary>
    public IEnumerator TypeText(TextMeshProUGUI targetDisplay, string fullText, float lettersPerSecond)
    {
        // Set the full text (TMP will parse TMP sprite tags)
        targetDisplay.text = fullText;

        // Ensure updated mesh info
        targetDisplay.ForceMeshUpdate();
        int totalChars = targetDisplay.textInfo.characterCount;
        float visibleChars = 0;

        targetDisplay.maxVisibleCharacters = 0;

        while (targetDisplay.maxVisibleCharacters < totalChars)
        {
            dialogueLineTimer = 0;
            visibleChars += lettersPerSecond * Time.deltaTime;
            targetDisplay.maxVisibleCharacters = Mathf.Min(totalChars, Mathf.FloorToInt(visibleChars));
            yield return null;
        }

        targetDisplay.maxVisibleCharacters = totalChars; // Make sure it's fully visible

        yield return new WaitForSeconds(dialogueLinesDuration);

        ClearDialogue();
    }

    /// <summary>
    /// Kills the tween only if it is still active, and always clears the reference.
    /// </summary>
    void KillTween(ref Tween tween)
    {
        if (tween?.IsActive() == true)
        {
            tween.Kill();
        }
        tween = null;
    }
    /// <summary>
    /// On a game reset the encounter manager is told first and the encounter is then destroyed, so
    /// no old enemy survives into a new run.
    /// </summary>
    void HandleGameResetEnter()
    {
        // Destroy encounter.
        Main.EncounterManager.ResetEncounter();
        Destroy(gameObject);
    }

    /// <summary>
    /// Stops the running enemy turn, poison or dialogue coroutines when the game is over, but
    /// leaves the object in place.
    /// </summary>
    public void HandleGameOverEnter()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Resets the per-turn hit count when a new enemy attack phase starts, so AttackSpeedModifier
    /// begins each turn at full length (factor 1).
    /// </summary>
    void HandleEncounterAttackEnter()
    {
        attacksExecutedThisTurn = 0;
    }
}
