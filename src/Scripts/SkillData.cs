/*
 * Skill definition extending ObjectData with a type string, an affected-target string, an icon
 * path and a cached icon sprite. GetSprite reloads the sprite through SpriteManager only when
 * iconPath differs from the path last loaded or no sprite is cached. TargetType is a flags enum
 * with a separate bit for each value, so values can be combined.
 */
using UnityEngine;
using System;

/// <summary>
/// 技能数据，给予技能功能
/// </summary>
public class SkillData : ObjectData
{
    [Flags]
    public enum TargetType
    {
        [Info(Name = "全部")]
        All = 0x1,
        [Info(Name = "玩家单位")]
        PlayerUnit = 0x2,
        [Info(Name = "非玩家单位")]
        NonPlayerUnit = 0x4,
        [Info(Name = "边界墙")]
        BoundaryWall = 0x8,
        [Info(Name = "实体")]
        Entity = 0x10,
        [Info(Name = "触发器")]
        Trigger = 0x20,
    }

    /// <summary>
    /// 法术类型
    /// </summary>
    public string type;
    /// <summary>
    /// 影响目标类型
    /// </summary>
    public string affectTargetType;
    /// <summary>
    /// 法术的图标路径
    /// </summary>
    public string iconPath = string.Empty;

    private Sprite sp;

    private string lastIconPath;

    public SkillData()
    {
        name = "自定义技能";
    }

    /// <summary>
    /// 获取法术图标
    /// </summary>
    /// <returns></returns>
    public Sprite GetSprite()
    {
        // If SpriteManager returns null, sp stays null and the lookup repeats on every call.
        if (iconPath != lastIconPath || sp == null)
        {
            sp = SpriteManager.GetSprite(iconPath);
            lastIconPath = iconPath;
        }

        return sp;
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public SkillInfoAttribute sia;

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public InfoAttribute ia;
}
