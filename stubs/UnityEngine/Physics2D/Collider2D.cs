// Stand-in for Unity: Collider2D and its kinds (box, circle, capsule as its box, polygon as its bounding box).
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public bool usedByEffector;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal virtual bool IsCircle => false;
        internal virtual Vector2 LocalCenter => offset;
        internal virtual Vector2 LocalHalf => Vector2.zero;
        internal virtual float LocalRadius => 0f;

        // The collider in world space: a circle, or the axis-aligned box around the turned and scaled local box.
        internal Shape2D WorldShape()
        {
            var t = transform;
            var s = t.lossyScale;
            var sh = new Shape2D { col = this, circle = IsCircle, c = t.TransformPoint(LocalCenter), z = t.position.z };
            if (sh.circle)
            {
                sh.r = LocalRadius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                sh.h = new Vector2(sh.r, sh.r);
            }
            else
            {
                var h = LocalHalf;
                h = new Vector2(h.x * Math.Abs(s.x), h.y * Math.Abs(s.y));
                var rot = t.rotation;
                Vector3 rx = rot * Vector3.right, ry = rot * Vector3.up;
                // A turned box becomes the axis-aligned box around it here, so it can overlap
                // where Unity's turned box would not.
                sh.h = new Vector2(Math.Abs(rx.x) * h.x + Math.Abs(ry.x) * h.y, Math.Abs(rx.y) * h.x + Math.Abs(ry.y) * h.y);
            }
            return sh;
        }

        public int GetContacts(ContactPoint2D[] contacts) => Physics2D.GetContacts(this, contacts);

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            var me = WorldShape();
            int n = 0;
            foreach (var o in Physics2D.ActiveColliders())
            {
                if (n >= results.Length) break;
                // Only useTriggers is read here; Unity also applies the filter's layer mask, depth
                // and normal limits when they are enabled.
                if (o == this || (o.isTrigger && !contactFilter.useTriggers)) continue;
                if (Physics2D.Contact(me, o.WorldShape(), out _) > 0f) results[n++] = o;
            }
            return n;
        }

        public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            var hits = Physics2D.Cast(Shape2D.Point(WorldShape().c), direction, distance, Physics2D.DefaultRaycastLayers, float.NegativeInfinity, float.PositiveInfinity, this);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public float edgeRadius;
        internal override Vector2 LocalHalf => size * 0.5f + new Vector2(edgeRadius, edgeRadius);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool IsCircle => true;
        internal override float LocalRadius => radius;
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public CapsuleDirection2D direction;
        /// <summary>
        /// Direction is ignored and this acts as a plain box, without Unity's rounded ends.
        /// </summary>
        internal override Vector2 LocalHalf => size * 0.5f;
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        Rect PointBounds()
        {
            if (points == null || points.Length == 0) return new Rect();
            float x0 = points[0].x, x1 = x0, y0 = points[0].y, y1 = y0;
            foreach (var p in points) { x0 = Math.Min(x0, p.x); x1 = Math.Max(x1, p.x); y0 = Math.Min(y0, p.y); y1 = Math.Max(y1, p.y); }
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }
        internal override Vector2 LocalCenter => offset + PointBounds().center;
        internal override Vector2 LocalHalf => PointBounds().size * 0.5f;
    }
}
