/*
 * Picks a key. The key mapping dialog reports the first chosen KeyCode's name and AnyKey reports
 * "Any", both confirmed. An empty key list sends nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Key:UI_VarSetExpandedPanel
{
    public override void Init()
    {
        base.Init();
        labelName = "按键";
    }
    
    public void OpenKeyMapping()
    {
        UI_KeyMapping.Create (OnKeyMappingEnd);
    }
    
    public void AnyKey()
    {
        SetEnd("Any", true);
    }
    
    void OnKeyMappingEnd(KeyCode[] kc)
    {
        if (kc.Length > 0)
        {
            SetEnd(kc[0].ToString(), true);
        }
    }
}
