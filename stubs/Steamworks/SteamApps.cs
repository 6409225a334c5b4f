// Stand-in for Steamworks.SteamApps, the running app's details (Facepunch.Steamworks).
namespace Steamworks
{
    public static class SteamApps
    {
        public static string GameLanguage => "english";
    }
}
