// Stand-in for UnityEngine.UI's Slider: value is clamped to minValue..maxValue.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public float minValue;

        public float maxValue = 1f;

        public float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}
