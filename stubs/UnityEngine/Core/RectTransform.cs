// Stand-in for Unity: RectTransform (UI layout rectangle: anchors, pivot, size, anchored position).
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f), pivotV = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPos, sizeDeltaV = new Vector2(100, 100);
        float z;

        internal RectTransform() { }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                anchorMinV = r.anchorMinV; anchorMaxV = r.anchorMaxV; pivotV = r.pivotV;
                anchoredPos = r.anchoredPos; sizeDeltaV = r.sizeDeltaV; z = r.z;
            }
            else localPosition = src.localPosition;
        }

        public Vector2 anchorMin { get => anchorMinV; set => anchorMinV = value; }
        public Vector2 anchorMax { get => anchorMaxV; set => anchorMaxV = value; }
        public Vector2 pivot { get => pivotV; set => pivotV = value; }
        public Vector2 sizeDelta { get => sizeDeltaV; set => sizeDeltaV = value; }
        public Vector2 anchoredPosition { get => anchoredPos; set => anchoredPos = value; }

        // A root canvas takes the screen's size; otherwise the size is sizeDelta plus the anchored share of the parent.
        Vector2 ParentSize
        {
            get
            {
                if (parentT is RectTransform p) return p.rect.size;
                return Vector2.zero;
            }
        }
        /// <summary>
        /// Any root object with a Canvas component counts as a screen canvas here, whatever its
        /// render mode; in Unity a world-space canvas keeps its own size instead of the screen's.
        /// </summary>
        bool IsScreenCanvas => !(parentT is RectTransform) && go != null && go.GetComponent("Canvas") != null;

        public Rect rect
        {
            get
            {
                Vector2 size = IsScreenCanvas ? new Vector2(Screen.width, Screen.height) : sizeDeltaV + ParentSize * (anchorMaxV - anchorMinV);
                return new Rect(-pivotV.x * size.x, -pivotV.y * size.y, size.x, size.y);
            }
        }

        // Point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                if (IsScreenCanvas) return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
                if (!(parentT is RectTransform p)) return Vector2.zero;
                var pr = p.rect;
                var a = anchorMinV + (anchorMaxV - anchorMinV) * pivotV;
                return new Vector2(pr.xMin + pr.width * a.x, pr.yMin + pr.height * a.y);
            }
        }

        public override Vector3 localPosition
        {
            get { var r = AnchorReference + anchoredPos; return new Vector3(r.x, r.y, z); }
            set { anchoredPos = new Vector2(value.x, value.y) - AnchorReference; z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => anchoredPos - sizeDeltaV * pivotV;
            set
            {
                var d = value - offsetMin;
                sizeDeltaV -= d;
                anchoredPos += d * (Vector2.one - pivotV);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPos + sizeDeltaV * (Vector2.one - pivotV);
            set
            {
                var d = value - offsetMax;
                sizeDeltaV += d;
                anchoredPos += d * pivotV;
            }
        }
    }
}
