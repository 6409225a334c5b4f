// Stand-in for UnityEngine.Animator and RuntimeAnimatorController (Unity engine, UnityEngine.AnimationModule).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>
        /// Any name is accepted; Unity warns about parameters the controller lacks.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
    }
}
