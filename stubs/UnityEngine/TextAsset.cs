// Stand-in for UnityEngine.TextAsset, a text file imported as an asset (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; set; } = "";
    }
}
