using System.IO;
using UnityEngine;
using Xunit;
static class Debug_ { public static StringWriter w; }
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
        var sw = new StringWriter(); System.Console.SetOut(sw); System.Console.SetError(sw); Debug_.w = sw;
        var server = new GameServer(storeDir);
        server.Start(0);
        Host.Start(data, "127.0.0.1:" + server.Port);
        var log = new System.Text.StringBuilder();
        foreach (string c in File.ReadAllLines("/tmp/s2-cmds.txt"))
        {
            if (c == "rawselect") { System.Linq.Enumerable.First(Object.FindObjectsOfType<UnityEngine.UI.Button>(), b => b.GetComponentInChildren<UnityEngine.UI.Text>()?.text == "选择").onClick.Invoke(); continue; }
            if (c == "pos") { var pu = Unit.GetPlayerUnit(); log.AppendLine("player " + pu?.GetPos() + " " + pu?.transform.position + " parent " + pu?.transform.parent?.name + " lp " + pu?.transform.localPosition + " active " + pu?.gameObject.activeInHierarchy + " upm.player " + (typeof(UnitPlaybackManager).GetField("playerUnit", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(UnitPlaybackManager.GetInstance()) as Unit)?.name + " same " + ((Unit)typeof(UnitPlaybackManager).GetField("playerUnit", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(UnitPlaybackManager.GetInstance()) == pu) + " ass " + (UnitPlaybackManager.GetInstance().GetCurrentUnitPlayback() == null ? null : typeof(UnitPlayback).GetField("assUnit", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(UnitPlaybackManager.GetInstance().GetCurrentUnitPlayback() ?? (object)Object.FindObjectOfType<UnitPlayback>()) as Unit)?.transform.position + " lvl " + LevelManager.CurrentLevel?.name + " ghost " + UnitPlaybackManager.GetInstance().GetCurrentUnitPlayback()?.transform.position + " gparent " + UnitPlaybackManager.GetInstance().GetCurrentUnitPlayback()?.transform.parent?.name); continue; }
            log.Append("> " + c + "\n" + Host.Run(c));
        }
        File.WriteAllText("/tmp/s2-out.txt", log.ToString()); File.WriteAllText("/tmp/s2-con.txt", sw.ToString());
        server.Stop();
    }
}
