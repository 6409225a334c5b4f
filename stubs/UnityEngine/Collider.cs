// Stand-in for UnityEngine.Collider (Unity engine, UnityEngine.PhysicsModule).
namespace UnityEngine
{
    public class Collider : Component { }
}
