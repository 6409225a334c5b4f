// Stand-in for UnityEngine.SpriteRenderer (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }
}
