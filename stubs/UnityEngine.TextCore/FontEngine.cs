// Stand-in for UnityEngine.TextCore.LowLevel, which a script imports without using a member (Unity engine, UnityEngine.TextCoreFontEngineModule).
namespace UnityEngine.TextCore.LowLevel
{
    public static class FontEngine { }
}
