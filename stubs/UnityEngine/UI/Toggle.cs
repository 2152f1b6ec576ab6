// Stand-in for Unity: UnityEngine.UI.Toggle (isOn; a change fires onValueChanged; a click flips it) and ToggleGroup (a
// toggle of a group turned on turns the group's others off; a click does not turn a group's toggle off).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_IsOn && m_Group != null) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            // Any pointer button toggles here; Unity's Toggle answers only the left one.
            isOn = !isOn || m_Group != null;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in FindObjectsOfType<Toggle>())
                if (t.group == this && t != toggle) t.isOn = false;
        }
    }
}
