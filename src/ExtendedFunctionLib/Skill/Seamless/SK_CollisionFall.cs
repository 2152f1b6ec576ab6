using UnityEngine;

[SkillInfo(Name = "碰撞坠落")]
public class SK_CollisionFall : Skill
{
    [Info(Name = "坠落持续时间")]
    public float time = 3;

    private bool isFall;

    private Vector2 initPos;

    protected override void OnInit()
    {
        base.OnInit();

        if (r2d)
        {
            r2d.isKinematic = true;
            initPos = r2d.position;
        }
    }

    public override void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        if (isFall == false && r2d)
        {
            base.OnStay_CollisionInfo(ci);
            if (ci.cdv == Vector2.up)
            {
                r2d.isKinematic = false;
                isFall = true;
                Timer.Create(FallEnd, time);
            }
        }
    }

    private void FallEnd()
    {
        isFall = false;
        r2d.position = initPos;
        r2d.velocity = Vector2.zero;
        r2d.isKinematic = true;
    }
}
