// Stand-in for DG.Tweening.DOTweenModuleUI, the UI shortcuts (DOTween).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>
        /// This stub has only these two fades, unlike DOTween's UI module, which also has DOColor
        /// and DOFillAmount.
        /// </summary>
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            ShortcutExtensions.Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            ShortcutExtensions.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
    }
}
