// Stand-in for UnityEngine's yield instructions: YieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitUntil, WaitWhile, WaitForEndOfFrame, CustomYieldInstruction (Unity engine, UnityEngine.CoreModule).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float waitTime;
        private double waitUntil = -1;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                // The deadline is measured on Time.unscaledTimeDouble with a 1e-5 second
                // tolerance; Unity's WaitForSecondsRealtime reads the real-time-since-startup
                // clock instead.
                if (waitUntil < 0) waitUntil = Time.unscaledTimeDouble + waitTime;
                bool waiting = Time.unscaledTimeDouble + 1e-5 < waitUntil;
                if (!waiting) waitUntil = -1;
                return waiting;
            }
        }

        public override void Reset() => waitUntil = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting => predicate();
    }
}
