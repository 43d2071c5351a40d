// Stand-in for UnityEngine.UI's Dropdown: value is clamped to the options and fires onValueChanged
// when it changes; with no options it stays as it is.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options = new List<OptionData>();

        public int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
