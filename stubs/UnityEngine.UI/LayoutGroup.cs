// Stand-in for UnityEngine.UI.LayoutGroup, which places its active children one after another (Unity UI, com.unity.ugui).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        private static readonly List<LayoutGroup> s_Enabled = new List<LayoutGroup>();

        [NonSerialized] private List<Transform> m_LaidOut;

        static LayoutGroup()
        {
            EngineHost.Ticked += RebuildChangedGroups;
            EngineHost.Resetting += () => s_Enabled.Clear();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_LaidOut = null;
            if (!s_Enabled.Contains(this))
            {
                s_Enabled.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
            base.OnDisable();
        }

        private static void RebuildChangedGroups()
        {
            foreach (LayoutGroup group in s_Enabled.ToArray())
            {
                if (group != null && group.isActiveAndEnabled)
                {
                    group.RebuildIfChanged();
                }
            }
        }

        /// <summary>
        /// This stub lays out again only when the list of active, non-ignored children changes, so
        /// changing spacing, cell size or child sizes alone moves nothing. Unity's LayoutGroup
        /// rebuilds whenever its layout is marked dirty.
        /// </summary>
        private void RebuildIfChanged()
        {
            var children = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                LayoutElement element = child.GetComponent<LayoutElement>();
                // Only a LayoutElement can exclude a child here, where Unity checks every
                // ILayoutIgnorer on it.
                if (child.gameObject.activeInHierarchy && (element == null || !element.isActiveAndEnabled || !element.ignoreLayout))
                {
                    children.Add(child);
                }
            }
            if (m_LaidOut != null && SameChildren(m_LaidOut, children))
            {
                return;
            }
            m_LaidOut = children;
            SetLayout(children);
        }

        private static bool SameChildren(List<Transform> a, List<Transform> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        protected abstract void SetLayout(List<Transform> children);

        protected static RectTransform RectOf(Transform t) => t as RectTransform ?? t.GetComponent<RectTransform>();

        protected static float ChildSize(Transform child, int axis)
        {
            RectTransform rect = RectOf(child);
            float size = 0f;
            if (rect != null)
            {
                size = LayoutUtility.GetPreferredSize(rect, axis);
                if (size <= 0f)
                {
                    size = axis == 0 ? rect.sizeDelta.x : rect.sizeDelta.y;
                }
            }
            return size > 0f ? size : 1f;
        }

        protected static void PlaceChild(Transform child, int axis, float center)
        {
            Vector3 p = child.localPosition;
            if (axis == 0)
            {
                p.x = center;
            }
            else
            {
                p.y = center;
            }
            child.localPosition = p;
        }
    }
}
