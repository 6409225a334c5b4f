// Stand-in for TMPro.TextMeshProUGUI, the TextMesh Pro text of a UI canvas (TextMesh Pro, com.unity.textmeshpro).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
