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
        if (text == null || text.Length <= 0 || text[0] != '@')
            return text;
        text = text.Substring(1);
        foreach (KeyValuePair<string, string> kv in textDic)
            text = text.Replace(kv.Key, kv.Value);

        Player p = player != null ? player : Player.GetLocalPlayer();
        if (p != null && p.GetPlayerInput() != null)
        {
            foreach (KeyValuePair<string, ControlKey> kv in keyDic)
                text = text.Replace(kv.Key, Tool.GetKeyCodeName(p.GetPlayerInput().GetKeyCode((int)kv.Value)));
        }
        return text;
    }
}
