/*
 * Wraps a list of players; GetAllPlayer fills a new group with a snapshot of PlayerManager's
 * current players.
 */
using System.Collections.Generic;

/// <summary>
/// 玩家组
/// </summary>
public class PlayerGroup
{
    public List<Player> list = new List<Player>();

    /// <summary>
    /// 包含所有玩家的玩家组
    /// </summary>
    public static PlayerGroup GetAllPlayer()
    {
        PlayerGroup pg = new PlayerGroup();
        pg.list.AddRange(PlayerManager.GetAllPlayerList());
        return pg;
    }
}
