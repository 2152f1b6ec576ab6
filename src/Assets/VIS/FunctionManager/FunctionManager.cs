/*
 * Uses reflection over its own assembly to find the public methods, events and fields marked with
 * FunctionInfoAttribute, and wraps them as FunctionInfo. GetFunctionInfos scans once, sorts the
 * members into kinds E, R or A (or the attribute's own Type), and caches each kind's array.
 * GetFunctionInfo resolves one saved class and member name and caches the result when it is found.
 * Compatible reduces class names that carry a namespace or assembly, and GetErrorFunctionInfo
 * supplies do-nothing functions of each kind for names that cannot be found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 函数管理：查找程序集中带有FunctionInfo标签的方法、事件和字段
/// </summary>
public class FunctionManager
{
    /// <summary>
    /// With DeclaredOnly, a member is found only on the class that declares it, not on subclasses.
    /// Non-public members are never seen.
    /// </summary>
    private const BindingFlags FLAGS = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;

    private static List<FunctionInfo> allFunctionInfoList;
    /// <summary>
    /// Keyed by kind letter; the cached arrays are shared with every caller.
    /// </summary>
    private static Dictionary<string, FunctionInfo[]> functionInfoDic = new Dictionary<string, FunctionInfo[]>();
    /// <summary>
    /// Keyed by "DeclaringType.name". Failed lookups are not cached, so they are searched again on
    /// each call.
    /// </summary>
    private static Dictionary<string, FunctionInfo> findDic = new Dictionary<string, FunctionInfo>();

    /// <summary>
    /// 获取某一类型的全部函数
    /// </summary>
    /// <param name="type">E:事件 R:返回值 A:动作</param>
    public static FunctionInfo[] GetFunctionInfos(string type)
    {
        FunctionInfo[] infos;
        if (functionInfoDic.TryGetValue(type, out infos))
        {
            return infos;
        }
        // A kind with no members is cached as an empty array.
        List<FunctionInfo> list = new List<FunctionInfo>();
        List<FunctionInfo> all = GetAllFunctionInfo();
        for (int i = 0; i < all.Count; i++)
        {
            if (GetFunctionType(all[i]) == type)
            {
                list.Add(all[i]);
            }
        }
        infos = list.ToArray();
        functionInfoDic.Add(type, infos);
        return infos;
    }

    /// <summary>
    /// 通过类名和函数名获取函数
    /// </summary>
    public static FunctionInfo GetFunctionInfo(string type, string declaringType, string name)
    {
        if (declaringType == null || name == null)
        {
            return null;
        }
        string key = declaringType + "." + name;
        FunctionInfo info;
        if (findDic.TryGetValue(key, out info))
        {
            return info;
        }
        Type t = GetType(declaringType);
        if (t != null)
        {
            MethodInfo method = null;
            MethodInfo[] mis = t.GetMethods(FLAGS);
            for (int i = 0; i < mis.Length; i++)
            {
                // The first method with this name is taken, then replaced by any later overload
                // that carries the attribute. For example, a plain Foo(int) and a marked
                // Foo(string) resolve to Foo(string) in either order.
                if (mis[i].Name == name && (method == null || mis[i].IsDefined(typeof(FunctionInfoAttribute), false)))
                {
                    method = mis[i];
                }
            }
            // When names clash, methods win over events, and events win over fields.
            if (method != null)
            {
                info = new FunctionInfo(method);
            }
            else if (t.GetEvent(name, FLAGS) != null)
            {
                info = new FunctionInfo(t.GetEvent(name, FLAGS));
            }
            else if (t.GetField(name, FLAGS) != null)
            {
                info = new FunctionInfo(t.GetField(name, FLAGS));
            }
        }
        if (info == null)
        {
            // A failed lookup is logged and returns null instead of throwing.
            UnityEngine.Debug.LogError("找不到函数：" + declaringType + "." + name);
            return null;
        }
        findDic.Add(key, info);
        return info;
    }

    /// <summary>
    /// 找不到函数时使用的函数
    /// </summary>
    public static FunctionInfo GetErrorFunctionInfo(string type)
    {
        // Lookup is by name on the public static Error functions below, so renaming them breaks
        // it. Any kind other than E, C or R gets the action version.
        switch (type)
        {
            case "E":
                return new FunctionInfo(typeof(FunctionManager).GetMethod("ErrorEvent"));
            case "C":
                return new FunctionInfo(typeof(FunctionManager).GetMethod("ErrorCondition"));
            case "R":
                return new FunctionInfo(typeof(FunctionManager).GetMethod("ErrorReturn"));
        }
        return new FunctionInfo(typeof(FunctionManager).GetMethod("ErrorAction"));
    }

    /// <summary>
    /// 兼容旧数据：类名中带有命名空间或程序集时，转换为现在的类名
    /// </summary>
    public static void Compatible(ref string declaringType, ref string name)
    {
        // A name that already resolves, or a null name, is left as it is.
        if (declaringType == null || GetType(declaringType) != null)
        {
            return;
        }
        string t = declaringType;
        // Example: a saved "Foo.Bar.Unit, SomeAssembly" loses the assembly part to become
        // "Foo.Bar.Unit", then the namespace to become "Unit", and is replaced only if "Unit"
        // resolves.
        int i = t.IndexOf(',');
        if (i >= 0)
        {
            t = t.Substring(0, i).Trim();
        }
        i = t.LastIndexOf('.');
        if (i >= 0)
        {
            t = t.Substring(i + 1);
        }
        if (GetType(t) != null)
        {
            declaringType = t;
        }
    }

    /// <summary>
    /// Wraps Unit.GetPlayerUnit so that saved data can name it through GetFunctionInfo.
    /// </summary>
    [FunctionInfo(Name = "玩家单位", Explain = "第一个玩家控制的单位", Type = "R")]
    public static Unit GetPlayerUnit()
    {
        return Unit.GetPlayerUnit();
    }

    public static void ErrorEvent(TriggerData td)
    {
    }

    public static void ErrorAction()
    {
    }

    public static bool ErrorCondition()
    {
        return false;
    }

    public static object ErrorReturn()
    {
        return null;
    }

    private static Type GetType(string typeName)
    {
        // Searches only this assembly, and the name must be the full name including any namespace.
        return typeof(FunctionManager).Assembly.GetType(typeName);
    }

    /// <summary>
    /// 函数的类型，没有设置时由函数本身决定
    /// </summary>
    private static string GetFunctionType(FunctionInfo info)
    {
        // The attribute's Type, when set, overrides the inferred kind.
        FunctionInfoAttribute fia = (FunctionInfoAttribute)Attribute.GetCustomAttribute(info.memberInfo, typeof(FunctionInfoAttribute), false);
        if (fia != null && fia.Type != null)
        {
            return fia.Type;
        }
        if (info.eventInfo != null)
        {
            return "E";
        }
        if (info.fieldInfo != null)
        {
            return "R";
        }
        ParameterInfo[] pis = info.methodInfo.GetParameters();
        // A method whose first parameter is TriggerData counts as an event, like ErrorEvent.
        // Otherwise a non-void method returns a value (R) and a void method is an action (A).
        if (pis.Length > 0 && pis[0].ParameterType == typeof(TriggerData))
        {
            return "E";
        }
        if (info.methodInfo.ReturnType != typeof(void))
        {
            return "R";
        }
        return "A";
    }

    private static List<FunctionInfo> GetAllFunctionInfo()
    {
        // The assembly scan runs only on the first call.
        if (allFunctionInfoList != null)
        {
            return allFunctionInfoList;
        }
        allFunctionInfoList = new List<FunctionInfo>();
        Type[] types = typeof(FunctionManager).Assembly.GetTypes();
        for (int i = 0; i < types.Length; i++)
        {
            //管理器自身的函数(玩家单位、错误函数)只用于数据，不列出
            if (types[i] == typeof(FunctionManager))
            {
                continue;
            }
            MemberInfo[] mis = types[i].GetMembers(FLAGS);
            for (int j = 0; j < mis.Length; j++)
            {
                if (!mis[j].IsDefined(typeof(FunctionInfoAttribute), false))
                {
                    continue;
                }
                // Generic methods with open type parameters cannot be invoked as they are, so they
                // are left out. Properties and other member kinds that carry the attribute are
                // also skipped.
                if (mis[j] is MethodInfo && !((MethodInfo)mis[j]).ContainsGenericParameters)
                {
                    allFunctionInfoList.Add(new FunctionInfo((MethodInfo)mis[j]));
                }
                else if (mis[j] is EventInfo)
                {
                    allFunctionInfoList.Add(new FunctionInfo((EventInfo)mis[j]));
                }
                else if (mis[j] is FieldInfo)
                {
                    allFunctionInfoList.Add(new FunctionInfo((FieldInfo)mis[j]));
                }
            }
        }
        return allFunctionInfoList;
    }
}
