// Stand-in for the game's online server (not in the project): the OL part that Game_Online speaks over NetManager
// (frames of NetMessage JSON). A connection that sends "[CI]" joins a game level and gets "[SI]" (how often to
// upload); each "[OL_U]" (the player's recorded movement) goes to the other players of the same game level as "[S]",
// each "[OI]" (a chat line) as "[I]".
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

public class Ghosts
{
    class Player
    {
        public string gameID, levelID;
    }

    readonly Dictionary<Socket, Player> players = new Dictionary<Socket, Player>();

    // True when the message is an OL one (the connection's "[CI]" and all it sends after); it is handled here.
    public bool Takes(Socket s, JObject nm)
    {
        string type = (string)nm["type"];
        JToken data = nm["data"];
        lock (players)
        {
            if (type == "[CI]")
            {
                players[s] = new Player { gameID = (string)data?["gameID"], levelID = (string)data?["levelID"] };
                Send(s, "[SI]", new JObject
                {
                    ["updateFrame"] = 10,          // upload after 10 recorded actions
                    ["waitUpdateTime"] = 0.2f,     // or once the player stood still 0.2 s
                    ["updateTime"] = 0.5f,         // or 0.5 s after the last upload
                    ["maxRECWaitTime"] = 30f,      // a ghost without news for 30 s is removed
                    ["RECWaitTime"] = 0f,
                    ["maxInfoLength"] = 100,
                    ["openServerRECInfoSync"] = false,
                    ["isAdministrator"] = false,
                });
                return true;
            }
            if (!players.TryGetValue(s, out Player p)) return false;
            if (type == "[OL_U]")
            {
                p.gameID = (string)data?["gameID"] ?? p.gameID;
                p.levelID = (string)data?["levelID"] ?? p.levelID;
                Relay(s, p, "[S]", data?["uri"]);
            }
            else if (type == "[OI]")
            {
                Relay(s, p, "[I]", data);
            }
            return true;
        }
    }

    public void Leave(Socket s)
    {
        lock (players) players.Remove(s);
    }

    void Relay(Socket from, Player p, string type, JToken data)
    {
        foreach (var other in players.Where(o => o.Key != from && o.Value.gameID == p.gameID && o.Value.levelID == p.levelID).ToList())
        {
            try { Send(other.Key, type, data); }
            catch (SocketException) { players.Remove(other.Key); }
        }
    }

    static void Send(Socket s, string type, JToken data)
    {
        byte[] frame = GameServer.Frame(new JObject { ["type"] = type, ["data"] = data }.ToString(Newtonsoft.Json.Formatting.None));
        lock (s) s.Send(frame);
    }
}
