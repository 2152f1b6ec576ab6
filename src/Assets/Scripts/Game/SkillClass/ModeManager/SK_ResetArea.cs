/*
 * Resets the contents of an area when a player revives after entering it. Non-player units that
 * enter are remembered in reList, and the player entering arms the reset. The first-player-revive
 * event then recreates those units, recreates the whole level, or restarts the game, depending on
 * the flags, and passes the reset on to a linked area.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 在内部的单位都会被删掉,但只有玩家死亡后才会重新生成
/// </summary>
[SkillInfo(Name = "重置区域", AffectTargetType = "Player")]
public class SK_ResetArea : Skill, IPointing
{
    [Info(Name = "重置全部单位")]
    public bool reAll = false;

    [Info(Name = "重置整个关卡")]
    public bool reLevel = false;

    [Info(Name = "重新加载游戏")]
    public bool reGame = false;

    [Info(Name = "关联重置区域")]
    public Unit assRA;
    /// <summary>
    /// Resolved in OnStart_ from assRA; RunRe_IC calls into it, so linked areas reset together,
    /// each following its own link.
    /// </summary>
    private SK_ResetArea assRAS;

    private bool isExit = false;
    private bool reLoadGame = false;
    private List<Unit> reList = new List<Unit>();

    public SK_ResetArea()
    {
    }

    public void OnPointing(Unit unit)
    {
        assRA = unit;
    }

    protected override void OnStart_()
    {
        base.OnStart_();
        if (assRA != null)
            assRAS = (SK_ResetArea)assRA.GetSkill(typeof(SK_ResetArea));
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Unity only reports trigger contacts when one collider has a Rigidbody2D; zero gravity
        // and frozen constraints keep the area in place.
        if (unit.GetComponent<Rigidbody2D>() == null)
        {
            Rigidbody2D r2d = unit.gameObject.AddComponent<Rigidbody2D>();
            r2d.gravityScale = 0;
            r2d.constraints = RigidbodyConstraints2D.FreezeAll;
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();

        Game.E_FirstPlayerRevive += OnPlayerRevive;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        Game.E_FirstPlayerRevive -= OnPlayerRevive;
    }

    void OnPlayerRevive()
    {
        RunRe();
    }

    public void RunRe_IC()
    {
        if (reGame)
        {
            Game.ReGame();
        }
        else
        {
            for (int i = 0; i < reList.Count; i++)
            {
                // Destroyed units compare equal to null in Unity, so they are pruned before the
                // list is handed on.
                if (reList[i] == null)
                {
                    reList.RemoveAt(i);
                    i--;
                }
            }
            if (reLevel)
            {
                LevelManager.CurrentLevel.ReCreateUnit(null, reAll, default(Rect));
            }
            else
            {
                LevelManager.CurrentLevel.ReCreateUnit(reList, reAll, unit.GetRect());
            }
        }

        if (assRAS != null)
            assRAS.RunRe_IC();
    }

    public void RunRe()
    {
        if (reLoadGame)
        {
            RunRe_IC();
            // If the player left after entering, this reset is the last: one revive after leaving
            // still runs it, then the flag clears.
            if (isExit)
                reLoadGame = false;
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (TargetDetection(targetUnit))
        {
            reLoadGame = true;
            isExit = false;
        }
        else
        {
            reList.Add(targetUnit);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);

        if (TargetDetection(targetUnit))
        {
            isExit = true;
        }
    }
}
