using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: the scene's up and forward directions, random picks from
/// min/max vectors, and list extensions.
/// </summary>
public static class UtilityBasic
{
    public static Vector3 RotatedUp => Vector3.up;
    public static Vector3 RotatedForward => Vector3.forward;

    /// <summary>
    /// A float between x and y, both included.
    /// </summary>
    public static float GetRandomFromVector2Range(this Vector2 range)
    {
        return Random.Range(range.x, range.y);
    }

    /// <summary>
    /// A whole number between x and y, both included.
    /// </summary>
    public static int GetRandomFromVector2Range(this Vector2Int range)
    {
        return Random.Range(range.x, range.y + 1);
    }

    public static float ExpectedValueFromRange(Vector2Int range)
    {
        return (range.x + range.y) / 2f;
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates) with Unity's Random.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    /// <summary>
    /// The element at index, or the default value when the index is outside the array.
    /// </summary>
    public static T SafeGet<T>(this T[] array, int index)
    {
        return index >= 0 && index < array.Length ? array[index] : default;
    }
}
