using System.Diagnostics;
using Unity.Collections;
using UnityEngine;

public class PerformanceTest : MonoBehaviour
{
    void Start()
    {
        // One million elements, so the timing is measurable.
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
        // Skips the hours and minutes of the hh:mm:ss.fffffff TimeSpan text, and the dot inserted
        // after the seconds digits gives a value like 00.0012345 labelled ms.
        string regularTime = stopwatch.Elapsed.ToString().Substring(10);
        regularTime = regularTime.Insert(2, ".");
        UnityEngine.Debug.Log("Regular array time: " + regularTime + " ms");

        // Measure time for second method (NativeArray)
        stopwatch.Reset();
        stopwatch.Start();

        for (int i = 0; i < count; i++)
        {
            nativeArray[i] = nativeArray[i] + 1.0f; // Simple math
        }

        stopwatch.Stop();
        string nativeTime = stopwatch.Elapsed.ToString().Substring(10);
        nativeTime = nativeTime.Insert(2, ".");
        UnityEngine.Debug.Log("NativeArray time: " + nativeTime + " ms");

        // Clean up NativeArray
        nativeArray.Dispose();
    }
}
