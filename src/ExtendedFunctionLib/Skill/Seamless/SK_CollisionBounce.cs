using UnityEngine;

[SkillInfo(Name = "碰撞反弹", AffectTargetType = "Player")]
public class SK_CollisionBounce : Skill
{
    [Info(Name = "反弹力度")]
    public float force = 400;
    [Info(Name = "使用动画")]
    public bool useAni = true;

    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);
        if (TargetDetection(ci.unit) == false)
            return;

        if (ci.unit.cu)
        {
            SK_PlayerControl pc = (SK_PlayerControl)ci.unit.GetSkill(typeof(SK_PlayerControl));
            if (pc)
            {
                pc.OnClearForce();
                pc.SetCurrentJumpCount(0);
            }

            ci.unit.cu.ClearForce();
            ci.unit.cu.AddForce(ci.normal * force);

            if(useAni)
            {
                XTween xt = XTween.Create(gameObject);
                xt.AddAnimationCurve("Scale", 0.3f, new XTween.TV[] { new XTween.TV(0, 1), new XTween.TV(0.6f, 1.2f), new XTween.TV(1, 1) });
            }
        }
    }
}
