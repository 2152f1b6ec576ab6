/*
 * Drives a spike trap cycle on a child unit created at start. The spike stays hidden for the
 * interval (after an initial delay), rises over showTime, stays for stayTime, sinks over hideTime,
 * then hides again. OnFixedUpdate first advances any rise or sink, then the waiting or staying
 * timers, so a phase change takes effect in the same step.
 */
using UnityEngine;

[SkillInfo(Name = "地刺陷阱")]
public class SK_Spikeweed : Skill
{
    Unit spikeweed;

    [Info(Name = "地刺类型", SetType = typeof(UnitData))]
    public string spikeweedType = "Spikes";

    [Info(Name = "初始出现")]
    public bool initShow;

    [Info(Name = "延时")]
    public float delay;

    /// <summary>
    /// Interval counter; initShow starts it full, so the first rise begins on the first step after
    /// delay runs out.
    /// </summary>
    float interval_;
    [Info(Name = "出现间隔")]
    public float interval = 2;

    bool isShow;

    [Info(Name = "出现角度")]
    public float angle;

    [Info(Name = "出现时间")]
    public float showTime = 0.25f;

    [Info(Name = "停留时间")]
    public float stayTime = 1f;
    float stayTime_;
    bool isStay;

    [Info(Name = "隐藏时间")]
    public float hideTime = 0.25f;

    float moveTime;
    /// <summary>
    /// Half this unit's height plus half the spike's, so fully raised the spike sits edge to edge
    /// with this unit.
    /// </summary>
    float moveDis;
    bool isBackspace;

    UnitData SpikeweedType
    {
        get
        {
            return GameData.GetInstance().uda.GetUnitData(spikeweedType);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        if (initShow)
        {
            interval_ = interval;
        }
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        // No spike exists when the unit data for spikeweedType was not found, which leaves the
        // trap idle.
        if (spikeweed == null)
        {
            return;
        }

        if (isShow && !isStay)
        {
            if (!isBackspace)
            {
                if (showTime > 0)
                {
                    // With showTime 0.25 and a 0.02 step, moveTime grows 0.08 per step and reaches
                    // 1 after 13 steps; Mathf.Lerp clamps the overshoot.
                    moveTime += Time.fixedDeltaTime / showTime;
                }
                else
                {
                    moveTime = 1;
                }
                spikeweed.SetPos(new Vector2(0, Mathf.Lerp(0, moveDis, moveTime)), 1);
                if (moveTime >= 1)
                {
                    SpikeweedMoveEnd_Show();
                    moveTime = 0;
                }
            }
            else
            {
                if (hideTime > 0)
                {
                    moveTime += Time.fixedDeltaTime / hideTime;
                }
                else
                {
                    moveTime = 1;
                }
                spikeweed.SetPos(new Vector2(0, Mathf.Lerp(moveDis, 0, moveTime)), 1);
                if (moveTime >= 1)
                {
                    SpikeweedMoveEnd_Hide();
                    moveTime = 0;
                }
            }
        }

        if (!isShow)
        {
            if (delay > 0)
            {
                // delay is consumed in place, so it only holds off the first appearance.
                delay -= Time.fixedDeltaTime;
                return;
            }

            interval_ += Time.fixedDeltaTime;

            if (interval_ >= interval)
            {
                interval_ = 0;
                isShow = true;
                isBackspace = false;
                spikeweed.SetActive(true);
            }
        }
        else if (isStay)
        {
            stayTime_ += Time.fixedDeltaTime;
            if (stayTime_ >= stayTime)
            {
                stayTime_ = 0;
                isStay = false;
                isBackspace = true;
            }
        }
    }

    protected override void OnStart_()
    {
        base.OnStart_();
        if (SpikeweedType != null)
        {
            spikeweed = Unit.Create(SpikeweedType, unit.GetPos());
            moveDis = unit.GetSize().y * 0.5f + spikeweed.GetSize().y * 0.5f;
            spikeweed.SetDepth(unit.GetDepth() + 0.01f);
            // The spike angle is relative to this unit's own rotation.
            spikeweed.SetRotate(angle + unit.GetRotate_Direction());
            spikeweed.SetParent(unit);
        }
    }

    private void SpikeweedMoveEnd_Show()
    {
        isStay = true;
    }

    private void SpikeweedMoveEnd_Hide()
    {
        isShow = false;
        spikeweed.SetActive(false);
    }
}
