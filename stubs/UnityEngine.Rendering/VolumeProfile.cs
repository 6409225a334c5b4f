// Stand-in for UnityEngine.Rendering.VolumeProfile (Unity SRP core, Unity.RenderPipelines.Core.Runtime).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (Has(typeof(T)))
            {
                throw new InvalidOperationException("Component already exists in the volume");
            }
            T component = CreateInstance<T>();
            component.name = typeof(T).Name;
            component.SetAllOverridesTo(overrides);
            components.Add(component);
            return component;
        }

        public bool Has(Type type) => components.Exists(c => c.GetType() == type);

        public bool TryGet<T>(out T component) where T : VolumeComponent => TryGet(typeof(T), out component);

        public bool TryGet<T>(Type type, out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent candidate in components)
            {
                if (candidate.GetType() == type)
                {
                    component = (T)candidate;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }
}
