/*
 * Each frame, moves the target along world z between its starting z, used at 16:9 or wider, and
 * that z plus zOffsetAtFourThree, used at 4:3 or narrower.
 */
using UnityEngine;

public class CameraAspectRatioFitter : MonoBehaviour
{
    [SerializeField] private Transform targetObject;
    [SerializeField] private float zOffsetAtFourThree = -5f;

    private float originalZPosition;

    private void Start()
    {
        if (targetObject == null)
        {
            Debug.LogError("Target object is not assigned.");
            enabled = false;
            return;
        }

        originalZPosition = targetObject.position.z;
    }

    private void Update()
    {
        if (targetObject == null) return;

        float aspect = (float)Screen.width / (float)Screen.height;

        // The factor is 0 at 1.777 or wider and 1 at 1.333 or narrower. For example, an aspect of
        // 1.555 gives 0.5 and applies half the offset.
        float factor = Mathf.Clamp01((1.777f - aspect) / (1.777f - 1.333f));

        float newZPosition = Mathf.Lerp(originalZPosition, originalZPosition + zOffsetAtFourThree, factor);

        targetObject.position = new Vector3(targetObject.position.x, targetObject.position.y, newZPosition);
    }
}
