/*
 * Forwards begin-drag, drag and end-drag events from this UI element to the assigned ScrollRect,
 * so dragging over this element still scrolls that view. With no ScrollRect set, each event is
 * ignored; the field is hidden in the Inspector, so it has to be assigned from code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragPassThrough : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    [HideInInspector] public ScrollRect scrollRect;

    public void OnBeginDrag(PointerEventData eventData) {
        if (scrollRect != null) {
            ExecuteEvents.Execute(scrollRect.gameObject, eventData, ExecuteEvents.beginDragHandler);
        }
    }

    public void OnDrag(PointerEventData eventData) {
        if (scrollRect != null) {
            ExecuteEvents.Execute(scrollRect.gameObject, eventData, ExecuteEvents.dragHandler);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (scrollRect != null) {
            ExecuteEvents.Execute(scrollRect.gameObject, eventData, ExecuteEvents.endDragHandler);
        }
    }
}
