/*
 * Shows one field of an object, found by reflection, as a labelled text input and writes edits
 * back to that field. Create instantiates the prefab and calls Set, which stores the object and
 * field, picks the label and shows the current value.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 扩展属性框：显示并修改对象的一个字段
/// </summary>
public class UI_ExtendedAttributesFrame : MonoBehaviour
{
    public Text label;
    public InputField inputField;

    object obj;
    FieldInfo fi;

    /// <summary>
    /// 正在修改的对象
    /// </summary>
    public object Obj
    {
        get { return obj; }
    }

    public static UI_ExtendedAttributesFrame Create(object obj, FieldInfo fi, Transform parent)
    {
        UI_ExtendedAttributesFrame eaf = OBJ.CreateUI("UI/GameEditor/UI_ExtendedAttributesFrame", parent).GetComponent<UI_ExtendedAttributesFrame>();
        eaf.Set(obj, fi);
        return eaf;
    }

    void Awake()
    {
        inputField.onEndEdit.AddListener(OnInputEnd);
    }

    public void Set(object obj, FieldInfo fi)
    {
        this.obj = obj;
        this.fi = fi;
        InfoAttribute ia = Tool.GetInfoAttribute(obj.GetType(), fi.Name);
        // Falls back to the raw field name when the field has no info attribute.
        label.text = ia != null ? ia.Name : fi.Name;
        UpdateValue();
    }

    void UpdateValue()
    {
        object v = fi.GetValue(obj);
        inputField.text = v == null ? string.Empty : v.ToString();
    }

    void OnInputEnd(string str)
    {
        try
        {
            // The text is converted to the field's type, so "12" becomes 12 for an int field.
            // Input like "abc" throws and is only logged, and UpdateValue then puts the field's
            // real value back in the box.
            fi.SetValue(obj, Convert.ChangeType(str, fi.FieldType));
            EventManager.OnUpdateData(obj);
        }
        catch (Exception)
        {
            Debug.Log("属性格式错误：" + fi.Name + " " + str);
        }
        UpdateValue();
    }
}
