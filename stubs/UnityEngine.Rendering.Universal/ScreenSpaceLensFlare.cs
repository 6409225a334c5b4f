// Stand-in for the URP ScreenSpaceLensFlare volume override (Unity URP, Unity.RenderPipelines.Universal.Runtime).
namespace UnityEngine.Rendering.Universal
{
    public sealed class ScreenSpaceLensFlare : VolumeComponent
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
    }
}
