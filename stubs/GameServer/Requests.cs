// Stand-in for the game's online server (not in the project): answers each request type the client sends, from the
// store, in the JsonTI fields the client reads. "[X]" types read, "<X>" types write; unknown types get an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Requests
{
    // Per connection: the address the client reached (sent back as the game server's address), the user its requests
    // last named and the upload / download in progress.
    public class Session
    {
        public string address;
        public int port;
        public string user;
        public string downloadID, countedID;
        public string uploadFolder;
        public Queue<string> download;
        public string downloadRoot;
        public int downloadCount;
    }

    const string ServerPath = "Games";
    readonly Store store;

    public Requests(Store store)
    {
        this.store = store;
    }

    public string Answer(JObject q, Session s)
    {
        JObject r = new JObject();
        string type = (string)q["type"];
        string content = (string)q["content"];
        string label = (string)q["label"];
        string userID = (string)q["userID"] ?? (string)q["userInfo"]?["id"];
        Console.WriteLine("request " + type + " " + content);
        if (userID != null) s.user = userID;
        switch (type)
        {
            // ---- users ----
            case "[C]":
                r["si"] = ServerInfo(s);
                break;
            case "[UI]":
                {
                    Store.User u = store.GetUser(store.deviceKeys.GetValueOrDefault(content ?? ""));
                    if (u == null)
                    {
                        string id = Guid.NewGuid().ToString("N");
                        u = new Store.User { info = new JObject { ["id"] = id, ["name"] = "玩家" + (store.users.Count + 1), ["iconID"] = null } };
                        store.users[id] = u;
                        store.deviceKeys[content] = id;
                        store.Save();
                    }
                    r["userInfo"] = UserInfo(u);
                    if (store.crossKeys.TryGetValue(content, out string own)) r["userInfo"]["AA"] = own; // logged in by a login code
                    r["si"] = ServerInfo(s);
                    s.user = (string)u.info["id"];
                }
                break;
            case "<UI>":
                {
                    Store.User u = store.GetUser(store.deviceKeys.GetValueOrDefault(content ?? ""));
                    if (u == null || (string)q["userInfo"]?["id"] != (string)u.info["id"]) { r["error"] = "账号不存在"; break; }
                    foreach (string f in new[] { "name", "iconID", "key" })
                        u.info[f] = q["userInfo"][f];
                    store.Save();
                    r["userInfo"] = UserInfo(u);
                    r["si"] = ServerInfo(s);
                }
                break;
            case "[GUI]":
                if (store.GetUser(content) == null) r["error"] = "用户不存在";
                else r["userInfo"] = UserInfo(store.GetUser(content));
                break;
            case "[URI]":
                r["count"] = store.GetUser(userID)?.follows.Contains(content) == true ? 1 : 0;
                break;
            case "<LU>":
                {
                    Store.User me = store.GetUser(userID);
                    if (me == null || store.GetUser(content) == null) r["error"] = "用户不存在";
                    else if (content == userID) r["error"] = "不能关注自己";
                    else if (me.follows.Contains(content)) r["error"] = "已经关注了";
                    else { me.follows.Add(content); store.Save(); }
                }
                break;
            case "<DLU>":
                if (store.GetUser(userID)?.follows.Remove(content) != true) r["error"] = "没有关注该用户";
                else store.Save();
                break;
            case "[UIL]":
                {
                    IEnumerable<Store.User> list = label == "Fans"
                        ? store.users.Values.Where(u => u.follows.Contains(content))
                        : (store.GetUser(content)?.follows ?? new List<string>()).Select(store.GetUser).Where(u => u != null);
                    // the users followed come with the levels they shared (one line each)
                    r["ids"] = new JArray(list.SelectMany(u =>
                    {
                        var shared = label == "Fans" ? new List<Store.Game>() : u.shares.Select(store.GetGame).Where(g => g != null).ToList();
                        return shared.Count == 0 ? new[] { new JObject { ["userInfo"] = UserInfo(u) } }
                            : shared.Select(g => new JObject { ["userInfo"] = UserInfo(u), ["gid"] = Gid(g) });
                    }));
                }
                break;
            case "<ID_SL>":// 分享关卡: kept for the sharer's followers
                {
                    Store.User u = store.GetUser(userID);
                    Store.Game g = store.GetGame((string)q["infoData"]?["gid"]?["id"]);
                    if (u == null || g == null) { r["error"] = u == null ? "用户不存在" : "游戏不在服务器上"; break; }
                    if (!u.shares.Contains(g.id)) u.shares.Add(g.id);
                    store.Save();
                }
                break;
            case "[LC]":
                {
                    string code = new Random().Next(100000, 999999).ToString();
                    store.loginCodes[code] = userID;
                    store.Save();
                    r["content"] = code;
                }
                break;
            case "[ULC]":
                if (content == null || !store.loginCodes.TryGetValue(content, out string codeUser)) { r["error"] = "登录码无效"; break; }
                foreach (string key in store.deviceKeys.Where(k => k.Value == userID).Select(k => k.Key).ToList())
                {
                    store.deviceKeys[key] = codeUser;
                    if (store.crossKeys.GetValueOrDefault(key, userID) == codeUser) store.crossKeys.Remove(key);
                    else store.crossKeys.TryAdd(key, userID);
                }
                store.loginCodes.Remove(content);
                store.Save();
                break;
            case "[CAA]":// 取消跨平台登录: the device keys a login code moved to this user go back to their own users
                {
                    var moved = store.crossKeys.Where(k => store.deviceKeys.GetValueOrDefault(k.Key) == userID).ToList();
                    if (moved.Count == 0) { r["error"] = "没有跨平台登录"; break; }
                    foreach (var k in moved) { store.deviceKeys[k.Key] = k.Value; store.crossKeys.Remove(k.Key); }
                    store.Save();
                }
                break;
            case "[AIA]":
                if (store.GetUser(userID) == null) r["error"] = "用户不存在";
                else r["aia"] = Achievements(userID);
                break;

            // ---- favourites ----
            case "[UGFL]":
                {
                    Store.User u = store.GetUser(content);
                    if (u != null && u.favourites.Count > 0) r["contents"] = new JArray(u.favourites.Keys);
                }
                break;
            case "<AUGF>":
                if (store.GetUser(content) == null || string.IsNullOrEmpty(label) || store.GetUser(content).favourites.ContainsKey(label)) r["error"] = "无法创建收藏夹";
                else { store.GetUser(content).favourites[label] = new List<string>(); store.Save(); }
                break;
            case "<DUGF>":
                if (store.GetUser(content)?.favourites.Remove(label ?? "") != true) r["error"] = "收藏夹不存在";
                else store.Save();
                break;
            case "<AUGI>":
                {
                    Store.User u = store.GetUser(userID);
                    if (u == null || store.GetGame(content) == null) { r["error"] = "无法收藏"; break; }
                    if (!u.favourites.ContainsKey(label)) u.favourites[label] = new List<string>();
                    if (!u.favourites[label].Contains(content)) u.favourites[label].Add(content);
                    store.Save();
                }
                break;
            case "<DUGI>":
                {
                    Store.User u = store.GetUser(userID);
                    if (u == null) { r["error"] = "用户不存在"; break; }
                    foreach (var f in u.favourites.Where(f => f.Key != "PR")) f.Value.Remove(content);
                    store.Save();
                }
                break;
            case "[UGIL]":
                {
                    List<string> ids = null;
                    store.GetUser(content)?.favourites.TryGetValue(label ?? "", out ids);
                    if (ids != null && ids.Count > 0) r["contents"] = new JArray(ids);
                }
                break;

            // ---- games: upload, list, search, download ----
            case "<GFT>":
                r = Upload((JObject)q["fti"], s);
                break;
            case "[GDC]":
                r["scis"] = new JArray(new JObject { ["name"] = "在线游戏", ["path"] = ServerPath });
                break;
            case "[GAGF]":
                r["gfia"] = GameList(store.games.Values.OrderByDescending(g => g.updateTime), q["ggfo"]?.ToObject<JsonTI.GetGameFileOptions>());
                break;
            case "[FAGF]":
                r["gfia"] = GameList(Find(q["gffi"]?.ToObject<GameFileFindInfo>()), q["ggfo"]?.ToObject<JsonTI.GetGameFileOptions>());
                break;
            case "[GS]":
                r["gfia"] = Search(q["gsi"]?.ToObject<GameSearchInfo>());
                break;
            case "[GDPTL]":// the hall's types, then one per category (its games by path)
                r["data"] = new JArray(new[]
                {
                    new JObject { ["label"] = "最新", ["ss"] = "ut" },
                    new JObject { ["label"] = "最多下载", ["ss"] = "dc" },
                    new JObject { ["label"] = "最多点赞", ["ss"] = "lc" },
                }.Concat(store.categories.Select(c => new JObject
                {
                    ["label"] = c, ["ss"] = "ut",
                    ["srList"] = new JArray(new JObject { ["type"] = "path", ["op"] = "=", ["value"] = ServerPath + "/" + c, ["isText"] = true }),
                })));
                break;
            case "[GAD]":
                r["contents"] = new JArray(store.categories.Select(c => ServerPath + "/" + c));
                break;
            case "<AD>":
                if (!CanSetLevel(userID)) r["error"] = "没有权限";
                else if (string.IsNullOrWhiteSpace(content) || content.Contains('/') || store.categories.Contains(content)) r["error"] = "分类名字无效";
                else { store.categories.Add(content); store.Save(); }
                break;
            case "<MD>":// move a game (content: its server path) into a category (url: the category's path)
                {
                    Store.Game g = store.GetGame(IdOfPath(content));
                    string category = q["url"]?.ToString().Replace('\\', '/').Split('/').Last();
                    if (!CanSetLevel(userID)) r["error"] = "没有权限";
                    else if (g == null || !store.categories.Contains(category)) r["error"] = g == null ? "游戏不存在" : "分类不存在";
                    else { g.category = category; store.Save(); }
                }
                break;
            case "[GGF]":
                {
                    Store.Game g = store.GetGame(IdOfPath(content));
                    if (g == null) r["error"] = "游戏不存在";
                    else r["gfi"] = FileInfo(g, userID);
                }
                break;
            case "[GFT_DATA]":
                r = Download(content, s);
                break;
            case "[SGI]":
                {
                    Store.Game g = store.GetGame(content);
                    if (g == null) { r["error"] = "游戏不存在"; break; }
                    r["sgi"] = GameInfo(g, userID);
                    JObject ci = g.ranking.FirstOrDefault(c => (string)c["u"] == userID);
                    if (ci != null) r["ci"] = ci;
                    r["si"] = ServerInfo(s);
                }
                break;
            case "<SGI_D>":// a download (already counted when this connection served its files)
                {
                    Store.Game g = store.GetGame(content);
                    if (g == null) { r["error"] = "游戏不存在"; break; }
                    if (s.countedID != content) CountDownload(g, userID);
                    s.countedID = null;
                }
                break;
            case "<Delete>":
            case "<AO_Delete>":// the game's server path: <Delete> (its author) in content, <AO_Delete> (管理) in url with the reason in content
                {
                    Store.Game g = store.GetGame(IdOfPath(type == "<AO_Delete>" ? (string)q["url"] : content));
                    if (g == null) { r["error"] = "游戏不存在"; break; }
                    store.games.Remove(g.id);
                    Directory.Delete(Path.Combine(store.GamesFolder, "AG_" + g.id), true);
                    store.Save();
                }
                break;
            case "<ReGameData>":
                {
                    Store.Game g = store.GetGame(content);
                    if (g == null) { r["error"] = "游戏不存在"; break; }
                    if (label == null || label == "PM")
                        foreach (string key in store.messages.Keys.Where(k => k.StartsWith(EgidOf(g) + "/")).ToList()) store.messages.Remove(key);
                    if (label == null || label == "RL" || label == "WRI") g.ranking.Clear();
                    if (label == null || label == "Down") { g.downloads = 0; g.clearances = 0; }
                    if (label == null) { g.likes.Clear(); g.disLikes.Clear(); }
                    store.Save();
                }
                break;

            // ---- 自定义挑战 (SK_CustomPassing) ----
            case "[CP_L]":
                r["contents"] = new JArray(ChallengeTypes.Keys.Where(t => Challenges(t).Count > 0));
                break;
            case "[CP]":// label: a challenge's name, "N" the newest, none the list of the type's challenges
                {
                    List<List<Store.Game>> all = Challenges(content);
                    int n = label == "N" ? all.Count : Enumerable.Range(1, all.Count).FirstOrDefault(i => ChallengeName(i) == label);
                    if (n < 1 || n > all.Count) { r["contents"] = new JArray(Enumerable.Range(1, all.Count).Reverse().Select(ChallengeName)); break; }
                    r["cpd"] = new JObject
                    {
                        ["type"] = content, ["name"] = ChallengeName(n), ["arrayCount"] = all.Count,
                        ["gids"] = new JArray(all[n - 1].Select(Gid)),
                    };
                }
                break;
            case "[CP_C]":// is there a challenge newer than the count the client's one was made with?
                r["content"] = Challenges(content).Count > ((int?)q["count"] ?? 0) ? "Y" : "N";
                break;

            // ---- ratings and ranking ----
            case "<Like>":
            case "<DisLike>":
                {
                    Store.Game g = store.GetGame(label);
                    if (g == null || store.GetUser(content) == null) { r["error"] = "游戏不存在"; break; }
                    List<string> mine = type == "<Like>" ? g.likes : g.disLikes, other = type == "<Like>" ? g.disLikes : g.likes;
                    if (mine.Remove(content)) r["content"] = "C";
                    else { mine.Add(content); other.Remove(content); r["content"] = "Y"; }
                    store.Save();
                }
                break;
            case "[GRL]":
                {
                    Store.Game g = store.GetGame(content);
                    int length = (int?)q["rl"]?["length"] ?? 17;
                    r["rl"] = g == null ? new JObject() : RankingList(g, userID, length);
                }
                break;
            case "<SGI_C>":
                r = Clearance(q, userID);
                break;
            case "<GFREC>":// the recorded run of a win that set the player's best time
                {
                    Store.Game g = store.GetGame(content);
                    if (g == null || q["uri"] == null || q["uri"].Type == JTokenType.Null) { r["error"] = "游戏不存在"; break; }
                    g.recs[(string)q["uri"]["playerID"]] = (JObject)q["uri"];
                    store.Save();
                    r["content"] = "Y";
                }
                break;
            case "[GFREC]":// the recordings of the players named in contents (none named: of the ranking, best first)
                {
                    Store.Game g = store.GetGame(content);
                    if (g == null) { r["error"] = "游戏不存在"; break; }
                    IEnumerable<string> users = q["contents"]?.Type == JTokenType.Array ? q["contents"].Select(u => (string)u) : Ranked(g).Select(c => (string)c["u"]);
                    JArray uris = new JArray(users.Where(u => u != null && g.recs.ContainsKey(u)).Select(u => g.recs[u]));
                    if (uris.Count > 0) r["uris"] = uris;
                }
                break;
            case "<DRLI>":
                {
                    Store.Game g = store.GetGame(content);
                    if (g == null) { r["error"] = "游戏不存在"; break; }
                    g.ranking.RemoveAll(c => (string)c["u"] == (string)q["ci"]?["u"]);
                    store.Save();
                }
                break;

            // ---- player messages ----
            case "<PM>":
                {
                    string[] parts = content.Split('&', 3);
                    JObject pmi = JObject.Parse(parts[2]);
                    pmi["id"] = Guid.NewGuid().ToString("N");
                    string key = parts[0] + "/" + parts[1];
                    if (!store.messages.ContainsKey(key)) store.messages[key] = new List<JObject>();
                    store.messages[key].Add(pmi);
                    store.Save();
                    r["content"] = "Y";
                    r["label"] = (string)pmi["id"];
                }
                break;
            case "[PM]":
                if (store.messages.TryGetValue(content ?? "", out List<JObject> pms) && pms.Count > 0)
                    r["contents"] = new JArray(pms.Select(p => p.ToString(Formatting.None)));
                r["label"] = label;
                break;
            case "[DZPM]":
            case "[JBPM]":
            case "[DPM]":
                {
                    string[] c = q["contents"].ToObject<string[]>();
                    List<JObject> list = store.messages.GetValueOrDefault(EgidOf(store.GetGame(c[0])) + "/" + c[1]) ?? store.messages.GetValueOrDefault(c[0] + "/" + c[1]);
                    JObject pmi = list?.FirstOrDefault(p => (string)p["id"] == c[2]);
                    if (pmi == null) { r["error"] = "留言不存在"; break; }
                    if (type == "[DPM]") list.Remove(pmi);
                    else pmi["value"] = Math.Clamp(((float?)pmi["value"] ?? 0) + (type == "[DZPM]" ? 0.1f : -0.1f), -1f, 1f);
                    r["value"] = type == "[DPM]" ? 0 : pmi["value"];
                    store.Save();
                }
                break;

            // ---- level tags ----
            case "<TAG>":
            case "<ALT>":
            case "<DLT>":
                {
                    Store.Game g = store.GetGame(content);
                    if (g == null) { r["error"] = "游戏不存在"; break; }
                    string[] tags = q["contents"]?.ToObject<string[]>() ?? new string[0];
                    if (type == "<TAG>") g.tags.Clear();
                    foreach (string t in tags.Select(t => t.Trim()).Where(t => t.Length > 0))
                    {
                        if (type == "<DLT>") g.tags.Remove(t);
                        else if (!g.tags.Contains(t)) g.tags.Add(t);
                    }
                    store.Save();
                    r["contents"] = new JArray(g.tags);
                }
                break;
            case "[LT]":
                r["contents"] = new JArray(store.GetGame(content)?.tags ?? new List<string>());
                break;

            // ---- cloud save ----
            case "<SAVE>":
                {
                    Store.User u = store.GetUser(userID);
                    if (u == null) { r["error"] = "用户不存在"; break; }
                    u.saves[(string)q["ssd"]["key"]] = (string)q["ssd"]["json"];
                    store.Save();
                }
                break;
            case "[SAVE]":
                {
                    Store.User u = store.GetUser(userID);
                    if (u == null) { r["error"] = "用户不存在"; break; }
                    r["ssda"] = new JObject { ["ssds"] = new JArray(u.saves.Select(kv => new JObject { ["key"] = kv.Key, ["json"] = kv.Value })) };
                }
                break;
            default:
                r["error"] = "未知请求：" + type;
                break;
        }
        return r.ToString(Formatting.None);
    }

    JObject ServerInfo(Session s)
    {
        return new JObject { ["ip"] = s.address, ["port"] = s.port };
    }

    JObject UserInfo(Store.User u)
    {
        JObject ui = (JObject)u.info.DeepClone();
        ui["likeUserCount"] = u.follows.Count;
        ui["fansCount"] = store.users.Values.Count(x => x.follows.Contains((string)u.info["id"]));
        ui["collectGameCount"] = u.favourites.Where(f => f.Key != "PR").Sum(f => f.Value.Count);
        return ui;
    }

    bool CanSetLevel(string userID)
    {
        JToken adm = store.GetUser(userID)?.info["admInfo"];
        return adm != null && adm.Type == JTokenType.Object && ((bool?)adm["sl"] == true || (bool?)adm["all"] == true);
    }

    // The server's achievements, counted from the store; 成就等级 = how many of them are unlocked (value ≥ maxValue).
    JObject Achievements(string userID)
    {
        List<Store.Game> own = store.games.Values.Where(g => g.user == userID).ToList();
        var ais = new[]
        {
            new JObject { ["id"] = "Upload", ["name"] = "创作者", ["cText"] = "在服务器上有1个游戏", ["value"] = own.Count, ["maxValue"] = 1 },
            new JObject { ["id"] = "Clearance", ["name"] = "挑战者", ["cText"] = "通关1个服务器上的游戏", ["value"] = store.games.Values.Count(g => g.ranking.Any(c => (string)c["u"] == userID)), ["maxValue"] = 1 },
            new JObject { ["id"] = "Liked", ["name"] = "受欢迎", ["cText"] = "游戏获得1个赞", ["value"] = own.Sum(g => g.likes.Count), ["maxValue"] = 1 },
            new JObject { ["id"] = "Fans", ["name"] = "人气作者", ["cText"] = "拥有10个粉丝", ["value"] = store.users.Values.Count(u => u.follows.Contains(userID)), ["maxValue"] = 10 },
        };
        foreach (JObject ai in ais) ai["isUnlock"] = (int)ai["value"] >= (int)ai["maxValue"];
        int level = ais.Count(ai => (bool)ai["isUnlock"]);
        return new JObject { ["level"] = level, ["score"] = level, ["scoreMax"] = ais.Length, ["type"] = "Server", ["ais"] = new JArray(ais) };
    }

    // A download: counted once, and the game goes into the user's 游玩记录 ("PR").
    void CountDownload(Store.Game g, string userID)
    {
        g.downloads++;
        Store.User u = store.GetUser(userID);
        if (u != null)
        {
            if (!u.favourites.ContainsKey("PR")) u.favourites["PR"] = new List<string>();
            if (!u.favourites["PR"].Contains(g.id)) u.favourites["PR"].Add(g.id);
        }
        store.Save();
    }

    static string PathOf(Store.Game g)
    {
        return g.category == null ? ServerPath : ServerPath + "/" + g.category;
    }

    // 自定义挑战: a type is a game difficulty (its name as the game shows it); its challenges are its games in upload order,
    // three a challenge, named 第1期, 第2期, … (a last group of fewer than three waits for more games).
    const int ChallengeSize = 3;

    static readonly Dictionary<string, string> ChallengeTypes = Enum.GetNames(typeof(GameFileFindInfo.GameDifficulty)).Skip(1)
        .ToDictionary(d => Tool.GetInfoAttribute(typeof(GameFileFindInfo.GameDifficulty), d).Name);   // 简单 -> Easy, …

    List<List<Store.Game>> Challenges(string type)
    {
        string gd = type != null ? ChallengeTypes.GetValueOrDefault(type) : null;
        List<Store.Game> games = store.games.Values.Where(g => gd != null && (string)Gid(g)["gd"] == gd)
            .OrderBy(g => g.createTime).ToList();
        return Enumerable.Range(0, games.Count / ChallengeSize).Select(i => games.Skip(i * ChallengeSize).Take(ChallengeSize).ToList()).ToList();
    }

    static string ChallengeName(int n)
    {
        return "第" + n + "期";
    }

    static string IdOfPath(string path)
    {
        if (path == null) return null;
        string name = path.Replace('\\', '/').Split('/').Last();
        return name.StartsWith("AG_") ? name.Substring(3) : name;
    }

    // The game's id of its extended info (player messages are kept under it).
    static string EgidOf(Store.Game g)
    {
        if (g?.egidJson == null) return null;
        return (string)JObject.Parse((string)JObject.Parse(g.egidJson)["json"])["id"];
    }

    static JObject Gid(Store.Game g)
    {
        return JObject.Parse((string)JObject.Parse(g.gidJson)["json"]);
    }

    // <GFT>: the first message names the game folder "AG_<id>"; each next one carries one file or folder; the last is isEnd.
    JObject Upload(JObject fti, Session s)
    {
        JObject r = new JObject();
        string name = (string)fti["name"], path = (string)fti["path"];
        string incoming = Path.Combine(store.folder, "Incoming");
        if ((bool?)fti["isDirectory"] == true && path == null && name.StartsWith("AG_") && s.uploadFolder == null)
        {
            s.uploadFolder = Path.Combine(incoming, name);
            if (Directory.Exists(s.uploadFolder)) Directory.Delete(s.uploadFolder, true);
            Directory.CreateDirectory(s.uploadFolder);
            return r;
        }
        if (s.uploadFolder == null) { r["error"] = "上传未开始"; return r; }
        string file = Path.GetFullPath(Path.Combine(incoming, path ?? Path.GetFileName(s.uploadFolder), name));
        if (!file.StartsWith(Path.GetFullPath(s.uploadFolder) + Path.DirectorySeparatorChar)) { r["error"] = "文件路径无效"; return r; }
        if ((bool?)fti["isDirectory"] == true) Directory.CreateDirectory(file);
        else
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (fti["data"] != null && fti["data"].Type != JTokenType.Null) File.WriteAllBytes(file, Convert.FromBase64String((string)fti["data"]));
            else File.WriteAllText(file, (string)fti["value"] ?? "");
        }
        if ((bool?)fti["isEnd"] == true)
        {
            string error = Publish(s.uploadFolder);
            s.uploadFolder = null;
            if (error != null) r["error"] = error;
        }
        return r;
    }

    // Moves an uploaded game folder into Games/ and records it (from its info files, read the way the game reads them).
    string Publish(string folder)
    {
        var g = new Store.Game();
        foreach (string f in Directory.GetFiles(folder))
        {
            string line = File.ReadLines(f).FirstOrDefault();
            if (string.IsNullOrEmpty(line)) continue;
            if (line[0] == '}') line = XJson.XDecrypt(line);
            JObject jd;
            try { jd = JObject.Parse(line); } catch (JsonException) { continue; }
            switch ((string)jd["type"])
            {
                case "GameInfoData": g.gidJson = line; break;
                case "ExtendedGameInfoData": g.egidJson = line; break;
                case "GameAttributeData": g.gadJson = line; break;
            }
        }
        if (g.gidJson == null) return "上传的游戏缺少游戏信息";
        JObject gid = Gid(g);
        g.id = (string)gid["id"];
        g.user = (string)gid["user"];
        if ("AG_" + g.id != Path.GetFileName(folder)) return "游戏ID不匹配";
        Store.Game old = store.GetGame(g.id);
        if (old != null && old.user != g.user) return "不能覆盖其他用户的游戏";
        if (old != null)
        {
            g.createTime = old.createTime; g.downloads = old.downloads; g.clearances = old.clearances;
            g.likes = old.likes; g.disLikes = old.disLikes; g.tags = old.tags; g.ranking = old.ranking; g.recs = old.recs;
        }
        g.createTime ??= Store.Now();
        g.updateTime = Store.Now();
        string target = Path.Combine(store.GamesFolder, Path.GetFileName(folder));
        if (Directory.Exists(target)) Directory.Delete(target, true);
        Directory.Move(folder, target);
        g.fileSize = Directory.GetFiles(target, "*", SearchOption.AllDirectories).Sum(f => new System.IO.FileInfo(f).Length);
        store.games[g.id] = g;
        store.Save();
        return null;
    }

    // [GFT_DATA]: the first request names the game (content = id); each reply carries one entry under "AG_<id>";
    // a reply without fti ends the download.
    JObject Download(string id, Session s)
    {
        JObject r = new JObject();
        if (id != null)
        {
            string root = Path.Combine(store.GamesFolder, "AG_" + id);
            if (store.GetGame(id) == null || !Directory.Exists(root)) { r["content"] = "N"; r["error"] = "游戏不存在"; return r; }
            s.downloadRoot = root;
            s.downloadID = id;
            s.download = new Queue<string>(Directory.GetDirectories(root, "*", SearchOption.AllDirectories)
                .Concat(Directory.GetFiles(root, "*", SearchOption.AllDirectories)).Prepend(root));
            s.downloadCount = s.download.Count;
        }
        if (s.download == null || s.download.Count == 0)
        {
            if (s.download != null && store.GetGame(s.downloadID) != null) { CountDownload(store.GetGame(s.downloadID), s.user); s.countedID = s.downloadID; }
            s.download = null;
            return r;
        }
        string entry = s.download.Dequeue();
        string rel = Path.GetRelativePath(store.GamesFolder, entry).Replace('\\', '/');
        JObject fti = new JObject
        {
            ["path"] = rel.Contains('/') ? rel.Substring(0, rel.LastIndexOf('/')) : null,
            ["name"] = Path.GetFileName(entry),
            ["isDirectory"] = Directory.Exists(entry),
            ["schedule"] = 1f - (float)s.download.Count / s.downloadCount,
        };
        if (!Directory.Exists(entry)) fti["data"] = Convert.ToBase64String(File.ReadAllBytes(entry));
        r["fti"] = fti;
        return r;
    }

    JObject GameList(IEnumerable<Store.Game> games, JsonTI.GetGameFileOptions o)
    {
        List<Store.Game> all = games.ToList();
        int index = Math.Max(0, o?.index ?? 0), count = o != null && o.count > 0 ? o.count : all.Count;
        List<Store.Game> page = all.Skip(index).Take(count).ToList();
        return new JObject
        {
            ["gfis"] = new JArray(page.Select(g => FileInfo(g, null))),
            ["maxCount"] = all.Count,
            ["endIndex"] = index + page.Count,
        };
    }

    JObject FileInfo(Store.Game g, string userID)
    {
        JObject gfi = new JObject
        {
            ["path"] = PathOf(g),
            ["updateTime"] = g.updateTime,
            ["createTime"] = g.createTime,
            ["sgi"] = GameInfo(g, userID),
            ["gidJson"] = g.gidJson,
        };
        if (g.egidJson != null) gfi["egidJson"] = g.egidJson;
        if (g.gadJson != null) gfi["gadJson"] = g.gadJson;
        return gfi;
    }

    JObject GameInfo(Store.Game g, string userID)
    {
        JObject best = Ranked(g).FirstOrDefault();
        return new JObject
        {
            ["ver"] = (int?)Gid(g)["ver"] ?? 0,
            ["downloadTimes"] = g.downloads,
            ["clearanceTimes"] = g.clearances,
            ["fileSize"] = g.fileSize,
            ["wri"] = best == null ? null : new JObject { ["worldRecordID"] = best["u"], ["worldRecordName"] = best["n"], ["worldRecordTime"] = best["t"] },
            ["timeAVG"] = g.ranking.Count == 0 ? 0 : g.ranking.Average(c => (float)c["t"]),
            ["deathAVG"] = g.ranking.Count == 0 ? 0 : (int)g.ranking.Average(c => (int?)c["d"] ?? 0),
            ["like"] = g.likes.Count,
            ["disLike"] = g.disLikes.Count,
            ["fansCount"] = store.users.Values.Count(u => u.follows.Contains(g.user)),
            ["tag"] = string.Join(",", g.tags),
            ["isLike"] = userID != null && g.likes.Contains(userID),
            ["isDisLike"] = userID != null && g.disLikes.Contains(userID),
            ["isLikeUser"] = store.GetUser(userID)?.follows.Contains(g.user) == true,
            ["isClearance"] = g.ranking.Any(c => (string)c["u"] == userID),
        };
    }

    IEnumerable<Store.Game> Find(GameFileFindInfo f)
    {
        return store.games.Values.Where(g =>
        {
            JObject gid = Gid(g);
            return f != null
                && (string.IsNullOrEmpty(f.name) || ((string)gid["name"] ?? "").Contains(f.name))
                && (string.IsNullOrEmpty(f.author) || ((string)gid["author"] ?? "").Contains(f.author))
                && (string.IsNullOrEmpty(f.user) || g.user == f.user)
                && (string.IsNullOrEmpty(f.id) || g.id == f.id)
                && (f.ids == null || f.ids.Contains(g.id))
                && (string.IsNullOrEmpty(f.gt) || (string)gid["gt"] == f.gt)
                && (string.IsNullOrEmpty(f.gd) || (string)gid["gd"] == f.gd)
                && (string.IsNullOrEmpty(f.gp) || (string)gid["gp"] == f.gp);
        }).OrderByDescending(g => g.updateTime);
    }

    // [GS]: rules (name/author/id: "c" or none (the search bar) contains, "=", "!="; numbers: > >= < <= = !=), sort key ss, paging.
    JObject Search(GameSearchInfo gsi)
    {
        if (gsi == null) return GameList(new Store.Game[0], null);
        IEnumerable<Store.Game> games = store.games.Values.Where(g => gsi.srList == null || gsi.srList.All(sr => Matches(g, sr)));
        if (gsi.userID != null) games = games.Where(g => g.user == gsi.userID);
        Func<Store.Game, IComparable> key = g => SortValue(g, gsi.ss ?? "ut");
        games = gsi.useReverse ? games.OrderByDescending(key) : games.OrderBy(key);
        return GameList(games, new JsonTI.GetGameFileOptions { index = gsi.index, count = gsi.count });
    }

    bool Matches(Store.Game g, SearchRules sr)
    {
        JObject gid = Gid(g);
        if (sr.type == "name" || sr.type == "author" || sr.type == "id" || sr.isText)
        {
            string v = sr.type == "id" ? g.id : sr.type == "path" ? PathOf(g) : (string)gid[sr.type] ?? "";
            return sr.op == "c" || sr.op == null ? v.Contains(sr.value ?? "") : sr.op == "!=" ? v != sr.value : v == sr.value;
        }
        if (!double.TryParse(sr.value, out double want)) return true;
        double have = Convert.ToDouble(SortValue(g, sr.type));
        switch (sr.op)
        {
            case ">": return have > want;
            case ">=": return have >= want;
            case "<": return have < want;
            case "<=": return have <= want;
            case "!=": return have != want;
            default: return have == want;
        }
    }

    IComparable SortValue(Store.Game g, string key)
    {
        switch (key)
        {
            case "ct": return g.createTime;
            case "fans": return store.users.Values.Count(u => u.follows.Contains(g.user));
            case "lc": return g.likes.Count - g.disLikes.Count;
            case "dc": return g.downloads;
            case "cc": return g.clearances;
            case "ccr": return g.downloads == 0 ? 0.0 : (double)g.clearances / g.downloads;
            case "ta": return g.ranking.Count == 0 ? 0.0 : g.ranking.Average(c => (double)c["t"]);
            case "da": return g.ranking.Count == 0 ? 0.0 : g.ranking.Average(c => (double?)c["d"] ?? 0);
            default: return g.updateTime;
        }
    }

    static List<JObject> Ranked(Store.Game g)
    {
        return g.ranking.OrderBy(c => (float)c["t"]).ThenBy(c => (int?)c["d"] ?? 0).ToList();
    }

    JObject RankingList(Store.Game g, string userID, int length)
    {
        List<JObject> ranked = Ranked(g);
        for (int i = 0; i < ranked.Count; i++) ranked[i]["r"] = i + 1;
        return new JObject
        {
            ["startIndex"] = 0,
            ["length"] = length,
            ["cis"] = new JArray(ranked.Take(length).Select(c => c.DeepClone())),
            ["count"] = ranked.Count,
            ["playerRanking"] = ranked.FindIndex(c => (string)c["u"] == userID) + 1,
            ["timeAVG"] = ranked.Count == 0 ? 0 : ranked.Average(c => (float)c["t"]),
            ["deathAVG"] = ranked.Count == 0 ? 0 : (int)ranked.Average(c => (int?)c["d"] ?? 0),
            ["gid"] = Gid(g),
        };
    }

    // <SGI_C>: a win; keeps the player's best time in the ranking. content "UREC" when it is a new personal best.
    JObject Clearance(JObject q, string userID)
    {
        JObject r = new JObject();
        Store.Game g = store.GetGame((string)q["content"]);
        Store.User u = store.GetUser(userID);
        if (g == null || u == null) { r["error"] = g == null ? "游戏不在服务器上" : "账号未登录"; return r; }
        g.clearances++;
        JObject ci = (JObject)q["ci"];
        if (ci != null)
        {
            float time = (float?)ci["time"] ?? 0;
            JObject old = g.ranking.FirstOrDefault(c => (string)c["u"] == userID);
            if (old == null || time < (float)old["t"])
            {
                g.ranking.Remove(old);
                g.ranking.Add(new JObject
                {
                    ["u"] = userID, ["n"] = u.info["name"], ["t"] = time, ["d"] = ci["d"] ?? 0,
                    ["v"] = ci["v"] ?? 0, ["cc"] = ci["cc"] ?? 0, ["ct"] = ci["ct"] ?? 0, ["urec"] = true,
                });
                r["content"] = "UREC";
            }
        }
        store.Save();
        r["rl"] = RankingList(g, userID, 17);
        return r;
    }
}
