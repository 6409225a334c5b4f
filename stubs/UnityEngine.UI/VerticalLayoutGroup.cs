// Stand-in for UnityEngine.UI.VerticalLayoutGroup, which places its children top to bottom (Unity UI, com.unity.ugui).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override void SetLayout(List<Transform> children) => SetLayoutAlongAxis(children, 1);
    }
}
