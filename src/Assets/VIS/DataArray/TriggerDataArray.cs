/*
 * Holds the level's triggers as a DataArray of TriggerData. Both loops run over tdArray and skip
 * null entries.
 */
using Newtonsoft.Json;

/// <summary>
/// 触发器数据数组
/// </summary>
public class TriggerDataArray : DataArray
{
    public TriggerDataArray()
    {
        // Starts with an empty TriggerData array instead of null.
        SetType<TriggerData>();
        da = new TriggerData[0];
    }

    [JsonIgnore]
    public TriggerData[] tdArray
    {
        get
        {
            return GetDataArray<TriggerData>();
        }
    }

    /// <summary>
    /// 注册所有开启的触发器的事件（游戏开始时）
    /// </summary>
    public void RegisterEvent()
    {
        TriggerData[] tds = tdArray;
        for (int i = 0; i < tds.Length; i++)
        {
            // isClose only affects registration; Init still closes every non-null trigger.
            if (tds[i] != null && !tds[i].isClose)
            {
                tds[i].RegisterEvent();
            }
        }
    }

    /// <summary>
    /// 初始化：关闭所有触发器（游戏结束时）
    /// </summary>
    public void Init()
    {
        TriggerData[] tds = tdArray;
        for (int i = 0; i < tds.Length; i++)
        {
            if (tds[i] != null)
            {
                tds[i].Close();
            }
        }
    }
}
