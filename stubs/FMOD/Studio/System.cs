// Stand-in for FMOD.Studio.System, the Studio system handle (FMOD for Unity, fmod_studio.cs).
namespace FMOD.Studio
{
    public struct System
    {
        /// <summary>
        /// Finds only events whose path was already hashed here, not every event in FMOD's loaded
        /// banks.
        /// </summary>
        public RESULT getEventByID(GUID id, out EventDescription description)
        {
            if (!id.IsNull && StudioState.Descriptions.TryGetValue(id, out DescriptionData data))
            {
                description = new EventDescription(data);
                return RESULT.OK;
            }
            description = default;
            return RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            StudioState.Parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            StudioState.Parameters[name] = value;
            return RESULT.OK;
        }
    }
}
