// Stand-in for FMOD's core value types: RESULT, GUID, VECTOR, ATTRIBUTES_3D (FMOD for Unity, fmod.cs).
using System;

namespace FMOD
{
    /// <summary>
    /// Only three of FMOD's result codes exist in this stub.
    /// </summary>
    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_INVALID_HANDLE
    }

    [Serializable]
    public struct GUID
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;
    }

    [Serializable]
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    [Serializable]
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }
}
