// Stand-in for Febucci.UI.TextAnimator_TMP, the text animator on a TextMeshPro text (Text Animator for Unity).
using TMPro;
using UnityEngine;

namespace Febucci.UI
{
    public class TextAnimator_TMP : MonoBehaviour
    {
        public void SetText(string text)
        {
            var typewriter = GetComponent<TypewriterByCharacter>();
            if (typewriter != null)
            {
                typewriter.ShowText(text);
                return;
            }
            var tmpText = GetComponent<TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = text;
            }
        }
    }
}
