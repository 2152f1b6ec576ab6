/*
 * Picks an object by id from a select panel that SetVarType creates under this panel for the given
 * type. A click sends the id unconfirmed, and a double click on a non-array node sends it
 * confirmed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UI_VarSetExpandedPanel_ObjectSelect:UI_VarSetExpandedPanel
{
    UI_ObjectSelectPanel_New osp;
    
    public override void Init()
    {
        base.Init ();
        
        labelName = "对象";
    }

    void OnSelectEnd(ObjectData od)
    {
        SetEnd(od.id);
    }
    
    void OnDoubleClick(UI_ButtonNode bn)
    {
        if (bn.IsArray)
        {
            return;
        }
        
        if (bn.value is ObjectData)
        {
            SetEnd(((ObjectData)bn.value).id, true);
        }
    }

    public override void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);

        // A Level is looked up by its ld field rather than by itself.
        if (value is Level)
        {
            value = ((Level)value).ld;
        }
        
        StartCoroutine(Find(value));
    }
    
    IEnumerator Find(object value)
    {
        // Finds the value one frame later, and only if SetVarType has already created the panel.
        yield return null;
        
        if (osp)
        {
            osp.Find(value);
        }
    }

    public override void SetVarType(System.Type type)
    {
        osp = UI_ObjectSelectPanel_New.Create(transform, type, OnSelectEnd);
        
        GetComponent<RectTransform>().sizeDelta = osp.GetComponent<RectTransform>().sizeDelta;
        
        osp.rootNode.E_OnDoubleClick += OnDoubleClick;
    }
}
