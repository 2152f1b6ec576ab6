// Stand-in for Unity: UnityEngine.UI.Dropdown (options, value → caption and onValueChanged; a click opens a list of item toggles).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;

            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();
        GameObject list;

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public UnityEvent<int> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Kept inside the options; a change shows the chosen option and fires onValueChanged.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            Show();
        }

        // Opens "Dropdown List" under the dropdown: one item per option ("Item i: text") with a Toggle and an "Item Label" Text;
        // the current item is selected; clicking an item chooses it and closes the list.
        void Show()
        {
            if (list != null) return;
            // Unlike Unity, no template, scroll view or blocker is made: the list is built from
            // bare objects, and it goes away only when an item is chosen, at once rather than
            // after a fade.
            list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            GameObject current = null;
            for (int i = 0; i < m_Options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + m_Options[i].text);
                item.transform.SetParent(list.transform, false);
                var label = new GameObject("Item Label");
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = m_Options[i].text;
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                int index = i;
                toggle.onValueChanged.AddListener(on => OnSelectItem(toggle, index));
                if (i == m_Value) current = item;
            }
            if (current != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(current);
        }

        void OnSelectItem(Toggle toggle, int index)
        {
            if (!toggle.isOn) toggle.isOn = true;
            value = index;
            Hide();
        }

        void Hide()
        {
            if (list == null) return;
            Destroy(list);
            list = null;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
