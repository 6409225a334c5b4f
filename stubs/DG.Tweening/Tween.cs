// Stand-in for DG.Tweening.Tween, the base of tweeners and sequences (DOTween).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float easeOvershoot = 1.70158f;
        internal AnimationCurve easeCurve;
        internal bool isRelative;
        internal bool isIndependentUpdate;
        internal Sequence sequenceParent;

        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool startupDone;
        internal bool isComplete;
        internal double elapsedDelay;
        internal bool delayComplete;
        internal double position;
        private int renderedLoop;

        internal bool IsAlive => active && (sequenceParent == null || sequenceParent.IsAlive);

        internal float FullDuration =>
            duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops;

        internal abstract void Startup();

        internal abstract void Render(int loopIndex, float loopTime, bool raise);

        internal virtual void BeginLoop(int loopIndex)
        {
        }

        internal virtual bool HasDestroyedTarget() =>
            target is UnityEngine.Object o && o == null;

        internal virtual void KillNested()
        {
        }

        internal void Tick(float dt)
        {
            if (!isPlaying || isComplete)
            {
                return;
            }
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                double rest = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
                GoTo(position + rest, true);
            }
            else
            {
                GoTo(position + dt, true);
            }
            if (isComplete && active)
            {
                DoKill(false);
            }
        }

        internal void GoTo(double to, bool raise)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
                if (raise)
                {
                    Raise(onStart);
                    if (!active)
                    {
                        return;
                    }
                }
            }
            double full = FullDuration;
            if (to > full)
            {
                to = full;
            }
            if (to < 0f)
            {
                to = 0f;
            }
            bool atEnd = to >= full;
            int loopIndex;
            float loopTime;
            if (duration <= 0f)
            {
                loopIndex = Math.Max(loops, 1) - 1;
                loopTime = 0f;
            }
            else if (atEnd)
            {
                loopIndex = loops - 1;
                loopTime = duration;
            }
            else if (float.IsPositiveInfinity(duration))
            {
                loopIndex = 0;
                loopTime = (float)to;
            }
            else
            {
                loopIndex = (int)(to / duration);
                loopTime = (float)(to - loopIndex * (double)duration);
            }
            position = to;
            if (loopIndex > renderedLoop)
            {
                Render(renderedLoop, duration, raise);
                if (!active)
                {
                    return;
                }
                renderedLoop = loopIndex;
                BeginLoop(loopIndex);
            }
            else if (loopIndex < renderedLoop)
            {
                renderedLoop = loopIndex;
                BeginLoop(loopIndex);
            }
            Render(loopIndex, loopTime, raise);
            if (!raise || !active)
            {
                if (atEnd)
                {
                    isComplete = true;
                }
                return;
            }
            Raise(onUpdate);
            if (atEnd && !isComplete && active)
            {
                isComplete = true;
                Raise(onComplete);
            }
        }

        internal void Rewind()
        {
            if (!startupDone)
            {
                return;
            }
            if (renderedLoop != 0)
            {
                renderedLoop = 0;
                BeginLoop(0);
            }
            Render(0, 0f, false);
            position = 0f;
            isComplete = false;
        }

        internal void DoKill(bool complete)
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            if (complete && !isComplete)
            {
                float end = loops < 0 ? duration : FullDuration;
                if (loops < 0)
                {
                    loops = 1;
                }
                GoTo(end, true);
                isComplete = true;
                if (!active)
                {
                    return;
                }
            }
            active = false;
            TweenManager.Remove(this);
            KillNested();
            Raise(onKill);
        }

        internal float Percentage(bool includeLoops)
        {
            if (isComplete)
            {
                return 1f;
            }
            if (duration <= 0f)
            {
                return 0f;
            }
            if (includeLoops && loops > 0)
            {
                return (float)(position / FullDuration);
            }
            double loopTime = position - (int)(position / duration) * (double)duration;
            return (float)(loopTime / duration);
        }

        internal float EasedLoopFraction(int loopIndex, float loopTime)
        {
            float phase = loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? duration - loopTime : loopTime;
            float t = duration > 0f ? phase / duration : 1f;
            return EaseFunctions.Evaluate(easeType, easeCurve, t, easeOvershoot);
        }

        internal static void Raise(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
