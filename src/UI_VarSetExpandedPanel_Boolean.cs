/*
 * Edits a bool with a pair of toggles. The initial value switches on the matching toggle, and
 * SetValue reports the choice as the string "True" or "False", not as a bool.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Boolean:UI_VarSetExpandedPanel
{
    public Toggle trueToggle;
    public Toggle falseToggle;

    public override void Init()
    {
        base.Init();
        labelName = "布尔值";
    }
	
    public override void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);
        
        if (value.GetType() == typeof(bool))
        {
            if ((bool)value)
            {
                trueToggle.isOn = true;
            }
            else
            {
                falseToggle.isOn = true;
            }
        }
    }
	
    public void SetValue(bool be)
    {
        SetEnd(be.ToString());
    }		
}
