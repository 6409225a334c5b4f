// Stand-in for Steamworks.SteamId, a Steam account id (Facepunch.Steamworks).
namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;

        public override string ToString() => Value.ToString();
    }
}
