// Stand-in for FMODUnity.RuntimeUtils, Unity-to-FMOD conversions (FMOD for Unity).
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeUtils
    {
        public static FMOD.VECTOR ToFMODVector(this Vector3 vector)
        {
            return new FMOD.VECTOR { x = vector.x, y = vector.y, z = vector.z };
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 position)
        {
            return new FMOD.ATTRIBUTES_3D
            {
                position = position.ToFMODVector(),
                forward = new FMOD.VECTOR { z = 1f },
                up = new FMOD.VECTOR { y = 1f }
            };
        }
    }
}
