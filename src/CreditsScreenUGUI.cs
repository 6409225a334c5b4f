/*
 * Credits menu screen. Its back button closes the current UI screen, and showing the screen sets
 * the scrollbar value to 1. When the scrollbar is dragged to within 0.01 of the value-0 end, UI
 * selection moves to the back button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

    /// <summary>
    /// UGUI class for the Credit screen.
    /// </summary>
    public class CreditsScreenUGUI : UIMenuScreenUGUI 
    {
        [SerializeField]
        Button m_BackButton;
        
        [SerializeField]
        Scrollbar m_Scrollbar;
        
        /// <summary>
        /// Register call back
        /// </summary>
        public override void RegisterCallbacks()
        {
            m_BackButton.onClick.AddListener(() => {Main.UIManager.CloseCurrentUIScreen(); });
            
            if(m_Scrollbar != null)
                m_Scrollbar.onValueChanged.AddListener(OnScrollbarValueChanged);
        }
        
        void OnScrollbarValueChanged(float value)
        {
            // A small tolerance is used instead of exactly zero, because a float scroll value may
            // never land on 0.
            if (value <= 0.01f)
            {
                EventSystem.current.SetSelectedGameObject(m_BackButton.gameObject);
            }
        }

        public override void OnShow()
        {
            base.OnShow();
            m_Scrollbar.value = 1.0f;
        }

    }
