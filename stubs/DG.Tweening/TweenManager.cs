// Stand-in for DOTween's tween manager, which advances every tween once a frame (DOTween).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        /// <summary>
        /// Seeded with 1 and reseeded on reset, so draws from it repeat the same sequence each run;
        /// DOTween draws shake randomness from UnityEngine.Random.
        /// </summary>
        internal static System.Random Random { get; private set; } = new System.Random(1);

        internal static void Add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.Ticked += Update;
                EngineHost.Resetting += Clear;
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static int Kill(object targetOrId, bool complete)
        {
            int killed = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && (ReferenceEquals(tween, targetOrId) || ReferenceEquals(tween.target, targetOrId)))
                {
                    tween.DoKill(complete);
                    killed++;
                }
            }
            return killed;
        }

        private static void Update()
        {
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                if (tween.HasDestroyedTarget())
                {
                    tween.DoKill(false);
                    continue;
                }
                float dt = tween.isIndependentUpdate ? unscaled : scaled;
                if (dt <= 0f)
                {
                    continue;
                }
                try
                {
                    tween.Tick(dt);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed because it threw: " + e.Message);
                    tween.DoKill(false);
                }
            }
        }

        private static void Clear()
        {
            foreach (Tween tween in tweens)
            {
                tween.active = false;
            }
            tweens.Clear();
            Random = new System.Random(1);
        }
    }
}
