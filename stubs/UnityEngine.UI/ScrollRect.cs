// Stand-in for UnityEngine.UI.ScrollRect (Unity UI, com.unity.ugui).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>
        /// Here the position is only stored and reported through onValueChanged; Unity's ScrollRect
        /// reads it from the content and moves the content within the viewport.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set => SetNormalizedPosition(new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)));
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, Mathf.Clamp01(value)));
        }

        private void SetNormalizedPosition(Vector2 position)
        {
            if (position.x == m_NormalizedPosition.x && position.y == m_NormalizedPosition.y)
            {
                return;
            }
            m_NormalizedPosition = position;
            m_OnValueChanged.Invoke(position);
        }

        /// <summary>
        /// Empty here, so dragging scrolls nothing, unlike Unity.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
