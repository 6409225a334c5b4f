// Stand-in for FMOD.Studio.Bus, a mixer bus handle (FMOD for Unity, fmod_studio.cs).
namespace FMOD.Studio
{
    public struct Bus
    {
        internal readonly BusData data;

        internal Bus(BusData data)
        {
            this.data = data;
        }

        public bool isValid() => data != null && data.Valid;

        public RESULT setVolume(float volume)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = isValid() ? data.Volume : 0f;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }
}
