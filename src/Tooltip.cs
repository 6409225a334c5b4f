/*
 * Shows a localized tooltip after the pointer rests on this object. The pointer handlers set a
 * flag, and Update counts time while it is set and asks the feedback manager to show the text once
 * the delay passes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;

public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private LocalizedString tooltipText;

    private float timer = 0;
    private bool pointerOver = false;

    public void OnPointerEnter(PointerEventData eventData) =>
     this.pointerOver = true;

    public void OnPointerExit(PointerEventData eventData) =>
     this.pointerOver = false;

    private void Update()
    {
        if (this.pointerOver)
        {
            // Unscaled time keeps the delay running while the time scale is zero.
            this.timer += Time.unscaledDeltaTime;

            if (this.timer >= Main.UIFeedbackManager.TooltipDelay)
            {
                Main.UIFeedbackManager.ShowTooltip(this.tooltipText.GetLocalizedString(), this.transform.position);
                // The reset repeats the request every delay period while the pointer stays over.
                this.timer = 0f;
            }
        }
        else
        {
            this.timer = 0f;
        }
    }
}
