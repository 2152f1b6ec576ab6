/*
 * Runs an action array when a unit of targetType enters, at most maxRunNumber times; a negative
 * limit means no limit, and 0 means never.
 */
using UnityEngine;

[SkillInfo(Name = "运行动作")]
public class SK_RunAction : Skill
{
    [Info(Name = "动作")]
    public ActionDataArray action;

    int currentRunNumber = 0;
    [Info(Name = "最大运行次数")]
    public int maxRunNumber = 1;

    [Info(Name = "触发目标类型")]
    public string targetType = "Player";

    public SK_RunAction()
    {
    }

    /// <summary>
    /// Empty override: base OnInit is not called.
    /// </summary>
    protected override void OnInit()
    {
    }

    public override void OnEnter_Unit(Unit unit)
    {
        base.OnEnter_Unit(unit);

        if (!TargetDetection(unit, targetType))
        {
            return;
        }

        if (currentRunNumber >= maxRunNumber && maxRunNumber >= 0)
        {
            return;
        }

        currentRunNumber++;
        // Exposes the entering unit and this unit through statics for the action to read.
        Unit.triggerUnit = unit;
        Unit.thisUnit = this.unit;

        if (action != null)
        {
            action.Run();
        }


        IsReLoadSkill = true;
    }

    protected override void OnSkillDestroy()
    {
        base.OnSkillDestroy();

        if (action != null)
        {
            action.Delete();
        }
    }
}
