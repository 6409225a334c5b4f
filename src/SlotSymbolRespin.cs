/*
 * Respins wheels when the symbol executes. By default it adds physical, magical and coin bonuses
 * on 3- and 5-matches and respins wheels with lower indices than the triggering wheel. With
 * respinThisWheel, it respins only its own wheel, unless that wheel is cursed. If no chosen wheel
 * is unlocked, it spawns a coin per execution instead. Before finishing, it waits for the respin
 * completion callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Slots/Slot Symbols//Respin", fileName = "Slot Symbol Respin")]
public class SlotSymbolRespin : SlotSymbol
{
    [SerializeField, Min(1)] private int wheelsToRespin = 1;

    [SerializeField] private bool respinThisWheel;
    
    protected override IEnumerator ExecuteCoroutine(int symbolCount, Vector3 position, SpinnerWheel executingWheel, int executions)
    {
        SpinnerWheelManager spinnerWheelManager = Main.SpinnerWheelManager;
        bool isComplete = false;
        int triggeringWheelIndex = executingWheel.WheelIndex;

        if (!respinThisWheel)
        {
            if (symbolCount == 3)
            {
                Main.BonusManager.AddToBonusPhysical(0.5f);
                Main.BonusManager.AddToBonusMagical(0.5f);
                Main.BonusManager.AddToBonusCoins(0.5f);
            }
            else if (symbolCount == 5)
            {
                Main.BonusManager.AddToBonusPhysical(1f);
                Main.BonusManager.AddToBonusMagical(1f);
                Main.BonusManager.AddToBonusCoins(1f);
            }
        }
        
        
        // Sammle Radindizes zum Respinnen
        List<int> wheelIndices = new List<int>();

        if (!respinThisWheel)
        {
            // Walks downward from the wheel just below the trigger, collecting up to
            // wheelsToRespin plus at most 5 level bonus wheels. For example, trigger index 4 with
            // wheelsToRespin 1 at level 3 gives a limit of 3, so indices 3, 2 and 1 are collected.
            for (int i = triggeringWheelIndex - 1; i >= 0 && wheelIndices.Count < wheelsToRespin + Mathf.Clamp(CurrentLevel - 1, 0, 5); --i)
            {
                wheelIndices.Add(i);
            }
        }
        else
        {
            if (!Main.SpinnerWheelManager.Wheels[triggeringWheelIndex].IsCursed)
            { 
                wheelIndices.Add(triggeringWheelIndex);
            }
            else
            {
                Main.SpinnerWheelManager.Wheels[triggeringWheelIndex].CantSpinAnimation();
            }
        }
        
        // True only if at least one collected wheel is unlocked; an empty list, such as from a
        // cursed own wheel or trigger index 0, gives false.
        bool willRespin = wheelIndices.Exists(index => { return spinnerWheelManager.Wheels[index].Unlocked; });

        if (respinThisWheel)
        {
            // Respinning its own wheel ignores extra executions and runs once.
            executions = 1;
        }
        
        for (int i = 0; i < executions; i++)
        {
            if (willRespin)
            {
                // Coroutine für Respins + Neu-Aktivieren
                
                yield return spinnerWheelManager.StartCoroutine(
                    spinnerWheelManager.RespinAndExecuteWheels(
                        wheelIndices,
                        triggeringWheelIndex,
                        () => isComplete = true,
                        false,
                        respinThisWheel
                    )
                );
            }
            else
            {
                Main.UIFeedbackManager.SpawnCoins(1);
            }
            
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
        
        Main.AnalysisManager.CurrentRunAnalysis.RegisterSlotSymbolReport(this, 0, 0, 0, 0, 0, symbolCount == 3);
        // isComplete is set by the callback passed to RespinAndExecuteWheels; the loop polls once
        // per frame and is skipped when no respin was started.
        while (!isComplete && willRespin)
        {
            yield return null;
        }
    }

    protected override string GetDescriptionInternal()
    {
        return GetNuclearDescription();
    }

    public override string GetNuclearDescriptionInternal()
    {
        string description = Main.LocalizationManager.slotSymbolRespinDescription.GetLocalizedString();;
        // When respinThisWheel is set, its own text replaces this one, so wheelsToRespin is only
        // shown for the downward respin.
        description = description.Replace("{value}", wheelsToRespin.ToString());

        if (respinThisWheel)
        {
            description = Main.LocalizationManager.slotSymbolRespinThisWheelDescription.GetLocalizedString();
        }
        return description;
    }

    public override string GetLevelUpDescription()
    {
        return Main.LocalizationManager.slotSymbolRespinUpgrade.GetLocalizedString();
    }
}
