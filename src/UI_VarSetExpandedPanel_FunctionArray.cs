/*
 * Edits a function array in one of two ways, chosen with the two entries of sp. The first builds a
 * new array in the function array editor fae, whose saves arrive through SetEnd as a
 * FunctionDataArray. The second points at an existing trigger and sends its id instead, confirmed
 * only on a double click. SetVarType gives the editor an empty array of the matching subclass.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UI_VarSetExpandedPanel_FunctionArray:UI_VarSetExpandedPanel
{
    public Transform node;
    public UI_FunctionArrayEditor_New fae;
    public UI_ObjectSelectPanel_New osp;
    public UI_SelectPanel sp;
    
    public override void Init()
    {
        base.Init();
        sp.Add ("新建函数", UseNewFunctionArray);
        sp.Add ("从触发器中获取", UseTrigger);

        fae.De_CallBack = OnSaveFunctionArray;

        labelName = "函数组";
    }

    public override void SetVarType (System.Type type)
    {
        base.SetVarType (type);

        FunctionDataArray functionDataArray;

        // Picks the concrete subclass that matches the requested type, falling back to plain
        // FunctionDataArray, and loads it empty into the editor's root.
        if (type == typeof(EventDataArray))
        {
            functionDataArray = new EventDataArray();
        }
        else if (type == typeof(ConditionDataArray))
        {
            functionDataArray = new ConditionDataArray();
        }
        else if (type == typeof(ActionDataArray))
        {
            functionDataArray = new ActionDataArray();
        }
        else
        {
            functionDataArray = new FunctionDataArray();
        }

        functionDataArray.Set ();
        
        fae.SetNodeFunctionArray (fae.rootNode, functionDataArray);
    }

    public override void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);
        
        if (value is FunctionDataArray)
        {
            sp.Select(0);
            fae.SetNodeFunctionArray (fae.rootNode, (FunctionDataArray)value);
        }
        else if (value is string)
        {
            sp.Select(1);
            StartCoroutine(Find(GameData.GetInstance().tda.GetData<TriggerData>((string)value)));
        }
    }
    
    IEnumerator Find(TriggerData td)
    {
        // Waits one frame before asking the select panel to find the trigger.
        yield return null;
        osp.Find(td);
    }
    
    void UseNewFunctionArray()
    {
        if (osp)
        {
            osp.gameObject.SetActive(false);
        }
        fae.gameObject.SetActive(true);
    }
    
    void OnSaveFunctionArray(FunctionDataArray fda)
    {
        SetEnd(fda);
    }

    public override void Confirm()
    {
        base.Confirm();
        
        if (fae.gameObject.activeSelf)
        {
            fae.gameObject.SetActive(false);
        }
    }
    
    void UseTrigger()
    {
        if (fae)
        {
            fae.gameObject.SetActive(false);
        }
        
        // The trigger select panel is created once, under node and filtered to TriggerData, and
        // reused after that.
        if (osp == null)
        {
            osp = UI_ObjectSelectPanel_New.Create(node, typeof(TriggerData), OnSelectTriggerEnd);
            osp.rootNode.E_OnDoubleClick +=  OnDoubleTriggerEnd;
        }

        osp.gameObject.SetActive(true);
    }
    
    void OnSelectTriggerEnd(ObjectData od)
    {
        if (od is TriggerData)
        {
            SetEnd (od.id);
        }
    }

    void OnDoubleTriggerEnd(UI_ButtonNode bn)
    {
        // Array nodes and non-trigger values are ignored.
        if (bn.IsArray || !(bn.value is TriggerData))
        {
            return;
        }
        
        if (bn.value is ObjectData)
        {
            SetEnd(((ObjectData)bn.value).id, true);
        }
    }
}
