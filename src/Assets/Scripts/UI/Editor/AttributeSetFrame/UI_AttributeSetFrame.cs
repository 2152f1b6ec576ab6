/*
 * Binds one editable value, either a field read by reflection on an object or one entry of a
 * string-keyed dictionary, to a row of UI controls and writes edits back. Set stores the target
 * and key, then SetInfoType(string) schedules the parameterless SetInfoType, which picks a value
 * kind from the field type or dictionary type, loads the current value and shows one matching
 * control through SetInputType. The handlers OnInputEnd, OnToggleEnd, OnDropdownEnd,
 * OnSelectSprite and OnSelectPlaceUnit turn the control's content into a value and store it in the
 * same target while autoRevise is on. For types it does not handle, the button just raises
 * E_Callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// 属性栏框架
/// </summary>
public class UI_AttributeSetFrame : MonoBehaviour
{
    public InputField inputField;
    public Toggle toggle;
    public Button button;
    public Text buttonText;
    public Image image;
    public Dropdown dropdown;
    /// <summary>
    /// When true, a string value is treated as a place-unit ID and shown as a picker button;
    /// SetInfoType(string) sets it when the attribute type is PlaceUnit.
    /// </summary>
    public bool isPlaceUnit = false;
    public bool isImage = false;
    /// <summary>
    /// When false, the toggle and input handlers leave the target unchanged.
    /// </summary>
    public bool autoRevise = true;
    /// <summary>
    /// Non-empty makes a string value show as a dropdown of these choices.
    /// </summary>
    public string[] dropdownArray;
    /// <summary>
    /// Reflected field to read and write; null means the target is a dictionary addressed by key.
    /// </summary>
    private FieldInfo info;
    private object obj;
    private InfoType infoType;
    private string key;
    private string ID;
    private bool canRevise = false;
    public delegate void D_Callback(FieldInfo info, object obj);
    public event D_Callback E_Callback;
    public delegate void D_OnRevise(UI_AttributeSetFrame asf);
    public event D_OnRevise E_OnRevise;

    private enum InfoType
    {
        Int,
        Double,
        String,
        Bool,
        Dropdown,
        Other
    }

    public object Obj
    {
        get
        {
            return obj;
        }
    }

    /// <summary>
    /// 设置信息类型
    /// </summary>
    public void SetInfoType(string attributeName)
    {
        // Split always returns at least one element, so the last segment is used; "A$B$speed"
        // gives "speed", and a name with no '$' is used whole.
        string[] arr = attributeName.Split('$');

        if (arr.Length > 0)
        {
            attributeName = arr[arr.Length - 1];
        }

        Type type = AttributeData.GetAttributeType(attributeName);

        if (type == typeof(PlaceUnit))
        {
            isPlaceUnit = true;
        }

        // Unity's Invoke runs the parameterless SetInfoType 0.05 seconds later, so changes made to
        // dropdownArray, isImage or isPlaceUnit before then are what the fill sees.
        Invoke("SetInfoType", 0.05f);
    }

    /// <summary>
    /// Dictionary mode: clearing info makes every read and write below go through obj[key].
    /// </summary>
    public void Set(object dic, string key)
    {
        this.key = key;
        obj = dic;
        info = null;
        SetInfoType(key);
    }

    /// <summary>
    /// Field mode: obj is the instance that owns the field.
    /// </summary>
    public void Set(object obj, FieldInfo info)
    {
        this.obj = obj;
        this.info = info;
        SetInfoType(info.Name);
    }

    void Start()
    {
        canRevise = true;
    }

    /// <summary>
    /// 设置输入类型，输入框／开关
    /// </summary>
    public void SetInputType(GameObject obj)
    {
        // Shows only the control whose GameObject matches obj and hides the rest; null hides all
        // five, and any other object changes nothing.
        if (obj == toggle.gameObject)
        {
            inputField.gameObject.SetActive(false);
            dropdown.gameObject.SetActive(false);
            image.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            toggle.gameObject.SetActive(true);
        }
        else if (obj == button.gameObject)
        {
            inputField.gameObject.SetActive(false);
            dropdown.gameObject.SetActive(false);
            image.gameObject.SetActive(false);
            toggle.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
        }
        else if (obj == dropdown.gameObject)
        {
            inputField.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            image.gameObject.SetActive(false);
            toggle.gameObject.SetActive(false);
            dropdown.gameObject.SetActive(true);
        }
        else if (obj == image.gameObject)
        {
            inputField.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            dropdown.gameObject.SetActive(false);
            toggle.gameObject.SetActive(false);
            image.gameObject.SetActive(true);
        }
        else if (obj == inputField.gameObject)
        {
            button.gameObject.SetActive(false);
            dropdown.gameObject.SetActive(false);
            toggle.gameObject.SetActive(false);
            image.gameObject.SetActive(false);
            inputField.gameObject.SetActive(true);
        }
        else if (obj == null)
        {
            button.gameObject.SetActive(false);
            dropdown.gameObject.SetActive(false);
            toggle.gameObject.SetActive(false);
            image.gameObject.SetActive(false);
            inputField.gameObject.SetActive(false);
        }
    }

    private void SetInfoType()
    {
        // && binds tighter than ||, so each test means "field of this type" or "dictionary of
        // exactly this value type"; kinds are tried in the order Int, Double, String, Bool, then
        // Other.
        if (info != null && info.FieldType == typeof(int) || obj != null && obj.GetType() == typeof(Dictionary<string, int>))
        {
            infoType = InfoType.Int;
            inputField.contentType = InputField.ContentType.IntegerNumber;
            if (info != null)
            {
                inputField.text = info.GetValue(obj).ToString();
            }
            else
            {
                inputField.text = ((Dictionary<string, int>)obj)[key].ToString();
            }
            SetInputType(inputField.gameObject);
        }
        else if (info != null && info.FieldType == typeof(double) || obj != null && obj.GetType() == typeof(Dictionary<string, double>))
        {
            infoType = InfoType.Double;
            inputField.contentType = InputField.ContentType.DecimalNumber;
            if (info != null)
            {
                inputField.text = info.GetValue(obj).ToString();
            }
            else
            {
                inputField.text = ((Dictionary<string, double>)obj)[key].ToString();
            }
            SetInputType(inputField.gameObject);
        }
        else if (info != null && info.FieldType == typeof(string) || obj != null && obj.GetType() == typeof(Dictionary<string, string>))
        {
            //是否有下拉菜单
            infoType = InfoType.String;

            if (dropdownArray != null && dropdownArray.Length > 0)
            {
                dropdown.ClearOptions();
                int index = 0;

                for (int i = 0; i < dropdownArray.Length; i++)
                {
                    Dropdown.OptionData od = new Dropdown.OptionData();
                    od.text = dropdownArray[i];
                    dropdown.options.Add(od);

                    // Compares each choice with the current value; with duplicate choices the last
                    // match wins, and with no match index stays 0.
                    if (od.text.Equals(info.GetValue(obj).ToString()))
                    {
                        index = i;
                    }
                }

                // Moving the value to a temporary blank entry first makes the assignment of index
                // a real change, so the dropdown refreshes its shown choice even when index equals
                // its old value; the blank entry is removed afterwards.
                Dropdown.OptionData od1 = new Dropdown.OptionData();
                od1.text = string.Empty;
                dropdown.options.Add(od1);
                dropdown.value = dropdown.options.Count - 1;
                dropdown.value = index;
                dropdown.options.RemoveAt(dropdown.options.Count - 1);


                SetInputType(dropdown.gameObject);
            }
            else if (isImage)//仅限游戏初始化界面右侧属性栏的图片资源用
            {
                image.sprite = SpriteManager.GetSprite(info.GetValue(obj).ToString(), false);
                SetInputType(image.gameObject);
            }
            else if (isPlaceUnit)//仅限游戏初始化界面右侧属性栏的地点资源用
            {
                // The dictionary value is a place-unit ID; if the lookup finds no unit the button
                // shows a fallback label.
                Debug.Log("________" + (obj as Dictionary<string, string>)[key]);
                PlaceUnit pu = PlaceUnitManager.GetPlaceUnit((obj as Dictionary<string, string>)[key]);
                if (pu)
                {
                    buttonText.text = pu.UD.name;
                }
                else
                {
                    buttonText.text = "选择";
                }

                SetInputType(button.gameObject);
            }
            else
            {
                SetInputType(inputField.gameObject);
            }

            // The input field gets the text in every string mode, even when hidden, because
            // OnInputEnd reads inputField.text as the value to store after a dropdown, image or
            // place-unit pick.
            if (info != null)
            {
                inputField.text = info.GetValue(obj).ToString();
            }
            else
            {
                inputField.text = ((Dictionary<string, string>)obj)[key];
            }
        }
        else if (info != null && info.FieldType == typeof(bool) || obj != null && obj.GetType() == typeof(Dictionary<string, bool>))
        {
            if (info != null)
            {
                toggle.isOn = (bool)info.GetValue(obj);
            }
            else
            {
                toggle.isOn = ((Dictionary<string, bool>)obj)[key];
            }

            SetInputType(toggle.gameObject);
            infoType = InfoType.Bool;
        }
        else//其他特殊类型，例如Color，DateTime
        {
            // Other leaves infoType out of OnInputEnd, so nothing is written back here; the button
            // only reaches E_Callback.
            infoType = InfoType.Other;
            SetInputType(button.gameObject);
            return;
        }
    }

    /// <summary>
    /// 当按按钮
    /// </summary>
    public void OnClickEnd()
    {
        // A place-unit frame opens the picker and still raises E_Callback right after.
        if (isPlaceUnit)
        {
            //通过地点单位管理器，选择地点单位
            UI_GameEditor.GetInstance().ec.OpenSelectPlaceUnit(OnSelectPlaceUnit);
        }

        if (E_Callback != null)
        {
            // In dictionary mode info is null here.
            E_Callback(info, obj);
        }
    }

    public void OnSelectPlaceUnit(PlaceUnit pu)
    {
        // The ID goes into the input field so OnInputEnd stores it as the string value.
        inputField.text = pu.pud.ID;
        buttonText.text = pu.UD.name;
        Debug.Log(pu.pud.ID);
        OnInputEnd();
    }

    public void OnClickImage()
    {
        UI_SpritePanel.Create(OnSelectSprite);
    }

    public void OnSelectSprite(SpriteData sd)
    {
        image.sprite = sd.GetSprite();
        // The sprite's path, not the sprite, is what OnInputEnd stores.
        inputField.text = SpriteManager.GetPath(image.sprite);
        OnInputEnd();
    }

    /// <summary>
    /// 当选择中了下拉列表里的项
    /// </summary>
    public void OnDropdownEnd()
    {
        // The chosen text is routed through the input field so OnInputEnd writes it like typed
        // text.
        inputField.text = dropdown.options[dropdown.value].text;
        OnInputEnd();
    }

    /// <summary>
    /// 当开关值发生变化
    /// </summary>
    public void OnToggleEnd()
    {
        if (!autoRevise)
        {
            return;
        }

        // Writes the toggle state into the field or obj[key].
        if (toggle.isOn)
        {
            if (info != null)
            {
                info.SetValue(obj, true);
            }
            else
            {
                ((Dictionary<string, bool>)obj)[key] = true;
            }
        }
        else
        {
            if (info != null)
            {
                info.SetValue(obj, false);
            }
            else
            {
                ((Dictionary<string, bool>)obj)[key] = false;
            }
        }
    }

    /// <summary>
    /// 当输入框的值发生变化
    /// </summary>
    public void OnInputEnd()
    {
        if (!autoRevise)
        {
            return;
        }

        // Bool and Other kinds are not handled here; toggles write through OnToggleEnd.
        if (infoType == InfoType.String)
        {
            if (info != null)
            {
                info.SetValue(obj, inputField.text);
            }
            else
            {
                ((Dictionary<string, string>)obj)[key] = inputField.text;
            }
        }
        else if (infoType == InfoType.Int)
        {
            if (info != null)
            {
                // int.Parse throws on text that is empty or not a whole number, such as "-" alone;
                // double.Parse below behaves the same.
                info.SetValue(obj, int.Parse(inputField.text));
            }
            else
            {
                ((Dictionary<string, int>)obj)[key] = int.Parse(inputField.text);
            }
        }
        else if (infoType == InfoType.Double)
        {
            if (info != null)
            {
                info.SetValue(obj, double.Parse(inputField.text));
            }
            else
            {
                ((Dictionary<string, double>)obj)[key] = double.Parse(inputField.text);
            }
        }
    }
}
