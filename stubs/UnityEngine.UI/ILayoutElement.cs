// Stand-in for UnityEngine.UI.ILayoutElement (Unity UI, com.unity.ugui).
namespace UnityEngine.UI
{
    /// <summary>
    /// Lacks Unity's two CalculateLayoutInput methods.
    /// </summary>
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
}
