using UnityEngine;

/// <summary>
/// A utility class for rendering key art for platform store pages and such
/// </summary>
public class KeyArtRenderer : MonoBehaviour {
    public Vector2Int resolution = new Vector2Int(1920, 1080);
    public Camera targetCamera;
    public string saveFolderPath;
    public string fileName = "KeyArt";

    /// <summary>
    /// Currently does nothing; the fields above are not read anywhere in this class.
    /// </summary>
    public void Render () {
    }
}
