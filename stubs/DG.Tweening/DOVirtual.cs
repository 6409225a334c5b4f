// Stand-in for DG.Tweening.DOVirtual, tweens of a virtual value (DOTween).
namespace DG.Tweening
{
    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            Tweener tween = DOTween.To(() => value, x =>
            {
                value = x;
                onVirtualUpdate?.Invoke(x);
            }, to, duration);
            tween.SetStartValue(from, false);
            return tween;
        }
    }
}
