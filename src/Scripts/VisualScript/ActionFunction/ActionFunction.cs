/*
 * Static actions exposed to the visual script editor, each described by FunctionInfo and
 * VarDataDefaultValue attributes. The shown bodies run nested ActionDataArray lists with a null
 * argument, test a ConditionDataArray, and share loop variables through VarManager.varDataDic.
 */
using UnityEngine;
using Newtonsoft.Json;

[FunctionClassInfo(Name = "系统",Index = 0)]
public class ActionFunction
{
    [FunctionInfo(Name = "空函数", Explain = "不会执行任何操作")]
    public static void None() { 
    
    }

    [FunctionInfo(Name = "注释",Text = "——————·——————", Explain = "你可以输入一段文本用于注释,不会执行任何操作")]
    public static void Comment(string value) {

    }

    [FunctionInfo(Name = "等待", Text = "等待·秒")]
    public static void S_Wait(float t = 2) { }

    [FunctionInfo(Name = "终止运行",Text = "终止剩余函数的运行")]
    public static void S_Break() { }

    [FunctionInfo(Name = "如果条件成立则运行Then否则运行Else", Text = "如果条件成立则运行Then否则运行Else")]
    [VarDataDefaultValue(Index = 1,Text = "Then 动作")]
    [VarDataDefaultValue(Index = 2, Text = "Else 动作")]
    public static void If_Then_Else(ConditionDataArray c,ActionDataArray t,ActionDataArray e) {
        // The condition is checked once, and exactly one of the two branches runs.
        if (c.CheckingCondition())
        {
            t.Run(null);
        }
        else {
            e.Run(null);
        }
    }

    [FunctionInfo(Name = "循环整数做动作",Text = "For循环(使用变量·从下标·开始到下标·)")]
    [VarDataDefaultValue(Index = 0,Value = "i")]
    [VarDataDefaultValue(Index = 1, Value = 0)]
    [VarDataDefaultValue(Index = 2, Value = 10)]
    public static void For(string varName, int startIndex, int endIndex, ActionDataArray a) {
        // Makes sure the loop variable exists and holds an int, because the loop reads it back
        // with an int cast.
        if (VarManager.varDataDic.ContainsKey(varName))
        {
            if (!(VarManager.varDataDic[varName] is int))
            {
                VarManager.varDataDic[varName] = 0;
            }
        }
        else { 
            VarManager.varDataDic.Add(varName,0);
        }

        // Counts up with the end excluded: 0 to 3 runs with 0, 1 and 2. Otherwise it counts down:
        // 3 to 0 runs with 3, 2 and 1, and equal bounds run nothing. The variable is left holding
        // endIndex, and it is reread on every pass, so an action that changes it changes the loop.
        if (startIndex < endIndex)
        {
            VarManager.varDataDic[varName] = startIndex;
            while ((int)VarManager.varDataDic[varName] < endIndex)
            {
                a.Run(null);
                VarManager.varDataDic[varName] = (int)VarManager.varDataDic[varName] + 1;
            }
        }
        else {
            VarManager.varDataDic[varName] = startIndex;
            while ((int)VarManager.varDataDic[varName] > endIndex)
            {
                a.Run(null);
                VarManager.varDataDic[varName] = (int)VarManager.varDataDic[varName] - 1;
            }
        }
    }

    [FunctionInfo(Name = "内部计时器",Text = "开启一个计时器，每隔·秒运行一次动作。总共运行·次",Explain = "如果运行次数小于0则代表无限")]
    [VarDataDefaultValue(Index = 0, Value = 2)]
    [VarDataDefaultValue(Index = 1, Value = 1)]
    public static void InteriorTimer(float time, int runNumber, ActionDataArray a) {
        // A count of zero creates no timer, a positive count limits the runs, and a negative count
        // makes the timer loop.
        if (runNumber == 0)
        {
            return;
        }
        Timer t = Timer.TCreate(time, false);
        if (runNumber > 0)
        {
            t.runNumber = runNumber;
        }
        else
        {
            t.isLoop = true;
        }
        t.runFunctionDataArray = a;
    }
}
