// Stand-in for Unity: Physics2D (gravity, the fixed-step simulation with collision/trigger callbacks, ray/line/box/circle queries).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A collider in world space: a circle (c, r) or an axis-aligned box (c, half size h); a point is a box of no size.
    internal struct Shape2D
    {
        public Collider2D col;
        public bool circle;
        public Vector2 c, h;
        public float r, z;

        public static Shape2D Point(Vector2 p) => new Shape2D { c = p };
        public float Extent(Vector2 n) => circle ? r : Math.Abs(n.x) * h.x + Math.Abs(n.y) * h.y;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;

        // Solid colliders closer than this still count as touching (Unity's default contact offset).
        const float contactOffset = 0.01f;

        sealed class Touch { public bool trigger; public Vector2 normal, point; }

        // Touching pairs of the last step (key ordered by instance id; normal points from Item2 to Item1).
        static Dictionary<(Collider2D, Collider2D), Touch> touching = new Dictionary<(Collider2D, Collider2D), Touch>();
        // Pairs going through a one-way platform: not blocked until they come apart.
        static HashSet<(Collider2D, Collider2D)> passing = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<Collider2D, List<ContactPoint2D>> contactsOf = new Dictionary<Collider2D, List<ContactPoint2D>>();

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        // Enabled colliders on active objects, leaving out those of bodies that are not simulated.
        internal static List<Collider2D> ActiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in GameObject.All)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.GetComponents<Collider2D>())
                {
                    if (!c.enabled) continue;
                    var rb = c.attachedRigidbody;
                    if (rb == null || rb.simulated) list.Add(c);
                }
            }
            return list;
        }

        /// <summary>
        /// Always steps every active body and returns true. Unity's Simulate can decline to run,
        /// for example when called from inside a physics callback, and then returns false.
        /// </summary>
        public static bool Simulate(float step)
        {
            var cols = ActiveColliders();
            var bodyOf = new Dictionary<Collider2D, Rigidbody2D>();
            var shapes = new Dictionary<Collider2D, Shape2D>();
            foreach (var c in cols) { bodyOf[c] = c.attachedRigidbody; shapes[c] = c.WorldShape(); }

            foreach (var go in GameObject.All)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var rb in go.GetComponents<Rigidbody2D>())
                    if (rb.simulated) Integrate(rb, step, cols, bodyOf, shapes);
            }

            FindTouches(cols, bodyOf, out var now);
            Dispatch(now);
            return true;
        }

        static void Freeze(Rigidbody2D rb, ref Vector2 v)
        {
            if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
        }

        /// <summary>
        /// Bodies only translate here: rotation is never changed. In Unity, dynamic bodies turn
        /// under contacts and torque unless their rotation is frozen.
        /// </summary>
        static void Integrate(Rigidbody2D rb, float step, List<Collider2D> cols, Dictionary<Collider2D, Rigidbody2D> bodyOf, Dictionary<Collider2D, Shape2D> shapes)
        {
            var force = rb.force;
            rb.force = Vector2.zero;
            if (rb.bodyType == RigidbodyType2D.Static) { rb.velocity = Vector2.zero; return; }
            if (rb.bodyType == RigidbodyType2D.Kinematic)
            {
                rb.transform.position += (Vector3)(rb.velocity * step);
                foreach (var c in cols) if (bodyOf[c] == rb) shapes[c] = c.WorldShape();
                return;
            }
            var v = rb.velocity + (gravity * rb.gravityScale + force / rb.mass) * step;
            v *= 1f / (1f + step * rb.drag);
            Freeze(rb, ref v);
            rb.velocity = v;

            var own = new List<Collider2D>();
            var others = new List<Collider2D>();
            foreach (var c in cols)
            {
                if (c.isTrigger) continue;
                if (bodyOf[c] == rb) own.Add(c); else others.Add(c);
            }
            float minHalf = 0.5f;
            foreach (var c in own) { var s = shapes[c]; minHalf = Math.Min(minHalf, Math.Min(s.h.x, s.h.y)); }
            minHalf = Math.Max(minHalf, 0.01f);
            int n = Mathf.Clamp((int)Math.Ceiling((rb.velocity * step).magnitude / minHalf), 1, 20);
            // x then y, each resolved along its own axis, so that a body sliding over a row of boxes does not catch on their seams
            for (int i = 0; i < n; i++)
            {
                var d = rb.velocity * (step / n);
                if (d.x != 0f) rb.transform.position += new Vector3(d.x, 0f, 0f);
                if (own.Count > 0) Resolve(rb, own, others, bodyOf, shapes, 0, d);
                if (d.y != 0f) rb.transform.position += new Vector3(0f, d.y, 0f);
                if (own.Count > 0) Resolve(rb, own, others, bodyOf, shapes, 1, d);
            }
            foreach (var c in own) shapes[c] = c.WorldShape();
        }

        // Push the body out of the solid colliders it went into, deepest first, and take away the speed into them.
        static void Resolve(Rigidbody2D rb, List<Collider2D> own, List<Collider2D> others, Dictionary<Collider2D, Rigidbody2D> bodyOf, Dictionary<Collider2D, Shape2D> shapes, int axis, Vector2 moved)
        {
            for (int iter = 0; iter < 8; iter++)
            {
                float best = 0f;
                Collider2D ba = null, bb = null;
                Vector2 bn = Vector2.zero;
                foreach (var a in own)
                {
                    var sa = a.WorldShape();
                    foreach (var b in others)
                    {
                        float depth = ContactOnAxis(sa, shapes[b], axis, moved, out var nrm);
                        if (depth <= best || !Blocks(a, b, nrm)) continue;
                        best = depth; ba = a; bb = b; bn = nrm;
                    }
                }
                if (ba == null) return;

                // Only this body is moved and slowed. The other collider's body gets no push or
                // impulse, whereas Unity shares the impulse between two dynamic bodies by their
                // masses.
                var push = bn * best;
                Freeze(rb, ref push);
                if (push == Vector2.zero && (rb.constraints & RigidbodyConstraints2D.FreezePosition) == RigidbodyConstraints2D.FreezePosition) return;
                rb.transform.position += (Vector3)push;

                var v = rb.velocity;
                float vn = Vector2.Dot(v, bn);
                if (vn < 0f)
                {
                    var ma = ba.sharedMaterial ?? rb.sharedMaterial;
                    var mb = bb.sharedMaterial ?? bodyOf[bb]?.sharedMaterial;
                    float bounce = Math.Max(ma != null ? ma.bounciness : 0f, mb != null ? mb.bounciness : 0f);
                    float friction = (float)Math.Sqrt((ma != null ? ma.friction : 0.4f) * (mb != null ? mb.friction : 0.4f));
                    var vt = v - bn * vn;
                    float tl = vt.magnitude, drop = friction * -vn;
                    vt = tl > drop ? vt * ((tl - drop) / tl) : Vector2.zero;
                    v = vt - bn * (vn * (-vn > 1f ? bounce : 0f));
                    Freeze(rb, ref v);
                    rb.velocity = v;
                }
            }
        }

        // Two boxes that meet only at a corner (no side overlaps the other's by more than a hair): a touch from above or below.
        static bool CornerOnly(in Shape2D a, in Shape2D b)
        {
            if (a.circle || b.circle) return false;
            var d = a.c - b.c;
            return Math.Max(a.h.x + b.h.x - Math.Abs(d.x), a.h.y + b.h.y - Math.Abs(d.y)) <= 1e-4f;
        }

        // Two boxes: the penetration along the axis just moved, if that move made it (the other axis overlapping by more than a hair);
        // on the x pass other overlaps wait for the y pass, which pushes them out the shortest way. Circles: as Contact.
        static float ContactOnAxis(in Shape2D a, in Shape2D b, int axis, Vector2 moved, out Vector2 n)
        {
            if (a.circle || b.circle) return Contact(a, b, out n);
            const float hair = 1e-4f;
            var d = a.c - b.c;
            float ox = a.h.x + b.h.x - Math.Abs(d.x), oy = a.h.y + b.h.y - Math.Abs(d.y);
            n = Vector2.zero;
            if (ox <= hair || oy <= hair) return 0f;
            if (axis == 0 && ox <= Math.Abs(moved.x) + hair) { n = new Vector2(d.x >= 0f ? 1f : -1f, 0f); return ox; }
            if (axis == 1 && oy <= Math.Abs(moved.y) + hair) { n = new Vector2(0f, d.y >= 0f ? 1f : -1f); return oy; }
            return axis == 0 ? 0f : Contact(a, b, out n);
        }

        static PlatformEffector2D OneWay(Collider2D c)
        {
            if (!c.usedByEffector) return null;
            var pe = c.GetComponent<PlatformEffector2D>();
            return pe != null && pe.enabled && pe.useOneWay ? pe : null;
        }

        // Whether solid collider b stops a along n (n points from b to a): one-way platforms only from their surface side.
        static bool Blocks(Collider2D a, Collider2D b, Vector2 n)
        {
            var pe = OneWay(b);
            if (pe == null) return true;
            var key = Key(a, b);
            if (passing.Contains(key)) return false;
            var up = pe.SurfaceUp;
            float cos = Mathf.Clamp(Vector2.Dot(n, up) / (n.magnitude * up.magnitude), -1f, 1f);
            if ((float)Math.Acos(cos) * Mathf.Rad2Deg <= pe.surfaceArc * 0.5f + 0.01f) return true;
            passing.Add(key);
            return false;
        }

        static bool CollisionAllowed(Rigidbody2D ra, Rigidbody2D rb)
        {
            if ((ra != null && ra.bodyType == RigidbodyType2D.Dynamic) || (rb != null && rb.bodyType == RigidbodyType2D.Dynamic)) return true;
            return (ra != null && ra.isKinematic && ra.useFullKinematicContacts) || (rb != null && rb.isKinematic && rb.useFullKinematicContacts);
        }

        static void FindTouches(List<Collider2D> cols, Dictionary<Collider2D, Rigidbody2D> bodyOf, out Dictionary<(Collider2D, Collider2D), Touch> now)
        {
            now = new Dictionary<(Collider2D, Collider2D), Touch>();
            var stillPassing = new HashSet<(Collider2D, Collider2D)>();
            contactsOf.Clear();
            var shapes = new Shape2D[cols.Count];
            for (int i = 0; i < cols.Count; i++) shapes[i] = cols[i].WorldShape();
            for (int i = 0; i < cols.Count; i++)
            {
                var a = cols[i];
                var ra = bodyOf[a];
                if (ra == null) continue;
                for (int j = 0; j < cols.Count; j++)
                {
                    var b = cols[j];
                    var rb = bodyOf[b];
                    if (i == j || ra == rb || (rb != null && a.GetInstanceID() > b.GetInstanceID())) continue;
                    float depth = Contact(shapes[i], shapes[j], out var n);
                    if (CornerOnly(shapes[i], shapes[j])) n = new Vector2(0f, shapes[i].c.y >= shapes[j].c.y ? 1f : -1f);
                    var key = Key(a, b);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (depth > 0f) now[key] = new Touch { trigger = true };
                        continue;
                    }
                    bool blocked = depth > -contactOffset && CollisionAllowed(ra, rb) && !passing.Contains(key) && Blocks(a, b, n) && Blocks(b, a, -n);
                    if (depth > 0f && passing.Contains(key)) stillPassing.Add(key);
                    if (!blocked) continue;
                    // Each touching pair gets a single contact point, at the middle of the
                    // overlap. In Unity, a box resting on a box usually reports two points, one at
                    // each end of the shared edge.
                    var p = ContactPointOf(shapes[i], shapes[j], n);
                    if (key.Item1 != a) n = -n;
                    now[key] = new Touch { normal = n, point = p };
                }
            }
            passing = stillPassing;
            foreach (var kv in now)
            {
                if (kv.Value.trigger) continue;
                AddContact(kv.Key.Item1, kv.Key.Item2, kv.Value.normal, kv.Value);
                AddContact(kv.Key.Item2, kv.Key.Item1, -kv.Value.normal, kv.Value);
            }
        }

        static ContactPoint2D MakeContact(Collider2D self, Collider2D other, Vector2 n, Touch t) => new ContactPoint2D
        {
            point = t.point, normal = n, collider = other, otherCollider = self, rigidbody = other.attachedRigidbody
        };

        static void AddContact(Collider2D self, Collider2D other, Vector2 n, Touch t)
        {
            if (!contactsOf.TryGetValue(self, out var list)) contactsOf[self] = list = new List<ContactPoint2D>();
            list.Add(MakeContact(self, other, n, t));
        }

        internal static int GetContacts(Collider2D c, ContactPoint2D[] contacts)
        {
            if (!contactsOf.TryGetValue(c, out var list)) return 0;
            int n = Math.Min(list.Count, contacts.Length);
            for (int i = 0; i < n; i++) contacts[i] = list[i];
            return n;
        }

        // Enter for new pairs, Stay for kept ones, Exit for pairs that came apart or whose collider went away.
        static void Dispatch(Dictionary<(Collider2D, Collider2D), Touch> now)
        {
            var before = touching;
            touching = now;
            foreach (var kv in now)
            {
                string phase = "Enter";
                if (before.TryGetValue(kv.Key, out var old))
                {
                    if (old.trigger == kv.Value.trigger) phase = "Stay";
                    else Send(kv.Key.Item1, kv.Key.Item2, old, "Exit");
                }
                Send(kv.Key.Item1, kv.Key.Item2, kv.Value, phase);
            }
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key)) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
        }

        static void Send(Collider2D a, Collider2D b, Touch t, string phase)
        {
            if (t.trigger)
            {
                To(a, "OnTrigger" + phase + "2D", b);
                To(b, "OnTrigger" + phase + "2D", a);
            }
            else
            {
                To(a, "OnCollision" + phase + "2D", MakeCollision(a, b, t.normal, t, phase));
                To(b, "OnCollision" + phase + "2D", MakeCollision(b, a, -t.normal, t, phase));
            }
        }

        static Collision2D MakeCollision(Collider2D self, Collider2D other, Vector2 n, Touch t, string phase)
        {
            return new Collision2D
            {
                collider = other, otherCollider = self, rigidbody = other.gameObject != null ? other.attachedRigidbody : null,
                contacts = phase == "Exit" ? new ContactPoint2D[0] : new[] { MakeContact(self, other, n, t) }
            };
        }

        // The message goes to the collider's object and, if elsewhere, to the object of its body.
        static void To(Collider2D self, string message, object arg)
        {
            var go = self.gameObject;
            if (go == null) return;
            if (go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Penetration of a into b (negative: the gap between them) and the normal pointing from b to a.
        internal static float Contact(in Shape2D a, in Shape2D b, out Vector2 n)
        {
            var d = a.c - b.c;
            if (a.circle && b.circle)
            {
                float len = d.magnitude;
                n = len > 1e-6f ? d / len : Vector2.up;
                return a.r + b.r - len;
            }
            if (a.circle || b.circle)
            {
                bool flip = b.circle;
                var circ = flip ? b : a;
                var box = flip ? a : b;
                float depth = CircleBox(circ, box, out n);
                if (flip) n = -n;
                return depth;
            }
            float ox = a.h.x + b.h.x - Math.Abs(d.x), oy = a.h.y + b.h.y - Math.Abs(d.y);
            if (ox < oy) { n = new Vector2(d.x >= 0f ? 1f : -1f, 0f); return ox; }
            n = new Vector2(0f, d.y >= 0f ? 1f : -1f);
            return oy;
        }

        static float CircleBox(in Shape2D circ, in Shape2D box, out Vector2 n)
        {
            var d = circ.c - box.c;
            var p = new Vector2(Mathf.Clamp(d.x, -box.h.x, box.h.x), Mathf.Clamp(d.y, -box.h.y, box.h.y));
            if (p == d && Math.Abs(d.x) <= box.h.x && Math.Abs(d.y) <= box.h.y)
            {
                float ix = box.h.x - Math.Abs(d.x), iy = box.h.y - Math.Abs(d.y);
                if (ix < iy) { n = new Vector2(d.x >= 0f ? 1f : -1f, 0f); return circ.r + ix; }
                n = new Vector2(0f, d.y >= 0f ? 1f : -1f);
                return circ.r + iy;
            }
            var v = d - p;
            float len = v.magnitude;
            n = len > 1e-6f ? v / len : Vector2.up;
            return circ.r - len;
        }

        static Vector2 ContactPointOf(in Shape2D a, in Shape2D b, Vector2 n)
        {
            var p = a.c - n * a.Extent(n);
            if (a.circle || b.circle) return p;
            if (n.x == 0f) p.x = (Math.Max(a.c.x - a.h.x, b.c.x - b.h.x) + Math.Min(a.c.x + a.h.x, b.c.x + b.h.x)) * 0.5f;
            else p.y = (Math.Max(a.c.y - a.h.y, b.c.y - b.h.y) + Math.Min(a.c.y + a.h.y, b.c.y + b.h.y)) * 0.5f;
            return p;
        }

        // ---- queries ----

        // Every collider the probe touches where it starts, or meets when moved along direction up to distance; nearest first.
        internal static List<RaycastHit2D> Cast(Shape2D probe, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth, Collider2D ignore)
        {
            var hits = new List<RaycastHit2D>();
            bool still = direction.sqrMagnitude < 1e-12f;
            var dir = still ? Vector2.zero : direction.normalized;
            bool point = !probe.circle && probe.h == Vector2.zero;
            foreach (var col in ActiveColliders())
            {
                if (col == ignore || (col.isTrigger && !queriesHitTriggers) || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                var s = col.WorldShape();
                if (s.z < minDepth || s.z > maxDepth) continue;
                float depth = Contact(probe, s, out var n);
                // This stub has no queriesStartInColliders switch. A probe that starts inside a
                // collider always reports it at distance 0, as Unity does with its default
                // setting.
                if (point ? depth >= 0f : depth > 0f)
                {
                    var p = new Vector2(Mathf.Clamp(probe.c.x, s.c.x - s.h.x, s.c.x + s.h.x), Mathf.Clamp(probe.c.y, s.c.y - s.h.y, s.c.y + s.h.y));
                    hits.Add(new RaycastHit2D { collider = col, point = p, normal = -dir, distance = 0f, fraction = 0f });
                }
                else if (!still && Sweep(probe, s, dir, out float t, out n) && t <= distance)
                {
                    hits.Add(new RaycastHit2D
                    {
                        collider = col, point = probe.c + dir * t - n * probe.Extent(n), normal = n, distance = t,
                        fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance
                    });
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        // Distance along dir at which the probe first meets target (target grown by the probe), with the surface normal there.
        static bool Sweep(in Shape2D probe, in Shape2D target, Vector2 dir, out float t, out Vector2 n)
        {
            var o = probe.c;
            if (target.circle && (probe.circle || probe.h == Vector2.zero))
            {
                float R = target.r + probe.r;
                var oc = o - target.c;
                float b = Vector2.Dot(oc, dir), cc = Vector2.Dot(oc, oc) - R * R, disc = b * b - cc;
                t = 0f; n = Vector2.zero;
                if (disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0f) return false;
                n = (o + dir * t - target.c).normalized;
                return true;
            }
            // Every pair except a circle or point against a circle is swept as two boxes, and
            // circles become squares of side 2r. Near corners this can report hits that Unity's
            // rounded shapes would pass by.
            var grow = probe.circle ? new Vector2(probe.r, probe.r) : probe.h;
            var h = (target.circle ? new Vector2(target.r, target.r) : target.h) + grow;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            n = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = dir[axis], lo = target.c[axis] - h[axis], hi = target.c[axis] + h[axis];
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) { t = 0f; return false; }
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tEnter) { tEnter = t1; n = axis == 0 ? new Vector2(-Math.Sign(da), 0f) : new Vector2(0f, -Math.Sign(da)); }
                tExit = Math.Min(tExit, t2);
            }
            t = tEnter;
            return tEnter <= tExit && tEnter >= 0f;
        }

        static RaycastHit2D[] CastAll(Shape2D probe, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
            => Cast(probe, direction, distance, layerMask, minDepth, maxDepth, null).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            var hits = Cast(Shape2D.Point(origin), direction, distance, layerMask, minDepth, maxDepth, null);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
            => CastAll(Shape2D.Point(origin), direction, distance, layerMask, minDepth, maxDepth);

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers,
            float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
            => CastAll(Shape2D.Point(start), end - start, (end - start).magnitude, layerMask, minDepth, maxDepth);

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            // The rotated box becomes the axis-aligned box that encloses it. For example, size (2,
            // 1) at 45° gives half size about (1.06, 1.06). Unity casts the rotated box itself, so
            // this can hit colliders Unity would miss.
            float cos = Math.Abs((float)Math.Cos(angle * Mathf.Deg2Rad)), sin = Math.Abs((float)Math.Sin(angle * Mathf.Deg2Rad));
            var half = new Vector2(cos * size.x + sin * size.y, sin * size.x + cos * size.y) * 0.5f;
            return CastAll(new Shape2D { c = origin, h = half }, direction, distance, layerMask, minDepth, maxDepth);
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
            => CastAll(new Shape2D { c = origin, circle = true, r = radius, h = new Vector2(radius, radius) }, direction, distance, layerMask, minDepth, maxDepth);
    }
}
