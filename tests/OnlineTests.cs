using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

// Online: the server stand-in (stubs/GameServer) on a free loopback port, and the program talking to it.
public class OnlineTests
{
    /// <summary>
    /// Port 0 lets the operating system choose a free port, which is then read back through
    /// server.Port. Passing a store reuses an existing data folder, so data outlives a restart.
    /// </summary>
    static GameServer StartServer(string store = null)
    {
        var server = new GameServer(store ?? HostProcess.NewDataFolder());
        server.Start(0);
        return server;
    }

    // The client's frame: "[L]" + length + "[T]{}[T]" + JsonTI; the reply is one frame of JsonTI.
    class Client : IDisposable
    {
        /// <summary>
        /// Each request sends one frame, and the reply is read as a 7-byte head followed by a JSON
        /// body.
        /// </summary>
        readonly Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        public Client(int port) { s.Connect("127.0.0.1", port); }
        public JObject Ask(object request)
        {
            s.Send(SocketReceive.GetSendBytes("[T]{}[T]" + JObject.FromObject(request)));
            // Bytes 3 to 6 of the head hold the body length as an Int32, read in the machine's
            // byte order by BitConverter.
            byte[] head = Read(7);
            return JObject.Parse(Encoding.UTF8.GetString(Read(BitConverter.ToInt32(head, 3))));
        }
        byte[] Read(int n)
        {
            byte[] b = new byte[n];
            // Receive can return fewer bytes than asked for, so it loops until exactly n bytes
            // have arrived.
            for (int got = 0; got < n;) got += s.Receive(b, got, n - got, SocketFlags.None);
            return b;
        }
        public void Dispose() { s.Close(); }
    }

    /// <summary>
    /// Opens one connection for a single request and closes it after the reply.
    /// </summary>
    static JObject Ask(GameServer server, object request)
    {
        using var c = new Client(server.Port);
        return c.Ask(request);
    }

    static string LogIn(GameServer server, string deviceKey)
    {
        // A [UI] request with a device key returns that key's user. The same key gives the same id
        // again, and a new key creates a new user.
        return (string)Ask(server, new { type = "[UI]", content = deviceKey })["userInfo"]["id"];
    }

    // Uploads a game folder the way FileTransfer does: the folder, then each file, the last one marked isEnd.
    static JObject Upload(GameServer server, string id, string user, string name, string gd = null)
    {
        var gid = new GameInfoData { id = id, user = user, name = name, author = "A", gd = gd };
        // The GameInfoData.gid file holds one encrypted line: the game info serialized inside a
        // JsonData wrapper.
        string gidLine = XJson.XEncrypt(XJson.ToJson(new JsonData { type = "GameInfoData", id = id, json = XJson.ToJson(gid) }));
        using var c = new Client(server.Port);
        // The folder request comes first, then the files, and only the reply to the isEnd entry is
        // returned, so a caller can check it for "error".
        c.Ask(new { type = "<GFT>", fti = new { isDirectory = true, name = "AG_" + id } });
        c.Ask(new { type = "<GFT>", fti = new { path = "AG_" + id, name = "GameInfoData.gid", data = Encoding.UTF8.GetBytes(gidLine) } });
        return c.Ask(new { type = "<GFT>", fti = new { path = "AG_" + id + "/Sprite", name = "a.png", data = new byte[] { 1, 2, 3 }, isEnd = true } });
    }

    // A whole game (PlayTests.MakeGame: ground, spikes, an exit) uploaded file by file the way FileTransfer does; its id.
    static string UploadGame(GameServer server, string name, string user = null, string difficulty = null)
    {
        // Builds a playable game on disk and uploads every file it contains, so the server holds a
        // complete game.
        string folder = PlayTests.MakeGame(HostProcess.NewDataFolder(), gd => { gd.gid.name = name; gd.gid.author = "甲"; gd.gid.user = user; gd.gid.gd = difficulty; });
        string id = GameEditor.GameFileToData<GameInfoData>(folder).id;
        string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
        using var c = new Client(server.Port);
        c.Ask(new { type = "<GFT>", fti = new { isDirectory = true, name = "AG_" + id } });
        for (int i = 0; i < files.Length; i++)
        {
            // A file directly in the folder gives "." and the path "AG_" + id. A file in "Sprite"
            // gives the path "AG_" + id + "/Sprite".
            string dir = Path.GetRelativePath(folder, Path.GetDirectoryName(files[i])).Replace('\\', '/');
            // Only the last file in GetFiles order carries isEnd.
            var fti = new { path = "AG_" + id + (dir == "." ? "" : "/" + dir), name = Path.GetFileName(files[i]), data = File.ReadAllBytes(files[i]), isEnd = i == files.Length - 1 };
            Assert.False(c.Ask(new { type = "<GFT>", fti }).ContainsKey("error"));
        }
        return id;
    }

    // The host's login: the device key it will send (its PlayerPrefs "[UserKey]").
    static string DataFolderWithKey(string deviceKey)
    {
        // The program run on this folder logs in with deviceKey, so a test can prepare that user
        // on the server first.
        string data = HostProcess.NewDataFolder();
        UnityEngine.Application.SetDataFolder(data);
        UnityEngine.PlayerPrefs.SetString("[UserKey]", deviceKey);
        return data;
    }

    [Fact]
    public void LogIn_EditProfile_LogOut_FromTheMainMenu()
    {
        GameServer server = StartServer();
        var (code, output) = HostProcess.RunOnline(HostProcess.NewDataFolder(), "127.0.0.1:" + server.Port,
            "step 180", "click 取消", "show",
            "click Canvas/MainMenu/User/UserButton", "step 60", "type NameInput 甲", "click 保存", "step 120", "show",
            "click 退出登入", "show", "quit");
        server.Stop();
        Assert.Equal(0, code);
        // Text before the first "show" lands in screens[0], so screens[1] is the first shown
        // screen.
        string[] screens = output.Split("scene: ");
        // A new user gets a default numbered name, and the first user the server meets is 玩家1.
        Assert.Contains("User/UserButton/NameText: 玩家1", screens[1]);
        Assert.Contains("User/UserButton/NameText: 甲", screens[2]);
        Assert.Contains("信息保存结束", screens[2]);
        Assert.Contains("User/UserButton/NameText: 未登入", screens[3]);
    }

    // The game hall's 查找 tab: [ 查找游戏 ] opens the find panel; a part of a name finds that game on the server only.
    [Fact]
    public void GameHall_FindGame_ByName_ListsTheServersGameOfThatName()
    {
        GameServer server = StartServer();
        string a = LogIn(server, "device-A");
        Upload(server, "g1", a, "跳跳乐");
        Upload(server, "g2", a, "别的游戏");
        var (code, output) = HostProcess.RunOnline(HostProcess.NewDataFolder(), "127.0.0.1:" + server.Port,
            "step 180", "click 取消", "click 开始游戏", "step 30", "click 查找", "step 10", "click [ 查找游戏 ]", "show",
            "type UI_GameFileFindPanel(Clone)/Name 跳跳", "click UI_GameFileFindPanel(Clone)/Confirm", "step 60", "show", "quit");
        server.Stop();
        Assert.Equal(0, code);
        string[] screens = output.Split("scene: ");
        Assert.Contains("UI_GameFileFindPanel(Clone)/Name [input]", screens[1]);
        Assert.Contains("Grid/AG_g1/GameName: 跳跳乐", screens[2]);
        Assert.DoesNotContain("别的游戏", screens[2]);
    }

    [Fact]
    public void ServerDown_TheLoginShowsTheCodesOwnErrorText()
    {
        // Without a server address the login cannot connect, and the program shows its own failure
        // text.
        var (code, output) = HostProcess.Run(HostProcess.NewDataFolder(), "step 500", "show", "quit");
        Assert.Equal(0, code);
        Assert.Contains("UI_InfoBox(Clone)/Label: 连接服务器失败！", output);
        Assert.Contains("服务器可能处于维护状态或者炸了,请稍后再试...", output);
    }

    [Fact]
    public void UploadedGame_IsFound_Downloaded_Ranked_Liked_AndMessaged()
    {
        string store = HostProcess.NewDataFolder();
        GameServer server = StartServer(store);
        string a = LogIn(server, "device-A"), b = LogIn(server, "device-B");
        Assert.NotEqual(a, b);
        // Logging in again with the same device key returns the same user.
        Assert.Equal(a, LogIn(server, "device-A"));
        Assert.False(Upload(server, "g1", a, "跳跳乐").ContainsKey("error"));

        // [FAGF] matches on part of the name, and a name that matches nothing gives an empty list.
        JObject found = Ask(server, new { type = "[FAGF]", gffi = new { name = "跳跳" } });
        Assert.Single(found["gfia"]["gfis"]);
        GameFileInfo gfi = found["gfia"]["gfis"][0].ToObject<GameFileInfo>();
        Assert.Equal("跳跳乐", gfi.GetData<GameInfoData>(gfi.gidJson).name);
        Assert.Empty(Ask(server, new { type = "[FAGF]", gffi = new { name = "没有" } })["gfia"]["gfis"]);

        using (var c = new Client(server.Port))
        {
            // The first [GFT_DATA] names the game and its folder. Each later bare request returns
            // the next entry, until a reply comes without "fti".
            var got = new[] { c.Ask(new { type = "[GFT_DATA]", content = "g1", url = "Games/AG_g1" }) }.ToList();
            while (got.Last()["fti"] != null) got.Add(c.Ask(new { type = "[GFT_DATA]" }));
            FileTransferInfo png = got.Select(r => r["fti"]?.ToObject<FileTransferInfo>()).First(f => f?.name == "a.png");
            // The entry path keeps the server folder name, matching the path given at upload.
            Assert.Equal("AG_g1/Sprite", png.path);
            Assert.Equal(new byte[] { 1, 2, 3 }, png.data);
        }

        Ask(server, new { type = "<SGI_C>", content = "g1", userInfo = new { id = a }, ci = new { time = 20f } });
        // B's 12.5 beats A's 20, so the reply reports a record, lists 玩家2 before 玩家1, and puts B
        // at rank 1.
        JObject win = Ask(server, new { type = "<SGI_C>", content = "g1", userInfo = new { id = b }, ci = new { time = 12.5f } });
        Assert.Equal("UREC", (string)win["content"]);
        RankingList rl = win["rl"].ToObject<RankingList>();
        Assert.Equal(new[] { "玩家2", "玩家1" }, rl.cis.Select(ci => ci.n));
        Assert.Equal(1, rl.playerRanking);

        Assert.Equal("Y", (string)Ask(server, new { type = "<Like>", label = "g1", content = b })["content"]);
        // The message content is "e1&L1&" followed by the message JSON, while reading it back
        // below uses "e1/L1".
        Ask(server, new { type = "<PM>", content = "e1&L1&" + JObject.FromObject(new { content = "好玩", userID = b, x = 1f, y = 2f }) });
        server.Stop();

        // The restarted server reads the same store folder, so the like, the record holder and the
        // message must have been written to disk.
        server = StartServer(store);   // what it was sent is kept in its folder
        ServerGameInfo sgi = Ask(server, new { type = "[SGI]", content = "g1", userID = a })["sgi"].ToObject<ServerGameInfo>();
        Assert.Equal(1, sgi.like);
        Assert.Equal("玩家2", sgi.wri.worldRecordName);
        JObject pm = Ask(server, new { type = "[PM]", content = "e1/L1", label = "L1" });
        Assert.Equal("好玩", XJson.ToObject<PlayerMessage.PMInfo>((string)pm["contents"][0]).content);
        server.Stop();
    }

    [Fact]
    public void ServerRules_RejectBadPaths_UnknownGames_AndKeepCloudSaves()
    {
        GameServer server = StartServer();
        string a = LogIn(server, "device-A");
        using (var c = new Client(server.Port))
        {
            c.Ask(new { type = "<GFT>", fti = new { isDirectory = true, name = "AG_g2" } });
            // A path climbing out of the game folder with ".." is refused.
            Assert.Equal("文件路径无效", (string)c.Ask(new { type = "<GFT>", fti = new { path = "AG_g2/../..", name = "x", value = "x" } })["error"]);
        }
        // "N" is the reply for a game id the server does not have.
        Assert.Equal("N", (string)Ask(server, new { type = "[GFT_DATA]", content = "none" })["content"]);
        Upload(server, "g3", a, "x");
        // The second upload reuses g3 under a different user and is refused.
        Assert.Equal("不能覆盖其他用户的游戏", (string)Upload(server, "g3", LogIn(server, "device-B"), "y")["error"]);
        Assert.False(Ask(server, new { type = "<Delete>", content = "Games/AG_g3", userID = a }).ContainsKey("error"));// its author's delete
        // Deleting a second time fails, because the first delete removed the game.
        Assert.Equal("游戏不存在", (string)Ask(server, new { type = "<Delete>", content = "Games/AG_g3", userID = a })["error"]);

        // A cloud save under key "k" comes back unchanged from [SAVE].
        Assert.False(Ask(server, new { type = "<SAVE>", userID = a, ssd = new { key = "k", json = "{\"time\":700}" } }).ContainsKey("error"));
        JObject save = Ask(server, new { type = "[SAVE]", userID = a });
        Assert.Equal("{\"time\":700}", (string)save["ssda"]["ssds"][0]["json"]);
        // An unknown request type is answered with an error naming it.
        Assert.Equal("未知请求：[NOPE]", (string)Ask(server, new { type = "[NOPE]" })["error"]);
        server.Stop();
    }

    // The showcase through the program's own menus, two data folders and one stand-in: A makes a game in the editor
    // (a row of bricks, the exit two grids to the right), fills its info, saves and uploads it (which first wins a test
    // play); B finds it by name in the online hall, downloads it, leaves a message, wins it, sees the ranking and likes
    // it; A opens the hall and the game again, then uploads it again from the editor (after another winning test play)
    // and clears B's record. Run once, shared by the three tests below.
    class Showcase
    {
        /// <summary>
        /// Each data folder belongs to one program user. upload, play, seen and again hold the
        /// output of the four runs, and found holds the server's search reply after A's upload.
        /// </summary>
        public string store = HostProcess.NewDataFolder(), a = HostProcess.NewDataFolder(), b = HostProcess.NewDataFolder(), upload, play, seen, again;
        public JObject found;
    }

    /// <summary>
    /// Lazy runs the four program runs once and gives the same result to every test that reads
    /// Value, even when those tests run in parallel.
    /// </summary>
    static readonly Lazy<Showcase> showcase = new Lazy<Showcase>(() =>
    {
        var s = new Showcase();
        GameServer server = StartServer(s.store);
        string at = "127.0.0.1:" + server.Port;
        // Every run gets a final "quit" so the program exits after its script.
        string Run(string data, params string[] commands) => HostProcess.RunOnline(data, at, commands.Append("quit").ToArray()).output;
        // A paints a row of bricks by dragging with Mouse0 held, places the exit, fills in the
        // game info, saves, and uploads. Uploading first plays the game, and walking right and
        // pressing E wins it.
        s.upload = Run(s.a, "step 180", "click 取消", "click 游戏编辑器", "step 30", "click 取消",
            "click 砖块", "pointer 594 314", "key down Mouse0", "pointer 640 314", "pointer 686 314", "pointer 732 314",
            "pointer 778 314", "pointer 824 314", "pointer 870 314", "key up Mouse0",
            "click 出口", "pointer 824 360", "key down Mouse0", "key up Mouse0", "click 取消选择",
            "click Top/GameInfo", "type GameName 跳跳乐", "type AuthorName 甲", "click GameType", "click 常规",
            "click GameDifficulty", "click 简单", "click Tool/Close", "click Top/Save", "click 保存游戏", "step 20",
            "click Top/Upload", "show", "click 确定", "step 60",
            "key down RightArrow", "step 50", "key up RightArrow", "key down E", "key up E", "step 20", "show",
            "click 返回", "step 120", "show");
        // Checked straight against the server, independent of what A's screens show.
        s.found = Ask(server, new { type = "[FAGF]", gffi = new { name = "跳跳乐" } });
        // B searches the hall for "跳跳" and downloads and starts the game. B leaves a message with
        // "ly", wins, then closes the ranking and likes the game.
        s.play = Run(s.b, "step 180", "click 取消", "click 在线大厅", "step 60",
            "type Top/UI_EditFrame(Clone)/EditNode/InputField 跳跳", "click 查找", "step 60", "show",
            "click Right/Download", "step 120", "click Right/Confirm", "step 30", "click GameHall/GameInfo/StartGame", "step 60",
            "key down Return", "key up Return", "type InfoInputBox/InputField ly 好玩 加油", "key down Return", "key up Return", "step 30",
            "key down RightArrow", "step 50", "key up RightArrow", "key down E", "key up E", "step 60", "show",
            "step 300", "click 确定", "click UI_RankingList(Clone)/Close", "click 评价", "click 赞", "step 30");
        s.seen = Run(s.a, "step 180", "click 取消", "click 在线大厅", "step 60", "show",
            "click Right/Download", "step 120", "click Right/Confirm", "step 30", "click GameHall/GameInfo/StartGame", "step 60", "show");
        // A loads the saved game in the editor and uploads it again. Because B holds a record, the
        // confirm box after the win is answered, which clears the record.
        s.again = Run(s.a, "step 180", "click 取消", "click 游戏编辑器", "step 30", "click Top/Load", "step 10", "click 跳跳乐", "click Right/Confirm", "step 20",
            "click Top/Upload", "click 确定", "step 60",
            "key down RightArrow", "step 50", "key up RightArrow", "key down E", "key up E", "step 20",
            "click 返回", "step 120", "click UI_Confirmed(Clone)/OK", "step 60", "show");
        // The server stops only after all four runs, so each run sees what the earlier ones
        // stored.
        server.Stop();
        return s;
    });

    [Fact]
    public void Editor_UploadsTheGame_AfterWinningItsTestPlay()
    {
        Showcase s = showcase.Value;
        string[] screens = s.upload.Split("scene: ");
        // Screens in order: the upload confirm box, the test play after winning, and the editor
        // after the upload finished.
        Assert.Contains("UI_Confirmed(Clone)/Label: 上传游戏？", screens[1]);
        Assert.StartsWith("Game\n", screens[2]);
        Assert.Contains("UI_WinPanel(Clone)/Label: 胜利！", screens[2]);
        Assert.StartsWith("GameEditor_", screens[3]);
        Assert.Contains("上传成功！", screens[3]);
        GameFileInfo gfi = s.found["gfia"]["gfis"].Single().ToObject<GameFileInfo>();
        GameInfoData gid = gfi.GetData<GameInfoData>(gfi.gidJson);
        Assert.Equal(("跳跳乐", "甲"), (gid.name, gid.author));
        // The uploaded level data sits in the store under Games/AG_ plus the id that the search
        // returned.
        Assert.True(File.Exists(Path.Combine(s.store, "Games", "AG_" + gid.id, "LevelDataArray.lda")));
    }

    [Fact]
    public void OtherUser_FindsByName_Downloads_Wins_AndTheRankingShowsThem()
    {
        Showcase s = showcase.Value;
        string[] screens = s.play.Split("scene: ");
        Assert.Contains("/Grid/AG_", screens[1]);
        Assert.Contains("GameName: 跳跳乐", screens[1]);
        // The download lands in B's data folder under GameFile/下载的游戏, as exactly one AG_ folder.
        Assert.Single(Directory.GetDirectories(Path.Combine(s.b, "GameFile", "下载的游戏"), "AG_*"));
        Assert.StartsWith("Game\n", screens[2]);
        Assert.Contains("添加留言成功！", screens[2]);
        Assert.Contains("UI_WinPanel(Clone)/Label: 胜利！", screens[2]);
        Assert.Contains("UI_RankingList(Clone)/Label: 跳跳乐 - 甲", screens[2]);
        Assert.Contains("UI_RankingListInfo(Clone)/Name: 玩家2", screens[2]);// B: the second user the stand-in met
        Assert.Contains("你的排名 - 1/1", screens[2]);
    }

    [Fact]
    public void Author_SeesTheOtherUsersLike_Record_AndMessage_AndClearsTheRecordOnUploadingAgain()
    {
        Showcase s = showcase.Value;
        string[] screens = s.seen.Split("scene: ");
        // A's own view shows B's like and B's world record.
        Assert.Contains("GameInfo/Like/Count: 1", screens[1]);
        Assert.Contains("GameInfo/Info/WR: 玩家2", screens[1]);
        Assert.StartsWith("Game\n", screens[2]);
        Assert.Contains("[玩家留言] / 好玩 加油", screens[2]);// the whole message after the command's space
        // Clearing is checked on the last run, where A uploaded again.
        Assert.Contains("UI_InfoBox(Clone)/Label: 清除完成！", s.again);// 是否清除纪录 (the ranking holds B's win) → 确定
    }

    // [AIA]: a user with a game on the server has one achievement unlocked, 成就等级 1: the Lv 1 skin opens, Lv 2 stays locked.
    [Fact]
    public void Achievements_AGameOnTheServerIsLevel1_AndTheLv1SkinOpens()
    {
        GameServer server = StartServer();
        string data = DataFolderWithKey("device-A");
        // The user logged in by device-A owns a game on the server, and the program run on that
        // key's folder sees it.
        Upload(server, "g1", LogIn(server, "device-A"), "跳跳乐");
        var (_, output) = HostProcess.RunOnline(data, "127.0.0.1:" + server.Port, "step 180", "click 取消", "click 皮肤", "step 30", "click >", "show", "quit");
        server.Stop();
        // The Lv 1 skin offers 应用 (apply), while the Lv 2 skin shows the level it still needs.
        Assert.Contains("Button/Text: 应用\nCanvas/SkinPanel/Grid/UI_SkinBox(Clone)/Button/Label: Player_Kid\n", output);
        Assert.Contains("Button/Text: 成就等级需到达 / Lv 2\nCanvas/SkinPanel/Grid/UI_SkinBox(Clone)/Button/Label: Player_LKid\n", output);
    }

    // The hall's 下载 fetches the files with [GFT_DATA] only: serving them counts the download and the 游玩记录 entry.
    [Fact]
    public void TwoDownloads_ShowDT2_AndTheGameIsInThePlayRecord()
    {
        GameServer server = StartServer();
        string id = UploadGame(server, "跳跳乐");
        var (_, output) = HostProcess.RunOnline(HostProcess.NewDataFolder(), "127.0.0.1:" + server.Port, "step 180", "click 取消", "click 在线大厅", "step 60",
            "click Right/Download", "step 120", "click Right/Download", "step 120", "show",
            "click Right/Cancel", "click Canvas/MainMenu/User/UserButton", "step 60", "click 游玩记录", "step 120", "show", "quit");
        server.Stop();
        string[] screens = output.Split("scene: ");
        // DT shows 2, counted from the two [GFT_DATA] fetches alone.
        Assert.Contains("Right/GameInfo/Info/DT: 2\n", screens[1]);
        Assert.Contains("Canvas/UI_GameFileSelectPanel(Clone)/Top/Left/SR/Grid/AG_" + id + "/GameName: 跳跳乐", screens[2]);
    }

    // An administrator (admInfo in the store) shares a level and moves it into a category added by <AD>: the hall shows
    // the category with that game alone; the sharer's follower sees the level in their 关注 list; then the administrator
    // deletes the game (管理 → 删除) from the stand-in.
    [Fact]
    public void SharedLevel_ReachesTheFollower_AndACategoryHoldsTheGameInTheHall()
    {
        string store = HostProcess.NewDataFolder();
        // The seeded store holds one administrator, "adm", whose admInfo has sl set, and maps
        // device-Adm to that user.
        File.WriteAllText(Path.Combine(store, "store.json"), "{\"users\":{\"adm\":{\"info\":{\"id\":\"adm\",\"name\":\"管理员\",\"admInfo\":{\"sl\":true}}}},\"deviceKeys\":{\"device-Adm\":\"adm\"}}");
        GameServer server = StartServer(store);
        string at = "127.0.0.1:" + server.Port, f = LogIn(server, "device-F");
        // User F follows adm, so F's follow list later shows what adm shares.
        Ask(server, new { type = "<LU>", userID = f, content = "adm" });
        string g1 = UploadGame(server, "跳跳乐", "adm"), g2 = UploadGame(server, "别的", "adm");
        // Adding a category needs administrator rights, so F is refused and adm succeeds.
        Assert.Equal("没有权限", (string)Ask(server, new { type = "<AD>", content = "精选", userID = f })["error"]);
        Assert.False(Ask(server, new { type = "<AD>", content = "精选", userID = "adm" }).ContainsKey("error"));
        var (_, admin) = HostProcess.RunOnline(DataFolderWithKey("device-Adm"), at, "step 180", "click 取消", "click 在线大厅", "step 60", "click SR/Grid/AG_" + g1, "step 30",
            "click Right/GameInfo/AO", "click 分享关卡", "click UI_Confirmed(Clone)/OK", "step 60", "show", "click UI_InfoBox(Clone)/OK",
            "click Right/GameInfo/AO", "click 分类", "step 60", "click UI_SelectBoxPanel(Clone)/Grid/精选", "step 60", "show", "click UI_InfoBox(Clone)/OK",
            "click Types/Grid/精选", "step 60", "show", "quit");
        var (_, follower) = HostProcess.RunOnline(DataFolderWithKey("device-F"), at, "step 180", "click 取消",
            "click Canvas/MainMenu/User/UserButton", "step 60", "click LikeList", "step 60", "show", "quit");
        var (_, delete) = HostProcess.RunOnline(DataFolderWithKey("device-Adm"), at, "step 180", "click 取消", "click 在线大厅", "step 60", "click SR/Grid/AG_" + g1, "step 30",
            "click Right/GameInfo/AO", "click 删除", "type UI_TextInputBox(Clone)/InputField 违规", "click UI_TextInputBox(Clone)/Confirm", "step 60", "show", "quit");
        server.Stop();
        string[] screens = admin.Split("scene: ");
        Assert.Contains("UI_InfoBox(Clone)/SR/Content: 分享关卡成功", screens[1]);
        Assert.Contains("UI_InfoBox(Clone)/SR/Content: 进行分类成功！", screens[2]);
        Assert.Contains("Left/Types/Grid/精选/Text: 精选", screens[3]);
        Assert.Contains("SR/Grid/AG_" + g1 + "/GameName: 跳跳乐", screens[3]);
        // The category holds only the game that was moved into it, g1, and not g2.
        Assert.DoesNotContain("AG_" + g2, screens[3]);
        Assert.Contains("UI_InfoBox(Clone)/SR/Content: 删除游戏成功！", delete);// 管理 → 删除, with its reason
        // The delete through the menus removes the game's folder from the store.
        Assert.False(Directory.Exists(Path.Combine(store, "Games", "AG_" + g1)));
        Assert.Contains("UI_InfoListPanel(Clone)/List/Grid/管理员 - [跳跳乐]/Text", follower);
    }

    // 取消跨平台登录: the device keys a login code moved to another user go back to their own user.
    [Fact]
    public void CrossPlatformLogin_IsCancelled_BackToTheDevicesOwnUser()
    {
        GameServer server = StartServer();
        string a = LogIn(server, "device-A"), b = LogIn(server, "device-B");
        // [LC] gives B a login code, and [ULC] with that code under A moves device-A to B.
        Ask(server, new { type = "[ULC]", content = (string)Ask(server, new { type = "[LC]", userID = b })["content"], userInfo = new { id = a } });
        JObject ui = (JObject)Ask(server, new { type = "[UI]", content = "device-A" })["userInfo"];
        // device-A now logs in as B, with AA keeping A's id.
        Assert.Equal((b, a), ((string)ui["id"], (string)ui["AA"]));
        Assert.False(Ask(server, new { type = "[CAA]", userInfo = ui }).ContainsKey("error"));
        // After [CAA] each device key is back with its own user, and a second [CAA] is refused.
        Assert.Equal(a, LogIn(server, "device-A"));
        Assert.Equal(b, LogIn(server, "device-B"));
        Assert.Equal("没有跨平台登录", (string)Ask(server, new { type = "[CAA]", userInfo = ui })["error"]);
        server.Stop();
    }

    // 自定义挑战: the official hall (its SK_CustomPassing unit, two loaders and the 通行检测 gate); the stand-in holds three
    // 简单 games (one challenge). The player asks for the list of challenge types, picks 简单 and 第1期, the three games
    // stand as entrances, each led by the one before; each is downloaded and played to its win, and then the gate, which
    // the hall hands the last entrance, lets the player through.
    [Fact]
    public void CustomChallenge_IsMadeOfStoredGames_ItsGamesPlay_AndTheGateOpensAfterTheLast()
    {
        GameServer server = StartServer();
        // Three 簡单-difficulty ("Easy") games, with no user, make up one challenge.
        foreach (string name in new[] { "第一关", "第二关", "第三关" }) UploadGame(server, name, null, "Easy");
        var play = new List<string> { "step 180", "click 取消", "click 自定义挑战", "step 60",
            "key down RightArrow", "step 22", "key up RightArrow", "key down E", "key up E", "step 60", "show",
            "click 简单", "step 60", "show", "click 第1期", "step 60", "show" };
        // Each pass walks to the next entrance, enters, crosses the level to the exit, wins, shows
        // the screen, and returns to the hall.
        for (int i = 0; i < 3; i++)// to the next entrance (3 cells on), in, over the spikes to the exit, won, back
            play.AddRange(new[] { "key down RightArrow", "step 36", "key up RightArrow", "step 10", "key down E", "key up E", "step 200", "show",
                "key down RightArrow", "step 80", "key up RightArrow", "key down E", "key up E", "step 10", "show", "click 返回", "step 200" });
        play.AddRange(new[] { "click 确定", "step 10", "key down RightArrow", "step 60", "key up RightArrow", "step 10", "show", "quit" });
        string data = HostProcess.NewDataFolder();
        var (_, output) = HostProcess.RunOnline(data, "127.0.0.1:" + server.Port, play.ToArray());
        string[] s = output.Split("scene: ");
        Assert.Contains("UI_SelectBoxPanel(Clone)/Label: 你想玩什么\nCanvas/UI_SelectBoxPanel(Clone)/Grid/UI_SelectBox(Clone)/Text: 简单\n", s[1]);
        Assert.Contains("UI_SelectBoxPanel(Clone)/Grid/UI_SelectBox(Clone)/Text: 第1期", s[2]);
        Assert.Contains("UI_FloatingText(Clone)/Text: 第一关 / 作者 - 甲", s[3]);
        Assert.Contains("UI_FloatingText(Clone)/Text: [ 简单 ] / 第1期", s[3]);
        Assert.Contains("GameLoader/Sprite [sprite]: window at 4.48, 1.28", s[3]);
        // Counting "window_close" as split pieces minus one gives 2: the entrances not yet opened.
        Assert.Equal(2, s[3].Split("GameLoader/Sprite [sprite]: window_close").Length - 1);// led by the first, not yet won
        Assert.Contains("名字：第一关", s[4]);
        Assert.Contains("Level - 1/Exit/Sprite", s[4]);
        Assert.Contains("UI_WinPanel(Clone)/Label: 胜利！", s[5]);
        Assert.Contains("名字：第三关", s[8]);
        Assert.Contains("UI_FloatingText(Clone)/Text: 第三关 / 作者 - 甲 /  / [ S ]", s[10]);
        Assert.Contains("[sprite]: Brick at 10.24, 1.28 alpha 0.25", s[10]);// the gate, passable
        // In "Player at 10.5, 1.28" the token at index 2 is "10.5,", so trimming the comma gives
        // x. That x must be past the gate at 10.24.
        Assert.True(float.Parse(s[10].Split("Player/Sprite [sprite]: ")[1].Split(' ')[2].TrimEnd(',')) > 10.24f, "the player did not pass the gate");
        // Each of the three played games was downloaded into the challenge's own folder under
        // GameFile.
        Assert.Equal(3, Directory.GetDirectories(Path.Combine(data, "GameFile", "自定义挑战", "简单", "第1期"), "AG_*").Length);

        // [CP_C]: three more 简单 games make a newer challenge, which "N" asks for
        Assert.Equal("N", (string)Ask(server, new { type = "[CP_C]", content = "简单", label = "第1期", count = 1 })["content"]);
        for (int i = 0; i < 3; i++) Upload(server, "n" + i, null, "新" + i, "Easy");
        Assert.Equal("Y", (string)Ask(server, new { type = "[CP_C]", content = "简单", label = "第1期", count = 1 })["content"]);
        // Asking [CP] with label "N" returns the newest challenge, 第2期, built from the three new
        // games.
        Assert.Equal("第2期", (string)Ask(server, new { type = "[CP]", content = "简单", label = "N" })["cpd"]["name"]);
        server.Stop();
    }
}
