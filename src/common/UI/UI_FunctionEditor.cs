/*
 * A Unity panel where the user picks a function, event or field from the FunctionManager
 * catalogue, filtered by the required return type, and fills in its arguments through clickable
 * links. Start hooks up the dropdown, search box, type dropdown and link text, then Load builds
 * the candidate list and fills the function dropdown. Choosing an entry in OnSelectFunctionEnd
 * builds or resets fd, restores matching arguments from initFd and redraws the link text. Clicking
 * a link edits one argument, and its callback may write the static useVariableName,
 * useVariableType or lastSetLevel. Confirming checks for null arguments, hands fd to Callback and
 * destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using System;

public class UI_FunctionEditor : MonoBehaviour {
    #region 静态变量
    public const string DEFAULT_VARIABLE_TYPE = "整数";
    public const string DEFAULT_VARIABLE_Name = "var";
    /// <summary>
    /// Static, so the last variable type chosen through SetVariableTypeEnd carries over to every
    /// later editor until it is set again.
    /// </summary>
    public static string useVariableType = DEFAULT_VARIABLE_TYPE;
    public static string useVariableName = DEFAULT_VARIABLE_Name;
    #endregion
    #region 成员

    #region 面板
    /// <summary>
    /// Written by SetLevelEnd; Close clears it only when this instance set it, which isSetLevel
    /// records.
    /// </summary>
    public static Level lastSetLevel;
    private bool isSetLevel;
    public UI_Dropdown functionSelectFrame;
    public UnityEngine.UI.Dropdown typeSelectFrame;
    public InputField searchInputField;
    public Transform grid;
    public LinkImageText valueText;    
    public Text ExplainText;
    #endregion
    #region 参数
    /// <summary>
    /// When true, the panel registers with UIManager while enabled, and Update handles the confirm
    /// and return keys only while this panel is UIManager's current UI.
    /// </summary>
    public bool useKey = true;
    private FunctionData fd;
    public FunctionData CurrentFunctionData
    {
        get { return fd; }
    }
    FunctionData initFd;
    public FunctionData InitFd
    {
        get { return initFd; }
    }
    List<MethodInfo> functionList = new List<MethodInfo>();
    List<MethodInfo> currentFunctionList = new List<MethodInfo>();
    List<UI_VarFrame> varFrameList = new List<UI_VarFrame>();
    /// <summary>
    /// 当前返回类型的List表
    /// </summary>
    List<FunctionInfo> functionInfoList = new List<FunctionInfo>();
    /// <summary>
    /// 当前类型和当前返回类型的List表
    /// </summary>
    List<FunctionInfo> currentFunctionInfoList = new List<FunctionInfo>();
    public D_Callback De_OnSelectFunctionEnd;
    public D_Callback_VarFrame De_OnClickVarFrame;
    public D_Callback_Var De_OnSetVar;
    public D_Callback Callback;
    /// <summary>
    /// Null means no return type is required; SetReturnType sets it, Start forces bool when
    /// isCondition is set, and UpdateFunctionFrame replaces any Skill type with Unit.
    /// </summary>
    private System.Type returnType;
    public bool isEvent;
    public bool isCondition;
    public bool isReturnFunction;
    #endregion

    #endregion

    #region 事件
    private void OnEnable()
    {
        if (useKey)
        {
            UIManager.AddUI(gameObject);
        }
    }
    private void OnDisable()
    {
        if (useKey)
        {
            UIManager.RemoveUI(gameObject);
        }
    }
    private void Update()
    {
        if (UIManager.CurrentUI != gameObject||!useKey)
        {
            return;
        }
        // While the search box has focus the counter stays at 2; after focus leaves it drops to 1
        // and then 0, so confirm is accepted no earlier than the second frame without focus, and
        // the Enter that ended the search does not also confirm.
        if (searchInputField.isFocused)
        {
            sifFocusedDelay = 2;
        }
        else if (sifFocusedDelay>0)
        {
            sifFocusedDelay--;
        }
        // Confirm is checked first, so if both keys register in the same frame the panel confirms
        // rather than cancels.
        if (XInput.IsPressConfirmKey(0) && sifFocusedDelay<=0)
        {
            OnClickYesButton();
        }
        else if (XInput.IsPressReturnKey(0))
        {
            OnClickNoButton();
        }
    }
    #endregion

    #region 对外方法
    /// <summary>
    /// Instantiates the prefab under the game editor's hideable transform and wraps it in a common
    /// panel; anything that affects filtering (return type, isEvent, isCondition) must be set
    /// before Start runs, because Start performs the load.
    /// </summary>
    public static UI_FunctionEditor Create(D_Callback Callback, FunctionData initFd=null)
    {
        UI_FunctionEditor fe = OBJ.CreateUI("UI/UI_FunctionEditor", UI_GameEditor.GetInstance().canHideTransfrom).GetComponent<UI_FunctionEditor>();
        UI_Panel.Create(fe.transform, UI_Panel.PanelMode.Common);
        fe.Callback = Callback;
        fe.SetInitFunctionData(initFd);
        return fe;
    }

    /// <summary>
    /// Selects the first option whose text contains str, compared case-sensitively; with no match
    /// the selection stays as it was, and an empty string matches the first option.
    /// </summary>
    public void OnSearchStart(string str)
    {
        for (int i = 0; i < functionSelectFrame.options.Count; i++)
        {
            if (functionSelectFrame.options[i].text.Contains(str))
            {
                functionSelectFrame.value = i;
                break;
            }
        }
    }

    /// <summary>
    /// Index 0 of the type dropdown shows every function; any other index passes that option's text
    /// as the class-name filter.
    /// </summary>
    public void OnSelectTypeEnd(int index)
    {
        if (index == 0)
        {
            UpdateFunctionFrame();
        }
        else
        {
            UpdateFunctionFrame(typeSelectFrame.options[index].text);
        }
    }

    /// <summary>
    /// Only stores the data; UpdateFunctionFrame uses it later to preselect the matching function,
    /// and OnSelectFunctionEnd uses it to restore argument values.
    /// </summary>
    public void SetInitFunctionData(FunctionData fd)
    {
        initFd = fd;
    }
    
    public static UI_FunctionEditor Create(D_Callback Callback, System.Type type)
    {
        UI_FunctionEditor fe=  Create(Callback);
        fe.SetReturnType(type);
        return fe;
    }
    public void SetReturnType(System.Type type)
    {
        returnType = type;
    }
    #endregion

    #region 内部操作

    private void Start()
    {
        if (functionSelectFrame != null)
        {
            functionSelectFrame.E_OnSelectEnd += OnSelectFunctionEnd;
        }
        if (valueText != null)
        {
            valueText.onHrefClick.AddListener(OnHrefClick);
        }
        if (searchInputField!=null)
        {
            searchInputField.onEndEdit.AddListener(OnSearchStart);
        }
        if (typeSelectFrame!=null)
        {
            typeSelectFrame.onValueChanged.AddListener(OnSelectTypeEnd);
        }
        // 条件情况下强制为bool类型
        if (isCondition)
        {
            returnType = typeof(bool);
        }
        Load();
    }
    /// <summary>
    /// The link text is the argument index that UpdateHyperlink wrote into the href. If it cannot
    /// be parsed, the error is logged and i stays 0, so the first argument is opened.
    /// </summary>
    private void OnHrefClick(string str)
    {
        if (fd == null)
        {
            return;
        }
        int i = 0;
        try
        {
            i = int.Parse(str);
        }
        catch
        {
            Debug.LogError("超链接点击失败" + str);
        }
        // An index outside the argument array is ignored, and so is every click when the function
        // takes no arguments.
        if (i >= fd.varDataArray.Length||i<0)
        {
            return;
        }
        fd.varDataArray[i].Set();
        
        if (De_OnSetVar!=null)
        {
            De_OnSetVar(fd.varDataArray[i]);
        }
        // For a variable name, variable type or level argument, a callback is registered that
        // records the chosen value in the matching static field; every argument also gets
        // UpdateHyperlink so the text is redrawn.
        if (fd.varDataArray[i].type == typeof(VariableName).ToString())
        {
            fd.varDataArray[i].SetCallback_VarData(SetVariableNameEnd);
        }
        else if (fd.varDataArray[i].type == typeof(VariableType).ToString())
        {
            fd.varDataArray[i].SetCallback_VarData(SetVariableTypeEnd);
        }
        else if (fd.varDataArray[i].type == typeof(Level).ToString())
        {
            fd.varDataArray[i].SetCallback_VarData(SetLevelEnd);
        }
        fd.varDataArray[i].SetCallback(UpdateHyperlink);
    }
    private void Load()
    {
        UpdateFunctionFrame();
    }

    /// <summary>
    /// The catalogue key is "E" for events, "R" when a return type is required and "A" otherwise.
    /// </summary>
    private void UpdateFunctionFrame(string functionType=null)
    {
        string type = null;
        if (isEvent)
        {
            type = "E";
        }
        else if (returnType!=null)
        {
            type = "R";
        }
        else
        {
            type = "A";
        }
        // Skill类型转为Unit
        if (returnType!=null
            &&typeof(Skill).IsAssignableFrom(returnType))
        {
            returnType = typeof(Unit);
        }

        functionSelectFrame.ClearOptions();

        // The candidate list is built only on the first call; later calls, such as type filtering,
        // reuse it. Changes to returnType or isForbiddenExpressionCondition made after that do not
        // re-filter it.
        if (functionInfoList.Count <= 0)
        {
            FunctionInfo[] infos = FunctionManager.GetFunctionInfos(type);
            for (int i = 0; i < infos.Length; i++)
            {
                // 禁止表达式作为条件时，禁用内置条件函数
                if (isForbiddenExpressionCondition && infos[i].DeclaringType==typeof(ConditionFunction))
                {
                    continue;
                }
                // 方法信息
                if (infos[i].methodInfo!=null)
                {
                    // A method is kept when no return type is required, when its return type
                    // matches exactly, or when it returns object.
                    if (returnType != null
                    && (infos[i].methodInfo.ReturnType != returnType)
                    && (infos[i].methodInfo.ReturnType != typeof(object)))
                    {
                        continue;
                    }
                    functionInfoList.Add(infos[i]);
                }
                // 事件信息
                else if (infos[i].eventInfo!=null)
                {
                    // Events are only offered when no return type is required.
                    if (returnType!=null)
                    {
                        continue;
                    }
                    functionInfoList.Add(infos[i]);
                }
                // 字段信息
                else if (infos[i].fieldInfo!=null)
                {
                    // Fields are only offered when a return type is required. The field type must
                    // match exactly, or be object when the target is not bool: an object field is
                    // kept for int and skipped for bool.
                    if (returnType == null || (infos[i].fieldInfo.FieldType != returnType
                        && (infos[i].fieldInfo.FieldType != typeof(object) || 
                        // object类型的字段可被用作一切，除bool
                        returnType == typeof(bool))))
                    {
                        continue;
                    }
                    functionInfoList.Add(infos[i]);
                }
            }
        }
        // 初始化函数类型下拉框
        if (typeSelectFrame != null && !isFunctionTypeInitEnd)
        {

            // Collects the distinct class names from FunctionClassInfoAttribute and appends them
            // once to the type dropdown; isFunctionTypeInitEnd prevents duplicates on later calls.
            List<string> typenames = new List<string>();
            for (int i = 0; i < functionInfoList.Count; i++)
            {
                FunctionClassInfoAttribute[] atts = (FunctionClassInfoAttribute[])functionInfoList[i].DeclaringType.GetCustomAttributes(typeof(FunctionClassInfoAttribute), false);
                if (atts != null && atts.Length > 0 && !typenames.Contains(atts[0].Name))
                {
                    typenames.Add(atts[0].Name);
                }
            }
            for (int i = 0; i < typenames.Count; i++)
            {
                Dropdown.OptionData data = new Dropdown.OptionData();
                data.text = typenames[i];
                typeSelectFrame.options.Add(data);
            }
            typenames.Clear();
            typenames = null;
            isFunctionTypeInitEnd = true;
        }
        currentFunctionInfoList.Clear();

        for (int i = 0; i < functionInfoList.Count; i++)
        {
            string name = functionInfoList[i].Name;
            FunctionClassInfoAttribute[] classAtts = (FunctionClassInfoAttribute[])functionInfoList[i].DeclaringType.GetCustomAttributes(typeof(FunctionClassInfoAttribute), false);
            FunctionClassInfoAttribute classAtt = null;
            if (classAtts != null && classAtts.Length > 0)
            {
                classAtt = classAtts[0];
            }
            // With a class filter active, members whose class has no FunctionClassInfoAttribute
            // are excluded.
            if (functionType != null)
            {
                if (classAtt==null)
                {
                    continue;
                }
                if (classAtt.Name!=functionType)
                {
                    continue;
                }
            }
            currentFunctionInfoList.Add(functionInfoList[i]);

            // The display name comes from FunctionInfoAttribute when present, otherwise the member
            // name; a class attribute adds a "[Class] - " prefix.
            FunctionInfoAttribute[] atts = (FunctionInfoAttribute[])functionInfoList[i].memberInfo.GetCustomAttributes(typeof(FunctionInfoAttribute), true);
            if (atts != null && atts.Length > 0)
            {
                name = atts[0].Name;
            }
            if (classAtt != null)
            {
                name = "[" + classAtt.Name + "] - " + name;
            }
            Dropdown.OptionData data = new Dropdown.OptionData();
            data.text = name;
            functionSelectFrame.options.Add(data);
            // Preselects the entry whose member name and declaring type string match initFd.
            if (initFd!=null&&initFd.name==functionInfoList[i].Name&&initFd.declaringType==functionInfoList[i].DeclaringType.ToString())
            {
                functionSelectFrame.value = i;
            }
        }
        // The selection resets to the first entry when nothing is selected or when the class
        // filter changed since the previous call.
        if (functionSelectFrame.options.Count > 0)
        {
            if (functionSelectFrame.value == 0||currentFunctionType!=functionType)
            {
                functionSelectFrame.value = 0;
            }
        }
        else
        {
            // An empty list disables the dropdown and shows a message instead.
            functionSelectFrame.interactable = false;
            functionSelectFrame.captionText.text = "无可用函数！";
        }
        this.currentFunctionType = functionType;
    }
    #endregion

    #region 回调
    /// <summary>
    /// Maps English category keys to Chinese display labels.
    /// </summary>
    public static Dictionary<string, string> functionTypeDic = new Dictionary<string, string>()
    {
        { "Unit","单位"},
        { "Player","玩家"},
        { "Game","游戏"},
        { "Camera","摄像机"}
    };

    public static Dictionary<string, string> eventFunctionTypeDic = new Dictionary<string, string>()
    {

    };

    public static Dictionary<string, string> conditionFunctionTypeDic = new Dictionary<string, string>()
    {

    };

    /// <summary>
    /// The index argument is not read; functionSelectFrame.value indexes currentFunctionInfoList,
    /// which UpdateFunctionFrame fills in the same order as the options. An existing fd is reset
    /// with Set rather than replaced.
    /// </summary>
    public void OnSelectFunctionEnd(int index)
    {
        functionSelectFrame.captionText.text = functionSelectFrame.options[functionSelectFrame.value].text;
        if (fd == null)
        {
            fd = new FunctionData(currentFunctionInfoList[functionSelectFrame.value]);
        }
        else
        {
            fd.Set(currentFunctionInfoList[functionSelectFrame.value]);
        }

        //默认标记关闭
        isForbiddenExpressionCondition = false;

        if (!isReturnFunction && fd.declaringType == typeof(ConditionFunction).Name && fd.name == "BooleanComparison")
        {
            // This static flag is read by UpdateFunctionFrame, which then leaves out
            // ConditionFunction members.
            isForbiddenExpressionCondition = true;
        }

        // Priority is event, then condition, then return function, then action.
        if (isEvent)
        {
            fd.type = "E";
        }
        else if (isCondition)
        {
            fd.type = "C";
        }
        else if (isReturnFunction)
        {
            fd.type = "R";
        }
        else
        {
            fd.type = "A";
        }
        if (ExplainText != null)
        {
            if (fd.GetFunctionInfoAttribute() != null)
            {
                ExplainText.text = fd.GetFunctionInfoAttribute().Explain;
            }
            else
            {
                ExplainText.text = "无函数说明！";
            }
        }
        // This section checks if an existing variable's type is still compatible after the new function editor's variable type changes.
        // 这一段功能是检查在新函数编辑器变量类型改变后，已有的变量类型是否还适配
        for (int i = 0; i < fd.varDataArray.Length; i++)
        {
            if (fd.varDataArray[i].GetType()==typeof(VariableType))
            {
                SetVariableTypeEnd(fd.varDataArray[i]);
            }
        }
        #region 还原varData的执行动作
        // When the same function is chosen again, each argument takes its value from the initFd
        // argument with the same name, provided the declaring types match. Level arguments re-run
        // SetLevelEnd so lastSetLevel is published again.
        if (initFd != null && fd.name == initFd.name)
        {
            for (int i = 0; i < fd.varDataArray.Length; i++)
            {
                for (int e = 0; e < initFd.varDataArray.Length; e++)
                {
                    if (fd.varDataArray[i].name == initFd.varDataArray[e].name && fd.declaringType == initFd.declaringType)
                    {
                        fd.varDataArray[i].Copy(initFd.varDataArray[e]);
                        if (initFd.varDataArray[e].GetType()==typeof(Level))
                        {
                            SetLevelEnd(initFd.varDataArray[e]);
                        }
                        break;
                    }
                }
            }
        }
        #endregion
        // Frames are moved out of grid before Destroy, which only takes effect at the end of the
        // frame. This way grid.childCount, used below to size the grid (cell height times child
        // count), already excludes them.
        for (int i = 0; i < varFrameList.Count; i++)
        {
            varFrameList[i].transform.SetParent(transform);
            Destroy(varFrameList[i].gameObject);
        }
        varFrameList.Clear();
        // Link text is only built when the function's attribute has a template; otherwise any old
        // text is cleared.
        if (fd.GetFunctionInfoAttribute()!=null&&fd.GetFunctionInfoAttribute().Text != null)
        {
            UpdateHyperlink();
        }
        else if (valueText.text != string.Empty)
        {
            valueText.text = string.Empty;
        }
        if (De_OnSelectFunctionEnd != null)
        {
            De_OnSelectFunctionEnd(fd);
        }
        ((RectTransform)grid).sizeDelta = new Vector2(((RectTransform)grid).sizeDelta.x, grid.GetComponent<GridLayoutGroup>().cellSize.y * grid.childCount);
    }

    /// <summary>
    /// 赋值玩家变量结束回调点
    /// </summary>
    /// <param name="vd"></param>
    private void SetLevelEnd(VarData vd)
    {
        // Reads the argument's value and marks this instance as the owner of lastSetLevel, so that
        // Close clears it.
        lastSetLevel = (Level)vd.Get(false);
        isSetLevel = true;
    }

    /// <summary>
    /// 赋值变量名结束回调点
    /// </summary>
    /// <param name="vd"></param>
    private void SetVariableNameEnd(VarData vd)
    {
        useVariableName = vd.Value;
    }
    /// <summary>
    /// 赋值变量类型结束回调点
    /// </summary>
    /// <param name="vd"></param>
    private void SetVariableTypeEnd(VarData vd)
    {
        // Besides recording the type, this nulls every argument of type VarData, so no variable
        // chosen for the old type remains.
        useVariableType = vd.Value;
        for (int i = 0; i < fd.varDataArray.Length; i++)
        {
            if (fd.varDataArray[i].type==typeof(VarData).ToString())
            {
                fd.varDataArray[i].SetToNull();
            }
        }
    }

    /// <summary>
    /// 超链接换文
    /// </summary>
    private void UpdateHyperlink()
    {
        // The template is split on '·', and piece i is followed by a link for argument i. For
        // pieces A and B and one argument X the result is " A <a href=0>X</a> B": pieces beyond
        // the argument count are appended plain, and arguments of type FunctionDataArray or its
        // direct subclasses get no link.
        string[] temps = Tool.SplitString(fd.GetFunctionInfoAttribute().Text, '·');
        string str = " ";
        // If the split yields nothing, the whole template is used as a single piece.
        if (temps.Length <= 0)
        {
            temps = new string[1];
            temps[0] = fd.GetFunctionInfoAttribute().Text;
        }
        for (int i = 0; i < temps.Length; i++)
        {
            if (i > fd.varDataArray.Length - 1)
            {
                str += temps[i];
            }
            else
            {
                string s = fd.varDataArray[i].GetText(false);
                // Spaces are removed from the argument text inside the link.
                s = s.Replace(" ", string.Empty);

                if (fd.varDataArray[i].GetType() != typeof(FunctionDataArray)&&fd.varDataArray[i].GetType().BaseType!=typeof(FunctionDataArray))
                {
                    str += temps[i] +" <a href="+i+">"+ s+"</a> ";
                }
                else
                {
                    str += temps[i];
                }
            }
        }
        valueText.text = str;
    }
    /// <summary>
    /// 赋值前端文本点击变量框会回调到这里
    /// </summary>
    /// <param name="vf"></param>
    public void OnClickVarFrame(UI_VarFrame vf)
    {
        if (De_OnClickVarFrame!=null)
        {
            De_OnClickVarFrame(vf);
        }
    }
    /// <summary>
    /// Refuses to close while any argument is null and not a function, showing a message instead.
    /// If fd is null, Callback receives null.
    /// </summary>
    public void OnClickYesButton()
    {
        if (fd != null && fd.varDataArray != null)
        {
            for (int i = 0; i < fd.varDataArray.Length; i++)
            {
                if (fd.varDataArray[i].IsNullValue()
                    && !fd.varDataArray[i].IsFunction())
                {
                    UI_Aikesi.Instance.SetTextContent(new UI_Aikesi.TextContent("函数中不能带有Null的变量", 2f));
                    return;
                }
            }
        }
        if (Callback!=null)
        {
            Callback(fd);
        }
        Close();
    }
    /// <summary>
    /// Set after the type dropdown is filled, so it is filled only once.
    /// </summary>
    private bool isFunctionTypeInitEnd;//循环标志
    /// <summary>
    /// The last class filter, used to detect a filter change.
    /// </summary>
    private string currentFunctionType;
    private int sifFocusedDelay;//由于function编辑器是在输入框按下enter键之后创建的，会一帧内被创建然后立即被删除，因此需要等待一下，等输入框按下enter键的操作完成再响应
    #endregion

    public void OnClickNoButton()
    {
        Close();
    }
    /// <summary>
    /// Static, so the restriction set by one editor affects the filtering in every editor.
    /// </summary>
    private static bool isForbiddenExpressionCondition = false;
    /// <summary>
    /// Clears the shared level only when this instance set it, then destroys the panel; if useKey
    /// is on, OnDisable then removes it from UIManager.
    /// </summary>
    private void Close()
    {
        if (isSetLevel)
        {
            lastSetLevel = null;
        }
        Destroy(gameObject);
    }

    public delegate void D_Callback(FunctionData fd);
    public delegate void D_Callback_Var(VarData vd);
    public delegate void D_Callback_VarFrame(UI_VarFrame vf);
}
