// Stand-in for Steamworks.SteamUserStats, stats and achievements kept in memory (Facepunch.Steamworks).
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        internal static readonly HashSet<string> UnlockedAchievements = new HashSet<string>();

        static SteamUserStats()
        {
            EngineHost.Resetting += UnlockedAchievements.Clear;
        }

        public static bool ResetAll(bool includeAchievements)
        {
            if (includeAchievements) UnlockedAchievements.Clear();
            return true;
        }

        /// <summary>
        /// Sends nothing, while Facepunch's version uploads the stats to Steam.
        /// </summary>
        public static bool StoreStats() => true;
    }
}
