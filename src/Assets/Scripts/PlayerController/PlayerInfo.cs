/*
 * Holds one player's session data and decides whether the local key layout applies to that player.
 */
using UnityEngine;
using Newtonsoft.Json;

public class PlayerInfo
{
    public string soketID;
    public bool isHost;
    public bool isNet;
    public string error;

    public int keyIndex;
    public int playerID;
    public int team = 1;

    public string name = string.Empty;
    /// <summary>
    /// Applies to IsLocalPlayer and keeps this computed value out of Json.NET serialization.
    /// </summary>
    [JsonIgnore]

    public bool IsLocalPlayer//判断应用哪个按键布局
    {
        get
        {
            if (isNet == false)
            {
                return true;
            }
            else if (soketID == NetManager.GetInstance().GetNetID())
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Fills an empty name from the current user info once and caches it in the field. When no user
    /// info exists, the empty or null name is returned.
    /// </summary>
    public string GetName()
    {
        if (name == null || name.Length <= 0)
        {
            if (User.GetUserInfo() != null)
            {
                name = User.GetUserInfo().name;
            }
        }
        return name;
    }
}
