/*
 * When active, raycasts the EventSystem at the mouse on a left click, or every frame if continuous
 * is set, and logs each UI object hit or a no-hit message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DebugPointerTarget : MonoBehaviour {
  [SerializeField] private bool active;
  [SerializeField] private bool continuous;

  private void Update() {
    if (!active) {
      return;
    }

    if (Input.GetMouseButtonDown(0) || continuous) {
      PointerEventData pointerData = new PointerEventData(EventSystem.current) {
          position = Input.mousePosition
      };
      List<RaycastResult> results = new List<RaycastResult>();
      EventSystem.current.RaycastAll(pointerData, results);
      foreach (RaycastResult result in results) {
        // Passing the hit object as context lets selecting the log entry highlight that object.
        Debug.Log($"UI Raycast hit: {result.gameObject.name}", result.gameObject);
      }

      if (results.Count == 0) {
        Debug.Log("No UI element hit.");
      }
    }
  }
}
