/*
 * Each update turns the unit toward the range-sensed current target with an angle offset, and does
 * nothing while there is no target.
 */
using UnityEngine;

[SkillInfo(Name = "注视")]
public class SK_LookAt : RangeInductiveSkill
{
    [Info(Name = "角度偏移")]
    public float offset;

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!CurrentTarget)
            return;

        unit.LookAt(CurrentTarget, offset);
    }
}
