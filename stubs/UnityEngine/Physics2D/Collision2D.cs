// Stand-in for Unity: Collision2D, ContactPoint2D, ContactFilter2D and RaycastHit2D (what 2D physics hands to callbacks and queries).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Collision2D, this stub has no relativeVelocity or contactCount.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
    }

    /// <summary>
    /// Unity's ContactFilter2D also filters by layer, depth and normal; this stub keeps only the
    /// trigger flag.
    /// </summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider == null ? null : rigidbody != null ? rigidbody.transform : collider.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
        public static bool operator ==(RaycastHit2D a, RaycastHit2D b)
            => ReferenceEquals(a.collider, b.collider) && a.point == b.point && a.normal == b.normal && a.distance == b.distance;
        public static bool operator !=(RaycastHit2D a, RaycastHit2D b) => !(a == b);
        public override bool Equals(object o) => o is RaycastHit2D h && this == h;
        public override int GetHashCode() => collider == null ? 0 : collider.GetHashCode();
    }
}
