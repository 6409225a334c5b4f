// Stand-in for Steamworks.SteamUserStats, stats and achievements kept in memory (Facepunch.Steamworks).
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        internal static readonly HashSet<string> UnlockedAchievements = new HashSet<string>();
        // The process's standard output, which the game's console does not take over.
        internal static readonly System.IO.TextWriter Overlay = new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true };

        static SteamUserStats()
        {
            EngineHost.Resetting += UnlockedAchievements.Clear;
        }

        public static bool ResetAll(bool includeAchievements)
        {
            if (includeAchievements) UnlockedAchievements.Clear();
            return true;
        }

        public static bool StoreStats() => true;
    }
}
