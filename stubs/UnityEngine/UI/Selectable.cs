// Stand-in for Unity: UnityEngine.UI.Selectable (interactable, target graphic, colours/sprites, directional neighbours) with ColorBlock, SpriteState.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color highlightedColor;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        static readonly List<Selectable> active = new List<Selectable>();

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] ColorBlock m_Colors = new ColorBlock { highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f) };
        [SerializeField] SpriteState m_SpriteState;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        /// <summary>
        /// Only the flag: Unity also returns false inside a non-interactable CanvasGroup.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        // The graphic on the same object is the target when none is linked (as the editor sets it up).
        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        protected override void OnEnable() { if (!active.Contains(this)) active.Add(this); }
        protected override void OnDisable() { active.Remove(this); }

        // A press selects the object.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any pointer button selects here; Unity acts only on the left button and skips
            // objects whose navigation mode is None.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectableOnUp() { return FindSelectable(transform.rotation * Vector3.up); }
        public Selectable FindSelectableOnDown() { return FindSelectable(transform.rotation * Vector3.down); }
        public Selectable FindSelectableOnLeft() { return FindSelectable(transform.rotation * Vector3.left); }
        public Selectable FindSelectableOnRight() { return FindSelectable(transform.rotation * Vector3.right); }

        static Vector3 Center(Transform t)
        {
            var rt = t as RectTransform;
            return rt != null ? t.TransformPoint(rt.rect.center) : t.position;
        }

        // The interactable selectable that lies most in the direction and nearest: score = along-distance / squared distance.
        Selectable FindSelectable(Vector3 dir)
        {
            // Distances start at the centre, while Unity starts from the point on this rect's edge
            // in the given direction and first honours explicit navigation, which this stub lacks.
            Vector3 from = Center(transform);
            Selectable best = null;
            float bestScore = 0;
            foreach (var s in active)
            {
                if (s == this || s == null || !s.IsInteractable()) continue;
                Vector3 d = Center(s.transform) - from;
                float along = Vector3.Dot(dir, d);
                if (along <= 0) continue;
                float score = along / d.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }
    }
}
