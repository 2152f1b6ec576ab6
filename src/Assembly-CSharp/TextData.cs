/*
 * Converts display strings into shown text; only strings that start with '@' are changed. The '@'
 * is dropped, every text tag from textDic is swapped for its phrase, and then every key tag from
 * keyDic is swapped for the name of the key bound for a player. The order matters because the
 * phrases carry the "<O>" key tag. For example, "@<InteractionItem>" first becomes "按下 [<O>]
 * 键拾取道具", and then "<O>" is replaced with the key name for ControlKey.Interaction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 文本数据：以 "@" 开头的文本会替换其中的 &lt;标记&gt;
/// </summary>
public class TextData
{
    /// <summary>
    /// 文本中按键对应的玩家(为空时使用本地玩家)
    /// </summary>
    public static Player player;

    //文本标记
    private static Dictionary<string, string> textDic = new Dictionary<string, string>
    {
        { "<Death>", "死亡了" },
        { "<LevelLock>", "关卡未解锁" },
        { "<InteractionHelp>", "按下 [<O>] 键查看帮助" },
        { "<InteractionInfoBox>", "按下 [<O>] 键查看信息" },
        { "<InteractionItem>", "按下 [<O>] 键拾取道具" },
        { "<InteractionLoadGame>", "按下 [<O>] 键进入关卡" },
        { "<InteractionTransmit>", "按下 [<O>] 键传送" },
        { "<InteractionTreasureBox>", "按下 [<O>] 键打开宝箱" },
        { "<InteractionWin>", "按下 [<O>] 键通关" },
        { "<InteractionEditor>", "按下 [<O>] 键进入编辑器" },
        //编辑器教程（EditorTutorial）
        { "<ET_ReHelpLabel>", "重新查看教程" },
        { "<ET_ReHelp>", "按下 [F12] 可以再看一遍编辑器教程" },
        { "<ET_End>", "完成了！可以自由尝试，按下 [F12] 再看一遍教程" },
        { "<Move_Run>", "这个教程教你移动和缩放编辑器的视图" },
        { "<Move_Move>", "按住鼠标右键拖动，移动视图" },
        { "<Move_Scale>", "滚动鼠标滚轮，缩放视图" },
        { "<CreateUnit_Run>", "来放置一个单位吧！（点击继续）" },
        { "<CreateUnit_SelectObject>", "在放置面板中选择一个单位" },
        { "<CreateUnit_PlaceStart>", "在场景中点击，放置选中的单位" },
        { "<CreateUnit_PlaceEnd>", "放好了！点击 [测试] 试玩你的关卡" },
        { "<MoveUnit_Run>", "这个教程教你移动场景中的单位" },
        { "<MoveUnit_SelectObjectStart>", "点击场景中的一个单位，选中它" },
        { "<MoveUnit_SelectObject>", "点击 [移动]，再在新的位置点击，把它移过去" },
        { "<Delete_Run>", "这个教程教你删除单位" },
        { "<Delete_Explain>", "选中场景中的单位，或在放置面板中选择一种单位" },
        { "<Delete_1>", "点击 [删除]，删除选中的单位" },
        { "<Delete_2>", "按住 [Shift] 在场景中点击，删除这种单位" },
        { "<Rotate_Run>", "这个教程教你旋转单位" },
        { "<Rotate_Explain>", "点击场景中的一个单位，选中它" },
        { "<Rotate>", "点击 [旋转]，旋转选中的单位" },
        { "<Pointer_Run>", "这个教程教你让一个单位指向另一个单位" },
        { "<ET_PointerHelpLabel>", "指向" },
        { "<ET_PointerHelp>", "选中单位后，按住 [Alt] 点击另一个单位或位置，设置它的指向" },
        { "<Pointer_SelectObject>", "点击场景中的一个单位，选中它" },
        { "<Pointer_SetStart>", "按住 [Alt] 点击另一个单位，让选中的单位指向它" },
        { "<Skill_Run>", "这个教程教你设置单位的技能" },
        { "<ET_SkillHelpLabel>", "技能" },
        { "<ET_SkillHelp>", "选中单位后，在属性栏的 [技能] 页中增加或删除技能，双击技能设置它的值" },
        { "<Skill_SelectObject>", "点击场景中的一个单位，选中它" },
        { "<Skill_SelectSkillPanel>", "在属性栏中打开 [技能] 页" },
        { "<Skill_ADSkill>", "点击 [增加] 或 [删除]，修改它的技能" },
        { "<Depth_Run>", "这个教程教你使用深度" },
        { "<ET_DepthHelpLabel>", "深度" },
        { "<ET_DepthHelp>", "点击 [+] [-] 或按左右方向键改变深度，只有当前深度的单位可以编辑" },
        { "<Depth_SetStart>", "点击 [+] 或按 [←]，把深度设为 1" },
        { "<Depth_DeleteObject>", "现在的深度是 1：删除这一层的一个单位" },
        { "<Depth_Set>", "把深度设为 1" },
        { "<Path_Run>", "这个教程教你设置途径点" },
        { "<ET_PathHelpLabel>", "途径点" },
        { "<ET_PathHelp>", "放置途径点，按住 [Alt] 点击让它们依次指向下一个，单位会沿着它们移动" },
        { "<Path_Select>", "在放置面板中选择途径点" },
        { "<Path_Place>", "在场景中放置三个途径点" },
        { "<Path_Pointer>", "选中一个途径点，按住 [Alt] 点击下一个，把它们连起来" },
    };

    //按键标记
    private static Dictionary<string, ControlKey> keyDic = new Dictionary<string, ControlKey>
    {
        { "<O>", ControlKey.Interaction },
    };

    /// <summary>
    /// 获取显示的文本
    /// </summary>
    public static string GetText(string text)
    {
        // Null, empty, or unmarked text is returned as given, including null itself.
        if (text == null || text.Length <= 0 || text[0] != '@')
            return text;
        text = text.Substring(1);
        // No phrase contains another text tag, so one pass over the dictionary resolves them all,
        // in any order.
        foreach (KeyValuePair<string, string> kv in textDic)
            text = text.Replace(kv.Key, kv.Value);

        // The static player set by the caller wins. When it is null, the local player is used.
        Player p = player != null ? player : Player.GetLocalPlayer();
        // If there is no player or no player input, key tags such as "<O>" stay in the result as
        // literal text.
        if (p != null && p.GetPlayerInput() != null)
        {
            foreach (KeyValuePair<string, ControlKey> kv in keyDic)
                text = text.Replace(kv.Key, Tool.GetKeyCodeName(p.GetPlayerInput().GetKeyCode((int)kv.Value)));
        }
        return text;
    }
}
