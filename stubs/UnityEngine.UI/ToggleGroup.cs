// Stand-in for UnityEngine.UI.ToggleGroup, which keeps at most one of its toggles on (Unity UI, com.unity.ugui).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private List<Toggle> m_Toggles;

        private List<Toggle> toggles => m_Toggles ??= new List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
            {
                toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // A null or unregistered toggle is accepted here; Unity throws an ArgumentException.
            foreach (Toggle other in toggles.ToArray())
            {
                if (other == toggle || other == null)
                {
                    continue;
                }
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public bool AnyTogglesOn() => toggles.Exists(t => t != null && t.isOn);
    }
}
