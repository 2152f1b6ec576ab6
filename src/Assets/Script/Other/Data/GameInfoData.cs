/*
 * Describes one game file: its display info, ownership fields, versions and id, plus session-only
 * path state used to locate the file locally or on the server. The name and path setters normalise
 * their input by adding the prefix and turning backslashes into slashes. GetFileFullPath joins the
 * two, and the path checks and the sprite and audio folder getters all depend on it. ID falls back
 * to reading the file's extended info when no id is stored.
 */
using System;
using System.IO;
using Newtonsoft.Json;

public class GameInfoData
{
     [JsonIgnore]
    public GameFileInfo gfi;
    public string name = "New Game";
    public string author = "未知作者";

    public string gt;
    public string gd;

    public string user;
    public string id_O;
    public string user_O;

    public string gp;

    [Info(Name = "允许其他玩家查看关卡")]
    public bool openView = false;

    public int ver;
    public float gVer;
    [Info(Name = "游玩所需最低游戏版本")]
    public float mVer =0f;
    public string id;

    /// <summary>
    /// Private fields are skipped by Json.NET's default settings, so these values exist only for
    /// the running session.
    /// </summary>
    string fileName;
    string filePath;
    string fullPath_New;
    string copyFilePath;
    string label;

    bool isLocatedOnTheServer;

    string localPath;

    /// <summary>
    /// Counts as default info when the name or author still has its initial value, or when gt or gd
    /// is null or empty.
    /// </summary>
    public bool IsDefInfo()
    {
        if (name == "New Game" || author == "未知作者"||gt==null||gt==string.Empty||gd==null||gd==string.Empty)
        {
            return true;
        }

        return false;
    }

    [JsonIgnore]
    public string ID
    {
        // Fills id on demand by reading ExtendedGameInfoData from the full path. The result is
        // stored, so the file is read only while no id has been found.
        get
        {
            if (id == null || id == string.Empty)
            {
                ExtendedGameInfoData eid= GameEditor.GameFileToData<ExtendedGameInfoData>(GetFileFullPath(), null);
                if (eid!=null)
                {
                    id = eid.id;
                }
            }
            return id;
        }
    }

    public string GetFileName()
    {
        return fileName;
    }

    public void SetCopyFilePath(string path)
    {
        copyFilePath = path;
    }

    public string GetCopyFilePath()
    {
        return copyFilePath;
    }

    public void SetFileNameToNull()
    {
        fileName = null;
    }

    /// <summary>获得不带路径的本地文件名</summary>
    public string GetLocalFileName()
    {
        if (LocalPath != null)
        {
            return IO.GetPathLastName(LocalPath);
        }
        return fileName;
    }

    public void SetFileFullPath_New(string path)
    {
        fullPath_New = path;
    }

    public string GetFileFullPath_New()
    {
        return fullPath_New;
    }

    /// <summary>
    /// A null value leaves the current name unchanged. The prefix is added only when it appears
    /// nowhere in the string, so a name that already holds it is kept as is.
    /// </summary>
    public void SetFileName(string value)
    {
        if (value == null)
        {
            return;
        }
        if (value.IndexOf(Data.GameFilePrefix)<0)
        {
            value = Data.GameFilePrefix + value;
        }
    
        fileName=value;
    }

    public void SetFilePath(string value)
    {

        if (value == null)
        {
            return;
        }
        // Backslashes become slashes so that the "/" join in GetFileFullPath gives a consistent
        // separator.
        value = value.Replace("\\","/");
        filePath = value;
    }

    public string GetFilePath()
    {
        return filePath;
    }

    public void SetLabel(string label)
    {
        this.label = label;
    }

    public string GetLabel()
    {
        return label;
    }

    [JsonIgnore]
    public bool IsLocatedOnTheServer { get { return isLocatedOnTheServer; } set { isLocatedOnTheServer = value; } }

    [JsonIgnore]
    public string LocalPath
    {
        get
        {
            return localPath;
        }
        set
        {
            // Setting the local path also sets fullPath_New, so the two start out equal.
            localPath = value;
            SetFileFullPath_New(localPath);
        }
    }

    [JsonIgnore]
    public bool IsBelvanexPath
    {
        get
        {
            if (GetFileFullPath()==null)
            {
                return false;
            }
            return GetFileFullPath().Contains("官方");
        }
    }

    [JsonIgnore]
    public bool IsCPPath
    {
        get
        {
            if (GetFileFullPath() == null)
            {
                return false;
            }
            return GetFileFullPath().Contains("自定义挑战")&&!GetFileFullPath().Contains("AG_CP");
        }
    }

    [JsonIgnore]
    public bool CanEdit
    {
        // Rules are checked in order. One specific user with level edit rights may always edit. A
        // game with an owner is editable only by that logged-in owner. A game with no path is
        // editable. Otherwise the path must lie under Data.GameFileSavePath and contain no "-".
        get
        { 
            if (User.GetUserInfo()!=null&&User.GetUserInfo().CanEditLevel()&&User.GetUserID().Equals("S_00000000000000001"))
            {
                return true;
            }
            if (user != null)
            {
                if (User.GetUserInfo() == null)
                {
                    return false;
                }
                return user == User.GetUserInfo().id;
            }
           
            if (GetFileFullPath() == null)
            {
                return true;
            }
            return !GetFileFullPath().Contains("-") && GetFileFullPath().Contains(Data.GameFileSavePath);
        }
    }

    [JsonIgnore]
    public bool IsWorldLevelPath
    {
        get
        {
            if (GetFileFullPath() == null)
            {
                return false;
            }
            return GetFileFullPath().Contains("官方") && GetFileFullPath().Contains("世界关卡");
        }
    }

    string serverFullPath;
    public void SetServerFullPath(string path) { serverFullPath = path; }
   

    public string GetServerFullPath(){ return serverFullPath; }

    /// <summary>
    /// Joins path and name with "/", or returns whichever one is set; the result is null only when
    /// both are null. For example, path "Games/A" and name P+"B", where P is the prefix, give
    /// "Games/A/"+P+"B".
    /// </summary>
    public string GetFileFullPath()
    {
        if (GetFileName() == null)
        {
            return GetFilePath();
        }
        else if (GetFilePath() == null)
        {
            return GetFileName();
        }

        return GetFilePath() + "/" + GetFileName();
    }

    /// <summary>
    /// With autoCreate true, the Sprite subfolder is created when missing, so callers can write
    /// into it straight away. The audio getter below does the same with Audio.
    /// </summary>
    public string GetSpriteFilePath(bool autoCreate=true)
    {
        if (GetFileFullPath() == null)
        {
            return null;
        }
        string path = GetFileFullPath()+"/Sprite";
        if (autoCreate&&!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return path;
    }

    public string GetAudioFilePath(bool autoCreate = true)
    {
        if (GetFileFullPath() == null)
        {
            return null;
        }
        string path = GetFileFullPath() + "/Audio";
        if (autoCreate&&!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return path;

    }

    bool isGameWorld=false;

    [JsonIgnore]
    public bool IsGameWorld { get { return isGameWorld; } set { isGameWorld = value; } }
}
