// Stand-in for Unity: RectTransform (UI layout rectangle: anchors, pivot, size, anchored position).
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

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
        public Vector3 anchoredPosition3D { get => new Vector3(anchoredPos.x, anchoredPos.y, z); set { anchoredPos = new Vector2(value.x, value.y); z = value.z; } }

        // A root canvas takes the screen's size; otherwise the size is sizeDelta plus the anchored share of the parent.
        Vector2 ParentSize
        {
            get
            {
                if (parentT is RectTransform p) return p.rect.size;
                return Vector2.zero;
            }
        }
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

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var s = sizeDeltaV;
            s[i] = size - ParentSize[i] * (anchorMaxV[i] - anchorMinV[i]);
            sizeDeltaV = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            var amin = anchorMinV; var amax = anchorMaxV; var s = sizeDeltaV; var ap = anchoredPos;
            amin[axis] = amax[axis] = end ? 1 : 0;
            s[axis] = size;
            ap[axis] = end ? -inset - size * (1 - pivotV[axis]) : inset + size * pivotV[axis];
            anchorMinV = amin; anchorMaxV = amax; sizeDeltaV = s; anchoredPos = ap;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
        public void ForceUpdateRectTransforms() { }
    }
}
