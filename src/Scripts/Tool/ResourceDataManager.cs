/*
 * Cache of loaded Unity objects keyed by full file path. Add records the file's UTC write time and
 * length with the object. Get returns the object only while the file exists with the same time and
 * length and the object is not destroyed. Otherwise it drops the entry and returns null, so the
 * caller reloads and calls Add again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 外部资源缓存：已经从文件加载过的图片、音频等，文件未修改时直接复用
/// </summary>
public class ResourceDataManager
{
    private class ResourceInfo
    {
        public DateTime lastWriteTime;
        public long length;
        public UnityEngine.Object obj;
    }

    private static ResourceDataManager instance;
    public static ResourceDataManager GetInstance()
    {
        if (instance == null)
            instance = new ResourceDataManager();
        return instance;
    }

    private Dictionary<string, ResourceInfo> riDic = new Dictionary<string, ResourceInfo>();

    /// <summary>
    /// 添加加载好的资源
    /// </summary>
    public void Add(FileInfo fi, UnityEngine.Object obj)
    {
        // Refresh makes the recorded time and length current, not values cached when the FileInfo
        // was made.
        fi.Refresh();
        ResourceInfo ri = new ResourceInfo();
        ri.lastWriteTime = fi.LastWriteTimeUtc;
        ri.length = fi.Exists ? fi.Length : 0;
        ri.obj = obj;
        riDic[fi.FullName] = ri;
    }

    /// <summary>
    /// 获取文件对应的资源，没有或文件已被修改则返回null
    /// </summary>
    public T Get<T>(FileInfo fi) where T : UnityEngine.Object
    {
        ResourceInfo ri;
        if (!riDic.TryGetValue(fi.FullName, out ri))
            return null;
        fi.Refresh();
        if (!fi.Exists || fi.LastWriteTimeUtc != ri.lastWriteTime || fi.Length != ri.length || !ri.obj)
        {
            riDic.Remove(fi.FullName);
            return null;
        }
        // A type mismatch gives null but leaves the entry in place.
        return ri.obj as T;
    }
}
