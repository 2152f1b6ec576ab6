/*
 * Edits an enum choice in a dropdown, taking either a System.Enum or an EnumValue. enumValueArray
 * keeps the raw names while the dropdown may show display names. OnValueChanged reports the raw
 * name at the selected index, so both arrays must stay in the same order.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Enum:UI_VarSetExpandedPanel
{
    public Dropdown dd;
    EnumValue ev;
    string currentValue;
    string[] valueArray;
    string[] enumValueArray;
    
    public override void Init()
    {
        base.Init();
        
        labelName = "枚举值";
    }

    public override void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);
        
        if (value is EnumValue)
        {
            SetEnumValue((EnumValue)value);
        }
        else if (value is System.Enum)
        {
            SetEnumValue((System.Enum)value);
        }
    }

    void SetEnumValue(System.Enum ev)
    {
        if (ev != null)
        {
            currentValue = ev.ToString();
            valueArray = System.Enum.GetNames(ev.GetType());
            // Copies the raw names before valueArray is rewritten with display names.
            enumValueArray = new string[valueArray.Length];
            valueArray.CopyTo(enumValueArray, 0);
            
            InfoAttribute ia;
            
            for (int i = 0; i < valueArray.Length; i++)
            {
                // Where a member has an InfoAttribute, its Name replaces the shown text.
                // currentValue is converted too, so it can still match the dropdown text. For
                // example, a member A whose attribute name is X appears as X, and choosing X
                // reports A.
                ia = Tool.GetInfoAttribute(ev, valueArray[i]);
                
                if (ia != null )
                {
                    if (currentValue == valueArray[i])
                    {
                        currentValue = ia.Name;
                    }
                    
                    valueArray[i] = ia.Name;
                }
            }
            
            
            for(int i = 0; i < valueArray.Length; i++)
            {
                Dropdown.OptionData o = new Dropdown.OptionData(valueArray[i]);
                dd.options.Add(o);
            }

            if (dd.options.Count > 0)
            {
                if (currentValue != null)
                {
                    // When several options match, the last one wins; when none match, the dropdown
                    // keeps its current index.
                    for(int i = 0; i < dd.options.Count; i++)
                    {
                        if (currentValue == dd.options[i].text)
                        {
                            dd.value = i;
                        }
                    }
                }
                else
                {
                    dd.value = 0;
                    OnValueChanged();
                }
            }
        }

        dd.captionText.text = valueArray[dd.value];
    }

    void SetEnumValue(EnumValue enumValue)
    {
        ev = enumValue;
        currentValue = ev.value;
        
        if (ev != null)
        {
            // A missing value list is replaced, on the passed EnumValue itself, by a single "null"
            // entry, so the dropdown has an option.
            if (ev.valueArray == null)
            {
                ev.valueArray = new string[]{"null"};
            }
            
            enumValueArray = new string[ev.valueArray.Length];
            ev.valueArray.CopyTo(enumValueArray, 0);
            
            for (int i = 0; i < ev.valueArray.Length; i++)
            {
                dd.options.Add(new Dropdown.OptionData(ev.valueArray[i]));
            }
            
            if (dd.options.Count > 0)
            {
                if (currentValue != null)
                {
                    for(int i = 0; i < dd.options.Count; i++)
                    {
                        if (currentValue == dd.options[i].text)
                        {
                            dd.value = i;
                        }
                    }
                }
                else
                {
                    // With no current value, the first option is chosen and reported at once.
                    dd.value = 0;
                    OnValueChanged();
                }
            }
        }

        dd.captionText.text = dd.options [dd.value].text;
    }

    public void OnValueChanged()
    {
        // Sends the raw value, not the caption text.
        SetEnd(enumValueArray[dd.value]);
    }	
}
