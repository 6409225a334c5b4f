/*
 * Drives a button that slides up into view and back down, with a background colour blink and
 * caller-supplied press actions. Start caches the visible position and background colour, then
 * parks the button 2 units lower, inactive and non-interactive; Show and Hide toggle interaction
 * and tween between the two positions. RegisterPointerDownEvent installs an action on pointer down
 * and optionally on submit, and Hide strips those entries and every onClick listener, so the
 * action must be registered again after each hide.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StartStopButton : MonoBehaviour
{
    // References.
    [SerializeField] private GameObject animationParent;
    [SerializeField] private Button buttonComponent;
    [SerializeField] private SpriteRenderer buttonBackground;
    [SerializeField] private TextMeshProUGUI labelDisplay;
    [SerializeField, ColorUsage(true, true)] private Color blinkColor = Color.white;
    [SerializeField] private EventTrigger eventTrigger;
    [SerializeField] private CanvasGroup canvasGroup;

    // Animation.
    private Vector3 spinButtonsParentPosHidden;
    private Vector3 spinButtonsParentPosVisible;
    private Sequence colorBlink;
    private Color originalColorButton;

    // Functionality.
    private void Start()
    {
        originalColorButton = buttonBackground.color;

        // Show and Hide tween to these cached positions, so calling them before Start would move
        // the button towards the zero vector.
        spinButtonsParentPosVisible = animationParent.transform.localPosition;
        spinButtonsParentPosHidden = spinButtonsParentPosVisible + Vector3.down * 2f;
        animationParent.transform.localPosition = spinButtonsParentPosHidden;
        animationParent.SetActive(false);
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    public void SelectButton()
    {
        buttonComponent.Select();
    }

    public void Show()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        animationParent.SetActive(true);
        // Killing the transform's tweens first stops a running Hide from completing and
        // deactivating the object partway through a Show.
        DOTween.Kill(animationParent.transform);
        animationParent.transform.DOLocalMove(spinButtonsParentPosVisible, 0.2f).SetEase(Ease.OutBack, 1.7f).SetUpdate(ignoreTimeScale: true);

        Main.AudioManager.PlayEvent(Main.AudioManager.startStopButtonAppear, this);
    }

    public void Hide()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        DOTween.Kill(animationParent.transform);
        animationParent.transform.DOLocalMove(spinButtonsParentPosHidden, 0.2f).SetEase(Ease.InBack, 1.7f).OnComplete(() =>
        {
            animationParent.SetActive(false);
        }).SetUpdate(ignoreTimeScale: true);

        buttonComponent.onClick.RemoveAllListeners();
        eventTrigger.triggers.RemoveAll(entry => entry.eventID == EventTriggerType.PointerDown);
        eventTrigger.triggers.RemoveAll(entry => entry.eventID == EventTriggerType.Submit);
    }

    public void RegisterPointerDownEvent(Action onClick, string buttonLabel, bool addToSubmit)
    {
        labelDisplay.text = buttonLabel;
        if(eventTrigger == null)
        {
            eventTrigger = GetComponent<EventTrigger>();
        }
        // Existing pointer-down entries are removed first, so repeated registrations replace the
        // action instead of stacking it; the same applies to submit below.
        eventTrigger.triggers.RemoveAll(entry => entry.eventID == EventTriggerType.PointerDown);
        EventTrigger.Entry entry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown };
        entry.callback.AddListener((data) => { onClick?.Invoke(); });
        eventTrigger.triggers.Add(entry);

        if(addToSubmit)
        {
            eventTrigger.triggers.RemoveAll(entry => entry.eventID == EventTriggerType.Submit);
            EventTrigger.Entry submitEntry = new EventTrigger.Entry() { eventID = EventTriggerType.Submit };
            submitEntry.callback.AddListener((data) => { onClick?.Invoke(); });
            eventTrigger.triggers.Add(submitEntry);
        }
    }

    public void BlinkButton(int blinks, float blinkDuration)
    {
        // Each blink is a 0.05 s flash to blinkColor followed by a blinkDuration fade back, so 3
        // blinks of 0.2 s last 3 × 0.25 = 0.75 s. The previous sequence is killed first so blinks
        // never overlap on the background colour.
        DOTween.Kill(colorBlink);
        colorBlink = DOTween.Sequence();
        for(int i = 0; i < blinks; i++)
        {
            colorBlink.Append(buttonBackground.DOColor(blinkColor, 0.05f).SetEase(Ease.OutSine).SetUpdate(ignoreTimeScale: true));
            colorBlink.Append(buttonBackground.DOColor(originalColorButton, blinkDuration).SetEase(Ease.InSine).SetUpdate(ignoreTimeScale: true));
        }
    }
}
