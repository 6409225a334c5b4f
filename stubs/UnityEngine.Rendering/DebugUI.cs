// Stand-in for UnityEngine.Rendering.DebugUI, present for a `using static` import only (Unity SRP core, Unity.RenderPipelines.Core.Runtime).
namespace UnityEngine.Rendering
{
    public class DebugUI
    {
        public class Table { }
    }
}
