/*
 * Holds one search condition as a type, an operator and a value, plus static lookup tables that
 * map keys to display labels. The constructor flags name-like types as text. GetTypeName and
 * GetOPName both resolve through searchRulesTextDic. The operator and sort-mode tables are public
 * and read elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

public class SearchRules
{
    public string type;
    public string op;
    public string value;
    public bool isText;

    private static Dictionary<string, string> searchRulesTextDic = new Dictionary<string, string>()
    {
        { "c", "包含"},
        { "name", "名字" },
        { "author", "作者"},
        { "id", "ID" },
        { "fans", "粉丝数" },
        { "lc" , "点赞数" },
        { "dc" , "下载数" },
        { "cc" , "通关数" },
        { "ccr", "通关率" },
        { "ta" , "平均时间" },
        { "da" , "平均死亡" },
        { "ct" , "创建时间" },
        { "ut" , "更新时间" },
        { "ss" , "排序方式"},
        { "useReverse", "倒序" }
    };
    
    public static Dictionary<string, string> operatorModeTextDic = new Dictionary<string, string>()
    {
        { ">" , ">" },
        { ">=" , ">=" },
        { "<" , "<" },
        { "<=" , "<=" },
        { "=" , "=" },
        { "!=" , "!=" }
    };

    /// <summary>
    /// Only equality, inequality and "c", which carries the same label as in searchRulesTextDic.
    /// </summary>
    public static Dictionary<string, string> operatorModeTextDic_Simplify = new Dictionary<string, string>()
    {
        { "=" , "=" },
        { "!=" , "!=" },
        { "c", "包含" }
    };

    public static Dictionary<string, string> sortModeTextDic = new Dictionary<string, string>()
    {
        {"ct", "创建时间" },
        {"ut", "更新时间" },
        {"fans", "粉丝数" },
        {"lc", "点赞数" },
        {"dc", "下载数" },
        {"cc", "通关数" },
        {"ccr", "通关率" },
        {"ta", "平均时间" },
        {"da", "平均死亡" }
    };

    public SearchRules ( string type, string op = null, string value = null)
    {
        // "path" is flagged as text but has no entry in searchRulesTextDic, so GetTypeName returns
        // "path" unchanged.
        if( type == "path" || type == "name" || type == "author" || type == "id" )
        {
            isText = true;
        }
        this.type = type;
        this.op = op;
        this.value = value;
    }
    
    public string GetTypeName()
    {
        return GetSearchRulesText(type);
    }

    public string GetOPName()
    {
        return GetSearchRulesText(op);
    }

    /// <summary>
    /// Unknown keys come back as they are; for example, op "&gt;" returns "&gt;" while "c" returns
    /// its label. ContainsKey throws on a null key, so GetOPName needs op to be set.
    /// </summary>
    public string GetSearchRulesText ( string key )
    {
        if (searchRulesTextDic.ContainsKey(key))
        {
            return searchRulesTextDic[key];
        }
        return key;
    }
}
