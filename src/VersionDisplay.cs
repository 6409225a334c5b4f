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
      // Both fields must be assigned; a missing one skips both.
      if (versionText == null || versionTextSettings == null) {
        Debug.LogError("Please assign the versionText and versionTextSettings fields in the inspector!");
        return;
      }

      // Application.version is the version set in Player Settings.
      versionText.text = Application.version;
      versionTextSettings.text = Application.version;
    }
    #endregion
}
