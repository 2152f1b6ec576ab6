/*
 * At init, turns the unit's collider into a one-way platform by adding a PlatformEffector2D with
 * the set surface arc and rotational offset, and can make that offset follow the unit's rotation
 * on each update. With penetrable off or no collider, nothing is added and the update does
 * nothing.
 */
using UnityEngine;

[SkillInfo(Name = "平台")]
public class SK_Platform : Skill
{
    private PlatformEffector2D pe2d;
    [Info(Name = "可以穿透")]
    public bool penetrable = true;
    [Info(Name = "表面弧度")]
    public float surfaceArc = 120;
    [Info(Name = "旋转偏移")]
    public float rotationalOffset = 0;
    [Info(Name = "根据单位角度旋转")]
    public bool useUnitRotate = false;

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (pe2d != null)
        {
            if (useUnitRotate)
            {
                // For example, a unit rotated by 30 with an offset of 0 gives 30, so the passable
                // side turns with the unit.
                pe2d.rotationalOffset = unit.GetRotate() + rotationalOffset;
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        if (c2d)
        {
            if (penetrable)
            {
                pe2d = c2d.gameObject.AddComponent<PlatformEffector2D>();
                // usedByEffector lets the effector act on this collider, and turning
                // useColliderMask off applies it to all colliders.
                c2d.usedByEffector = true;
                pe2d.useColliderMask = false;
                pe2d.rotationalOffset = rotationalOffset;
                pe2d.surfaceArc = surfaceArc;
            }
        }
    }
}
