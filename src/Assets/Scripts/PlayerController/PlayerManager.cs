/*
 * Owns the Player components of the running game under one lazily created object that survives
 * scene loads. Create destroys all current players, builds one player per PlayerInfo (falling back
 * to local player 0), and then records their infos in gamePlayerInfoArray. Add and Remove change
 * the list directly and do not refresh that array. Lookups work by list index, player ID or
 * connection.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// 玩家管理器：创建、查找游戏中的玩家（跨场景存在）
/// </summary>
public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// 开始游戏时使用的玩家信息，为空时只有本机的第一个玩家
    /// </summary>
    public static PlayerInfo[] gamePlayerInfoArray;

    public List<Player> list = new List<Player>();

    private static PlayerManager instance;

    public static PlayerManager GetInstance()
    {
        // The Unity null check also recreates the manager when its object has been destroyed.
        if (!instance)
        {
            instance = new GameObject("PlayerManager").AddComponent<PlayerManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    /// <summary>
    /// 按玩家信息重新创建所有玩家，游戏的玩家信息随之更新
    /// </summary>
    public static void Create(PlayerInfo[] pis = null)
    {
        PlayerManager pm = GetInstance();
        for (int i = 0; i < pm.list.Count; i++)
        {
            if (pm.list[i])
            {
                // Destroy is deferred to the end of the frame, so the list is cleared right away
                // to keep destroyed players out of lookups.
                Destroy(pm.list[i].gameObject);
            }
        }
        pm.list.Clear();
        if (pis == null || pis.Length <= 0)
        {
            // With no infos, PlayerInfoManager.Get(0) returns or creates the local player with ID
            // 0 and key layout 0.
            pis = new PlayerInfo[] { PlayerInfoManager.GetInstance().Get(0) };
        }
        for (int i = 0; i < pis.Length; i++)
        {
            Add(pis[i]);
        }
        SetGamePlayerInfoArray();
    }

    /// <summary>
    /// 添加一个玩家
    /// </summary>
    public static Player Add(PlayerInfo pi)
    {
        PlayerManager pm = GetInstance();
        GameObject obj = new GameObject("Player");
        obj.transform.SetParent(pm.transform);
        Player player = obj.AddComponent<Player>();
        // SetPlayerInfo runs right after AddComponent and before any Update, so the player already
        // has its info and input when it is first polled.
        player.SetPlayerInfo(pi);
        pm.list.Add(player);
        return player;
    }

    /// <summary>
    /// 删除一个玩家
    /// </summary>
    public static void Remove(Player player)
    {
        if (player == null)
        {
            return;
        }
        GetInstance().list.Remove(player);
        Destroy(player.gameObject);
    }

    /// <summary>
    /// 用当前的玩家设置游戏的玩家信息
    /// </summary>
    public static void SetGamePlayerInfoArray()
    {
        List<Player> list = GetInstance().list;
        PlayerInfo[] pis = new PlayerInfo[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            pis[i] = list[i].GetPlayerInfo();
        }
        gamePlayerInfoArray = pis;
    }

    public static int GetPlayerCount()
    {
        return GetInstance().list.Count;
    }

    public static Player GetPlayer(int index)
    {
        List<Player> list = GetInstance().list;
        if (index < 0 || index >= list.Count)
        {
            return null;
        }
        return list[index];
    }

    /// <summary>
    /// 通过玩家ID获取玩家
    /// </summary>
    public static Player GetPlayer_ID(int id)
    {
        List<Player> list = GetInstance().list;
        for (int i = 0; i < list.Count; i++)
        {
            // The first match wins; when IDs are duplicated, later players are unreachable here.
            if (list[i].GetPlayerID() == id)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 通过连接获取联机的玩家
    /// </summary>
    public static Player GetPlayer_Net(Socket sk)
    {
        string id = NetManager.GetInstance().GetSocketID(sk);
        // A null socket ID means the connection is unknown; returning early avoids matching local
        // players, whose soketID is also null.
        if (id == null)
        {
            return null;
        }
        List<Player> list = GetInstance().list;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetPlayerInfo().soketID == id)
            {
                return list[i];
            }
        }
        return null;
    }

    public static Player[] GetAllPlayer()
    {
        return GetInstance().list.ToArray();
    }

    public static List<Player> GetAllPlayerList()
    {
        // Returns the manager's own list rather than a copy, so changes made by callers affect the
        // manager; GetAllPlayer returns an array copy instead.
        return GetInstance().list;
    }
}
