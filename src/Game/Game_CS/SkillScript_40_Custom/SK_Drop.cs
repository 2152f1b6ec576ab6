/*
 * After an optional one-time delay, the unit shakes around initPos for dropStartTime seconds, then
 * falls at dropSpeed. Hitting a collisionTarget unit while falling stops the fall and disables
 * collision. The alpha then fades to 0 over reTime, and the unit returns to initPos with its alpha
 * and collision restored. Because dropStartTime_ is reset there, the shake-and-drop cycle starts
 * over.
 */
using UnityEngine;

/// <summary>
/// 下落
/// </summary>
[SkillInfo(Name = "下落")]
public class SK_Drop : Skill
{
    /// <summary>
    /// 掉落延迟
    /// </summary>
    [Info(Name = "掉落延迟")]
    public float delay = 0f;

    /// <summary>
    /// 碰撞目标
    /// </summary>
    [Info(Name = "碰撞目标")]
    public string collisionTarget = "Obstacle";

    /// <summary>
    /// 掉落开始时间
    /// </summary>
    [Info(Name = "掉落开始时间")]
    public float dropStartTime = 2f;

    private float dropStartTime_ = 0f;
    /// <summary>
    /// 抖动速度
    /// </summary>
    [Info(Name = "抖动幅度")]
    public float jitterSpeed = 0.5f;

    private float jitterInterval_ = 0f;

    /// <summary>
    /// 抖动间隔
    /// </summary>
    [Info(Name = "抖动间隔")]
    public float jitterInterval = 0.1f;

    /// <summary>
    /// 掉落速度
    /// </summary>
    [Info(Name = "掉落速度")]
    public float dropSpeed = 5f;

    /// <summary>
    /// 掉落后重置所需时间
    /// </summary>
    [Info(Name = "重置时间")]
    public float reTime = 0.25f;
    private float reTime_ = 0f;

    /// <summary>
    /// 是否下落了
    /// </summary>
    private bool isDrop;
    
    private Vector2 initPos;
    private float initAlpha = 1f;
    private bool isCollision = false;
    private float initScale;

    protected override void OnInit()
    {
        base.OnInit();

        // 查找初始坐标
        initPos = unit.GetPos ();
        // 查找初始透明度
        initAlpha = unit.GetAlpha ();
		unit.SetDepth (unit.GetDepth () + 0.01f);
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

		// delay itself is consumed, so it only holds back the first cycle.
		if (delay > 0) {
			delay -= Time.fixedDeltaTime;
			return;
		}

        if (dropStartTime_ < dropStartTime && !isDrop)
        {
            jitterInterval_ += Time.fixedDeltaTime;
            
            if (jitterInterval_ >= jitterInterval)
            {
                // Each jitter moves the unit to the side opposite its current one. The offset is
                // jitterSpeed times the step, e.g. 0.5 × 0.02 = 0.01 units, repeated every
                // jitterInterval seconds.
                if (unit.GetPos().x < initPos.x)
                {
					unit.SetPos(initPos + new Vector2(1, 0) * jitterSpeed * Time.fixedDeltaTime);
                }
                else
                {
                    unit.SetPos(initPos + new Vector2(-1, 0) * jitterSpeed * Time.fixedDeltaTime);
                }
                jitterInterval_ = 0f;
            }
            dropStartTime_ += Time.fixedDeltaTime;
            if (dropStartTime_ >= dropStartTime)
            {
                // The unit snaps back to initPos so the fall starts from the exact original spot.
                unit.SetPos(initPos);
                isDrop = true;
            }
        }

        // 当掉落状态
        if (isDrop)
        {
            // Transform.Translate defaults to local space, so the fall follows the object's own
            // down axis; at dropSpeed 5 and 0.02 s it moves 0.1 per step.
            transform.Translate(0f, -dropSpeed * Time.fixedDeltaTime, 0f);
        }

        if (isCollision)
        {
            // reTime_ is 0 to 1 progress. With reTime 0.25 and 0.02 s steps it rises 0.08 per
            // step, so the fade-out takes about 13 steps.
            reTime_ += Time.fixedDeltaTime/reTime;
            unit.SetAlpha(Mathf.Lerp(initAlpha,0f,reTime_));
            if (reTime_ >= 1f)
            {
                dropStartTime_ = 0f;
                unit.SetAlpha(initAlpha);
				unit.SetPos(initPos);
                reTime_ = 0f;
                isCollision = false;
                unit.SetCollisionEnabled(true);
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        // Hits during the shake or after landing are ignored; only a collisionTarget unit hit
        // mid-fall counts.
        if (!isDrop || !(TargetDetection(targetUnit, collisionTarget)))
        {
            return;
        }
        base.OnEnter_Unit(targetUnit);
        isCollision = true;
        isDrop = false;
        // Disabling collision stops repeat hits until the reset re-enables it.
        unit.SetCollisionEnabled(false);
    }
}
