// Stand-in for the game's online server (not in the project): what it keeps, in its store folder.
//   store.json  users, device keys, follows, favourites, shared levels, games' server records, rankings, run recordings,
//               likes, messages, tags, saves, game categories
//   Games/AG_<id>/...  the uploaded game files, as the editor sent them
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Store
{
    public class User
    {
        public JObject info;                                    // UserInfo as the client sent it
        public List<string> follows = new List<string>();       // users this user follows
        public Dictionary<string, List<string>> favourites = new Dictionary<string, List<string>>(); // folder -> game ids ("PR": played)
        public Dictionary<string, string> saves = new Dictionary<string, string>(); // cloud save: key -> json
        public List<string> shares = new List<string>();        // games this user shared with their followers (分享关卡)
    }

    public class Game
    {
        public string id, user, createTime, updateTime, gidJson, egidJson, gadJson;
        public string category;                                 // the category it was moved into (null: none)
        public int downloads, clearances;
        public long fileSize;
        public List<string> likes = new List<string>(), disLikes = new List<string>(), tags = new List<string>();
        public List<JObject> ranking = new List<JObject>();     // ClearanceInfo: u, n, t, d, v, cc, ct (best per user)
        public Dictionary<string, JObject> recs = new Dictionary<string, JObject>(); // user id -> UnitRECInfo of their run (uploaded after a best time)
    }

    public Dictionary<string, User> users = new Dictionary<string, User>();
    public Dictionary<string, string> deviceKeys = new Dictionary<string, string>();   // device key -> user id
    public Dictionary<string, string> loginCodes = new Dictionary<string, string>();   // login code -> user id
    public Dictionary<string, string> crossKeys = new Dictionary<string, string>();    // device key a login code moved -> its own user id
    public List<string> categories = new List<string>();                               // game categories (分类)
    public Dictionary<string, Game> games = new Dictionary<string, Game>();
    public Dictionary<string, List<JObject>> messages = new Dictionary<string, List<JObject>>(); // "game/level" -> PMInfo

    [JsonIgnore] public string folder;
    [JsonIgnore] public string GamesFolder => Path.Combine(folder, "Games");

    public Store() { }

    public Store(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(GamesFolder);
        string file = Path.Combine(folder, "store.json");
        if (File.Exists(file)) JsonConvert.PopulateObject(File.ReadAllText(file), this);
    }

    public void Save()
    {
        File.WriteAllText(Path.Combine(folder, "store.json"), JsonConvert.SerializeObject(this, Formatting.Indented));
    }

    public User GetUser(string id)
    {
        return id != null && users.TryGetValue(id, out User u) ? u : null;
    }

    public Game GetGame(string id)
    {
        return id != null && games.TryGetValue(id, out Game g) ? g : null;
    }

    public static string Now()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
