/*
 * Hosts the dialog that sets one variable either to a constant or to a function result. A constant
 * is edited in a type-specific expanded panel, and a function result is chosen in the function
 * editor fe. Create instantiates the prefab, Set stores the callback, and SetVarType picks and
 * sizes the expanded panel from the static type-to-prefab table. SetInitValue or the FunctionData
 * overload then selects the matching tab. The active toggle marks the current source, and Confirm
 * passes that source's value to Callback before the dialog is destroyed. A static list stacks open
 * dialogs so only the newest is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetPanel : MonoBehaviour
{
    public UI_FunctionEditor fe;

    public Text label;

    [HideInInspector] public RectTransform functionPanel;
    [HideInInspector] public RectTransform expandedPanel;
    [HideInInspector] public UI_SelectPanel sp;

    public D_Callback Callback;

    [HideInInspector] public GameObject functionPanelToggle;
    [HideInInspector] public GameObject expandedPanelToggle;

    /// <summary>
    /// Holds the last constant reported through OnExpandedSetEnd; it stays null until then, and
    /// Confirm ignores a null value.
    /// </summary>
    private object value;

    private UI_VarSetExpandedPanel varSetExpandedPanel;
    /// <summary>
    /// Maps a value type to the prefab path of its expanded editor and is filled once by the static
    /// constructor.
    /// </summary>
    static private Dictionary<Type, string> expandedPanelDic;


    private UI_SelectFrame constSF;
    private UI_SelectFrame varSF;

    static public bool UseCanHideTransfrom = true;

    void Start()
    {
        fe.De_OnSelectFunctionEnd += OnSelectFunctionEnd;
        fe.De_OnClickVarFrame += OnClickVarFrame;
        fe.De_OnSetVar += OnSetVar;

        UI_Panel.Create(transform, UI_Panel.PanelMode.Common);
    }

    void Awake()
    {
        constSF = sp.Add("常量", OnSelectConst);
        varSF = sp.Add("变量", OnSelectVar);
    }

    #region 事件
    /// <summary>
    /// Switching tabs changes which panel is shown and which toggle is active, and the active
    /// toggle decides what Confirm returns.
    /// </summary>
    private void OnSelectConst()
    {
        functionPanel.gameObject.SetActive(false);
        expandedPanel.gameObject.SetActive(true);

        SetToggle(expandedPanelToggle);
    }

    private void OnSelectVar()
    {
        functionPanel.gameObject.SetActive(true);
        expandedPanel.gameObject.SetActive(false);

        SetToggle(functionPanelToggle);
    }

    private void OnSetVar(VarData vd)
    {
        sp.Select(varSF);
    }

    private void OnClickVarFrame(UI_VarFrame vf)
    {
        SetToggle(functionPanelToggle);
    }

    private void OnSelectFunctionEnd(FunctionData fd)
    {
        SetToggle(functionPanelToggle);
    }

    /// <summary>
    /// Stores the reported constant and makes it the current source; when confirm is true the
    /// dialog also confirms and closes at once.
    /// </summary>
    private void OnExpandedSetEnd(object value, bool confirm)
    {
        this.value = value;

        SetToggle(expandedPanelToggle);

        if (confirm)
        {
            Confirm();
        }
    }
    #endregion

    public void SetLabel(string text)
    {
        if (text != null)
        {
            label.text = text;
        }
    }

    /// <summary>
    /// Keeps exactly one of the two toggles active; passing any other object leaves both toggles as
    /// they are.
    /// </summary>
    public void SetToggle(GameObject toggle)
    {
        if (toggle == expandedPanelToggle)
        {
            expandedPanelToggle.SetActive(true);
            functionPanelToggle.SetActive(false);
        }
        else if (toggle == functionPanelToggle)
        {
            expandedPanelToggle.SetActive(false);
            functionPanelToggle.SetActive(true);
        }
    }

    public void Confirm()
    {
        if (varSetExpandedPanel)
        {
            varSetExpandedPanel.Confirm();
        }

        // Function data is sent when its toggle is active; otherwise a non-null constant is sent.
        // If neither case applies, no callback is made but the dialog still closes.
        if (functionPanelToggle.activeSelf && fe.CurrentFunctionData != null)
        {
            if (Callback != null)
            {
                Callback(fe.CurrentFunctionData);
            }
        }
        else if (expandedPanelToggle.activeSelf && value != null)
        {
            if (Callback != null)
            {
                Callback(value);
            }
        }

        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void Set(D_Callback Callback, Type varType)
    {
        this.Callback = Callback;

        SetVarType(varType);
    }

    public void SetInitValue(object initValue)
    {
        // With no expanded panel there is no constant editor for the type, so only the variable
        // tab can be used.
        if (varSetExpandedPanel != null)
        {
            varSetExpandedPanel.SetVarInitValue(initValue);
            sp.Select(constSF);
        }
        else
        {
            sp.Select(varSF);
        }
    }

    static public UI_VarSetPanel Create(D_Callback Callback, Type varType, FunctionData initFd)
    {
        UI_VarSetPanel vsp = Create(Callback, varType);
        vsp.fe.SetInitFunctionData(initFd);
        // Forces the variable tab so that the given function is what Confirm returns.
        vsp.sp.Select(vsp.varSF);
        return vsp;
    }

    static public UI_VarSetPanel Create(D_Callback Callback, Type varType, object initValue)
    {
        UI_VarSetPanel vsp = Create(Callback, varType);
        vsp.SetInitValue(initValue);

        return vsp;
    }

    static public UI_VarSetPanel Create(D_Callback Callback, Type varType)
    {
        Transform target = null;

        // When the editor exists the dialog is parented to its canHideTransfrom; otherwise it is
        // created with a null parent.
        if (UseCanHideTransfrom)
        {
            UI_GameEditor gameEditor = UI_GameEditor.GetInstance();
            if (gameEditor)
            {
                target = gameEditor.canHideTransfrom;
            }
        }

        UI_VarSetPanel vsp = OBJ.CreateUI("UI/GameEditor/UI_VarSetPanel", target).GetComponent<UI_VarSetPanel>();

        vsp.Set(Callback, varType);

        return vsp;
    }

    public void CloseSelectPanel()
    {
        sp.gameObject.SetActive(false);
        expandedPanel.parent.GetComponent<RectTransform>().offsetMax = new Vector2(0, -75); 
    }

    public void CloseFunctionWindow()
    {
        // The activeSelf check stops a second call from shrinking the dialog again by the function
        // panel's height.
        if (functionPanel.gameObject.activeSelf)
        {
            GetComponent<RectTransform>().sizeDelta -= new Vector2(0, functionPanel.sizeDelta.y);

            functionPanel.gameObject.SetActive(false);
        }
    }

    public void SetVarType(Type varType)
    {
        // The function editor always receives the exact type, even when the lookup below falls
        // back to a base type.
        fe.SetReturnType(varType);

        Type type = varType;

        //类型转换
        Type tmpType = type.BaseType;
        // Walks up the base types and checks at most eleven of them. A registered base replaces
        // the type even when the exact type is registered too. A concrete enum, for example, has
        // System.Enum as its base and so gets the Enum panel.
        int enterCount = 0;
        while (tmpType != null)
        {
            if (expandedPanelDic.ContainsKey(tmpType))
            {
                type = tmpType;
                break;
            }

            tmpType = tmpType.BaseType;

            enterCount++;
            if (enterCount > 10)
            {
                break;
            }

        }


        // Panels are chosen in this order: a table entry, then any array type, then any type
        // UI_ObjectEditor.GetTypeString names. Any other type gets no expanded panel, and
        // varSetExpandedPanel stays null.
        if (expandedPanelDic.ContainsKey(type) || UI_ObjectEditor.GetTypeString(type) != null || type.IsArray)
        {
            if (expandedPanelDic.ContainsKey(type))
            {
                varSetExpandedPanel = OBJ.CreateUI(expandedPanelDic[type], expandedPanel).GetComponent<UI_VarSetExpandedPanel>();
            }
            else if (type.IsArray)
            {
                varSetExpandedPanel = OBJ.CreateUI("UI/GameEditor/UI_VarSetPanel_Array", expandedPanel).GetComponent<UI_VarSetExpandedPanel>();
            }
            else
            {
                varSetExpandedPanel = OBJ.CreateUI("UI/GameEditor/UI_VarSetPanel_ObjectSelect", expandedPanel).GetComponent<UI_VarSetExpandedPanel>();
            }

            varSetExpandedPanel.SetVarSetPanel(this);
            varSetExpandedPanel.Callback += OnExpandedSetEnd;

            varSetExpandedPanel.transform.localPosition = Vector3.zero;
            // The panel receives the original varType, not the base type that was used to find the
            // prefab.
            varSetExpandedPanel.SetVarType(varType);

            expandedPanel.gameObject.SetActive(true);

            //窗口改变大小
            Vector2 sizeDelta = varSetExpandedPanel.rt.sizeDelta;

            // The expanded area takes the panel's height but never gets narrower. A 300x150 panel
            // inside a 400-wide area gives 400x150.
            if (sizeDelta.x < expandedPanel.sizeDelta.x)
            {
                sizeDelta.x = expandedPanel.sizeDelta.x;
            }


            expandedPanel.sizeDelta = sizeDelta;

            SetLabel(varSetExpandedPanel.labelName);
        }
    }

    /// <summary>
    /// A stack of open dialogs shared by all instances; only the top one keeps its normal scale.
    /// </summary>
    static private List<UI_VarSetPanel> vspList = new List<UI_VarSetPanel>();


    void OnEnable()
    {
        UIManager.AddUI(this.gameObject);
        vspList.Add(this);

        if(vspList.Count > 1)
        {
            // Opening a nested dialog hides the one below by scaling it to zero. OnDisable
            // restores the new top dialog when this one goes away.
            vspList[vspList.Count - 2].transform.localScale = Vector2.zero;
        }
    }
    

    void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
        vspList.Remove(this);

        if (vspList.Count > 0)
        {
            vspList[vspList.Count - 1].transform.localScale = Vector2.one;
        }
    }

    void Update()
    {
        if(UIManager.CurrentUI == null)
        {
            return;
        }

        // Keys are handled only by the dialog UIManager reports as current, and the return key
        // closes it without calling Callback.
        if (UIManager.CurrentUI == this.gameObject)
        {
            if (XInput.IsPressConfirmKey())
            {
                Confirm();
            }
            else if (XInput.IsPressReturnKey())
            {
                Close();
            }
        }
    }


    #region 定义
    public delegate void D_Callback(object value);

    #endregion

    /// <summary>
    /// Several types share one prefab; for example, int, float, double, string and VariableName all
    /// use the text panel. Adding a type twice makes Dictionary.Add throw, which fails the type
    /// initializer.
    /// </summary>
    static UI_VarSetPanel()
    {
        Dictionary<Type, string> dic = new Dictionary<Type, string>();

        dic.Add(typeof(Unit), "UI/GameEditor/UI_VarSetPanel_Unit");
        dic.Add(typeof(Skill), "UI/GameEditor/UI_VarSetPanel_Unit");
        dic.Add(typeof(SkillAssociationData[]), "UI/GameEditor/UI_VarSetPanel_SkillArray");
        dic.Add(typeof(KeyCode), "UI/GameEditor/UI_VarSetPanel_Key");
        dic.Add(typeof(int), "UI/GameEditor/UI_VarSetPanel_Text");
        dic.Add(typeof(bool), "UI/GameEditor/UI_VarSetPanel_Boolean");
        dic.Add(typeof(float), "UI/GameEditor/UI_VarSetPanel_Text");
        dic.Add(typeof(double), "UI/GameEditor/UI_VarSetPanel_Text");
        dic.Add(typeof(string), "UI/GameEditor/UI_VarSetPanel_Text");
        dic.Add(typeof(VariableName), "UI/GameEditor/UI_VarSetPanel_Text");
        dic.Add(typeof(Vector2), "UI/GameEditor/UI_VarSetPanel_Vector");
        dic.Add(typeof(Vector3), "UI/GameEditor/UI_VarSetPanel_Vector");
        dic.Add(typeof(VectorData), "UI/GameEditor/UI_VarSetPanel_Vector");
        dic.Add(typeof(EnumValue), "UI/GameEditor/UI_VarSetPanel_Enum");
        dic.Add(typeof(Enum), "UI/GameEditor/UI_VarSetPanel_Enum");
        dic.Add(typeof(Sprite), "UI/GameEditor/UI_VarSetPanel_Sprite");
        dic.Add(typeof(FunctionDataArray), "UI/GameEditor/UI_VarSetPanel_FunctionArray");
        dic.Add(typeof(ColorData), "UI/GameEditor/UI_VarSetPanel_Color");
        dic.Add(typeof(Color), "UI/GameEditor/UI_VarSetPanel_Color");
        dic.Add(typeof(GameResourceData), "UI/GameEditor/UI_VarSetPanel_Object");

        expandedPanelDic = dic;
    }
}
