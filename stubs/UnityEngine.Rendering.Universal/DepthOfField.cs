// Stand-in for the URP DepthOfField volume override (Unity URP, Unity.RenderPipelines.Universal.Runtime).
namespace UnityEngine.Rendering.Universal
{
    public sealed class DepthOfField : VolumeComponent
    {
        public MinFloatParameter gaussianStart = new MinFloatParameter(10f, 0f);
    }
}
