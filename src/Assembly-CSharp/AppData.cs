/*
 * Holds game-wide constants and settings as static members of Data: sentinel numbers and vectors,
 * collider type and tag names, key bindings, grid sizes and the folder layout for game files. Each
 * folder property picks a root by platform, creates the folder when it is absent and returns the
 * path, so reading one can create a directory. Resolution settings are loaded once into a static
 * ResolutionData, kept in InternalData under "[ResolutionData]", and applied to the screen only on
 * PC. The game version is read as a float.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Data
{

    /// <summary>
    /// All three sentinels have the same value, so a double, float or int field can be tested
    /// against the constant of its own type.
    /// </summary>
    public const double NullDouble = 159753;
    public const float NullFloat = 159753;
    public const int NullInteger = 159753;

    //碰撞器类型
    public const string C_BOX = "Box";
    public const string C_CIRCLE = "Circle";
    public const string C_POLYGON = "Polygon";
    public const string C_CAPSULE = "Capsule";

    // 物体标签
    public const string TT_OBSTACLE = "Obstacle";
    public const string TT_MONSTER = "Monster";
    public const string TT_PLAYER = "Player";
    public const string TT_LOCALPLAYER = "LocalPlayer";
    public const string TT_HOSTPLAYER = "HostPlayer";
    public const string TT_INITUNIT = "InitUnit";
    public const string TT_SPECIAL = "Special";
    public const string TT_CU = "CU";
    public const string TT_PU = "PU";
    public const string TT_DESTRUCTABLE = "Destructable";
    public const string TT_WALL = "Wall";

    public static string GameFilePath
    {
        get
        {
            string path;

            // Android roots the folder at persistentDataPath; every other platform, iOS included,
            // roots it at dataPath.
            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath + "/GameFile";
            }
            else
            {
                path = Application.dataPath + "/GameFile";
            }

            // Every read of the property checks the disk and creates the folder when it is
            // missing, so callers never have to create it first.
            DirectoryInfo dir = new DirectoryInfo(path);

            if (!dir.Exists)
            {
                dir.Create();
            }

            return path;
        }
    }

    public static string GameFileBackupsPath
    {
        get
        {
            string path;

            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath + "/GameFileBackups";
            }
            else
            {
                path = Application.dataPath + "/GameFileBackups";
            }

            DirectoryInfo dir = new DirectoryInfo(path);

            if (!dir.Exists)
            {
                dir.Create();
            }

            return path;
        }
    }
    public static string GameArchiveSavePath
    {
        get
        {
            string path;

            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath + "/GameArchive";
            }
            else
            {
                path = Application.dataPath + "/GameArchive";
            }

            DirectoryInfo dir = new DirectoryInfo(path);

            if (!dir.Exists)
            {
                dir.Create();
            }

            return path;
        }
    }
    public static string GameFileSavePath
    {
        get
        {
            // This is built on GameFilePath, so reading it first makes sure the GameFile parent
            // exists.
            string path = GameFilePath + "/我的游戏";
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }
            return path;
        }
    }


    public static string GameFileSavePath_AutoBackup
    {
        get
        {
            string path = GameFilePath + "/自动备份";
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }
            return path;
        }
    }
    public static string GameFilePath_Official
    {
        get
        {
            // The path has two levels below GameFile; DirectoryInfo.Create makes every missing
            // parent, so one call creates both.
            string path = GameFilePath + "/官方/世界关卡";
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }
            return path;
        }
    }

    public static string ServerDownloadPath
    {
        get
        {
            string path = GameFilePath + "/下载的游戏";
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }
            return path;
        }
    }
    /// <summary>
    /// Unlike the download folder above, DCF sits at the platform root beside GameFile, not inside
    /// it.
    /// </summary>
    public static string ServerDownloadPath_DCF
    {
        get
        {
            string path;

            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath + "/DCF";
            }
            else
            {
                path = Application.dataPath + "/DCF";
            }
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }
            return path;
        }
    }

    public static string GameFilePrefix = "AG_"; //世界关卡文件前缀名
    public static string GameFileSuffix = ".AG"; //世界关卡文件后缀名
    public static string GameFileSuffixName = "AG"; //世界关卡文件后缀名 - 无 ‘ . ’

    public static string GameWorldLevelSavePath
    {
        get
        {
            string path = GameFilePath + "/编辑器教程相关";
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }
            return path;
        }
    }
    public static string UnitPath = "Unit"; //单位预制体放置目录

    public static GamePlatform GamePlatform
    {
        get
        {
            // Android and iPhone count as Phone; every other runtime platform counts as PC.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return global::GamePlatform.Phone;
            }
            else
            {
                return global::GamePlatform.PC;
            }
        }
    }

    public class ResolutionData
    {
        public int width;
        public int height;
        public bool isFull;
    }

    private static ResolutionData resolutionData;
    /// <summary>
    /// On the first call the data is read from InternalData. If nothing is stored, or the stored
    /// text fails to load, it falls back to 1280x720 windowed. Later calls return the same cached
    /// object.
    /// </summary>
    public static ResolutionData GetResolutionData()
    {
        if (resolutionData == null)
        {
            resolutionData = InternalData.Load<ResolutionData>("[ResolutionData]");
            if (resolutionData == null)
            {
                resolutionData = new ResolutionData();
                resolutionData.width = 1280;
                resolutionData.height = 720;
                resolutionData.isFull = false;
            }
        }
        // On Phone the cached object is overwritten on every call with the device's current
        // resolution and full screen. This is only done in memory and is not saved.
        if (GamePlatform != GamePlatform.PC)
        {
            resolutionData.width = Screen.currentResolution.width;
            resolutionData.height = Screen.currentResolution.height;
            resolutionData.isFull = true;
        }
        return resolutionData;
    }
    public static void SetResolution(ResolutionData rd)
    {
        SetResolution(rd.width, rd.height, rd.isFull);
    }
    /// <summary>
    /// Only PC applies the change. Screen.SetResolution runs only when width, height or full-screen
    /// state differs from the current screen, so passing the same values again does nothing.
    /// </summary>
    public static void SetResolution(int width, int height, bool isFull)
    {
        if (GamePlatform == global::GamePlatform.PC)
        {
            if (Screen.width != width || Screen.height != height || Screen.fullScreen != isFull)
            {
                Screen.SetResolution(width, height, isFull);
            }
        }
    }
    /// <summary>
    /// Updates the cached object and saves it at once, but does not change the screen;
    /// SetResolution does that.
    /// </summary>
    public static void SetResolutionData(int width, int height, bool isFull)
    {
        if (resolutionData == null)
        {
            resolutionData = new ResolutionData();
        }

        resolutionData.width = width;
        resolutionData.height = height;
        resolutionData.isFull = isFull;

        InternalData.Save("[ResolutionData]", resolutionData);
    }

    public static Vector2 GridSize = new Vector2(0.64f, 0.64f); //格子大小
    public static float GridScale = 0.64f; //缩放比例
    public static float MiniGridScale = 0.64f;
    public static KeyCode MoveUp = KeyCode.UpArrow; //向上箭头建
    public static KeyCode MoveDown = KeyCode.DownArrow;// 向下箭头建
    public static KeyCode MoveLeft = KeyCode.LeftArrow; // 向左箭头键
    public static KeyCode MoveRight = KeyCode.RightArrow;   // 向右箭头键
    public static KeyCode Jump = KeyCode.W; //操作跳跃键
    public static string QG = "123456789";

    // 无效的游戏数据
    public static Vector2 NullVector2 = new Vector2(10000, 10000);
    public static Vector3 NullVector3 = new Vector3(10000, 10000, 10000);

    public delegate void D_Void();///无参无返回值
    public delegate bool D_Boolean();///无参，返回Boolean

    public static bool isNewVer = false;

    /// <summary>
    /// The invariant culture makes "1.5" read as 1.5 on any device locale. A version such as
    /// "1.2.3" is not a valid float, so parsing throws and the result is 0.
    /// </summary>
    public static float GetGameVer()
    {
        try
        {
            return float.Parse(Application.version, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return 0;
        }
    }

}
