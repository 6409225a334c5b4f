/*
 * Drives two global shader clocks, _AnimationTime01 and _AnimationTime02, whose rates vary over
 * time, and also publishes _UnscaledTime each frame. Each clock samples its curve at a wrapped
 * phase, maps the result into its speed range, and adds that speed frame by frame.
 */
using UnityEngine;

public class AnimationTimer : MonoBehaviour
{
    private float animationTime01 = 0f;
    private float animationTime02 = 0f;
    
    private float varianceTime01 = 0f;
    private float varianceTime02 = 0f;
    
    public float offset01;
    public float varianceSpeed01;
    public Vector2 speedRange01;
    public AnimationCurve speedVarianceCurve01;
    
    public float offset02;
    public float varianceSpeed02;
    public Vector2 speedRange02;
    public AnimationCurve speedVarianceCurve02;
    
    [SerializeField] private bool useUnscaledTime;

    void Update()
    {
        // Chooses whether the two clocks pause with Time.timeScale. _UnscaledTime below comes from
        // unscaled time either way.
        float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        CalculateTime01(deltaTime);
        CalculateTime02(deltaTime);
        
        Shader.SetGlobalFloat("_UnscaledTime", Time.unscaledTime);
    }

    /// <summary>
    /// Adding speed times frame time keeps the clock continuous when the speed changes. With
    /// speedRange01 (1, 3) and a curve value of 0.5, the speed is 2, so a 0.016 s frame adds 0.032.
    /// </summary>
    private void CalculateTime01(float deltaTime)
    {
        // offset01 is a fixed phase offset, added where the curve is sampled.
        varianceTime01 += deltaTime * varianceSpeed01;
        float speed = Mathf.Lerp(speedRange01.x, speedRange01.y, speedVarianceCurve01.Evaluate((varianceTime01 + offset01) % 1));
        
        animationTime01 += deltaTime * speed;
        Shader.SetGlobalFloat("_AnimationTime01", animationTime01);
    }
    
    /// <summary>
    /// Runs independently of clock 01, with its own phase, offset, curve, range and shader
    /// property.
    /// </summary>
    private void CalculateTime02(float deltaTime)
    {
        varianceTime02 += deltaTime * varianceSpeed02;
        float speed = Mathf.Lerp(speedRange02.x, speedRange02.y, speedVarianceCurve02.Evaluate((varianceTime02 + offset02) % 1));
        
        animationTime02 += deltaTime * speed;
        Shader.SetGlobalFloat("_AnimationTime02", animationTime02);
    }
}
