// Stand-in for UnityEngine.Rendering.VolumeComponent (Unity SRP core, Unity.RenderPipelines.Core.Runtime).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public IEnumerable<VolumeParameter> parameters
        {
            get
            {
                foreach (FieldInfo info in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (info.GetValue(this) is VolumeParameter parameter)
                    {
                        yield return parameter;
                    }
                }
            }
        }

        public void SetAllOverridesTo(bool state)
        {
            foreach (VolumeParameter parameter in parameters)
            {
                parameter.overrideState = state;
            }
        }
    }
}
