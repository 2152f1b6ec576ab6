/*
 * Changes the movement of units that have SK_PlayerControl while they are inside this region, and
 * sets their jump count when they leave. On entry it scales speeds, gravity and fall speed, and
 * tags the unit with this region under "SK_CJR". On exit, only the region holding that tag resets
 * speeds and clears it.
 */
using UnityEngine;

[SkillInfo(Name = "跳跃区域")]
public class SK_JumpRegion : Skill
{
    [Info(Name = "区域内玩家控制速度比例")]
    public Vector2 pcs = Vector2.zero;
    [Info(Name = "区域内最大下落速度")]
    public float maxFallSpeed;
    [Info(Name = "进入时降低速度比例")]
    public Vector2 ervs = Vector2.zero;
    [Info(Name = "区域内重力比例")]
    public float gravityScale;
    [Info(Name = "离开时跳跃次数")]
    public int exitJumpCount = 2;
    [Info(Name = "使用进入时跳跃次数")]
    public bool useEnterJumpCount;
    private int enterJumpCount;

    public void OnJump(SK_PlayerControl pc)
    {
        if (pc != null)
        {
            pc.SetCurrentJumpCount(0);
        }
    }

    private bool Check()
    {
        // True when any modifier is configured; a region with every modifier at zero changes
        // nothing on entry and never tags the unit.
        return ervs != Vector2.zero || maxFallSpeed != 0 || gravityScale !=0 || pcs != Vector2.zero;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        SK_PlayerControl pc =(SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            this.enterJumpCount = pc.GetCurrentJumpCount();

            // ReAllSpeed runs before the multipliers below, so they are applied to the values it
            // sets.
            if (Check())
                pc.ReAllSpeed();

            if (gravityScale != 0)
                pc.r2d.gravityScale = this.gravityScale;

            // ervs removes a fraction of the entry velocity: (0.5, 0.8) turns (4, -10) into (2,
            // -2).
            if (ervs != Vector2.zero)
                pc.r2d.velocity = new Vector2((1 - this.ervs.x) * pc.r2d.velocity.x, (1 - this.ervs.y) * pc.r2d.velocity.y);

            if(pcs!=Vector2.zero)
            {
                pc.moveSpeed *= this.pcs.x;
                pc.jumpSpeed *= this.pcs.y;
                pc.jumpSpeed2 *= this.pcs.y;
            }

            if(maxFallSpeed!=0)
            {
                pc.maxFallSpeed = this.maxFallSpeed;
            }    

            if (Check())
               pc.unit.AddValue("SK_CJR", this);
        }
    }
    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);

        SK_PlayerControl pc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {

            SK_JumpRegion cjr = targetUnit.GetValue<SK_JumpRegion>("SK_CJR");

            // Only the region that tagged the unit restores speeds and clears the tag; a region
            // whose tag was overwritten by a later one just sets the jump count.
            if(cjr != null && cjr == this)
            {
                // The jump count goes back to its entry value, or to maxJumpCount - exitJumpCount;
                // for example, 3 - 2 gives 1.
                if (useEnterJumpCount)
                    pc.SetCurrentJumpCount(this.enterJumpCount);
                else
                    pc.SetCurrentJumpCount(pc.maxJumpCount - this.exitJumpCount);


                if (Check())
                    pc.ReAllSpeed();

                targetUnit.RemoveValue("SK_CJR");
            }
            else
            {
                pc.SetCurrentJumpCount(pc.maxJumpCount - this.exitJumpCount);
            }
        }
    }
}
