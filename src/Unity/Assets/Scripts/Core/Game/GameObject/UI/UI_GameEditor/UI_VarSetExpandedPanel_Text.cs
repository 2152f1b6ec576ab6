/*
 * Edits int, float, double, string and VariableName values in one text input box. SetVarType picks
 * the box size, the content type the field accepts and the label. OnInputEnd later turns the typed
 * text back into a value by checking the same stored varType, so the type has to be set before any
 * input ends. SetVarInitValue fills the box and gives it focus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UI_VarSetExpandedPanel_Text : UI_VarSetExpandedPanel
{
    public UI_TextInputBox tif;

    void Start()
    {
        tif.InputEnd += OnInputEnd;

    }

    private void OnInputEnd(string value)
    {
        // A double target is parsed with float.Parse, so a double variable receives a float value.
        if (varType == typeof(int))
        {
            SetEnd(int.Parse(value), false);
        }
        else if (varType == typeof(double) || varType == typeof(float))
        {
            SetEnd(float.Parse(value), false);
        }
        else
        {
            // Every other type, including string and VariableName, is passed on as the raw text.
            SetEnd(value, false);
        }
    }

    override public void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);

        if(value is VariableName)
        {
            tif.inputField.text = ((VariableName)value).value;
        }
        else
        {
            tif.inputField.text = value.ToString();
        }


        // Moves keyboard focus to the input field so typing can start at once.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(tif.inputField.gameObject);
    }

    override public void SetVarType(Type type)
    {
        base.SetVarType(type);
        
        // Only string gets the taller 300x150 box; VariableName uses the same standard content
        // type but the 30-high box. Types not matched below leave the box and label unchanged.
        if (type == typeof(string) || type == typeof(VariableName))
        {
            if(type == typeof(string))
            {
                tif.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 150);
            }
            else
            {
                tif.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 30);
            }

            tif.SetInputType(InputField.ContentType.Standard);

            labelName = "字符串";
        }
        else if (type == typeof(int))
        {
            tif.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 30);

            tif.SetInputType(InputField.ContentType.IntegerNumber);

            labelName = "整数";
        }
        else if (type == typeof(double) || type == typeof(float))
        {
            tif.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 30);

            tif.SetInputType(InputField.ContentType.DecimalNumber);

            labelName = "实数";
        }
    }
}
