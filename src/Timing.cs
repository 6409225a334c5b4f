using System.Collections;
using UnityEngine;
using System;

public static class Timing
{
    /// <summary>
    /// Invokes a method after a specified delay.
    /// </summary>
    /// <param name="method">The method to invoke. Cannot be null.</param>
    /// <param name="delay">The delay in seconds before invoking the method.</param>
    /// <exception cref="ArgumentNullException">Thrown if the method is null.</exception>
    public static void InvokeDelayed(Action method, float delay)
    {
        if (method == null)
            throw new ArgumentNullException(nameof(method));

        // The delay uses real time, so it still runs out while time scale is zero.
        DelayedInvokerComponent.Instance.StartCoroutine(InvokeMethodDelayed(method, delay));
    }

    /// <summary>
    /// Invokes a method in the next frame.
    /// </summary>
    /// <param name="method">The method to invoke. Cannot be null.</param>
    /// <exception cref="ArgumentNullException">Thrown if the method is null.</exception>
    public static void InvokeNextFrame(Action method)
    {
        if (method == null)
            throw new ArgumentNullException(nameof(method));

        DelayedInvokerComponent.Instance.StartCoroutine(InvokeMethodNextFrame(method));
    }

    /// <summary>
    /// Invokes a method at the end of the current frame, after rendering but before the next frame starts.
    /// </summary>
    /// <param name="method">The method to invoke. Cannot be null.</param>
    /// <exception cref="ArgumentNullException">Thrown if the method is null.</exception>
    public static void InvokeAtEndOfFrame(Action method)
    {
        if (method == null)
            throw new ArgumentNullException(nameof(method));

        DelayedInvokerComponent.Instance.StartCoroutine(InvokeMethodEndOfFrame(method));
    }

    /// <summary>
    /// Invokes a method after a specified number of frames.
    /// </summary>
    /// <param name="method">The method to invoke. Cannot be null.</param>
    /// <param name="frames">The number of frames to wait before invoking.</param>
    /// <exception cref="ArgumentNullException">Thrown if the method is null.</exception>
    /// <exception cref="ArgumentOutOfRangeException">Thrown if frames is negative.</exception>
    public static void InvokeInFrames(Action method, int frames)
    {
        if (method == null)
            throw new ArgumentNullException(nameof(method));

        if (frames < 0)
            throw new ArgumentOutOfRangeException(nameof(frames), "Frames must be non-negative.");

        // With zero frames the method runs at once, in the same call, with no coroutine at all.
        if (frames == 0)
        {
            method?.Invoke();
            return;
        }

        DelayedInvokerComponent.Instance.StartCoroutine(InvokeMethodInFrames(method, frames));
    }

    private static IEnumerator InvokeMethodDelayed(Action method, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        method?.Invoke();
    }

    private static IEnumerator InvokeMethodNextFrame(Action method)
    {
        yield return null;
        method?.Invoke();
    }

    private static IEnumerator InvokeMethodEndOfFrame(Action method)
    {
        yield return new WaitForEndOfFrame();
        method?.Invoke();
    }

    private static IEnumerator InvokeMethodInFrames(Action method, int frames)
    {
        // Each yield null waits one frame, so frames = 3 runs the method on the third frame after
        // the call.
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        method?.Invoke();
    }

    /// <summary>
    /// Singleton MonoBehaviour for handling coroutines.
    /// </summary>
    private class DelayedInvokerComponent : MonoBehaviour
    {
        private static DelayedInvokerComponent _instance;
        public static DelayedInvokerComponent Instance
        {
            get
            {
                if (_instance == null)
                {
                    var invokerGo = new GameObject("DelayedInvoker");
                    _instance = invokerGo.AddComponent<DelayedInvokerComponent>();
                    DontDestroyOnLoad(invokerGo);
                }
                return _instance;
            }
        }
    }
}
