using UnityEngine;
using UnityEngine.Localization.Components;
using TMPro;

/**
 * This is a simple script that allows to localize font.
 * When the localized preset changes, its font settings are copied onto
 * the TextMeshProUGUI component of this object.
 */

public class LocalizeFont : LocalizedAssetBehaviour<GameObject, LocalizedAsset<GameObject>>
{
    TextMeshProUGUI text;
    
    [SerializeField] bool getColorFromPreset;

    void Awake()
    {
        if (text == null)
            text = GetComponent<TextMeshProUGUI>();
    }

    protected override void UpdateAsset(GameObject asset)
    {
        // The text is disabled and blanked, and its mesh is rebuilt empty, so the old string is
        // never drawn with half-swapped font data. The saved content is written back only after
        // the new font is fully applied.
        text.enabled = false;
        string textContent = text.text;
        text.text = "";
        text.ForceMeshUpdate();

        // The preset must carry a TextMeshProUGUI, or the property copies below throw.
        var textMesh = asset.GetComponent<TextMeshProUGUI>();

        if (getColorFromPreset)
        {
            text.color = textMesh.color;
        }

        // Copy the data from the preset
        text.font = textMesh.font;
        text.fontSharedMaterial = textMesh.fontSharedMaterial;
        text.fontSizeMin = textMesh.fontSizeMin;
        text.fontSizeMax = textMesh.fontSizeMax;
        text.characterSpacing = textMesh.characterSpacing;

        text.lineSpacing = textMesh.lineSpacing;
        text.wordSpacing = textMesh.wordSpacing;
        text.fontSize = textMesh.fontSize;
        text.fontStyle = textMesh.fontStyle;

        // Padding depends on the new material, so it is recalculated before the forced rebuild.
        text.UpdateMeshPadding();
        text.SetAllDirty();
        text.ForceMeshUpdate();

        text.enabled = true;
        text.text = textContent;
    }
}
