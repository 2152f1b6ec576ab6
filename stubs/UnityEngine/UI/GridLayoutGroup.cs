// Stand-in for Unity: UnityEngine.UI layout (LayoutGroup, GridLayoutGroup, LayoutRebuilder): values only, nothing is laid out on screen.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);

        [SerializeField] Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public static class LayoutRebuilder
    {
        // Nothing is drawn, so there is no layout to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
