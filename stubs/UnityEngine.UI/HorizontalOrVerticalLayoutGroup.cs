// Stand-in for UnityEngine.UI.HorizontalOrVerticalLayoutGroup, which places its children in one row or column (Unity UI, com.unity.ugui).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        /// <summary>
        /// Centres the children on the group's origin by position only, without Unity's padding,
        /// alignment or child resizing.
        /// </summary>
        protected void SetLayoutAlongAxis(List<Transform> children, int axis)
        {
            float total = -m_Spacing;
            foreach (Transform child in children)
            {
                total += ChildSize(child, axis) + m_Spacing;
            }
            float cursor = -total / 2f;
            foreach (Transform child in children)
            {
                float size = ChildSize(child, axis);
                float center = cursor + size / 2f;
                PlaceChild(child, axis, axis == 0 ? center : -center);
                cursor += size + m_Spacing;
            }
        }
    }
}
