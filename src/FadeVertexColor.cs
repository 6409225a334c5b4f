/*
 * Tweens every vertex colour of the assigned mesh from startColor to targetColor over fadeTime
 * with the chosen ease, then destroys the GameObject. Start reads MeshFilter.mesh, which gives
 * this renderer its own copy of the mesh, and gives a mesh without colours a white colour array.
 * Each tween step writes one shared colour to all vertices.
 */
using DG.Tweening;
using UnityEngine;

public class FadeVertexColor : MonoBehaviour
{
    [SerializeField] Color startColor = Color.black;
    [SerializeField] Color targetColor = Color.white;

    [SerializeField] float fadeTime = 1f;
    [SerializeField] Ease easeFunction = Ease.Linear;

    [SerializeField] MeshFilter meshFilter;

    private Mesh mesh;
    private Color[] originalColors;
    
    void Start()
    {
        // Without a MeshFilter the component logs an error and neither fades nor destroys itself.
        if (meshFilter == null)
        {
            Debug.LogError("MeshFilter is not assigned!");
            return;
        }

        mesh = meshFilter.mesh;
        originalColors = mesh.colors;

        if (originalColors == null || originalColors.Length == 0)
        {
            originalColors = new Color[mesh.vertexCount];
            for (int i = 0; i < originalColors.Length; i++)
            {
                originalColors[i] = Color.white;
            }
            mesh.colors = originalColors;
        }
        // Only the length of originalColors is used, so a mesh without colours gets the white
        // array's size above first.
        UpdateColors(0); //Make sure we're starting from start color

        DOTween.To(() => 0f, UpdateColors, 1f, fadeTime).SetEase(easeFunction).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    private void UpdateColors(float t)
    {
        // A new array is assigned at each step because Mesh.colors returns and takes copies.
        Color[] newColors = new Color[originalColors.Length];

        for (int i = 0; i < newColors.Length; i++)
        {
            newColors[i] = Color.Lerp(startColor, targetColor, t);
        }

        mesh.colors = newColors;
    }
}
