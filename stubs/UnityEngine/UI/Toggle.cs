// Stand-in for UnityEngine.UI's Toggle and ToggleGroup: isOn fires onValueChanged when it changes; of a
// group's Toggles, turning one on turns the others off first, and the one that is on stays on.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool m_IsOn;

        public ToggleGroup group;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value || (!value && group != null))
                {
                    return;
                }
                m_IsOn = value;
                if (group != null)
                {
                    group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in FindObjectsOfType<Toggle>())
            {
                if (other.group == this && other != toggle && other.m_IsOn)
                {
                    other.m_IsOn = false;
                    other.onValueChanged.Invoke(false);
                }
            }
        }
    }
}
