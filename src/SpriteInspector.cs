/*
 * Applies two inspector toggles to the required SpriteRenderer whenever Unity validates this
 * component's values, switching shadow casting fully on or off and setting whether shadows are
 * received; the renderer is fetched on the first validation, cached, and left untouched if none is
 * found.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteInspector : MonoBehaviour
{
    // References
    [SerializeField, Tooltip("Enable or disable shadow casting for the SpriteRenderer")]
    private bool enableShadowCasting = false;
    [SerializeField, Tooltip("Enable or disable shadow receiving for the SpriteRenderer")]
    private bool enableShadowReceiving = false;
    private SpriteRenderer spriteRenderer;

    private void OnValidate()
    {
        if(!spriteRenderer)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if(spriteRenderer)
        {
            spriteRenderer.shadowCastingMode = enableShadowCasting ? ShadowCastingMode.On : ShadowCastingMode.Off;
            spriteRenderer.receiveShadows = enableShadowReceiving;
        }
    }
}
