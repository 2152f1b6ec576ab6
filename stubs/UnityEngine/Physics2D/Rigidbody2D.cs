// Stand-in for Unity: Rigidbody2D (a body that Physics2D.Simulate moves by velocity, gravity and forces).
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public bool simulated = true;
        public bool useFullKinematicContacts;
        public CollisionDetectionMode2D collisionDetectionMode;
        public PhysicsMaterial2D sharedMaterial;
        internal Vector2 force;

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }

        /// <summary>
        /// Reads and writes the Transform directly, keeping its z, so a new position shows at once;
        /// in Unity, setting the body's position moves the Transform only after the next physics
        /// step.
        /// </summary>
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }
    }
}
