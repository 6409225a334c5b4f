/*
 * Holds the settings for capturing a camera image and, while the object is selected in the editor,
 * draws a frame of solid gizmo bars around a square area centred on the stored camera position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class CameraTextureRenderer : MonoBehaviour
{
    [Tooltip("The camera from which to capture the image.")]
    public Camera targetCamera;

    [Tooltip("Size of the texture (must be a power of two).")]
    public int textureSize = 256;

    [Tooltip("Filename for the saved image.")]
    public string filename = "captured_image.png";

    [Tooltip("File destination path.")] public string fileDestination = "Assets/";

    [SerializeField]
    private Color backgroundColor = Color.clear;
    [SerializeField] private bool enableHDR = true;
    [SerializeField] private bool enablePostFX = true;
    [SerializeField] private bool enableMSAA = true;

    [SerializeField] private Vector2 cameraRenderPosition = Vector3.zero;
    [SerializeField] private float cameraSize = 3;
    [SerializeField] private bool showRenderAreaGizmo = true;
    [SerializeField] private Color gizmoColor = Color.black;
    // Helper function to check if a number is a power of two
    bool IsPowerOfTwo(int value)
    {
        // A power of two has a single set bit, which value - 1 clears. For example, 256 & 255 is
        // 0, while 300 & 299 is not.
        return (value & (value - 1)) == 0;
    }

// Helper function to get the supported power-of-two sizes
    IEnumerable<int> GetPowerOfTwoSizes()
    {
        return new List<int> { 256, 512, 1024, 2048, 4096, 8192 };
    }

    void StoreCameraData()
    {
        if (targetCamera)
        {
            // The Vector3 position is assigned to a Vector2 field, so its z is dropped.
            cameraRenderPosition = targetCamera.transform.position;
            cameraSize = targetCamera.orthographicSize;
        }
    }
    
    void OnDrawGizmosSelected()
    {
        if (targetCamera == null || !showRenderAreaGizmo) return;

        Vector3 camPos = new Vector3(cameraRenderPosition.x, cameraRenderPosition.y, -10);

        // Orthographic size is half the view height, so the full side length is twice it. Width
        // reuses the height, which makes the area square.
        float height = 2 * cameraSize;

        float width = height;

        // Each bar is 100 units thick and sits just outside the area, so its inner edge lines up
        // with the area border and the bars hide most of what lies beyond it.
        float thickness = 100f;

        Gizmos.color = gizmoColor;

        // Top side
        Gizmos.DrawCube(
            new Vector3(camPos.x, camPos.y + height / 2 + thickness / 2, 0),
            new Vector3(width + thickness, thickness, 1));

        // Bottom side
        Gizmos.DrawCube(
            new Vector3(camPos.x, camPos.y - height / 2 - thickness / 2, 0),
            new Vector3(width + thickness, thickness, 1));

        // Left side
        Gizmos.DrawCube(
            new Vector3(camPos.x - width / 2 - thickness / 2, camPos.y, 0),
            new Vector3(thickness, height + thickness, 1));

        // Right side
        Gizmos.DrawCube(
            new Vector3(camPos.x + width / 2 + thickness / 2, camPos.y, 0),
            new Vector3(thickness, height + thickness, 1));
    }
}
