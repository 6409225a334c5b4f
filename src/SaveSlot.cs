/// <summary>
/// Save slot numbers. The game loads slot 0 on start.
/// </summary>
public static class SaveSlot
{
    public const int AUTO = 0;
}
