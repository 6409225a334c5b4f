using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Opens and closes the slot machine's lids the way SpinnerWheel moves its own: the lid's Y scale
/// tweens to 0 to open and to 1 to close, on unscaled time so it also moves while the game is
/// paused. Every lid starts closed; opening an open lid or closing a closed one does nothing.
/// </summary>
public class LidManager : MonoBehaviour
{
    [SerializeField] private Transform encounterLid;
    [SerializeField] private Transform wheelsLid;
    [SerializeField] private Transform powerUpsLid;
    [SerializeField] private Transform healthLid;
    [SerializeField] private Transform coinsLid;
    [SerializeField] private Transform uiEncounterLid;

    private bool encounterLidClosed = true;
    private bool wheelsLidClosed = true;
    private bool powerUpsLidClosed = true;
    private bool healthLidClosed = true;
    private bool coinsLidClosed = true;
    private bool uiEncounterLidClosed = true;

    public void OpenEncounterLid(Action onComplete = null)
    {
        if (MoveLid(encounterLid, ref encounterLidClosed, false, onComplete))
            Main.AudioManager.PlayEvent(Main.AudioManager.lidEncounterOpen, this);
    }

    public void CloseEncounterLid(Action onComplete = null)
    {
        if (MoveLid(encounterLid, ref encounterLidClosed, true, onComplete))
            Main.AudioManager.PlayEvent(Main.AudioManager.lidEncounterShut, this);
    }

    public void OpenWheelsLid(Action onComplete = null)
    {
        if (MoveLid(wheelsLid, ref wheelsLidClosed, false, onComplete))
            Main.AudioManager.PlayEvent(Main.AudioManager.lidWheelsOpen, this);
    }

    public void CloseWheelsLid(Action onComplete = null)
    {
        if (MoveLid(wheelsLid, ref wheelsLidClosed, true, onComplete))
            Main.AudioManager.PlayEvent(Main.AudioManager.lidWheelsShut, this);
    }

    public void OpenPowerUpsLid(Action onComplete = null)
    {
        if (MoveLid(powerUpsLid, ref powerUpsLidClosed, false, onComplete))
            Main.AudioManager.PlayEvent(Main.AudioManager.lidPowerUpsOpen, this);
    }

    public void ClosePowerUpsLid(Action onComplete = null)
    {
        if (MoveLid(powerUpsLid, ref powerUpsLidClosed, true, onComplete))
            Main.AudioManager.PlayEvent(Main.AudioManager.lidPowerUpsShut, this);
    }

    public void OpenHealthLid(Action onComplete = null)
    {
        MoveLid(healthLid, ref healthLidClosed, false, onComplete);
    }

    public void CloseHealthLid(Action onComplete = null)
    {
        MoveLid(healthLid, ref healthLidClosed, true, onComplete);
    }

    public void OpenCoinsLid(Action onComplete = null)
    {
        MoveLid(coinsLid, ref coinsLidClosed, false, onComplete);
    }

    public void CloseCoinsLid(Action onComplete = null)
    {
        MoveLid(coinsLid, ref coinsLidClosed, true, onComplete);
    }

    /// <summary>
    /// Moved by UIManager with the dark blur, usually while the game is paused.
    /// </summary>
    public void OpenUIEncounterLid(Action onComplete = null)
    {
        MoveLid(uiEncounterLid, ref uiEncounterLidClosed, false, onComplete);
    }

    public void CloseUIEncounterLid(Action onComplete = null)
    {
        MoveLid(uiEncounterLid, ref uiEncounterLidClosed, true, onComplete);
    }

    /// <summary>
    /// Each wheel closes its own lid; a cursed wheel keeps it open.
    /// </summary>
    public void CloseAllWheelLids()
    {
        foreach (SpinnerWheel wheel in Main.SpinnerWheelManager.Wheels)
        {
            wheel.CloseLid();
        }
    }

    public void OpenAllUnlockedWheelLids()
    {
        foreach (SpinnerWheel wheel in Main.SpinnerWheelManager.Wheels)
        {
            if (wheel.Unlocked)
                wheel.OpenLid();
        }
    }

    /// <summary>
    /// Returns true when the lid starts moving. A lid already in place does not move, and its
    /// callback runs at once so a caller waiting on it is never left hanging.
    /// </summary>
    private bool MoveLid(Transform lid, ref bool lidClosed, bool close, Action onComplete)
    {
        if (lidClosed == close)
        {
            onComplete?.Invoke();
            return false;
        }

        lidClosed = close;
        // Killing the running tween first keeps a quick open and close from fighting each other.
        lid.DOKill();
        lid.DOScaleY(close ? 1f : 0f, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() => onComplete?.Invoke());
        return true;
    }
}
