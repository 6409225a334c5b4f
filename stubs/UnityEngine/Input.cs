// Stand-in for the legacy UnityEngine.Input, fed by the host per frame (Unity engine, UnityEngine.InputLegacyModule).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> downFrames = new Dictionary<KeyCode, int>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        static Input()
        {
            EngineHost.Resetting += Clear;
        }

        public static void SimulateKeyDown(KeyCode key) => downFrames[key] = Time.frameCount + 1;

        public static void SimulateKeyHeld(KeyCode key, bool isHeld)
        {
            if (isHeld)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        public static bool GetKeyDown(KeyCode key) => downFrames.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetKey(KeyCode key) => held.Contains(key) || GetKeyDown(key);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static bool anyKeyDown
        {
            get
            {
                int frame = Time.frameCount;
                foreach (int f in downFrames.Values)
                {
                    if (f == frame)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static Vector3 mousePosition => Vector3.zero;

        private static void Clear()
        {
            downFrames.Clear();
            held.Clear();
        }
    }
}
