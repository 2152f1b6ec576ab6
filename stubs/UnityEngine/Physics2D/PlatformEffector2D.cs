// Stand-in for Unity: PlatformEffector2D (one-way platforms: colliders with usedByEffector block only from the surface side).
namespace UnityEngine
{
    public class Effector2D : Behaviour
    {
        public bool useColliderMask = true;
        public int colliderMask = -1;
    }

    public sealed class PlatformEffector2D : Effector2D
    {
        public bool useOneWay = true;
        public float surfaceArc = 180f;
        public float rotationalOffset;

        // The surface normal the platform blocks along: the object's up turned by rotationalOffset.
        internal Vector2 SurfaceUp => Quaternion.Euler(0, 0, transform.eulerAngles.z + rotationalOffset) * Vector3.up;
    }
}
