/*
 * Describes one step of a visual script: a method, event or field named by declaring type and
 * member name, with its arguments as VarData. GetFunctionInfo resolves reflection data lazily:
 * FunctionManager may rewrite old names, the lookup falls back to an error entry, and the result
 * is cached with its attribute. Set builds the argument list from reflection. Run collects
 * argument values, splits off the instance, and calls the method, else the event, else the field.
 * Per-call state lives in fields read by RunMethod, RunEvent and RunField.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class FunctionData
{
    /// <summary>
    /// The JSON keys n, t, dt, rt and v are the saved names; changing them leaves existing saved
    /// data unread.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "n")]
    public string name;

    /// <summary>
    /// Kind code: GetTypeText maps C, E, R and A, and shows anything else as an action.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "t")]
    public string type;

    [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "dt")]
    public string declaringType;

    /// <summary>
    /// Return type name, or null for void methods.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "rt")]
    public string returnType;

    /// <summary>
    /// For non-static members, index 0 holds the instance; a TriggerData parameter is never listed.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "v")]
    public VarData[] varDataArray = new VarData[0];

    /// <summary>
    /// Closed steps are skipped by FunctionDataArray.Run and CheckingCondition.
    /// </summary>
    public bool isClose;
    

    public FunctionData()
    {
        
    }
    public FunctionData(FunctionInfo fi)
    {
        Set(fi);
    }
    public FunctionData(MethodInfo mi)
    {
        Set(mi);
    }

    public void SetFunctionInfo(FunctionInfo value)
    {
        // A null lookup result becomes FunctionManager's error entry for this kind, so
        // functionInfo is not left null here.
        if (value == null)
        {
            value = FunctionManager.GetErrorFunctionInfo(type);
        }
        // Only the first FunctionInfoAttribute declared directly on the member is used; without
        // one, the cached attribute is cleared.
        FunctionInfoAttribute[] fia = (FunctionInfoAttribute[])value.memberInfo.GetCustomAttributes(typeof(FunctionInfoAttribute), false);
        if (fia != null && fia.Length > 0)
        {
            SetFunctionInfoAttribute(fia[0]);
        } 
        else
        {
            SetFunctionInfoAttribute(null);
        }
        functionInfo = value;
    }
    public FunctionInfo GetFunctionInfo()
    {
        if (functionInfo == null)
        {
            // Compatible may rewrite declaringType and name in place, so these fields can change
            // after the first lookup.
            FunctionManager.Compatible(ref declaringType, ref name);
            SetFunctionInfo(FunctionManager.GetFunctionInfo(type, declaringType, name));
        }
        return functionInfo;
    }
    public FieldInfo GetFieldInfo()
    {
        return GetFunctionInfo().fieldInfo;
    }
    public EventInfo GetEventInfo()
    {
        return GetFunctionInfo().eventInfo;
    }
    public MethodInfo GetMethodInfo()
    {
        return GetFunctionInfo().methodInfo;
    }

    public void SetFunctionInfoAttribute(FunctionInfoAttribute value)
    {
        functionInfoAttribute = value;
    }
    /// <summary>
    /// GetMethodInfo is called only for its side effect of resolving functionInfo, which sets
    /// functionInfoAttribute.
    /// </summary>
    public FunctionInfoAttribute GetFunctionInfoAttribute()
    {
        GetMethodInfo();
        return functionInfoAttribute;
    }

    public FunctionClassInfoAttribute GetFunctionClassInfo()
    {
        // Cached only once found. When the declaring type has no FunctionClassInfoAttribute, the
        // lookup repeats on each call and returns null.
        if (functionClassInfo != null)
        {
            return functionClassInfo;
        }
        FunctionInfo funcationInfo = GetFunctionInfo();
        if (funcationInfo.DeclaringType != null)
        {
            FunctionClassInfoAttribute[] fcia = (FunctionClassInfoAttribute[])funcationInfo.DeclaringType.GetCustomAttributes(typeof(FunctionClassInfoAttribute), false);
            if (fcia != null && fcia.Length > 0)
            {
                functionClassInfo = fcia[0];
            }
        }

        return functionClassInfo;
    }

    public string GetNameText()
    {
        if (GetFunctionInfoAttribute() != null)
        {
            return GetFunctionInfoAttribute().Name;
        }
        return name;
    }
    public string GetTypeText()
    {
        switch (type)
        {
            case "C":
                return "条件";
            case "E":
                return "事件";
            case "R":
                return "返回";
            case "A":
                return "动作";
        }
        return "动作";
    }
    /// <summary>
    /// Builds display text. With an attribute Text, the text is split on '·' and segment i is
    /// followed by argument i's text, blue-tagged unless nesting; segments past the last argument
    /// are appended alone. Without Text, the name is followed by ':' and each argument's text. The
    /// class prefix appears only with usePrefix; without it, the Text form is wrapped in
    /// parentheses.
    /// </summary>
    public string GetValueText(bool usePrefix = true, bool isNesting = false)
    {
        string result = string.Empty;

        string prefix = string.Empty;

        string tempColor0 = string.Empty;
        string tempColor1 = string.Empty;

        if (!isNesting)
        {
            tempColor0 = "<color=#0000FF>";
            tempColor1 = "</color>";
        }

        if (usePrefix)
        {
            GetFunctionClassInfo();
            if (functionClassInfo != null)
            {
                // result is still empty here, so the prefix holds only the coloured class name.
                prefix = "<color=green>[" + functionClassInfo.Name + "]</color> - " + result;
            }
        }

        if (GetFunctionInfoAttribute() != null && GetFunctionInfoAttribute().Text != null)
        {
            string[] sepList = Tool.SplitString(GetFunctionInfoAttribute().Text, '·');

            for (int i = 0; i < sepList.Length; i++)
            {
                if (i > varDataArray.Length - 1)
                {
                    result += sepList[i];
                    continue;
                }

                // Arguments whose runtime type is FunctionDataArray or a direct subclass of it add
                // only their segment, with no value text.
                if (varDataArray[i].GetType() != typeof(FunctionDataArray) && varDataArray[i].GetType().BaseType != typeof(FunctionDataArray))
                {
                    result += sepList[i] + tempColor0 + varDataArray[i].GetText(false) + tempColor1;
                }
                else
                {
                    result += sepList[i];
                }
            }
            if (usePrefix)
            {
                return prefix + result;
            }
            else
            {
                return "(" + result + ")";
            }
        }

        if (varDataArray == null)
        {
            return GetNameText();
        }

        // Example: arguments "a" and "b" give "Name:   a   b"; with no arguments, just the name.
        if (varDataArray.Length > 0)
        {
            result = ":";
        }
        else
        {
            result = string.Empty;
        }

        for (int i = 0; i < varDataArray.Length; i++)
        {
            Debug.Log(varDataArray[i].GetText(true) + "-----");
            result += "   " + varDataArray[i].GetText(true);
        }

        return prefix + GetNameText() + result;
    }

    /// <summary>
    /// Copies identity from a FunctionInfo. Arguments come from its method, or there are none for
    /// events and fields. Non-static members then get a leading VarData named "i", typed as the
    /// declaring type, so an instance method with two parameters ends up with three entries.
    /// </summary>
    public void Set(FunctionInfo fi)
    {
        name = fi.Name;
        declaringType = fi.DeclaringType.ToString();

        if (fi.methodInfo != null)
        {
            Set(fi.methodInfo);
        }
        else
        {
            varDataArray = new VarData[0];
        }

        if (!fi.IsStatic)
        {
            VarData[] tempVD = new VarData[varDataArray.Length + 1];
            // Existing arguments shift one place to make room for the instance at index 0.
            varDataArray.CopyTo(tempVD, 1);
            tempVD[0] = new VarData();
            tempVD[0].name = "i";
            tempVD[0].type = fi.DeclaringType.ToString();
            varDataArray = tempVD;
        }

        // Caches the FunctionInfo and its attribute at once, so later calls need no lookup.
        SetFunctionInfo(fi);
    }
    /// <summary>
    /// Lists the method's parameters as VarData, skipping a leading TriggerData, which
    /// GetAllParameter supplies at run time. Each default comes from the parameter's own default,
    /// else from a matching VarDataDefaultValueAttribute, else from SetDefaultValue.
    /// </summary>
    public void Set(MethodInfo mi)
    {
        name = mi.Name;
        declaringType = mi.DeclaringType.ToString();

        ParameterInfo[] pia = mi.GetParameters();
        bool useTrigger = false;

        if (pia != null && pia.Length > 0)
        {
            if (pia[0].ParameterType == typeof(TriggerData))
            {
                useTrigger = true;
            }
        }

        VarDataDefaultValueAttribute[] vddva = (VarDataDefaultValueAttribute[])mi.GetCustomAttributes(typeof(VarDataDefaultValueAttribute), false);

        int tempIndexG = 0;
    
        if (useTrigger)
        {
            tempIndexG = 1;
        }

        // Example: (TriggerData, float, int) gives two entries; a method without parameters gives
        // none.
        varDataArray = new VarData[pia.Length - tempIndexG];

        for (int i = tempIndexG; i < pia.Length; i++)
        {
            varDataArray[i - tempIndexG] = new VarData();
            varDataArray[i - tempIndexG].type = pia[i].ParameterType.ToString();
            varDataArray[i - tempIndexG].name = pia[i].Name;

            // A parameter without a default reports DBNull.Value, whose text is empty, so it falls
            // through to the attribute search; a null default does too.
            if (pia[i].DefaultValue != null && pia[i].DefaultValue.ToString() != string.Empty)
            {
                varDataArray[i - tempIndexG].ObjectToValue(pia[i].DefaultValue);
            }
            else
            {
                bool isSetDefaultValue = false;

                if (vddva != null && vddva.Length > 0)
                {
                    for (int j = 0; j < vddva.Length; j++)
                    {
                        // An attribute with Index 0 or more matches that parameter index, counting
                        // a TriggerData slot; for (TriggerData, float x), Index 1 targets x. A
                        // negative Index matches when the attribute's own position equals the
                        // parameter index.
                        if ((vddva[j].Index >= 0 && vddva[j].Index == i) || (vddva[j].Index < 0 && j == i))
                        {
                            varDataArray[i - tempIndexG].ObjectToValue(vddva[j].Value);
                            isSetDefaultValue = true;
                            break;
                        }               
                    }
                }
                if (!isSetDefaultValue)
                {
                    varDataArray[i - tempIndexG].SetDefaultValue();
                }
            }
        }
 
        returnType = mi.ReturnType.ToString();
        // void is stored as null, so a non-null returnType marks a value-returning method.
        if (returnType == typeof(void).ToString())
        {
            returnType = null;
        }
    }

    FunctionInfo functionInfo;
    FunctionInfoAttribute functionInfoAttribute;

    FunctionClassInfoAttribute functionClassInfo;

    /// <summary>
    /// Example: for an instance method (TriggerData, float) run with a trigger, the values [inst,
    /// td, x] become instance inst and arguments [td, x]. Dispatch tries the method first, then the
    /// event, then the field.
    /// </summary>
    public object Run(TriggerData td = null)
    {
        parameterArray = GetAllParameter(td);

        // Reset so an instance from a previous call is not reused for a static member.
        isInstance = false;
        instance = null;

        // The instance is split off only when there are arguments at all.
        if (varDataArray != null && varDataArray.Length > 0 && parameterArray != null && parameterArray.Length > 0)
        {
            if (!GetFunctionInfo().IsStatic)
            {
                isInstance = true;
                instance = parameterArray[0];
                instanceVar = varDataArray[0];

                object[] tempParameterArray = new object[parameterArray.Length - 1];
                for (int i = 1; i < parameterArray.Length; i++)
                {
                    tempParameterArray[i - 1] = parameterArray[i];
                }
                parameterArray = tempParameterArray;
            }
        }

        if (GetMethodInfo() != null)
        {
            return RunMethod(td);
        }
        else
        {
            if (GetEventInfo() != null)
            {
                RunEvent(td);
                return null;
            }
            else
            {
                if (GetFieldInfo() != null)
                {
                    return RunField();
                }
                else
                {
                    return null;
                }
            }
        }
    }
    /// <summary>
    /// Only a static event run with a trigger does anything: the trigger registers a handler for
    /// it.
    /// </summary>
    public void RunEvent(TriggerData td)
    {
        Debug.Log("运行事件");
        if (td != null && instance == null)
        {
            td.AddEventHandler(GetEventInfo());
        }
    }
    /// <summary>
    /// With a null instance, this reads a static field.
    /// </summary>
    public object RunField()
    {
        return GetFieldInfo().GetValue(instance);
    }
    /// <summary>
    /// Pads missing trailing arguments with parameter defaults and coerces mismatched values. It
    /// then invokes the method, unless an instance member has no instance, in which case it returns
    /// null.
    /// </summary>
    public object RunMethod(TriggerData td = null)
    {
        if (isUnknownFunction)
        {
            return null;
        }

        ParameterInfo[] pia = GetMethodInfo().GetParameters();
        for (int i = 0; i < pia.Length; i++)
        {
            if (i >= parameterArray.Length)
            {
                parameterArray = Tool.ArrayAddObject(parameterArray, pia[i].DefaultValue);
                Debug.LogError("参数下标越界!\n名字：" + pia[i].Name + "\n填充默认值：" + pia[i].DefaultValue);
            }
            // Null values pass through. A non-null value whose type does not fit is coerced: an
            // int for a float parameter is left as is, and a float for an int parameter is
            // truncated (2.9f becomes 2). Anything for a string parameter becomes its ToString;
            // anything else is logged and replaced by null.
            if (parameterArray[i] != null)
            {
                //参数类型错误
                if (pia[i].ParameterType != parameterArray[i].GetType() && !pia[i].ParameterType.IsAssignableFrom(parameterArray[i].GetType()))
                {
                    //整数转换浮点数
                    if (pia[i].ParameterType == typeof(float) && parameterArray[i].GetType() == typeof(int))
                    {
                        continue;
                    }
                    //浮点数转换为整数
                    if (pia[i].ParameterType == typeof(int) && parameterArray[i].GetType() == typeof(float))
                    {
                        parameterArray[i] = (int)(float)parameterArray[i];
                        continue;
                    }

                    if (pia[i].ParameterType == typeof(string))
                    {
                        parameterArray[i] = parameterArray[i].ToString();
                        continue;
                    }

                    Debug.LogError("你使用了一个和函数参数不匹配的值" + pia[i].ParameterType + "_" + parameterArray[i].GetType());
                    parameterArray[i] = null;
                }
            }
        }

        // A missing instance returns null without invoking; details are logged only in Test load
        // mode.
        if (isInstance)
        {
            if (instance == null)
            {

                if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Test)
                {
                    if (instanceVar != null)
                    {
                        if (td != null)
                        {
                            Debug.LogError("一个空的实例\nTrigger - " + td.name + "\nFName - " + name + "\nName - " + instanceVar.name + "\nType - " + instanceVar.type);
                        }
                        else
                        {
                            Debug.LogError("一个空的实例\nFName - " + name + "\nName - " + instanceVar.name + "\nType - " + instanceVar.type);
                        }
                    }
                    else
                    {
                        Debug.LogError("一个空的实例！");
                    }
                }
                return null; 
            }
        }

        return GetMethodInfo().Invoke(instance, parameterArray);

    }

    bool isUnknownFunction;
    /// <summary>
    /// Per-call state set by Run and GetAllParameter and read by the Run methods, so one instance
    /// carries one call at a time.
    /// </summary>
    object[] parameterArray;
    bool isInstance;
    object instance;
    VarData instanceVar;
    /// <summary>
    /// Without a trigger, the array holds one value per VarData. With a trigger it has an extra
    /// slot: for static members td goes first. For instance members the instance stays first and td
    /// goes second, shifting the rest by one. Example: static (TriggerData, float) with VarData [x]
    /// gives [td, x].
    /// </summary>
    private object[] GetAllParameter(TriggerData td = null)
    {
        if (td == null)
        {
            parameterArray = new object[varDataArray.Length];
            for (int i = 0; i < varDataArray.Length; i++)
            {
                parameterArray[i] = varDataArray[i].Get(false);
            }
        }
        else
        {
            parameterArray = new object[(varDataArray.Length) + 1];
            for (int i = 0; i < varDataArray.Length; i++)
            {
                parameterArray[i + 1] = varDataArray[i].Get(false);
            }
            if (GetFunctionInfo().IsStatic)
            {
                parameterArray[0] = td;
            }
            else
            {
                // Slot 1 held the instance value copied by the loop; it is now overwritten by td.
                parameterArray[0] = varDataArray[0].Get(false);
                parameterArray[1] = td;
            }
        }
        return parameterArray;  
    }
}
