/*
 * Holds the editable settings of one unit kind and answers questions the editor and game ask about
 * it. Info attributes give each field its display name, and SetType names the enum or picker type
 * used to edit it. The id doubles as the unit type. GetSprite caches the resolved icon and
 * re-resolves it only when iconPath changes, falling back to the animation's sprite when no icon
 * is set. GetMaxPlaceNumber and PlaceDetection behave differently in the world editor mode, and
 * the skill helpers resolve skill ids through the game's skill table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 单位数据：放置单位(PlaceUnitData.type)与游戏中的单位(Unit)由它创建
/// </summary>
[FunctionClassInfo(Name = "单位数据")]
public class UnitData : ObjectData
{
    public class UnitTypeValue : EnumValue
    {
        public UnitTypeValue()
        {
            valueArray = new string[] { "Unit", "PU", "MU", "CU" };
        }
    }

    /// <summary>
    /// 单位类型：Unit(普通单位) PU(物理单位) MU(移动单位) CU(角色单位)
    /// </summary>
    [Info(Name = "单位类型", SetType = typeof(UnitTypeValue))]
    public string unitType = "Unit";
    /// <summary>
    /// 预制体路径(Data.UnitPath目录下)
    /// </summary>
    public string path = "Sprite";
    [Info(Name = "图标", SetType = typeof(Sprite))]
    public string iconPath = string.Empty;
    [Info(Name = "动画", SetType = typeof(AnimationData))]
    public string animationPath;
    [Info(Name = "颜色")]
    public ColorData colorData = new ColorData(255, 255, 255, 255);
    [Info(Name = "宽度")]
    public float width = 64;
    [Info(Name = "高度")]
    public float height = 64;
    [Info(Name = "图片绘制模式")]
    public SpriteDrawMode sdm = SpriteDrawMode.Simple;
    [Info(Name = "层")]
    public string layer;
    [Info(Name = "目标类型")]
    public string targetType;
    [Info(Name = "技能")]
    public string[] skill = new string[0];
    [Info(Name = "碰撞器")]
    public ColliderData colliderData = new ColliderData();
    [Info(Name = "刚体")]
    public RigidbodyData rigidbodyData = new RigidbodyData();
    [Info(Name = "初始激活")]
    public bool active = true;
    [Info(Name = "放置时碰撞检测")]
    public bool usePlaceCollision = true;
    [Info(Name = "可设置大小")]
    public bool canSetSize = true;
    [Info(Name = "最大放置数量")]
    public int maxPlaceNumber = -1;
    [Info(Name = "不会重置")]
    public bool disUnitRe;
    [Info(Name = "总是重置")]
    public bool useUnitRe;
    [Info(Name = "在编辑器中隐藏")]
    public bool hide;

    [JsonIgnore]
    public string type
    {
        get { return id; }
    }

    public UnitData()
    {
        name = "自定义单位";
    }

    public Vector2 GetSize()
    {
        return new Vector2(width, height);
    }

    private Sprite sp;
    private string lastIconPath;

    public Sprite GetSprite()
    {
        // Re-resolves only when iconPath differs from the value last used or nothing is cached. A
        // change to animationPath alone does not refresh a cached sprite.
        if (iconPath != lastIconPath || sp == null)
        {
            // With an empty icon and an animation set, the animation's sprite is used. If the
            // animation table is missing, the else branch looks up the empty iconPath instead.
            if (string.IsNullOrEmpty(iconPath) && animationPath != null && GameData.GetInstance().ada != null)
            {
                AnimationData ad = GameData.GetInstance().ada.GetAnimationData(animationPath);
                sp = ad != null ? ad.GetSprite() : null;
            }
            else
            {
                sp = SpriteManager.GetSprite(iconPath);
            }
            lastIconPath = iconPath;
        }
        return sp;
    }

    /// <summary>
    /// 最大放置数量，-1为不限制。世界模式下由可用单位表决定("id:数量")
    /// </summary>
    public int GetMaxPlaceNumber()
    {
        if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
        {
            // Entries read id:count. For id Brick, Brick:3 returns 3, while plain Brick or Brick:x
            // returns maxPlaceNumber. An unlisted unit or a null list returns 0.
            string[] canUse = GameData.GetInstance().Gatd.ead.canUseUnitData;
            if (canUse == null)
            {
                return 0;
            }
            for (int i = 0; i < canUse.Length; i++)
            {
                string[] s = canUse[i].Split(':');
                if (s[0] == id)
                {
                    int n;
                    if (s.Length > 1 && int.TryParse(s[1], out n))
                    {
                        return n;
                    }
                    return maxPlaceNumber;
                }
            }
            return 0;
        }
        return maxPlaceNumber;
    }

    /// <summary>
    /// 放置检测：当前编辑器模式下是否允许放置
    /// </summary>
    public bool PlaceDetection()
    {
        if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
        {
            return EditorManager.IsAvailableData(typeof(UnitData), this);
        }
        return true;
    }

    public void AddTargetType(string tt)
    {
        // Returns early when TargetTypeManager reports tt already present, so repeated calls add
        // nothing. Otherwise tt is appended after a comma, so A and then B gives A,B.
        if (TargetTypeManager.Detection(targetType, tt))
        {
            return;
        }
        if (string.IsNullOrEmpty(targetType))
        {
            targetType = tt;
        }
        else
        {
            targetType += "," + tt;
        }
    }

    public bool ContainsSkill(Type skillType)
    {
        if (skill == null)
        {
            return false;
        }
        for (int i = 0; i < skill.Length; i++)
        {
            SkillData sd = GameData.GetInstance().sda.GetSkillData(skill[i]);
            // An id with no skill record is compared as a type name itself, so skill may hold
            // skill data ids or bare skill type names.
            string skType = sd != null ? sd.type : skill[i];
            if (skType == skillType.Name)
            {
                return true;
            }
        }
        return false;
    }

    public SkillData[] GetSkillArray()
    {
        List<SkillData> list = new List<SkillData>();
        if (skill != null)
        {
            for (int i = 0; i < skill.Length; i++)
            {
                // Ids with no skill record are dropped, so the result can be shorter than skill.
                SkillData sd = GameData.GetInstance().sda.GetSkillData(skill[i]);
                if (sd != null)
                {
                    list.Add(sd);
                }
            }
        }
        return list.ToArray();
    }
}
