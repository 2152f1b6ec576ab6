/*
 * Static functions that return values: variables, units from the current event context, number
 * conversions, arithmetic, random values, comparisons and positions. Operator parameters carry a
 * string value that picks the branch. An operator string that is not matched falls back to the
 * first operand for arithmetic and to false for comparisons. Several functions read static fields
 * of EventManager, FunctionVar and PlayerManager, so their results depend on what was last stored
 * there.
 */
using UnityEngine;


public class ReturnFunctionManager
{

    /// <summary>
    /// Returned unchanged by GetLastCreatedUnit; nothing in this class assigns it.
    /// </summary>
    public static Unit lastCreatedUnit;
    [FunctionInfo(Name = "测试")]
    public static float asd = 1234f;

    //默认值
    [FunctionInfo(Name = "默认值")]
    public static object GetNullValue()
    {
        return null;
    }

    [FunctionInfo(Name = "从变量中获取", Text = "变量:·")]
    public static object GetVariableValue(string name)
    {
        // A missing name returns null, which cannot be told apart from a variable that holds null.
        if (EventManager.varDataDic.ContainsKey(name))
            return EventManager.varDataDic[name];
        return null;
    }

    [FunctionInfo(Name = "最后创建的单位", Explain = "当你创建完一个单位后，可以用这个函数获取")]
    public static Unit GetLastCreatedUnit()
    {
        return lastCreatedUnit;
    }

    [FunctionInfo(Name = "选取单位", Explain = "对应函数[选取单位组内单位做动作],代表选取的单位")]
    public static Unit GetSelectUnit()
    {
        // Returns the static field as it stands when called, so it reflects whichever selection
        // last set it.
        return FunctionVar.selectUnit;
    }

    [FunctionInfo(Name = "触发单位", Explain = "响应事件的触发单位，如事件为[任意单位死亡],则触发单位 = 死亡的单位,事件为[任意单位移动结束],触发单位 = 移动结束的单位")]
    public static Unit GetTriggerUnit()
    {
        return EventManager.triggerUnit;
    }
    [FunctionInfo(Name = "玩家控制的单位", Explain = "注意：这个函数只适用于单人游戏。返回值为第一个玩家所控制的单位")]
    public static Unit GetPlayerControlUnit()
    {
        // Takes unit 0 of the first player's unit controller only.
        return PlayerManager.GetInstance().list[0].uc.GetUnit(0);
    }

    [FunctionInfo(Name = "转换整数到实数", Text = "转换·到实数")]
    public static float ConvertIntegerToReal(int integer)
    {
        return integer;
    }

    /// <summary>
    /// 通过计算符计算值
    /// </summary>
    /// <param name="value">数值1</param>
    /// <param name="ao">计算符</param>
    /// <param name="value2">数值2</param>
    [FunctionInfo(Name = "算数运算", Text = "计算···", Explain = "%为取余符号(详细信息请看百度)")]
    public static float ArithmeticOperation_Real(float value, ArithmeticOperator ao, float value2)
    {
        // Float division by zero gives infinity or NaN rather than throwing, and % keeps the sign
        // of value, e.g. -7 % 3 is -1.
        if (ao.value == "+")
            return value + value2;
        else if (ao.value == "-")
            return value - value2;
        else if (ao.value == "*")
            return value * value2;
        else if (ao.value == "/")
            return value / value2;
        else if (ao.value == "%")
            return value % value2;
        // Reached for any operator string not listed above.
        return value;
    }

    [FunctionInfo(Name = "随机实数", Text = "随机一个实数，范围在· - ·之间", Explain = "随机一个实数,范围在最小值到最大值之间")]
    public static float RandomReal(float min, float max)
    {
        // Unity's float Range can return max itself as well as min.
        return Random.Range(min, max);
    }
    [FunctionInfo(Name = "循环整数A", Explain = "对应循环函数")]
    public static int GetIntegerA()
    {
        return EventManager.integerA;
    }



    /// <summary>
    /// 通过计算符计算值
    /// </summary>
    /// <param name="value">数值1</param>
    /// <param name="ao">计算符</param>
    /// <param name="value2">数值2</param>
    [FunctionInfo(Name = "算数运算", Text = "计算···", Explain = "%为取余符号(详细信息请看百度)")]
    public static int ArithmeticOperation_Integer(int value, ArithmeticOperator ao, int value2)
    {
        // Integer "/" truncates toward zero, e.g. 7 / 2 is 3 and -7 / 2 is -3, and a value2 of 0
        // throws DivideByZeroException for "/" and "%".
        if (ao.value == "+")
            return value + value2;
        else if (ao.value == "-")
            return value - value2;
        else if (ao.value == "*")
            return value * value2;
        else if (ao.value == "/")
            return value / value2;
        else if (ao.value == "%")
            return value % value2;
        return value;
    }

    [FunctionInfo(Name = "转换实数到整数", Text = "转换·到整数")]
    public static int ConvertRealToInteger(float real)
    {
        // The cast truncates toward zero, e.g. 2.9 gives 2 and -2.9 gives -2.
        return (int)real;
    }


    /// <summary>
    /// 随机一个整数
    /// </summary>
    /// <param name="min">最小值</param>
    /// <param name="max">最大值</param>
    [FunctionInfo(Name = "随机整数", Text = "随机一个整数，范围在· - ·之间", Explain = "随机一个整数,范围在最小值到最大值之间")]
    public static int RandomInteger(int min, int max)
    {
        // Unity's int Range excludes its upper bound, so 1 is added to include max, e.g. (1,6)
        // calls Range(1,7) and yields 1 to 6.
        return UnityEngine.Random.Range(min, max + 1);
    }

    [FunctionInfo(Name = "最后按下的按键", Explain = "对应事件[玩家按下按键]")]
    public static KeyCode GetKey()
    {
        return FunctionVar.lastKey;
    }
    [FunctionInfo(Name = "获取单位名字")]
    public static string GetUnitName(Unit unit)
    {
        if (unit)
            return unit.UD.name;
        // A null or destroyed unit gives an empty string.
        return string.Empty;
    }

    [FunctionInfo(Name = "转换整数到字符串", Text = "转换·到字符串")]
    public static string ConvertIntegerToString(int number)
    {
        return number.ToString();
    }

    [FunctionInfo(Name = "转换实数到字符串", Text = "转换·到字符串")]
    public static string ConvertRealToString(float number)
    {
        // Uses the current culture, so the decimal separator can differ between machines.
        return number.ToString();
    }

    [FunctionInfo(Name = "概率成立", Text = "如果概率·成立", Explain = "随机0-100的实数，如果随机值比你设置的值小则为真，否则为假")]
    public static bool Probability(float value)
    {
        // r is drawn from 0 to 100, so a value of 30 is true about 30% of the time, 0 almost never
        // and 100 or more always.
        float r = Random.Range(0f, 100f);
        Debug.Log(r + "_______" + value);
        if (r <= value)
        {
            return true;
        }
        return false;
    }
    [FunctionInfo(Name = "所有条件成立", Text = "所有条件成立·", Explain = "如果所有条件成立则返回true，否则返回false")]
    public static bool CompleteAllConditions(ConditionDataArray cda)
    {
        // Stops at the first false condition and skips the rest; an empty array returns true.
        for (int i = 0; i < cda.fdArray.Length; i++)
        {
            // Each condition runs with a null argument and its result is cast to bool.
            bool b = (bool)cda.fdArray[i].Run(null);
            if (!b)
                return false;
        }
        return true;
    }


    [FunctionInfo(Name = "按键比较", Text = "如果···")]
    public static bool KeyComparison(KeyCode value, ComparisonOperator2 co2, KeyCode targetValue)
    {
        // Only "==" and "!=" are handled; any other operator string returns false.
        if ((value == targetValue && co2.value == "==") || (value != targetValue && co2.value == "!="))
        {
            return true;
        }
        return false;
    }

    [FunctionInfo(Name = "布尔比较", Text = " 如果···")]
    public static bool BooleanComparison(bool value, ComparisonOperator2 co2, bool targetValue)
    {
        if ((value == targetValue && co2.value == "==") || (value != targetValue && co2.value == "!="))
        {
            return true;
        }
        return false;
    }
    [FunctionInfo(Name = "单位死亡?", Text = " ·是死亡的")]
    public static bool UnitIsDeath(Unit unit)
    {
        // Unity's == also treats a destroyed unit as null, so it counts as dead too.
        if (unit == null)
            return true;
        if (unit.GetState(UnitStateType.Death) != null)
            return true;
        return false;
    }

    [FunctionInfo(Name = "单位比较", Text = " 如果···")]
    public static bool UnitComparison(Unit unit, ComparisonOperator2 co2, Unit targetUnit)
    {
        // Uses Unity's equality, so a destroyed unit compares equal to null.
        if ((unit == targetUnit && co2.value == "==") || (unit != targetUnit && co2.value == "!="))
        {
            return true;
        }
        return false;
    }


    [FunctionInfo(Name = "整数比较", Text = "如果···")]
    public static bool IntegerComparison(int number, ComparisonOperator comparisonOperator, int targetNumber)
    {
        // Each branch applies one operator; an unknown operator string returns false.
        if (comparisonOperator.value == ">")
        {
            return number > targetNumber;
        }
        else if (comparisonOperator.value == ">=")
        {
            return number >= targetNumber;
        }
        else if (comparisonOperator.value == "<")
        {
            return number < targetNumber;
        }
        else if (comparisonOperator.value == "<=")
        {
            return number <= targetNumber;
        }
        else if (comparisonOperator.value == "==")
        {
            return number == targetNumber;
        }
        else if (comparisonOperator.value == "!=")
        {
            return !(number == targetNumber);
        }
        return false;
    }

    [FunctionInfo(Name = "实数比较", Text = " 如果···")]
    public static bool RealComparison(float number, ComparisonOperator comparisonOperator, float targetNumber)
    {
        // Float equality is exact, so 0.1f+0.2f may not equal 0.3f. With NaN every operator is
        // false except "!=", which is true.
        if (comparisonOperator.value == ">")
        {
            return number > targetNumber;
        }
        else if (comparisonOperator.value == ">=")
        {
            return number >= targetNumber;
        }
        else if (comparisonOperator.value == "<")
        {
            return number < targetNumber;
        }
        else if (comparisonOperator.value == "<=")
        {
            return number <= targetNumber;
        }
        else if (comparisonOperator.value == "==")
        {
            return number == targetNumber;
        }
        else if (comparisonOperator.value == "!=")
        {
            return !(number == targetNumber);
        }
        return false;
    }

    [FunctionInfo(Name = "字符串比较", Text = " 如果···")]
    public static bool StringComparison(string value, ComparisonOperator comparisonOperator2, string targetValue)
    {
        // Uses ordinal value equality; operators other than "==" and "!=" return false.
        if ((value == targetValue && comparisonOperator2.value == "==") || (value != targetValue && comparisonOperator2.value == "!="))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 用来获取触碰位置。手机不起作用
    /// </summary>
    [FunctionInfo(Name = "获取鼠标坐标", Explain = "对手机无效,返回(0,0)")]
    public static Vector2 GetTouchPos()
    {
        // The z of the world point is dropped when it converts to Vector2.
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    [FunctionInfo(Name = "获取单位坐标(二维)")]
    public static Vector2 GetUnitPos(Unit unit)
    {
        if (unit != null)
            return unit.Pos2D;
        // A null or destroyed unit gives (0,0), the same as a unit standing at the origin.
        return Vector2.zero;
    }
    [FunctionInfo(Name = "向量偏移", Text = "·向·角度偏移·距离")]
    public static Vector2 VectorOffset(Vector2 v, float angle, float dis)
    {
        // Vector2 is a struct, so the caller's vector is not changed.
        v += Tool.AngleToVector(angle) * dis;
        return v;
    }

    [FunctionInfo(Name = "获取单位坐标(三维)")]
    public static Vector3 GetUnitPos_V3(Unit unit)
    {
        if (unit != null)
            return unit.transform.position;
        // A null or destroyed unit gives (0,0,0).
        return Vector3.zero;
    }

    public enum Test
    {
        yes, no,
    }
}
