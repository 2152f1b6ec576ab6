/*
 * Offers the variable types for the script editor as an enumeration of display names, each mapped
 * to a runtime type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VariableType : EnumValue
{
    /// <summary>
    /// The display names are the keys, and each maps a chosen name back to a C# type, from
    /// primitives to game and UI classes.
    /// </summary>
    public static Dictionary<string,Type> variableTypeDic = new Dictionary<string, Type>()
    {
        {"整数",typeof(int)},
        {"实数",typeof(float)},
        {"字符串",typeof(string)},
        {"布尔",typeof(bool)},


        {"精灵图片",typeof(Sprite)},
        {"单位",typeof(Unit)},
        {"单位组",typeof(UnitGroup)},
        {"单位数据",typeof(UnitData)},
        {"玩家",typeof(Player)},
        {"玩家组",typeof(PlayerGroup)},
        {"计时器",typeof(Timer)},
        {"计时器窗口",typeof(UI_TimerWindow)},
        {"二维向量",typeof(Vector2)},
        {"三维向量",typeof(Vector3)},

        {"关卡",typeof(Level)},
        {"漂浮文字",typeof(UI_FloatingText)},
        {"文本信息",typeof(UI_InfoPanel.UI_TextInfo)},
        {"信息框",typeof(UI_InfoBox)},
        {"选择框面板",typeof(UI_SelectBoxPanel)},
        {"选择框",typeof(UI_SelectBox)},
        {"对话框",typeof(UI_DialogBox)},
        {"声音",typeof(AudioSource)},
        {"声音数据",typeof(AudioClip)},
        {"技能",typeof(Skill)},
        {"技能数据",typeof(SkillData)},
        {"物品数据",typeof(ItemData)},
        {"背景数据",typeof(GameBackgroundData)},
        {"动画数据",typeof(AnimationData)},
        {"触发器",typeof(TriggerData)}
    };

    public VariableType()
    {
        // Copies the names into valueArray in the dictionary's enumeration order and selects the
        // first one as the default; each new instance rebuilds the array.
        valueArray = new string[variableTypeDic.Count];
        int i = 0;
        foreach (var k in variableTypeDic.Keys)
        {
            valueArray[i++] = k;
        }
        value = valueArray[0];
    }
}
