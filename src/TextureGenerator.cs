using UnityEngine;
using System.IO;

/// <summary>
/// Writes a PNG whose RG channels encode the direction away from the centre, fading out toward the
/// edges.
/// </summary>
public class TextureGenerator : MonoBehaviour
{
    [Tooltip("Select the type of texture to generate.")]
    public TextureType textureType;

    [Tooltip("Width of the texture")]
    [SerializeField] public int width = 512;
    [Tooltip("Height of the texture")]
    [SerializeField] public int height = 512;
    [Tooltip("Path to save the texture")]
    public string filePath = "Assets/Textures";
    [Tooltip("Name of the file")]
    [SerializeField] public string fileName = "GeneratedTexture.png";

    public enum TextureType
    {
        VectorsFromCentre
    }

    public void GenerateTexture()
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);

        if (textureType == TextureType.VectorsFromCentre)
        {
            ApplyVectorsFromCentre(texture);
        }
        else
        {
            Debug.LogError("Unsupported texture type selected.");
        }

        SaveTexture(texture);
    }

    private void ApplyVectorsFromCentre(Texture2D texture)
    {
        Vector2 center = new Vector2(width / 2f, height / 2f);
        // Max distance represents the 0 alpha vector
        float maxDistance = Vector2.Distance(new Vector2(width * 0.5f, 0), center); // Distance from the center to the edge (middle)

        Color[] colors = new Color[width * height];

        // Loop over every pixel
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Vector2 currentPos = new Vector2(x, y);
                // At the exact centre the distance is zero, so the direction is (0,0) and encodes
                // to 0.5, 0.5.
                Vector2 direction = (currentPos - center).normalized; // Direction from center

                float distance = Vector2.Distance(currentPos, center);

                // Alpha: Proximity to center as a percentage
                float alpha = 1f - Mathf.Clamp01(distance / maxDistance);

                // Direction from the center of the image, remapped to the 0..1 colour range
                float xComponent = direction.x * alpha * 0.5f + 0.5f;
                float yComponent = direction.y * alpha * 0.5f + 0.5f;

                // SetPixels expects row-major order starting at the bottom row, hence y * width +
                // x.
                colors[y * width + x] = new Color(xComponent, yComponent, 0f, alpha);
            }
        }


        texture.SetPixels(colors);
        texture.Apply();
    }

    private void SaveTexture(Texture2D texture)
    {
        byte[] pngBytes = texture.EncodeToPNG();

        // Ensure the directory exists
        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }

        // Save the texture to the specified file path
        File.WriteAllBytes(Path.Combine(filePath, fileName), pngBytes);
        Debug.Log("Texture generated at: " + Path.Combine(filePath, fileName));
    }
}
