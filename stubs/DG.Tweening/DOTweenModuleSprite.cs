// Stand-in for DG.Tweening.DOTweenModuleSprite, the SpriteRenderer shortcuts (DOTween).
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        /// <summary>
        /// DOTween's sprite module also has DOFade, which this stub lacks.
        /// </summary>
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            ShortcutExtensions.Colour(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
