// Stand-in for TMPro.TMP_TextInfo (TextMesh Pro, com.unity.textmeshpro).
namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
    }
}
