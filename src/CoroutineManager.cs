/*
 * Runs coroutines for other code on this component, so that a game reset, signalled by
 * Main.GameManager's OnResetGameEnter, stops all of them at once through StopAllCoroutines.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Manages the execution of coroutines in the application.
/// </summary>
public class CoroutineManager : MonoBehaviour {
    #region Public Methods

    public Coroutine StartACoroutine(IEnumerator coroutine) {
      return StartCoroutine(coroutine);
    }

    #endregion

    #region Event Handlers

    private void OnEnable() {
      // Subscribes only if Main.GameManager exists at enable time.
      if (Main.GameManager) {
        Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
      }
    }

    private void OnDisable() {
      if (Main.GameManager) {
        Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
      }
    }

    private void HandleGameResetEnter() {
      StopAllCoroutines();
    }

    #endregion
}
