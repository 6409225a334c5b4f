// Stand-in for UnityEngine.AnimationCurve and Keyframe, Hermite-interpolated (Unity engine, UnityEngine.CoreModule).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds no inWeight, outWeight or weightedMode, unlike Unity's Keyframe, so Evaluate treats
    /// every segment as unweighted Hermite.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => m_Curve.ToArray();
            set
            {
                m_Curve = new List<Keyframe>(value ?? Array.Empty<Keyframe>());
                SortKeys();
            }
        }

        public int length => m_Curve.Count;

        public Keyframe this[int index] => m_Curve[index];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Curve.Count && m_Curve[index].time < key.time)
            {
                index++;
            }
            if (index < m_Curve.Count && m_Curve[index].time == key.time)
            {
                return -1;
            }
            m_Curve.Insert(index, key);
            return index;
        }

        public float Evaluate(float time)
        {
            int count = m_Curve.Count;
            if (count == 0)
            {
                return 0f;
            }
            // Times before the first key or after the last always give the end values; Unity's
            // curve also has preWrapMode and postWrapMode, which can loop or ping-pong.
            if (time <= m_Curve[0].time || count == 1)
            {
                return m_Curve[0].value;
            }
            if (time >= m_Curve[count - 1].time)
            {
                return m_Curve[count - 1].value;
            }
            int i = 1;
            while (m_Curve[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_Curve[i - 1];
            Keyframe k1 = m_Curve[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        private void SortKeys()
        {
            m_Curve = m_Curve.OrderBy(k => k.time).ToList();
        }
    }
}
