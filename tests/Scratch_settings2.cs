using System.IO;
using UnityEngine;
using Xunit;
public class Scratch_settings2
{
    [Fact]
    public void Scratch()
    {
        string data = HostProcess.NewDataFolder();
        PlayTests.MakeGame(data);
        GameInfoData gid = GameData.GetInstance().gid;
        string storeDir = HostProcess.NewDataFolder();
        var store = new Store(storeDir);
        store.games[gid.id] = new Store.Game { id = gid.id, gidJson = XJson.ToJson(new JsonData { type = "GameInfoData", id = gid.id, json = XJson.ToJson(gid) }) };
        store.Save();
        var server = new GameServer(storeDir);
        server.Start(0);
        Host.Start(data, "127.0.0.1:" + server.Port);
        var log = new System.Text.StringBuilder();
        foreach (string c in File.ReadAllLines("/tmp/s2-cmds.txt"))
        {
            if (c == "pos") { log.AppendLine("player " + Unit.GetPlayerUnit()?.GetPos() + " ghost " + Object.FindObjectOfType<UnitPlayback>()?.transform.position); continue; }
            log.Append("> " + c + "\n" + Host.Run(c));
        }
        File.WriteAllText("/tmp/s2-out.txt", log.ToString());
        server.Stop();
    }
}
