using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Copies the width and/or height from a target RectTransform to this RectTransform.
/// Supports multiple modes:
/// - Actual Rect size (target.rect.width / target.rect.height)
/// - LayoutUtility.GetMinSize(...)
/// - LayoutUtility.GetPreferredSize(...)
/// - LayoutUtility.GetFlexibleSize(...)
/// Also allows setting invisible border offsets on width/height.
/// </summary>
[ExecuteAlways]
[RequireComponent(typeof(RectTransform))]
public class FollowRectTransformSize : MonoBehaviour
{
    [Header("Target Settings")]
    [Tooltip("The RectTransform whose dimensions we want to follow.")]
    public RectTransform target;

    [Header("Follow Dimensions")]
    [Tooltip("Whether to follow the target's width.")]
    public bool followWidth = false;
    [Tooltip("Whether to follow the target's height.")]
    public bool followHeight = false;

    [Header("Size Mode")]
    [Tooltip("How to read the target's width.")]
    public SizeMode widthMode = SizeMode.UseRectSize;
    [Tooltip("How to read the target's height.")]
    public SizeMode heightMode = SizeMode.UseRectSize;

    [Header("Offsets")]
    [Tooltip("Offset to apply to final width/height in local space.")]
    public Vector2 sizeOffset = Vector2.zero;

    private RectTransform _rectTransform;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        UpdateSize();
    }

    /// <summary>
    /// Runs every frame, in edit mode too because of ExecuteAlways. Axes that are not followed keep
    /// their current sizeDelta, and sizeOffset is added only to followed axes. sizeDelta is the size
    /// beyond the span between the anchors (rect size less sizeDelta), so that span is taken off.
    /// </summary>
    private void UpdateSize()
    {
        if (target == null) return;

        // We’ll accumulate new size, then apply sizeOffset at the end.
        var newSize = _rectTransform.sizeDelta; // In local space

        // Width
        if (followWidth)
        {
            float sourceWidth = GetTargetSize(0, widthMode);
            newSize.x = sourceWidth + sizeOffset.x - (_rectTransform.rect.width - _rectTransform.sizeDelta.x); // Plus user offset, less the anchors' span
        }

        // Height
        if (followHeight)
        {
            float sourceHeight = GetTargetSize(1, heightMode);
            newSize.y = sourceHeight + sizeOffset.y - (_rectTransform.rect.height - _rectTransform.sizeDelta.y); // Plus user offset, less the anchors' span
        }

        // Finally, set our rect size
        _rectTransform.sizeDelta = newSize;
    }

    /// <summary>
    /// Axis 0 is width and 1 is height, as LayoutUtility expects. Flexible size is a weight, not
    /// pixels, so with UseFlexibleSize the value written is a weight plus the offset.
    /// </summary>
    private float GetTargetSize(int axis, SizeMode mode)
    {
        switch (mode)
        {
            case SizeMode.UseRectSize:
                // child.rect is in the target’s local space scaled by the target's lossyScale
                return (axis == 0) ? target.rect.width : target.rect.height;

            case SizeMode.UseMinSize:
                return LayoutUtility.GetMinSize(target, axis);

            case SizeMode.UsePreferredSize:
                return LayoutUtility.GetPreferredSize(target, axis);

            case SizeMode.UseFlexibleSize:
                return LayoutUtility.GetFlexibleSize(target, axis);

            // Unknown enum values give 0, so a followed axis collapses to just its offset.
            default:
                return 0f;
        }
    }

    public enum SizeMode
    {
        UseRectSize,     // Use target.rect.width / height
        UseMinSize,      // Use LayoutUtility.GetMinSize
        UsePreferredSize,// Use LayoutUtility.GetPreferredSize
        UseFlexibleSize  // Use LayoutUtility.GetFlexibleSize
    }
}
