/*
 * Reads an object's public instance fields by reflection into ObjectAttributesData entries for an
 * editor, and writes an edited entry back into the matching field. GetAllObjectAttributeData
 * builds one entry per eligible field, holding the current value and a baseline initial value.
 * SetObjectAttributes applies one entry's value by field name. Before writing, it snapshots the
 * old value if the entry has no baseline and the editor scene is active.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class ObjectAttributesEditor : MonoBehaviour
{
    /// <summary>
    /// 获取一个物体的属性数据
    /// </summary>
    public static ObjectAttributesData[] GetAllObjectAttributeData(object obj, object initObj = null)
    {
        if (obj == null)
        {
            Debug.LogError("空的对象");
            return new ObjectAttributesData[0];
        }
        // Only public instance fields are read, so properties and private fields never produce
        // entries.
        var lia = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        List<ObjectAttributesData> li = new List<ObjectAttributesData>();
        //获取全部成员

        ObjectAttributesData[] oads = new ObjectAttributesData[lia.Length];
        for (int i = 0; i < oads.Length; i++)
        {
            // A field is kept only if its first InfoAttribute has Serialized set; fields without
            // an InfoAttribute are skipped at once.
            var ias = (InfoAttribute[])lia[i].GetCustomAttributes(typeof(InfoAttribute), true);
            if (ias == null || ias.Length <= 0 || ias != null && ias.Length > 0 && !(ias[0].Serialized))
            {
                continue;
            }

            var val = (JsonIgnoreAttribute[])lia[i].GetCustomAttributes(typeof(JsonIgnoreAttribute), true);
            if (val != null && val.Length > 0)
            {
                continue;
            }

            if (lia[i].DeclaringType == typeof(MonoBehaviour))
            {
                continue;
            }

            if (oads[i] == null)
            {
                oads[i] = new ObjectAttributesData();
                oads[i].objectName = obj.GetType().Name;
                oads[i].varName = lia[i].Name;
                oads[i].varType = lia[i].FieldType;
            }

            oads[i].SetObject(obj);
            oads[i].SetValueObject(lia[i].GetValue(obj));
            oads[i].vd.isConst = true;
            if (ias != null && ias.Length > 0)
            {
                oads[i].via = ias[0];
                oads[i].vd.setType = ias[0].SetType;
                oads[i].helpText = ias[0].Explain;
            }

            oads[i].vd.Set(lia[i].GetValue(obj));
            oads[i].initValue = new ObjectAttributesData();

            // The baseline is taken from initObj only when its runtime type exactly matches obj's;
            // a null or differently typed initObj falls back to a copy of the current value.
            if (initObj != null && initObj.GetType() == obj.GetType())
            {
                oads[i].initValue.vd.Set(lia[i].GetValue(initObj));
                oads[i].initValue.SetValueObject(lia[i].GetValue(initObj));
            }
            else
            {
                oads[i].initValue.vd.Copy(oads[i].vd);
            }

            li.Add(oads[i]);
        }

        // Skipped fields leave null slots in oads, so the result is rebuilt from li to hold only
        // the kept entries, in field order.
        oads = li.ToArray();
        li.Clear();
        li = null;

        return oads;
    }

    /// <summary>
    /// 设置一个物体的属性
    /// </summary>
    public static void SetObjectAttributes(object obj, ObjectAttributesData ad)
    {
        if (obj == null || ad == null)
        {
            return;
        }

        // The field is found by ad.vd.name with the default public lookup; an unknown name leaves
        // the object untouched.
        FieldInfo fd = obj.GetType().GetField(ad.vd.name);
        if (fd == null)
        {
            return;
        }

        try
        {
            // The snapshot is taken before SetValue so the baseline keeps the value from before
            // this edit.
            if (ad.initValue == null && Scene.IsEditorScene)
            {
                ad.SetInitValue(Tool.CopyOjbect(fd.GetValue(obj)));
            }

            fd.SetValue(obj, ad.Get());
        }
        catch (Exception ex)
        {
            // A failed assignment, for example a value of the wrong type, is logged instead of
            // thrown, and the field keeps its old value.
            Debug.LogError("设置属性错误！" + ex);
        }
    }
}
