/*
 * Launches a target unit along this unit's direction at force by overwriting its velocity, resets
 * a controlled player's jumps, and plays a quick stretch animation.
 */
using UnityEngine;

[SkillInfo(Name = "弹簧", AffectTargetType = "CU")]
public class SK_Spring : Skill
{
    public const string FORCE = "弹力";
    public const string ANGLE = "角度";

    [Info(Name = "力度")]
    public float force = 9;

    [Info(Name = "角度")]
    public float angle = 0;

    AnimationCurve ac;
    float animationTime = 0.25f;
    float animationTime_ = 1;
    float soundCreateTime = 0.125f;
    float soundCreateTime_ = 0;

    protected override void OnInit()
    {
        // OnInit doesn't call base.OnInit.
        float s = unit.transform.localScale.y;
        ac = new AnimationCurve();
        // Scale curve from the rest y-scale up to 1.5 times at 0.6 and back, played over
        // animationTime seconds and applied to both x and y.
        ac.AddKey(0, s);
        ac.AddKey(0.6f, s * 1.5f);
        ac.AddKey(1, s);

        if (c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public override void OnEnter_Unit(Unit TriggerUnit)
    {
        if (TargetDetection(TriggerUnit))
        {
            // Targets must be PhysicsUnit; any other type makes this cast throw.
            PhysicsUnit u = (PhysicsUnit)TriggerUnit;
            u.r2d.velocity = force * unit.GetDirection();
            SK_PlayerControl c = (SK_PlayerControl)u.GetSkill(typeof(SK_PlayerControl));
            if (c)
            {
                c.OnClearForce();
                c.SetCurrentJumpCount(0);
            }

            // Restarts the animation even if one is in progress.
            animationTime_ = 0;
            if (soundCreateTime_ <= 0)
            {
                soundCreateTime_ = soundCreateTime;
            }
        }
    }

    public void Update()
    {
        if (soundCreateTime_ > 0)
        {
            soundCreateTime_ -= Time.deltaTime;
        }
        if (animationTime_ < 1)
        {
            animationTime_ += Time.deltaTime / animationTime;
            unit.transform.localScale = new Vector2(ac.Evaluate(animationTime_), ac.Evaluate(animationTime_));
        }
    }
}
