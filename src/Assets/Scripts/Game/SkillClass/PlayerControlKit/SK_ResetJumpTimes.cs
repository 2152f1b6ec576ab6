/*
 * Refills a player's jumps when OnJump is called, either directly or by a target touching it while
 * collisionRun is on. In set mode the used-jump count is zeroed at once and later set to number;
 * in add mode, number jumps are handed back. The update is deferred through a Timer, can hide this
 * unit until all players die, and can run an action array.
 */
using UnityEngine;

[SkillInfo(Name = "跳跃重置次数", AffectTargetType = "Player")]
public class SK_ResetJumpTimes : Skill
{
    [Info(Name = "重置跳跃次数为")]
    public int number = 0;

    [Info(Name = "使用增加次数")]
    public bool useAddNumber = false;

    [Info(Name = "碰撞运行")]
    public bool collisionRun = false;

    [Info(Name = "跳跃结束后隐藏")]
    public bool jumpEndHide = false;

    [Info(Name = "运行动作")]
    public ActionDataArray ada;

    [Info(Name = "使用动画")]
    public bool useAni = true;

    /// <summary>
    /// Only the latest player passed to OnJump is kept, so the deferred update applies to that one.
    /// </summary>
    private SK_PlayerControl pc;

    protected override void OnInit()
    {
        base.OnInit();

        if (c2d)
        {
            c2d.isTrigger = true;
        }

        unit.SetDepth(1);
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (collisionRun && TargetDetection(targetUnit))
        {
            var tempPc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));
            if (tempPc != null)
            {
                OnJump(tempPc);
            }
        }
    }

    public override void OnAllPlayerDeath()
    {
        if (jumpEndHide)
        {
            unit.SetActive(true);
        }
    }

    Timer timer;

    public void OnJump(SK_PlayerControl pc)
    {
        this.pc = pc;

        if (pc != null)
        {
            if (!useAddNumber)
            {
                pc.SetCurrentJumpCount(0);
            }

            if (timer == null)
            {
                timer = Timer.Create(SetJumpCount, 0);
            }
            else
            {
                timer.ReRemainingTime();
            }

            if (useAni)
            {
                var xt = XTween.Create(gameObject);
                xt.AddAnimationCurve("Scale", 0.3f,
                    new XTween.TV(0, 1), new XTween.TV(0.6f, 0.8f), new XTween.TV(0.8f, 1.1f), new XTween.TV(1, 1));
            }
        }
    }

    void SetJumpCount()
    {
        if (pc != null)
        {
            pc.SetJumpCount_Sky(0);

            if (useAddNumber)
            {
                // The count is jumps used, so giving jumps back subtracts: 3 used with number 2
                // leaves 1, and the result is floored at 0.
                int jumpMaxCount = pc.GetCurrentJumpCount() - number;
                if (jumpMaxCount < 0)
                    jumpMaxCount = 0;

                pc.SetCurrentJumpCount(jumpMaxCount);

                var ft = UI_FloatingTextManager.CreateFloatingText("跳跃次数+" + number,
                    pc.unit.GetPos_Pivot(new Vector2(0, 1)));
                ft.SetMove(0, 1);
                ft.Delete_I(2);
            }
            else
            {
                // OnJump zeroed the count, so this normally leaves exactly number jumps used.
                pc.SetCurrentJumpCount(pc.GetCurrentJumpCount() + number);
            }

            if (jumpEndHide)
            {
                unit.SetActive(false);
            }

            if (ada != null)
            {
                Unit.triggerUnit = pc.unit;
                Unit.thisUnit = unit;
                ada.Run();
                // Clears the statics after the actions so later code doesn't see this trigger.
                Unit.triggerUnit = null;
                Unit.thisUnit = null;
            }
        }
    }
}
