/*
 * Serializable animation definition made of named AnimationInfoData entries. color is left out of
 * JSON, and lookups scan aidArray in order.
 */
using UnityEngine;

/// <summary>
/// 动画数据
/// </summary>
public class AnimationData : ObjectData
{
    /// <summary>
    /// 动画对象 - 颜色（设置后直接修改动画的颜色）
    /// </summary>

    [Newtonsoft.Json.JsonIgnore]
    public Color color;

    /// <summary>
    /// 动画信息
    /// </summary>
    public AnimationInfoData[] aidArray=new AnimationInfoData[0];

    public AnimationData()
    {
        this.name = "自定义动画";
    }

    public Color GetColor()
    {
        return this.color;
    }

    /// <summary>
    /// Uses the first icon path of the first entry; it returns null when there is no entry or no
    /// path.
    /// </summary>
    public Sprite GetSprite()
    {
        if (aidArray != null && aidArray.Length>0)
        {
           if (aidArray[0].iconPath!=null && aidArray[0].iconPath.Length>0)
            {
                return SpriteManager.GetSprite(aidArray[0].iconPath[0]);
            }
        }

        return null;
    }


    /// <summary>
    /// Returns the first entry whose name matches exactly, or null when none does or aidArray is
    /// null.
    /// </summary>
    public AnimationInfoData GetAnimationInfoData(string name)
    {
        if (this.aidArray != null)
        {
            for (int i = 0; i < aidArray.Length; i++)
            {
                if (aidArray[i].name == name)
                {
                    return this.aidArray[i];
                }
            }
        }

        return null;
    }

}
