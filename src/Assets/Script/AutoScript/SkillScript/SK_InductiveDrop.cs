/*
 * Makes a unit drop in the inductive direction once its sensing triggers. The drop stops when the
 * unit reaches a maximum distance or touches a target of the collision type, and the unit then
 * glides back to its start unless returning is turned off. OnInductive starts the drop and plays
 * the fall sound, OnFixedUpdate moves the unit each physics step and drives the return, and
 * OnEnter_Unit ends the drop on contact. The isDrop and isCollision flags give the state:
 * dropping, returning, or idle when both are false. A player revive, or a restart after all
 * players died, snaps the unit back to the position captured in OnInit.
 */
using UnityEngine;

[SkillInfo(Name = "感应下落")]
public class SK_InductiveDrop : InductiveSkill
{
    [Info(Name = "掉落速度")]
    public float dropSpeed = 6;
    [Info(Name = "掉落最大距离")]
    public float dropMaxDis = -1;
    [Info(Name = "关闭返回")]
    public bool closeRe;
    [Info(Name = "返回速度")]
    public float reSpeed = 2;
    [Info(Name = "玩家复活重置")]
    public bool playerReviveRe = true;
    [Info(Name = "碰撞返回目标类型")]
    public string collisionTarget = "Obstacle";
    [Info(Name = "音效", SetType = typeof(AudioClip))]
    public string fallAC = "IW_Fall";

    private float dropDis;
    private AudioClip fallAC_;
    private Vector2 initPos;
    private float initAlpha = 1;
    private bool isCollision;
    private bool isDrop;

    private float initScale;

    protected override void AddEvent()
    {
        base.AddEvent();
        if (playerReviveRe)
            Game.E_FirstPlayerRevive += PlayerReviveRe;
    }
    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        if (playerReviveRe)
            Game.E_FirstPlayerRevive -= PlayerReviveRe;
    }

    void PlayerReviveRe()
    {
        unit.SetPos(initPos);
        SetActive(true);
        isCollision = false;
        isDrop = false;
    }
    public override void OnReGame()
    {
        base.OnReGame();
        if (Game.isAllPlayerDeath)
        {
            unit.SetPos(initPos);
            SetActive(true);
            isCollision = false;
            isDrop = false;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        initPos = unit.GetPos();
        initAlpha = unit.GetAlpha();
        unit.SetDepth(unit.GetDepth() + 0.01f);

        fallAC_ = GameData.GetInstance().auda.GetAudioClip(fallAC);
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if (isDrop)
        {
            // With dropSpeed 6 and a fixed step of 0.02 s the unit moves 0.12 per step. If
            // dropMaxDis is 1 and 0.96 is already covered, the step is cut to 0.04 so the unit
            // stops exactly at the limit.
            float dis = dropSpeed * Time.fixedDeltaTime;
            if (dropMaxDis > 0)
            { 
                if (dropDis + dis > dropMaxDis)
                { 
                    dis = dropMaxDis - dropDis;
                    dropDis = dropMaxDis;
                }
                else
                    dropDis += dis;
            }
            unit.SetPosOffset(CDirection(inductiveDir) * dis);
        }
        if (dropMaxDis > 0 && dropDis >= dropMaxDis)
        {
            dropDis = 0;
            isCollision = true;
            isDrop = false;
        }

        if (isCollision && !closeRe)
        {
            unit.SetPos(Vector2.MoveTowards(unit.GetPos(), initPos, reSpeed * Time.fixedDeltaTime));
            if (unit.GetPos() == initPos)
            {
                SetActive(true);
                isCollision = false;
                isDrop = false;
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        if (isDrop && TargetDetection(targetUnit, collisionTarget))
        {
            base.OnEnter_Unit(targetUnit);
            dropDis = 0;
            isCollision = true;
            isDrop = false;
        }
    }

    protected override void OnInductive(InductiveInfo ii)
    {
        base.OnInductive(ii);

        isDrop = true;

        if (fallAC_ != null)
            MusicManager.CreateSound(fallAC_, false);
    }
}
