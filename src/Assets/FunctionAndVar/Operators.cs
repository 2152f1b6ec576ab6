/*
 * Defines operator choices built on EnumValue. Each constructor fills valueArray with the allowed
 * symbols and selects the first symbol as the current value. The Get methods compare that string
 * and apply the matching operation. If the value matches no listed symbol, they return the first
 * operand unchanged.
 */
using UnityEngine;
//比较运算符
[System.Serializable]
public class ComparisonOperator : EnumValue
{
    public ComparisonOperator()
    {
        valueArray = new string[] { "==", "!=",">",">=","<","<=" };
        value = "==";
    }
}
//比较运算符2
[System.Serializable]
public class ComparisonOperator2 : EnumValue
{
    public ComparisonOperator2()
    {
        valueArray = new string[] { "==", "!=" };
        value = "==";
    }
    /// <summary>
    /// Applies an equality choice to an already computed result: "==" passes it through and "!="
    /// negates it. Example: be = true with "!=" returns false.
    /// </summary>
    public bool Get(bool be)
    {
        if (this.value == "==")
        {
            return be;
        }else if(this.value == "!=")
        {
            return  !be;
        }
        return be;
    }
}

//算术运算符
[System.Serializable]
public class ArithmeticOperator : EnumValue
{
    public ArithmeticOperator()
    {
        valueArray = new string[] { "+", "-", "*", "/", "%" };
        value = "+";
    }
    /// <summary>
    /// Integer division truncates toward zero, and "/" or "%" with v2 = 0 throws
    /// DivideByZeroException. Example: 7 / 2 gives 3, and -7 % 3 gives -1.
    /// </summary>
    public int GetInter(int v,int v2)
    {
        if (this.value == "+")
        {
            return v + v2;
        }
        else if (this.value == "-")
        {
            return v - v2;
        }
        else if (this.value == "*")
        {
            return v * v2;
        }
        else if (this.value == "/")
        {
            return v / v2;
        }
        else if (this.value == "%")
        {
            return v % v2;
        }
        return v;
    }
    /// <summary>
    /// Float division by zero gives infinity or NaN instead of throwing. The remainder keeps the
    /// dividend's sign. Example: 5.5 % 2 gives 1.5.
    /// </summary>
    public float GetFloat(float v, float v2)
    {
        if (this.value == "+")
        {
            return v + v2;
        }
        else if (this.value == "-")
        {
            return v - v2;
        }
        else if (this.value == "*")
        {
            return v * v2;
        }
        else if (this.value == "/")
        {
            return v / v2;
        }
        else if (this.value == "%")
        {
            return v % v2;
        }
        return v;
    }
}

//算术运算符(向量)
[System.Serializable]
public class ArithmeticOperator_Vector : EnumValue
{
    public ArithmeticOperator_Vector()
    {
        valueArray = new string[] { "+", "-" };
        value = "+";
    }
    /// <summary>
    /// Adds or subtracts component-wise. Example: (1,2) - (3,1) gives (-2,1).
    /// </summary>
    public Vector2 Get(Vector2 v, Vector2 v2)
    {
        if (this.value == "+")
        {
            return v + v2;
        }
        else if (this.value == "-")
        {
            return v - v2;
        }
        return v;
    }
}

//算术运算符(向量数)
[System.Serializable]
public class ArithmeticOperator_Vector2 : EnumValue
{
    public ArithmeticOperator_Vector2()
    {
        valueArray = new string[] {"*", "/" };
        value = "*";
    }
    /// <summary>
    /// Scales both components by the same number. Example: (4,2) / 2 gives (2,1).
    /// </summary>
    public Vector2 Get(Vector2 v, float v2)
    {
        if (this.value == "*")
        {
            return v * v2;
        }
        else if (this.value == "/")
        {
            return v / v2;
        }
        return v;
    }
}
