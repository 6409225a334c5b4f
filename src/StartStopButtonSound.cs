/*
 * Plays UI audio cues for the start/stop button: highlight and un-highlight sounds when selection
 * changes and a click sound on pointer down, while pointer enter and exit are received but do
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StartStopButtonSound : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public void OnSelect(BaseEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.startStopButtonHighlight, this);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.startStopButtonUnHighlight, this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonClick, this);
    }
}
