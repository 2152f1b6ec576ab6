/*
 * Opens the window for one unit's data: it shows the data's name and builds one frame under grid
 * for each public instance field of type string, int, float, double or bool. Frames from the
 * previous opening are destroyed first, and closing destroys them too.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 扩展属性窗口：列出单位类型的基本字段（文字、数字、开关）供修改
/// </summary>
public class UI_ExtendedAttributes : MonoBehaviour
{
    public Text label;
    public Transform grid;

    List<UI_ExtendedAttributesFrame> frameList = new List<UI_ExtendedAttributesFrame>();

    public void Open(UnitData ud)
    {
        gameObject.SetActive(true);
        // Clear runs before the null check, so Open(null) shows the window with no frames and the
        // old label.
        Clear();
        if (ud == null)
        {
            return;
        }
        label.text = ud.name;
        FieldInfo[] fis = ud.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        for (int i = 0; i < fis.Length; i++)
        {
            System.Type t = fis[i].FieldType;
            // Fields of any other type, including enums, lists and nested classes, get no frame.
            if (t == typeof(string) || t == typeof(int) || t == typeof(float) || t == typeof(double) || t == typeof(bool))
            {
                frameList.Add(UI_ExtendedAttributesFrame.Create(ud, fis[i], grid));
            }
        }
    }

    public void Close()
    {
        Clear();
        gameObject.SetActive(false);
    }

    void Clear()
    {
        for (int i = 0; i < frameList.Count; i++)
        {
            Destroy(frameList[i].gameObject);
        }
        frameList.Clear();
    }
}
