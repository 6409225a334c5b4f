// Stand-in for UnityEngine.Coroutine and the scheduler that steps coroutines each frame (Unity engine, UnityEngine.CoreModule).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private enum Wait { None, NextFrame, Seconds, EndOfFrame, Coroutine }
        private enum State { Running, Finished, Stopped }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        private readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private readonly List<Coroutine> waiters = new List<Coroutine>();
        private State state = State.Running;
        private Wait wait;
        private double resumeTime;
        private int resumeFrame;
        private int lastStepFrame = -1;

        private Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_Running.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopAll(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && (routine == null || ReferenceEquals(co.root, routine))) co.Stop();
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_Running) co.state = State.Stopped;
            s_Running.Clear();
        }

        internal static void RunFramePass(bool endOfFrame)
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.state != State.Running || co.lastStepFrame >= frame && !endOfFrame) continue;
                bool ready;
                switch (co.wait)
                {
                    case Wait.NextFrame:
                        ready = !endOfFrame;
                        break;
                    case Wait.Seconds:
                        ready = !endOfFrame && Time.timeDouble + 1e-5 >= co.resumeTime;
                        break;
                    case Wait.EndOfFrame:
                        ready = endOfFrame && frame >= co.resumeFrame;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready) co.Advance();
            }
        }

        internal void Stop()
        {
            if (state != State.Running) return;
            state = State.Stopped;
            s_Running.Remove(this);
        }

        private void Advance()
        {
            wait = Wait.None;
            lastStepFrame = Time.frameCount;
            // A single resume stops after 100000 moves and then waits a frame. Unity keeps
            // stepping a coroutine that never yields, so the frame never ends.
            for (int guard = 0; guard < 100000; guard++)
            {
                if (stack.Count == 0)
                {
                    Finish();
                    return;
                }
                IEnumerator current = stack.Peek();
                bool moved;
                try
                {
                    moved = current.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    Stop();
                    return;
                }
                if (state != State.Running) return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                switch (current.Current)
                {
                    case null:
                        wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds seconds:
                        wait = Wait.Seconds;
                        resumeTime = Time.timeDouble + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        wait = Wait.EndOfFrame;
                        resumeFrame = EngineHost.inStep && !EngineHost.inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                        return;
                    case Coroutine other:
                        if (other.state == State.Finished) continue;
                        wait = Wait.Coroutine;
                        other.waiters.Add(this);
                        return;
                    case CustomYieldInstruction custom:
                        // Asked from the next frame on, as Unity does.
                        stack.Push(custom);
                        wait = Wait.NextFrame;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    // Any other yielded value, such as an AsyncOperation or WaitForFixedUpdate,
                    // resumes next frame here. Unity waits for the operation to finish or for the
                    // fixed step.
                    default:
                        wait = Wait.NextFrame;
                        return;
                }
            }
            wait = Wait.NextFrame;
        }

        private void Finish()
        {
            state = State.Finished;
            s_Running.Remove(this);
            foreach (Coroutine waiter in waiters.ToArray())
            {
                if (waiter.state == State.Running && waiter.wait == Wait.Coroutine) waiter.Advance();
            }
            waiters.Clear();
        }
    }
}
