/*
 * Keeps the editor grid's size and offset in one component that is created when first needed, and
 * exposes them through static properties. Setting GridSize notifies E_OnSetGridSize subscribers,
 * and GridScale compares the current size with the initial 0.64 size. IDData holds per-type id
 * counters keyed by the short codes in typeNameDic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 网格数据
/// </summary>
public class GridData:MonoBehaviour
{
    public static D_OnSetGridSzie E_OnSetGridSize;
    public delegate void D_OnSetGridSzie(Vector2 size);
    Vector2  gridSize;
    Vector2 initGridSize=new Vector2( 0.64f,0.64f);
    Vector2 gridOffset = Vector2.zero;
    public static Vector2 InitGridSize { get { return GetInstance().initGridSize; } }
    public static Vector2 GridSize { get { return GetInstance().gridSize; } set { GetInstance().gridSize=value;if (E_OnSetGridSize != null) { E_OnSetGridSize(value); } } }
    public static Vector2 GridOffset { get { return GetInstance().gridOffset; } set { GetInstance().gridOffset=value; } }

    /// <summary>
    /// Only the x axis is used. For example, a size of 1.28 gives a scale of 2.
    /// </summary>
    public static float GridScale {get{return GridSize.x/InitGridSize.x;} }
    public GridData()
    {
        Init();
    }


    public void Init()
    {
        gridSize = initGridSize;
    }
    static GridData instance;
    public static GridData GetInstance()
    {
        if (instance == null)
        {
            // The first access creates a new GameObject that carries the component.
            instance = new GameObject("GridData").AddComponent<GridData>();
        }
        return instance;
    }

}

/// <summary>
///  id管理
/// </summary>
public class IDData
{

    static public Dictionary<Type, string> typeNameDic = new Dictionary<Type, string> {
                        {typeof(Unit),"U"},
                        {typeof(UnitData),"UD"},
                        {typeof(LevelData),"L"},
                        {typeof(SpriteData),"SP"},
                        {typeof(SkillData),"S"},
                        {typeof(ItemData),"I"},
                        {typeof(GameBackgroundData),"GBD"},
                        {typeof(AudioData),"AU"},
                        {typeof(AnimationData),"A"},
                        {typeof(TriggerData),"T"},
                   };

    /// <summary>
    ///  当前编辑器，物体、关联属性等数量
    /// </summary>
    public int currentID;
    /// <summary>
    ///  类型-名字字典
    /// </summary>
    public Dictionary<string, long> idDic=new Dictionary<string,long>();

    /// <summary>
    /// Every type code starts at counter 0. A duplicate code in typeNameDic would make this Add
    /// throw.
    /// </summary>
    public IDData()
    {
        foreach (var item in typeNameDic.Values)
        {
            idDic.Add(item,0);
        }
    }
}
