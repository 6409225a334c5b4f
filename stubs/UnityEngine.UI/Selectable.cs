// Stand-in for UnityEngine.UI.Selectable, the base of the interactive UI controls (Unity UI, com.unity.ugui).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;

        static Selectable()
        {
            EngineHost.Resetting += () => s_Selectables.Clear();
        }

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }

        public virtual bool IsInteractable() => m_Interactable && GroupsAllowInteraction();

        private bool GroupsAllowInteraction()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        stop = true;
                    }
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectable(Vector3 dir)
        {
            float length = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y + dir.z * dir.z);
            if (length <= 0f)
            {
                return null;
            }
            dir = dir * (1f / length);
            // This stub measures from transform centres along an unrotated world direction. Unity
            // rotates the direction by this transform, starts from this rect's edge and compares
            // each candidate's rect centre.
            Vector3 pos = transform.position;
            float bestScore = 0f;
            Selectable best = null;
            foreach (Selectable sel in s_Selectables)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 v = sel.transform.position - pos;
                float dot = dir.x * v.x + dir.y * v.y + dir.z * v.z;
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / (v.x * v.x + v.y * v.y + v.z * v.z);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = sel;
                }
            }
            return best;
        }

        public virtual Selectable FindSelectableOnLeft() => FindOn(Navigation.Mode.Horizontal, m_Navigation.selectOnLeft, new Vector3(-1, 0, 0));

        public virtual Selectable FindSelectableOnRight() => FindOn(Navigation.Mode.Horizontal, m_Navigation.selectOnRight, new Vector3(1, 0, 0));

        public virtual Selectable FindSelectableOnUp() => FindOn(Navigation.Mode.Vertical, m_Navigation.selectOnUp, new Vector3(0, 1, 0));

        public virtual Selectable FindSelectableOnDown() => FindOn(Navigation.Mode.Vertical, m_Navigation.selectOnDown, new Vector3(0, -1, 0));

        private Selectable FindOn(Navigation.Mode axis, Selectable explicitTarget, Vector3 dir)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return explicitTarget;
            }
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(dir) : null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this))
            {
                s_Selectables.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Unlike Unity, no pressed state is recorded or shown here; only selection happens.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>
        /// These pointer and selection handlers are empty here; Unity's Selectable tracks pointer
        /// and selection state in them and runs its colour or sprite transition.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
