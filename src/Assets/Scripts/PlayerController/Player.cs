/*
 * Represents one participant: it holds a PlayerInfo, the PlayerInput built from that info's key
 * layout, a score, and a respawn level, point and skill. PlayerManager adds the component and must
 * call SetPlayerInfo before the player is used, because the ID, name and input all come from that
 * info. Update polls input only for the local player, and units subscribe to that input through
 * Unit.SetPlayer. Respawn data is kept on the instance and in the game archive through SetSPD, and
 * ReSPD copies the archived point back onto the instance.
 */
using UnityEngine;

/// <summary>
/// 玩家：对应一个玩家信息，拥有按键输入、控制的单位、重生点和分数
/// </summary>
public class Player : MonoBehaviour
{
    /// <summary>
    /// 触发玩家（获得资源、胜利、重生等事件的玩家）
    /// </summary>
    public static Player triggerPlayer;

    /// <summary>
    /// 玩家控制的单位
    /// </summary>
    public UnitGroup uc = new UnitGroup();

    /// <summary>
    /// 联机时是否已经加载完毕
    /// </summary>
    public bool isLoadEnd;

    private PlayerInfo pi;
    private PlayerInput playerInput;
    private float score;

    private Level spawnLevel;//重生关卡
    private Vector2 spawnPoint;//重生点
    private SK_SaveSpawnPoint spawnPointSkill;//最后记录重生点的技能

    /// <summary>
    /// 设置玩家信息，创建对应按键布局的输入
    /// </summary>
    public void SetPlayerInfo(PlayerInfo pi)
    {
        this.pi = pi;
        name = "Player_" + pi.playerID;
        // PlayerInput.Create may return null for a key index; the player then has no input, and
        // Update does nothing.
        playerInput = PlayerInput.Create(pi.keyIndex);
        if (playerInput != null)
        {
            playerInput.SetPlayer(this);
        }
    }

    void Update()
    {
        //本地玩家读取按键，其他玩家的输入由网络同步
        if (playerInput != null && IsLocalPlayer)
        {
            playerInput.Update();
        }
    }

    /// <summary>
    /// 本机的玩家
    /// </summary>
    public static Player GetLocalPlayer()
    {
        Player[] players = PlayerManager.GetAllPlayer();
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i] != null && players[i].IsLocalPlayer)
            {
                return players[i];
            }
        }
        return null;
    }

    public static Player GetPlayer_ID(int id)
    {
        return PlayerManager.GetPlayer_ID(id);
    }

    public PlayerInfo GetPlayerInfo()
    {
        return pi;
    }

    public PlayerInput GetPlayerInput()
    {
        return playerInput;
    }

    public int GetPlayerID()
    {
        return pi.playerID;
    }

    /// <summary>
    /// 玩家在玩家列表中的位置
    /// </summary>
    public int GetPlayerIndex()
    {
        // This is the position in PlayerManager's live list, or -1 when the player is not in it,
        // so the value changes as players are added or removed.
        return PlayerManager.GetAllPlayerList().IndexOf(this);
    }

    public string GetPlayerName()
    {
        return pi.GetName();
    }

    public bool IsLocalPlayer
    {
        get { return pi != null && pi.IsLocalPlayer; }
    }

    /// <summary>
    /// 是否为主玩家（第一个玩家）
    /// </summary>
    public bool IsMainPlayer()
    {
        // Main player means first in PlayerManager's list, not player ID 0.
        return GetPlayerIndex() == 0;
    }

    /// <summary>
    /// 增加分数，竞速模式下同时显示在以玩家名字命名的资源上
    /// </summary>
    public void AddScore(float value)
    {
        score += value;
        // The score is mirrored only when a resource whose name equals the player's display name
        // exists; otherwise only the field changes.
        GameResourceData grd = GameResourceManager.GetResourceData(GetPlayerName());
        if (grd != null)
        {
            GameResourceManager.SetResource(grd, score);
        }
    }

    public float GetScore()
    {
        return score;
    }

    public void SetSpawnLevel(Level level)
    {
        spawnLevel = level;
    }

    public Level GetSpawnLevel()
    {
        return spawnLevel;
    }

    public void SetSpawnPoint(Vector2 pos)
    {
        spawnPoint = pos;
    }

    public Vector2 GetSpawnPoint()
    {
        return spawnPoint;
    }

    public void SetSpawnPointSkill(SK_SaveSpawnPoint sk)
    {
        spawnPointSkill = sk;
    }

    public SK_SaveSpawnPoint GetSpawnPointSkill()
    {
        return spawnPointSkill;
    }

    /// <summary>
    /// 设置重生点数据，并记录到存档中（保留上一个重生点用于回档）
    /// </summary>
    /// <param name="level">重生关卡</param>
    /// <param name="pos">重生点</param>
    /// <param name="id">重生点单位的ID</param>
    public void SetSPD(Level level, Vector2 pos, string id)
    {
        SetSpawnLevel(level);
        SetSpawnPoint(pos);

        GameArchiveData gad = GameData.GetInstance().Gad;
        // The archive's previous spawn point is shifted only when the unit ID or level differs, so
        // saving the same point twice (for example id "A" in the same level) keeps the older entry
        // for rollback.
        if (gad.spawnPointID != id || gad.spawnPointLevelID != level.ld.id)
        {
            gad.SetLastSPD();
        }
        gad.spawnPointID = id;
        gad.SpawnPointLevel = level;
        gad.SpawnPoint = pos;
    }

    /// <summary>
    /// 返回存档中的重生点（回档）
    /// </summary>
    public void ReSPD()
    {
        GameArchiveData gad = GameData.GetInstance().Gad;
        SetSpawnLevel(gad.SpawnPointLevel);
        SetSpawnPoint(gad.SpawnPoint);
    }
}
