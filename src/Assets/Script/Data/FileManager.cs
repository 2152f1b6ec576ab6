/*
 * Static helpers for listing, writing, reading and copying files on disk. GetAllFileInfo gathers
 * files into a shared static list across its recursive calls and uses initFindPath to tell the
 * outermost call from nested ones. The public findAll flag must be set before the call to include
 * subfolders, and it is reset to false when the search ends. Writing turns objects into JSON text
 * with XJson after creating the target folder. Reading parses with Newtonsoft.Json and gives
 * default(T) when the file is missing or parsing throws. CopyDir mirrors a folder tree
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class FileManager
{
    #region 迭代器

    //获取文件
    public static FileInfo[] GetAllFileInfo(string path, bool autoCreate = false)
    {
        //是否初始化路径
        if (initFindPath == null)
        {
            // Only the outermost call sees initFindPath unset, so it records its path as the
            // search root and empties the shared list; nested calls skip this and just append.
            initFindPath = path;
            list.Clear();
        }

        //路径存在
        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
        {
            //自动创建
            if (autoCreate)
                di.Create();
            else
                return null;
        }

        //文件数组
        FileInfo[] files = di.GetFiles();
        for (int i = 0; i < files.Length; i++)
            list.Add(files[i]);

        //向下查找文件
        if (findAll == true)
        {
            // Nested calls pass only the path, so they run with autoCreate false; the subfolders
            // listed here already exist.
            DirectoryInfo[] dir = di.GetDirectories();
            for (int i = 0; i < dir.Length; i++)
                GetAllFileInfo(dir[i].FullName);
        }

        //完成搜索
        if (initFindPath == path)
        {
            // Only the call whose path equals the recorded root returns the gathered array and
            // resets the shared state. For example, with findAll true, root A holding a.txt and
            // subfolder B holding b.txt, the result is [a.txt, b.txt]. Because findAll is cleared
            // here, every recursive search must set it again.
            files = list.ToArray();
            list.Clear();
            initFindPath = null;
            findAll = false;
            return files;
        }

        // Nested calls return null, since their files live in the shared list.
        return null;
    }

    //是否搜索路径内 全部文件夹 包含文件夹下的文件夹
    public static bool findAll = false;

    //搜索到的全部文件
    private static List<FileInfo> list = new List<FileInfo>();

    //搜索初始路径
    private static string initFindPath = null;

    //获取文件夹
    public static DirectoryInfo[] GetAllDirectoryInfo(string path)
    {
        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
            return new DirectoryInfo[0];
        return di.GetDirectories();
    }

    #endregion 迭代器

    #region 写入

    public static bool WriterObject(string path, string name, object obj)
    {
        Debug.Log(path + "___" + name + "___" + obj);
        if (path == null || name == null)
            return false;
        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
            di.Create();
        // The name is joined with "/" as a file inside path, so ("Save", "x.json") writes
        // Save/x.json.
        return WriterObject(path + "/" + name, obj);
    }

    public static bool WriterObject(string path, object obj)
    {
        // A null object writes an empty file instead of returning false.
        if (obj == null) return Writer(path, string.Empty);
        return Writer(path, XJson.ToJson(obj));
    }

    public static bool Writer(string path, string name, string content)
    {
        if (path == null || name == null)
            return false;

        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
            di.Create();
        return Writer(path + "/" + name, content);
    }

    public static bool Writer(string path, string contend)
    {
        bool Exception = false;
        // StreamWriter replaces any existing file. The writer is opened outside the try, so only
        // errors raised while writing are logged and turned into false.
        StreamWriter newWriter = new StreamWriter(path);
        try
        {
            newWriter.Write(contend);
        }
        catch
        {
            Debug.Log("写入文件失败：" + path);
            Exception = true;
        }
        // Close runs on both the success and failure paths, so the file handle is released either
        // way.
        newWriter.Close();
        return !Exception;
    }

    #endregion 写入

    #region 读取

    /// <summary>
    /// Only files directly inside path are checked, by exact name. The first match is parsed
    /// through the path overload. A missing folder or no match gives default(T).
    /// </summary>
    public static T ReadObject<T>(string path, string name)
    {
        if (path == null || !Directory.Exists(path))
            return default(T);
        DirectoryInfo di = new DirectoryInfo(path);
        FileInfo[] fis = di.GetFiles();
        if (fis != null && fis.Length > 0)
        {
            for (int i = 0; i < fis.Length; i++)
            {
                if (fis[i].Name == name)
                    return ReadObject<T>(fis[i].FullName);
            }
        }
        return default(T);
    }

    public static string Read(string path)
    {
        if (!File.Exists(path))
        {
            Debug.Log("读取了错误的路径" + path);
            return null;
        }
        StreamReader sr = new StreamReader(path);
        // A null result covers both a missing file and a failed read; only the log message tells
        // them apart.
        string content = null;
        try
        {
            content = sr.ReadToEnd();
        }
        catch
        {
            Debug.Log("读取文件失败：" + path);
        }
        sr.Close();
        return content;
    }

    public static T ReadObject<T>(string path)
    {
        var name = Read(path);
        if (name == null)
            return default(T);
        try
        {
            // The text read from the file is parsed with Newtonsoft.Json. Any exception, such as
            // malformed JSON, gives default(T).
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(name);
        }
        catch
        {
            Debug.Log("读取转化对象失败：" + typeof(T) + "_" + name);
            return default(T);
        }
    }

    /// <summary>
    /// onlyDir skips the files of the top folder only, because recursive calls pass false, so
    /// subfolders are copied with their files. CopyTo with true overwrites existing target files. A
    /// missing source returns without creating the target.
    /// </summary>
    public static void CopyDir(string path, string targetPath, bool onlyDir = false)
    {
        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
            return;
        DirectoryInfo tdi = new DirectoryInfo(targetPath);
        if (!tdi.Exists)
            tdi.Create();
        if (!onlyDir)
        {
            //遍历文件
            FileInfo[] fis = di.GetFiles();
            if (fis != null && fis.Length > 0)
            {
                for (int i = 0; i < fis.Length; i++)
                {
                    fis[i].CopyTo(Path.Combine(tdi.FullName, fis[i].Name), true);
                }
            }
        }

        //遍历文件夹
        DirectoryInfo[] ddi = di.GetDirectories();
        if (ddi != null && ddi.Length > 0)
        {
            for (int i = 0; i < ddi.Length; i++)
            {
                CopyDir(ddi[i].FullName, Path.Combine(tdi.FullName, ddi[i].Name), false);
            }
        }
    }

    #endregion 读取
}
