/*
 * Keeps an optional list of players and rewrites the player text from it every LateUpdate. When
 * the list is empty, it falls back to the local player list from PlayerInfoManager. The IP line
 * appears only through SetNet and is hidden again whenever the panel is disabled.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// 玩家信息面板：显示游戏大厅里的玩家(名字、主机、错误)和主机IP
public class UI_PlayerInfoPanel : MonoBehaviour
{
    public Text playerText;
    public Text ipText;

    private List<PlayerInfo> list = new List<PlayerInfo>();
    private StringBuilder sb = new StringBuilder();

    void OnDisable()
    {
        ipText.gameObject.SetActive(false);
    }

    public void Add(PlayerInfo pi)
    {
        list.Add(pi);
    }

    public void Set(PlayerInfo[] pis)
    {
        Clear();
        if (pis != null)
        {
            list.AddRange(pis);
        }
    }

    public void Clear()
    {
        list.Clear();
    }

    // 没有设置过玩家时就是本机的玩家
    public PlayerInfo[] GetAllPlayerInfo()
    {
        // An empty list, including after Set(null), means the shown players come from
        // PlayerInfoManager.
        if (list.Count > 0)
        {
            return list.ToArray();
        }
        return PlayerInfoManager.GetInstance().GetPlayerInfoArray();
    }

    // 联机时显示主机IP
    public void SetNet(bool isHost)
    {
        ipText.gameObject.SetActive(isHost);
    }

    public void SetIP(string ip)
    {
        ipText.text = "主机IP：" + ip;
    }

    void LateUpdate()
    {
        PlayerInfo[] pis = GetAllPlayerInfo();
        // Resetting the length reuses one builder every frame.
        sb.Length = 0;
        for (int i = 0; i < pis.Length; i++)
        {
            // Players are numbered from 1 in array order. A host in the second entry renders as
            // "P2：name [主机]" with the tag in yellow, followed by any error in red.
            sb.Append("P").Append(i + 1).Append("：").Append(pis[i].GetName());
            if (pis[i].isHost)
            {
                sb.Append(" <color=yellow>[主机]</color>");
            }
            if (pis[i].error != null)
            {
                sb.Append(" <color=red>").Append(pis[i].error).Append("</color>");
            }
            sb.Append('\n');
        }
        playerText.text = sb.ToString();
    }
}
