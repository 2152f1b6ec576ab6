/*
 * On the first GetInstance call it creates one shared instance, holding a PhysicsMaterial2D with
 * zero friction and zero bounciness. Every later call returns that same instance and material.
 */
using UnityEngine;

/// <summary>
/// 物理材质管理
/// </summary>
public class PhysicsMaterial2DManager
{
    static PhysicsMaterial2DManager instance;

    /// <summary>
    /// 角色单位使用的材质(无摩擦，贴墙时不会被卡住)
    /// </summary>
    public PhysicsMaterial2D roleUnit;

    public static PhysicsMaterial2DManager GetInstance()
    {
        if (instance == null)
        {
            instance = new PhysicsMaterial2DManager();
            instance.roleUnit = new PhysicsMaterial2D();
            instance.roleUnit.name = "RoleUnit";
            instance.roleUnit.friction = 0;
            instance.roleUnit.bounciness = 0;
        }
        return instance;
    }
}
