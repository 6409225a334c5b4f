/*
 * Walks the whole hierarchy below this object depth first and renames each child after its sprite,
 * using the SpriteRenderer's sprite and falling back to an Image's sprite only when the child has
 * no SpriteRenderer. Children carrying DontRenameSprite keep their names, but their own children
 * are still visited.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Names child GameObjects after the attached Sprite.
/// </summary>
public class SpriteNamer : MonoBehaviour
{
    private void NameChildrenAfterSprites()
    {
        NameChildrenRecursive(transform);
    }

    private void NameChildrenRecursive(Transform parent)
    {
        foreach (Transform child in parent)
        {
            SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
            if (child.GetComponent<DontRenameSprite>() == null)
            {
                // A SpriteRenderer with no sprite leaves the name unchanged and also blocks the
                // Image fallback below.
                if (spriteRenderer != null && spriteRenderer.sprite != null)
                {
                    // Rename based on sprite name.
                    child.name = spriteRenderer.sprite.name;
                }

                // Check Image
                if (spriteRenderer == null)
                {
                    Image image = child.GetComponent<Image>();
                    if (image && image.sprite)
                    {
                        child.name = image.sprite.name;
                    }
                }
            }

            NameChildrenRecursive(child);
        }
    }
}
