/*
 * Defines an item: display and usage settings stored as fields, plus methods tagged with
 * FunctionInfo that the game's function system can call. The icon is stored as a sprite key, and
 * the resolved Sprite is cached together with the key it came from. The cooldown keeps the
 * configured cdTime and a separate runtime value that ReCDTime resets.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[FunctionClassInfo(Name = "物品")]
public class ItemData : ObjectData
{
    [Info(Name = "图标", SetType = typeof(Sprite))]
    public string iconPath = String.Empty;

    [Info(Name = "动画", SetType = typeof(AnimationData))]
    public string animationPath;

    [Info(Name = "文本")]
    public string text;

    [Info(Name = "可否使用")]
    public bool canUse = true;
    [Info(Name = "可用次数")]
    public int canUseCount = 1;
    [Info(Name = "使用结束删除")]
    public bool useEndDelete = true;
    [Info(Name = "关联技能")]
    public SkillAssociationData[] relatedSkills;
    [Info(Name = "关联脚本")]
    public string relatedScript;
    [Info(Name = "关联值")]
    public string relatedValue;
    [Info(Name = "使用条件")]
    public ConditionDataArray useCondition;
    [Info(Name = "使用时运行动作")]
    public ActionDataArray useAction;

    [Info(Name = "使用蓄力时间")]
    public int useStorageTime;

    [Info(Name = "允许连续使用")]
    public bool canCU;

    [Info(Name = "冷却时间")]
    public float cdTime;
    /// <summary>
    /// Runtime cooldown. Being private, it is not serialized, and it stays 0 until ReCDTime copies
    /// cdTime into it.
    /// </summary>
    float cdTime_;

    [Info(Name = "世界关卡共享")]
    public bool worldLevelSharing = false;
    [JsonIgnore]
    public int worldLevelCanUseCount;

    [Info(Name = "获得时自动使用")]
    public bool autoUse;

    public float GetCDTime()
    {
        return cdTime_;
    }
    public void SetCDTime(float value)
    {
        cdTime_ = value;
    }
    public void ReCDTime()
    {
        cdTime_ = cdTime;
    }

    [FunctionInfo(Name = "触发的物品")]
    public static ItemData triggerItemData;

    [FunctionInfo(Name = "设置名字", Text = "设置·的名字为·")]
    public void SetName(string name)
    {
        this.name = name;
    }
    [FunctionInfo(Name = "名字", Text = "·的名字", Type = "R")]
    public string GetName()
    {
        return name;
    }

    [FunctionInfo(Name = "设置可用次数", Text = "设置·的可用次数为·")]
    public void SetCanUseCount(int count)
    {
        canUseCount = count;
    }
    [FunctionInfo(Name = "可用次数", Text = "·的可用次数", Type = "R")]
    public int GetCanUseCount()
    {
        return canUseCount;
    }

    [FunctionInfo(Name = "设置文本", Text = "设置·的文本为·")]
    public void SetText(string text)
    {
        this.text = text;
    }

    [FunctionInfo(Name = "文本", Text = "·的文本", Type = "R")]
    public string GetText()
    {
        return text;
    }

    Sprite sprite;
    string spritePath;


    [FunctionInfo(Name = "物品数据类型比较", Text = "···", Type = "R")]
    public static bool ItemDataTypeC(ItemData id, ComparisonOperator2 co, ItemData id2)
    {
        if (id==null||id2 == null)
        {                
            return false;
        } 
        if (co.Get(id.id==id2.id))
        {
            return true;
        }
        return false;
    }


    [FunctionInfo(Name = "设置图标", Text = "设置·的图标为·")]
    public void SetSprite(Sprite sp)
    {
        sprite = sp;
        spritePath = SpriteManager.GetPath(sp);
        iconPath = spritePath;
    }

    [FunctionInfo(Name = "图标", Text = "·的图标", Type = "R")]
    public Sprite GetSprite()
    {
        if (sprite == null || spritePath != iconPath)
        {
            sprite = SpriteManager.GetSprite(iconPath, false);
            spritePath = iconPath;
        }
        return sprite;
    }

}
