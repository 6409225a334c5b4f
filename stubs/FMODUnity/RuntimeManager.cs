// Stand-in for FMODUnity.RuntimeManager, the entry point to the Studio system (FMOD for Unity).
using System.Security.Cryptography;
using System.Text;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem => default;

        /// <summary>
        /// The id is derived from the path's text, and any path is accepted and registered, whereas
        /// FMOD looks the id up in its loaded banks.
        /// </summary>
        public static FMOD.GUID PathToGUID(string path)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path ?? ""));
            var id = new FMOD.GUID
            {
                Data1 = System.BitConverter.ToInt32(hash, 0),
                Data2 = System.BitConverter.ToInt32(hash, 4),
                Data3 = System.BitConverter.ToInt32(hash, 8),
                Data4 = System.BitConverter.ToInt32(hash, 12)
            };
            StudioState.Register(path, id);
            return id;
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            DescriptionData description = eventReference.IsNull ? null : StudioState.Register(eventReference.Path, eventReference.Guid);
            return new EventInstance(StudioState.CreateInstance(description));
        }

        public static void PlayOneShot(EventReference eventReference, Vector3 position = default)
        {
            EventInstance instance = CreateInstance(eventReference);
            instance.set3DAttributes(position.To3DAttributes());
            instance.start();
            instance.release();
        }

        public static Bus GetBus(string path)
        {
            return new Bus(StudioState.GetBus(path));
        }
    }
}
