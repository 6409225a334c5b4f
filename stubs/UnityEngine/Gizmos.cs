// Stand-in for UnityEngine.Gizmos; drawing does nothing (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
