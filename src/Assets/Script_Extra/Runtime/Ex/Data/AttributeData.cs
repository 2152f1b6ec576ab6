/*
 * Maps attribute names to types through a static dictionary filled by the static constructor.
 * GetAttributeType looks up a name and returns null when it is absent.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class AttributeData
{
    /// <summary>
    /// GSData里的属性名和类型对应字典
    /// *注意：放在这个地方因为在此定义的话GSData编辑器会显示此项，放这个单独的名为AttributeData的Editor被引进来以后显示解决
    /// </summary>
    public static Dictionary<string, Type> attributeTypeDic;

    /// <summary>
    /// 通过属性名字获取属性类型
    /// </summary>
    /// <param name="attributeName"></param>
    /// <returns></returns>
    public static Type GetAttributeType(string attributeName)
    {
        // A null name makes Dictionary throw ArgumentNullException.
        if (attributeTypeDic.ContainsKey(attributeName)) return attributeTypeDic[attributeName];

        return null;
    }

    static AttributeData()
    {
        attributeTypeDic = new Dictionary<string, Type>();
        // "unitID" maps to PlaceUnit. Adding a key that already exists would throw.
        attributeTypeDic.Add("unitID", typeof(PlaceUnit));
    }
}
