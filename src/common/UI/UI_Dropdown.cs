/*
 * Wraps the Dropdown on the same object and hooks its onValueChanged on first access through the
 * Dropdown property. A user's choice and a value assignment each raise E_OnSelectEnd once: the
 * setter mutes the inner listener and raises the event itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 下拉框：包装同物体上的 Dropdown，每次设置值（包括设为相同的值）都发出选择结束事件
/// </summary>
public class UI_Dropdown : MonoBehaviour
{
    public delegate void D_OnSelectEnd(int index);
    public event D_OnSelectEnd E_OnSelectEnd;

    Dropdown dropdown;
    bool isSetValue;

    Dropdown Dropdown
    {
        get
        {
            if (dropdown == null)
            {
                dropdown = GetComponent<Dropdown>();
                dropdown.onValueChanged.AddListener(OnValueChanged);
            }
            return dropdown;
        }
    }

    public List<Dropdown.OptionData> options
    {
        get { return Dropdown.options; }
    }

    public Text captionText
    {
        get { return Dropdown.captionText; }
    }

    public bool interactable
    {
        get { return Dropdown.interactable; }
        set { Dropdown.interactable = value; }
    }

    public int value
    {
        get { return Dropdown.value; }
        set
        {
            // Without the flag, a changed value would raise the event twice, once from the
            // listener and once below. Assigning the current value still raises it once here.
            isSetValue = true;
            Dropdown.value = value;
            isSetValue = false;
            SelectEnd(value);
        }
    }

    public void ClearOptions()
    {
        Dropdown.ClearOptions();
    }

    void OnValueChanged(int index)
    {
        if (!isSetValue)
        {
            SelectEnd(index);
        }
    }

    void SelectEnd(int index)
    {
        if (E_OnSelectEnd != null)
        {
            E_OnSelectEnd(index);
        }
    }
}
