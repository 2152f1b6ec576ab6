/*
 * Edits a list of skills shown in sp, where each row holds either a SkillAssociationData or a
 * plain SkillData. Rows are loaded from a string array, a SkillAssociationData[] or a SkillData[].
 * Adding, replacing, deleting, reordering and attribute editing each end in Save, whose output
 * depends on varType. The oada field carries the attribute array from EditSkill to OnEditSkillEnd,
 * and osp blocks a second add dialog until an add finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_SkillArray:UI_VarSetExpandedPanel
{
    public UI_SelectPanel sp;
    public Button addButton;			              // 增加按钮
    public Button deleteButton;			          // 删除按钮
    public Button	reviseButton;                       // 修改按钮
    public Button upMoveButton;                       // 向上移动按钮
    public Button downMoveButton;                     // 向下移动按钮
    UI_ObjectSelectPanel_New osp;
    ObjectAttributesDataArray oada;	// 对象属性数组

    public override void Init()
    {
        base.Init();
        labelName = "技能组";
        
        sp.E_OnSelect_C += OnSelectSkill;
        sp.E_OnDoubleClick += OnDoubleClick;
        
        if (addButton)
        {
            addButton.onClick.AddListener(AddSkill);
        }
        
        if (deleteButton)
        {
            deleteButton.onClick.AddListener(DeleteSkill);
        }
        
        if (reviseButton)
        {
            reviseButton.onClick.AddListener(ReviseSkill);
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

        // All row buttons start disabled until SetButtonInteractable runs for a selected row.
        deleteButton.interactable = false;
        reviseButton.interactable = false;
        upMoveButton.interactable = false;
        downMoveButton.interactable = false;

        // An id array is turned into skill objects by a VarData typed as SkillData[], then handled
        // by the branches below.
        if (value is string[])
        {
            VarData vd = new VarData();
            vd.type = typeof(SkillData[]).ToString();
            vd.Set(value);
            value = vd.Get(false);
        }

        if (value is SkillAssociationData[])
        {
            SkillAssociationData[] sadArray = (SkillAssociationData[])value;
            sp.Clear();
            
            for (int i = 0; i < sadArray.Length; i++)
            {
                // Entries that are null or have no skill are left out, so there can be fewer rows
                // than array elements.
                if (sadArray[i] != null && sadArray[i].SD != null)
                {
                    sp.Add(sadArray[i].SD.name, sadArray[i]);
                }
            }
            
            UpdateSkillButtonColor ();
            sp.AutoSelect();
        }
        else if (value is SkillData[])
        {
            SkillData[] sda = null;
            sda = (SkillData[])value;
            sp.Clear();
            
            if (sda == null)
            {
                return;
            }
            
            // Null skills are skipped; unlike the branch above, this one does not update row
            // colours.
            for (int i = 0; i < sda.Length; i++)
            {
                if (sda[i] != null)
                {
                    sp.Add(sda[i].name, sda[i]);
                }
            }

            sp.AutoSelect();
        }
    }

    void OnSelectSkill(UI_SelectFrame sf, bool isCancel)
    {
        SetButtonInteractable ();
    }

    void SetButtonInteractable()
    {
        // Does nothing without a selection. Up is allowed only above row 0, and down only before
        // the last row.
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
        // For a SkillAssociationData[] variable, the row objects themselves are returned. For any
        // other type, the skill ids are joined with commas: rows with ids a, b and c give "a,b,c",
        // and no rows give an empty string.
        if (varType == typeof(SkillAssociationData[]))
        {
            SkillAssociationData[] sdArray = new SkillAssociationData[sp.List.Count];

            for (int i = 0; i < sp.List.Count; i++)
            {
                sdArray[i] = (SkillAssociationData)sp.List[i].obj;
            }
            
            SetEnd(sdArray);
        }
        else
        {
            string  s = string.Empty;
            
            for (int i = 0; i < sp.List.Count; i++)
            {
                if (i == 0)
                {
                    s = ((SkillData)sp.List[i].obj).id;
                }
                else
                {
                    s = s + "," + ((SkillData)sp.List[i].obj).id;
                }
            }
            
            SetEnd(s);
        }
    }

    public void AddSkill()
    {
        // Only one add dialog opens at a time, because osp stays set until OnAddSkillEnd clears
        // it.
        if (osp == null)
        {
            osp = UI_ObjectSelectPanel_New.Create(transform, "技能", OnAddSkillEnd);
        }
    }

    public delegate void D_Skill(SkillData sd);
    public event D_Skill E_OnAddSkill;

    System.Array Array
    {
        get
        {
            // Copies each row object, cast to SkillAssociationData, into an array of varType's
            // element type in row order.
            System.Array array = System.Array.CreateInstance (varType.GetElementType (), sp.List.Count);
            
            for (int i = 0; i < sp.List.Count; i++)
            {
                array.SetValue((SkillAssociationData)sp.List[i].obj, i);
            }
            
            return array;
        }
    }
    void OnAddSkillEnd(SkillData sd)
    {
        System.Array a = Array;
        // Inserts a new SkillAssociationData for sd right after the selected row. For example,
        // rows A and B with A selected give index 1, and the rebuilt array is A, new, B.
        int index = sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) + 1;

        if (a != null)
        {
            System.Array a2 = System.Array.CreateInstance (a.GetType ().GetElementType (), a.Length + 1);
            int index2 = 0;
            
            for (int i = 0; i < a2.Length; i++)
            {
                if (i != index)
                {
                    a2.SetValue (a.GetValue (index2), i);
                    index2++;
                }
                else
                {
                    a2.SetValue(SkillAssociationData.Create(sd), i);
                }
            }

            a = a2;

            // SetVarInitValue replaces the whole row list, so the new row is selected by index
            // afterwards.
            SetVarInitValue(a);

            sp.Select (index);
        }
        else
        {
            sp.Add(sd.name, sd);
            sp.Select(0);
        }

        Save ();
        osp = null;

        if (E_OnAddSkill != null)
        {
            E_OnAddSkill(sd);
        }
    }

    public event D_Skill E_OnDeleteSkill;

    public void DeleteSkill()
    {
        // Listeners are told which skill is about to go, read from the row before it is removed;
        // an association row reports its SD.
        if (E_OnDeleteSkill != null)
        {
            UI_SelectFrame sf = sp.GetCurrentSelectFrame ();
            
            if (sf && sf.obj is SkillAssociationData)
            {
                E_OnDeleteSkill(((SkillAssociationData)sf.obj).SD);
            }
            else if (sf && sf.obj is SkillData)
            {
                E_OnDeleteSkill((SkillData)sf.obj);
            }
        }

        int index = sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ());
        sp.Remove (sp.GetCurrentSelectFrame ());
        // Reselects the same index, so the following row becomes current.
        sp.Select (index);

        Save ();
    }

    public void ReviseSkill()
    {
        // Opens a skill picker; OnReviseSkillEnd then replaces the selected row with the chosen
        // skill.
        UI_ObjectSelectPanel_New osp = UI_ObjectSelectPanel_New.Create(transform, "技能", OnReviseSkillEnd);
    }
    
    void OnDoubleClick(UI_SelectFrame sf)
    {
        EditSkill();
    }
    
    void UpdateSkillButtonColor()
    {
        // Marks association rows red when they carry their own attribute array and white
        // otherwise; SkillData rows keep their colour.
        for (int i = 0; i < sp.List.Count; i++)
        {
            UI_SelectFrame sf = sp.List[i];

            if (sf.obj is SkillAssociationData)
            {
                SkillAssociationData sad = (SkillAssociationData) sf.obj;
                
                if (sad.oada != null)
                {
                    sf.SetColor(Color.red);
                }
                else
                {
                    sf.SetColor(Color.white);
                }
            }
        }
    }
    
    public void EditSkill()
    {
        SkillAssociationData sad = (SkillAssociationData)sp.GetCurrentSelectFrame().obj;

        // The row's own attribute array is edited in place, or a new empty one is used when the
        // row has none.
        if (sad.oada == null)
        {
            oada = new ObjectAttributesDataArray();
        }
        else
        {
            oada = sad.oada;
        }

        // notSetSkillAttribute is raised only while the editor is being filled, and lowered
        // afterwards.
        UI_GameEditor.GetInstance().oae.notSetSkillAttribute = true;
        
        UI_GameEditor.GetInstance().oae.Set(sad.SD, oada);
        
        // The skill's shared attributes from GameData are loaded first with true, then the row's
        // own non-empty values with false, in this order.
        ObjectAttributesDataArray oada2 = GameData.GetInstance().aada.GetObjectAttributeDataArray(sad.SD, false);
        
        if (oada2 != null)
        {
            UI_GameEditor.GetInstance().oae.SetObjectAttributesDataArray (oada2, true);
        }
        
        if (!oada.IsNullValue ())
        {
            UI_GameEditor.GetInstance().oae.SetObjectAttributesDataArray (oada, false);
        }
        
        UI_GameEditor.GetInstance().oae.notSetSkillAttribute = false;
        
        // OnEditSkillEnd runs when the shared attributes editor reports that editing has ended.
        UI_GameEditor.GetInstance().oae.E_OnAttributesEditEnd += OnEditSkillEnd;
    }
    
    void OnEditSkillEnd()
    {
        SkillAssociationData sad = (SkillAssociationData)sp.GetCurrentSelectFrame().obj;

        // A newly made array is attached to the row only if editing left it non-empty; an existing
        // array was already edited in place.
        if (sad.oada == null && oada != null && !oada.IsNullValue())
        {
            sad.oada = oada;
        }
        
        UpdateSkillButtonColor ();
        
        Save ();
    }

    void OnReviseSkillEnd(SkillData sd)
    {
        // Keeps the kind of the row: a SkillData row gets the new skill, and an association row
        // gets a fresh SkillAssociationData without its previous attribute array.
        sp.GetCurrentSelectFrame().Set(sd.name, sp.GetCurrentSelectFrame().obj is SkillData ? (object)sd : SkillAssociationData.Create(sd));
        
        Save ();
    }

    public void UpMoveSkill()
    {
        // Moves the selected row one place up, refreshes the buttons for its new index, and saves
        // the new order.
        sp.SetSelectFrameIndex (sp.GetCurrentSelectFrame (), sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) - 1, true);
        SetButtonInteractable();
        
        Save ();
    }
    
    public void DownMoveSkill()
    {
        // Same as UpMoveSkill, but one place down.
        sp.SetSelectFrameIndex (sp.GetCurrentSelectFrame (), sp.GetSelectFrameIndex (sp.GetCurrentSelectFrame ()) + 1, true);
        SetButtonInteractable();
        
        Save ();
    }
}
