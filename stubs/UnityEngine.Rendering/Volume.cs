// Stand-in for UnityEngine.Rendering.Volume (Unity SRP core, Unity.RenderPipelines.Core.Runtime).
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        private VolumeProfile instanceProfile;

        public float weight = 1f;
        public VolumeProfile sharedProfile;

        public VolumeProfile profile
        {
            get
            {
                if (instanceProfile == null)
                {
                    // This stub returns sharedProfile itself, where Unity clones it into a new
                    // instance.
                    instanceProfile = sharedProfile != null ? sharedProfile : ScriptableObject.CreateInstance<VolumeProfile>();
                }
                return instanceProfile;
            }
            set => instanceProfile = value;
        }
    }
}
