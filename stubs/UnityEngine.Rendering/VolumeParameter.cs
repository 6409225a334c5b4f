// Stand-in for UnityEngine.Rendering's volume parameter types (Unity SRP core, Unity.RenderPipelines.Core.Runtime).
using System;

namespace UnityEngine.Rendering
{
    public abstract class VolumeParameter
    {
        public virtual bool overrideState { get; set; }
    }

    [Serializable]
    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;

        public VolumeParameter() : this(default, false) { }

        protected VolumeParameter(T value, bool overrideState)
        {
            m_Value = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }

    [Serializable]
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    [Serializable]
    public class MinFloatParameter : FloatParameter
    {
        public float min;

        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
        }

        public override float value
        {
            get => m_Value;
            set => m_Value = Math.Max(value, min);
        }
    }

    [Serializable]
    public class TextureCurveParameter : VolumeParameter<TextureCurve>
    {
        public TextureCurveParameter(TextureCurve value, bool overrideState = false) : base(value, overrideState) { }
    }
}
