/*
 * Holds a coin's reward amount and rigidbody, destroys the coin when the game resets, and offers a
 * delayed shrink-and-destroy effect. Event subscriptions exist only while the object is enabled.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Coin : MonoBehaviour
{
    [SerializeField]
    private Rigidbody rigidbodyComponent;
    public Rigidbody Rigidbody => rigidbodyComponent;

    [HideInInspector]
    public int rewardAmount = 1;
    
    private void Start()
    {
        
    }
    
    private void OnEnable()
    {
        Main.GameManager.OnResetGameEnter += HandleResetGameEnter;
        Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
    }

    private void OnDisable()
    {
        // The game manager may already be destroyed during teardown, and unsubscribing is skipped
        // in that case.
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
            Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
        }
    }

    public void PlopOut(float delay = 0f)
    {
        StartCoroutine(PlopOutSequence(delay));
    }
    
    /// <summary>
    /// Waits and tweens in real time, so the effect runs even at a time scale of zero; the object
    /// is destroyed when the 0.3-second shrink ends.
    /// </summary>
    private IEnumerator PlopOutSequence(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        
        transform
            .DOScale(0f, 0.3f)
            .SetEase(Ease.InBack, 2f)
            .OnComplete(() =>
            {
                Destroy(gameObject);
            })
            .SetUpdate(true);
    }

    private void HandleGameOverEnter()
    {
        
    }

    private void HandleResetGameEnter()
    {
        Destroy(gameObject);
    }
}
