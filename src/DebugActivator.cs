/*
 * Toggles a target object on a key press, optionally only while Command or Control is held. It
 * then fires onKeyPress and, when the object was just switched on, pops its scale up from zero
 * with DOTween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A debug class that activates a certain object when a certain key is pressed.
/// </summary>
public class DebugActivator : MonoBehaviour {
    public KeyCode pressKey;
    public float animTime = 0.4f;
    public Ease ease = Ease.OutBounce;
    public bool requireCmd;
    public GameObject targetToToggle;
    public UnityEvent onKeyPress;

    private Vector3 originalScale;
    private Tween tween;


    #region Unity Callbacks

    private void Start() {
      // The scale captured once here is the end value of every pop-in animation.
      originalScale = targetToToggle.transform.localScale;
    }

    private void Update() {
      if (Input.GetKeyDown(pressKey)) {
        if (!requireCmd || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand) || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
          Activate();
        }
      }
    }

    #endregion


    #region Private Methods

    private void Activate() {
      targetToToggle.SetActive(!targetToToggle.activeSelf);
      onKeyPress?.Invoke();

      // Animates only on activation and only when animTime is positive; SetUpdate(true) keeps the
      // pop-in running when Time.timeScale is 0.
      if (targetToToggle.activeSelf && animTime > 0) {
        targetToToggle.transform.localScale = Vector3.zero;
        tween?.Kill();
        tween = targetToToggle.transform.DOScale(originalScale, animTime).SetEase(ease).SetUpdate(true);
      }
    }

    #endregion
}
