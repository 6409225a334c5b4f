/*
 * Respins some of the slot wheels. On execute it picks the first wheelsToRespin unlocked wheels in
 * array order and starts the SpinnerWheelManager's respin coroutine on them. It then registers an
 * all-zero analysis report. Both descriptions are plain localized strings.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[CreateAssetMenu(fileName = "Power Up Respin", menuName = "Slots/Power Ups/Respin")]
public class PowerUpRespin : PowerUp
{
    [SerializeField, UsedImplicitly] private string powerUpType = "Respin";

    /// <summary>
    /// The inspector clamps this to at least 1, so the selection loop stops after one or more
    /// indexes.
    /// </summary>
    [SerializeField, Min(1)] private int wheelsToRespin = 1;

    private void SuppressWarning()
    {
        if (powerUpType == string.Empty)
            powerUpType = string.Empty;
    }
    
    protected override void ExecuteInternally()
    {
        var spinnerWheelManager = Main.SpinnerWheelManager;
        
        // Without a wheel manager it logs an error and returns before the analysis report is
        // registered.
        if (spinnerWheelManager == null)
        {
            Debug.LogError("SpinnerWheelManager not found in the scene!");
            return;
        }
        
        // The coroutine runs on the wheel manager. This method therefore returns, and registers
        // the report, before the respin finishes.
        spinnerWheelManager.StartCoroutine(spinnerWheelManager.RespinAndExecuteWheels(
            SelectIndexesOfUnlockedWheelsToRespin(spinnerWheelManager),
            99, 
            null,
            false,
            false
        ));
        
        Main.AnalysisManager.CurrentRunAnalysis.RegisterPowerUpReport(this, 0, 0, 0, 0, 0);
    }

    private List<int> SelectIndexesOfUnlockedWheelsToRespin(SpinnerWheelManager spinnerWheelManager)
    {
        List<int> indexes = new List<int>();
        
        // Loop and fill indexes list with wheels to respin
        foreach (var wheel in spinnerWheelManager.Wheels)
        {
            if (!wheel.Unlocked) continue;
            
            // Stores the wheel's position in the array, not the wheel itself. Example: wheel 0
            // locked, wheels 1 and 2 unlocked, wheelsToRespin 1 gives [1]. With fewer unlocked
            // wheels than requested the list is shorter, or empty.
            indexes.Add(Array.IndexOf(spinnerWheelManager.Wheels, wheel));
            if (indexes.Count >= wheelsToRespin) break;
        }

        return indexes;
    }

    protected override string GetDescriptionInternal()
    {
        return Main.LocalizationManager.powerUpRespinDescription.GetLocalizedString();
    }

    public override string GetLevelUpDescription()
    {
        return Main.LocalizationManager.powerUpRespinUpgrade.GetLocalizedString();
    }
}
