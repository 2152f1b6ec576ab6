/*
 * Base record for named data entries, holding index, name, classify and id, plus three flags that
 * are kept out of JSON. UpdateOADA sets UseOADA from whether GameData's aada contains this object.
 * It must be called again after aada changes, or the flag goes stale.
 */
using System;
using System.Linq;
using UnityEngine;

public class ObjectData
{
    /// <summary>
    /// 在数组中的位置
    /// </summary>
    public int index = -1;
    /// <summary>
    /// 数据名字
    /// </summary>
    public string name;
    /// <summary>
    /// 分类名（暂时只在unity中轻度使用）
    /// </summary>
    public string classify;
    /// <summary>
    /// 数据代表ID
    /// </summary>
    public string id;

    public ObjectData() 
    {
        
    }

    private bool isInternalData = false;
    /// <summary>
    /// 是否是内置数据
    /// </summary>
    [Newtonsoft.Json.JsonIgnoreAttribute]
    public bool IsInternalData
    {
        get { return isInternalData; }
        set { isInternalData = value; }
    }

    private bool useOADA = false;
    /// <summary>
    /// 是否使用OADA
    /// </summary>
    [Newtonsoft.Json.JsonIgnoreAttribute] 
    public bool UseOADA
    {
        get { return useOADA; }
        set { useOADA = value; }
    }

    /// <summary>
    /// 更新OADA状态
    /// </summary>
    public void UpdateOADA()
    {
        // Recomputed from scratch on each call; the earlier value of the flag is ignored.
        if (GameData.GetInstance().aada.Contains(this))
        {
            useOADA = true;
        }
        else
        {
            useOADA = false;
        }
    }

    /// <summary>
    /// Defaults to true and is not serialized, so it resets after loading.
    /// </summary>
    bool canEdit = true;
    /// <summary>
    /// 是否可以编辑
    /// </summary>
    [Newtonsoft.Json.JsonIgnoreAttribute] 
    public bool CanEdit
    {
        get { return canEdit; }
        set { canEdit = value; }
    }
}
