/*
 * Spawns units of a configured type at this unit's position after an initial delay and then once
 * per interval, sending each one moving in a direction taken from this unit's rotation. Enabling
 * the skill or a player death restarts the delay.
 */
using UnityEngine;

[SkillInfo(Name = "发射单位")]
public class SK_LaunchUnit : Skill
{
    [Info(Name = "单位类型", SetType = typeof(UnitData))]
    public string unitData = "Bullet";
    [Info(Name = "发射间隔")]
    public float launchInterval = 1.5f;
    [Info(Name = "发射角度偏移")]
    public float launchAngleOffset = 90;
    [Info(Name = "发射延时")]
    public float launchDelay;
    [Info(Name = "单位角度偏移")]
    public float unitAngleOffset;
    public float launchDelay_;
    [Info(Name = "单位移动速度")]
    public float unitMoveSpeed = 2;
    [Info(Name = "单位最大存在时间")]
    public float unitET = -1;

    private UnitData unitData_;
    private float launchInterval_;

    protected override void OnStart_()
    {
        base.OnStart_();

        this.unitData_ = GameData.GetInstance().uda.GetUnitData(this.unitData);
    }


    public override void OnSKEnable()
    {
        base.OnSKEnable();

        // The interval counter starts full, so the first unit launches as soon as the delay ends.
        this.launchInterval_ = this.launchInterval;
        this.launchDelay_ = 0;
    }
    protected override void AddEvent()
    {
        base.AddEvent();
        Game.E_PlayerDeath += this.OnPlayerDeath;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Game.E_PlayerDeath -= this.OnPlayerDeath;
    }

    private void OnPlayerDeath()
    {
        // After a player death, the delay plays again and a full interval passes before the next
        // launch.
        this.launchInterval_ = 0;
        this.launchDelay_ = 0;
    }



    public override void OnUpdate()
    {
        base.OnUpdate();

        if(this.launchDelay_ < this.launchDelay)
        {
            this.launchDelay_ += Time.deltaTime;
            return;
        }

        this.launchInterval_ += Time.deltaTime;
        if(this.launchInterval_ >= this.launchInterval)
        {
            if (this.unitData_ != null)
            {
                Unit u = Unit.Create(this.unitData_, this.unit.GetPos(),null);
                // Spawned units are killed after unitET seconds only when it is positive;
                // otherwise their lifetime is left alone.
                if (this.unitET > 0)
                    u.Kill_I(this.unitET);
                u.SetDepth(this.unit.GetDepth() + 0.01f);
                u.SetRotate(this.unit.GetRotate() + this.launchAngleOffset + this.unitAngleOffset);
                // The move target lies one direction vector away from this unit, taken from the
                // negated angle rotation + launchAngleOffset; unitAngleOffset only changes the
                // spawned unit's facing.
                u.LastsMove_SpeedDir(this.unitMoveSpeed, this.unit.GetPos() + Tool.AngleToVector(-(this.unit.GetRotate() + this.launchAngleOffset)), 0);
            }

            // The counter resets to 0 instead of subtracting the interval, so time past the
            // interval is dropped.
            this.launchInterval_ = 0;
        }
    }
}
