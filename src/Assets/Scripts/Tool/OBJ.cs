/*
 * Loads prefabs from Resources by path and instantiates them, while CreateUI first chooses a
 * parent for interface objects. A missing prefab logs an error and returns null to the caller.
 */
using UnityEngine;

/// <summary>
/// 对象创建工具：从Resources中载入预制体并实例化
/// </summary>
public class OBJ
{
    /// <summary>
    /// 界面的默认父物体，为空时界面创建在场景的Canvas下
    /// </summary>
    public static Transform UIParent;

    /// <summary>
    /// 创建物体
    /// </summary>
    /// <param name="path">Resources中的预制体路径</param>
    /// <param name="parent">父物体</param>
    public static GameObject Create(string path, Transform parent = null)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("找不到预制体：" + path);
            return null;
        }
        return Object.Instantiate(prefab, parent);
    }

    /// <summary>
    /// 创建界面
    /// </summary>
    /// <param name="path">Resources中的预制体路径</param>
    /// <param name="parent">父物体，为空时使用UIParent或者场景的Canvas</param>
    public static GameObject CreateUI(string path, Transform parent = null)
    {
        if (parent == null)
        {
            // Parent precedence is the explicit argument, then UIParent, then an object named
            // Canvas; if none is found the object is created at the scene root.
            parent = UIParent != null ? UIParent : GetCanvas();
        }
        return Create(path, parent);
    }

    /// <summary>
    /// 场景中的界面根物体
    /// </summary>
    private static Transform GetCanvas()
    {
        // GameObject.Find matches by name among active objects only, so an inactive Canvas is not
        // found.
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            return canvas.transform;
        }
        return null;
    }
}
