// Stand-in for UnityEngine.Light (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Rectangle = 3, Disc = 4 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Texture cookie { get; set; }
    }
}
