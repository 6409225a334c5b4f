// Stand-in for UnityEngine.Canvas (Unity engine, UnityEngine.UIModule).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
