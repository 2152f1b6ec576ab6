/*
 * A skill base that subscribes RunMoveBehavior to the unit's RunMoveBehavior event while the
 * skill's events are registered, and unsubscribes it when they are removed. Subclasses only
 * override RunMoveBehavior.
 */
using UnityEngine;

/// <summary>
/// 行为技能：单位运行移动行为时(UnitEvent.RunMoveBehavior)执行RunMoveBehavior
/// </summary>
public abstract class BehaviorSkill : Skill
{
    protected override void AddEvent()
    {
        base.AddEvent();
        unit.AddUnitEventCallback(UnitEvent.RunMoveBehavior, RunMoveBehavior);
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        unit.RemoveUnitEventCallback(UnitEvent.RunMoveBehavior, RunMoveBehavior);
    }

    /// <summary>
    /// 角色单位的移动值
    /// </summary>
    public Vector2 GetMoveValue()
    {
        // This gives zero when cu is null.
        return cu != null ? cu.MoveValue : Vector2.zero;
    }

    /// <summary>
    /// 移动行为
    /// </summary>
    protected virtual void RunMoveBehavior()
    {
    }
}
