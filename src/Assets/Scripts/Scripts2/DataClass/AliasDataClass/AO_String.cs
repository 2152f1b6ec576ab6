/*
 * An EnumValue offering "+" and "-", starting at "+", that joins two strings in an order set by
 * the chosen operator.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

//算数运算符
public class AO_String : EnumValue
{
    public AO_String()
    {
        this.valueArray = new string[] { "+", "-" };
        this.value = "+";
    }


    /// <summary>
    /// 计算符不同的返回值不同
    /// </summary>
    /// <param name="str">字符1</param>
    /// <param name="str2">字符2</param>
    public string Get(string str, string str2)
    {
        // "+" gives str then str2 and "-" gives str2 then str, e.g. ("ab","cd") gives "abcd" or
        // "cdab". Any other value returns str unchanged.
        if (this.value == "+")
            return str + str2;
        else if (this.value == "-")
            return str2 + str;
        return str;
    }


}
