using UnityEngine;

public class ShaderVariableUpdater : MonoBehaviour
{
    [SerializeField]
    private Texture2D simpleNoise;
    [SerializeField]
    private Light directionlLightMain;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        Shader.SetGlobalTexture("_SimpleNoise", simpleNoise);
    }

    // Update is called once per frame
    void Update()
    {
        Shader.SetGlobalFloat("_GameTime", Time.time);
        // Updated every frame so shaders follow the light as it rotates; directionlLightMain must
        // be assigned.
        Shader.SetGlobalVector("_LightDirection", directionlLightMain.transform.forward);
    }
}
