// Stand-in for Unity: UnityEngine.UI.Slider and Scrollbar (a value kept inside its range; the slider reports changes).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Kept inside [minValue, maxValue]; a change fires onValueChanged.
        public float value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (value == m_Value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;

        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }
}
