/*
 * Holds the game's named resources in one list on a singleton component, created on demand, and
 * routes changes through static setters. The value, base and max setters skip unchanged input, run
 * the reach-max and reach-base check, and then raise the revise events. Value changes are also
 * clamped to the max and passed to the achievement system in official levels. Static trigger
 * events expose the affected resource through triggerResourceName and triggerResourceData, which
 * are set only while each event runs. The name-based wrappers look resources up linearly and do
 * nothing, or return 0 or null, when the name is absent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/**
 * 游戏资源管理器
 */

[FunctionClassInfo(Name = "游戏资源")]
public class GameResourceManager : MonoBehaviour
{
    /// <summary>
    /// Created on demand by GetInstance; the static methods reach the list through it.
    /// </summary>
    private static GameResourceManager instance;//单例

    public delegate void D_AddGameResourceData(GameResourceData grd);                             //添加数据委托
    public event D_AddGameResourceData E_AddGameResourceData;                                     //添加数据事件

    public delegate void D_DeleteGameResource(GameResourceData grd);                              //删除数据委托
    public event D_DeleteGameResource E_DeleteGameResource;                                       //删除数据事件

    /// <summary>
    /// Instance-level notification raised by SendReviseGameResourceEvnet after a setter changes a
    /// resource.
    /// </summary>
    public delegate void D_ReviseGameResource(GameResourceData grd);
    public event D_ReviseGameResource E_ReviseGameResource;

    /// <summary>
    /// Raises the instance event and then the static trigger event; the static one is reached only
    /// when the instance event has at least one subscriber. The trigger fields are set just around
    /// the call, so handlers must read them while it runs.
    /// </summary>
    public static void SendReviseGameResourceEvnet(GameResourceData grd)
    {
        if (GetInstance().E_ReviseGameResource != null)
        {
            GetInstance().E_ReviseGameResource(grd);
            if (E_OnReviseGameResource != null)
            {
                triggerResourceName = grd.name;
                triggerResourceData = grd;
                E_OnReviseGameResource();
                triggerResourceData = null;
                triggerResourceName = null; 
            }
        }
    }

    /// <summary>
    /// Checks both limits, so a single call can fire the reach-max event, the reach-base event, or
    /// both.
    /// </summary>
    public static void GameResourceReachMaxDetection(GameResourceData grd)
    {
        if (grd.IsReachMax())
            SendGameResourceReachMaxEvnet(grd);
        if (grd.IsReachBase())
            SendGameResourceReachBaseEvnet(grd);
    }

    [FunctionInfo(Name = "当游戏资源变化")]
    public static event Data.D_Void E_OnReviseGameResource;//当触发器数据变化

    [FunctionInfo(Name = "当游戏资源到达最大值")]
    public static event Data.D_Void E_OnGameResourceReachMax;//游戏资源最大值触发

    [FunctionInfo(Name = "当游戏资源到达基础值")]
    public static event Data.D_Void E_OnGameResourceReachBase;//游戏资源基础值触发

    /// <summary>
    /// Non-null only while one of the static trigger events is being raised, and reset to null
    /// right after.
    /// </summary>
    [FunctionInfo(Name = "触发资源的名字")]
    public static string triggerResourceName = null;//触发资源名字

    public static GameResourceData triggerResourceData = null;//触发资源

    /// <summary>
    /// With no subscriber nothing happens, and the trigger fields stay null.
    /// </summary>
    public static void SendGameResourceReachBaseEvnet(GameResourceData grd)
    {
        if (E_OnGameResourceReachBase != null)
        {
            triggerResourceName = grd.name;
            triggerResourceData = grd;
            E_OnGameResourceReachBase();
            triggerResourceData = null;
            triggerResourceName = null;
        }
    }

    /// <summary>
    /// Same set-raise-reset pattern as the reach-base event.
    /// </summary>
    public static void SendGameResourceReachMaxEvnet(GameResourceData grd)
    {
        if (E_OnGameResourceReachMax != null)
        {
            triggerResourceName = grd.name;
            triggerResourceData = grd;
            E_OnGameResourceReachMax();
            triggerResourceData = null;
            triggerResourceName = null;
        }
    }

    /// <summary>
    /// AddResourceData keeps names unique, and lookups return the first match in insertion order.
    /// </summary>
    private List<GameResourceData> rdList = new List<GameResourceData>();//资源数据列表

    //----------------------------------------------------------------
    /**
     * 获取单例
     */
    public static GameResourceManager GetInstance()
    {
        // Unity's overloaded bool check also treats a destroyed component as missing, so a fresh
        // ResourceManager object with an empty list is created.
        if (!instance)
            instance = new GameObject("ResourceManager").AddComponent<GameResourceManager>();
        return instance;
    }

    /**
    * 添加资源数据
    */
    public static void AddResourceData(GameResourceData grd)
    {
        if (grd == null)
            return;

        // A resource whose name is already registered is ignored, even if it is a different
        // object, so names stay unique.
        if (GetResourceData(grd.name) != null)
            return;
       
        if (!GetInstance().rdList.Contains(grd))
        {
            GetInstance().rdList.Add(grd);
            if (GetInstance().E_AddGameResourceData != null)
                GetInstance().E_AddGameResourceData(grd);

            // After registering, a saved value from the current archive for this name is applied
            // through SetResource, so clamping and change events apply to it as well.
            GameArchiveData gad = Game.GameArchiveData;
            GameResourceData ngrd = null;
            if (gad != null)
                ngrd = gad.GetGameResourcesArchiveData(grd.name, false);
            if (ngrd != null)
                SetResource(grd, ngrd.value);
        }
    }

    /**
     * 删除资源数据
     */
    public static void DeleteResourceData(GameResourceData grd)
    {
        // Unregistered or null input is a no-op, and the delete event fires only for an actual
        // removal.
        if (GetInstance().rdList.Contains(grd))
        {
            GetInstance().rdList.Remove(grd);
            if (GetInstance().E_DeleteGameResource != null)
                GetInstance().E_DeleteGameResource(grd);
        }
    }

    /**
     * 获取资源数据列表
     */
    public static List<GameResourceData> GetResourceDataList()
    {
        // Returns the live list, so edits made through it bypass the events and the uniqueness
        // check.
        return GetInstance().rdList;
    }

    /**
     * 获取全部保存的资源数据
     */
    public static GameResourceData[] GetAllSaveResourceData(List<GameResourceData> list = null)
    {
        if (list == null)
            list = GetInstance().rdList;
        // Two passes size the array exactly: the first counts the saveData entries, the second
        // copies them in list order. With five resources of which two are saved, the result has
        // length 2, and its elements are the same objects as in the list.
        int count = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].saveData)
                count++;
        }
        GameResourceData[] grds = new GameResourceData[count];
        count = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].saveData)
            {
                grds[count] = list[i];
                count++;
            }
        }
        return grds;
    }

    /**
     * 获取全部资源数据 不推荐修改
     */
    public static GameResourceData[] GetAllResourceData()
    {
        // A new array, but it holds the same resource objects, so edits to them skip the setters'
        // events.
        return GetInstance().rdList.ToArray();
    }

    /**
     * 获取指定的资源数据
     */
    public static GameResourceData GetResourceData(string name)
    {
        for (int i = 0; i < GetInstance().rdList.Count; i++)
        {
            if (GetInstance().rdList[i].name == name)
                return GetInstance().rdList[i];
        }
        return null;
    }

    //---Set----------------------------------------------------------
    /**
     * 设置基础数量
     */
    public static void SetResourceBase(GameResourceData grd, float baseValue)
    {
        // Unchanged input returns early with no events; otherwise the limit check runs before the
        // revise event.
        if (grd == null || grd.baseValue == baseValue)
            return;
        grd.baseValue = baseValue;
        GameResourceReachMaxDetection(grd);
        SendReviseGameResourceEvnet(grd);
    }

    /**
    * 获取基础数量
    */
    public static float GetResourceBase(GameResourceData grd)
    {
        if (grd == null)
            return 0;
        return grd.baseValue;
    }

    /**
     * 设置最大数量
     */
    public static void SetResourceMax(GameResourceData grd, float maxValue)
    {
        // SetResource treats a max of 0 or below as no cap.
        if (grd == null || grd.maxValue == maxValue)
            return;
        grd.maxValue = maxValue;
        GameResourceReachMaxDetection(grd);
        SendReviseGameResourceEvnet(grd);
    }

    /**
     * 获取最大数量
     */
    public static float GetResourceMax(GameResourceData grd)
    {
        if (grd == null)
            return 0;
        return grd.maxValue;
    }

    /**
     * 设置资源图标
     */
    public static void SetResourceIcon(GameResourceData grd, Sprite icon)
    {
        if (grd == null)
            return;
        // There is no equality check here, so setting the same icon still raises the revise event.
        grd.icon = icon;
        SendReviseGameResourceEvnet(grd);
    }

    /**
     * 获取资源图标
     */
    public static Sprite GetResourceIcon(GameResourceData grd)
    {
        if (grd == null)
            return null;
        return grd.icon;
    }

    /**
     * 设置数量
     */
    public static void SetResource(GameResourceData grd, float value)
    {
        // Equal values return early and raise nothing.
        if (grd == null || grd.value == value)
            return;

        // Blocks further growth once the value is at or above a positive max and overstepping is
        // off, and the reach-max event is sent again if IsReachMax holds. For example, with max 10
        // and value 10, a request for 12 leaves 10. Decreases always pass this check.
        if (grd.maxValue > 0 && grd.value < value && grd.value >= grd.maxValue && !grd.canOverstepMaxValue)
        {
            if (grd.IsReachMax())
                SendGameResourceReachMaxEvnet(grd);
            return;
        }

        grd.value = value;

        // Clamps an increase that crosses the cap: with max 10 and value 8, a request for 12
        // stores 10. A max of 0 or below means no cap.
        if (grd.maxValue > 0 && grd.value > grd.maxValue && !grd.canOverstepMaxValue)
            grd.value = grd.maxValue;
        GameResourceReachMaxDetection(grd);
        SendReviseGameResourceEvnet(grd);
        // Achievement data is updated only in official levels.
        if (Game.IsOfficialLevel())
            AchievementSystem.GetInstance().SetGameResourceData(grd);
    }

    /**
     * 获取GAD数据 添加资源
     */
    public static void AddResource_GAD(GameArchiveData gad, string name = "Gold", float value = 1)
    {
        // The live resource changes only when the running game data is the world data; the archive
        // below is updated either way.
        if (GameData.GetInstance() == GameWorld.gameWorldData)
            AddResource(name, value);

        if (gad == null || gad.grds == null)
            return;
        // The name "Time" goes to the archive's time field rather than to its resource array.
        if (name == "Time")
        {
            gad.time += value;
        }
        else 
        {
            // Adds to the first archived entry with that name; an unknown name changes nothing.
            for (int i = 0; i < gad.grds.Length; i++)
            {
                if (gad.grds[i].name == name)
                {
                    gad.grds[i].value += value;
                    break;
                }
            }
        }
    }

    /**
     * 添加资源
     */
    [FunctionInfo(Name = "添加资源", Text = "为·资源添加·数量")]
    public static void AddResource(string name = "Gold", float value = 1)
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
            {
                GameResourceData grd = rdList[i];
                // Goes through SetResource, so the new total may be clamped, or rejected at the
                // max.
                SetResource(grd, grd.value + value);
                // Score uses the requested amount, not the amount applied: a score of 2 and a
                // value of 3 add 6 points, and a negative value, as from LessResource, removes
                // points.
                if (grd.score != 0 && Player.triggerPlayer != null)
                {
                    Player.triggerPlayer.AddScore(grd.score * value);
                }
                break;
            }
        }
    }

    /**
     * 减少资源
     */
    [FunctionInfo(Name = "减少资源", Text = "为·资源减少·数量")]
    public static void LessResource(string name = "Gold", float value = 1)
    {
        // Negates the amount, so clamping, events and score handling all come from AddResource.
        AddResource(name, -value);
    }

    /**
     * 设置资源
     */
    [FunctionInfo(Name = "设置资源", Text = "设置·资源的数量为·")]
    public static void TSetResource(string name = "Gold", float value = 1)
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
            {
                // Only the first resource with the name is set, and a missing name is silently
                // ignored.
                SetResource(rdList[i], value);
                break;
            }
        }
    }

    /**
     * 获取资源数量
     */
    [FunctionInfo(Name = "资源数量", Text = "·的数量", Type = "R")]
    public static float TGetResource(string name = "Gold")
    {
        // Returns 0 for an unknown name, which cannot be told apart from a resource that holds 0.
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
                return rdList[i].value;
        }
        return 0;
    }

    /**
     * 设置资源图标
     */
    [FunctionInfo(Name = "设置资源图标", Text = "设置·的图标为·")]
    public static void TSetResourceIcon(string name = "Gold", Sprite sp = null)
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
            {
                SetResourceIcon(rdList[i], sp);
                break;
            }
        }
    }

    /**
     * 获取资源图标
     */
    [FunctionInfo(Name = "资源图标", Text = "获取·的图标", Type = "R")]
    public static Sprite TGetResourceIcon(string name = "Gold")
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
                return GetResourceIcon(rdList[i]);
        }
        return null;
    }

    /**
     * 设置资源的基础值
     */
    [FunctionInfo(Name = "设置资源基础值", Text = "设置·资源的基础数量为·")]
    public static void TSetResourceBase(string name = "Gold", float baseValue = 1)
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
            {
                SetResourceBase(rdList[i], baseValue);
                break;
            }
        }
    }

    /**
     * 获取资源的基础值
     */
    [FunctionInfo(Name = "资源基础值", Text = "·资源的基础数量·")]
    public static float TGetResourceBase(string name = "Gold")
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
                return GetResourceBase(rdList[i]);
        }
        return 0;
    }

    /**
     * 设置资源的最大值
     */
    [FunctionInfo(Name = "设置资源最大值", Text = "设置·资源的最大数量为·")]
    public static void TSetResourceMax(string name = "Gold", float maxValue = -1)
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
            {
                // The default of -1 leaves the resource uncapped, because SetResource only caps
                // when the max is above 0.
                SetResourceMax(rdList[i], maxValue);
                break;
            }
        }
    }

    /**
     * 获取资源的最大值
     */
    [FunctionInfo(Name = "资源最大值", Text = "·资源的最大数量")]
    public static float TGetResourceMax(string name = "Gold")
    {
        List<GameResourceData> rdList = GetInstance().rdList;
        for (int i = 0; i < rdList.Count; i++)
        {
            if (rdList[i].name == name)
                return GetResourceMax(rdList[i]);
        }
        return 0;
    }

    /**
     * 添加资源数据
     */
    [FunctionInfo(Name = "添加资源数据", Text = "新建一种资源，名字为·，图标为·")]
    public static void TAddResourceData(string name, Sprite sp)
    {
        // Only name and icon are set; if the name already exists, AddResourceData drops the new
        // object.
        AddResourceData(new GameResourceData() { icon = sp, name = name });
    }

    /**
     * 删除资源数据
     */
    [FunctionInfo(Name = "删除资源数据", Text = "删除名字为·的资源数据")]
    public static void TDeleteResourceData(string name)
    {
        // An unknown name yields null, which DeleteResourceData ignores.
        DeleteResourceData(GetResourceData(name));
    }

    /**
     * 删除所有资源
     */
    [FunctionInfo(Name = "清空资源数据", Text = "删除所有资源数据")]
    public static void ClearResourceData()
    {
        // The i--, i++ pair keeps i at 0, so each pass deletes the first entry and the rest shift
        // down until the list is empty. Each removal raises the delete event.
        for (int i = 0; i < GetInstance().rdList.Count; i--, i++)//1,0
        {
            DeleteResourceData(GetInstance().rdList[i]);
        }
    }

    //重置资源最大值
    public static void ReAllResourceDataMax()
    {
        // Sets each max to -1, which SetResource treats as no cap; resources already at -1 are
        // skipped without events.
        for (int i = 0; i < GetInstance().rdList.Count; i++)
            SetResourceMax(GetInstance().rdList[i], -1);
    }

    /**
    * 重置资源数量
    */
    public static void ReAllResourceData()
    {
        // Zeroes each value through SetResource, so changed resources raise the revise event and
        // may fire the reach-base check.
        for (int i = 0; i < GetInstance().rdList.Count; i++)
            SetResource(GetInstance().rdList[i], 0);
    }
}
