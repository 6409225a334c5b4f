// Stand-in for UnityEngine.Rendering.TextureCurve (Unity SRP core, Unity.RenderPipelines.Core.Runtime).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    [Serializable]
    public class TextureCurve
    {
        private readonly List<Keyframe> keys = new List<Keyframe>();

        /// <summary>
        /// This stub ignores zeroValue, loop and bounds, which Unity's TextureCurve keeps for
        /// evaluating the curve.
        /// </summary>
        public TextureCurve(Keyframe[] keys, float zeroValue, bool loop, in Vector2 bounds)
        {
            this.keys.AddRange(keys);
            this.keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public int length => keys.Count;

        public Keyframe this[int index] => keys[index];

        public int MoveKey(int index, in Keyframe key)
        {
            keys[index] = key;
            keys.Sort((a, b) => a.time.CompareTo(b.time));
            Keyframe moved = key;
            return keys.FindIndex(k => k.time == moved.time && k.value == moved.value);
        }
    }
}
