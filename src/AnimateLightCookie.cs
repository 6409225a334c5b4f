/*
 * Scrolls a directional light's URP cookie texture by moving its offset at a constant rate, on top
 * of a fixed starting offset.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class AnimateLightCookie : MonoBehaviour
{
    public Vector2 speed = Vector2.one;
    private Light dirLight;

    [SerializeField] private Vector2 originalOffset = Vector2.zero;

    void Start()
    {
        dirLight = GetComponent<Light>();

        // This only logs an error; the component stays enabled, and Update still runs for any
        // light that has a cookie.
        if (dirLight == null || dirLight.type != LightType.Directional)
        {
            Debug.LogError("AnimateLightCookie must be attached to a directional light with a cookie set.");
        }
    }

    void Update()
    {
        if (dirLight != null && dirLight.cookie != null)
        {
            // The offset grows linearly with Time.time: speed (0.1, 0) at 20 s gives (2, 0) plus
            // originalOffset.
            Vector2 newOffset = new Vector2(Time.time * speed.x, Time.time * speed.y);
            dirLight.GetUniversalAdditionalLightData().lightCookieOffset = newOffset + originalOffset;
        }
    }
}
