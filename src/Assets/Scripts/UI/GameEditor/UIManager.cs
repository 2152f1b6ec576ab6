/*
 * Keeps a static stack of open interface objects, with the last added on top. Destroyed objects
 * compare equal to null in Unity and are pruned lazily whenever CurrentUI or GetUICount is read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 编辑器界面管理：记录当前打开的界面（后打开的在最上层），用于快捷键只响应最上层界面
/// </summary>
public static class UIManager
{
    static List<GameObject> uiList = new List<GameObject>();

    /// <summary>
    /// 最上层的界面
    /// </summary>
    public static GameObject CurrentUI
    {
        get
        {
            Clean();
            if (uiList.Count <= 0)
            {
                return null;
            }
            return uiList[uiList.Count - 1];
        }
    }

    public static void AddUI(GameObject ui)
    {
        // Removing first moves an already-listed interface to the top instead of listing it twice.
        uiList.Remove(ui);
        uiList.Add(ui);
    }

    public static void RemoveUI(GameObject ui)
    {
        uiList.Remove(ui);
    }

    public static int GetUICount()
    {
        Clean();
        return uiList.Count;
    }

    //移除已销毁的界面
    static void Clean()
    {
        for (int i = uiList.Count - 1; i >= 0; i--)
        {
            if (uiList[i] == null)
            {
                uiList.RemoveAt(i);
            }
        }
    }
}
