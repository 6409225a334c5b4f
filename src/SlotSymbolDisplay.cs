/*
 * Shows one slot symbol's sprite on a sprite renderer and keeps a reference to that symbol.
 */
using UnityEngine;

public class SlotSymbolDisplay : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer spriteRendererFrame;
    public SlotSymbol slotSymbol;
    public void Setup(SlotSymbol _slotSymbol)
    {
        slotSymbol = _slotSymbol;
        // These checks only log an error and do not return, so the sprite assignment below still
        // runs.
        if (!spriteRenderer)
        {
            Debug.LogError("SpriteRenderer == null");
        }
        if (!_slotSymbol)
        {
            Debug.LogError("_slotSymbol == null");
        }
        if (!_slotSymbol.Sprite)
        {
            Debug.LogError("_slotSymbol.Sprite == null");
        }
        
        spriteRenderer.sprite = _slotSymbol.Sprite;
    }
}
