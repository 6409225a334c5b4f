using UnityEngine;

/// <summary>
/// Provides a short description of the implementing value
/// </summary>
public interface IDescription
{
    /// <summary>
    /// Implementations return a short line that describes the implementing value.
    /// </summary>
    public string GetDescription();
}
