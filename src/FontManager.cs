/*
 * Holds serialized font asset references and has no other behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.TextCore.LowLevel;

public class FontManager : MonoBehaviour
{
    [SerializeField] TMP_FontAsset[] fontsToKeepLoaded;
}
