/*
 * Points at one entry of a string-keyed variable dictionary so that a value can be written through
 * it.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class VariableInfo {
    public string key;
    public Dictionary<string, object> dic;
    public object value;

    /// <summary>
    /// Adds or overwrites the entry; it does nothing when key or dic is null, and it never touches
    /// the value field.
    /// </summary>
    public void Set(object value) { 
        if(key == null || dic == null) return;
        if (dic.ContainsKey(key))
        {
            dic[key] = value;
        }
        else
        {
            dic.Add(key, value);
        }
    }
}
