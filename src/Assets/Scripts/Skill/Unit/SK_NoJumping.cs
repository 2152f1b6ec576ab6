/*
 * While a qualifying unit is inside, blocks its jumping by setting its SK_PlayerControl jump count
 * to 100 and turning jump off on every update. On entry it saves the count to restore later. When
 * that unit leaves, or another unit enters, Recovery turns jumping back on, with the count set to
 * 0 if the unit touches ground and otherwise to the saved count. Only one unit is tracked at a
 * time.
 */
using UnityEngine;

[SkillInfo(Name = "禁止跳跃", AffectTargetType = "Player")]
public class SK_NoJumping : Skill
{
    private Unit targetUnit;
    private SK_PlayerControl pc;
    private int currentJumpCount;

    public SK_NoJumping()
    {

    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (!TargetDetection(targetUnit))
            return;

        // Releases the previously held unit before taking the new one.
        Recovery();

        this.targetUnit = targetUnit;
        pc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));

        if (pc != null)
        {
            currentJumpCount = pc.GetCurrentJumpCount();
        }
        else
        {
            currentJumpCount = 0;
        }
    }

    public override void OnUpdate()
    {
        if (pc)
        {
            pc.SetCurrentJumpCount(100);
            pc.SetJumpActive(false);
        }
    }

    private void Recovery()
    {
        if (targetUnit != null)
        {
            SK_PlayerControl ipc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));

            if (ipc)
            {
                if (ipc.IsCollisionGround())
                {
                    ipc.SetCurrentJumpCount(0);
                }
                else
                {
                    ipc.SetCurrentJumpCount(currentJumpCount);
                }

                ipc.SetJumpActive(true);
            }

            targetUnit = null;
            pc = null;
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);

        // Exits by other units are ignored.
        if (this.targetUnit == targetUnit)
        {
            Recovery();
        }
    }
}
