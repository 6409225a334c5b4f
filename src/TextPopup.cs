/*
 * Sets popup text through the text animator when one is assigned, otherwise directly on the text,
 * and scales the text's rect uniformly.
 */
using Febucci.UI;
using TMPro;
using UnityEngine;

public class TextPopup : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI textObject;
    [SerializeField] TextAnimator_TMP textAnimator;

    public TextMeshProUGUI TextObject => textObject;

    public void SetText(string text)
    {
        if (textAnimator) textAnimator.SetText(text);
        else textObject.SetText(text);
    }

    public void SetSize(float size) { textObject.rectTransform.localScale = Vector3.one * size; }
}
