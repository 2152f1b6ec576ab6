// Stand-in for Unity: the enums of 2D physics (ForceMode2D, RigidbodyType2D, RigidbodyConstraints2D, CollisionDetectionMode2D, CapsuleDirection2D).
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }
}
