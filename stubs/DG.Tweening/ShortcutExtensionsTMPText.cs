// Stand-in for DG.Tweening.ShortcutExtensionsTMPText, the TextMeshPro shortcuts (DOTween).
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration) =>
            ShortcutExtensions.Colour(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
