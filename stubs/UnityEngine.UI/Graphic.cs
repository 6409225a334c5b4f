// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI, com.unity.ugui).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();

        /// <summary>
        /// Empty here; Unity's Graphic marks layout, vertices and material for rebuild.
        /// </summary>
        public virtual void SetAllDirty()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
