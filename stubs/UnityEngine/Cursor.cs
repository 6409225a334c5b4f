// Stand-in for UnityEngine.Cursor and CursorMode, keeping what is set (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        static Cursor()
        {
            EngineHost.Resetting += () => visible = true;
        }

        public static bool visible { get; set; } = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
