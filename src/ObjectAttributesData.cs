/*
 * Stores one named, typed attribute value for an object, and provides an array of such entries
 * that can be merged and written into live objects. An ObjectAttributesData keeps its value in a
 * VarData created on first use. It also holds optional element values in vds, which Get copies
 * into an array value, two untyped objects set from outside, and an initValue that IsRevise
 * compares against to detect a change. ObjectAttributesDataArray matches entries by object name
 * and by the VarData name, type and Value. It adds entries by reflecting on public fields, merges
 * another array into itself, and passes matching entries to ObjectAttributesEditor to write into
 * an object or into one of its public fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 对象属性数据
/// </summary>
[Serializable]
public class ObjectAttributesData
{
    /// <summary>
    /// 获得类型为Skill的技能属性的方法
    /// </summary>
    [FunctionInfo(Name = "创建(技能属性)", Text = "创建一个类型为·,属性为·，值为·的对象属性")]
    public static ObjectAttributesData Create_Skill(SkillData t, ObjectAttributesEnum a, VarData v)
    {
        // The result keeps v as its VarData.
        return new ObjectAttributesData()
        {
            vd = v
        };
    }

    private object obj;

    public void SetObject(object obj)
    {
        this.obj = obj;
    }

    public object GetObject()
    {
        return obj;
    }

    private object valueObj;

    public void SetValueObject(object obj)
    {
        valueObj = obj;
    }

    public object GetValueObject()
    {
        return valueObj;
    }

    private VarData vd_;

    /// <summary>
    /// 变量的数据
    /// </summary>
    public VarData vd
    {
        get
        {
            // Created on first read, so vd never returns null; even a plain read leaves an empty
            // VarData in place.
            if (vd_ == null)
                vd_ = new VarData();
            return vd_;
        }
        set
        {
            vd_ = value;
        }
    }

    /// <summary>
    /// 变量的数据
    /// </summary>
    [JsonIgnore]
    public VarData[] vds;

    [JsonIgnore]
    public ObjectAttributesData initValue;

    [JsonIgnore]
    public bool IsRevise
    {
        get
        {
            // A missing initValue is logged as an error and counts as revised, so callers treat
            // the value as changed.
            if (initValue == null)
            {
                Debug.LogError("空的初始值");
                return true;
            }

            // Unchanged means the two VarData Value members compare equal with ==; any other
            // result reports a revision.
            if (initValue.vd.Value == vd.Value)
                return false;

            return true;
        }
    }

    public void SetInitValue(object value)
    {
        // The first call creates initValue; later calls only overwrite the value it holds.
        if (initValue == null)
            initValue = new ObjectAttributesData();
        initValue.vd.Set(value);
    }

    /// <summary>
    /// 是哪个对象的属性
    /// </summary>
    [JsonProperty(PropertyName = "on")]
    public string objectName;

    /// <summary>
    /// 变量的帮助提示
    /// </summary>
    [JsonIgnore]
    public string helpText;

    [JsonIgnore]
    public string varName
    {
        get
        {
            // The Name of via takes priority over the VarData name. The setter writes only
            // vd.name, so while via is set, a read does not show what was written.
            if (via != null)
                return via.Name;
            return vd.name;
        }
        set
        {
            vd.name = value;
        }
    }

    [JsonIgnore]
    public Type varType
    {
        get
        {
            // A value object set through SetValueObject decides the reported type; otherwise the
            // result comes from vd.GetType().
            if (GetValueObject() != null)
                return GetValueObject().GetType();
            return vd.GetType();
        }
        set
        {
            // The setter stores the type's ToString text in vd.type, which is the form
            // GetObjectAttributesData compares against.
            vd.type = value.ToString();
        }
    }

    [JsonIgnore]
    public string varValue
    {
        get
        {
            return vd.GetValueText();
        }
        set
        {
            vd.Value = value;
        }
    }

    /// <summary>
    /// When vds is set and the current value is an array, each vds element is written into the same
    /// index of that array. The loop stops at whichever length is shorter. For example, an array of
    /// length 3 with two vds entries fills indexes 0 and 1 and keeps index 2. The array is then
    /// stored back into vd.
    /// </summary>
    public object Get()
    {
        if (vds != null)
        {

            if (vd.Get(false) is Array)
            {
                Array arr = (Array)vd.Get(false);
                for (int i = 0; i < arr.Length; i++)
                {
                    if (vds.Length <= i)
                        break;
                    arr.SetValue(vds[i].Get(false), i);

                    // Each copied element is logged.
                    Debug.Log(vds[i].Get(false));
                }
                vd.Set(arr);
            }
        }


        // Whether or not vds was applied, the result is what vd now holds.
        return vd.Get(false);
    }

    [JsonIgnore]
    public InfoAttribute via;
}

/// <summary>
/// 对象属性数据的数组
/// </summary>
[Serializable]
public class ObjectAttributesDataArray
{
    /// <summary>
    /// oadArray keeps its empty-array initializer here, so the methods that loop over it work at
    /// once.
    /// </summary>
    public ObjectAttributesDataArray()
    {

    }

    public ObjectAttributesDataArray(ObjectAttributesData[] oadArray)
    {
        // The given array is stored by reference.
        this.oadArray = oadArray;
    }

    /// <summary>
    /// 对象属性数据数组
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public ObjectAttributesData[] oadArray = new ObjectAttributesData[0];

    /// <summary>
    /// 添加数据
    /// </summary>
    /// <param name="type">属于的类型</param>
    /// <param name="name">属性名</param>
    /// <param name="value"></param>
    public void Add(Type type, string name, object value)
    {
        // Type.GetField with only a name finds public fields. If the name does not match one,
        // nothing is added.
        FieldInfo fi = type.GetField(name);

        if (fi == null)
            return;

        bool isAdd = false;

        // An existing entry found by Get is updated in place; otherwise a new entry is filled in
        // and appended afterwards.
        ObjectAttributesData oad = Get(type, fi.FieldType, name);
        if (oad == null)
        {
            oad = new ObjectAttributesData();
            isAdd = true;
        }

        oad.objectName = type.Name;
        // The VarData is reset before name, field type and value are written, so nothing from a
        // reused entry remains.
        oad.vd.SetToNull();
        oad.vd.Set(name, fi.FieldType, value);

        if (isAdd)
            oadArray = Tool.ArrayAddObject(oadArray, oad);
    }

    /// <summary>
    /// 是否为空
    /// </summary>
    /// <returns></returns>
    public bool IsNullValue()
    {
        // True only for an empty array.
        if (oadArray.Length <= 0)
            return true;

        return false;
    }

    /// <summary>
    /// 查询数组中是否存在oad相同的对象
    /// </summary>
    public bool Contains(ObjectAttributesData oad)
    {
        // An entry counts as contained only when object name, variable name, type text and Value
        // are all equal.
        for (int i = 0; i < oadArray.Length; i++)
        {
            if (oadArray[i].objectName == oad.objectName)
                if (oadArray[i].vd.name == oad.vd.name)
                    if (oadArray[i].vd.type == oad.vd.type)
                        if (oadArray[i].vd.Value == oad.vd.Value)
                            return true;

        }
        return false;
    }

    /// <summary>
    /// 获取在oadArray中的ObjectAttributesData
    /// </summary>
    /// <returns></returns>
    public ObjectAttributesData Get(Type type, Type varType, string varName)
    {
        // Get matches objectName against type.ToString(), the variable name, and vd.GetType()
        // against varType. The first match is returned.
        for (int i = 0; i < oadArray.Length; i++)
        {
            if (oadArray[i].objectName == type.ToString())
                if (oadArray[i].vd.name == varName)
                    if (oadArray[i].vd.GetType() == varType)
                        return oadArray[i];
        }

        return null;
    }

    /// <summary>
    /// 将指定的ObjectAttributesDataArray中的变量合并到现在的数据中
    /// </summary>
    public void MergeObjectAttributesDataArray(ObjectAttributesDataArray oada, bool overlay = false)
    {
        // Does nothing if either side or the incoming array is null.
        if (oada == null || oadArray == null || oada.oadArray == null)
            return;

        List<ObjectAttributesData> tempList = new List<ObjectAttributesData>();

        for (int i = 0; i < oada.oadArray.Length; i++)
        {
            // An index comes back only for an entry with the same object name, variable name and
            // type but a different Value. Every other incoming entry is queued as new, including
            // one that is equal in all four.
            int index = GetSameObjectAttributesDataIndex(oada.oadArray[i]);

            if (index < 0)
                tempList.Add(oada.oadArray[i]);
            else
            {
                // With overlay, the incoming entry replaces the existing one at its index; without
                // it, the existing entry stays.
                if (overlay == true)
                    oadArray[index] = oada.oadArray[i];
            }
        }

        // Queued new entries come first, followed by all existing ones. For example, existing [A,
        // B] and a new C give [C, A, B].
        for (int i = 0; i < oadArray.Length; i++)
        {
            tempList.Add(oadArray[i]);
        }

        oadArray = tempList.ToArray();

        tempList.Clear();
        tempList = null;
    }

    /// <summary>
    /// 设置对象属性
    /// </summary>
    /// <returns></returns>
    public bool SetObjectAttributes(object obj)
    {
        // Returns false for a null array, or when no entry could be applied.
        if (oadArray == null)
            return false;

        bool result = false;

        for (int i = 0; i < oadArray.Length; i++)
        {
            // An entry whose objectName equals the short type name of obj is written into obj
            // itself.
            if (obj.GetType().Name == oadArray[i].objectName)
            {
                ObjectAttributesEditor.SetObjectAttributes(obj, oadArray[i]);
                result = true;
            }
            else if (oadArray[i].objectName != null)
            {
                // Otherwise objectName is treated as the name of a public instance field of obj,
                // matched regardless of case, and the entry is written into that field's current
                // value.
                var fields = obj.GetType().GetField(oadArray[i].objectName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                if (fields != null)
                {
                    ObjectAttributesEditor.SetObjectAttributes(fields.GetValue(obj), oadArray[i]);
                    result = true;
                }
            }

        }

        // True as soon as at least one entry was applied.
        if (result)
            return true;

        return false;
    }

    /// <summary>
    /// 相同的ObjectAttributesDataArray对象的数组下标
    /// </summary>
    public int GetSameObjectAttributesDataIndex(ObjectAttributesData oad)
    {
        if (oadArray == null)
            return -1;

        // A log line is written on every call.
        Debug.Log("合并数据");

        for (int i = 0; i < oadArray.Length; i++)
        {
            if (oadArray[i].objectName == oad.objectName)
                if (oadArray[i].vd.name == oad.vd.name)
                    if (oadArray[i].vd.type == oad.vd.type)
                    {
                        Debug.Log(oadArray[i].vd.Value + "___" + oad.vd.Value);
                        // The same object name, variable name and type with a different Value is
                        // what marks an entry as replaceable during a merge.
                        if (oadArray[i].vd.Value != oad.vd.Value)
                            return i;
                    }
        }
        return -1;
    }

    /// <summary>
    /// 相同的ObjectAttributesDataArray对象
    /// </summary>
    public ObjectAttributesData GetSameObjectAttributesData(ObjectAttributesData oad)
    {
        if (oadArray == null)
            return null;

        for (int i = 0; i < oadArray.Length; i++)
        {
            // Uses the same rule as GetSameObjectAttributesDataIndex but returns the entry itself.
            if (oadArray[i].objectName == oad.objectName)
                if (oadArray[i].vd.name == oad.vd.name)
                    if (oadArray[i].vd.type == oad.vd.type)
                        if (oadArray[i].vd.Value != oad.vd.Value)
                            return oadArray[i];
        }
        return null;
    }

    /// <summary>
    /// 获取指定对象属性
    /// </summary>
    /// <returns>没找到会返回null</returns>
    public ObjectAttributesData GetObjectAttributesData(string objectName, string varName, Type varType)
    {
        // Compares vd.type with varType.ToString(), the same text the varType setter stores;
        // returns the first match or null.
        for (int i = 0; i < oadArray.Length; i++)
        {
            if (oadArray[i].objectName == objectName)
                if (oadArray[i].vd.name == varName)
                    if (oadArray[i].vd.type == varType.ToString())
                        return oadArray[i];
        }
        return null;
    }
}
