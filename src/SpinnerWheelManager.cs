using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMOD.Studio;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Unity.Cinemachine;
using Random = UnityEngine.Random;

public class SpinnerWheelManager : MonoBehaviour
{
    [SerializeField] private SpinnerWheel[] wheels;
    [SerializeField] private float multiExecutionDelay = 0.2f;
    [SerializeField] private int maxSymbols = 5;
    [SerializeField] private Transform slotsInventoryParent;
    [SerializeField] private LayoutGroup slotsInventoryLayoutGroup;
    [SerializeField] private CanvasGroup slotsInventoryCanvasGroup;
    [SerializeField] private SlotSymbolInventoryIcon slotSymbolInventoryIconPrefab;
    private Coroutine spinSequence = null;
    [SerializeField] private int currentWheelIndex = -1;
    // Symbols picked during the current spin
    private List<SlotSymbol> pickedSymbols = new List<SlotSymbol>();
    [SerializeField] List<SlotSymbol> slotSymbolsInInventory;
    
    [SerializeField] public Sprite luckyIcon;
    
    [Header("Nudge Display")]
    [SerializeField] private Transform nudgeDisplayParent;
    [SerializeField] private Transform nudgeDisplayAnimationParent;
    [SerializeField] private TextMeshProUGUI wheelsLeftDisplay;
    [SerializeField] private TextMeshProUGUI nudgesLeftDisplay;
    [SerializeField] private ParticleSystem[] nudgeParticles;
    [SerializeField] private Transform[] cogWheels;
    [SerializeField] private PowerUp nudgePowerUp;

    [Header("Localized Strings")]
    [SerializeField] private LocalizedString criticalHitText;
    [SerializeField] private LocalizedString megaCriticalHitText;
    [SerializeField] private LocalizedString buttonLabelStop;
    [SerializeField] public LocalizedString buttonLabelStart;
    [SerializeField] private LocalizedString messageSpinning;
    [SerializeField] private LocalizedString messagePressSpaceToSpin;
    [SerializeField] private LocalizedString messageExecuting;
    [SerializeField] private LocalizedString messageNothingToRespin;

    [SerializeField]
    public
#if UNITY_EDITOR
        [ReadOnly]
#endif
        bool debugPrints;

    int stopInputQueued = 0;

    private Vector3 slotsInventoryPosHidden;
    private Vector3 slotsInventoryPosVisible;

    private int wheelsLeftToUnlock = 2;

    private EventInstance spinLoop;

    private int critRespinsThisTurn;

    private bool nudgeModeEnabled;

    public SpinnerWheel[] Wheels => wheels;
    public float MultiExecutionDelay => multiExecutionDelay;
    public int MaxSymbols => maxSymbols;
    public List<SlotSymbol> SlotSymbolsInInventory => slotSymbolsInInventory;
    public int CurrentWheelIndex => currentWheelIndex;
    public int WheelsLeftToUnlock => wheelsLeftToUnlock;
    public int CritRespinsThisTurn => critRespinsThisTurn;
    public bool NudgeModeEnabled => nudgeModeEnabled;
    
    private Vector3 nudgeDisplayPosVisible;
    private Vector3 nudgeDisplayPosHidden;

    private int maxWheelNudgesAvailable;
    private int maxNudgesAvailable;

    public int WheelNudgesLeft
    {
        get
        {
            int nudgedWheels = 0;

            foreach (SpinnerWheel wheel in wheels)
            {
                if (wheel.Unlocked && wheel.StepsNudgedThisTurn != 0)
                    nudgedWheels++;
            }

            return maxWheelNudgesAvailable - nudgedWheels;
        }
    }

    public int NudgesLeft
    {
        get
        {
            int nudgesDone = 0;
            foreach (SpinnerWheel wheel in wheels)
            {
                if (wheel.Unlocked && wheel.StepsNudgedThisTurn != 0)
                    nudgesDone += wheel.StepsNudgedThisTurn;
            }

            return maxNudgesAvailable - nudgesDone;
        }
    }

    private void Start()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetWheelIndex(i);
        }

        slotsInventoryParent.gameObject.SetActive(true);
        slotsInventoryPosVisible = slotsInventoryParent.position; 
        slotsInventoryPosHidden = slotsInventoryPosVisible + Vector3.down * 3f;
        slotsInventoryParent.position = slotsInventoryPosHidden;
        slotsInventoryCanvasGroup.interactable = false;
        slotsInventoryCanvasGroup.blocksRaycasts = false;
        
        nudgeDisplayPosVisible = nudgeDisplayParent.position;
        nudgeDisplayPosHidden = nudgeDisplayPosVisible + Vector3.down * 3f;
        nudgeDisplayParent.position = nudgeDisplayPosHidden;
    }

    public void ApplyLoadedGameSession(GameSession gameSession)
    {
        slotSymbolsInInventory = new List<SlotSymbol>();
        for (int i = 0; i < gameSession.slotSymbolsInInventoryGUIDs.Count; i++)
        {
            string symbolGuid = gameSession.slotSymbolsInInventoryGUIDs[i];
            foreach (var symbol in Main.BalancingConfig.AllSlotSymbols)
            {
                if (symbol.UniqueID == symbolGuid)
                {
                    symbol.ResetLevel();
                    AddSlotSymbol(symbol);

                    for (int j = 0; j < gameSession.slotSymbolLevels[i]; j++)
                    {
                        if (j == 0) continue;
                        symbol.LevelUp();
                    }

                    break;
                }
            }
        }

        if (gameSession.wasUpgradeShop == 1)
        {
            ShowSymbolsInventory();
        }
    }

    public void StartSpinning()
    {
        if (spinSequence != null)
        {
            Debug.Log("Spin coroutine is not null, not starting spinning wheels!");
            return;
        }

        Main.StartStopButton.Show();
        Main.StartStopButton.SelectButton();
        Main.StartStopButton.RegisterPointerDownEvent(() => StopCurrentWheel(), buttonLabelStop.GetLocalizedString(), false);
        
        Main.UIFeedbackManager.ScreenShakeNew(Vector3.up, 1f);
        
        Timing.InvokeDelayed(() =>
        {
            Main.StartStopButton.BlinkButton(1, 0.3f);
        }, 0.3f);

        spinSequence = StartCoroutine(SpinningCoroutine());
    }

    public void StopCurrentWheel()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.wheelStop, this, 0f);
        stopInputQueued++;
        Main.UIFeedbackManager.ScreenShakeNew(new Vector3(0f, 1f, 0f), 1f);
    }

    [System.Serializable]
    public class SymbolOutcomeOverride
    {
        [System.Serializable]
        public class SymbolOutcome
        {
            public enum Type
            {
                FixedSymbol,
                RandomFromList,
                Random
            }
 
            public Type type;
            public SlotSymbol fixedSymbol;
            public SlotSymbol[] randomSymbols;
            public bool mustBeInventory = true;

            public SlotSymbol Evaluate()
            {
                switch (type)
                {
                    case Type.FixedSymbol:
                        if (fixedSymbol != null)
                        {
                            if (!mustBeInventory || Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(fixedSymbol))
                                return fixedSymbol;
                        }

                        return Main.SpinnerWheelManager.SlotSymbolsInInventory[UnityEngine.Random.Range(0, Main.SpinnerWheelManager.SlotSymbolsInInventory.Count)];
                    case Type.RandomFromList:
                        var list = new List<SlotSymbol>();
                        foreach (var symbol in randomSymbols)
                        {
                            if (Main.SpinnerWheelManager.SlotSymbolsInInventory.Contains(symbol) || !mustBeInventory)
                                list.Add(symbol);
                        }

                        if (list.Count <= 0)
                            list.Add(Main.SpinnerWheelManager.SlotSymbolsInInventory[UnityEngine.Random.Range(0, Main.SpinnerWheelManager.SlotSymbolsInInventory.Count)]);
                            
                        return list[UnityEngine.Random.Range(0, list.Count)];
                    case Type.Random:
                        if (!mustBeInventory)
                            return Main.BalancingConfig.AllSlotSymbols[UnityEngine.Random.Range(0, Main.BalancingConfig.AllSlotSymbols.Count)];
                        return Main.SpinnerWheelManager.SlotSymbolsInInventory[UnityEngine.Random.Range(0, Main.SpinnerWheelManager.SlotSymbolsInInventory.Count)];
                    default:
                        return null;
                }
            }
        }
        public SymbolOutcome wheel0;
        public SymbolOutcome wheel1;
        public SymbolOutcome wheel2;
        public SymbolOutcome wheel3;
        public SymbolOutcome wheel4;
    }

    public void OverrideNextSymbolOutcome(SymbolOutcomeOverride outcomeOverride)
    {
        for (int i = 0; i < 5; i++)
        {
            if (wheels[i].Unlocked)
            {
                SymbolOutcomeOverride.SymbolOutcome outcome = null;
                if (i == 0) outcome = outcomeOverride.wheel0;
                if (i == 1) outcome = outcomeOverride.wheel1;
                if (i == 2) outcome = outcomeOverride.wheel2;
                if (i == 3) outcome = outcomeOverride.wheel3;
                if (i == 4) outcome = outcomeOverride.wheel4;
              
                OverrideNextSymbolOutcome(outcome.Evaluate());
            }
        }
    }
    
    public void OverrideNextSymbolOutcome(SlotSymbol slotSymbol)
    {
        overwriteOutcome.Enqueue(slotSymbol);
    }

    public void ClearOverrideOutcome()
    {
        overwriteOutcome.Clear();
        foreach (var wheel in wheels)
            wheel.PopulateSymbolDisplays(false);
    }

    Queue<SlotSymbol> overwriteOutcome = new Queue<SlotSymbol>();
    public IEnumerator SpinningCoroutine()
    {
        pickedSymbols.Clear();

        Main.AudioManager.PlayEvent(Main.AudioManager.wheelStart, this);
        
        if (spinLoop.isValid())
            Main.AudioManager.StopLoopingSound(spinLoop, this);

        spinLoop = Main.AudioManager.PlayLoopingSound(Main.AudioManager.wheelSpin, this);

        Main.UIFeedbackManager.PrintMessageToDisplay(messageSpinning.GetLocalizedString());
        stopInputQueued = 0;
        critRespinsThisTurn = 0;
        
        currentWheelIndex = 0; // Reset to first wheel
        int actualWheelsStopped = 0;

        foreach (var wheel in wheels)
        {
            if (wheel.Unlocked)
            {
                if (debugPrints)
                    Debug.Log("Spinning " + wheel.gameObject.name);
                    
                wheel.Spin(Main.BalancingConfig.baseSpinSpeedWheels * Main.MultiplierManager.CurrentWheelSpeedModifier, false, false);
            }
        }

        // Auto-stop first wheel after 1 second OR when player manually stops it
        float timer = 1f;
        while (timer >= 0 && stopInputQueued == 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        // Stop wheels in sequence
        for (int i = 0; i < wheels.Length; i++)
        {
            currentWheelIndex = i;
            var wheel = wheels[i];
            
            if (wheel.Unlocked && !wheel.IsCursed)
            {
                while (true)
                {
                    if (stopInputQueued > 0)
                    {
                        SlotSymbol symbol = wheel.Stop();

                        if (overwriteOutcome.Count > 0)
                        {
                            SlotSymbol replacementSymbol = overwriteOutcome.Dequeue();
                            wheel.SlotSymbolDisplays[wheel.GetSymbolDisplayIndexFromAngle(wheel.CurrentAngle)].Setup(replacementSymbol);
                            symbol = replacementSymbol;
                        }

                        pickedSymbols.Add(symbol);
        
                        // Check if this symbol creates a critical (count backwards)
                        int critCount =
                            Main.BalancingConfig.criticalMustBeNeighbors
                            ? CountPreviousNeighboringWheelsWithSameSymbol(wheel.WheelIndex, symbol)
                            : CountPreviousWheelWithSameSymbol(wheel.WheelIndex, symbol);

                        if (debugPrints)
                            Debug.Log($"Actual wheels stopped: {actualWheelsStopped}, currentOverrides queued: {overwriteOutcome.Count}");

                        if (actualWheelsStopped == 0 && overwriteOutcome.Count == 0 && Main.EncounterManager.CurrentEncounterIndex > 1) // don't trigger on first turn and first wheel
                        {
                            float luckRoll = Random.value;
                            float roll = (float)System.Math.Round(luckRoll, 4);
                            float chanceForLuck = Main.ModifierManager.Luck.ChanceCriticalPerLevel * Main.ModifierManager.Luck.CurrentLevel;
                            chanceForLuck += Main.BalancingConfig.baseLuckValue;//Relict

                            if (debugPrints)
                                Debug.Log($"Luck roll: {roll} vs {chanceForLuck} @ lvl {Main.ModifierManager.Luck.CurrentLevel}");
                            
                            if (chanceForLuck >= luckRoll)
                            {
                                if (debugPrints) Debug.Log("LUCKY! Overwriting outcome with " + symbol.DisplayName);
                                Main.UIFeedbackManager.SpawnImagePopupWorldSpace(
                                    wheels[2].transform.position + Vector3.back * 2f +  Vector3.down / 1.25f, luckyIcon, 1f, 0.3f);
                                overwriteOutcome.Clear();
                                overwriteOutcome.Enqueue(symbol);
                                overwriteOutcome.Enqueue(symbol);
                                stopInputQueued += 2;
                            }
                        }

                        if (critCount == 3)
                        {
                            CriticalFeedback(wheel);
                        }

                        if (critCount == 5)
                        {
                            MegaCriticalFeedback(wheel);
                        }

                        stopInputQueued--;
                        if (stopInputQueued < 0) stopInputQueued = 0;
                        wheel.DeSelect();
                        actualWheelsStopped++;
                        break;
                    }
                    yield return null;
                }
            }
        }

        Main.AudioManager.StopLoopingSound(spinLoop, this);
        
        if (Main.AnalysisManager.CurrentRunAnalysis != null && Main.AnalysisManager.CurrentRunAnalysis.turnReports.Count > 0)
        {
            foreach (var wheel in wheels)
            {
                if (wheel.Unlocked)
                    Main.AnalysisManager.CurrentRunAnalysis.turnReports[Main.AnalysisManager.CurrentRunAnalysis.turnReports.Count - 1].symbolsRolled.Add(wheel.SelectedSymbol.DisplayName);
            }
        }
        
        HideSpinButtons();
        yield return new WaitForSeconds(0.5f);

        currentWheelIndex = -1;
        spinSequence = null;
        Main.GameManager.SwitchState(GameState.ExecutingSlots, gameObject);
    }

    void HideSpinButtons()
    {
        Main.StartStopButton.Hide();
    }

    IEnumerator ExecutingWheelsCoroutine()
    {
        Main.AudioManager.StopLoopingSound(spinLoop, this);
        
        Main.UIFeedbackManager.PrintMessageToDisplay(messageExecuting.GetLocalizedString());
        List<SlotSymbol> executedSymbols = new List<SlotSymbol>();
        if (Main.TutorialManager.CurrentAdditionalExecutionTime > 0f)
            yield return new WaitForSeconds(Main.TutorialManager.CurrentAdditionalExecutionTime);

        // First mark the ACTUAL picked symbols (those that were successfully stopped) and their highlights
        foreach (var wheel in wheels)
        {
            if (Main.GameManager.CurrentGameState != GameState.ExecutingSlots)
                yield break;

            if (wheel.Unlocked)
            {
                if (debugPrints)
                    Debug.Log("Executing Wheel " + wheel.gameObject.name);
                    
                wheel.Select();

                executedSymbols.Add(wheel.SelectedSymbol);
                int critIndex = executedSymbols.Count(x => x == wheel.SelectedSymbol);

                if (Main.BalancingConfig.criticalMustBeNeighbors)
                {
                    int currentNeighbors = 1;
                    for (int i = executedSymbols.Count - 2; i >= 0; i--)
                    {
                        if (executedSymbols[i] != wheel.SelectedSymbol)
                            break;

                        currentNeighbors++;
                    }
                    
                    critIndex = currentNeighbors;
                }
                
                yield return StartCoroutine(wheel.ExecuteCurrentSymbol(critIndex,
                    Main.MultiplierManager.AdditionalExecutions + 1, false));
                yield return new WaitForSeconds(0.1f + Main.TutorialManager.CurrentAdditionalExecutionTime);
            }
        }

        Main.MultiplierManager.ResetAdditionalExecutions();

        if (Main.EncounterManager.CurrentEncounter && !Main.EncounterManager.CurrentEncounter.Defeated)
            yield return StartCoroutine(Main.EncounterManager.CurrentEncounter.PoisonCoroutine());
        
        if (Main.EncounterManager.CurrentEncounter && !Main.EncounterManager.CurrentEncounter.Defeated)
            Main.GameManager.SwitchState(GameState.UsePowerUps, gameObject);
    }

    public void AddSlotSymbol(SlotSymbol newSymbol)
    {
        if (newSymbol == null)
        {
            Debug.LogError("Slot Symbol passed == null!", this.gameObject);
        }
        
        slotSymbolsInInventory.Add(newSymbol);
        newSymbol.LevelUp();

        SlotSymbolInventoryIcon newIconInstance = Instantiate(slotSymbolInventoryIconPrefab, slotsInventoryLayoutGroup.transform);
        newIconInstance.Initialize(newSymbol);
        Vector3 scale = newIconInstance.transform.localScale;
        newIconInstance.transform.localScale = Vector3.zero;
        newIconInstance.transform.DOScale(scale, 0.3f).SetEase(Ease.OutBack, 2f);
    }
    
    public void RemoveSlotSymbol(SlotSymbol symbolToRemove)
    {
        if (slotSymbolsInInventory.Count > 1 && slotSymbolsInInventory.Contains(symbolToRemove))
        {
            Main.UIFeedbackManager.SpawnCoins(symbolToRemove.RefundValue);
            slotSymbolsInInventory.Remove(symbolToRemove);
            symbolToRemove.ResetLevel();
        }
    }

    public void PopulateWheelsWithRandomSlotSymbols()
    {
        if (slotSymbolsInInventory != null && slotSymbolsInInventory.Count > 0)
        {
            foreach (var wheel in wheels)
                wheel.PopulateSymbolDisplays(false);
        }
    }

    public void ResetAvailableSymbols()
    {
        slotSymbolsInInventory.Clear();
    }

    public void ShowSymbolsInventory()
    {
        Main.LidManager.CloseEncounterLid(null);
        slotsInventoryCanvasGroup.interactable = true;
        slotsInventoryCanvasGroup.blocksRaycasts = true;
        slotsInventoryParent.DOKill();
        slotsInventoryParent.DOScaleY(1f, 0.1f);
        slotsInventoryParent.DOMove(slotsInventoryPosVisible, 0.3f).SetEase(Ease.OutBack, 1.3f).SetUpdate(Main.GameManager.CurrentGameState == GameState.SplashScreen);
        Main.TutorialManager.ShowTutorialSymbolInventory();
        Main.TutorialManager.CloseTutorialNotesUpgradeShop();
    }

    public void HideSymbolsInventory()
    {
        Main.LidManager.OpenEncounterLid(null);
        slotsInventoryCanvasGroup.interactable = false;
        slotsInventoryCanvasGroup.blocksRaycasts = false;
        slotsInventoryParent.DOKill();
        slotsInventoryParent.DOMove(slotsInventoryPosHidden, 0.3f).SetEase(Ease.InBack, 1.3f);
        slotsInventoryParent.DOScaleY(0f, 0.3f).SetDelay(0.3f);
    }

    public void SelectFirstSlotSymbolInventoryButton()
    {
        Button button = slotsInventoryCanvasGroup.GetComponentInChildren<SlotSymbolInventoryIcon>()?.ButtonComponent;
        button?.Select();
        
        if (button == null && Main.ContinueButtonManager.ButtonVisible)
            Main.ContinueButtonManager.SelectButton();
    }

    public void EnableSymbolsInventoryInteraction()
    {
        slotsInventoryCanvasGroup.interactable = true;
        slotsInventoryCanvasGroup.blocksRaycasts = true;
    }
    public void DisableSymbolsInventoryInteraction()
    {
        slotsInventoryCanvasGroup.interactable = false;
        slotsInventoryCanvasGroup.blocksRaycasts = false;
    }

    public void UpdateUnlockedWheels()
    {
        var wheelsToUnlock = Main.ModifierManager.AdditionalStartWheel.CurrentLevel;
        wheelsToUnlock += Main.MultiplierManager.CurrentAdditionalWheelsToUnlock;
        foreach (var wheel in wheels)
        {
            if (!wheel.UnlockedAtStart)
                wheel.Lock(false);
            if (wheelsToUnlock > 0 && !wheel.UnlockedAtStart)
            {
                wheel.Unlock(false);
                wheelsToUnlock--;
                // The loop goes on after the last unlock, so every later wheel is still locked.
                if (wheelsToUnlock <= 0)
                    continue;
            }
        }
    }
    
    private void OnEnable()
    {
        if (Main.GameManager) 
        {
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
            Main.GameManager.OnResetGameExit += HandleGameResetExit;
            Main.GameManager.OnSetupSlotsEnter += HandleSetupSlotsEnter;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
            Main.GameManager.OnSpinningExit += HandleSpinningExit;
            Main.GameManager.OnExecutingSlotsEnter += HandleExecutingSlotsEnter;
            Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager) 
        {
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
            Main.GameManager.OnResetGameExit -= HandleGameResetExit;
            Main.GameManager.OnSetupSlotsEnter -= HandleSetupSlotsEnter;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
            Main.GameManager.OnSpinningExit -= HandleSpinningExit;
            Main.GameManager.OnExecutingSlotsEnter -= HandleExecutingSlotsEnter;
            Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
        }
    }
    void HandleGameResetEnter()
    {
        wheelsLeftToUnlock = 2;
        StopAllCoroutines();
        Main.AudioManager.StopLoopingSound(spinLoop, this);
        
        Vector3 newScale = slotsInventoryParent.localScale;
        newScale.y = 0;
        slotsInventoryParent.localScale = newScale;
        slotsInventoryParent.position = slotsInventoryPosHidden;
        slotsInventoryCanvasGroup.interactable = false;
        slotsInventoryCanvasGroup.blocksRaycasts = false;
        slotSymbolsInInventory = new List<SlotSymbol>();
        foreach (Transform child in slotsInventoryLayoutGroup.transform)
        {
            Destroy(child.gameObject);
        }
        
        spinSequence = null;
        currentWheelIndex = -1;
        stopInputQueued = 0;
        
        nudgeDisplayAnimationParent.DOKill();
        nudgeDisplayParent.DOKill();
        nudgeModeEnabled = false;
        nudgeDisplayParent.position = nudgeDisplayPosHidden;
    }

    void HandleGameResetExit()
    {
    }

    public void HandleSetupSlotsEnter()
    {
        foreach (var wheel in wheels)
            wheel.PopulateSymbolDisplays(false);
        
        Main.GameManager.SwitchState(GameState.Spinning, gameObject);
    }

    public void HandleSpinningEnter()
    {
        UpdateUnlockedWheels();
        Main.AnalysisManager.CurrentRunAnalysis.RegisterTurn();

        if (debugPrints)
            Debug.Log("Spinner Manager HandleSpinningEnter");
        
        Main.LidManager.OpenAllUnlockedWheelLids();
        Main.LidManager.OpenHealthLid(null);
        Main.UIFeedbackManager.PrintMessageToDisplay(messagePressSpaceToSpin.GetLocalizedString());
        StartSpinning();
    }

    void HandleSpinningExit()
    {
        Main.AudioManager.StopLoopingSound(spinLoop, this);

        HideSpinButtons();
        foreach (var wheel in wheels)
            wheel.Stop(false);
        StopAllCoroutines();
        
        spinSequence = null;
        currentWheelIndex = -1;
        stopInputQueued = 0;
    }

    public void HandleExecutingSlotsEnter()
    {
        StartCoroutine(ExecutingWheelsCoroutine());
    }

    public void HandleGameOverEnter()
    {
        overwriteOutcome.Clear();
        
        StopAllCoroutines();
        foreach (var wheel in wheels)
        {
            wheel.Stop();
            wheel.StopAllCoroutines();
        }
        Main.AudioManager.StopLoopingSound(spinLoop, this);
    }

    public void CurseWheels(int wheelsToCurse)
    {
        foreach (var wheel in wheels)
        {
            if (wheel.Unlocked && wheelsToCurse > 0)
            {
                wheel.CurseWheel();
                wheelsToCurse--;
            }
        }
    }

    public void EnterNudgeMode(int _maxNudges, int _maxWheelNudges)
    {
        nudgeModeEnabled = true;
        
        maxNudgesAvailable = _maxNudges;
        maxWheelNudgesAvailable = _maxWheelNudges;

        wheelsLeftDisplay.SetText(WheelNudgesLeft.ToString());
        nudgesLeftDisplay.SetText(NudgesLeft.ToString());
        
        Main.PowerUpsManager.DisableButtonInteractivity();
        
        nudgeDisplayParent.DOKill();
        nudgeDisplayParent.DOMove(nudgeDisplayPosVisible, 0.3f).SetEase(Ease.OutBack, 1.3f);

        bool selected = false;
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].Unlocked)
            {
                wheels[i].EnableNudgeMode();
                
                if (!selected)
                    selected = true;
            }
        }

        Main.ContinueButtonManager.RegisterPointerDownEvent(() => ExitNudgeMode());
        Main.LidManager.ClosePowerUpsLid(null);
    }
    
    public void ExitNudgeMode()
    {
        StartCoroutine(ExitNudgeModeAndExecuteWheels());
    }

    IEnumerator ExitNudgeModeAndExecuteWheels()
    {
        maxNudgesAvailable = 0;
        maxWheelNudgesAvailable = 0;
        
        List<SpinnerWheel> wheelsToExecute = new List<SpinnerWheel>();
        foreach (var wheel in wheels)
        {
            if (wheel.Unlocked && wheel.StepsNudgedThisTurn > 0)
                wheelsToExecute.Add(wheel);
        }
        
        nudgeDisplayParent.DOKill();
        nudgeDisplayParent.DOMove(nudgeDisplayPosHidden, 0.3f).SetEase(Ease.InBack, 1.3f);

        Main.LidManager.OpenPowerUpsLid(null);
        Main.ContinueButtonManager.Hide();
        
        foreach (var wheel in wheels)
        {
            wheel.DisableNudgeMode();
            wheel.DeSelect();
        }
        
        yield return new WaitForSeconds(0.3f);

        bool critExecuted = false;
        bool megaCritExecuted = false;
        int wheelsExecuted = 0;
        
        foreach (var wheel in wheelsToExecute)
        {
            int symbols = 0;
            int symbolsExecute = 0;
            
            if (Main.BalancingConfig.criticalMustBeNeighbors)
            {
                symbols = CountAllNeighboringWheelsWithSameSymbol(wheel.WheelIndex, wheel.SelectedSymbol);
            }
            else
            {
                symbols = CountAllWheelsWithSameSymbol(wheel.WheelIndex, wheel.SelectedSymbol);
            }
            
            symbolsExecute = symbols;

            if (symbols >= 3 && !critExecuted)
            {
                symbolsExecute = 3;
                critExecuted = true;
                CriticalFeedback(wheel);
                yield return new WaitForSeconds(0.3f);
            }
            if (symbols >= 5 && !megaCritExecuted)
            {
                symbolsExecute = 5;
                megaCritExecuted = true;
                MegaCriticalFeedback(wheel);
                yield return new WaitForSeconds(0.5f);
            }
            
            wheelsExecuted++;
            yield return StartCoroutine(wheel.ExecuteCurrentSymbol(symbolsExecute, 1, false));
            
            if (debugPrints)
                Debug.Log($"Executed nudged wheel {wheel.WheelIndex} with symbol {wheel.SelectedSymbol.DisplayName}, symbols count: {symbolsExecute}");
        }

        if (wheelsExecuted == 0)
        {
            Main.UIFeedbackManager.SpawnCoins(nudgePowerUp.ExecuteCost);
        }
        
        yield return new WaitForSeconds(0.3f);

        Main.PowerUpsManager.EnableButtonInteractivity();

        Main.ContinueButtonManager.Show(false);
        Main.ContinueButtonManager.SelectButton();
        Main.ContinueButtonManager.RegisterPointerDownEvent(() => Main.PowerUpsManager.EndPowerUpPhase());
        nudgeModeEnabled = false;
    }

    public void UpdateNudgeInterface()
    {
        wheelsLeftDisplay.SetText(WheelNudgesLeft.ToString());
        nudgesLeftDisplay.SetText(NudgesLeft.ToString());
        
        nudgeDisplayAnimationParent.DOKill();
        nudgeDisplayAnimationParent.DOPunchPosition(new Vector3(0f, 0.1f, 0f), 0.3f).OnKill(() => nudgeDisplayAnimationParent.localPosition = Vector3.zero);

        foreach (var particle in nudgeParticles)
        {
            particle.Play();
        }

        foreach (var wheel in cogWheels)
        {
            wheel.DOKill();
            wheel.DORotate(Vector3.forward * 600f, 0.5f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.OutQuad);
        }
    }

    public void NudgeInterfaceNopeAnimation()
    {
        nudgeDisplayAnimationParent.DOKill();
        nudgeDisplayAnimationParent.DOPunchPosition(new Vector3(0.1f, 0f, 0f), 0.5f).OnKill(() => nudgeDisplayAnimationParent.localPosition = Vector3.zero);

        foreach (var particle in nudgeParticles)
        {
            particle.Play();
        }
        
        Main.AudioManager.PlayEvent(Main.AudioManager.nudgeWheelFailed, this);
    }

    public void RespinWheels(List<int> wheelIndices, bool isCritRespin, bool isSelfRespin)
    {
        foreach (var wheelIndex in wheelIndices)
        {
            if (wheelIndex >= 0 && wheelIndex < wheels.Length)
            {
                var wheel = wheels[wheelIndex];
                
                if (wheel.Unlocked)
                {
                    if (debugPrints)
                        Debug.Log($"Re-spinning wheel {wheelIndex}: {wheel.gameObject.name}");
                    
                    wheel.Spin(Main.BalancingConfig.baseSpinSpeedWheels, isCritRespin, isSelfRespin);
                }
            }
        }
    }
    
    public IEnumerator RespinAndExecuteWheels(List<int> wheelIndices, int triggeringWheelIndex, System.Action onComplete, bool isCritRespin, bool isSelfRespin = false)
    {
        if (Main.EncounterManager.CurrentEncounter == null || Main.EncounterManager.CurrentEncounter.Defeated)
        {
            yield break;
        }

        if (isCritRespin)
        {
            critRespinsThisTurn++;
            Main.AudioManager.PlayEvent(Main.AudioManager.critRespinHeartBeat, this);
        }
        
        Main.PowerUpsManager.DisableButtonInteractivity();
        Main.ContinueButtonManager.DisableButtonInteractivity();
        
        Main.AudioManager.PlayEvent(Main.AudioManager.wheelStart, this);
        
        if (spinLoop.isValid())
            Main.AudioManager.StopLoopingSound(spinLoop, this);

        spinLoop = Main.AudioManager.PlayLoopingSound(Main.AudioManager.wheelSpin, this);

        var filteredIndices = wheelIndices;
        
        if (!isSelfRespin)
            filteredIndices = filteredIndices.Where(index => index < triggeringWheelIndex).ToList();

        if (debugPrints)
            Debug.Log($"Filtered wheel indices for respin: {string.Join(", ", filteredIndices)}; wheel indices = {string.Join(", ", wheelIndices)}; triggeringWheelIndex = {triggeringWheelIndex}", this.gameObject);

        if (filteredIndices.Count == 0)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(messageNothingToRespin.GetLocalizedString());
            // Nothing spins, so the loop started above stops and the buttons come back as at the end.
            Main.AudioManager.StopLoopingSound(spinLoop, this);
            onComplete?.Invoke();
            if (Main.GameManager.CurrentGameState == GameState.UsePowerUps)
            {
                Main.ContinueButtonManager.EnableButtonInteractivity();
                Main.PowerUpsManager.EnableButtonInteractivity();
                Main.ContinueButtonManager.SelectButton();
            }
            yield break;
        }

        RespinWheels(filteredIndices, isCritRespin, isSelfRespin);

        if (!isSelfRespin)
        {
            float delay = filteredIndices.Count > 0 ? 0.5f : 0.1f;
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
            wheels[triggeringWheelIndex].DeSelect();
            yield return new WaitForSeconds(0.2f);
        }
        
        foreach (var wheel in wheels)
            wheel.DeSelect();

        foreach (int index in filteredIndices)
        {
            var wheel = wheels[index];
            if (index >= 0 && index < wheels.Length)
            {
                if (wheels[index].Unlocked)
                {
                    wheels[index].Stop();
                    
                    if (overwriteOutcome.Count > 0)
                    {
                        SlotSymbol replacementSymbol = overwriteOutcome.Dequeue();
                        wheel.SlotSymbolDisplays[wheel.GetSymbolDisplayIndexFromAngle(wheel.CurrentAngle)].Setup(replacementSymbol);
                    }
                    
                    Main.AudioManager.PlayEvent(Main.AudioManager.wheelStop, this);
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
        
        foreach (var index in filteredIndices)
        {
            if (index >= 0 && index < wheels.Length)
            {
                if (wheels[index].Unlocked)
                {
                    while (wheels[index].IsSpinning)
                        yield return null;
                }
            }
        }

        Main.AudioManager.StopLoopingSound(spinLoop, this);
        
        // Check for new critical completions from re-spun wheels
        foreach (int index in filteredIndices)
        {
            var wheel = wheels[index];
            int critCount =
                Main.BalancingConfig.criticalMustBeNeighbors
                    ? CountPreviousNeighboringWheelsWithSameSymbol(wheel.WheelIndex, wheel.SelectedSymbol)
                    : CountPreviousWheelWithSameSymbol(wheel.WheelIndex, wheel.SelectedSymbol);

            if (critCount == 3)
            {
                CriticalFeedback(wheel);
                yield return new WaitForSeconds(0.5f);
            }

            if (critCount == 5)
            {
                MegaCriticalFeedback(wheel);
                yield return new WaitForSeconds(0.5f);
            }
        }

        // Execute re-spun wheels
        for (int i = 0; i < filteredIndices.Count; i++)
        {
            int index = filteredIndices[i];
            if (index >= 0 && index < wheels.Length)
            {
                if (wheels[index].Unlocked)
                {
                    wheels[index].Select();
                    int critIndex =
                        Main.BalancingConfig.criticalMustBeNeighbors
                            ? CountPreviousNeighboringWheelsWithSameSymbol(wheels[index].WheelIndex, wheels[index].SelectedSymbol)
                            : CountPreviousWheelWithSameSymbol(wheels[index].WheelIndex, wheels[index].SelectedSymbol);
                    yield return StartCoroutine(wheels[index].ExecuteCurrentSymbol(critIndex, Main.MultiplierManager.AdditionalExecutions + 1, isSelfRespin));
                    
                    // Stagger multiple wheel executions (unless it's a self respin itself happening)
                    if (i < filteredIndices.Count - 1 && !isSelfRespin)
                    {
                        Debug.Log("Waiting 0.3s before executing next respun wheel.");
                        yield return new WaitForSeconds(0.3f);
                    }
                }
            }

            if (Main.EncounterManager.CurrentEncounter == null || Main.EncounterManager.CurrentEncounter.Defeated)
            {
                break;
            }
        }

        onComplete?.Invoke();
        
        if (Main.GameManager.CurrentGameState == GameState.UsePowerUps)
        {
            Main.ContinueButtonManager.EnableButtonInteractivity();
            Main.PowerUpsManager.EnableButtonInteractivity();
            Main.ContinueButtonManager.SelectButton();
        }
    }
    
    private int CountPreviousWheelWithSameSymbol(int wheelIndex, SlotSymbol _symbol)
    {
        if (wheelIndex < 0 || wheelIndex >= wheels.Length || !wheels[wheelIndex].Unlocked)
            return 0;
        int connectedCount = 1; // Count includes the current wheel

        // Count backwards to find previous wheels with same symbol
        for (int i = wheelIndex - 1; i >= 0; i--)
        {
            if (wheels[i].Unlocked && wheels[i].SelectedSymbol == _symbol)
            {
                connectedCount++;
            }
        }

        return connectedCount;
    }
    
    private int CountAllWheelsWithSameSymbol(int wheelIndex, SlotSymbol symbol)
    {
        if (wheelIndex < 0 || wheelIndex >= wheels.Length || !wheels[wheelIndex].Unlocked)
            return 0;
        var count = 0;
        foreach (var wheel in wheels)
        {
            if (wheel.Unlocked && wheel.SelectedSymbol == symbol)
            {
                count++;
            }
        }

        return count;
    }


    private int CountPreviousNeighboringWheelsWithSameSymbol(int wheelIndex, SlotSymbol symbol)
    {
        if (wheelIndex < 0 || wheelIndex >= wheels.Length || !wheels[wheelIndex].Unlocked)
            return 0;
        
        int maxCount = 1;
        
        // Count neighbors
        for (int i = wheelIndex - 1; i >= 0; i--)
        {
            if (wheels[i].Unlocked && wheels[i].SelectedSymbol == symbol)
                maxCount++;
            else
                break;
        }

        return maxCount;
    }
    
    private int CountAllNeighboringWheelsWithSameSymbol(int wheelIndex, SlotSymbol symbol)
    {
        if (wheelIndex < 0 || wheelIndex >= wheels.Length || !wheels[wheelIndex].Unlocked)
            return 0;
        
        
        int maxCount = 1;

        // Count neighbors
        for (int i = wheelIndex - 1; i >= 0; i--)
        {
            if (wheels[i].Unlocked && wheels[i].SelectedSymbol == symbol)
                maxCount++;
            else
                break;
        }
        
        // Count neighbors
        for (int i = wheelIndex + 1; i < wheels.Length; i++)
        {
            if (wheels[i].Unlocked && wheels[i].SelectedSymbol == symbol)
                maxCount++;
            else
                break;
        }

        return maxCount;
    }
    
    private void CriticalFeedback(SpinnerWheel triggeringWheel)
    {
        foreach (var wheel in wheels)
        {
            if (wheel.SelectedSymbol == triggeringWheel.SelectedSymbol && wheel.Unlocked && wheel.WheelIndex <= triggeringWheel.WheelIndex)
            {
                wheel.EmitSymbolParticles();
            }
        }

        Main.AudioManager.PlayEvent(Main.AudioManager.criticalHit, this);
        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(
            Main.ScreenCenterPosition + Vector3.down * 1.5f,  
            criticalHitText.GetLocalizedString(), 
            1f, 
            120, 
            0f);

        Main.UIFeedbackManager.WiggleVegetation(1f, 3f);
        Main.UIFeedbackManager.WiggleMedal();
        Main.UIFeedbackManager.SwirlParticles(1f, 0.7f);
        Main.UIFeedbackManager.PushParticlesOutward(0.1f);
        Main.UIFeedbackManager.BumpLightStrength(2f, 2f);
        Main.UIFeedbackManager.EmitDustBurstParticles();
        Main.UIFeedbackManager.PlayWheelParticlesUp();
        Main.UIFeedbackManager.PlayWheelParticlesDown();
        Main.UIFeedbackManager.ScreenShakeNew(new Vector3(1f, 1f, 0f) * 2f, 1.2f, true);
    }
    
    private void MegaCriticalFeedback(SpinnerWheel triggeringWheel)
    {
        foreach (var wheel in wheels)
        {
            if (wheel.SelectedSymbol == triggeringWheel.SelectedSymbol && wheel.Unlocked)
            {
                wheel.EmitSymbolParticles();
            }
        }

        Main.AudioManager.PlayEvent(Main.AudioManager.megaCriticalHit, this);
        Main.UIFeedbackManager.SpawnTextPopupWorldSpace(
            Main.ScreenCenterPosition,  
            megaCriticalHitText.GetLocalizedString(), 
            2f, 
            200, 
            0f);

        Main.UIFeedbackManager.WiggleVegetation(1f, 3f);
        Main.UIFeedbackManager.WiggleMedal();
        Main.UIFeedbackManager.SwirlParticles(1f, 0.7f);
        Main.UIFeedbackManager.PushLensDistortion(1f, 0.5f);
        Main.UIFeedbackManager.PushParticlesOutward(0.1f);
        Main.UIFeedbackManager.BumpLightStrength(0.5f, 1f);
        Main.UIFeedbackManager.EmitDustBurstParticles();
        Main.UIFeedbackManager.PlayFireWorks(3, 0.07f, 10);
        Main.UIFeedbackManager.PlayWheelParticlesUp();
        Main.UIFeedbackManager.PlayWheelParticlesDown();
        Timing.InvokeDelayed(() => { Main.UIFeedbackManager.PlayWheelParticlesUp(); Main.UIFeedbackManager.PlayWheelParticlesDown(); }, 0.5f);
        Main.LightBulbManager.RunMarqueeLightsCircle(4, 0.25f, 0.7f, false, false, 0.3f);
        Main.UIFeedbackManager.ScreenShakeNew(new Vector3(1f, 1f, 0f) * 3f, 1.3f, true);
    }
}
