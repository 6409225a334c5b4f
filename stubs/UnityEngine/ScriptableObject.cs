// Stand-in for UnityEngine.ScriptableObject (Unity engine, UnityEngine.CoreModule).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.Created();
            return instance;
        }

        internal void Created()
        {
            EngineHost.Send(this, EngineHost.Message.Awake);
            EngineHost.Send(this, EngineHost.Message.OnEnable);
        }
    }
}
