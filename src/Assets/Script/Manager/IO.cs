/*
 * Static helpers for finding game folders and files under Data.GameFilePath, plus path checks and
 * size totals. GetSameGameInfoData first checks gidDic for data already found at that path.
 * Otherwise it loads the data through GameEditor.GameFileToData and, when checkAll is set,
 * searches subfolders depth-first. GetSameGameFilePath treats folders whose names start with
 * Data.GameFilePrefix as game folders and searches inside only the other folders.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class IO
{
    /// <summary>
    /// The cache is keyed by searched path. An entry is dropped when it is null or when its stored
    /// path is no longer an existing directory, and it is replaced on a new match.
    /// </summary>
    private static Dictionary<string, GameInfoData> gidDic = new Dictionary<string, GameInfoData>();

    #region 获取方式

    public static DirectoryInfo[] GetAllGameDirectory(string path = null)
    {
        if (path == null)
            path = Data.GameFilePath;
        //目录类
        DirectoryInfo di = new DirectoryInfo(path);
        // A missing root is created, so the call then returns an empty array instead of failing.
        if (!di.Exists)
        {
            di.Create();
        }
        //获取游戏目录数组
        DirectoryInfo[] dis = di.GetDirectories();
        //返回
        return dis;
    }

    //获取目录内的游戏文件
    public static FileInfo[] GetAllGameFile(string path = null)
    {
        List<FileInfo> fis = new List<FileInfo>();
        //检测传入路径null
        if (path == null)
            path = Data.GameFilePath;
        //目录类
        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
        {
            di.Create();
        }
        FileInfo[] files = di.GetFiles();
        for (int i = 0; i < files.Length; i++)
        {
            //没有后缀名的文件跳过
            string name = files[i].Name;
            int index = name.LastIndexOf(".");
            if (index < 0)
                continue;
            else
            {
                string suffix = name.Substring(index + 1);
                // The comparison with Data.GameFileSuffixName is exact and case-sensitive.
                if (suffix.Equals(Data.GameFileSuffixName))
                {
                    name = name.Substring(0, index);
                    fis.Add(files[i]);
                }
            }
        }
        return fis.ToArray();
    }

    //搜索目录以及子目录 ID相同的游戏数据 是null请检查路径和ID
    public static GameInfoData GetSameGameInfoData(string path, string id, bool checkAll = true)
    {
        if (path == null || id == null)
            return null;
        #region 检查集合内是否存在

        if (gidDic.ContainsKey(path))
        {
            var obj = gidDic[path];
            if (obj == null)
            {
                gidDic.Remove(path);
            }
            else if (!Directory.Exists(obj.GetFileFullPath()))
            {
                gidDic.Remove(path);
            }
            else
            {
                // A cached entry with a different id stays in the cache, and the data is loaded
                // again from disk.
                if (obj.id == id)
                    return obj;
            }
        }

        #endregion 检查集合内是否存在

        GameInfoData gid = GameEditor.GameFileToData<GameInfoData>(path);
        if (gid == null)
        {
            // When nothing loads at this path, a search without checkAll ends here; with checkAll
            // it goes on into subfolders.
            if (!checkAll)
                return null;
        }
        else
        {
            if (gid.id == id)
            {
                // The path is stored on the data before caching, so later cache checks can test
                // whether it still exists.
                gid.SetFileFullPath_New(path);
                if (!gidDic.ContainsKey(path))
                    gidDic.Add(path, gid);
                else
                    gidDic[path] = gid;
                return gid;
            }
        }
        if (checkAll)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            if (!di.Exists)
                return null;
            DirectoryInfo[] dis = di.GetDirectories();
            for (int i = 0; i < dis.Length; i++)
            {
                // The first match in GetDirectories order wins. checkAll is passed down, so every
                // level also searches its own subfolders.
                gid = GetSameGameInfoData(dis[i].FullName, id, checkAll);
                if (gid != null)
                    return gid;
            }
        }
        return null;
    }

    //搜索目录以及子目录 包含指定名称 字符串返回全路径
    public static string GetSameGameFilePath(string name, string path = null)
    {
        if (path == null)
            path = Data.GameFilePath;
        DirectoryInfo di = new DirectoryInfo(path);
        DirectoryInfo[] dis = di.GetDirectories();
        for (int i = 0; i < dis.Length; i++)
        {
            // Game folders are matched by exact name and never searched inside. Other folders are
            // searched recursively, and the first hit is returned.
            if (IsGameDirectory(dis[i]))
            {
                if (dis[i].Name == name)
                    return dis[i].FullName;
            }
            else
            {
                string ret = GetSameGameFilePath(name, dis[i].FullName);
                if (ret != null)
                    return ret;
            }
        }
        return null;
    }

    //从路径得到最后一个内容的文件/夹名称
    public static string GetPathLastName(string path)
    {
        // Only '/' counts as a separator: "a/b/c.txt" gives "c.txt", "a\\b" gives null, and a
        // trailing slash gives an empty string.
        if (path.LastIndexOf('/') >= 0)
            return path.Substring(path.LastIndexOf('/') + 1, path.Length - path.LastIndexOf('/') - 1);
        return null;
    }

    #endregion 获取方式

    #region 检查方式

    public static bool IsGameDirectory(DirectoryInfo di)
    {
        if (di == null)
            return false;
        if (di.Name.IndexOf(Data.GameFilePrefix) == 0)
            return true;
        return false;
    }

    //路径存在
    public static bool DirectoryExists(string path)
    {
        return Directory.Exists(path);
    }

    //文件存在
    public static bool FileExists(string path, string fileName)
    {
        return File.Exists(path + "/" + fileName);
    }

    //是否重名 true重名
    public static bool JudgeDuplicateName(string fileName)
    {
        // The name is checked as a folder with the "AG_" prefix under Data.GameFileSavePath.
        if (Directory.Exists(Data.GameFileSavePath + "/AG_" + fileName))
        {
            return true;
        }
        return false;
    }

    //获取文件夹内文件的总尺寸
    public static long GetDirectoryLength(string dirPath)
    {
        //判断给定的路径是否存在,如果不存在则退出
        if (!Directory.Exists(dirPath))
            return 0;

        // File sizes in bytes are added up across all nested folders; a missing path counts as 0.
        long len = 0;
        DirectoryInfo di = new DirectoryInfo(dirPath);
        foreach (FileInfo fi in di.GetFiles())
        {
            len += fi.Length;
        }
        DirectoryInfo[] dis = di.GetDirectories();
        if (dis.Length > 0)
        {
            for (int i = 0; i < dis.Length; i++)
            {
                len += GetDirectoryLength(dis[i].FullName);
            }
        }
        return len;
    }

    //检查字符串的路径 是否包含 目标路径 兼容linux
    public static bool PathContains(string path, string targetPath)
    {
        // Both strings are changed to forward slashes before a case-sensitive substring test, so
        // "C:\\a\\b" contains "a/b".
        if (path.Replace("\\", "/").Contains(targetPath.Replace("\\", "/")))
            return true;
        return false;
    }

    #endregion 检查方式
}
