/*
 * Runs the game's UGUI menus: it keeps a back stack of screens, gives input to either the menu or
 * the in-game canvas group, and tweens the camera tilt, a darkening overlay, depth-of-field blur
 * and an FMOD low-pass parameter between the play and menu looks. Game-state events from
 * Main.GameManager drive it: play states hide every screen, the no-session state opens the start
 * menu with empty history, game over opens its screen and the splash state shows the splash. Show
 * hides the current screen, may push it onto the history, and fades in the next one.
 * CloseCurrentUIScreen pops back, or hides everything and unpauses when the history is empty.
 * Update switches the graphic raycasters on and off to follow cursor visibility.
 */
using UnityEngine.Localization.Settings;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;
using FMODUnity;
using TMPro;

// All UGUI and also UITK specific calls should go here to avoid breakage if the UI class changes in the future.
public class UIManager : MonoBehaviour
{

    /// <summary>
    /// Initialize gathers all eight screen references into allScreens, which HideAllScreens walks.
    /// </summary>
    [SerializeField][Tooltip("Required UI Document")] private UIScreenUGUI splashScreen;
    [SerializeField] private UIScreenUGUI startMenuScreen;
    [SerializeField] private UIScreenUGUI pauseMenuScreen;
    [SerializeField] private UIScreenUGUI settingsScreen;    
    [SerializeField] private UIScreenUGUI progressScreen;
    [SerializeField] private UIScreenUGUI modMenuScreen;
    [SerializeField] private UIScreenUGUI gameOverScreen;
    [SerializeField] private UIScreenUGUI creditsScreen;

    /// <summary>
    /// The overlay's alpha at Awake becomes the target alpha that EnableDarkBlur fades back to.
    /// </summary>
    [SerializeField] private UnityEngine.UI.Image darkenGameViewImage;
    [SerializeField] private Volume blurVolume;
    [SerializeField] private Transform cinemachineCameraTransform;
    [SerializeField] private Transform cameraTargetTransform;
    /// <summary>
    /// cameraTilt is the absolute local euler rotation used when tilted, while cameraOffset is
    /// added to the target's Awake position; a target starting at (0, 5, 0) moves to (0, 3, -1)
    /// with the default offset.
    /// </summary>
    [SerializeField] private Vector3 cameraTilt = new Vector3(-5, 0, 0);
    [SerializeField] private Vector3 cameraOffset = new Vector3(0, -2, -1);
    [SerializeField] private float cameraTiltDuration = 1f;
    [SerializeField] private Ease cameraTiltEase = Ease.InOutCirc;

    /// <summary>
    /// EnableUICanvasGroup and EnableInGameCanvasGroup always flip both groups together, so only
    /// one of them takes input.
    /// </summary>
    [SerializeField] private CanvasGroup canvasGroupInGame;
    [SerializeField] private CanvasGroup canvasGroupMenus;

    [SerializeField] private CanvasGroup safetyDialogue;
    [SerializeField] private UnityEngine.UI.Button safetyDialogueConfirmButton;
    [SerializeField] private UnityEngine.UI.Button safetyDialogueCancelButton;
    [SerializeField] private TextMeshProUGUI safetyDialogueMessage;

    [SerializeField] private bool debugPrints;
    [SerializeField] private bool debugEventSystemSelected;
    [SerializeField] private bool debugEventSystemRaycastTarget;

    /// <summary>
    /// Colors are HDR-capable in the Inspector; the properties below turn them into RGBA hex
    /// strings for rich-text tags, so Color.white becomes "FFFFFFFF".
    /// </summary>
    [SerializeField][ColorUsage(true, true)] private Color textColorPrice = Color.white;
    [SerializeField][ColorUsage(true, true)] private Color textColorDamagePhysical = Color.white;
    [SerializeField][ColorUsage(true, true)] private Color textColorDamageMagical = Color.white;
    [SerializeField][ColorUsage(true, true)] private Color textColorShield = Color.white;
    [SerializeField][ColorUsage(true, true)] private Color textColorHeal = Color.white;
    [SerializeField][ColorUsage(true, true)] private Color textColorLifeSteal = Color.white;
    [SerializeField][ColorUsage(true, true)] private Color textColorHighlight = Color.white;
    [SerializeField] private Color lockedButtonColor = Color.gray;
    [SerializeField] private Color unlockedButtonColor = Color.white;

    public string TextColorPrice => ColorUtility.ToHtmlStringRGBA(textColorPrice);
    public string TextColorDamagePhysical => ColorUtility.ToHtmlStringRGBA(textColorDamagePhysical);
    public string TextColorDamageMagical => ColorUtility.ToHtmlStringRGBA(textColorDamageMagical);
    public string TextColorShield => ColorUtility.ToHtmlStringRGBA(textColorShield);
    public string TextColorHeal => ColorUtility.ToHtmlStringRGBA(textColorHeal);
    public string TextColorLifeSteal => ColorUtility.ToHtmlStringRGBA(textColorLifeSteal);
    public string TextColorHighlight => ColorUtility.ToHtmlStringRGBA(textColorHighlight);
    public Color buttonColorLocked => lockedButtonColor;
    public Color buttonColorUnlocked => unlockedButtonColor;

    public int ScreenHistoryDepth => screenHistory.Count;
    public bool SafetyDialogueActive => safetyDialogueActive;

    /// <summary>
    /// A null currentScreen means no menu is open, which Show uses to skip the fade-in delay and to
    /// decide whether anything is pushed onto screenHistory.
    /// </summary>
    private UIScreenUGUI currentScreen = null;
    private Stack<UIScreenUGUI> screenHistory = new Stack<UIScreenUGUI>();
    private List<UIScreenUGUI> allScreens = new List<UIScreenUGUI>();
    /// <summary>
    /// Last logged strings, so the debug printers log only when the selection or the hit changes.
    /// </summary>
    private string currentSelection = "";
    private string currentRaycastHit = "";

    [SerializeField] private GraphicRaycaster[] uiRaycasters;
    /// <summary>
    /// Remembers the state last written to the raycasters, so Update touches them only when cursor
    /// visibility flips.
    /// </summary>
    private bool raycastersEnabled = true;

    private float darkenImageAlpha;
    private Vector3 originalCameraRotation;
    private Vector3 originalCameraPos;
    /// <summary>
    /// Shared by all four blur methods; each kills it first, so a new blur change takes over from
    /// wherever the previous one stopped.
    /// </summary>
    private Tween darkFadeTween;
    private Selectable selectedBeforeSafetyDialogue;
    private bool safetyDialogueActive;

    // Editor utility
    public void GetRaycasters()
    {
        // Includes inactive objects, so raycasters on currently hidden canvases are also toggled
        // by Update.
        uiRaycasters = GameObject.FindObjectsByType<GraphicRaycaster>(FindObjectsInactive.Include, FindObjectsSortMode.None);
    }

    private void Awake()
    {
        // The camera's start rotation and target position must be captured before EnableCameraTilt
        // starts tweening them away, since the untilt tweens return to these values.
        originalCameraRotation = cinemachineCameraTransform.localRotation.eulerAngles;
        originalCameraPos = cameraTargetTransform.position;
        Coroutines.Initialize(this);
        // Initialize must come before HideAllScreens, which iterates the list it builds.
        Initialize();
        HideAllScreens();
        // Read before EnableDarkBlur, which fades the overlay to this alpha, so startup begins in
        // the darkened, blurred and tilted menu look.
        darkenImageAlpha = darkenGameViewImage.color.a;
        darkenGameViewImage.gameObject.SetActive(false);
        EnableDarkBlur(0f);
        EnableCameraTilt();
    }

    // Register as event listener.
    private void OnEnable()
    {
        // Handlers added here are removed with the same delegates in OnDisable, so a disabled
        // manager stops reacting to state changes.
        Main.GameManager.OnAnyPlayStateEnter += HandleOnAnyPlayStateEnter;
        Main.GameManager.OnNoGameSessionEnter += HandleNoGameSessionEnter;
        Main.GameManager.OnGameOverEnter += HandleOnGameOverEnter;
        Main.GameManager.OnSplashScreenEnter += HandleOnSplashScreenEnter;
    }

    // Unregister as event listener.
    private void OnDisable()
    {
        Main.GameManager.OnAnyPlayStateEnter -= HandleOnAnyPlayStateEnter;
        Main.GameManager.OnNoGameSessionEnter -= HandleNoGameSessionEnter;
        Main.GameManager.OnGameOverEnter -= HandleOnGameOverEnter;
        Main.GameManager.OnSplashScreenEnter -= HandleOnSplashScreenEnter;
    }

    private void Update()
    {
        if (debugEventSystemSelected) PrintSelectedUIElement();
        if (debugEventSystemRaycastTarget) PrintRaycastHits();

        // While the cursor is hidden, pointer raycasts against the UI are switched off; the
        // raycastersEnabled flag keeps both branches from running every frame.
        if (!Main.CursorManager.CursorVisible && raycastersEnabled)
        {
            foreach (GraphicRaycaster gr in uiRaycasters)
            {
                gr.enabled = false;
            }
            raycastersEnabled = false;
        }
        if (Main.CursorManager.CursorVisible && !raycastersEnabled)
        {
            foreach (GraphicRaycaster gr in uiRaycasters)
            {
                gr.enabled = true;
            }
            raycastersEnabled = true;
        }
    }

    private void PrintSelectedUIElement()
    {
        string current = "Selected: Null";

        // Falls back to "Selected: Null" when there is no EventSystem or nothing is selected.
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null) current = "Selected " + EventSystem.current.currentSelectedGameObject.name;

        if (current != currentSelection)
        {
            currentSelection = current;
            Debug.Log(currentSelection, EventSystem.current?.currentSelectedGameObject);
        }
    }

    public void EnableCameraTilt()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.moveFromTable, this);
        // DOKill stops any tilt or untilt still running, so reversing midway starts from the
        // current pose instead of two tweens fighting. SetUpdate(true) runs the tweens on unscaled
        // time, so they animate while the game is paused.
        cinemachineCameraTransform.DOKill();
        cameraTargetTransform.DOKill();

        cinemachineCameraTransform.DOLocalRotate(cameraTilt, cameraTiltDuration).SetEase(cameraTiltEase).SetUpdate(true);
        cameraTargetTransform.DOMove(originalCameraPos + cameraOffset, cameraTiltDuration).SetEase(cameraTiltEase).SetUpdate(true);
    }

    public void DisableCameraTilt()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.moveToTable, this);
        cinemachineCameraTransform.DOKill();
        cameraTargetTransform.DOKill();

        // Returns to the rotation and position captured in Awake.
        cinemachineCameraTransform.DOLocalRotate(originalCameraRotation, cameraTiltDuration).SetEase(cameraTiltEase).SetUpdate(true);
        cameraTargetTransform.DOMove(originalCameraPos, cameraTiltDuration).SetEase(cameraTiltEase).SetUpdate(true);
    }

    public void EnableDarkBlur(float fadeDuration)
    {
        if (debugPrints) Debug.Log("UI MANAGER: Enable Dark Blur", gameObject);

        Main.LidManager.CloseUIEncounterLid(null);

        darkFadeTween?.Kill();

        darkenGameViewImage.gameObject.SetActive(true);

        // The joined tweens run in parallel: overlay alpha to the stored value, the FMOD parameter
        // "sceneFXLowPassFrequency" to 1 over 0.7 seconds regardless of fadeDuration, and the
        // depth-of-field gaussianStart to 0. Each getter reads the live value, so a tween starts
        // where the last one left off, falling back to 0 when FMOD reports an error or the profile
        // has no DepthOfField override.
        darkFadeTween = DOTween.Sequence()
        .Join(darkenGameViewImage.DOFade(darkenImageAlpha, fadeDuration))
        .Join(DOTween.To(() =>
        {
            if (RuntimeManager.StudioSystem.getParameterByName("sceneFXLowPassFrequency", out float val) != FMOD.RESULT.OK) return 0;
            return val;
        },
            x => RuntimeManager.StudioSystem.setParameterByName("sceneFXLowPassFrequency", x),
            1, .7f
        ))
        .Join(DOTween.To(() =>
        {
            // A gaussianStart of 0 puts the blur's start distance at the camera, blurring the
            // whole scene; the disable methods move it out to 50.
            return blurVolume.profile.TryGet<DepthOfField>(out var dof) ? dof.gaussianStart.value : 0;
        },
            x => { if (blurVolume.profile.TryGet<DepthOfField>(out var dof)) dof.gaussianStart.value = x; },
            0, fadeDuration)
        ).SetUpdate(true);
    }

    public void DisableDarkBlur(float fadeDuration)
    {
        if (debugPrints) Debug.Log("UI MANAGER: Disable Dark Blur", gameObject);

        Main.LidManager.OpenUIEncounterLid(null);

        darkFadeTween?.Kill();
        // Mirrors EnableDarkBlur: the overlay goes to transparent, the low-pass parameter to 0
        // over 1 second, and gaussianStart to 50.
        darkFadeTween = DOTween.Sequence()
        .Join(darkenGameViewImage.DOFade(0, fadeDuration))
        .Join(DOTween.To(() =>
        {
            if (RuntimeManager.StudioSystem.getParameterByName("sceneFXLowPassFrequency", out float val) != FMOD.RESULT.OK) return 0;
            return val;
        },
            x => RuntimeManager.StudioSystem.setParameterByName("sceneFXLowPassFrequency", x),
            0, 1
        ))
        .Join(DOTween.To(() =>
        {
            return blurVolume.profile.TryGet<DepthOfField>(out var dof) ? dof.gaussianStart.value : 0;
        },
            x => { if (blurVolume.profile.TryGet<DepthOfField>(out var dof)) dof.gaussianStart.value = x; },
            50, fadeDuration)
        ).SetUpdate(true).OnComplete(
        () => { darkenGameViewImage.gameObject.SetActive(false); }
        );
    }

    public void EnableBlurOnly()
    {
        if (debugPrints) Debug.Log("UI MANAGER: Enable Blur Only", gameObject);

        // Only depth of field changes here, over a fixed 0.3 seconds; killing darkFadeTween also
        // freezes any overlay or low-pass fade still running at its current value.
        darkFadeTween?.Kill();

        darkFadeTween = DOTween.Sequence()
        .Join(DOTween.To(() =>
        {
            return blurVolume.profile.TryGet<DepthOfField>(out var dof) ? dof.gaussianStart.value : 0;
        },
            x => { if (blurVolume.profile.TryGet<DepthOfField>(out var dof)) dof.gaussianStart.value = x; },
            0, .3f)
        ).SetUpdate(true);

        EnableCameraTilt();
    }

    public void DisableBlurOnly()
    {
        if (debugPrints) Debug.Log("UI MANAGER: Disable Blur Only", gameObject);

        // The blur returns to 50 in 0.3 seconds and the camera untilts, while the overlay and the
        // audio parameter are left as they are.
        darkFadeTween?.Kill();
        darkFadeTween = DOTween.Sequence()
        .Join(DOTween.To(() =>
        {
            return blurVolume.profile.TryGet<DepthOfField>(out var dof) ? dof.gaussianStart.value : 0;
        },
            x => { if (blurVolume.profile.TryGet<DepthOfField>(out var dof)) dof.gaussianStart.value = x; },
            50, .3f)
        ).SetUpdate(true);

        DisableCameraTilt();
    }

    private void PrintRaycastHits()
    {
        if (EventSystem.current == null) return;

        // Create pointer event data with current mouse position
        PointerEventData pointerData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition 
        };

        // Perform the raycast
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        // Print the topmost hit object
        string current = "Eventysystem raycast hits ";
        GameObject obj = gameObject;
        // RaycastAll sorts its results, so index 0 is the topmost hit; with no hits, the log uses
        // this manager's object as context.
        if(results.Count > 0) {
            current += results[0].gameObject.name;
            obj = results[0].gameObject;
        }
        else
        {
            current = "Eventysystem raycast hits nothing.";
        }

        if (current != currentRaycastHit)
        {
            currentRaycastHit = current;
            Debug.Log(currentRaycastHit, obj);
        }
    }

    public void ShowSplashScreen()
    {
        // The splash screen never pushes whatever was open onto the history.
        Show(splashScreen, false);
    }

    /// <summary>
    /// Passing false drops the current screen instead of pushing it, so closing cannot go back to
    /// it.
    /// </summary>
    public void OpenStartMenu(bool keepHistory = true)
    {
        if (debugPrints) Debug.Log("Show start menu.");
        Show(startMenuScreen, keepHistory);
    }

    public void OpenPauseMenu(bool keepHistory = true)
    {
        if (debugPrints) Debug.Log("Show pause menu.");
        Show(pauseMenuScreen, keepHistory);
    }

    public void OpenSettingsMenu()
    {
        if (debugPrints) Debug.Log("Show settings menu.");
        Show(settingsScreen);
    }

    public void OpenCreditsMenu()
    {
        if (debugPrints) Debug.Log("Show credits menu.");
        Show(creditsScreen);
    }

    public void OpenProgressMenu()
    {
        if (debugPrints) Debug.Log("Show progress menu.");
        Show(progressScreen);
    }

    public void OpenModMenu()
    {
        if (debugPrints) Debug.Log("Show mod menu.");
        Show(modMenuScreen);
    }

    public void OpenGameOverMenu()
    {
        if (debugPrints) Debug.Log("Show game over menu.");
        Show(gameOverScreen);
    }

    public void CloseCurrentUIScreen()
    {
        // Special case: Donr allow closing these screens.
        if (currentScreen == splashScreen || currentScreen == startMenuScreen || currentScreen == gameOverScreen) return;

        // Navigate back
        if (screenHistory.Count > 0)
        {
            // Show with false keeps the screen being left off the stack; otherwise closing
            // settings opened from pause would push settings back and loop between the two.
            Show(screenHistory.Pop(), false);
        }
        // No more screens to go back to. Just hide everything.
        else
        {
            // Reached, for example, when pause was opened from play: currentScreen was null then,
            // so nothing was pushed.
            HideAllScreens();
            Main.GameManager.UnPauseGame();
        }
    }

    public void OnUIMenuPressed()
    {
        CloseCurrentUIScreen();
    }

    public void HideAllScreens()
    {
        if (debugPrints) Debug.Log("Hiding all screens.");

        // Each screen is hidden with zero fade, the history is dropped and input returns to the
        // in-game canvas group before the color scheme blends back to the current scheme.
        foreach (UIScreenUGUI screen in allScreens)
        {
            if (debugPrints) Debug.Log("Hiding " + screen.gameObject.name, screen.gameObject);
            screen.Hide(0);
        }

        screenHistory.Clear();
        currentScreen = null;

        EnableInGameCanvasGroup();

        Main.ColorSchemeManager.BlendTo(Main.ColorSchemeManager.CurrentColorScheme, Main.ColorSchemeManager.BlendTimeUI, this);
    }

    /// <summary>
    /// Opens a modal confirm prompt; the previous focus is stored and cancel gets focus, so
    /// submitting without navigating cancels.
    /// </summary>
    public void ShowSafetyDialogue(Action confirmAction, string message)
    {
        safetyDialogueActive = true;
        safetyDialogue.gameObject.SetActive(true);
        safetyDialogue.alpha = 1;
        safetyDialogue.interactable = true;
        safetyDialogue.blocksRaycasts = true;

        safetyDialogueMessage.text = message;

        // Nothing selected when the dialogue opens leaves nothing to restore when it closes.
        selectedBeforeSafetyDialogue = EventSystem.current.currentSelectedGameObject?.GetComponent<Selectable>();
        safetyDialogueCancelButton.Select();

        // Clearing listeners first keeps a confirm action from an earlier dialogue from running
        // too; confirm runs the action before the dialogue hides.
        safetyDialogueConfirmButton.onClick.RemoveAllListeners();
        safetyDialogueConfirmButton.onClick.AddListener(() =>
        {
            confirmAction?.Invoke();
            HideSafetyDialogue();
        });
        safetyDialogueCancelButton.onClick.RemoveAllListeners();
        safetyDialogueCancelButton.onClick.AddListener(() =>
        {
            HideSafetyDialogue();
        });
    }

    public void HideSafetyDialogue()
    {
        safetyDialogueActive = false;
        // Focus goes back to the earlier element before the dialogue object is deactivated.
        selectedBeforeSafetyDialogue?.Select();
        safetyDialogue.gameObject.SetActive(false);
        safetyDialogue.alpha = 0;
        safetyDialogue.interactable = false;
        safetyDialogue.blocksRaycasts = false;
    }

    private void Initialize()
    {
        // Rebuilt from the serialized fields; the order here is the order in which HideAllScreens
        // hides them.
        allScreens = new List<UIScreenUGUI>
        (
            new UIScreenUGUI[]
            {
                splashScreen,
                startMenuScreen,
                pauseMenuScreen,
                progressScreen,
                settingsScreen,
                modMenuScreen,
                gameOverScreen,
                creditsScreen
            }
        );
    }

    private void Show(UIScreenUGUI screen, bool addCurrentScreenToHistory = true)
    {
        // The menu canvas group takes input before the null check, so Show(null) still moves input
        // away from the in-game group.
        EnableUICanvasGroup();

        if (screen == null)
        {
            return;
        }

        if (currentScreen != null)
        {
            currentScreen.Hide(0);
            // Pushed only when a screen was open; entering a menu from play leaves the history
            // untouched.
            if (addCurrentScreenToHistory) screenHistory.Push(currentScreen);
        }

        // Fade Color
        Main.ColorSchemeManager.BlendTo(ColorSchemeManager.ColorScheme.Yellow, Main.ColorSchemeManager.BlendTimeUI, this);

        // delay fade in if going from in game to in menu
        float fadeDelay = currentScreen == null ? 0f : .2f;
        // fade out current and fade in new
        screen.Show(fadeDelay);

        currentScreen = screen;

    }

    private void Show(UIScreenUGUI screen)
    {
        // One-argument calls resolve here and always keep history.
        Show(screen, true);
    }


    private void EnableUICanvasGroup()
    {
        canvasGroupInGame.interactable = false;
        canvasGroupInGame.blocksRaycasts = false;

        canvasGroupMenus.interactable = true;
        canvasGroupMenus.blocksRaycasts = true;
    }

    private void EnableInGameCanvasGroup()
    {
        canvasGroupInGame.interactable = true;
        canvasGroupInGame.blocksRaycasts = true;

        canvasGroupMenus.interactable = false;
        canvasGroupMenus.blocksRaycasts = false;
    }

    private void HandleOnAnyPlayStateEnter()
    {
        if (debugPrints) Debug.Log("UI transitioning to play state.", gameObject);

        HideAllScreens();
    }

    private void HandleNoGameSessionEnter()
    {
        if (debugPrints) Debug.Log("UI transitioning to no game session state.", gameObject);

        // After everything is hidden, nothing can be pushed, so the start menu opens as the only
        // screen with no history.
        HideAllScreens();
        OpenStartMenu(false);
    }

    private void HandleOnGameOverEnter()
    {
        if (debugPrints) Debug.Log("UI transitioning to game over state.", gameObject);

        // Game over pushes whichever screen was open; CloseCurrentUIScreen ignores close requests
        // on it.
        OpenGameOverMenu();
    }

    private void HandleOnSplashScreenEnter()
    {
        Main.UIManager.ShowSplashScreen();
    }

}
