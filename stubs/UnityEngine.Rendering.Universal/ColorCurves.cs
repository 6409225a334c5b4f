// Stand-in for the URP ColorCurves volume override (Unity URP, Unity.RenderPipelines.Universal.Runtime).
namespace UnityEngine.Rendering.Universal
{
    public sealed class ColorCurves : VolumeComponent
    {
        public TextureCurveParameter hueVsHue = new TextureCurveParameter(new TextureCurve(new Keyframe[0], 0.5f, true, new Vector2(0f, 1f)));
        public TextureCurveParameter hueVsSat = new TextureCurveParameter(new TextureCurve(new Keyframe[0], 0.5f, true, new Vector2(0f, 1f)));
    }
}
