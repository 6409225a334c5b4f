/*
 * Each frame estimates the text width as character count × font size × size, adds padding and
 * keeps the result at least minValue.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
[RequireComponent(typeof(LayoutElement))]
public class PreferredWidthToMinWidth : MonoBehaviour
{
    [SerializeField]
    private float minValue = 50;
    [SerializeField]
    private float padding;
    [SerializeField]
    private float size = 1;
    
    TextMeshProUGUI textMeshProUGUI;
    LayoutElement layoutElement;
    
    private void Awake()
    {
        textMeshProUGUI = GetComponent<TextMeshProUGUI>();
        layoutElement = GetComponent<LayoutElement>();
    }

    private void Update()
    {
        var preferredWidth = textMeshProUGUI.text.Length * textMeshProUGUI.fontSize * size;
        
        // Moves 10% of the remaining gap each frame. Example: min width 40 with a target of 60
        // becomes 42.
        layoutElement.minWidth = Mathf.Lerp(layoutElement.minWidth, Mathf.Max(minValue, preferredWidth + padding), 0.1f);
    }
}
