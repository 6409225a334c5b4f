// Stand-in for UnityEngine.UI.GridLayoutGroup, which places its children in rows of cells (Unity UI, com.unity.ugui).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

        private int ColumnCount(int childCount)
        {
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                return Mathf.Max(1, m_ConstraintCount);
            }
            if (m_Constraint == Constraint.FixedRowCount)
            {
                return Mathf.Max(1, Mathf.CeilToInt(childCount / (float)Mathf.Max(1, m_ConstraintCount)));
            }
            RectTransform rect = RectOf(transform);
            float width = rect != null ? rect.sizeDelta.x : 0f;
            if (width > 0f)
            {
                return Mathf.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            }
            return Mathf.Max(1, Mathf.CeilToInt(Mathf.Sqrt(childCount)));
        }

        /// <summary>
        /// This stub only moves each child's local position, measured from the group's own origin.
        /// Unlike Unity's GridLayoutGroup, it does not resize children to cellSize and applies no
        /// padding or alignment.
        /// </summary>
        protected override void SetLayout(List<Transform> children)
        {
            int columns = ColumnCount(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                int column = i % columns;
                int row = i / columns;
                PlaceChild(children[i], 0, column * (m_CellSize.x + m_Spacing.x) + m_CellSize.x / 2f);
                PlaceChild(children[i], 1, -(row * (m_CellSize.y + m_Spacing.y) + m_CellSize.y / 2f));
            }
        }
    }
}
