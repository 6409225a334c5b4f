/*
 * Animates a gem away and destroys it: Start schedules PlopOut through Timing.InvokeDelayed with
 * 0.8, and entering ResetGame triggers it too, if Main.GameManager existed when the gem was
 * enabled. The isPloppingOut flag lets the animation start only once; DontPlopOut sets it,
 * blocking both paths. The realtime delay and SetUpdate(true) tweens let it finish even at
 * timeScale 0.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Gem : MonoBehaviour
{
    bool isPloppingOut;
    [SerializeField] Rigidbody rb;

    void Start()
    {
        Timing.InvokeDelayed(() => PlopOut(), 0.8f);
    }

    public void PlopOut(float delay = 0f)
    {
        if (!isPloppingOut)
        {
            isPloppingOut = true;
            StartCoroutine(PlopOutSequence(delay));
        }
    }

    IEnumerator PlopOutSequence(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        rb.isKinematic = true;
        transform.DOBlendableMoveBy(Vector3.down * 3f, 0.2f).SetEase(Ease.InBack).SetUpdate(true);
        transform.DOBlendableMoveBy(Vector3.back * 1f, 0.2f).SetEase(Ease.InOutQuad).SetUpdate(true);
        transform.DORotate(Vector3.zero, 0.3f).SetEase(Ease.InSine).SetUpdate(true);
        transform.DOScale(0f, 0.2f).SetEase(Ease.InBack, 2f).SetUpdate(true).SetDelay(0.1f).OnComplete(() => Destroy(this.gameObject));
    }

    void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
        }
    }

    void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
        }
    }

    void HandleGameResetEnter()
    {
        PlopOut();
    }

    public void DontPlopOut()
    {
        isPloppingOut = true;
    }
}
