/*
 * Describes one game resource: its value, base and max thresholds, icon, display flags and score.
 * Only the fields not marked JsonIgnore are serialized. IsReachBase and IsReachMax report a
 * threshold crossing once, so callers can react to the moment a value first reaches a limit.
 */
using UnityEngine;
using Newtonsoft.Json;
public class GameResourceData
{
    public enum ShowMode
    {
        Time, Common
    }

    public enum WorldSaveMode { Common, Cumulative, Extra }

    /// <summary>
    /// 资源名字
    /// </summary>
    [Info(Name = "名字")]
    public string name;
    /// <summary>
    /// 初始值
    /// </summary>
    [Info(Name = "初始值")]
    public float value;
    /// <summary>
    /// 基值 - 当资源数超过该值时，资源数显示为绿色
    /// </summary>
    [Info(Name = "基础值")]
    public float baseValue = -1;
    /// <summary>
    /// 最大值 - 当资源数达到该值时，资源数显示为红色
    /// </summary>
    [Info(Name = "最大值")]
    public float maxValue = -1;
    /// <summary>
    /// 保存数据
    /// </summary>
    [Info(Name = "保存数据")]
    public bool saveData = true;
    /// <summary>
    /// 资源显示模式 - 时间模式 或者 常规模式
    /// </summary>
    [JsonIgnore]
    public ShowMode sm = ShowMode.Common;

    /// <summary>
    /// Text colours for normal, above-base and at-max states, as described for baseValue and
    /// maxValue.
    /// </summary>
    [JsonIgnore]
    public Color defaultColor = Color.white;
    [JsonIgnore]
    public Color OverstepBaseValueColor = Color.green;
    [JsonIgnore]
    public Color OverstepMaxValueColor = Color.red;

    [Info(Name = "使用图标")]
    public bool useIcon=true;
    /// <summary>
    /// 世界存储数值类型
    /// </summary>
    [JsonIgnore]
    public WorldSaveMode wsm = WorldSaveMode.Common;

    /// <summary>
    /// Cached sprite behind icon; only iconID is serialized, so the sprite is looked up lazily from
    /// it.
    /// </summary>
    private Sprite sprite;
    [Info(Name = "图标", SetType = typeof(Sprite))]
    public string iconID;
    [JsonIgnore]
    public Sprite icon
    {
        get
        {
            if (sprite == null && iconID!=null)
            {
                sprite=SpriteManager.GetSprite(iconID, false);
            }
            return sprite;
        }
        set
        {
            sprite = value;
            // Setting the icon also rewrites iconID, so the choice survives serialization.
            iconID =SpriteManager.GetPath(value);
        }
    }

    /// <summary>
    /// 是否启用超过最大上限的功能
    /// </summary>
    [JsonIgnore]
    public bool canOverstepMaxValue;

    private bool isReachMax;
    private bool isReachBase;
    /// <summary>
    /// 资源是否达到了最大值
    /// </summary>
    /// <returns></returns>
    public bool IsReachMax()
    {
        // A changed maxValue clears the latch, so a new limit can be reported again.
        if (currentMaxValue != maxValue)
        {
            isReachMax = false;
            currentMaxValue = maxValue;
        }
        // Once latched, the call returns false until maxValue changes, even if value later drops.
        // With maxValue 100 and value 120, the first call returns true and later calls return
        // false. Raising maxValue to 150 with value 160 reports true once more.
        if (isReachMax) { return false; }

        // A maxValue of zero or less means no cap, so the result is never true.
        if (maxValue > 0 && value >= maxValue)
        {
            isReachMax = true;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 资源是否达到了基本值
    /// </summary>
    /// <returns></returns>
    public bool IsReachBase()
    {
        // Same one-shot latch as IsReachMax, keyed on baseValue.
        if (currentBaseValue != baseValue)
        {
            isReachBase = false;
            currentBaseValue = baseValue;
        }
        if (isReachBase) { return false; }

        if (baseValue > 0 && value >= baseValue)
        {
            isReachBase = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// These start at -1, the same as the default thresholds, so the first check does not count as
    /// a change.
    /// </summary>
    private float currentMaxValue = -1;
    private float currentBaseValue = -1;

    /// <summary>
    /// 资源是否显示
    /// </summary>
    [Info(Name = "是否显示")]
    public bool isShow=true;

    /// <summary>
    /// 资源的值文本
    /// </summary>
    [Info(Name = "值文本")]
    public string valueText;

    /// <summary>
    /// 资源文本是否使用数值动态变化动画
    /// </summary>
    [JsonIgnore]
    public bool useAnimation=true;

    /// <summary>
    /// 竞速模式分数
    /// </summary>
    [Info(Name ="竞速模式分数")]
    public float score=0;

    [JsonIgnore]
    public string Name
    {
        get
        {
            // Five built-in resource names map to fixed display labels. Any other name is returned
            // as it is.
            if(name == "Gold")
            {
                return "金币";
            }
            if(name == "Star")
            {
                return "星星";
            }
            if (name == "Diamond")
            {
                return "钻石";
            }
            if (name == "Death")
            {
                return "死亡次数";
            }
            if (name == "Time")
            {
                return "时间";
            }
            return name;
        }
    }
}
