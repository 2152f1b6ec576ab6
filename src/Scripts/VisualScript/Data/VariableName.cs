/*
 * Holds a variable's name as a plain string.
 */
using UnityEngine;
using Newtonsoft.Json;

public class VariableName
{
    //变量名称
    public string value;

    public VariableName() { }
}
