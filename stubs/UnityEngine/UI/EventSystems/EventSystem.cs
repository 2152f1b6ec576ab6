// Stand-in for Unity: UnityEngine.EventSystems.EventSystem (current system, selected object, pointer-over-UI flag set by the host).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set { systems.Remove(value); systems.Insert(0, value); }
        }

        GameObject selected;
        public GameObject currentSelectedGameObject { get { return selected; } }

        // Set by the host: whether the pointer (any pointer id) is over a UI object now.
        public bool pointerOverGameObject { get; set; }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
        public bool IsPointerOverGameObject() { return pointerOverGameObject; }
        /// <summary>
        /// Ignores pointerId, unlike Unity, which checks only the given pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
    }
}
