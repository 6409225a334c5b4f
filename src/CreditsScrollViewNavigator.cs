using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the scroll view in the credits screen.
/// </summary>
public class CreditsScrollViewNavigator : MonoBehaviour {
  [SerializeField] private Button backButton;

  #region Event Handlers
  /// <summary>
  /// Matches ScrollRect.onValueChanged (normalized Vector2 position) and does nothing.
  /// </summary>
  public void OnValueChanged(Vector2 value) { }
  #endregion
}
