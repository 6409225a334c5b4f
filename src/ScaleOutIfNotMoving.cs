/*
 * Shrinks this object toward a smaller scale while a watched rigidbody or transform moves slower
 * than a threshold, and eases it back to its starting scale once that target moves again. Each
 * Update measures the speed, either from the rigidbody's linear velocity or from how far the
 * transform moved since the previous frame, then SmoothDamps the local scale toward the chosen
 * target.
 */
using UnityEngine;

public class ScaleOutIfNotMoving : MonoBehaviour
{
    private enum Mode
    {
        Rigidbody,
        Transform
    }

    [SerializeField]
    private Mode mode;

    [SerializeField]
    private Rigidbody referenceRigidbody;

    [SerializeField]
    private Transform referenceTransform;

    [SerializeField]
    private float speed;

    [SerializeField]
    private float movementThreshold = 0.05f;

    [SerializeField]
    private float scaleOutAmount = 1f;

    [SerializeField]
    private float smoothing = 0.1f;

    [SerializeField]
    private bool targetIsMoving = true;

    /// <summary>
    /// Captured once in Start, and both scale targets are derived from it.
    /// </summary>
    private Vector3 originalScale;
    /// <summary>
    /// SmoothDamp velocity carried between frames. Both targets share it, so reversing direction
    /// stays continuous.
    /// </summary>
    private Vector3 scaleVelocity;
    /// <summary>
    /// Written only in Transform mode. It starts as the zero vector, so the first frame measures
    /// the distance from the origin.
    /// </summary>
    private Vector3 referenceTransformLastFramePos;

    private void Start()
    {
        originalScale = transform.localScale;
    }

    private void Update()
    {
        targetIsMoving = false;
        switch (mode)
        {
            case Mode.Rigidbody:
                speed = referenceRigidbody.linearVelocity.magnitude;
                targetIsMoving = speed >= movementThreshold;
                break;
            case Mode.Transform:
                // Converts distance per frame into units per second. For example, 0.01 units in a
                // 0.02 s frame gives 0.5, which is above the default 0.05 threshold.
                speed = (referenceTransform.position - referenceTransformLastFramePos).magnitude / Time.deltaTime;
                targetIsMoving = speed >= movementThreshold;
                break;
        }

        if (targetIsMoving)
        {
            transform.localScale = Vector3.SmoothDamp(transform.localScale, originalScale, ref scaleVelocity, smoothing);
        }
        else
        {
            // scaleOutAmount picks the shrink target: 1 gives zero scale and 0.5 gives half the
            // original. Lerp clamps values outside 0 to 1.
            transform.localScale = Vector3.SmoothDamp(transform.localScale, Vector3.Lerp(originalScale, Vector3.zero, scaleOutAmount), ref scaleVelocity, smoothing);
        }

        // Stored after the speed check, so the next frame compares against this frame's position.
        if (mode == Mode.Transform && referenceTransform)
        {
            referenceTransformLastFramePos = referenceTransform.position;
        }
    }
}
