using UnityEngine;

/// <summary>
/// 碰撞删除
/// </summary>
[SkillInfo(Name = "碰撞删除")]
public class SK_CollisionDelete : Skill
{
    [Info(Name = "目标类型")]
    public string targetType = "Player";

    protected override void OnInit()
    {
        base.OnInit();

        if (c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (TargetDetection(targetUnit, targetType))
        {
            unit.Delete();
        }
    }
}
