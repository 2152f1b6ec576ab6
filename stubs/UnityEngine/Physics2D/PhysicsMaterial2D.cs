// Stand-in for Unity: PhysicsMaterial2D (friction and bounciness used when bodies touch).
namespace UnityEngine
{
    public sealed class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;

        public PhysicsMaterial2D() { }
    }
}
