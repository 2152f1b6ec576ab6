/*
 * Instantiates prefabs from the Prefab resource folder by name, either at a world position with
 * timed destruction or centred under a parent. When the prefab cannot be created, an empty object
 * with that name is made instead, so callers always get an object back.
 */
using UnityEngine;

/// <summary>
/// 特效预制体管理(预制体放在Prefab目录下，如Prefab/SE_Jump)
/// </summary>
public class PrefabManager
{
    public const string PREFAB_PATH = "Prefab/";

    /// <summary>
    /// 在指定位置创建预制体，destroyTime秒后删除
    /// </summary>
    public static GameObject CreatePrefab(string name, Vector3 pos, float destroyTime)
    {
        GameObject obj = Create(name, null);
        obj.transform.position = pos;
        Object.Destroy(obj, destroyTime);
        return obj;
    }

    /// <summary>
    /// 在父物体下创建预制体
    /// </summary>
    public static GameObject CreatePrefab(string name, Transform parent)
    {
        GameObject obj = Create(name, parent);
        obj.transform.localPosition = Vector3.zero;
        return obj;
    }

    static GameObject Create(string name, Transform parent)
    {
        GameObject obj = OBJ.Create(PREFAB_PATH + name, parent);
        if (obj == null)
        {
            obj = new GameObject(name);
            // Passing false keeps the local values, so the empty object sits at the parent's
            // origin.
            obj.transform.SetParent(parent, false);
        }
        return obj;
    }
}
