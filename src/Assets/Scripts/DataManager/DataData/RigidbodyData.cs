/*
 * Holds the gravity value and body type, defaulting to 1 and Dynamic.
 */
using UnityEngine;

/// <summary>
/// 刚体数据(物理单位、移动单位创建时设置刚体)
/// </summary>
public class RigidbodyData
{
    [Info(Name = "重力")]
    public float gravity = 1;
    [Info(Name = "刚体类型")]
    public RigidbodyType2D type = RigidbodyType2D.Dynamic;
}
