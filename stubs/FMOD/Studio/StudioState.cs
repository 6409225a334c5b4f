// Stand-in for the FMOD Studio runtime's state behind its handles (FMOD for Unity, fmod_studio.cs).
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    internal sealed class DescriptionData
    {
        public string Path;
        public GUID Id;
        public readonly List<InstanceData> Instances = new List<InstanceData>();
    }

    internal sealed class InstanceData
    {
        public DescriptionData Description;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public bool Paused;
        public bool Released;
        public float Volume = 1f;
        public ATTRIBUTES_3D Attributes;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
    }

    internal sealed class BusData
    {
        public string Path;
        public float Volume = 1f;
        public bool Valid = true;
    }

    internal static class StudioState
    {
        public static readonly Dictionary<GUID, DescriptionData> Descriptions = new Dictionary<GUID, DescriptionData>();
        public static readonly Dictionary<string, BusData> Buses = new Dictionary<string, BusData>();
        public static readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();

        static StudioState()
        {
            EngineHost.Resetting += Clear;
        }

        public static DescriptionData Register(string path, GUID id)
        {
            if (!Descriptions.TryGetValue(id, out DescriptionData description))
            {
                description = new DescriptionData { Path = path, Id = id };
                Descriptions[id] = description;
            }
            return description;
        }

        public static InstanceData CreateInstance(DescriptionData description)
        {
            var instance = new InstanceData { Description = description };
            description?.Instances.Add(instance);
            return instance;
        }

        public static BusData GetBus(string path)
        {
            if (!Buses.TryGetValue(path, out BusData bus))
            {
                bus = new BusData { Path = path };
                Buses[path] = bus;
            }
            return bus;
        }

        private static void Clear()
        {
            foreach (DescriptionData description in Descriptions.Values)
            {
                foreach (InstanceData instance in description.Instances)
                {
                    instance.Released = true;
                    instance.State = PLAYBACK_STATE.STOPPED;
                }
            }
            foreach (BusData bus in Buses.Values)
            {
                bus.Valid = false;
            }
            Descriptions.Clear();
            Buses.Clear();
            Parameters.Clear();
        }
    }
}
