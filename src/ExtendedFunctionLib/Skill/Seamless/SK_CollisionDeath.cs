using UnityEngine;

/// <summary>
/// 碰撞死亡
/// </summary>
[SkillInfo(Name ="碰撞死亡")]
public class SK_CollisionDeath : Skill
{
    [Info(Name = "目标类型")]
    public string targetType = "Obstacle";

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit, targetType))
        {
            unit.Kill();
            unit.SetDeathVanishTime(0.1f);
        }
    }
}
