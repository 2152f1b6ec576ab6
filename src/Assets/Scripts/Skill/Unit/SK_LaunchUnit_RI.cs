/*
 * Each update, while the range-sensing base reports a current target, turns the unit toward it,
 * waits out a one-off delay, and then spawns a unit from the configured data at a fixed interval.
 * Each spawned unit moves along the launcher's rotation plus the launch offset. The unit data is
 * looked up by name once, at start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

[SkillInfo(Name = "发射单位_范围感应")]
public class SK_LaunchUnit_RI : RangeInductiveSkill
{
    private UnitData unitData_;

    [Info(Name = "单位类型", SetType = typeof(UnitData))]
    public string unitData = "Bullet";
    [Info(Name = "发射延时")]
    public float launchDelay = 0.0f;
    [Info(Name = "发射间隔")]
    public float launchInterval = 1.0f;
    private float launchInterval_ = 0.0f;
    [Info(Name = "发射角度偏移")]
    public float launchAngleOffset = 90f;
    [Info(Name = "单位角度偏移")]
    public float unitAngleOffset = 0;
    [Info(Name = "单位移动速度")]
    public float unitMoveSpeed = 2f;

    protected override void OnStart_()
    {
        base.OnStart_();

        unitData_ = GameData.GetInstance().uda.GetUnitData(unitData);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!CurrentTarget)
            return;

        unit.LookAt(CurrentTarget);

        // The launchDelay field itself is counted down, so the delay is used up only once; frames
        // without a target do not advance it.
        if (launchDelay > 0)
        {
            launchDelay -= Time.deltaTime;
            return;
        }

        // Time only accumulates while a target exists. For example, with an interval of 1.0 at 60
        // fps a unit spawns about every 60 frames, and the timer resets to 0 even when the unit
        // data was not found.
        launchInterval_ += Time.deltaTime;
        if (launchInterval_ >= launchInterval)
        {
            if (unitData_ != null)
            {
                Unit bullet = Unit.Create(unitData_, unit.GetPos(), null);
                bullet.SetDepth(unit.GetDepth() + 0.01f);
                bullet.SetRotate(unit.GetRotate() + launchAngleOffset + unitAngleOffset);
                // The aim point is one unit vector away from the launcher, using the negated
                // rotation plus the launch offset only; unitAngleOffset affects only the spawned
                // unit's own rotation.
                bullet.LastsMove_SpeedDir(unitMoveSpeed, unit.GetPos() + Tool.AngleToVector(-(unit.GetRotate() + launchAngleOffset)), 0);
            }
            launchInterval_ = 0;
        }
    }
}
