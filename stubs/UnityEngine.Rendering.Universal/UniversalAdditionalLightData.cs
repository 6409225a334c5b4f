// Stand-in for URP's UniversalAdditionalLightData and the Light extension that fetches it (Unity URP, Unity.RenderPipelines.Universal.Runtime).
namespace UnityEngine.Rendering.Universal
{
    public sealed class UniversalAdditionalLightData : MonoBehaviour
    {
        public Vector2 lightCookieOffset { get; set; } = Vector2.zero;
    }

    public static class LightExtensions
    {
        public static UniversalAdditionalLightData GetUniversalAdditionalLightData(this Light light)
        {
            UniversalAdditionalLightData data = light.gameObject.GetComponent<UniversalAdditionalLightData>();
            if (data == null)
            {
                data = light.gameObject.AddComponent<UniversalAdditionalLightData>();
            }
            return data;
        }
    }
}
