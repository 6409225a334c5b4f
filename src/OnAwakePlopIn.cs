/*
 * On Awake, starts an object at zero scale a set height above its resting Y, then scales it in and
 * drops it back with a DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;

public class OnAwakePlopIn : MonoBehaviour
{
    [SerializeField]
    private Transform animationTargetOverride;

    [SerializeField]
    private float scaleInDuration = 0.3f;
    [SerializeField]
    private float moveDuration = 0.5f;
    [SerializeField]
    private float plopInHeight = 3f;
    [SerializeField]
    private float moveDelay = 0.3f;

    [SerializeField]
    private Ease scaleEase = Ease.OutBack;
    [SerializeField]
    private Ease moveEase = Ease.OutBounce;

    private float initialY;

    private void Awake()
    {
        // The resting height is read from this object even when an override target is animated, so
        // the target lands at this object's Y.
        initialY = transform.position.y;
        Transform animationTarget = animationTargetOverride != null ? animationTargetOverride : transform;
        animationTarget.position = new Vector3(animationTarget.position.x, initialY + plopInHeight, animationTarget.position.z);
        animationTarget.localScale = Vector3.zero;
        Sequence mySequence = DOTween.Sequence();
        // Insert places the drop at an absolute time. With the defaults the scale runs from 0 to
        // 0.3 s and the drop from 0.3 to 0.8 s.
        mySequence.Append(animationTarget.DOScale(1, scaleInDuration).SetEase(scaleEase)).
            Insert(moveDelay, animationTarget.DOMoveY(initialY, moveDuration).SetEase(moveEase));
    }
}
