/*
 * Stores and restores save archives for a game through InternalData, under keys built from a fixed
 * prefix, a bracketed load mode or archive key, and the game's egid id. Save first stamps the
 * current time into the chosen slot of the game's slot array and persists that array, then stores
 * gd.Gad under its key. On PC it also writes the archive to a file, and it can upload the same
 * JSON to the server. Load and Clear rebuild the same key, so their key inputs must match those
 * used at save time.
 */
using UnityEngine;
public class GameArchive
{
    public const string KEY = "[GameArchive]";
    /// <summary>
    /// Static switch for server upload; while false, Save never calls ServerSave.
    /// </summary>
    public static bool useServerSave = false;

    public class ServerSaveDataArray
    {
        public ServerSaveData[] ssds;
    }

    public class ServerSaveData
    {
        public string key, json;
    }

    public static void Save()
    {
        Save(GameData.GetInstance());
    }


    /// <summary>
    /// With id "7" this gives "[GameArchive][&lt;mode&gt;]7", so each load mode of a game keeps its
    /// own archive.
    /// </summary>
    public static string GetKey(GameLoadInfo.GameLoadMode glm, ExtendedGameInfoData egid)
    {
        return KEY + "[" + glm + "]" + egid.id;
    }
    public static string GetKey(GameData gd)
    {
        // A non-null GameArchiveKey takes the place of the load mode in the brackets, so named
        // archives do not collide with mode-based ones.
        if (gd.GameArchiveKey != null)
        {
            return KEY + "[" + gd.GameArchiveKey + "]" + gd.egid.id;
        }

        return GetKey(gd.Gli.loadMode, gd.egid);
    }

    public static void Save(GameData gd)
    {
        if (gd == null || gd.IsNullData()) { return; }

        // A negative index means the game uses no slot, so the slot array is left untouched.
        if (gd.gameArchiveIndex >= 0)
        {
            gd.gameArchiveDataArray.Save(gd.gameArchiveIndex, System.DateTime.Now.ToString("yyyy-MM-dd hh:mm"));
            GameArchiveArray.Save(gd, gd.gameArchiveDataArray);
        }
        Debug.Log("保存存档 - " + gd.gid.name + "-" + GameArchive.GetKey(gd));
        string json=InternalData.Save(GetKey(gd), gd.Gad);

        if(Data.GamePlatform==GamePlatform.PC)
        {
            FileManager.WriterObject(Data.GameArchiveSavePath + "/GameArchiveData.gad", gd.Gad);
        }

        // Upload happens only when InternalData returned JSON, sync is switched on and the
        // archive's time has reached 600.
        if(json!=null&&useServerSave&&gd.Gad.time>=600f)
        {
            Debug.Log("服务器存档同步");
            ServerSave(GetKey(gd), json);
        }
    }

    public static void ServerSave(string key,string json)
    {
        // With no logged-in user nothing is sent and the call returns quietly.
        if(User.GetUserInfo()==null)
        {
            return;
        }

        JsonTI jti=new JsonTI();
        jti.type = "<SAVE>";
        jti.ssd = new ServerSaveData();
        jti.ssd.key = key;
        jti.ssd.json = json;
        jti.userID = User.GetUserID();
        ClientControl.Send(jti);
    }

    public static void Clear(GameData gd)
    {
        if (gd == null || gd.IsNullData()) { return; }

        Debug.Log("清除存档 - " + gd.gid.name + "-" + GameArchive.GetKey(gd));
        InternalData.Clear(GetKey(gd));
    }
    public static GameArchiveData Load(GameData gd)
    {
        if (gd == null || gd.IsNullData()) { return null; }

        Debug.Log("载入存档 - " + gd.gid.name + "-" + GameArchive.GetKey(gd));
        return InternalData.Load<GameArchiveData>(GetKey(gd));
    }
    public static GameArchiveData Load(GameLoadInfo.GameLoadMode glm, ExtendedGameInfoData egid)
    {
        if (egid == null) { return null; }

        return InternalData.Load<GameArchiveData>(GetKey(glm, egid));
    }
    /// <summary>
    /// The prefix is added here, so the caller passes the rest of the key, e.g. "[&lt;mode&gt;]7".
    /// </summary>
    public static bool ArchiveIsExists(string key)
    {
        return InternalData.IsExists(KEY + key);
    }
}
