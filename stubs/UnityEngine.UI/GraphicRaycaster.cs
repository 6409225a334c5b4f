// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI, com.unity.ugui).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
