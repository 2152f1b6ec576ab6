// Stand-in for Unity: UnityEngine.EventSystems.BaseEventData / PointerEventData (what the host passes to pointer handlers).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public int pointerId { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
