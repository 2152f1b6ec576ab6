/*
 * Runs two copies of the program on this machine against a GameServer started in this process.
 * Each copy is a Program that sends commands one at a time and waits for each to finish. Until
 * polls one program's screen and, through the other field, steps the other program between looks.
 * Only the Online test uploads an official game record first, over a raw socket. It uses the
 * framing of SocketReceive.GetSendBytes for sending, and Read for replies: a 7-byte head, then the
 * body. The relay test talks to the server only through such raw sockets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using Xunit;

// Two programs on this machine: LAN (one hosts, the other finds it and joins) and OL (ghosts and chat through the
// server stand-in).
public class LanTests
{
    // One host program driven command by command: each command is followed by an unknown one, whose help line
    // ("commands: ...") marks that the command has run.
    class Program : IDisposable
    {
        readonly Process p;
        readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// The number of commands sent so far, which is also the number of "commands:" help lines
        /// expected in the output.
        /// </summary>
        int marks;
        /// <summary>
        /// Until steps this other program between looks, so it keeps advancing while this one
        /// polls.
        /// </summary>
        public Program other;   // the other program on this machine: runs on while this one waits

        public Program(string server)
        {
            // Each program gets its own fresh data folder.
            var psi = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\" --data \"" + HostProcess.NewDataFolder() + "\" --server " + server)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            p = Process.Start(psi);
            // Lines arrive on a reader thread, so every access to output is locked.
            p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            // The error stream is read and dropped.
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        public string Do(string command)
        {
            // Only text printed after this point belongs to the command's answer.
            int from;
            lock (output) from = output.Length;
            p.StandardInput.WriteLine(command);
            p.StandardInput.WriteLine("?");
            marks++;
            // Polls every 50 ms, up to 1200 times, so about 60 s before giving up.
            for (int i = 0; i < 1200; i++)
            {
                lock (output)
                {
                    string s = output.ToString();
                    // Only lines that begin with "commands:" count. With marks at 3, the answer is
                    // ready once the third help line appears.
                    if (Regex.Matches(s, "^commands:", RegexOptions.Multiline).Count >= marks)
                        return s.Substring(from, s.IndexOf("commands:", from) - from);
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no answer to " + command);
        }

        // Shows the screen until it holds the text, running the retry command between looks (bounded).
        public string Until(string text, string retry = "step 20")
        {
            return Until(s => s.Contains(text), text, retry);
        }

        public string Until(Func<string, bool> ok, string what, string retry = "step 20")
        {
            string screen = null;
            // Up to 60 rounds. Each round shows the screen, runs retry, steps the other program 20
            // frames and sleeps 50 ms.
            for (int i = 0; i < 60; i++)
            {
                screen = Do("show");
                if (ok(screen)) return screen;
                Do(retry);
                other?.Do("step 20");
                Thread.Sleep(50);
            }
            throw new Xunit.Sdk.XunitException("never shown: " + what + "\n" + screen);
        }

        public void Dispose()
        {
            // A program that still runs is asked to quit, and killed if it has not ended within 10
            // s.
            if (!p.HasExited)
            {
                p.StandardInput.WriteLine("quit");
                if (!p.WaitForExit(10000)) p.Kill();
            }
            p.Dispose();
        }
    }

    static GameServer StartServer()
    {
        var server = new GameServer(HostProcess.NewDataFolder());
        // Tests reach the server through server.Port, not through a fixed number.
        server.Start(0);
        return server;
    }

    // Logged in (the first program is 玩家1, the next 玩家2), the cloud-save question answered.
    static Program Start(GameServer server, string name)
    {
        var p = new Program("127.0.0.1:" + server.Port);
        // Waits for the logged-in name before expecting the cloud-sync question.
        p.Until("NameText: " + name);
        p.Until("是否启用云同步");
        p.Do("click 取消");
        return p;
    }

    // The official games installed by the main menu's 世界 button.
    static void InstallGames(Program p)
    {
        p.Do("click 世界");
        // The installed list appears once the 世界 entry is shown.
        p.Until("UI_GameInfoBox(Clone)/Name: 世界");
    }

    // Where the screen shows the first sprite whose line matches: "at x, y".
    static string At(string screen, string pattern)
    {
        // pattern is a regular expression, so callers escape brackets and parentheses. A line
        // "Player/Sprite [sprite]: X at 1.28, 1.26" gives "1.28, 1.26"; with no matching line the
        // result is empty.
        return Regex.Match(screen, pattern + @"[^\n]* at (-?[\d.]+, -?[\d.]+)").Groups[1].Value;
    }

    [Fact]
    public void Lan_OneHosts_TheOtherFindsAndJoins_TheHostStartsTheGame_AndMovesShowOnBothSides()
    {
        GameServer server = StartServer();
        using Program a = Start(server, "玩家1"), b = Start(server, "玩家2");
        // Linking both ways lets either program's Until keep the other one running.
        a.other = b;
        b.other = a;
        InstallGames(a);
        InstallGames(b);

        a.Do("click 局域网");
        a.Do("click 创建主机");
        Assert.Contains("PlayerInfoPanel/IPText: 主机IP：", a.Until("PlayerText: P1：玩家1 <color=yellow>[主机]</color>"));
        b.Do("click 局域网");
        // Retries 搜索主机 until the host shows up, then takes the entry's name from its path. The
        // digits after "- " vary, so they are read rather than written in.
        string found = Regex.Match(b.Until("玩家1 的游戏 - ", "click 搜索主机"), @"HostList/Grid/(玩家1 的游戏 - [\d.]+)/").Groups[1].Value;
        b.Do("click HostList/Grid/" + found);
        a.Until("P1：玩家1 <color=yellow>[主机]</color> / P2：玩家2");
        b.Until("P1：玩家1 <color=yellow>[主机]</color> / P2：玩家2");

        a.Do("click GameHall/GameInfo/SelectGame");
        // The host picks the game through the selection panel, from 本地游戏 down to Confirm.
        foreach (string c in new[] { "本地游戏", "官方", "新世界", "AG_NewWorld", "Right/Confirm" }) a.Do("click " + c);
        // The joined side sees the host's choice without selecting anything.
        b.Until("GameInfo/NameText: 新世界");
        a.Do("click GameHall/GameInfo/StartGame");
        // Each side shows the other player's floating name once the game has started on both.
        a.Until("UI_FloatingText(Clone)/Text: 玩家2");
        b.Until("UI_FloatingText(Clone)/Text: 玩家1");

        a.Do("key down RightArrow");
        a.Do("step 30");
        a.Do("key up RightArrow");
        string moved = At(a.Do("show"), "Player/Sprite");   // the host's player is the first
        // 1.28, 1.26 is the unmoved position, the same one the Online test expects of B's own
        // player.
        Assert.NotEqual("1.28, 1.26", moved);
        b.Until(s => At(s, "Player/Sprite") == moved, "the host's move");

        b.Do("key down LeftArrow");
        b.Do("step 30");
        b.Do("key up LeftArrow");
        // The first Player/Sprite match is the host's player, so the joined player's sprite is
        // told apart by its SanRen_MZ sprite name.
        string movedB = At(b.Do("show"), @"Player/Sprite \[sprite\]: SanRen_MZ");   // the joined player's
        // Holding left for 30 steps leaves the x value negative.
        Assert.StartsWith("-", movedB);
        a.Until(s => At(s, @"Player/Sprite \[sprite\]: SanRen_MZ") == movedB, "the joined player's move");

        // The text is typed between the first press of Return and its release, and a second press
        // follows.
        foreach (string c in new[] { "key down Return", "type InfoInputBox/InputField 大家好", "key up Return", "key down Return", "key up Return" }) a.Do(c);
        b.Until("UI_TextInfo(Clone)/Text: [玩家1]: 大家好");  // the host's first line: the joined side's info panel listens from the scene's start
        foreach (string c in new[] { "key down Return", "type InfoInputBox/InputField 你好", "key up Return", "key down Return", "key up Return" }) b.Do(c);
        a.Until("UI_TextInfo(Clone)/Text: [玩家2]: 你好");   // a line of the info panel, sent over the LAN
        server.Stop();
    }

    // The game's server record of an official game, as if uploaded: its GameInfoData file under AG_<id>.
    static string UploadOfficialGame(GameServer server, string officialPath)
    {
        string dir = HostProcess.NewDataFolder();
        // Same extraction as the main menu's install, done here only to read the game's file.
        new FastZip().ExtractZip(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "StreamingAssets", "GameFile.zip"), dir, null);
        byte[] gid = File.ReadAllBytes(Path.Combine(dir, officialPath, "GameInfoData.gid"));
        string line = Encoding.UTF8.GetString(gid).Split('\n')[0].TrimEnd('\r');
        // The first line of the file is passed to XJson.XDecrypt. Its "json" field holds another
        // JSON string, whose "id" names the server record.
        string id = (string)JObject.Parse((string)JObject.Parse(XJson.XDecrypt(line))["json"])["id"];
        using var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        s.Connect("127.0.0.1", server.Port);
        // Two transfer records: first the folder AG_<id>, then GameInfoData.gid inside it, marked
        // as the last. Json.NET writes the data bytes as base64.
        foreach (object fti in new object[] { new { isDirectory = true, name = "AG_" + id }, new { path = "AG_" + id, name = "GameInfoData.gid", data = gid, isEnd = true } })
        {
            s.Send(SocketReceive.GetSendBytes("[T]{}[T]" + JObject.FromObject(new { type = "<GFT>", fti })));
            // Every reply is read, and none may carry an error.
            Assert.DoesNotContain("error", Encoding.UTF8.GetString(Read(s)));
        }
        return id;
    }

    static byte[] Read(Socket s)
    {
        byte[] head = new byte[7];
        // Receive may return fewer bytes than asked, so both reads loop until the count is
        // reached.
        for (int got = 0; got < 7;) got += s.Receive(head, got, 7 - got, SocketFlags.None);
        // The body length is the Int32 at offset 3 of the head, as BitConverter reads it.
        byte[] b = new byte[BitConverter.ToInt32(head, 3)];
        for (int got = 0; got < b.Length;) got += s.Receive(b, got, b.Length - got, SocketFlags.None);
        return b;
    }

    [Fact]
    public void Online_TwoPlayersOnOneLevel_SeeEachOthersGhostMove_AndChatLine()
    {
        GameServer server = StartServer();
        // The record is uploaded before either program starts.
        UploadOfficialGame(server, "官方/世界关卡/AG_World");
        using Program a = Start(server, "玩家1"), b = Start(server, "玩家2");
        a.other = b;
        b.other = a;
        foreach (Program p in new[] { a, b })
        {
            // 多人游戏 is turned on in the settings before the games are installed and the first one
            // is selected.
            foreach (string c in new[] { "设置", "UI_SetMenu(Clone)/OL", "UI_SetMenu(Clone)/Close" }) p.Do("click " + c);  // 多人游戏 on
            InstallGames(p);
            p.Do("click UI_GameInfoBox(Clone)/Select");
        }
        a.Until("已<color=yellow>开启</color>多人游戏模式");
        b.Until("已<color=yellow>开启</color>多人游戏模式");

        a.Do("key down RightArrow");
        a.Do("step 30");
        a.Do("key up RightArrow");
        a.Do("step 30");
        string moved = At(a.Do("show"), "Player/Sprite");
        Assert.NotEqual("1.28, 1.26", moved);
        // B's ghost of A, a UnitPlayback sprite, must reach the position A's own player shows.
        string screen = b.Until(s => At(s, @"UnitPlayback\(Clone\) \[sprite\]") == moved, "the ghost's move");
        Assert.Contains("UI_FloatingText(Clone)/Text: 玩家1", screen);   // the ghost's name
        Assert.Equal("1.28, 1.26", At(screen, "Player/Sprite"));          // B's own player stayed

        b.Do("key down Return");
        b.Do("type InfoInputBox/InputField 你好");
        b.Do("key up Return");
        b.Do("key down Return");
        b.Do("key up Return");
        // The chat line shows on the sender's own panel as well.
        Assert.Contains("UI_TextInfo(Clone)/Text: [玩家2]: 你好", b.Do("show"));
        a.Until("UI_TextInfo(Clone)/Text: [玩家2]: 你好");
        server.Stop();
    }

    // The relay's rules: before "[CI]" a connection is an ordinary client; movement and chat reach only the players of
    // the same game level, never the sender.
    [Fact]
    public void Relay_ReachesOnlyTheOtherPlayersOfTheSameLevel()
    {
        GameServer server = StartServer();
        Socket Join(string level)
        {
            // The 3 s timeout turns a missing reply into a failed test instead of a hang.
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 3000 };
            s.Connect("127.0.0.1", server.Port);
            // A joining message is sent as bare JSON, without the "[T]{}[T]" prefix the plain
            // client below uses.
            s.Send(SocketReceive.GetSendBytes(JObject.FromObject(new { type = "[CI]", data = new { gameID = "g", levelID = level } }).ToString()));
            Assert.Equal("[SI]", (string)JObject.Parse(Encoding.UTF8.GetString(Read(s)))["type"]);
            return s;
        }
        using Socket a = Join("L1"), b = Join("L1"), c = Join("L2");
        a.Send(SocketReceive.GetSendBytes(JObject.FromObject(new { type = "[OL_U]", data = new { gameID = "g", levelID = "L1", uri = new { playerID = "pa" } } }).ToString()));
        a.Send(SocketReceive.GetSendBytes(JObject.FromObject(new { type = "[OI]", data = new { content = "[甲]: hi" } }).ToString()));
        // b receives the movement as "[S]" and then the chat as "[I]", in the order a sent them.
        JObject ghost = JObject.Parse(Encoding.UTF8.GetString(Read(b))), chat = JObject.Parse(Encoding.UTF8.GetString(Read(b)));
        Assert.Equal("[S]", (string)ghost["type"]);
        Assert.Equal("pa", (string)ghost["data"]["playerID"]);
        Assert.Equal("[I]", (string)chat["type"]);
        Assert.Equal("[甲]: hi", (string)chat["data"]["content"]);
        // Neither the sender nor the player on the other level gets anything within 300 ms. A
        // timed-out Receive throws SocketException.
        foreach (Socket other in new[] { a, c })
        {
            other.ReceiveTimeout = 300;
            Assert.Throws<SocketException>(() => other.Receive(new byte[16]));
        }
        // This connection never sends "[CI]", so its "[OI]" is handled as a request from an
        // ordinary client.
        using var plain = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        plain.Connect("127.0.0.1", server.Port);
        plain.Send(SocketReceive.GetSendBytes("[T]{}[T]" + JObject.FromObject(new { type = "[OI]" })));
        Assert.Contains("\"error\"", Encoding.UTF8.GetString(Read(plain)));   // an ordinary client's unknown request
        server.Stop();
    }
}
