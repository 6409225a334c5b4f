using UnityEngine;

/// <summary>
/// The scene's weather object, found through Main.
/// </summary>
public class WeatherManager : MonoBehaviour
{
}
