/*
 * Scales a RectTransform up by selectedScale when it is selected or hovered, and back to its Awake
 * scale on deselect or pointer exit. With a positive duration the change is tweened with DOTween
 * on unscaled time. Otherwise it is set at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScaleUpOnSelection : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float duration;
    [SerializeField] private float selectedScale = 1.1f;
    [SerializeField] private RectTransform targetTransform;

    private Vector3 originalScale;

    private void Awake()
    {
        // The scale captured here is the base for every later target, so changes made to it after
        // Awake are not picked up.
        originalScale = targetTransform.localScale;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (duration > 0)
        {
            // Kills any tween still running on this transform, so quick enter/exit or
            // select/deselect pairs do not animate against each other.
            DOTween.Kill(targetTransform);
            // With unscaled time, the tween also runs while Time.timeScale is 0.
            targetTransform.DOScale(originalScale, duration).SetUpdate(true);    
        }
        else
        {
            targetTransform.localScale = originalScale;
        }

    }

    public void OnSelect(BaseEventData eventData)
    {
        if (duration > 0)
        {
            DOTween.Kill(targetTransform);
            // The target is relative to the original scale, not the current one, so repeated
            // selection stays at 1.1 × original instead of compounding.
            targetTransform.DOScale(originalScale * selectedScale, duration).SetUpdate(true);    
        }
        else
        {
            targetTransform.localScale = originalScale * selectedScale;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (duration > 0)
        {
            DOTween.Kill(targetTransform);
            targetTransform.DOScale(originalScale, duration).SetUpdate(true);    
        }
        else
        {
            targetTransform.localScale = originalScale;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (duration > 0)
        {
            DOTween.Kill(targetTransform);
            targetTransform.DOScale(originalScale * selectedScale, duration).SetUpdate(true);    
        }
        else
        {
            targetTransform.localScale = originalScale * selectedScale;
        }
    }
}
