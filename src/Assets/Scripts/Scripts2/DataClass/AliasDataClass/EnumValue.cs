/*
 * A string choice, value, stored beside its list of options, valueArray; nothing here checks that
 * value is in the list.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;


public class EnumValue
{
    public string[] valueArray;
    public string value;
}
