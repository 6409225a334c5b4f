// Stand-in for Unity.Cinemachine.CinemachineBasicMultiChannelPerlin, a camera noise component (Cinemachine).
namespace Unity.Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : UnityEngine.MonoBehaviour
    {
        public float AmplitudeGain = 1f;
        public float FrequencyGain = 1f;
    }
}
