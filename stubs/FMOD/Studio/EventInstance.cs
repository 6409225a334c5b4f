// Stand-in for FMOD.Studio.EventInstance, PLAYBACK_STATE and STOP_MODE (FMOD for Unity, fmod_studio.cs).
namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public struct EventInstance
    {
        internal readonly InstanceData data;

        internal EventInstance(InstanceData data)
        {
            this.data = data;
        }

        public bool isValid() => data != null && !data.Released;

        public RESULT getDescription(out EventDescription description)
        {
            description = isValid() ? new EventDescription(data.Description) : default;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.State = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored and the state turns to STOPPED at once, where FMOD with ALLOWFADEOUT
        /// passes through STOPPING while the event fades.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.State = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>
        /// The handle turns invalid at once here, whereas FMOD keeps a released instance alive
        /// until it has stopped.
        /// </summary>
        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.Released = true;
            data.Description?.Instances.Remove(data);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? data.State : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.Paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = isValid() && data.Paused;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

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

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.Parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.Parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            data.Attributes = attributes;
            return RESULT.OK;
        }
    }
}
