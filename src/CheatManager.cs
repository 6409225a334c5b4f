/*
 * Runs a hidden developer cheat system driven by keyboard input polled each frame. Start combines
 * the inspector cheats with generated entries for forcing slot symbol outcomes, adding power-ups
 * and flipping toggle targets, then builds one UI label per entry. Update tracks three typed key
 * sequences, each advanced one key at a time within a five-second window: one switches the cheats
 * and their label panel on or off, one opens the analysis directory and one toggles the in-game
 * console. While cheats are on, a matching key press invokes the entry's action, plays a sound and
 * flags the current run as cheated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class CheatManager : MonoBehaviour
{
    /// <summary>
    /// One bindable cheat: pressing keyCode invokes action, and when holdKey is set, keyToHold must
    /// be held down at the same time. Entries with keyCode None and no action serve only as spacer
    /// or heading rows in the label list.
    /// </summary>
    [Serializable]
    public class CheatCode
    {
        public string name;
        public KeyCode keyCode;
        public bool holdKey;
        public KeyCode keyToHold;
        public UnityEvent action;
    }

    /// <summary>
    /// Inspector-defined cheats; Start sorts them and appends generated entries, so at runtime this
    /// also holds the generated cheats, gaps and headings.
    /// </summary>
    [HeaderAttribute("Cheat Codes")]
    public CheatCode[] cheatCodes;
    
    /// <summary>
    /// Inspector setup that SetupTogglerCheats turns into a cheat; each trigger flips every
    /// non-null target's active state and invokes onToggle only when the action flag is set.
    /// </summary>
    [Serializable]
    private class TogglerSetup
    {
        public string toggleName;
        public KeyCode keyCode;
        public GameObject[] targets;
        public bool action;
        public UnityEvent onToggle;
    }

    [HeaderAttribute("Toggle Setups")]
    [SerializeField]
    private TogglerSetup[] togglerSetups;

    [HeaderAttribute("Debug")]
    [SerializeField]
    private GameObject labelsParent;
    [SerializeField]
    private Transform labelsLayoutGroup;
    [SerializeField]
    private TMPro.TextMeshProUGUI labelPrefab;
    [SerializeField]
    private bool debugPrints = false;
    
    // Other cheat codes

    public KeyCode keyCodeGainScore = KeyCode.K;
    public int gainScore = 50;

    public KeyCode keyCodeGameOver = KeyCode.O;

    public KeyCode keyCodeUnlock = KeyCode.U;

    public KeyCode keyCodeDefeatCurrentBoss = KeyCode.K;
    
    /// <summary>
    /// Sequence typed to switch cheats on or off; currentEnablerIndex is the position of the next
    /// expected key, and enablerTimer holds the seconds left before that progress is discarded.
    /// </summary>
    private KeyCode[] enableCheatCodesList = new KeyCode[]
    {
        KeyCode.C,
        KeyCode.H,
        KeyCode.E,
        KeyCode.A,
        KeyCode.T
    };
    private int currentEnablerIndex = 0;
    private float enablerTimer = 5f;
    /// <summary>
    /// Gates every cheat-code trigger in Update; serialized so its state shows in the inspector.
    /// </summary>
    [SerializeField]
    private bool cheatsEnabled;
    
    /// <summary>
    /// Sequence that opens the analysis directory, with its own index and timer working like the
    /// enabler's.
    /// </summary>
    private KeyCode[] showStatsList = new KeyCode[]
    {
        KeyCode.S,
        KeyCode.T,
        KeyCode.A,
        KeyCode.T,
        KeyCode.S
    };
    private int currentStatsIndex = 0;
    private float showStatsTimer = 5f;

    /// <summary>
    /// Sequence that toggles the in-game console, tracked the same way.
    /// </summary>
    private KeyCode[] showConsoleList = new KeyCode[]
    {
        KeyCode.C,
        KeyCode.O,
        KeyCode.N,
        KeyCode.S,
        KeyCode.O,
        KeyCode.L,
        KeyCode.E
    };
    private int currentConsoleIndex = 0;
    private float showConsoleTimer = 5f;
    
    /// <summary>
    /// When false, triggered cheats skip the cheat-used sound; flipped by ToggleCheatSounds.
    /// </summary>
    private bool cheatSounds = true;
    
    /// <summary>
    /// Sorts only the inspector cheats by key, because the generated entries are appended
    /// afterwards in section order (symbols, power-ups, toggles), each section preceded by a gap
    /// and a heading. The order of cheatCodes is both the label order and the order in which cheats
    /// are checked. Destroy is deferred to the end of the frame, so destroying children while
    /// iterating over them does not disturb the loop.
    /// </summary>
    private void Start()
    {
        // Sort them by key
        this.cheatCodes = cheatCodes.OrderBy(c => c.keyCode).ToArray();
        
        // Dynamically add slot symbols
        SetupSlotSymbolCheats();
        
        // Dynamically add power-ups
        SetupPowerUpAddingCheats();
        
        // .. and togglers
        SetupTogglerCheats();
        
        // Generate Debug
        foreach (Transform child in labelsLayoutGroup)
        {
            Destroy(child.gameObject);
        }
        
        foreach (var cheat in cheatCodes)
        {
            // One label per entry, including gaps and headings, so the labels follow the
            // cheatCodes order.
            var newDebugLabel = Instantiate(labelPrefab, labelsLayoutGroup); 
            
            // Example: Alpha3 becomes [3], while KeyCode.None gives no key text, so headings and
            // gaps show only their name.
            string key = (cheat.keyCode != KeyCode.None) ? "[" + cheat.keyCode.ToString().Replace("Alpha", "") + "]" : "";
            // A generated symbol cheat on Alpha3 with hold key S reads "[S] + [3] force outcome
            // ...", and Keypad5 is shown as [Num 5] after the replace below.
            string text = (cheat.holdKey ? $"[{cheat.keyToHold}] + " : "") + key + " " + cheat.name;
            newDebugLabel.text = text.Replace("Keypad", "Num ");
        }
        
        // Labels start hidden; Update shows them when the enabling sequence turns cheats on.
        labelsParent.SetActive(false);
    }

    /// <summary>
    /// Sequence tracking runs whether or not cheats are enabled, which is what lets the enabler
    /// turn them on.
    /// </summary>
    private void Update()
    {
        // On any key press, each sequence whose next expected key was not pressed restarts at 0
        // before the advancing checks further down. Example: typing C then C advances the enabler
        // to 1; the second C resets it to 0, and the check below then matches C at index 0,
        // leaving it at 1.
        if (Input.anyKeyDown)
        {
            bool enablerKeyPressed = currentEnablerIndex < enableCheatCodesList.Length
                && Input.GetKeyDown(enableCheatCodesList[currentEnablerIndex]);
            
            bool statsKeyPressed = currentStatsIndex < showStatsList.Length
                && Input.GetKeyDown(showStatsList[currentStatsIndex]);
            
            bool consoleKeyPressed = currentConsoleIndex < showConsoleList.Length
                && Input.GetKeyDown(showConsoleList[currentConsoleIndex]);
            
            if (!enablerKeyPressed)
            {
                currentEnablerIndex = 0;
            }
            if (!statsKeyPressed)
            {
                currentStatsIndex = 0;
            }
            if (!consoleKeyPressed)
            {
                currentConsoleIndex = 0;
            }
        }

        if (cheatsEnabled)
        {
            bool actionDone = false;
            
            // First pass handles only hold-key cheats, so a combination such as S+1 takes priority
            // over a plain cheat bound to 1. Every hold cheat whose key was pressed while its hold
            // key is down fires, not only the first.
            foreach (CheatCode cheatCode in cheatCodes)
            {
                if (cheatCode.holdKey)
                {
                    if (Input.GetKeyDown(cheatCode.keyCode))
                    {
                        if (!cheatCode.holdKey || Input.GetKey(cheatCode.keyToHold))
                        {
                            if (debugPrints)
                            {
                                Debug.Log("Cheat code triggered: " + cheatCode.name, gameObject);
                            }
                            // Each trigger plays the cheat-used sound if enabled, invokes the
                            // action (null-safe, so label-only entries do nothing) and marks the
                            // current run analysis as cheated when one exists.
                            if (cheatSounds)
                            {
                                Main.AudioManager.PlayEvent(Main.AudioManager.cheatUsed, this);
                            }
                            cheatCode.action?.Invoke();
                            if (Main.AnalysisManager.CurrentRunAnalysis != null)
                            {
                                Main.AnalysisManager.CurrentRunAnalysis.cheats = true;
                            }
                            // Suppresses the plain-key pass below for this frame.
                            actionDone = true;
                        }
                    }
                }
            }
            
            /*
             * Hold key cheats first; in case a hold combination is also triggered 
             * without holding the key, only the one holding the key will trigger
             */
            if (!actionDone)
            {
                // Runs only if no hold cheat fired; these cheats fire on the key alone, which
                // includes toggles bound to T.
                foreach (CheatCode cheatCode in cheatCodes)
                {
                    if (!cheatCode.holdKey)
                    {
                        if (Input.GetKeyDown(cheatCode.keyCode))
                        {
                            if (!cheatCode.holdKey || Input.GetKey(cheatCode.keyToHold))
                            {
                                if (debugPrints)
                                {
                                    Debug.Log("Cheat code triggered: " + cheatCode.name, gameObject);
                                }
                                if (cheatSounds)
                                {
                                    Main.AudioManager.PlayEvent(Main.AudioManager.cheatUsed, this);
                                }
                                cheatCode.action?.Invoke();
                                if (Main.AnalysisManager.CurrentRunAnalysis != null)
                                {
                                    Main.AnalysisManager.CurrentRunAnalysis.cheats = true;
                                }
                            }
                        }
                    }
                }
            }
            
        }
        
        // Enable debug cheats code
        if (currentEnablerIndex < enableCheatCodesList.Length
            && Input.GetKeyDown(enableCheatCodesList[currentEnablerIndex]))
        {
            if (debugPrints)
            {
                Debug.Log($"Step {currentEnablerIndex} of enabling cheats.");
            }
            // Each correct key refreshes the five-second window, so every key must follow the
            // previous one within five seconds, not the whole sequence.
            enablerTimer = 5f;
            currentEnablerIndex++;
        }
        
        // Completing the sequence flips both cheatsEnabled and the label panel, so typing it again
        // turns them off.
        if (currentEnablerIndex >= enableCheatCodesList.Length)
        {
            currentEnablerIndex = 0;

            if (!cheatsEnabled)
            {
                UnityEngine.Debug.Log("Cheats enabled, you little sneak.");
                cheatsEnabled = true;
                labelsParent.SetActive(true);
            }
            else
            {
                UnityEngine.Debug.Log("Cheats disabled.");
                cheatsEnabled = false;
                labelsParent.SetActive(false);
            }
        }
        
        // Counts down in unscaled time so the window also runs while the game is paused; the stats
        // and console timers below use scaled Time.deltaTime.
        enablerTimer -= Time.unscaledDeltaTime;
        if (enablerTimer <= 0)
        {
            currentEnablerIndex = 0;
        }
        
        // Enable stats cheats code
        if (currentStatsIndex < showStatsList.Length
            && Input.GetKeyDown(showStatsList[currentStatsIndex]))
        {
            if (debugPrints)
            {
                Debug.Log($"Step {currentStatsIndex} of showing stats.");
            }
            showStatsTimer = 5f;
            currentStatsIndex++;
        }
        if (currentStatsIndex >= showStatsList.Length)
        {
            UnityEngine.Debug.Log("Showing stats.");
            // Opens the analysis directory once per completed sequence and then restarts the
            // sequence.
            Main.AnalysisManager.OpenAnalysisDirectory();
            currentStatsIndex = 0;
        }
        showStatsTimer -= Time.deltaTime;
        if (showStatsTimer <= 0)
        {
            currentStatsIndex = 0;
        }

        // Enable ingame console
        if (currentConsoleIndex < showConsoleList.Length
            && Input.GetKeyDown(showConsoleList[currentConsoleIndex]))
        {
            if (debugPrints)
            {
                Debug.Log($"Step {currentConsoleIndex} of showing console.");
            }
            showConsoleTimer = 5f;
            currentConsoleIndex++;
        }
        
        if (currentConsoleIndex >= showConsoleList.Length)
        {
            UnityEngine.Debug.Log("Showing ingame console.");
            // Each completed console sequence toggles the in-game console's visibility.
            Main.InGameConsole.ToggleVisual();
            currentConsoleIndex = 0;
        }
        showConsoleTimer -= Time.deltaTime;
        if (showConsoleTimer <= 0)
        {
            currentConsoleIndex = 0;
        }
    }

    
    /// <summary>
    /// Appends a heading, a clear-queue cheat on S+0, then one force-outcome cheat per slot symbol,
    /// ordered equipment first and then by unlockFromLevel ascending.
    /// </summary>
    private void SetupSlotSymbolCheats()
    {
        AddTitleToLabels("___ FORCE SYMBOL OUTCOME ___");
        
        // Add a first one for clearing
        var clearOverrideOutcome = new CheatCode()
        {
            name = "clear override queue",
            keyCode = KeyCode.Alpha0,
            holdKey = true,
            keyToHold = KeyCode.S,
            action = new UnityEvent()
        };
        clearOverrideOutcome.action.AddListener(() =>
        {
            Main.SpinnerWheelManager.ClearOverrideOutcome();
        });
        // hooray for stupid C#
        Array.Resize(ref cheatCodes, cheatCodes.Length + 1);
        // Array.Resize copies into a new array one element longer, and the new last slot takes the
        // entry; every generated entry is appended this way.
        cheatCodes[cheatCodes.Length - 1] = clearOverrideOutcome;
        
        List<SlotSymbol> slotSymbols = new List<SlotSymbol>(Main.BalancingConfig.AllSlotSymbols);
        slotSymbols = slotSymbols.OrderByDescending(a => a.IsEquipment).ThenBy(a => a.unlockFromLevel).ToList();
        
        for (int i = 0; i < slotSymbols.Count; i++)
        {
            // Copied per iteration because all the lambdas share the for-loop variable; without
            // the copy every listener would see the final value of i.
            int symbolIndex = i;
            
            // Maps i cyclically onto Alpha1..Alpha9: i=0 gives Alpha1, i=8 gives Alpha9, and i=9
            // gives Alpha1 again.
            KeyCode keyCode = (KeyCode)((int)KeyCode.Alpha0 + (i % 9) + 1);
            KeyCode keyToHold = KeyCode.S;
            // The hold key selects the bank of nine: S for 0-8, D for 9-17, F for 18-26 and A from
            // 27 onwards; for example, i=10 becomes D+2.
            if (i >= 9)
            {
                keyToHold = KeyCode.D;
            }
            if (i >= 18)
            {
                keyToHold = KeyCode.F;
            }
            if (i >= 27)
            {
                keyToHold = KeyCode.A;
            }
            
            var cheatCode = new CheatCode()
            {
                name = $"force outcome {slotSymbols[symbolIndex].DisplayName.ToLower()}",
                keyCode = keyCode,
                keyToHold = keyToHold,
                holdKey = true,
                action = new UnityEvent()
            };
            
            cheatCode.action.AddListener(() =>
            {
                if (debugPrints)
                {
                    Debug.Log("Cheat code triggered: Force outcome " + slotSymbols[symbolIndex].DisplayName, gameObject);
                }
                
                // Queues this symbol as a forced outcome on the spinner wheel; the S+0 cheat
                // clears that queue.
                Main.SpinnerWheelManager.OverrideNextSymbolOutcome(slotSymbols[symbolIndex]);
                if (Main.AnalysisManager.CurrentRunAnalysis != null)
                {
                    Main.AnalysisManager.CurrentRunAnalysis.cheats = true;
                }
            });
            
            // hooray for stupid C#
            Array.Resize(ref cheatCodes, cheatCodes.Length + 1);
            cheatCodes[cheatCodes.Length - 1] = cheatCode; 
        }
    }
    
    /// <summary>
    /// Appends a heading and one cheat per power-up, sorted by unlockFromLevel, using the same
    /// digit mapping as the symbols with hold key P for the first nine and L for the rest; for
    /// example, i=12 becomes L+4.
    /// </summary>
    private void SetupPowerUpAddingCheats()
    {
        AddTitleToLabels("___ ADD POWERUPS ___");
        
        List<PowerUp> powerUps = new List<PowerUp>(Main.BalancingConfig.AllPowerUps);
        powerUps = powerUps.OrderBy(a => a.unlockFromLevel).ToList();
        
        for (int i = 0; i < powerUps.Count; i++)
        {
            // Copied for the same closure reason as symbolIndex.
            int powerUpIndex = i;
            
            KeyCode keyCode = (KeyCode)((int)KeyCode.Alpha0 + (i % 9) + 1);
            KeyCode keyToHold = KeyCode.P;
            if (i >= 9)
            {
                keyToHold = KeyCode.L;
            }
            
            var cheatCode = new CheatCode()
            {
                name = $"add powerup {powerUps[powerUpIndex].displayName.ToLower()}",
                keyCode = keyCode,
                keyToHold = keyToHold,
                holdKey = true,
                action = new UnityEvent()
            };
            
            cheatCode.action.AddListener(() =>
            {
                if (debugPrints)
                {
                    Debug.Log("Cheat code triggered: Add Powerup " + powerUps[powerUpIndex].displayName, gameObject);
                }
                
                Main.PowerUpsManager.CheatAddPowerup(powerUps[powerUpIndex]);
                if (Main.AnalysisManager.CurrentRunAnalysis != null)
                {
                    Main.AnalysisManager.CurrentRunAnalysis.cheats = true;
                }
            });
            
            Array.Resize(ref cheatCodes, cheatCodes.Length + 1);
            cheatCodes[cheatCodes.Length - 1] = cheatCode; 
        }
    }
    
    /// <summary>
    /// Turns each TogglerSetup into a cheat held with LeftShift, except entries bound to T, which
    /// fire on the key alone.
    /// </summary>
    private void SetupTogglerCheats()
    {
        AddTitleToLabels("___ TOGGLE ON / OFF ___");
        
        for (int j = 0; j < togglerSetups.Length; j++)
        {
            // Declared inside the loop, so each listener captures its own setup.
            TogglerSetup togglerSetup = togglerSetups[j];
            
            CheatCode cheat = new CheatCode()
            {
                name = togglerSetup.toggleName.ToLower(),
                keyCode = togglerSetup.keyCode,
                holdKey = (togglerSetup.keyCode == KeyCode.T) ? false : true,
                keyToHold = KeyCode.LeftShift,
                action = new UnityEvent()
            };
            
            cheat.action.AddListener(() =>
            {
                if (debugPrints)
                {
                    Debug.Log("Toggled: " + togglerSetup.toggleName);       
                }
                
                foreach (var target in togglerSetup.targets)
                {
                    // Unity's bool conversion skips targets that are unassigned or destroyed.
                    if (target)
                    {
                        // Flips each target on its own, so targets that start in different states
                        // keep their relative states.
                        target.SetActive(!target.activeSelf);
                    }
                }

                if (togglerSetup.action)
                {
                    togglerSetup.onToggle?.Invoke();
                }
            });
            
            // hooray for stupid C#
            System.Array.Resize(ref cheatCodes, cheatCodes.Length + 1);
            cheatCodes[cheatCodes.Length - 1] = cheat;
        }
    }

    /// <summary>
    /// Appends spaceBefore gap entries named with a single space, then the heading entry; these
    /// have no key or action and only add rows to the label list. With the default of 1, each
    /// section gets one blank row above its heading.
    /// </summary>
    private void AddTitleToLabels(string title, int spaceBefore = 1)
    {
        for (int i = 0; i < spaceBefore; i++)
        {
            // Add an empty cheat code label as gap 
            var gapEntry = new CheatCode()
            {
                name = " "
            };
            // hooray for stupid C#
            Array.Resize(ref cheatCodes, cheatCodes.Length + 1);
            cheatCodes[cheatCodes.Length - 1] = gapEntry;   
        }
        
        // Add title
        var titleEntry = new CheatCode()
        {
            name = title
        };
        // hooray for stupid C#
        Array.Resize(ref cheatCodes, cheatCodes.Length + 1);
        cheatCodes[cheatCodes.Length - 1] = titleEntry;
    }

    /// <summary>
    /// Flips whether triggered cheats play the cheat-used sound.
    /// </summary>
    public void ToggleCheatSounds()
    {
        cheatSounds = !cheatSounds;
    }
}
