/*
 * Holds the units a player controls; SelectUnit adds a unit only once, and GetUnit drops destroyed
 * units before indexing.
 */
using System.Collections.Generic;

/// <summary>
/// 单位组
/// </summary>
public class UnitGroup
{
    public List<Unit> list = new List<Unit>();

    /// <summary>
    /// 选中单位（加入单位组）
    /// </summary>
    public void SelectUnit(Unit unit)
    {
        if (unit != null && !list.Contains(unit))
        {
            list.Add(unit);
        }
    }

    /// <summary>
    /// 获取单位，已删除的单位会被移出单位组
    /// </summary>
    public Unit GetUnit(int index)
    {
        // Destroyed Unity objects compare equal to null, so this removes them and shifts later
        // indices down.
        list.RemoveAll(u => u == null);
        if (index < 0 || index >= list.Count)
        {
            return null;
        }
        return list[index];
    }
}
