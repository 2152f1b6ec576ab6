/*
 * Holds one level's settings: its load mode, an initial-level flag, a displayed grid count, and
 * four boundary offsets. Each offset is kept twice: an edited value that is serialized, and a
 * _Game value that is not. The capitalized offset properties return the _Game copy when
 * Scene.IsGameScene is true and the edited copy otherwise. GetSize and GetCenter use those
 * properties, so the same level can report different bounds in and out of the game scene. The
 * placed units and paths of the level are held in puda and pda.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class LevelData : ObjectData
{
    public enum LoadMode
    {
        [Info(Name = "默认")]
        None,
        [Info(Name = "普通")]
        Common,
        [Info(Name = "死亡重新载入")]
        DeathReload,
        [Info(Name = "死亡重置单位")]
        DeathReUnit,
    }
    [Info(Name = "加载模式")]
    public LoadMode lm;//加载模式
    public bool isInit;//是否为初始关卡

    /// <summary>
    /// pmiList is never written to JSON, so it must be rebuilt after loading.
    /// </summary>
    [JsonIgnore]
    public List<PlayerMessage.PMInfo> pmiList;//玩家消息列表

    public int x = 1, y = 1;//关卡显示的横向、竖向数量

    /// <summary>
    /// 移速----左边距
    /// </summary>
    public int leftOffset;
    /// <summary>
    /// 游戏时左边界的偏移值
    /// </summary>
    [JsonIgnore]
    public int leftOffset_Game;

    /// <summary>
    /// 移速----右边距
    /// </summary>
    public int rightOffset = 30;
    /// <summary>
    /// 游戏时右边界的偏移值
    /// </summary>
    [JsonIgnore]
    public int rightOffset_Game;

    /// <summary>
    /// 移速----上边距
    /// </summary>
    public int upOffset = 20;
    /// <summary>
    /// 游戏时上边界的偏移值
    /// </summary>
    [JsonIgnore]
    public int upOffset_Game;

    /// <summary>
    /// 移速----下边距
    /// </summary>
    public int downOffset;
    /// <summary>
    /// 游戏时下边界的偏移值
    /// </summary>
    [JsonIgnore]
    public int downOffset_Game;

    [JsonIgnore]
    public int LeftOffset
    {
        get
        {
            // The scene check runs on every read, so callers should not cache the result across a
            // scene change.
            if (Scene.IsGameScene)
                return leftOffset_Game;
            return leftOffset;
        }
    }
    [JsonIgnore]
    public int RightOffset
    {
        get
        {
            if (Scene.IsGameScene)
                return rightOffset_Game;
            return rightOffset;
        }
    }
    [JsonIgnore]
    public int UpOffset
    {
        get
        {
            if (Scene.IsGameScene)
                return upOffset_Game;
            return upOffset;
        }
    }
    [JsonIgnore]
    public int DownOffset
    {
        get
        {
            if (Scene.IsGameScene)
                return downOffset_Game;
            return downOffset;
        }
    }

    public string gbdID;
    public string adID;

    public PlaceUnitDataArray puda;
    public PathDataArray pda;

    public LevelData()
    {
        // The base ObjectData leaves name null, so new levels start with this placeholder instead.
        name = "New Level";
    }

    public Vector2 GetSize()
    {
        // Width is right minus left and height is up minus down. With the edited defaults left 0,
        // right 30, up 20 and down 0, the size is (30, 20).
        return new Vector2(-LeftOffset + RightOffset, UpOffset - DownOffset);
    }

    public Vector2 GetCenter()
    {
        // This is the midpoint of each pair of edges. With the same defaults, ((0 + 30) / 2, (20 +
        // 0) / 2) gives (15, 10).
        return new Vector2(LeftOffset + RightOffset, UpOffset + DownOffset) * 0.5f;
    }
}
