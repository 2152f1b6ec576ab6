/*
 * Wraps one reflected method, event or field so that callers can read its name, declaring type and
 * whether it is static without checking which kind it is. Each constructor fills the matching
 * field and memberInfo, and leaves the other two fields null.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Reflection;

public class FunctionInfo
{
    /// <summary>
    /// Always the same object as whichever specific field is set.
    /// </summary>
    public MemberInfo memberInfo;
    public EventInfo eventInfo;
    public MethodInfo methodInfo;
    public FieldInfo fieldInfo;

    public FunctionInfo(MethodInfo mi)
    {
        this.methodInfo = mi;
        this.memberInfo = mi;
    }

    public FunctionInfo(EventInfo ei)
    {
        this.eventInfo = ei;
        this.memberInfo = ei;
    }

    public FunctionInfo(FieldInfo fi)
    {
        this.fieldInfo = fi;
        this.memberInfo = fi;
    }

    public bool IsStatic
    {
        get
        {
            // Events always count as static, and a wrapper holding no member also reports true.
            if (this.eventInfo != null)
            {
                return true;
            }
            if (this.methodInfo != null)
            {
                if (this.methodInfo.IsStatic)
                {
                    return true;
                }
                return false;
            }
            if (this.fieldInfo != null)
            {
                if (this.fieldInfo.IsStatic)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }

    public string Name
    {
        get
        {
            // Null only when the wrapped member was null.
            if (this.memberInfo != null)
            {
                return this.memberInfo.Name;
            }
            return null;
        }
    }
    public Type DeclaringType
    {
        get
        {
            if (this.memberInfo != null)
            {
                return this.memberInfo.DeclaringType;
            }
            return null;
        }
    }
}
