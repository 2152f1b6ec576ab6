/*
 * Supplies a default value or a label for one parameter of a scripted method. AllowMultiple lets a
 * method carry several, as For and If_Then_Else do.
 */
using System;

[AttributeUsage(AttributeTargets.Method,Inherited = true, AllowMultiple = true)]
/// <summary>
/// 内部变量的默认值
/// </summary>
public class VarDataDefaultValueAttribute : Attribute
{
    /// <summary>
    /// An Index of -1 and null Value and Text mean that the entry is unset.
    /// </summary>
    private int index = -1;
    private object value = null;
    private string text = null;

    public VarDataDefaultValueAttribute()
    {
        
    }

    public int Index
    {
        get
        {
            return this.index;
        }
        set
        {
            this.index = value;
        }
    }

    public object Value
    {
        get
        {
            return this.value;
        }
        set
        {
            this.value = value;
        }
    }

    public string Text
    {
        get
        {
            return this.text;
        }
        set
        {
            this.text = value;
        }
    }
}
