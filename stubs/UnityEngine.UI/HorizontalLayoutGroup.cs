// Stand-in for UnityEngine.UI.HorizontalLayoutGroup, which places its children left to right (Unity UI, com.unity.ugui).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override void SetLayout(List<Transform> children) => SetLayoutAlongAxis(children, 0);
    }
}
