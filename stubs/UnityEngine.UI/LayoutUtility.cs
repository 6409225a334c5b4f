// Stand-in for UnityEngine.UI.LayoutUtility, which reads the layout sizes of a rect's layout elements (Unity UI, com.unity.ugui).
using System;

namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) =>
            axis == 0 ? GetLayoutProperty(rect, e => e.minWidth) : GetLayoutProperty(rect, e => e.minHeight);

        public static float GetPreferredSize(RectTransform rect, int axis) =>
            Mathf.Max(GetMinSize(rect, axis),
                axis == 0 ? GetLayoutProperty(rect, e => e.preferredWidth) : GetLayoutProperty(rect, e => e.preferredHeight));

        public static float GetFlexibleSize(RectTransform rect, int axis) =>
            axis == 0 ? GetLayoutProperty(rect, e => e.flexibleWidth) : GetLayoutProperty(rect, e => e.flexibleHeight);

        private static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property)
        {
            if (rect == null)
            {
                return 0f;
            }
            float result = 0f;
            int bestPriority = int.MinValue;
            foreach (Component component in rect.GetComponents<Component>())
            {
                if (!(component is ILayoutElement element) || (component is Behaviour behaviour && !behaviour.isActiveAndEnabled))
                {
                    continue;
                }
                float value = property(element);
                if (value < 0f)
                {
                    continue;
                }
                if (element.layoutPriority > bestPriority)
                {
                    result = value;
                    bestPriority = element.layoutPriority;
                }
                else if (element.layoutPriority == bestPriority && value > result)
                {
                    result = value;
                }
            }
            return result;
        }
    }
}
