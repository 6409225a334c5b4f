/*
 * Fills a managed array and a NativeArray with a million floats, then times one increment pass
 * over each with a Stopwatch and logs both results in milliseconds. The fill loops run before
 * timing starts, so only the increment passes are measured.
 */
using System.Diagnostics;
using Unity.Collections;
using UnityEngine;

public class PerformanceTest : MonoBehaviour
{
    void Start()
    {
        int count = 1000000;

        // 1. Regular array
        float[] regularArray = new float[count];
        for (int i = 0; i < count; i++)
        {
            regularArray[i] = i;
        }

        // 2. NativeArray
        NativeArray<float> nativeArray = new NativeArray<float>(count, Allocator.Persistent);
        for (int i = 0; i < count; i++)
        {
            nativeArray[i] = i;

        }

        // Measure time for first method (regular array)
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        for (int i = 0; i < count; i++)
        {
            regularArray[i] = regularArray[i] + 1.0f; // Simple math
        }

        stopwatch.Stop();
        string regularTime = stopwatch.Elapsed.TotalMilliseconds.ToString();
        UnityEngine.Debug.Log("Regular array time: " + regularTime + " ms");

        // Measure time for second method (NativeArray)
        stopwatch.Reset();
        stopwatch.Start();

        for (int i = 0; i < count; i++)
        {
            nativeArray[i] = nativeArray[i] + 1.0f; // Simple math
        }

        stopwatch.Stop();
        string nativeTime = stopwatch.Elapsed.TotalMilliseconds.ToString();
        UnityEngine.Debug.Log("NativeArray time: " + nativeTime + " ms");

        // Clean up NativeArray
        nativeArray.Dispose();
    }
}
