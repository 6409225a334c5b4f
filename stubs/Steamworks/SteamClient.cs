// Stand-in for Steamworks.SteamClient, the Steam client connection (Facepunch.Steamworks).
using UnityEngine;

namespace Steamworks
{
    public static class SteamClient
    {
        static SteamClient()
        {
            EngineHost.Resetting += () => IsValid = false;
        }

        public static bool IsValid { get; private set; }
        public static SteamId SteamId => IsValid ? new SteamId { Value = 76561197960265728UL } : default;
        public static string Name => IsValid ? "Player" : null;

        /// <summary>
        /// This always succeeds, while Facepunch's Init throws when Steam cannot be reached.
        /// </summary>
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            IsValid = true;
        }

        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
            IsValid = false;
        }
    }
}
