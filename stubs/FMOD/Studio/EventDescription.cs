// Stand-in for FMOD.Studio.EventDescription, an event's handle (FMOD for Unity, fmod_studio.cs).
using System.Collections.Generic;

namespace FMOD.Studio
{
    public struct EventDescription
    {
        internal readonly DescriptionData data;

        internal EventDescription(DescriptionData data)
        {
            this.data = data;
        }

        public bool isValid() => data != null;

        public RESULT getPath(out string path)
        {
            path = data?.Path;
            return data != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getInstanceList(out EventInstance[] array)
        {
            if (data == null)
            {
                array = null;
                return RESULT.ERR_INVALID_HANDLE;
            }
            var list = new List<EventInstance>();
            foreach (InstanceData instance in data.Instances)
            {
                list.Add(new EventInstance(instance));
            }
            array = list.ToArray();
            return RESULT.OK;
        }
    }
}
