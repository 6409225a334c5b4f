// Stand-in for FMODUnity.EventReference, an event named by its path (FMOD for Unity).
using System;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public string Path;

        public FMOD.GUID Guid => IsNull ? default : RuntimeManager.PathToGUID(Path);
        public bool IsNull => string.IsNullOrEmpty(Path);
    }
}
