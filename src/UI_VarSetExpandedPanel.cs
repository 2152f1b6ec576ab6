/*
 * Base class for the expanded value editors. Awake runs the virtual Init, and subclasses override
 * SetVarType, SetVarInitValue and Confirm. Every result leaves through SetEnd to the Callback
 * delegate, together with a flag saying whether the choice is final.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel:MonoBehaviour
{
    [HideInInspector]
    public RectTransform rt;
    public string labelName;
    object initValue;
   protected System.Type varType;	
    public D_Callback Callback;
	
    public delegate void D_Callback(object value, bool confirm);
	
    void Awake()
    {
        Init ();
    }
	
    public void SetVarSetPanel(UI_VarSetPanel vsp)
    {
        rt = GetComponent<RectTransform> ();
		
        // Anchors and pivot sit at the top centre, so the panel hangs down from its parent's top
        // edge.
        rt.anchorMin = new Vector2 (0.5F, 1F);
        rt.anchorMax = new Vector2 (0.5F, 1F);
        rt.pivot = new Vector2 (0.5F, 1F);
    }
    
    public virtual void Init()
    {
    }
    
    public virtual void SetVarInitValue(object value)
    {
        initValue = value;
    }
    
    public object GetVarInitValue()
    {
        return initValue;
    }
    
    public virtual void SetVarType (System.Type type)
    {
        varType = type;
    }
	
    public virtual void Confirm()
    {
    }
    
    protected void SetEnd(object value, bool confirm = false)
    {
        // With no Callback assigned the result is dropped. Subclasses pass confirm as true only
        // for a final pick such as a double click.
        if (Callback != null)
        {
            Callback.Invoke(value, confirm);
        }
    }
}
