// Stand-in for Steamworks.Data.Achievement, one achievement's state (Facepunch.Steamworks).
namespace Steamworks.Data
{
    public struct Achievement
    {
        public Achievement(string name)
        {
            Identifier = name;
        }

        public string Identifier { get; }
        public bool State => Identifier != null && SteamUserStats.UnlockedAchievements.Contains(Identifier);

        public bool Trigger(bool apply = true)
        {
            if (Identifier == null) return false;
            // Steam's overlay announces a newly unlocked achievement; here one line on standard output.
            if (SteamUserStats.UnlockedAchievements.Add(Identifier)) UnityEngine.Debug.s_Output.WriteLine("Achievement unlocked: " + Identifier);
            return true;
        }

        public bool Clear()
        {
            return Identifier != null && SteamUserStats.UnlockedAchievements.Remove(Identifier);
        }
    }
}
