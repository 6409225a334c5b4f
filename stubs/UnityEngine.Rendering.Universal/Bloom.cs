// Stand-in for the URP Bloom volume override (Unity URP, Unity.RenderPipelines.Universal.Runtime).
using System;

namespace UnityEngine.Rendering.Universal
{
    public enum BloomDownscaleMode { Half = 0, Quarter = 1 }

    [Serializable]
    public sealed class DownscaleParameter : VolumeParameter<BloomDownscaleMode>
    {
        public DownscaleParameter(BloomDownscaleMode value, bool overrideState = false) : base(value, overrideState) { }
    }

    /// <summary>
    /// Only intensity and downscale of Unity's Bloom settings exist in this stub.
    /// </summary>
    public sealed class Bloom : VolumeComponent
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
        public DownscaleParameter downscale = new DownscaleParameter(BloomDownscaleMode.Half);
    }
}
