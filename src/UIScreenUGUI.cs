/*
 * Base for a screen that shows and hides its root panel with tweens that ignore the time scale.
 * Show and Hide each cancel any pending display coroutine and switch the CanvasGroup's input flags
 * at once. After a realtime delay, they animate position and alpha. Subclasses supply callbacks,
 * initial focus and the OnShow/OnHide hooks. Awake must run first: it records the rest position
 * and adds the CanvasGroup that the coroutines fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public abstract class UIScreenUGUI : MonoBehaviour
{
    #region Fields

    [SerializeField, Tooltip("The root of the screens UI"), Space]
    protected RectTransform rootTransform;

    [Tooltip("Specifies whether the screen should be hidden on Awake"), Space]
    protected bool m_HideOnAwake = true;

    private CanvasGroup canvasGroup;

    protected Coroutine m_DisplayRoutine;

    private Vector3 originalPos;
    private Tween showHideTween;

    #endregion


    #region Calbacks

    public abstract void RegisterCallbacks();

    #endregion

    protected abstract void SetInitialFocus();

    /// <summary>
    /// Zero, so the hide tween ends at originalPos and only times the 0.2 s fade before the root is
    /// deactivated.
    /// </summary>
    private Vector3 HiddenOffset => Vector3.zero;

    protected virtual void Awake()
    {
        // Initialize runs before the CanvasGroup is added, so its Hide(0) skips the input flags.
        // Its coroutine resumes after the zero-second wait, when canvasGroup exists for the fade.
        Initialize();
        RegisterCallbacks();
        canvasGroup = rootTransform.gameObject.AddComponent<CanvasGroup>();
    }

    public void Initialize()
    {
        originalPos = rootTransform.localPosition;
        if (m_HideOnAwake) Hide(0);
    }

    public void Show(float delay = 0)
    {
        // Stopping the previous coroutine means only the delayed step of the latest Show or Hide
        // call runs.
        if (m_DisplayRoutine != null)
            StopCoroutine(m_DisplayRoutine);

        m_DisplayRoutine = StartCoroutine(ShowWithDelay(delay));

        if (canvasGroup)
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            Debug.LogWarning("No CanvasGroup found on " + gameObject.name, gameObject);
        }
    }

    public virtual void OnShow()
    {
    }

    private IEnumerator ShowWithDelay(float delayInSecs)
    {
        yield return new WaitForSecondsRealtime(delayInSecs);

        rootTransform.gameObject.SetActive(true);
        

        // Killing the previous tween drops a pending hide's OnComplete, so a Show started mid-hide
        // never ends with the root deactivated.
        showHideTween?.Kill();
        showHideTween = rootTransform.DOLocalMove(originalPos, .3f)
            .SetEase(Ease.OutQuint, .5f)
            .SetUpdate(true);
        canvasGroup.DOKill();
        canvasGroup.DOFade(1, .3f).SetUpdate(true);
        
        SetInitialFocus();

        OnShow();
    }

    public void Hide(float delay = 0)
    {
        if (m_DisplayRoutine != null)
            StopCoroutine(m_DisplayRoutine);

        m_DisplayRoutine = StartCoroutine(HideWithDelay(delay));

        if (canvasGroup)
        {
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }

    private IEnumerator HideWithDelay(float delayInSecs)
    {
        yield return new WaitForSecondsRealtime(delayInSecs);

        // OnHide runs when the delay ends, before the 0.2 s tween starts. The root is deactivated
        // only in the tween's OnComplete.
        OnHide();

        showHideTween?.Kill();
        showHideTween = rootTransform.DOLocalMove(originalPos + HiddenOffset, .2f)
            .SetEase(Ease.InQuint, .5f)
            .OnComplete(() =>
            {
                rootTransform.gameObject.SetActive(false);
            })
            .SetUpdate(true);
        canvasGroup.DOKill();
        canvasGroup.DOFade(0, .2f).SetUpdate(true);
    }

    public virtual void OnHide()
    {
    }
    #region Utils

    protected void RegisterClickAndSubmitActionForButton(Button button, Action action)
    {
    }
    #endregion
}
