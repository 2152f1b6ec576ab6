// Stand-in for Unity: UnityEngine.UI.InputField (text filtered by content type → onValueChanged; onEndEdit when editing ends).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        /// <summary>
        /// Only three of Unity's content types, keeping Unity's numbers; the others, such as
        /// Alphanumeric or Password, are missing.
        /// </summary>
        public enum ContentType { Standard = 0, IntegerNumber = 2, DecimalNumber = 3 }

        [SerializeField] string m_Text = string.Empty;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] Text m_TextComponent;
        [SerializeField] UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();
        /// <summary>
        /// Nothing in this class invokes it; in Unity the field fires it when editing ends.
        /// </summary>
        [SerializeField] UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();

        public UnityEvent<string> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public UnityEvent<string> onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        // The Text that shows the typed string.
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = Filter(value);
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // Focused while it is the selected object of the event system.
        public bool isFocused
        {
            get { return IsActive() && IsInteractable() && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject; }
        }

        // Number fields keep only digits, a leading minus and (decimal) one point.
        string Filter(string value)
        {
            if (m_ContentType == ContentType.Standard) return value;
            var sb = new System.Text.StringBuilder();
            foreach (char c in value)
            {
                if (c >= '0' && c <= '9') sb.Append(c);
                else if (c == '-' && sb.Length == 0) sb.Append(c);
                else if (c == '.' && m_ContentType == ContentType.DecimalNumber && sb.ToString().IndexOf('.') < 0) sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
