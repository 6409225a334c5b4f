/*
 * Plays a DOTween punch on this transform's scale with the configured strength, duration, vibrato,
 * elasticity and ease, and optionally does so once at Start.
 */
using DG.Tweening;
using UnityEngine;

public class ScalePunch : MonoBehaviour
{
    [SerializeField]
    private Vector3 punchStrength = Vector3.zero;

    [SerializeField]
    private float duration = 0.3f;

    [SerializeField]
    private int vibrato = 1;

    [SerializeField]
    private float elastic = 1f;

    [SerializeField]
    private Ease ease;

    [SerializeField]
    private bool animateOnStart;

    private Tween scaleTween;

    private void Start()
    {
        if (animateOnStart)
        {
            PunchScale();
        }
    }

    public void PunchScale()
    {
        //Finish existing tween to avoid conflict
        if (scaleTween != null && scaleTween.IsActive())
        {
            // Completing the old tween, instead of only killing it, snaps the scale back to its
            // end values. The new punch then starts from the resting scale and not from a
            // mid-punch one.
            scaleTween.Kill(complete: true);
        }

        scaleTween = transform
            .DOPunchScale(punchStrength, duration, vibrato, elastic)
            .SetEase(ease);
    }
}
