/// <summary>
/// Names the two play modes, Campaign and Endless, as a serializable enum.
/// </summary>
[System.Serializable]
public enum GameMode
{
    Campaign,
    Endless
}
