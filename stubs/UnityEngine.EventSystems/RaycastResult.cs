// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity UI, com.unity.ugui).
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
