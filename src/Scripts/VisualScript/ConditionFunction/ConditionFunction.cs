/*
 * Boolean script functions that combine or compare conditions by running each entry of a
 * ConditionDataArray.
 */
using UnityEngine;
using Newtonsoft.Json;

[FunctionClassInfo(Name = "表达式", Index = 0,Type = "R")]
public class ConditionFunction
{
    [FunctionInfo(Name = "所有条件成立", Text = "所有条件成立·", Explain = "如果所有条件成立则返回true，否则返回false")]
    public static bool CompleteAllConditions(ConditionDataArray cda) {
        // Stops at the first false result, and an empty array gives true. Each result is cast to
        // bool, so a non-bool result throws.
        for (int i = 0; i < cda.fdArray.Length; i++)
        {
            if ((bool)cda.fdArray[i].Run(null) == false) { 
                return false;
            }
        }
        return true;
    }

    [FunctionInfo(Name = "任意条件成立", Text = "任意条件成立·", Explain = "如果任意条件成立则返回true，否则返回false")]
    public static bool CompleteAnyConditions(ConditionDataArray cda)
    {
        // Stops at the first true result, and an empty array gives false.
        for (int i = 0; i < cda.fdArray.Length; i++)
        {
            if ((bool)cda.fdArray[i].Run(null) == true) {
                return true;
            }
        }
        return false;
    }

    [FunctionInfo(Name = "布尔表达式", Text = "···")]
    public static bool BooleanComparison(bool v, ComparisonOperator2 co, bool v2 = true)
    {
        // Only whether v equals v2 reaches co; because v2 defaults to true, the default call tests
        // v itself.
        return co.Get(v == v2);
    }
}
