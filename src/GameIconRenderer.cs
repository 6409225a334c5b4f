/*
 * Holds a camera, sprite renderer and folder path for Render.
 */
using UnityEngine;

public class GameIconRenderer : MonoBehaviour
{
    public Camera targetCamera;
    public SpriteRenderer spriteRenderer;
    public string saveFolderPath;

    public void Render()
    {
    }
}
