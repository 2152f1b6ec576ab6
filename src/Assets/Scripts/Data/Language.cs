/*
 * Turns a type's name into its display text by reversing VariableType.variableTypeDic once, on the
 * first non-null call. Any key not in that map comes back unchanged, and null gives null.
 */
using System.Collections.Generic;

/// <summary>
/// 语言文本：把变量的名字、类型转换为显示的文本
/// </summary>
public class Language
{
    private static Dictionary<string, string> textDic;

    /// <summary>
    /// 获取显示文本，没有对应的文本时返回原文
    /// </summary>
    public static string Get(string key)
    {
        if (key == null)
        {
            return null;
        }
        if (textDic == null)
        {
            //类型名 -> 变量类型名字
            textDic = new Dictionary<string, string>();
            foreach (KeyValuePair<string, System.Type> kv in VariableType.variableTypeDic)
            {
                // When several names map to one type, the first name met while enumerating is
                // kept.
                if (!textDic.ContainsKey(kv.Value.ToString()))
                {
                    textDic.Add(kv.Value.ToString(), kv.Key);
                }
            }
        }
        string text;
        if (textDic.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
