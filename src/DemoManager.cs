/*
 * Animates one medal object for the demo: dropping it onto a table anchor, presenting it at a
 * presentation anchor once earned, and giving it small random wobbles. UnlockDemoMedal sets the
 * collected flag and autosaves, then after three seconds scales the medal up at the presentation
 * anchor, bobs it, and flies it back to the table with the same bounce-and-punch landing
 * ShowDemoMedalOnTable uses. The demoMedalCollected flag gates PunchMedalRotation and decides,
 * when a new game starts, whether the medal is shown on the table again or hidden. All sequences
 * use SetUpdate(true), so they run on unscaled time and keep playing while Time.timeScale is zero.
 */
using System;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Manages the Demo version of the game.
/// </summary>
public class DemoManager : MonoBehaviour {
    [SerializeField] private GameObject demoMedal;
    [SerializeField] private Transform demoMedalAnchorTable;
    [SerializeField] private Transform demoMedalAnchorPresentation;

    /// <summary>
    /// Within this class it is set only by UnlockDemoMedal, and read by PunchMedalRotation and
    /// HandleNewGameEnter.
    /// </summary>
    public bool demoMedalCollected;

    private void Start() {
        
    }
    
    /// <summary>
    /// Shows the demo medal on the table.
    /// </summary>
    public void ShowDemoMedalOnTable() {
        // Starts one unit toward -z from the anchor so the DOMove below can tween it onto the
        // anchor, where OutBounce over 0.3 s gives the drop-and-settle landing.
        demoMedal.transform.position = demoMedalAnchorTable.position + Vector3.back * 1f;
        demoMedal.transform.rotation = demoMedalAnchorTable.rotation;
        
        demoMedal.SetActive(true);

        Main.AudioManager.PlayEvent(Main.AudioManager.medalDropA, this, 0f);
        
        Sequence medalSequence = DOTween.Sequence();

        medalSequence.Append(demoMedal.transform.DOMove(demoMedalAnchorTable.position, 0.3f).SetEase(Ease.OutBounce));
        // Both punches are joined, so they start with the move; being blendable, they add to each
        // other instead of overwriting rotation, and their different durations (1 s and 1.2 s)
        // keep the wobble from repeating evenly.
        medalSequence.Join(demoMedal.transform.DOBlendablePunchRotation(new Vector3(0f, 6f, 5f), 1f, 4, 0.7f).SetEase(Ease.OutSine));
        medalSequence.Join(demoMedal.transform.DOBlendablePunchRotation(new Vector3(7f, 3f, 5f), 1.2f, 3, 0.6f).SetEase(Ease.OutSine));
        medalSequence.SetUpdate(true);
    }

    /// <summary>
    /// Unlocks the demo medal.
    /// </summary>
    public void UnlockDemoMedal() {
        // The flag is set and the save issued before the three-second wait, so the flag is already
        // true even if the coroutine is stopped before the presentation plays.
        demoMedalCollected = true;
        Main.SaveGameManager.SaveGame(SaveSlot.AUTO, false);
        StartCoroutine(UnlockDemoMedalCoroutine());
    }
    
    /// <summary>
    /// Coroutine to unlock the medal after a delay.
    /// </summary>
    private System.Collections.IEnumerator UnlockDemoMedalCoroutine() {
        yield return new WaitForSeconds(3f);
        
        // Kills tweens still targeting the medal transform, such as a table drop in progress, so
        // they do not fight the presentation tweens.
        DOTween.Kill(demoMedal.transform);
        
        Sequence medalPresentationSequence = DOTween.Sequence();
        
        Main.AudioManager.PlayEvent(Main.AudioManager.medalWinA, this, 0f);
        demoMedal.SetActive(true);
        // Scale starts at zero so DOScale grows it from nothing; OutBack with overshoot 1.7
        // briefly passes full size before settling.
        demoMedal.transform.localScale = Vector3.zero;
        demoMedal.transform.position = demoMedalAnchorPresentation.position;
        demoMedal.transform.rotation = demoMedalAnchorPresentation.rotation;
        
        medalPresentationSequence.Append(demoMedal.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack, overshoot: 1.7f));
        medalPresentationSequence.Join(demoMedal.transform.DOPunchRotation(new Vector3(20f, 15f, 10f), 1f, 10, 0.8f).SetEase(Ease.OutSine));
        // Six yoyo loops of 0.4 s give 2.4 s of bobbing that ends back at the start offset; as the
        // longest joined tween, it sets when the first Append below begins, at 2.4 s.
        medalPresentationSequence.Join(demoMedal.transform.DOBlendableMoveBy(Vector3.up * 0.1f, 0.4f).SetLoops(6, LoopType.Yoyo).SetEase(Ease.InOutSine));
        
        // Returns to the same point one unit toward -z from the table anchor that
        // ShowDemoMedalOnTable starts from, so the final drop matches that landing.
        medalPresentationSequence.Append(demoMedal.transform.DOMove(demoMedalAnchorTable.position + Vector3.back * 1f, 0.4f).SetEase(Ease.InOutBack));
        medalPresentationSequence.Join(demoMedal.transform.DORotate(demoMedalAnchorTable.rotation.eulerAngles, 0.4f).SetEase(Ease.InOutBack));
        medalPresentationSequence.Append(demoMedal.transform.DOMove(demoMedalAnchorTable.position, 0.3f).SetEase(Ease.OutBounce));
        // Joined to the last appended move, the callback fires as the bounce starts, so the drop
        // sound lines up with the landing.
        medalPresentationSequence.JoinCallback(() => {
            Main.AudioManager.PlayEvent(Main.AudioManager.medalDropA, this, 0f);
        });
        medalPresentationSequence.Join(demoMedal.transform.DOBlendablePunchRotation(new Vector3(0f, 6f, 5f), 1f, 4, 0.7f).SetEase(Ease.OutSine));
        medalPresentationSequence.Join(demoMedal.transform.DOBlendablePunchRotation(new Vector3(7f, 3f, 5f), 1.2f, 3, 0.6f).SetEase(Ease.OutSine));
        medalPresentationSequence.SetUpdate(true);
    }

    /// <summary>
    /// Punches the medal rotation for 'random' effect.
    /// </summary>
    public void PunchMedalRotation() {
        // Does nothing until the medal has been collected.
        if (demoMedalCollected) {
            Sequence spinMedalSequence = DOTween.Sequence();
            // insideUnitSphere scaled by 7 gives a random punch of length up to 7, so each call
            // wobbles in a different direction.
            spinMedalSequence.Join(demoMedal.transform.DOBlendablePunchRotation(UnityEngine.Random.insideUnitSphere * 7f, 0.7f, 6, 0.7f).SetEase(Ease.OutSine));
            spinMedalSequence.Join(demoMedal.transform.DOBlendablePunchRotation(UnityEngine.Random.insideUnitSphere * 5f, 1.4f, 5, 0.6f).SetEase(Ease.OutSine));
            spinMedalSequence.SetUpdate(true);
        }
    }

    private void OnEnable() {
        Main.GameManager.OnDemoWonEnter += HandleDemoWonEnter;
        Main.GameManager.OnStartNewGameEnter += HandleNewGameEnter;
    }

    private void OnDisable() {
        Main.GameManager.OnDemoWonEnter -= HandleDemoWonEnter;
        Main.GameManager.OnStartNewGameEnter -= HandleNewGameEnter;
    }

    private void HandleDemoWonEnter() {
        
    }

    private void HandleNewGameEnter() {
        // A collected medal is dropped onto the table again via a call scheduled with a 0.3 s
        // argument; otherwise the medal is hidden.
        if (demoMedalCollected) Timing.InvokeDelayed(() => ShowDemoMedalOnTable(), 0.3f);
        else demoMedal.SetActive(false);
    }
}
