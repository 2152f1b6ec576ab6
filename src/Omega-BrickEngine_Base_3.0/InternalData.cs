/*
 * InternalData stores objects as JSON strings in Unity PlayerPrefs under a key chosen by the
 * caller. Save returns the JSON, or null when the PlayerPrefs write throws. Load returns
 * default(T) when the key is missing or reading fails, and logs the error. Delete and Clear both
 * remove a key only when it exists.
 */
using System;
using UnityEngine;

public class InternalData
{
    public static string Save(string name, object value)
    {
        // Serialization runs outside the try block, so XJson errors reach the caller; only the
        // PlayerPrefs write is caught and logged.
        string v = XJson.ToJson(value, false);
        Debug.Log("Save - " + v.Length + " - " + name);
        try
        {
            PlayerPrefs.SetString(name, v);
        }
        catch (Exception e)
        {
            Debug.LogError("SaveInternalDataError:" + e.Message);
            return null;
        }
        return v;
    }

    public static void Delete(string name)
    {
        if (IsExists(name))
        {
            PlayerPrefs.DeleteKey(name);
        }
    }

    public static void Clear(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    public static bool IsExists(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static T Load<T>(string name)
    {
        T t = default(T);
        try
        {
            if (PlayerPrefs.HasKey(name))
            {
                t = XJson.ToObject<T>(PlayerPrefs.GetString(name));
            }
        }
        catch (Exception e)
        {
            Debug.LogError("加载内部数据发生错误：" + e.Message);
        }

        return t;
    }
}
