using TMPro;
using UnityEngine;

/// <summary>
/// Handles displaying the application's version.
/// </summary>
public class VersionDisplay : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI versionText;
    [SerializeField] private TextMeshProUGUI versionTextSettings;

    #region Unity Lifecycle Methods
    private void Awake() {
      // Both fields must be assigned. A missing versionText skips both, and only it is checked.
      if (versionText == null) {
        Debug.LogError("Please assign the versionText field in the inspector!");
        return;
      }

      // Application.version is the version set in Player Settings.
      versionText.text = Application.version;
      versionTextSettings.text = Application.version;
    }
    #endregion
}
