/*
 * Drives either the hardware cursor or a UI image that follows the mouse, picking textures and
 * hotspots by screen width and hiding the pointer when it sits still. Update moves the software
 * image to the mouse each frame and shows a hidden cursor once the mouse travels more than
 * cursorMoveThreshold. When hideCursorAfterInactivity is set, it hides the cursor after
 * hideCursorAfterTime seconds without movement. SetDefaultCursor and SetClosedCursor switch
 * between the open and closed looks, and lastMousePosition and hideCursorTimer are the state that
 * Update shares with the visibility methods.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// The `CursorManager` class manages in-game cursor behavior,
/// including switching between the default and closed cursor,
/// changing cursor appearance based on screen size,
/// and handling cursor visibility after a certain amount of inactivity.
/// </summary>
public class CursorManager : MonoBehaviour {
  [SerializeField] private float softwareCursorScale = 1f;
  [SerializeField] private float hideCursorAfterTime = 20f;
  /// <summary>
  /// Distance in screen pixels between two frames' mouse positions; movement above it counts as
  /// activity, below it as stillness.
  /// </summary>
  [SerializeField] private float cursorMoveThreshold = 0.02f;
  [SerializeField] private bool showDebugPrints = true;
  [SerializeField] private bool cursorVisible = true;

  private Vector2 lastMousePosition = Vector2.zero;

  private CursorType currentCursorType;
  [FormerlySerializedAs("cursorDefault")] [SerializeField] private Texture2D cursorDefaultSmall;
  [Range(0f, 1f)] [SerializeField] private float hotSpotXDefaultSmall;
  [Range(0f, 1f)] [SerializeField] private float hotSpotYDefaultSmall;

  [SerializeField] private Texture2D cursorDefaultLarge;
  [Range(0f, 1f)] [SerializeField] private float hotSpotXDefaultLarge;
  [Range(0f, 1f)] [SerializeField] private float hotSpotYDefaultLarge;

  [FormerlySerializedAs("cursorClosed")] public Texture2D cursorClosedSmall;
  [Range(0f, 1f)] public float hotSpotXClosedSmall;
  [Range(0f, 1f)] public float hotSpotYClosedSmall;

  public Texture2D cursorClosedLarge;
  [Range(0f, 1f)] public float hotSpotXClosedLarge;
  [Range(0f, 1f)] public float hotSpotYClosedLarge;

  [SerializeField] private bool useSoftwareCursor;
  [SerializeField] private RectTransform softwareCursorRectTransform;
  [SerializeField] private Image softwareCursorImageComponent;
  [SerializeField] private Sprite softwareCursorSpriteOpened;
  [SerializeField] private Sprite softwareCursorSpriteClosed;

  [SerializeField] private bool hideCursorAfterInactivity;
  private float hideCursorTimer;
  private CursorMode cursorMode = CursorMode.Auto;


  /// <summary>
  /// Screens wider than 2000 pixels take the fields named Small and all others the Large ones, e.g.
  /// width 2560 picks cursorDefaultSmall and 1920 picks cursorDefaultLarge; each property below
  /// uses the same rule.
  /// </summary>
  private Texture2D CursorDefault => Screen.width > 2000 ? cursorDefaultSmall : cursorDefaultLarge;
  private Texture2D CursorClosed => Screen.width > 2000 ? cursorClosedSmall : cursorClosedLarge;
  private float HotSpotXDefault => Screen.width > 2000 ? hotSpotXDefaultSmall : hotSpotXDefaultLarge;
  private float HotSpotYDefault => Screen.width > 2000 ? hotSpotYDefaultSmall : hotSpotYDefaultLarge;
  private float HotSpotXClosed => Screen.width > 2000 ? hotSpotXClosedSmall : hotSpotXClosedLarge;
  private float HotSpotYClosed => Screen.width > 2000 ? hotSpotYClosedSmall : hotSpotYClosedLarge;
  public bool CursorVisible => cursorVisible;


  #region Lifecycle Methods

  private void Start() {
    if (showDebugPrints) {
      Debug.Log($"Screen Width: {Screen.width}, Using Cursor: {(Screen.width <= 2000 ? "Large" : "Small")} {(useSoftwareCursor ? "Software" : "Hardware")}");
    }

    // Setting the cursor turns the software image on, so the HideCursor call right after it is
    // what makes the starting state hidden.
    SetDefaultCursor();
    HideCursor();
    // Queues a second HideCursor with a 0.2 delay, which also takes a fresh lastMousePosition at
    // that moment.
    Timing.InvokeDelayed(() => { HideCursor(); }, 0.2f);
  }

  private void Update() {
    // Mouse.current is read without a null check, so a mouse device has to be present.
    Vector2 mousePos = Mouse.current.position.ReadValue();
    if (useSoftwareCursor) {
      // The image is moved to the mouse's screen position every frame, also while it is hidden.
      softwareCursorRectTransform.position = mousePos;
    }

    // Unhide cursor if it's hidden and the mouse is moved
    if (!cursorVisible && Vector2.Distance(lastMousePosition, mousePos) > cursorMoveThreshold) {
      ShowCursor();
    }

    // The timer only grows while the cursor is visible and still; any movement, or a hidden
    // cursor, resets it in the else branch. E.g. with hideCursorAfterTime 20 the cursor hides
    // after 20 unscaled seconds, so a timeScale of 0 does not stop the count.
    if (cursorVisible && Vector2.Distance(mousePos, lastMousePosition) < cursorMoveThreshold) {
      if (hideCursorAfterInactivity) {
        hideCursorTimer += Time.unscaledDeltaTime;
        if (hideCursorTimer >= hideCursorAfterTime) {
          HideCursor();
        }
      }
    }
    else {
      hideCursorTimer = 0f;
    }

    // Stored every frame so both checks above compare against the previous frame only.
    lastMousePosition = mousePos;
  }

  #endregion


  #region Cursor Management

  public void SetDefaultCursor() {
    if (!useSoftwareCursor) {
      // Hotspot fractions are scaled by the texture width on both axes; e.g. 0.5 and 0.25 on a 64
      // pixel texture give (32, 16).
      Vector2 hotSpotDefault = new Vector2(HotSpotXDefault, HotSpotYDefault) * CursorDefault.width;
      Cursor.SetCursor(CursorDefault, hotSpotDefault, cursorMode);
      currentCursorType = CursorType.Default;
      softwareCursorRectTransform.gameObject.SetActive(false);
    }
    else {
      // The software path hides the system pointer and shows the image instead, rescaled by
      // softwareCursorScale on each switch.
      Cursor.visible = false;
      softwareCursorRectTransform.gameObject.SetActive(true);
      softwareCursorRectTransform.localScale = Vector3.one * softwareCursorScale;
      softwareCursorImageComponent.sprite = softwareCursorSpriteOpened;
      currentCursorType = CursorType.Default;
    }

    if (showDebugPrints) {
      Debug.Log("Cursor set to Default");
    }
  }

  public void SetClosedCursor() {
    if (!useSoftwareCursor) {
      Vector2 hotSpotClosed = new Vector2(HotSpotXClosed, HotSpotYClosed) * CursorClosed.width;
      Cursor.SetCursor(CursorClosed, hotSpotClosed, cursorMode);
      currentCursorType = CursorType.Closed;
      softwareCursorRectTransform.gameObject.SetActive(false);
    }
    else {
      Cursor.visible = false;
      softwareCursorRectTransform.gameObject.SetActive(true);
      softwareCursorRectTransform.localScale = Vector3.one * softwareCursorScale;
      softwareCursorImageComponent.sprite = softwareCursorSpriteClosed;
      currentCursorType = CursorType.Closed;
    }

    if (showDebugPrints) {
      Debug.Log("Cursor set to Closed");
    }
  }

  #endregion


  #region Cursor Visibility

  private void HideCursor() {
    Cursor.visible = false;
    softwareCursorRectTransform.gameObject.SetActive(false);
    // Re-reads the mouse position so the next Update measures movement from where the cursor was
    // hidden, not from the previous frame.
    lastMousePosition = Mouse.current.position.ReadValue();
    cursorVisible = false;
    if (showDebugPrints) {
      Debug.Log($"Cursor Hidden at {lastMousePosition}");
    }
  }

  private void ShowCursor() {
    hideCursorTimer = 0f;
    // Cursor.visible stays off for the software cursor, so only the image appears.
    if (!useSoftwareCursor) {
      Cursor.visible = true;
    }
    else {
      softwareCursorRectTransform.gameObject.SetActive(true);
    }

    cursorVisible = true;
    if (showDebugPrints) {
      Debug.Log("Cursor Shown");
    }
  }

  #endregion


  #region Enums

  /// <summary>
  /// Recorded in currentCursorType by the two setters above.
  /// </summary>
  private enum CursorType {
    Default,
    Closed,
    Eyedropper
  }

  #endregion
}
