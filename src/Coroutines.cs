/*
 * Lets static code start and stop coroutines on one shared MonoBehaviour, which Initialize must
 * supply before StartCoroutine is used.
 */
using System.Collections;
using UnityEngine;

public static class Coroutines
{
    private static MonoBehaviour s_CoroutineRunner;

    public static bool IsInitialized => s_CoroutineRunner != null;

    /// <summary>
    /// Only the first runner is kept; later calls are ignored until that runner is destroyed, since
    /// Unity's null check then reports it as missing.
    /// </summary>
    public static void Initialize(MonoBehaviour runner)
    {
        if (!IsInitialized)
        {
            s_CoroutineRunner = runner;
        }
    }

    public static Coroutine StartCoroutine(IEnumerator coroutine)
    {
        if (s_CoroutineRunner == null)
        {
            throw new System.InvalidOperationException("CoroutineRunner is not initialized.");
        }
        return s_CoroutineRunner.StartCoroutine(coroutine);
    }

    public static void StopCoroutine(Coroutine coroutine)
    {
        if (s_CoroutineRunner != null )
        {
            s_CoroutineRunner.StopCoroutine(coroutine);
        }
    }

    /// <summary>
    /// Also clears the caller's handle, so a later call with the same variable does nothing.
    /// </summary>
    public static void StopCoroutine(ref Coroutine coroutine)
    {
        if (s_CoroutineRunner != null && coroutine != null)
        {
            s_CoroutineRunner.StopCoroutine(coroutine);
            coroutine = null;
        }
    }
}
