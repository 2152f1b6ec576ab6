/// <summary>
/// Serializable collider settings with editor labels from Info attributes: a shape name drawn from
/// the four ColliderType values, size and offset numbers, collision points and a collision mode.
/// </summary>
public class ColliderData
{
    [Info(Name = "碰撞器类型", SetType = typeof(ColliderType))]
    public string colliderType = "Box";
    [Info(Name = "半径")]
    public float radius;
    [Info(Name = "X偏移")]
    public float offsetX;
    [Info(Name = "Y偏移")]
    public float offsetY;
    [Info(Name = "X大小")]
    public float sizeX;
    [Info(Name = "Y大小")]
    public float sizeY;
    [Info(Name = "X大小偏移")]
    public float sizeOffsetX;
    [Info(Name = "Y大小偏移")]
    public float sizeOffsetY;
    [Info(Name = "碰撞方式")]
    public CollisionMode collisionMode= CollisionMode.Entity;
    [Info(Name = "碰撞点")]
    public VectorData[] p;
    /// <summary>
    /// Values start at 1, so the default value 0 is not a named member; the field initializer sets
    /// Entity.
    /// </summary>
    public enum CollisionMode
    {
        [Info(Name = "无")]
        None = 1,
        [Info(Name = "实体")]
        Entity = 2,
        [Info(Name = "触发器")]
        Trigger = 3
    }
    public class ColliderType : EnumValue
    {
        public ColliderType()
        {
            valueArray = new string[] { "Box", "Circle", "Capsule", "Polygon" };
        }
    }
    public ColliderData()
    {
    }
    /// <summary>
    /// Checks only the numbers and points and ignores colliderType and collisionMode, so a zeroed
    /// Circle trigger still counts as default.
    /// </summary>
    public bool IsDefault()
    {
        if (radius != 0 || offsetX != 0 || offsetY != 0 || sizeX != 0 || sizeY != 0 || sizeOffsetX != 0 || sizeOffsetY != 0 || (p != null && p.Length > 0))
        {
            return false;
        }
        return true;
    }
}
