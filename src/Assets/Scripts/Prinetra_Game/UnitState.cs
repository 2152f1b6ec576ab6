/*
 * Describes a unit state by its type and by whether skills may be used. Create builds a state and
 * turns skills off for Dying, and the attributes expose the lookups and the comparison under the
 * names they give.
 */
using UnityEngine;

[FunctionClassInfo(Name = "单位状态")]
public class UnitState  {

    public UnitStateType type;
    //能使用技能
    public bool canUseSkill = true;

    [FunctionInfo(Name = "最后添加的状态", Type = "R")]
    public static UnitState lastAddState;

    [FunctionInfo(Name = "最后删除的状态", Type = "R")]
    public static UnitState lastRemoveState;

    [FunctionInfo(Name = "类型比较", Text = "·的类型是·", Type = "R")]
    public bool TypeComparison(UnitStateType type)
    {
        // Logs both types before comparing them for equality.
        Debug.Log(this.type + "____" + type);
        if (this.type == type)
        {
            return true;
        }
        return false;
    }

    [FunctionInfo(Name = "类型", Text = "·的类型", Type = "R")]
    public UnitStateType GetUnitStateType()
    {
        return type;
    }

    public static UnitState Create(UnitStateType ust)
    {
        UnitState state = new UnitState();
        state.type = ust;
        if (ust == UnitStateType.Dying)
        {
            state.canUseSkill = false;
        }
        return state;
    }

}
