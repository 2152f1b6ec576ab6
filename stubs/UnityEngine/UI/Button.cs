// Stand-in for Unity: UnityEngine.UI.Button (a click invokes onClick when the button is active, enabled and interactable).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField] UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Ignores eventData; Unity clicks only on the left button.
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }
}
