/*
 * Moves units that hit this portal with tcdv equal to Vector2.up out past a pointed target unit,
 * or snaps them to targetPos. On the target path the unit is made invincible, half transparent and
 * paused, its rigidbody is frozen, and it moves at speed; OnMoveEnd undoes each change and pushes
 * it along the exit direction. OnFixedUpdate separately steps queued entries toward their own
 * targets.
 */
using System.Collections.Generic;
using UnityEngine;

[SkillInfo(Name = "传送门")]
public class SK_Portal : Skill, IPointing
{
    [Info(Name = "目标坐标")]
    public Vector2 targetPos;

    [Info(Name = "目标单位")]
    public Unit targetUnit;

    [Info(Name = "传送速度")]
    public float speed = 10;

    /// <summary>
    /// Exit direction shared by all arrivals; each entry resets it from the target's current
    /// rotation, so OnMoveEnd uses the latest one.
    /// </summary>
    Vector2 dir;

    List<Transinformation> transinformationList = new List<Transinformation>();

    public void OnPointing(Unit target)
    {
        targetUnit = target;
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        // MoveTowards returns the exact target once within one step, so the equality test detects
        // arrival; i is decremented after a removal so the next entry isn't skipped.
        for (int i = 0; i < transinformationList.Count; i++)
        {
            transinformationList[i].unit.SetPos(Vector2.MoveTowards(transinformationList[i].unit.Pos2D,
                transinformationList[i].targetPos, transinformationList[i].speed * Time.fixedDeltaTime));
            if (transinformationList[i].unit.Pos2D == transinformationList[i].targetPos)
            {
                if (transinformationList[i].unit.pu)
                {
                    transinformationList[i].unit.SetActive(true);
                    transinformationList[i].unit.pu.ClearForce();
                    transinformationList[i].unit.pu.AddForce(transinformationList[i].dir * 200,
                        ForceMode2D.Force);
                }
                transinformationList.RemoveAt(i);
                i--;
            }
        }
    }

    void OnMoveEnd()
    {
        // Reads the arriving unit from the static Unit.triggerUnit, so it relies on that holding
        // the unit whose move ended.
        var t = Unit.triggerUnit;
        t.isInvincible = false;
        t.RemoveState(UnitStateType.Pause);
        t.SetAlpha(1);
        t.RemoveUnitEventCallback(UnitEvent.MoveEnd, OnMoveEnd);
        if (t.pu != null)
        {
            t.pu.r2d.bodyType = RigidbodyType2D.Dynamic;
            t.pu.ClearForce();
            t.pu.AddForce(dir * 200, ForceMode2D.Force);
        }
    }

    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);

        if (ci.tcdv == Vector2.up)
        {
            #region 单次传送
            if (targetUnit != null)
            {
                dir = (Vector2)targetUnit.transform.TransformDirection(Vector2.up);

                // Exit point: the target's pivot on its up side, 0.1 further out, plus
                // GetSize_Scale of half dir to allow for the travelling unit's size.
                var pos = targetUnit.GetPos_Pivot(dir, false) + dir * 0.1f + ci.unit.GetSize_Scale(dir * 0.5f);

                ci.unit.isInvincible = true;

                Debug.Log(ci.unit.pu);
                if (ci.unit.pu != null)
                {
                    ci.unit.pu.r2d.bodyType = RigidbodyType2D.Static;
                    ci.unit.pu.r2d.velocity = Vector2.zero;
                }

                ci.unit.SetAlpha(0.5f);

                ci.unit.AddState(UnitStateType.Pause);
                ci.unit.Move_SpeedPos(speed, pos);
                ci.unit.AddUnitEventCallback(UnitEvent.MoveEnd, OnMoveEnd);

                ci.unit.AddPlay("MoveRight");
            }
            #endregion

            // A zero targetPos counts as unset, so the origin can't be a snap destination; when
            // set, it applies even after a move toward targetUnit has started.
            if (targetPos != default(Vector2))
            {
                ci.unit.SetPos(targetPos);
            }

            MusicManager.CreateSound(MusicManager.Get("TP"));
        }
    }

    public class Transinformation
    {
        public Unit unit;
        public Vector2 initPos;
        public Vector2 targetPos;
        public Vector2 dir;
        public float speed;
    }
}
