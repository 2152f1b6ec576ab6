/*
 * Static lookups of subfolders and of files with given extensions, placed on a MonoBehaviour.
 * GetAllDirectory returns null for a missing folder. GetAllFile falls back to Data.GameFilePath
 * when path is null and returns an empty array when no suffixes are given.
 */
using System.IO;
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameFile : MonoBehaviour
{
    public class GameFileInfo
    {
        private FileInfo fi;
    }

    public static DirectoryInfo[] GetAllDirectory(string path)
    {
        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
            return null;
        return di.GetDirectories();
    }

    //返回指定目录内 指定后缀名的 所有文件
    public static FileInfo[] GetAllFile(string path, params string[] suffixName)
    {
        List<FileInfo> fis = new List<FileInfo>();
        //检测传入路径null
        if (path == null)
            path = Data.GameFilePath;
        //检测传入后缀null
        if (suffixName == null || suffixName.Length <= 0)
            return fis.ToArray();
        //目录类
        DirectoryInfo di = new DirectoryInfo(path);
        FileInfo[] files = di.GetFiles();
        for (int i = 0; i < files.Length; i++)
        {
            //没有后缀名的文件跳过
            string name = files[i].Name;
            // The extension is taken after the last dot, so "a.b.txt" gives "txt"; files with no
            // dot are skipped.
            int index = name.LastIndexOf(".");
            if (index < 0)
                continue;
            else
            {
                string suffix = name.Substring(index + 1);
                for (int j = 0; j < suffixName.Length; j++)
                {
                    // Only the file's extension is lowercased, so requested suffixes must be
                    // lowercase: "Map.JSON" matches "json" but not "JSON".
                    if (suffix.ToLower().Equals(suffixName[j]))
                    {
                        fis.Add(files[i]);
                        break;
                    }
                }
            }
        }
        return fis.ToArray();
    }
}
