/*
 * Shows one VarData as a clickable row built from the "UI/UI_VarFrame" prefab. SetVarData
 * registers SetVarEnd as the data's callback, so whenever the data invokes it the row redraws its
 * text. OnClick calls vd.Set() and then passes the click to the optional function editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarFrame:MonoBehaviour
{
    VarData	vd;
    public Text nameText;
    public Text valueText;
    public Text text;
    public UI_FunctionEditor fe = null;
    
    /// <summary>
    /// Works like the two-argument Create, then attaches the editor that OnClick notifies.
    /// </summary>
    public static UI_VarFrame Create(UI_FunctionEditor fe, VarData vd, Transform parent)
    {
        UI_VarFrame vf;
        
        vf = UI_VarFrame.Create(vd, parent);
        
        vf.fe = fe;
        
        return vf;
    }
    
    public static UI_VarFrame Create(VarData vd, Transform parent)
    {
        UI_VarFrame vf;

        vf = OBJ.CreateUI("UI/UI_VarFrame", parent).GetComponent<UI_VarFrame> ();
        
        vf.SetVarData (vd);
        
        return vf;
    }
    
    public void SetVarData(VarData vd)
    {
        this.vd = vd;
        
        vd.SetCallback (SetVarEnd);
        text.text = vd.GetText (true);
    }
    
    public VarData GetVarData()
    {
        return vd;
    }
    
    public void OnClick()
    {
        vd.Set ();
        
        if (fe != null)
        {
            fe.OnClickVarFrame(this);
        }
    }

    /// <summary>
    /// Calling SetVarData again registers the same callback again and redraws the text from the
    /// current data.
    /// </summary>
    void SetVarEnd()
    {
        SetVarData(vd);
    }
}
