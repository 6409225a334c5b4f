/*
 * Routes Input System action callbacks to the game's managers, picking the reaction from the
 * current game state, the pause flag and the upgrade shop's removal modes. OnEnable attaches
 * handlers to each assigned action and enables it, and OnDisable detaches the same handlers. Any
 * action left unassigned is skipped on both sides. A press on the splash screen usually forwards a
 * click to the start sequence, and several handlers end by popping out unlock spinners or shaking
 * the UI.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputManager : MonoBehaviour
{
    [SerializeField]
    private InputActionReference interactAction;
    [SerializeField]
    private InputActionReference clickAction;
    [SerializeField]
    private InputActionReference menuAction;
    [SerializeField]
    private InputActionReference uiClickAction;
    [SerializeField]
    private InputActionReference uiSubmitAction;
    [SerializeField]
    private InputActionReference uiCancelAction;

    /// <summary>
    /// When set, each handled action logs a message with this object as context.
    /// </summary>
    [SerializeField]
    private bool debugPrints;

    /// <summary>
    /// Interact and click listen to both started and canceled, so they react to press and to
    /// release; the other actions react to press only.
    /// </summary>
    private void OnEnable()
    {
        if (interactAction != null)
        {
            interactAction.action.started += OnInteractDown;
        }

        if (interactAction != null)
        {
            interactAction.action.canceled += OnInteractUp;
        }

        if (menuAction != null)
        {
            menuAction.action.started += OnMenu;
        }

        if (clickAction != null)
        {
            clickAction.action.started += OnClick;
        }

        if (clickAction != null)
        {
            clickAction.action.canceled += OnClickUp;
        }

        if (uiClickAction != null)
        {
            uiClickAction.action.started += OnUIClick;
        }

        if (uiSubmitAction != null)
        {
            uiSubmitAction.action.started += OnUISubmit;
        }

        if (uiCancelAction != null)
        {
            uiCancelAction.action.started += OnUICancel;
        }

        if (interactAction != null)
        {
            interactAction.action.Enable();
        }

        if (menuAction != null)
        {
            menuAction.action.Enable();
        }

        if (clickAction != null)
        {
            clickAction.action.Enable();
        }

        if (uiClickAction != null)
        {
            uiClickAction.action.Enable();
        }

        if (uiSubmitAction != null)
        {
            uiSubmitAction.action.Enable();
        }

        if (uiCancelAction != null)
        {
            uiCancelAction.action.Enable();
        }
    }

    /// <summary>
    /// Handlers are detached on every disable, so a re-enable attaches them only once again.
    /// </summary>
    private void OnDisable()
    {
        // Only the handlers are removed; the actions themselves stay enabled.
        if (interactAction != null)
        {
            interactAction.action.started -= OnInteractDown;
        }

        if (interactAction != null)
        {
            interactAction.action.canceled -= OnInteractUp;
        }

        if (menuAction != null)
        {
            menuAction.action.started -= OnMenu;
        }

        if (clickAction != null)
        {
            clickAction.action.started -= OnClick;
        }

        if (clickAction != null)
        {
            clickAction.action.canceled -= OnClickUp;
        }

        if (uiClickAction != null)
        {
            uiClickAction.action.started -= OnUIClick;
        }

        if (uiSubmitAction != null)
        {
            uiSubmitAction.action.started -= OnUISubmit;
        }

        if (uiCancelAction != null)
        {
            uiCancelAction.action.started -= OnUICancel;
        }
    }

    /// <summary>
    /// Polls every frame, so OnInteractHeld runs once per frame while interact stays in the
    /// Performed phase.
    /// </summary>
    private void Update()
    {
        if(interactAction != null && interactAction.action.phase == InputActionPhase.Performed)
        {
            OnInteractHeld();
        }
    }

    /// <summary>
    /// On the splash screen this clicks through. While slots execute it queues input, but only if a
    /// skill check is running. In every state it then pops out all unlock spinners.
    /// </summary>
    private void OnInteractDown (InputAction.CallbackContext context)
    {
        if(debugPrints)
        {
            Debug.Log("Interact down.", gameObject);
        }

        switch(Main.GameManager.CurrentGameState)
        {
            case GameState.SplashScreen:
                {
                    Main.StartSequenceManager.Click();
                    break;
                }

            case GameState.ExecutingSlots:
                {
                    if(Main.SkillCheckManager.SkillCheckInProgress)
                    {
                        Main.SkillCheckManager.QueueInput();
                    }
                    break;
                }

            default:
                break;
        }

        Main.UnlockManager.PopOutAllUnlockSpinners();
    }

    private void OnInteractHeld ()
    {
    }

    private void OnInteractUp (InputAction.CallbackContext context)
    {
        if (debugPrints)
        {
            Debug.Log("Interact Up.", gameObject);
        }
    }
    /// <summary>
    /// Cases are checked in priority order and only the first match acts: splash screen, paused UI,
    /// slot removal, power-up removal, game over, and otherwise pausing.
    /// </summary>
    private void OnMenu(InputAction.CallbackContext context)
    {
        if(debugPrints)
        {
            Debug.Log("Menu action performed.", gameObject);
        }

        // If the game is paused, toggle off the pause menu, otherwise toggle on
        if(Main.GameManager.CurrentGameState == GameState.SplashScreen)
        {
            Main.StartSequenceManager.Click();
            // Returning here skips the spinner pop-out and UI shake that every other branch
            // reaches.
            return;
        }
        else if (Main.GameManager.GamePaused)
        {
            // An open safety dialogue is closed before any UI screen.
            if (Main.UIManager.SafetyDialogueActive)
            {
                Main.UIManager.HideSafetyDialogue();
            }
            else
            {
                Main.UIManager.CloseCurrentUIScreen();
            }
        }
        else if(Main.UpgradeShopManager.SlotRemovalModeActive)
        {
            Main.UpgradeShopManager.CancelSlotRemoval();
        }
        else if (Main.UpgradeShopManager.PowerUpRemovalModeActive)
        {
            Main.UpgradeShopManager.CancelPowerUpRemoval();
        }
        else if(Main.GameManager.CurrentGameState == GameState.GameOver)
        {
            Main.GameManager.ResetToStartScreen(true);
        }
        else
        {
            Main.GameManager.PauseGame();
        }

        Main.UnlockManager.PopOutAllUnlockSpinners();

        Main.UIFeedbackManager.UIScreenShake();
    }

    /// <summary>
    /// The closed cursor is set before the splash check, so it changes on every press; OnClickUp
    /// restores the default cursor on release.
    /// </summary>
    private void OnClick (InputAction.CallbackContext context)
    {
        Main.CursorManager.SetClosedCursor();

        if (debugPrints)
        {
            Debug.Log("Click action performed.", gameObject);
        }

        if(Main.GameManager.CurrentGameState == GameState.SplashScreen)
        {
            Main.StartSequenceManager.Click();
            return;
        }

        // Unlike the interact and menu handlers, this passes false to the pop-out.
        Main.UnlockManager.PopOutAllUnlockSpinners(false);
    }

    private void OnClickUp (InputAction.CallbackContext context)
    {
        if (debugPrints)
        {
            Debug.Log("Click Up action performed.", gameObject);
        }

        Main.CursorManager.SetDefaultCursor();
    }

    /// <summary>
    /// Unlike OnClick, the splash click does not return, so the UI shake also runs on the splash
    /// screen.
    /// </summary>
    private void OnUIClick (InputAction.CallbackContext context)
    {
        if (debugPrints)
        {
            Debug.Log("UI click action performed.", gameObject);
        }

        if (Main.GameManager.CurrentGameState == GameState.SplashScreen)
        {
            Main.StartSequenceManager.Click();
        }

        Main.UIFeedbackManager.UIScreenShake();
    }

    /// <summary>
    /// Behaves the same as OnUIClick, for the submit action.
    /// </summary>
    private void OnUISubmit (InputAction.CallbackContext context)
    {
        if (debugPrints)
        {
            Debug.Log("UI submit action performed.", gameObject);
        }

        if (Main.GameManager.CurrentGameState == GameState.SplashScreen)
        {
            Main.StartSequenceManager.Click();
        }

        Main.UIFeedbackManager.UIScreenShake();
    }

    /// <summary>
    /// Does nothing beyond logging unless the game is paused. When paused it hides the safety
    /// dialogue, or else closes the current screen only if the screen history is not empty.
    /// </summary>
    private void OnUICancel (InputAction.CallbackContext context)
    {
        if (debugPrints)
        {
            Debug.Log("UI cancel action performed.", gameObject);
        }

        // If the game is paused, toggle off the pause menu, otherwise toggle on
        if (Main.GameManager.GamePaused)
        {
            if(Main.UIManager.SafetyDialogueActive)
            {
                Main.UIManager.HideSafetyDialogue();
            }
            else if (Main.UIManager.ScreenHistoryDepth > 0)
            {
                Main.UIManager.CloseCurrentUIScreen();
            }
        }
    }
}
