/*
 * Keeps the list of levels in the base DataArray typed as LevelData, plus default level bounds
 * given as right-up and left-down corners. ldArray reads the typed array from the base.
 * SetInitLevelData clears every isInit flag and then marks either the first level or the one
 * passed in. Save rebuilds the placed-unit data of each finished level from the live scene through
 * PlaceUnitDataArray.Create. Set and Create return null.
 */
using UnityEngine;
using Newtonsoft.Json;

public class LevelDataArray : DataArray
{
    public LevelDataArray()
    {
        SetType<LevelData>();
        da = new LevelData[0];
    }

    [JsonIgnore]
    public LevelData[] ldArray
    {
        get
        {
            return GetDataArray<LevelData>();
        }
    }

	/// <summary>
	/// 关卡放好的区域(右上)
	/// </summary>
    [Info(Name = "关卡默认大小(右上)")]
    public VectorData levelDefSize_RU = new VectorData(30, 20);
	/// <summary>
	/// 关卡放好的区域(左下)
	/// </summary>
    [Info(Name = "关卡默认大小(左下)")]
    public VectorData levelDefSize_LD = new VectorData(0, 0);

    /// <summary>
    /// 设置初始关卡
    /// </summary>
    /// <param name="ld"></param>
    /// <returns></returns>
    public LevelData SetInitLevelData(LevelData ld = null)
    {
        LevelData[] lds = ldArray;
        for (int i = 0; i < lds.Length; i++)
        {
            // Every flag is cleared first, so at most one level holds isInit when the method
            // returns.
            lds[i].isInit = false;
        }

        if (ld == null)
        {
            if (lds.Length > 0)
            {
                lds[0].isInit = true;
                return lds[0];
            }
        }
        else
        {
            for (int i = 0; i < lds.Length; i++)
            {
                // Levels are compared by reference. A level that is not in the array marks nothing
                // and returns null, which leaves no initial level.
                if (lds[i] == ld)
                {
                    lds[i].isInit = true;
                    return lds[i];
                }
            }

        }

        // An empty array also ends here, with null.
        return null;
    }

    /// <summary>
    /// 保存地图
    /// </summary>
    public void Save()
    {
        Level[] levelList = LevelManager.GetAllLevel();
        for (int i = 0; i < levelList.Length; i++)
        {
            // Levels whose IsCreateEnd is false keep their previous puda.
            if (levelList[i].IsCreateEnd == false)
                continue;

            // The level's LevelData receives a new PlaceUnitDataArray built from its current
            // units.
            levelList[i].ld.puda = PlaceUnitDataArray.Create(levelList[i]);
        }
    }

    /// <summary>
    /// 设置地图数据
    /// </summary>
    public static LevelDataArray Set()
    {
        return null;
    }

    /// <summary>
    /// 创建地图数据
    /// </summary>
    public static LevelDataArray Create()
    {
        return null;
    }
}
