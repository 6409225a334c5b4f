/*
 * Drives a staged tutorial by listening to game-state events from Main.GameManager and, for each
 * stage, showing or closing one serialized group of TutorialNote objects. Showing a group
 * activates only the notes whose UniqueGUID is not yet in the saved
 * TutorialProgress.tutorialsShown list. A note adds its GUID to that list through MarkNoteAsClosed
 * when it closes. The per-group done flags live only in memory; a flag is set when a close call
 * finds at least one note of its group active, and after that the group's show and close calls do
 * nothing. The manager also counts turns played in the saved progress, forces the outcome of the
 * first recorded spin, and derives an extra execution delay that shrinks over the early turns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Each array holds one tutorial stage's notes, and its order sets the order of the staggered
    /// show and close animations for that stage.
    /// </summary>
    [SerializeField] TutorialNote[] tutorialNotesEquipmentSelection;
    [SerializeField] TutorialNote[] tutorialNotesFirstSpin;
    [SerializeField] TutorialNote[] tutorialNotesSecondSpin;
    [SerializeField] TutorialNote[] tutorialNotesThirdSpin;
    [SerializeField] TutorialNote[] tutorialNotesUpgradeShop;
    [SerializeField] TutorialNote[] tutorialNotesSymbolInventory;
    [SerializeField] TutorialNote[] tutorialNotesPowerUpsShop;
    [SerializeField] TutorialNote[] tutorialNotesFirstPowerUpsPhase;
    [SerializeField] TutorialNote[] tutorialNotesModShop;

    /// <summary>
    /// Container for the note objects; Start turns it on.
    /// </summary>
    [SerializeField] Transform tutorialNotesParent;

    /// <summary>
    /// Symbol outcomes forced onto the wheel, one OverrideNextSymbolOutcome call each in array
    /// order, when the saved turn count is still zero at spin start.
    /// </summary>
    [SerializeField] SpinnerWheelManager.SymbolOutcomeOverride[] overrideFirstOutcomeSymbols;
    [SerializeField] bool debugPrints;

    /// <summary>
    /// Per-stage flags that are not saved: they start false with each new instance and are cleared
    /// again by ResetTutorialsShown. True means the group was found active at a close call or was
    /// marked seen, and it blocks both the group's show and close methods.
    /// </summary>
    bool tutorialNotesEquipmentSelectionDone;
    bool tutorialNotesFirstSpinDone;
    bool tutorialNotesSecondSpinDone;
    bool tutorialNotesThirdSpinDone;
    bool tutorialNotesUpgradeShopDone;
    bool tutorialNotesSymbolInventoryDone;
    bool tutorialNotesPowerUpsShopDone;
    bool tutorialNotesFirstPowerUpsPhaseDone;
    bool tutorialNotesModShopDone;

    /// <summary>
    /// These two values feed the ramp computed in HandleSpinningEnter;
    /// currentAdditionalExecutionTime holds its latest result and is read through
    /// CurrentAdditionalExecutionTime.
    /// </summary>
    [SerializeField] int turnsWithSlowerExecution = 5;
    [SerializeField] float additionalExecutionTime = 0.3f;
    [SerializeField] float currentAdditionalExecutionTime;

    public SpinnerWheelManager.SymbolOutcomeOverride[] OverrideFirstOutcomeSymbols { get => overrideFirstOutcomeSymbols; }
    public float CurrentAdditionalExecutionTime { get => currentAdditionalExecutionTime; }

    void Start()
    {
        tutorialNotesParent.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        // Subscriptions happen only if Main.GameManager exists when this component is enabled; if
        // it does not, no tutorial events reach this object until it is enabled again.
        if (Main.GameManager)
        {
            Main.GameManager.OnEquipmentSelectEnter += HandleEquipmentSelectEnter;
            Main.GameManager.OnUpgradeShopEnter += HandleUpgradeShopEnter;
            Main.GameManager.OnSpinningEnter += HandleSpinningEnter;
            Main.GameManager.OnUsePowerUpsEnter += HandlePowerUpsPhaseEnter;
            Main.GameManager.OnExecutingSlotsExit += HandleExecutingSlotsExit;

            Main.GameManager.OnEquipmentSelectExit += HandleEquipmentSelectExit;
            Main.GameManager.OnUpgradeShopExit += HandleUpgradeShopExit;
            Main.GameManager.OnUsePowerUpsExit += HandleUsePowerUpsExit;

            Main.GameManager.OnEncounterDefeatEnter += HandleEncounterDefeatEnter;

            Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
            Main.GameManager.OnGameOverExit += HandleGameOverExit;
        }
    }

    void OnDisable()
    {
        // Mirrors every subscription made in OnEnable, so no handler stays attached to the game
        // manager after this component is disabled.
        if (Main.GameManager)
        {
            Main.GameManager.OnEquipmentSelectEnter -= HandleEquipmentSelectEnter;
            Main.GameManager.OnUpgradeShopEnter -= HandleUpgradeShopEnter;
            Main.GameManager.OnSpinningEnter -= HandleSpinningEnter;
            Main.GameManager.OnUsePowerUpsEnter -= HandlePowerUpsPhaseEnter;
            Main.GameManager.OnExecutingSlotsExit -= HandleExecutingSlotsExit;

            Main.GameManager.OnEquipmentSelectExit -= HandleEquipmentSelectExit;
            Main.GameManager.OnUpgradeShopExit -= HandleUpgradeShopExit;
            Main.GameManager.OnUsePowerUpsExit -= HandleUsePowerUpsExit;

            Main.GameManager.OnEncounterDefeatEnter -= HandleEncounterDefeatEnter;

            Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
            Main.GameManager.OnGameOverExit -= HandleGameOverExit;
        }
    }

    #region Event Handler

    void HandleEquipmentSelectEnter()
    {
        if (!tutorialNotesEquipmentSelectionDone)
        {
            ShowTutorialEquipmentSelection();
        }
    }

    /// <summary>
    /// Both groups can open on the same shop visit. The power-ups shop group waits until the saved
    /// progress allows buying power-ups, and it is offered again on each later visit until its done
    /// flag is set.
    /// </summary>
    void HandleUpgradeShopEnter()
    {
        if (!tutorialNotesUpgradeShopDone)
        {
            ShowTutorialUpgradeShop();
        }

        if (!tutorialNotesPowerUpsShopDone)
        {
            if (Main.SaveGameManager.TutorialProgress.canBuyPowerUps)
            {
                ShowTutorialPowerUpsShop();
            }
        }
    }

    void HandleSpinningEnter()
    {
        // A zero count here means no spin has been recorded in the saved progress yet, so the
        // forced outcomes apply to that first spin only.
        if (Main.SaveGameManager.TutorialProgress.turnsPlayed == 0)
        {
            foreach (var overrideSymbol in OverrideFirstOutcomeSymbols)
            {
                Main.SpinnerWheelManager.OverrideNextSymbolOutcome(overrideSymbol);
            }
        }

        // Incremented and saved before anything below reads it, so the turn checks and the delay
        // ramp already count this spin.
        Main.SaveGameManager.TutorialProgress.turnsPlayed++;
        Main.SaveGameManager.SaveTutorialProgress();

        // The extra time falls linearly to zero over the first turns. With the defaults 5 and 0.3,
        // turn 1 gives (1 - 1/5) × 0.3 = 0.24 and turn 4 gives 0.06; from turn 5 on, the ratio
        // clamps to 1 and the result is 0.
        currentAdditionalExecutionTime = (1f - Mathf.Clamp01((float)Main.SaveGameManager.TutorialProgress.turnsPlayed / (float)turnsWithSlowerExecution)) * additionalExecutionTime;

        // The first-spin group is offered on every spin until a close marks it done. The second
        // and third groups start on the second and third recorded spins, and because turnsPlayed
        // is saved, those spins are counted across sessions.
        if (!tutorialNotesFirstSpinDone)
        {
            ShowTutorialFirstSpin();
        }
        if (!tutorialNotesSecondSpinDone)
        {
            if (Main.SaveGameManager.TutorialProgress.turnsPlayed >= 2)
            {
                ShowTutorialSecondSpin();
            }
        }
        if (!tutorialNotesThirdSpinDone)
        {
            if (Main.SaveGameManager.TutorialProgress.turnsPlayed >= 3)
            {
                ShowTutorialThirdSpin();
            }
        }
    }

    /// <summary>
    /// The first power-ups phase group is shown only when at least one power-up is active;
    /// HandleUsePowerUpsExit applies the same test before closing it.
    /// </summary>
    void HandlePowerUpsPhaseEnter()
    {
        if (!tutorialNotesFirstPowerUpsPhaseDone)
        {
            if (Main.PowerUpsManager.ActivePowerUpsCount > 0)
            {
                ShowTutorialFirstPowerUpsPhase();
            }
        }
    }

    /// <summary>
    /// The mod shop group opens when leaving game over. HandleGameOverEnter leaves it out of its
    /// closes, and closing it is left to the public CloseTutorialNotesModShop.
    /// </summary>
    void HandleGameOverExit()
    {
        if (!tutorialNotesModShopDone)
        {
            ShowTutorialModShop();
        }
    }

    /// <summary>
    /// Closes every group except the mod shop one when a run ends, so no tutorial note stays open
    /// into the game-over state.
    /// </summary>
    void HandleGameOverEnter()
    {
        CloseTutorialNotesEquipmentScreen();
        CloseTutorialNotesFirstSpin();
        CloseTutorialNotesSecondSpin();
        CloseTutorialNotesThirdSpin();
        CloseTutorialNotesUpgradeShop();
        CloseTutorialNotesSymbolInventory();
        CloseTutorialNotesPowerUpsShop();
        CloseTutorialNotesFirstPowerUpsPhase();
    }

    void HandleEquipmentSelectExit()
    {
        CloseTutorialNotesEquipmentScreen();
    }

    /// <summary>
    /// The power-ups shop group is closed only when buying power-ups is allowed, the same condition
    /// under which HandleUpgradeShopEnter shows it; otherwise its done flag stays false.
    /// </summary>
    void HandleUpgradeShopExit()
    {
        CloseTutorialNotesUpgradeShop();
        CloseTutorialNotesSymbolInventory();
        if (Main.SaveGameManager.TutorialProgress.canBuyPowerUps)
        {
            CloseTutorialNotesPowerUpsShop();
        }
    }

    void HandleExecutingSlotsExit()
    {
        // Skipped once all three spin groups are done; each close call below also returns early
        // for any group already done.
        if (!tutorialNotesFirstSpinDone || !tutorialNotesSecondSpinDone || !tutorialNotesThirdSpinDone)
        {
            // Any of three conditions closes the spin groups: no current encounter, the current
            // encounter flagged Defeated, or at least 5 attacks executed in it. For example, a
            // live encounter with AttacksExecuted at 3 that is not defeated leaves the notes open
            // into the next spin.
            bool defeatedInThisRoundProbably = (Main.EncounterManager.CurrentEncounter != null && Main.EncounterManager.CurrentEncounter.Defeated);
            bool encounterWasBeaten = Main.EncounterManager.CurrentEncounter == null;
            bool comboFinished = Main.EncounterManager.CurrentEncounter != null && Main.EncounterManager.CurrentEncounter.AttacksExecuted >= 5;
            if (encounterWasBeaten || comboFinished || defeatedInThisRoundProbably)
            {
                CloseTutorialNotesFirstSpin();
                CloseTutorialNotesSecondSpin();
                CloseTutorialNotesThirdSpin();
            }
        }
    }

    private void HandleEncounterDefeatEnter()
    {
        // Runs until all three spin groups are done, so the second and third groups, shown on later
        // turns, still close after the first-spin group has.
        if (!tutorialNotesFirstSpinDone || !tutorialNotesSecondSpinDone || !tutorialNotesThirdSpinDone)
        {
            CloseTutorialNotesFirstSpin();
            CloseTutorialNotesSecondSpin();
            CloseTutorialNotesThirdSpin();
        }
    }

    /// <summary>
    /// Closes the first power-ups phase group only under the same active-power-up test used to show
    /// it.
    /// </summary>
    void HandleUsePowerUpsExit()
    {
        if (Main.PowerUpsManager.ActivePowerUpsCount > 0)
        {
            CloseTutorialNotesFirstPowerUpsPhase();
        }
    }

    #endregion Event Handler

    #region Show Tutorials

    /// <summary>
    /// Each Show method repeats the done check made by its handler, so direct callers are held to
    /// it too. The methods differ only in the group they pass and the log text.
    /// </summary>
    void ShowTutorialEquipmentSelection()
    {
        if (tutorialNotesEquipmentSelectionDone)
            return;

        if (debugPrints)
            Debug.Log("Showing Equipment Selection tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesEquipmentSelection);
    }

    void ShowTutorialUpgradeShop()
    {
        if (tutorialNotesUpgradeShopDone)
            return;

        if (debugPrints)
            Debug.Log("Showing Upgrade Shop tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesUpgradeShop);
    }

    void ShowTutorialFirstSpin()
    {
        if (tutorialNotesFirstSpinDone)
            return;

        if (debugPrints)
            Debug.Log("Showing First Spin tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesFirstSpin);
    }

    void ShowTutorialSecondSpin()
    {
        if (tutorialNotesSecondSpinDone)
            return;

        if (debugPrints)
            Debug.Log("Showing Second Spin tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesSecondSpin);
    }

    void ShowTutorialThirdSpin()
    {
        if (tutorialNotesThirdSpinDone)
            return;

        if (debugPrints)
            Debug.Log("Showing Third Spin tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesThirdSpin);
    }

    /// <summary>
    /// Public so other code can open the symbol inventory group; no event handler in this class
    /// opens it, while HandleUpgradeShopExit closes it.
    /// </summary>
    public void ShowTutorialSymbolInventory()
    {
        if (tutorialNotesSymbolInventoryDone)
            return;

        if (debugPrints)
            Debug.Log("Showing Symbol Inventory tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesSymbolInventory);
    }

    /// <summary>
    /// Also called from HandleUpgradeShopEnter after its canBuyPowerUps check; a direct call skips
    /// that check.
    /// </summary>
    public void ShowTutorialPowerUpsShop()
    {
        if (tutorialNotesPowerUpsShopDone)
            return;

        if (debugPrints)
            Debug.Log("Showing Power-Ups Shop tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesPowerUpsShop);
    }

    void ShowTutorialFirstPowerUpsPhase()
    {
        if (tutorialNotesFirstPowerUpsPhaseDone)
            return;

        if (debugPrints)
            Debug.Log("Showing First Power-Ups Phase tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesFirstPowerUpsPhase);
    }

    public void ShowTutorialModShop()
    {
        if (tutorialNotesModShopDone)
            return;

        if (debugPrints)
            Debug.Log("Showing Mod Shop tutorial.", this.gameObject);

        ShowTutorialNotes(tutorialNotesModShop);
    }

    #endregion Show Tutorials

    #region Close Tutorials

    /// <summary>
    /// Each Close method sets its done flag from the result of CloseTutorialNotes, so a group with
    /// no active note stays not done and can still be shown and closed later.
    /// </summary>
    void CloseTutorialNotesEquipmentScreen()
    {
        if (tutorialNotesEquipmentSelectionDone)
            return;

        if (debugPrints)
            Debug.Log("Closing Equipment Selection tutorial notes.", this.gameObject);

        tutorialNotesEquipmentSelectionDone = CloseTutorialNotes(tutorialNotesEquipmentSelection);
    }

    void CloseTutorialNotesFirstSpin()
    {
        if (tutorialNotesFirstSpinDone)
            return;

        if (debugPrints)
            Debug.Log("Closing First Spin tutorial notes.", this.gameObject);

        tutorialNotesFirstSpinDone = CloseTutorialNotes(tutorialNotesFirstSpin);
    }

    void CloseTutorialNotesSecondSpin()
    {
        if (tutorialNotesSecondSpinDone)
            return;

        if (debugPrints)
            Debug.Log("Closing Second Spin tutorial notes.", this.gameObject);

        tutorialNotesSecondSpinDone = CloseTutorialNotes(tutorialNotesSecondSpin);
    }

    void CloseTutorialNotesThirdSpin()
    {
        if (tutorialNotesThirdSpinDone)
            return;

        if (debugPrints)
            Debug.Log("Closing Third Spin tutorial notes.", this.gameObject);

        tutorialNotesThirdSpinDone = CloseTutorialNotes(tutorialNotesThirdSpin);
    }

    public void CloseTutorialNotesUpgradeShop()
    {
        if (tutorialNotesUpgradeShopDone)
            return;

        if (debugPrints)
            Debug.Log("Closing Upgrade Shop tutorial notes.", this.gameObject);

        tutorialNotesUpgradeShopDone = CloseTutorialNotes(tutorialNotesUpgradeShop);
    }

    void CloseTutorialNotesSymbolInventory()
    {
        if (tutorialNotesSymbolInventoryDone)
            return;

        if (debugPrints)
            Debug.Log("Closing Symbol Inventory tutorial notes.", this.gameObject);

        tutorialNotesSymbolInventoryDone = CloseTutorialNotes(tutorialNotesSymbolInventory);
    }

    void CloseTutorialNotesPowerUpsShop()
    {
        if (tutorialNotesPowerUpsShopDone)
            return;

        if (debugPrints)
            Debug.Log("Closing Power-Ups Shop tutorial notes.", this.gameObject);

        tutorialNotesPowerUpsShopDone = CloseTutorialNotes(tutorialNotesPowerUpsShop);
    }

    void CloseTutorialNotesFirstPowerUpsPhase()
    {
        if (tutorialNotesFirstPowerUpsPhaseDone)
            return;

        if (debugPrints)
            Debug.Log("Closing First Power-Ups Phase tutorial notes.", this.gameObject);

        tutorialNotesFirstPowerUpsPhaseDone = CloseTutorialNotes(tutorialNotesFirstPowerUpsPhase);
    }

    public void CloseTutorialNotesModShop()
    {
        if (tutorialNotesModShopDone)
            return;

        if (debugPrints)
            Debug.Log("Closing Mod Shop tutorial notes.", this.gameObject);

        tutorialNotesModShopDone = CloseTutorialNotes(tutorialNotesModShop);
    }

    #endregion Close Tutorials

    #region Helpers

    /// <summary>
    /// Closes every note of the group in array order through Timing.InvokeDelayed, 0.2 s apart (0,
    /// 0.2 and 0.4 s for three notes). It returns whether any note was active at the moment of the
    /// call, since activity is checked before scheduling. Notes that are inactive when their call
    /// runs ignore CloseNote.
    /// </summary>
    bool CloseTutorialNotes(TutorialNote[] notes)
    {
        bool anyActive = notes.Any(x => x.Active);
        float currentDelay = 0;

        foreach (TutorialNote note in notes)
        {
            Timing.InvokeDelayed(() =>
            {
                note.CloseNote();
            }, currentDelay);
            currentDelay += 0.2f;
        }
        return anyActive;
    }

    /// <summary>
    /// Replaces the saved shown list with the GUIDs of every note in all nine groups, saves it, and
    /// sets every done flag. After this, no group shows or closes in this session, and the saved
    /// GUIDs keep every note skipped in later sessions.
    /// </summary>
    public void MarkAllTutorialsAsSeen()
    {
        var guids = GetAllTutorialNoteGUIDs();

        Main.SaveGameManager.TutorialProgress.tutorialsShown = guids;
        Main.SaveGameManager.SaveTutorialProgress();

        // Also mark each internal tutorial note as done
        tutorialNotesEquipmentSelectionDone = true;
        tutorialNotesFirstSpinDone = true;
        tutorialNotesSecondSpinDone = true;
        tutorialNotesThirdSpinDone = true;
        tutorialNotesUpgradeShopDone = true;
        tutorialNotesSymbolInventoryDone = true;
        tutorialNotesPowerUpsShopDone = true;
        tutorialNotesFirstPowerUpsPhaseDone = true;
        tutorialNotesModShopDone = true;
    }

    /// <summary>
    /// Clears only the in-memory done flags and leaves the saved tutorialsShown list untouched, so
    /// notes whose GUIDs are recorded there are still skipped by ShowTutorialNotes.
    /// </summary>
    public void ResetTutorialsShown()
    {
        // Mark each internal tutorial note as not done
        tutorialNotesEquipmentSelectionDone = false;
        tutorialNotesFirstSpinDone = false;
        tutorialNotesSecondSpinDone = false;
        tutorialNotesThirdSpinDone = false;
        tutorialNotesUpgradeShopDone = false;
        tutorialNotesSymbolInventoryDone = false;
        tutorialNotesPowerUpsShopDone = false;
        tutorialNotesFirstPowerUpsPhaseDone = false;
        tutorialNotesModShopDone = false;
    }

    /// <summary>
    /// Collects GUIDs group by group; a note placed in two groups contributes its GUID twice.
    /// </summary>
    List<string> GetAllTutorialNoteGUIDs()
    {
        var guids = new List<string>();

        guids.AddRange(tutorialNotesEquipmentSelection.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesUpgradeShop.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesFirstSpin.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesSecondSpin.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesThirdSpin.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesSymbolInventory.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesPowerUpsShop.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesFirstPowerUpsPhase.Select(note => note.UniqueGUID));
        guids.AddRange(tutorialNotesModShop.Select(note => note.UniqueGUID));

        return guids;
    }

    /// <summary>
    /// Activates only the notes whose GUID is not yet in the saved shown list, 0.4 s apart and
    /// counting only the notes actually shown. With notes A, B and C where B was already shown, A
    /// opens at 0 s and C at 0.4 s. The GUID is not recorded here but only when the note closes
    /// through MarkNoteAsClosed, so a note that was shown but never closed is shown again on a
    /// later call.
    /// </summary>
    void ShowTutorialNotes(TutorialNote[] notes)
    {
        float currentDelay = 0;
        int notesNumberShown = 0;
        foreach (TutorialNote note in notes)
        {
            if (!Main.SaveGameManager.TutorialProgress.tutorialsShown.Contains(note.UniqueGUID))
            {
                if (debugPrints)
                    Debug.Log("SHOWING Tutorial Note " + note.gameObject.name, note.gameObject);

                Timing.InvokeDelayed(() => note.Activate(), currentDelay);
                notesNumberShown++;
                currentDelay += 0.4f;
            }
            else if (debugPrints)
                Debug.Log("SKIPPING Note " + note.gameObject.name + ", was already shown.", note.gameObject);
        }

        // The settings menu is told tutorials were shown only when this call scheduled at least
        // one note.
        if (notesNumberShown > 0)
            Main.SettingsManager.settingsMenuUGUI.SetTutorialsShown();
    }

    /// <summary>
    /// Called from TutorialNote.CloseNote; adds the note's GUID once and saves, skipping the save
    /// when the GUID is already recorded.
    /// </summary>
    public void MarkNoteAsClosed(TutorialNote noteToClose)
    {
        if (debugPrints)
            Debug.Log("Closing tutorial note: " + noteToClose.gameObject.name, noteToClose.gameObject);

        if (!Main.SaveGameManager.TutorialProgress.tutorialsShown.Contains(noteToClose.UniqueGUID))
        {
            Main.SaveGameManager.TutorialProgress.tutorialsShown.Add(noteToClose.UniqueGUID);
            Main.SaveGameManager.SaveTutorialProgress();
        }
    }

    #endregion Helpers
}
