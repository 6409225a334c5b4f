// Stand-in for UnityEngine.Shader and its global properties (Unity engine, UnityEngine.CoreModule).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        static Shader()
        {
            EngineHost.Resetting += () => globals.Clear();
        }

        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[name] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[name] = value;

        public static float GetGlobalFloat(string name) => Get<float>(name);
        public static Vector4 GetGlobalVector(string name) => Get<Vector4>(name);
        public static Texture GetGlobalTexture(string name) => Get<Texture>(name);

        private static T Get<T>(string name) => globals.TryGetValue(name, out object value) && value is T typed ? typed : default;
    }
}
