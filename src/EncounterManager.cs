/*
 * Drives the enemy side of a run. It holds the queue of encounter prefabs for the current level
 * and spawns them one at a time. It also animates the boss health bar, the next-action display,
 * the poison counter and the title cards with DOTween. It reacts to GameManager state events
 * subscribed in OnEnable: a new-encounter state spawns and introduces the next queued encounter
 * and then switches to SetupSlots, spinning shows the encounter's next action, and defeat and
 * reset hide and clear the UI. The queue is filled either by LoadNewLevelEncounters or, after
 * loading a save, by ApplyLoadedGameSession, which maps stored indices back to prefabs through a
 * flattened list of every encounter built at enable time.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EncounterManager : MonoBehaviour
{
    [SerializeField] public RectTransform bossHealthBarParent;
    [SerializeField] public ParticleSystem aggrParticles;
    [SerializeField] private Transform encounterSpawnPositionAnchor;
    [SerializeField] public Transform attackFXPositionAnchorHearts;
    [SerializeField] public Transform attackFXPositionAnchorShields;
    [SerializeField] public SpriteRenderer bossHealthBarFill;
    [SerializeField] public SpriteRenderer bossHealthBarDelayedFill;
    [SerializeField] public SpriteRenderer bossHealthBarBackground;
    [SerializeField] public TextMeshProUGUI bossHealthDisplay;
    [SerializeField] public SpriteRenderer bossShieldBarFill;
    [SerializeField] public SpriteRenderer bossShieldBarDelayedFill;
    [SerializeField] public SpriteRenderer bossShieldBarBackground;
    [SerializeField] public SpriteRenderer bossShieldIcon;
    [SerializeField] public TextMeshProUGUI bossShieldDisplay;
    [SerializeField] public Transform encounterAttackDisplayParent;
    [SerializeField] public Transform attackDisplayShowHideParent;
    [SerializeField] public Transform encounterAttackDisplayScalePunchParent;
    [SerializeField] public GameObject encounterAttackDisplayParentAttack;
    [SerializeField] public GameObject encounterAttackDisplayParentShield;
    [SerializeField] public GameObject encounterAttackDisplayParentHeal;
    [SerializeField] public GameObject encounterAttackDisplayParentCoin;
    [SerializeField] public GameObject encounterAttackDisplayParentSteal;
    [SerializeField] public GameObject encounterAttackDisplayParentCurse;
    [SerializeField] public TextMeshProUGUI encounterAttackDisplayPhysicalStrength;
    [SerializeField] public TMP_FontAsset attacksFont;
    [SerializeField] public TextMeshProUGUI encounterAttackDisplayMagicalStrength;
    [SerializeField] public TextMeshProUGUI encounterAttackDisplayShield;
    [SerializeField] public TextMeshProUGUI encounterAttackDisplayHeal;
    [SerializeField] public TextMeshProUGUI encounterAttackDisplayCoin;
    [SerializeField] public TextMeshProUGUI encounterAttackDisplaySteal;
    [SerializeField] public Transform poisonDisplayParent;
    [SerializeField] public TextMeshProUGUI poisonDisplay;
    [SerializeField] public TextMeshProUGUI encounterNameDisplay;
    
    public ActionVisualizer actionVisualizerPrefab;
    public TitleCard newEncounterTitleCard;
    
    // PROPERTIES --------------------------------------------------------------------------------------
    public Transform EncounterSpawnPositionAnchor => encounterSpawnPositionAnchor;
    
    /// <summary>
    /// Returns null both when no encounter has been spawned and when the spawned one reports
    /// Defeated, so callers using this property with ?. ignore a defeated encounter that the field
    /// still references.
    /// </summary>
    public Encounter CurrentEncounter
    {
        get
        {
            return currentEncounter != null
                ? currentEncounter.Defeated ? null : currentEncounter
                : null;
        }
    }

    // FIELDS --------------------------------------------------------------------------------------
    
    [SerializeField] private Color delayedFillPositive;
    [SerializeField] private Color delayedFillNegative;

    /// <summary>
    /// Every encounter of every regular level followed by the endless-mode encounters, in config
    /// order; an encounter's position here is stored in its indexInGlobalList and is what save data
    /// refers to.
    /// </summary>
    private List<Encounter> allEncounters = new List<Encounter>();
    /// <summary>
    /// Encounters still to be spawned in the current level; SpawnEncounter dequeues from the front,
    /// and an empty queue means the level is finished.
    /// </summary>
    private Queue<Encounter> currentEncountersQueue = new Queue<Encounter>();

    /// <summary>
    /// Full heights of the health and shield bar backgrounds, read once in OnEnable and exposed
    /// through HealthFullSizeY and ShieldFullSizeY.
    /// </summary>
    private float healthFullSizeY;
    private float shieldFullSizeY;
    
    /// <summary>
    /// Stays set after the encounter is defeated until ResetEncounter clears it; CurrentEncounter
    /// filters out the defeated case.
    /// </summary>
    private Encounter currentEncounter;
    /// <summary>
    /// Counts encounters spawned since the index was last reset or loaded: SpawnEncounter passes it
    /// to Initialize and then increments it.
    /// </summary>
    [SerializeField] private int currentEncounterIndex;
    /// <summary>
    /// Position in allEncounters of the most recently spawned encounter.
    /// </summary>
    [SerializeField] private int currentEncounterIndexGlobal;

    [Header("Debug")] [SerializeField] public bool debugPrints;
    [SerializeField] public bool debugOverrideSpecialActions;
    [SerializeField] public Encounter.SpecialAction[] debugSpecialActions;

    // INTERNAL PROPERTIES --------------------------------------------------------------------------------------
    public Color DelayedFillPositive => delayedFillPositive;
    public Color DelayedFillNegative => delayedFillNegative;
    public float HealthFullSizeY => healthFullSizeY;
    public float ShieldFullSizeY => shieldFullSizeY;

    public int CurrentEncounterIndex
    {
        get => currentEncounterIndex;
        set => currentEncounterIndex = value;
    }
    
    public int CurrentEncounterIndexGlobal => currentEncounterIndexGlobal;

    public bool EncountersLeftInLevel => currentEncountersQueue.Count > 0;

    public Queue<Encounter> CurrentEncountersQueue => currentEncountersQueue;
    public int EncountersDefeatedThisRun => encounters_defeated_this_run;

    // ENCOUNTER UI MOVEMENT
    Vector3 encounterHealthBarPosVisible;
    Vector3 encounterHealthBarPosHidden;

    // ATTACK AND POISON DISPLAYS MOVEMENT
    private Vector3 attackDisplayOriginalPos;
    
    // Moving hiding parent for attack display
    private Vector3 attackDisplayShowHideParentPosHidden;
    private Vector3 attackDisplayShowHideParentPosVisible;

    private Vector3 poisonDisplayVisiblePos;
    private Vector3 poisonDisplayHiddenPos;
    
    /// <summary>
    /// Colours the attack texts and the poison text return to after blinking or flashing.
    /// </summary>
    private Color attackDisplaysOriginalTextColor;
    private Color poisonDisplayOriginalTextColor;
    
    //UI COMPONENTS
    
    private TitleCard cheatTitleCard;
    private TitleCard encounterTitleCard;

    // PRIVATE VARIABLES --------------------------------------------------------------------------------------
    private bool attackDisplayVisible;
    /// <summary>
    /// Record whether the attack and poison displays were last told to show; the Show and Hide
    /// methods check them so a repeated call does not restart the slide tween. They start false,
    /// matching the hidden positions OnEnable snaps both displays to.
    /// </summary>
    private bool poisonDisplayVisible;
    /// <summary>
    /// Defeats counted across the run; set to 0 on game reset and restored from the save in
    /// ApplyLoadedGameSession.
    /// </summary>
    int encounters_defeated_this_run;

    /// <summary>
    /// Takes the layout as authored in the scene as the visible positions before anything is moved,
    /// then derives hidden positions as fixed offsets below them, so it has to run before any show
    /// or hide call.
    /// </summary>
    private void OnEnable()
    {
        // Full bar heights are taken from the background sprites' current size.
        healthFullSizeY = Main.EncounterManager.bossHealthBarBackground.size.y;
        shieldFullSizeY = Main.EncounterManager.bossShieldBarBackground.size.y;
 
        // The parent is activated so its tweens are seen; HideEncounterHealthBar below then moves
        // and shrinks it out of view.
        bossHealthBarParent.gameObject.SetActive (true);
        
        encounterHealthBarPosVisible = bossHealthBarParent.position;
        // The hidden health bar position is one world unit below the visible one.
        encounterHealthBarPosHidden = encounterHealthBarPosVisible + Vector3.down * 1f;
        
        attackDisplayOriginalPos = encounterAttackDisplayParent.localPosition;
        poisonDisplayVisiblePos = poisonDisplayParent.localPosition;
        // The poison display hides 0.7 local units below, and the attack display 70 local units
        // below, their authored positions; both are snapped there at once rather than tweened.
        poisonDisplayHiddenPos = poisonDisplayVisiblePos + Vector3.down * 0.7f;

        poisonDisplayParent.localPosition = poisonDisplayHiddenPos;
        
        attackDisplayShowHideParentPosVisible = attackDisplayShowHideParent.localPosition;
        attackDisplayShowHideParentPosHidden = attackDisplayShowHideParentPosVisible + Vector3.down * 70f;

        attackDisplayShowHideParent.localPosition = attackDisplayShowHideParentPosHidden;
        
        // Only the physical strength text's colour is sampled; all six attack texts are restored
        // to this same colour after blinking.
        attackDisplaysOriginalTextColor = encounterAttackDisplayPhysicalStrength.color;
        poisonDisplayOriginalTextColor = poisonDisplay.color;
        
        foreach (Level level in Main.BalancingConfig.Levels)
        {
            // Each encounter gets its index in the flattened list; for example, with levels of 3
            // and 4 encounters, the second level's first encounter gets 3.
            foreach (Encounter encounter in level.encounters)
            {
                allEncounters.Add(encounter);
                encounter.indexInGlobalList = allEncounters.Count - 1;
            }
        }

        // Endless-mode encounters are appended after all regular levels, so their global indices
        // follow the last regular one.
        foreach (Encounter encounter in Main.BalancingConfig.EndlessModeLevel.encounters)
        {
            allEncounters.Add(encounter);
            encounter.indexInGlobalList = allEncounters.Count - 1;
        }
        
        // Starts the health bar hidden; ShowEncounterHealthBar in NewEncounterCoroutine brings it
        // back.
        HideEncounterHealthBar();

        // Subscriptions are skipped when no GameManager exists; OnDisable removes the same set of
        // handlers under the same check.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameExit += HandleGameResetExit;
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
            Main.GameManager.OnNewEncounterEnter += HandleNewEncounterEnter;
            Main.GameManager.OnEncounterAttackEnter += HandleEncounterAttackEnter;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
            Main.GameManager.OnUpgradeShopEnter += HandleUpgradeShopEnter;
            Main.GameManager.OnEncounterDefeatEnter += HandleEncounterDefeatEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameExit -= HandleGameResetExit;
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
            Main.GameManager.OnNewEncounterEnter -= HandleNewEncounterEnter;
            Main.GameManager.OnEncounterAttackEnter -= HandleEncounterAttackEnter;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
            Main.GameManager.OnUpgradeShopEnter -= HandleUpgradeShopEnter;
            Main.GameManager.OnEncounterDefeatEnter -= HandleEncounterDefeatEnter;
        }
    }

    private void Update()
    {
        // Uses the raw field rather than CurrentEncounter, so the shield text also stays visible
        // for a defeated encounter with shield above zero until ResetEncounter clears the field.
        bool show_boss_shield = currentEncounter && currentEncounter.CurrentShield > 0;
        bossShieldDisplay.gameObject.SetActive(show_boss_shield);
    }

    /// <summary>
    /// Restores the run counters and rebuilds the queue from a save, replacing whatever
    /// LoadNewLevelEncounters queued. Queue entries are indices into allEncounters, so OnEnable
    /// must have built that list first. Each index in currentEncounterQueue must be within its
    /// range, since only the in-progress encounter's index is range-checked.
    /// </summary>
    public void ApplyLoadedGameSession(GameSession loadedSession)
    {
        encounters_defeated_this_run = loadedSession.encountersDefeatedThisRun;
        
        
        // When loading during an encounter, we need to remove 1 from the current index to simulate the encounter we were in. We do not want to do this during an upgrade shop because we move to the next encounter after that.
        if (loadedSession.wasUpgradeShop == 0)
        {
            // Example: a saved index of 3 mid-encounter becomes 2; the in-progress encounter is
            // queued first below, and SpawnEncounter initializes it with 2 and increments back to
            // 3.
            currentEncounterIndex = loadedSession.currentEncounterIndex - 1;
        }
        else
        {
            // After an upgrade shop the saved index already points at the next encounter, and no
            // in-progress encounter is queued.
            currentEncounterIndex = loadedSession.currentEncounterIndex;
        }
        
        currentEncountersQueue = new Queue<Encounter>();

        // The encounter in progress goes to the front so the next SpawnEncounter recreates it; an
        // out-of-range global index skips it.
        if (loadedSession.wasUpgradeShop == 0 && loadedSession.currentEncounterIndexGlobal >= 0 && loadedSession.currentEncounterIndexGlobal < allEncounters.Count)
        {
            currentEncountersQueue.Enqueue(allEncounters[loadedSession.currentEncounterIndexGlobal]);
        }
        foreach (int i in loadedSession.currentEncounterQueue)
        {
            currentEncountersQueue.Enqueue(allEncounters[i]);
        }
    }

    private void HandleEncounterDefeatEnter()
    {
        ClearEncounterNameDisplay();
    }

    private void HandleSpinningEnter()
    {
        if(currentEncounter) // This goes off after death when the run is restarted for debugging
        {
            // GetNextAction is called each time spinning begins, and its result drives every
            // number and icon in the attack display.
            Encounter.SpecialAction nextAction = currentEncounter.GetNextAction();
            UpdateAttackDisplay(nextAction);
        }
    }
    
    private void HandleGameResetEnter()
    {
        // Stops a running NewEncounterCoroutine, so a reset during the title card waits never
        // reaches the switch to SetupSlots.
        StopAllCoroutines();

        // Destroying the card here covers a reset during the coroutine's waits, before AnimateOut
        // has been called.
        if (encounterTitleCard)
        {
            Destroy(encounterTitleCard.gameObject);
            encounterTitleCard = null;
        }
        
        ClearEncounterNameDisplay();
    }
    
    private void HandleGameResetExit()
    {
        // Hides all encounter UI and zeroes the counters when the reset state is left; the queue
        // itself is left as it is.
        HideEncounterHealthBar();
        HidePoisonDisplay();
        HideAttackDisplay();

        encounters_defeated_this_run = 0;
        currentEncounterIndex = 0;
    }

    private void HandleNewEncounterEnter()
    {
        // The coroutine dequeues and spawns at once, then waits; the poison text is cleared in the
        // same frame.
        StartCoroutine(NewEncounterCoroutine());
        ClearPoisonDisplay();
    }
    
    private void HandleEncounterAttackEnter()
    {
        // The null-conditional makes this do nothing when there is no encounter or it is already
        // defeated.
        CurrentEncounter?.AttackPlayer();
    }
    
    private void HandleUpgradeShopEnter()
    {
        HidePoisonDisplay();
    }
    
    /// <summary>
    /// Spawns and introduces the next queued encounter, then hands control to SetupSlots after
    /// about 1.9 s (1.5 s of card display plus 0.4 s of out animation). SpawnEncounter must come
    /// first because the title card, the analysis report and the name display all read
    /// currentEncounter.
    /// </summary>
    private IEnumerator NewEncounterCoroutine()
    {
        Main.LidManager.CloseAllWheelLids();
        
        SpawnEncounter();
        // Reset encounter visual
        ShowEncounterHealthBar();
        ClearAttackDisplay();
        
        encounterTitleCard = Instantiate(newEncounterTitleCard, Main.EncounterSceneCentrePosition + Vector3.up * 0.7f, Quaternion.identity);
        
        // A level with overwriteColors uses its own title card colours; otherwise the current
        // colour scheme's colours are used.
        Color graphicsColor = Main.LevelManager.currentLevel.overwriteColors ? Main.LevelManager.currentLevel.colorGraphics : Main.ColorSchemeManager.TitleCardColorCurrentGraphics;
        Color textColor = Main.LevelManager.currentLevel.overwriteColors ? Main.LevelManager.currentLevel.colorText : Main.ColorSchemeManager.TitleCardColorCurrentText;
        encounterTitleCard.Animate("", currentEncounter.displayNameLocalized.GetLocalizedString(), graphicsColor, textColor);
    
        Main.UIFeedbackManager.EmitDustBurstParticles();
        
        // When coming back from upgrade shop, currentEncounterIndex is already updated, so no -1 needed
        int highestEncounterToday = currentEncounterIndex;
        // Read after SpawnEncounter incremented the index, so 2 means at least two encounters have
        // been spawned since the index was last set; from then on power-ups become buyable and the
        // tutorial progress is saved.
        if (highestEncounterToday >= 2)
        {
            Main.SaveGameManager.TutorialProgress.canBuyPowerUps = true;
            Main.SaveGameManager.SaveTutorialProgress();
        }
     
        // Each spawn adds one report, named with the non-localized display name.
        Main.AnalysisManager.CurrentRunAnalysis.encounterReports.Add(new RunAnalysis.EncounterReport{name = currentEncounter.displayName});
        Main.AnalysisManager.CurrentRunAnalysis.lastEncounter = currentEncounter.displayName;
        
        yield return new WaitForSeconds(1.5f);
        encounterTitleCard.AnimateOut();
        yield return new WaitForSeconds(0.4f);
        
        // Checked again after the waits, since the field can be cleared in the meantime, for
        // example by ResetEncounter.
        if (currentEncounter)
        {
            DisplayEncounterName(currentEncounter.displayNameLocalized.GetLocalizedString());
        }
        
        Main.GameManager.SwitchState(GameState.SetupSlots, gameObject, false);
    }

    private void DisplayEncounterName(string name)
    {
        encounterNameDisplay.SetText(name);
    }

    private void ClearEncounterNameDisplay()
    {
        encounterNameDisplay.SetText("");
    }
    /// <summary>
    /// Toggles a title card for the current encounter: if one is held it is animated out, otherwise
    /// a new one is created. The held card is only replaced once the field compares equal to null,
    /// which for a Unity object also holds after it has been destroyed.
    /// </summary>
    public void CheatShowEncounterTitleCard()
    {
        if (cheatTitleCard != null)
        {
            cheatTitleCard.AnimateOut();
        }
        else
        {
            if (currentEncounter != null)
            {
                cheatTitleCard = Instantiate(newEncounterTitleCard, Main.EncounterSceneCentrePosition + Vector3.up * 0.7f, Quaternion.identity);
                // Unlike the normal intro, this always uses the colour scheme's colours and
                // ignores the level's overwriteColors.
                cheatTitleCard.Animate("", currentEncounter.displayNameLocalized.GetLocalizedString(), Main.ColorSchemeManager.TitleCardColorCurrentGraphics, Main.ColorSchemeManager.TitleCardColorCurrentText);
                
                Main.UIFeedbackManager.EmitDustBurstParticles();
            }
        }
    }

    /// <summary>
    /// Requires a non-empty queue, since Queue.Dequeue throws InvalidOperationException when empty.
    /// The prefab is instantiated at an offset of (10, 0, 20) from the anchor and keeps the
    /// prefab's own rotation.
    /// </summary>
    public void SpawnEncounter()
    {
        Main.UIFeedbackManager.ClearMessageDisplay();
        
        Encounter nextEncounterPrefab = currentEncountersQueue.Dequeue();
        
        currentEncounter = Instantiate(nextEncounterPrefab, EncounterSpawnPositionAnchor.position + new Vector3(10f, 0f, 20f), nextEncounterPrefab.transform.rotation);
        // Initialize receives the index before the increment, so the first encounter after a reset
        // gets 0.
        currentEncounter.Initialize(currentEncounterIndex);
        
        currentEncounterIndex++;
        currentEncounterIndexGlobal = currentEncounter.indexInGlobalList;
    }

    /// <summary>
    /// Counts the defeat, awards score outside endless mode and clears the current encounter. When
    /// the queue is empty afterwards the level counts as complete, which unlocks its achievement
    /// and, outside endless mode, the next level.
    /// </summary>
    public void DefeatCurrentEncounter()
    {
        encounters_defeated_this_run++;
        Main.AnalysisManager.CurrentRunAnalysis.encountersDefeated++;
        
        if (!Main.IsEndlessMode)
        {
            Main.ScoreManager.AddScore(Main.BalancingConfig.scorePerDefeatedEncounter, "Encounter Defeat");
        }
        
        ResetEncounter();

        // Checks the unlock flag first so the achievement is requested only while it is still
        // locked, and skips it entirely when there is no SteamManager.
        if (Main.SteamManager != null && !Main.SteamManager.isFirstBloodUnlocked)
        {
            Main.SteamManager.UnlockFirstBlood();
        }

        if (currentEncountersQueue.Count == 0)
        {
            if (debugPrints) Debug.Log($"Level {Main.LevelManager.currentLevel.displayNameLocalized.GetLocalizedString()} complete!");
            Main.LevelManager.currentLevel.UnlockCorrespondingAchievement();
            if (!Main.IsEndlessMode) Main.LevelManager.UnlockNextLevel();
        }
    }

    public void DefeatEncounterCheat()
    {
        // Goes through the encounter's own Defeat, and only reaches an encounter that is not yet
        // defeated.
        CurrentEncounter?.Defeat();
    }

    public void ResetEncounter()
    {
        // Clearing the field hides the boss shield text on the next Update and makes
        // CurrentEncounter return null.
        HideEncounterHealthBar();

        currentEncounter = null;
        HideAttackDisplay();
    }

    public void CheatHealEncounter()
    {
        if (currentEncounter != null)
        {
            // Adds 100 health through AddHealth; does nothing without a spawned encounter.
            currentEncounter.AddHealth(100);
        }
    }

    public void ShowEncounterHealthBar()
    {
        // Killing tweens on the parent first stops a running hide from fighting the show. The move
        // ignores Time.timeScale through SetUpdate(true), while this scale tween does not.
        DOTween.Kill(bossHealthBarParent);
        bossHealthBarParent.DOScale(1f, 0.1f).SetEase(Ease.Linear);
        bossHealthBarParent.DOMove(encounterHealthBarPosVisible, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
    }
    
    public void HideEncounterHealthBar()
    {
        DOTween.Kill(bossHealthBarParent);
        bossHealthBarParent.DOMove(encounterHealthBarPosHidden, 0.3f).SetEase(Ease.InBack).SetUpdate(true);
        // The scale to zero starts after 0.2 s and lasts 0.2 s, so the bar shrinks during the last
        // part of the 0.3 s slide and finishes at 0.4 s.
        bossHealthBarParent.DOScale(0, 0.2f).SetEase(Ease.Linear).SetUpdate(true).SetDelay(0.2f);
    }

    /// <summary>
    /// Plays a 0.7 s sequence: a scale punch (0.2 s), a slide 550 local units right (0.2 s), then a
    /// slide back (0.3 s). The position is reset before starting and on both kill and completion,
    /// so an interrupted hit never leaves the display offset.
    /// </summary>
    public void AttackDisplayHitAnimation()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.attackDisplayAttackSlide, this);

        encounterAttackDisplayParent.localPosition = attackDisplayOriginalPos;
        DOTween.Kill(encounterAttackDisplayParent);

        DOTween.Sequence()
            .Append(encounterAttackDisplayParent.DOPunchScale(Vector3.one * 0.3f, 0.2f, 3, 0.3f))
            .Append(encounterAttackDisplayParent.DOLocalMoveX(attackDisplayOriginalPos.x + 550f, 0.2f).SetEase(Ease.InBack, 1.2f))
            .Append(encounterAttackDisplayParent.DOLocalMoveX(attackDisplayOriginalPos.x, 0.3f).SetEase(Ease.OutBack, 1.1f))
            .OnKill(() => encounterAttackDisplayParent.localPosition = attackDisplayOriginalPos)
            .OnComplete(() => encounterAttackDisplayParent.localPosition = attackDisplayOriginalPos);
    }

    /// <summary>
    /// Shows the attack display and blinks it twice at 0.3 s per blink. It then fills every text
    /// from the action and enables only the icon group matching the action type; a type not in the
    /// switch leaves every group hidden.
    /// </summary>
    private void UpdateAttackDisplay(Encounter.SpecialAction nextAction)
    {
        ShowAttackDisplay();
        BlinkAttackDisplayTexts(2, 0.3f);

        const string multiply_size_start = "<size=80%>";
        const string multiply_size_end = "</size>";
        
        string physical_text = nextAction.physicalAttacks > 0 ? Mathf.FloorToInt(nextAction.physicalStrength).ToString() : "0";
        // Example: 3 physical attacks at strength 12.7 give "<size=80%>3x </size>12", one attack
        // gives "12", and zero attacks give "0" whatever the strength; the multiplier prefix is
        // drawn at 80% size by TextMeshPro rich text.
        physical_text = (nextAction.physicalAttacks > 1 ? $"{multiply_size_start}{nextAction.physicalAttacks.ToString()}x {multiply_size_end}" : "") + physical_text;
        
        string magical_text = nextAction.magicalAttacks > 0 ? Mathf.FloorToInt(nextAction.magicalStrength).ToString() : "0";
        magical_text = (nextAction.magicalAttacks > 1 ? $"{multiply_size_start}{nextAction.magicalAttacks.ToString()}x {multiply_size_end}" : "") + magical_text;

        // Snaps the position back in case a hit animation is still running.
        encounterAttackDisplayParent.localPosition = attackDisplayOriginalPos;
        
        encounterAttackDisplayPhysicalStrength.SetText(physical_text);
        encounterAttackDisplayMagicalStrength.SetText(magical_text);
        // Heal and shield strengths are floored, so 4.9 shows as 4.
        encounterAttackDisplayHeal.SetText(Mathf.FloorToInt(nextAction.healStrength).ToString());
        encounterAttackDisplayShield.SetText(Mathf.FloorToInt(nextAction.shieldStrength).ToString());
        encounterAttackDisplayCoin.SetText(nextAction.spawnCoinsAmount.ToString());
        // The steal amount is always shown with a "-$" prefix.
        encounterAttackDisplaySteal.SetText("-$" + nextAction.stealCoinsAmount.ToString());

        // All groups are turned off first, so at most one is left on by the switch.
        encounterAttackDisplayParentAttack.SetActive(false);
        encounterAttackDisplayParentShield.SetActive(false);
        encounterAttackDisplayParentHeal.SetActive(false);
        encounterAttackDisplayParentCoin.SetActive(false);
        encounterAttackDisplayParentSteal.SetActive(false);
        encounterAttackDisplayParentCurse.SetActive(false);

        switch (nextAction.type)
        {
            case Encounter.SpecialAction.Type.Attack:
                encounterAttackDisplayParentAttack.SetActive(true);
                break;
            
            case Encounter.SpecialAction.Type.Shield:
                encounterAttackDisplayParentShield.SetActive(true);
                break;
            
            case Encounter.SpecialAction.Type.Heal:
                encounterAttackDisplayParentHeal.SetActive(true);
                break;
            
            case Encounter.SpecialAction.Type.SpawnCoins:
                encounterAttackDisplayParentCoin.SetActive(true);
                break;
            
            case Encounter.SpecialAction.Type.StealCoins:
                encounterAttackDisplayParentSteal.SetActive(true);
                break;
            
            case Encounter.SpecialAction.Type.CurseWheels:
                encounterAttackDisplayParentCurse.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Each blink fades a text to white and back in two halves of blinkDuration, so each text takes
    /// blinks times blinkDuration; the call from UpdateAttackDisplay takes 2 × 0.3 = 0.6 s.
    /// Existing tweens on each text are killed first so a new blink restarts from the start.
    /// </summary>
    public void BlinkAttackDisplayTexts(int blinks, float blinkDuration, bool punchScale = true)
    {
        if (punchScale)
        {
            DOTween.Kill(encounterAttackDisplayScalePunchParent);
            // Its OnKill resets the scale to one, so a punch cut short by the next call does not
            // leave the parent enlarged.
            encounterAttackDisplayScalePunchParent.DOPunchScale(Vector3.one * 0.2f, 0.3f, 3, 0.2f).OnKill(() => encounterAttackDisplayScalePunchParent.localScale = Vector3.one);
        }
        
        BlinkText(encounterAttackDisplayPhysicalStrength);
        BlinkText(encounterAttackDisplayMagicalStrength);
        BlinkText(encounterAttackDisplayHeal);
        BlinkText(encounterAttackDisplayShield);
        BlinkText(encounterAttackDisplayCoin);
        BlinkText(encounterAttackDisplaySteal);

        Main.AudioManager.PlayEvent(Main.AudioManager.attackDisplayBlink, this);
        return;
        
        // Local function that captures blinks and blinkDuration; every tween and the sequence
        // restore attackDisplaysOriginalTextColor when killed, so the colour ends correct however
        // the blink stops.
        void BlinkText(TextMeshProUGUI textElement)
        {
            DOTween.Kill(textElement);
            Sequence s = DOTween.Sequence();

            for (int i = 0; i < blinks; i++)
            {
                s.Append(textElement.DOColor(Color.white, blinkDuration / 2f).SetEase(Ease.InOutSine).OnKill(() => textElement.color = attackDisplaysOriginalTextColor));
                s.Append(textElement.DOColor(attackDisplaysOriginalTextColor, blinkDuration / 2f).SetEase(Ease.InOutSine).OnKill(() => textElement.color = attackDisplaysOriginalTextColor));
            }

            s.OnKill(() => textElement.color = attackDisplaysOriginalTextColor)
                .OnComplete(() => textElement.color = attackDisplaysOriginalTextColor);
        }
    }

    /// <summary>
    /// The visible flag is set when the slide starts, not when it ends, so a Hide during the slide
    /// takes effect at once.
    /// </summary>
    private void ShowAttackDisplay()
    {
        if (!attackDisplayVisible)
        {
            DOTween.Kill(attackDisplayShowHideParent);
            attackDisplayShowHideParent.DOLocalMove(attackDisplayShowHideParentPosVisible, 0.2f).SetEase(Ease.OutBack);
        
            attackDisplayVisible = true;
        }
    }

    private void HideAttackDisplay()
    {
        if (attackDisplayVisible)
        {
            DOTween.Kill(attackDisplayShowHideParent);
            attackDisplayShowHideParent.DOLocalMove(attackDisplayShowHideParentPosHidden, 0.2f).SetEase(Ease.InBack);

            attackDisplayVisible = false;
        }
    }

    /// <summary>
    /// Slides the display away and disables all six icon groups but leaves the texts as they were;
    /// UpdateAttackDisplay refills them before showing again.
    /// </summary>
    private void ClearAttackDisplay()
    {
        HideAttackDisplay();
        
        encounterAttackDisplayParentAttack.SetActive(false);
        encounterAttackDisplayParentShield.SetActive(false);
        encounterAttackDisplayParentHeal.SetActive(false);
        encounterAttackDisplayParentCoin.SetActive(false);
        encounterAttackDisplayParentSteal.SetActive(false);
        encounterAttackDisplayParentCurse.SetActive(false);
    }

    public void UpdatePoisonDisplay()
    {
        // PoisonSum is rounded to the nearest integer, so a sum of 0.4 shows 0 and hides the
        // display; without an encounter the count is 0.
        int poison_number = currentEncounter ? Mathf.RoundToInt(currentEncounter.PoisonSum) : 0;

        poisonDisplay.SetText(poison_number.ToString());
        if (poison_number > 0)
        {
            ShowPoisonDisplay();
        }
        else
        {
            HidePoisonDisplay();
        }
    }

    /// <summary>
    /// Plays a hit on the poison counter: it rises 0.5 local units above its visible spot, shakes
    /// while the text flashes 90% of the way toward white, punches, and returns to the visible
    /// position. Tweens on both the text and the parent are killed first, so overlapping flashes
    /// restart rather than stack.
    /// </summary>
    public void FlashPoisonDisplay()
    {
        DOTween.Kill(poisonDisplay);
        DOTween.Kill(poisonDisplayParent);
        
        Color targetColor = Color.Lerp(poisonDisplayOriginalTextColor, Color.white, 0.9f);
        
        Main.AudioManager.PlayEvent(Main.AudioManager.poisonDisplayAttack, this);
        
        Sequence flashSequence = DOTween.Sequence();
        flashSequence.Append(poisonDisplayParent.DOLocalMove(poisonDisplayVisiblePos + Vector3.up * 0.5f, 0.1f).SetEase(Ease.OutBack));
        flashSequence.AppendInterval(0.4f);
        flashSequence.Join(poisonDisplayParent.DOShakePosition(0.5f, new Vector3(0, 0.02f, 0), 20, 90, false).SetEase(Ease.InCirc));
        // The colour fades back through a tween started in OnComplete, which runs outside the
        // sequence.
        flashSequence.Join(poisonDisplay.DOColor(targetColor, 0.2f).OnComplete(() => poisonDisplay.DOColor(poisonDisplayOriginalTextColor, 0.2f)));
        // Vector3.down times -0.1 is an upward punch of 0.1.
        flashSequence.Append(poisonDisplayParent.DOPunchPosition(Vector3.down * -0.1f, 0.2f, 0).SetEase(Ease.InBack, 3));
        flashSequence.AppendInterval(0.3f);
        flashSequence.Append(poisonDisplayParent.DOLocalMove(poisonDisplayVisiblePos, 0.1f).SetEase(Ease.InBack));
    }

    /// <summary>
    /// Runs when a new encounter starts, so the counter begins hidden and at 0.
    /// </summary>
    private void ClearPoisonDisplay()
    {
        HidePoisonDisplay();
        poisonDisplay.SetText("0");
    }

    /// <summary>
    /// Same guarded pattern as ShowAttackDisplay: the flag flips when the slide starts.
    /// </summary>
    private void ShowPoisonDisplay()
    {
        if (!poisonDisplayVisible)
        {
            DOTween.Kill(poisonDisplayParent);
            poisonDisplayParent.DOLocalMove(poisonDisplayVisiblePos, 0.2f).SetEase(Ease.OutBack);
            
            poisonDisplayVisible = true;
        }
    }
    
    private void HidePoisonDisplay()
    {
        if (poisonDisplayVisible)
        {
            DOTween.Kill(poisonDisplayParent);
            poisonDisplayParent.DOLocalMove(poisonDisplayHiddenPos, 0.2f).SetEase(Ease.InBack);

            poisonDisplayVisible = false;
        }
    }

    /// <summary>
    /// Replaces the queue with the current level's encounters, optionally shuffled; the level's
    /// list is copied so shuffling does not reorder the config data.
    /// </summary>
    public void LoadNewLevelEncounters()
    {
        currentEncountersQueue = new Queue<Encounter>();

        List<Encounter> encountersToLoad = new List<Encounter>(Main.LevelManager.currentLevel.encounters);

        // Shuffle all encounters except the last one, which stays at the end
        if (Main.LevelManager.currentLevel.randomizeEncounters)
        {
            if (encountersToLoad.Count > 1)
            {
                // Example: [A, B, C, D] shuffles A to C and keeps D last; a list of one encounter
                // is queued unchanged.
                Encounter lastEncounter = encountersToLoad[^1];
                List<Encounter> shuffledEncounters = encountersToLoad.GetRange(0, encountersToLoad.Count - 1);
                shuffledEncounters.Shuffle();
                encountersToLoad = shuffledEncounters;
                encountersToLoad.Add(lastEncounter);
            }
        }

        foreach (Encounter encounter in encountersToLoad)
        {
            currentEncountersQueue.Enqueue(encounter);
        }
    }

    /// <summary>
    /// Calls Stun on the spawned encounter when the field holds one.
    /// </summary>
    public void CheatStunEnemy()
    {
        if (currentEncounter != null)
        {
            currentEncounter.Stun();
        }
    }
}
