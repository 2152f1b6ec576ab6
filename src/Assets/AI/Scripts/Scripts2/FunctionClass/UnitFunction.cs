/*
 * Static actions that create, scale, place, rotate, kill, delete, move and push Unit objects. Most
 * of them begin with Unity's bool check on the unit, so a null or destroyed unit makes the call do
 * nothing. Moves run as an XTween on the unit's GameObject. When the tween ends it calls
 * EventManager.OnUnitMoveEnd and can then delete the unit. CreateAndMove chains Create and
 * Unit_Move, so a null UnitData creates nothing and the move is skipped.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using Random = System.Random;

[Info(Name = "单位")]
public class UnitFunction : FunctionRoot_Action
{
    private static XTween.D_OnRunEnd dr;

    #region 单位的基本操作
    [FunctionInfo(Name = "创建单位", Text = "创建一个·在·", Explain = "在场景中创建出一个物体")]
    public static Unit Create(UnitData unitData, Vector2 pos)
    {
        if (unitData == null)
            return null;
        return Unit.Create(unitData, pos);
    }
    [FunctionInfo(Name = "创建单位并且移动", Text = "创建一个·在·，并且移动到·，完成所需·秒，开始时面向目标点·结束后删除·", Explain = "你可以用这个函数来创建弹幕玩_(:3」∠)_")]
    [VarDataDefaultValue(Index = 3, Value = 0)]
    [VarDataDefaultValue(Index = 4, Value = true)]
    public static void CreateAndMove(UnitData unitData, Vector2 pos, Vector2 moveToPos, float time, bool autoRotate, bool moveEndDelete = true)
    {
        // If unitData is null, u is null and Unit_Move returns at its guard.
        Unit u = Create(unitData, pos);
        Unit_Move(u, moveToPos, time, autoRotate, moveEndDelete);
    }


    [FunctionInfo(Name = "设置单位缩放", Text = "设置·的缩放为·")]
    public static void SetScale(Unit unit, float scale)
    {
        if (!unit)
            return;
        // Only x and y change and z is kept, e.g. localScale (1,1,1) with scale 2 becomes (2,2,1).
        Vector3 v = unit.transform.localScale;
        v.x = scale;
        v.y = scale;
        unit.transform.localScale = v;
    }

    [FunctionInfo(Name = "设置单位缩放_X轴", Text = "设置·的X轴缩放为·")]
    public static void SetScale_X(Unit unit, float scale)
    {
        if (!unit)
            return;
        Vector3 v = unit.transform.localScale;
        v.x = scale;
        unit.transform.localScale = v;
    }

    [FunctionInfo(Name = "设置单位缩放_Y轴", Text = "设置·的Y轴缩放为·")]
    public static void SetScale_Y(Unit unit, float scale)
    {
        if (!unit)
            return;
        Vector3 v = unit.transform.localScale;
        v.y = scale;
        unit.transform.localScale = v;
    }


    [FunctionInfo(Name = "设置单位坐标", Text = "设置·的坐标为·")]
    public static void SetPos(Unit unit, Vector2 pos)
    {
        if (!unit)
            return;

        // The Vector2 converts to a Vector3 with z 0, so any depth set by SetDepth is reset.
        unit.transform.position = pos;
    }


    [FunctionInfo(Name = "设置单位深度", Text = "设置·的深度为·")]
    public static void SetDepth(Unit unit, float depth)
    {
        if (!unit)
            return;
        // Keeps x and y and replaces only z, the depth used by SetDepth.
        Vector3 v = unit.transform.position;
        v.z = depth;
        unit.transform.position = v;
    }
    #region 旋转
    [FunctionInfo(Name = "设置单位旋转_固定值", Text = "设置·的旋转角度为·")]
    public static void SetRotate_Z(Unit unit, float angle)
    {
        // The x and y Euler angles are kept; only the z rotation, used for 2D facing, is replaced.
        Vector3 v = unit.transform.eulerAngles;
        v.z = angle;
        unit.transform.eulerAngles = v;
    }

    [FunctionInfo(Name = "设置单位旋转_增加", Text = "为·增加·旋转角度")]
    public static void SetRotate_Z_Add(Unit unit, float angle)
    {
        // Unity reports eulerAngles.z in 0–360, so 350 plus 20 gives 370, which is the same facing
        // as 10.
        SetRotate_Z(unit, unit.transform.eulerAngles.z + angle);
    }
    #endregion


    [FunctionInfo(Name = "杀死单位", Text = "杀死·")]
    public static void Unit_Kill(Unit unit)
    {
        if (!unit)
            return;
        unit.Kill();
    }



    [FunctionInfo(Name = "删除单位", Text = "删除·", Explain = "注意：请确保只删除之后不会用到的单位")]
    public static void Unit_Delete(Unit unit)
    {
        if (!unit)
            return;
        unit.Delete();
    }
    #endregion

    #region 移动
    [FunctionInfo(Name = "移动单位", Text = "移动·到·，完成所需·秒，开始时面向目标点·结束后删除·")]
    [VarDataDefaultValue(Index = 2, Value = 0)]
    [VarDataDefaultValue(Index = 3, Value = false)]
    public static void Unit_Move(Unit unit, Vector2 pos, float time, bool autoRotate, bool moveEndDelete = false)
    {
        if (!unit)
            return;

        // The facing angle is taken from the unit's position before the tween starts, pointing it
        // at the target.
        if (autoRotate)
            SetRotate_Z(unit, Tool.VectorToAngle(unit.Pos2D, pos));

        //用pathfind的方式的话，移动路线会有点不正常，就取消掉，直接让单位移动过去
        XTween xt = XTween.Create(unit.gameObject);
        xt.MoveTo(pos, time);
        xt.isFixed = true;
        // The move-end handler is added before the delete handler, and handlers run in the order
        // they were added, so OnUnitMoveEnd still sees the unit before it is deleted.
        xt.E_OnRunEnd += EventManager.GetInstance().OnUnitMoveEnd;
        if (moveEndDelete)
            xt.E_OnRunEnd += Unit_MoveEndDelete;
    }

    /// <summary>
    /// Finds the Unit on the tween's GameObject; Unit_Delete ignores a missing or destroyed one.
    /// </summary>
    private static void Unit_MoveEndDelete(XTween xt)
    {
        Unit_Delete(xt.GetComponent<Unit>());
    }


    [FunctionInfo(Name = "平移单位", Text = "使·平移·坐标，完成所需·秒。", Explain = "让单位在一定时间内平移指定坐标")]
    public static void Unit_Move_Translation(Unit unit, Vector2 pos, float time)
    {
        // The offset is added to the current position, e.g. Pos2D (3,4) plus (1,-2) moves to
        // (4,2). The unit does not turn toward the target and is not deleted at the end.
        if (unit != null)
            Unit_Move(unit, unit.Pos2D + pos, time, false, false);
    }
    #endregion

    #region 单位拥有一个刚体移动组件时添加力的函数
    [FunctionInfo(Name = "为单位添加力", Text = "为·添加一个角度为·大小为·的力", Explain = "如果单位身上没有刚体则无效")]

    public static void Unit_AddForce(Unit unit, float angle, float force)
    {
        // Only a MovingUnit has the r2d body, so any other unit is ignored. The force points in
        // the direction of the angle and is scaled by force.
        if (unit && unit is MovingUnit)
        {
            (unit as MovingUnit).r2d.AddForce(Tool.AngleToVector(angle) * force);
        }
    }
    #endregion
}
