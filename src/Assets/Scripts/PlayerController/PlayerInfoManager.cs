/*
 * Keeps the PlayerInfo entries for local and networked players in a lazily built singleton. The
 * first GetInstance call loads saved entries from InternalData and keeps only the local ones, and
 * SavePlayerInfo writes back only local ones. Local entries are found by player ID through Get.
 * Networked entries are matched by socket ID through Add, Replace, Remove and Get_Net, and
 * SetPlayerInfoArray replaces the whole list.
 */
using System.Collections.Generic;
using System.Net.Sockets;

/// <summary>
/// 玩家信息管理：本机与联机大厅中的玩家信息
/// </summary>
public class PlayerInfoManager
{
    private const string KEY = "[PlayerInfo]";

    private List<PlayerInfo> list = new List<PlayerInfo>();

    private static PlayerInfoManager instance;

    public static PlayerInfoManager GetInstance()
    {
        if (instance == null)
        {
            instance = new PlayerInfoManager();
            //读取保存的本机玩家信息
            PlayerInfo[] pis = InternalData.Load<PlayerInfo[]>(KEY);
            if (pis != null)
            {
                for (int i = 0; i < pis.Length; i++)
                {
                    // Null entries and networked entries left in the save are skipped, so a fresh
                    // session starts with local players only.
                    if (pis[i] != null && !pis[i].isNet)
                    {
                        instance.list.Add(pis[i]);
                    }
                }
            }
        }
        return instance;
    }

    /// <summary>
    /// 保存本机的玩家信息
    /// </summary>
    public void SavePlayerInfo()
    {
        List<PlayerInfo> localList = list.FindAll(pi => !pi.isNet);
        InternalData.Save(KEY, localList.ToArray());
    }

    public void Clear()
    {
        list.Clear();
    }

    /// <summary>
    /// 通过玩家ID获取玩家信息，没有时创建一个使用同序号按键的玩家
    /// </summary>
    public PlayerInfo Get(int id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].playerID == id)
            {
                return list[i];
            }
        }
        PlayerInfo pi = new PlayerInfo();
        pi.playerID = id;
        pi.keyIndex = id;
        // A missing ID is created on demand and uses the key layout of the same index; for ID 1
        // the name gets the suffix 2, while ID 0 keeps the default name.
        if (id > 0)
        {
            pi.name = "玩家" + (id + 1);
        }
        list.Add(pi);
        return pi;
    }

    /// <summary>
    /// 本机在联机中的玩家信息
    /// </summary>
    public PlayerInfo Get_Net()
    {
        string netID = NetManager.GetInstance().GetNetID();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].soketID == netID)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 添加玩家信息（联机加入的玩家），同一连接的信息会被替换
    /// </summary>
    public void Add(PlayerInfo pi)
    {
        int index = IndexOf(pi.soketID);
        if (index >= 0)
        {
            // A known connection keeps its slot and the incoming playerID unchanged, without the
            // unique-ID step below.
            list[index] = pi;
            return;
        }
        //分配不重复的玩家ID
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].playerID >= pi.playerID)
            {
                pi.playerID = list[i].playerID + 1;
            }
        }
        list.Add(pi);
    }

    /// <summary>
    /// 更新玩家信息
    /// </summary>
    public void Replace(PlayerInfo pi)
    {
        int index = IndexOf(pi.soketID);
        if (index >= 0)
        {
            list[index] = pi;
        }
        else
        {
            Add(pi);
        }
    }

    /// <summary>
    /// 删除连接对应的玩家信息
    /// </summary>
    public void Remove(Socket sk)
    {
        int index = IndexOf(NetManager.GetInstance().GetSocketID(sk));
        if (index >= 0)
        {
            list.RemoveAt(index);
        }
    }

    public PlayerInfo[] GetPlayerInfoArray()
    {
        return list.ToArray();
    }

    public void SetPlayerInfoArray(PlayerInfo[] pis)
    {
        list.Clear();
        if (pis != null)
        {
            list.AddRange(pis);
        }
    }

    private int IndexOf(string soketID)
    {
        // Entries without a socket ID, such as local players, never match.
        if (soketID == null)
        {
            return -1;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].soketID == soketID)
            {
                return i;
            }
        }
        return -1;
    }
}
