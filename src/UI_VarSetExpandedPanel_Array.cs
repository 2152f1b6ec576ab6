/*
 * Edits an array value as a list of rows in sp, each row holding a constant VarData for one
 * element. SetVarInitValue rebuilds the rows from an array. Add, Delete, Edit and the move buttons
 * change the rows, then Save returns them as a VarData[] through SetEnd, never confirmed. Add
 * rebuilds the whole list from the Array property plus one empty slot placed after the current
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Array:UI_VarSetExpandedPanel
{
    public UI_SelectPanel sp;
    public Button addButton;			              // 增加按钮
    public Button deleteButton;			          // 删除按钮
    public Button	reviseButton;                       // 修改按钮
    public Button upMoveButton;                       // 向上移动按钮
    public Button downMoveButton;                     // 向下移动按钮
    ObjectAttributesDataArray oada;	// 对象属性数组
    /// <summary>
    /// Builds a fresh array of varType's element type, filled with the current value of each row's
    /// VarData in row order.
    /// </summary>
    System.Array Array
    {
        get
        {
            System.Array array = System.Array.CreateInstance (varType.GetElementType (), sp.List.Count);

            for (int i = 0; i < sp.List.Count; i++)
            {
                array.SetValue(((VarData)sp.List[i].obj).Get(false), i);
            }

            return array;
        }
    }
    public override void Init()
    {
        base.Init();
        labelName = "数组";
        
        sp.E_OnSelect_C += OnSelect;
        sp.E_OnDoubleClick += OnDoubleClick;
        
        if (addButton)
        {
            addButton.onClick.AddListener(Add);
        }
        
        if (deleteButton)
        {
            deleteButton.onClick.AddListener(Delete);
        }
        
        if (reviseButton)
        {
            reviseButton.onClick.AddListener(Revise);
        }
        
        if (upMoveButton)
        {
            upMoveButton.onClick.AddListener(UpMoveSkill);
        }
        
        if (downMoveButton)
        {
            downMoveButton.onClick.AddListener(DownMoveSkill);
        }
    }

    public override void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);
        
        // All row buttons start disabled and are re-enabled only by SetButtonInteractable once a
        // row is selected.
        deleteButton.interactable = false;
        reviseButton.interactable = false;
        upMoveButton.interactable = false;
        downMoveButton.interactable = false;

        if (value is System.Array)
        {
            System.Array array = (System.Array)value;
            VarData vd;
            sp.Clear ();
            object obj;
            string s;
            
            for (int i = 0; i < array.Length; i++)
            {
                vd = new VarData();
                vd.isConst = true;
                vd.SetType(array.GetType().GetElementType());
                obj = array.GetValue(i);
                // A null element is swapped for a placeholder value before vd.Set, so every row
                // gets a value text.
                if (obj == null)
                {
                    if (vd.GetType() == typeof(string))
                    {
                        obj = "Null";
                    }
                    else
                    {
                        obj = System.Activator.CreateInstance(vd.GetType());
                    }
                }
                vd.Set(obj);
                s = vd.GetValueText(false);
                sp.Add(s, vd);
            }

            // Selects the last row, for example index 2 when three elements were loaded.
            sp.Select (sp.GetSelectFrameCount () - 1);
            UpdateButtonColor();
        }
    }

    void UpdateSelectFrame (UI_SelectFrame sf, VarData vd)
    {
        sf.SetText (vd.GetValueText (false));
        sf.obj = vd;
    }

    void OnSelect(UI_SelectFrame sf, bool isCancel)
    {
        SetButtonInteractable ();
    }


    /// <summary>
    /// Does nothing when no row is selected, so the buttons keep their state. Up is enabled only
    /// above index 0 and down only before the last index: with three rows and index 2 selected, up
    /// is on and down is off.
    /// </summary>
    void SetButtonInteractable()
    {
        if (sp.GetCurrentSelectFrame () != null)
        {
            reviseButton.interactable = true;
            deleteButton.interactable = true;
            if (sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) > 0)
            {
                upMoveButton.interactable = true;
            }
            else
            {
                upMoveButton.interactable = false;
            }
            
            if (sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) < sp.GetSelectFrameCount () - 1)
            {
                downMoveButton.interactable = true;
            }
            else
            {
                downMoveButton.interactable = false;
            }
        }
    }

    public void Save()
    {
        // Collects the VarData objects themselves, not their values, in row order.
        VarData[] vdArray = new VarData[sp.List.Count];

        for (int i = 0; i < sp.List.Count; i++)
        {
            vdArray[i] = (VarData)sp.List[i].obj;
        }

        SetEnd(vdArray);
    }

    public void Add()
    {
        System.Array a = Array;
        // The new element goes right after the selected row. For example, with three elements and
        // row 0 selected, index is 1. a2 then has four slots: slots 0, 2 and 3 receive old
        // elements 0, 1 and 2, and slot 1 keeps the array default.
        int index = sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) + 1;
        
        if (a != null)
        {
            System.Array a2 = System.Array.CreateInstance (a.GetType ().GetElementType (), a.Length + 1);
            int index2 = 0;
            
            for(int i = 0; i < a2.Length; i++)
            {
                if (i != index)
                {
                    a2.SetValue (a.GetValue (index2), i);
                    index2++;
                }
            }
            
            a = a2;
        }
        else
        {
            a = System.Array.CreateInstance (varType.GetElementType (), 1);
        }
        
        // Rebuilding the rows selects the last one, so the new row is selected explicitly
        // afterwards.
        SetVarInitValue (a);
        
        sp.Select (index);
        
        Save ();
    }

    public void Delete()
    {
        // Selecting the same index after removal makes the row that moved into that place current.
        int index = sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ());
        sp.Remove (sp.GetCurrentSelectFrame ());
        sp.Select (index);
        
        Save ();
    }

    public void Revise()
    {
        Edit ();
    }
    
    void OnDoubleClick(UI_SelectFrame sf)
    {
        Edit ();
    }

    void UpdateButtonColor()
    {
    }
    
    public void Edit()
    {
        // Calls vd.Set() on the selected element and registers OnEditEnd. OnEditEnd then refreshes
        // that row and saves, which relies on the selection not changing in between.
        VarData vd = (VarData)sp.GetCurrentSelectFrame().obj;
        vd.Set();
        vd.SetCallback (OnEditEnd);
    }

    void OnEditEnd()
    {
        VarData vd = (VarData)sp.GetCurrentSelectFrame ().obj;

        UpdateSelectFrame(sp.GetCurrentSelectFrame(), vd);
        UpdateButtonColor ();
        
        Save ();
    }

    public void UpMoveSkill()
    {
        // Moves the selected row one place up, refreshes the button states for its new index, then
        // saves the new order.
        sp.SetSelectFrameIndex (sp.GetCurrentSelectFrame (), sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) - 1, true);
        SetButtonInteractable();
        
        Save ();
    }

    public void DownMoveSkill()
    {
        sp.SetSelectFrameIndex (sp.GetCurrentSelectFrame (), sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) + 1, true);
        SetButtonInteractable();
        
        Save ();
    }
}
