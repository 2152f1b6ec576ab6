/*
 * Shows an object in the attributes editor oae. Confirm sends back the same object reference it
 * was given, unconfirmed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Object:UI_VarSetExpandedPanel
{
    public UI_ObjectAttributesEditor oae;
    object value;
    
    public override void Init()
    {
        base.Init();
        labelName = "对象";
    }
    
    public override void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);
        
        this.value = value;
        oae.Set(value, null);
    }

    public override void Confirm()
    {
        base.Confirm();
        SetEnd(value);
    }
}
