// Stand-in for TMPro.TMP_FontAsset (TextMesh Pro, com.unity.textmeshpro).
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
