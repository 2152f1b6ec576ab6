/*
 * Holds one recording per id in a static map. Add replaces an existing recording and deletes the
 * old one, Remove drops an entry only if it is still the current one, and Get returns null for a
 * null or unknown id.
 */
using System.Collections.Generic;

/// <summary>
/// 单位录像管理(按游戏ID保存录像，切换场景后继续录制)
/// </summary>
public class UnitRECManager
{
    static Dictionary<string, UnitREC> urecDic = new Dictionary<string, UnitREC>();

    public static UnitREC Get(string id)
    {
        UnitREC urec;
        if (id != null && urecDic.TryGetValue(id, out urec))
        {
            return urec;
        }
        return null;
    }

    public static void Add(string id, UnitREC urec)
    {
        UnitREC old = Get(id);
        if (old != null && old != urec)
        {
            old.Delete();
        }
        urecDic[id] = urec;
    }

    public static void Remove(string id, UnitREC urec)
    {
        if (id != null && Get(id) == urec)
        {
            urecDic.Remove(id);
        }
    }
}
