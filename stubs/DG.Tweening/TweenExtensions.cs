// Stand-in for DG.Tweening.TweenExtensions, the control calls on a tween (DOTween).
using System.Collections;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.isPlaying = true;
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.IsAlive;

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true) => t.Percentage(includeLoops);

        /// <summary>
        /// Returns a plain IEnumerator where DOTween returns a YieldInstruction; it still works
        /// with yield return inside a coroutine.
        /// </summary>
        public static IEnumerator WaitForCompletion(this Tween t)
        {
            while (t.IsAlive && !t.isComplete)
            {
                yield return null;
            }
        }
    }
}
