/*
 * Runs game logic as static action functions, each tagged with FunctionInfo metadata (a name, a
 * text template whose · marks fill in parameters, an explanation) and some with
 * VarDataDefaultValue defaults per parameter index. Branch and loop actions evaluate
 * ConditionDataArray blocks and run ActionDataArray blocks. Loop and assignment actions read and
 * write the shared EventManager.varDataDic. FunctionVar holds static context that an action sets
 * before running a nested block, which reads it back. GameFunction inherits these actions and adds
 * ones that open UI.
 */
using ICSharpCode.SharpZipLib.Core;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using static UnityEngine.GraphicsBuffer;
public class FunctionRoot_Action
{
    #region 空函数,注释
    [FunctionInfo(Name = "空函数", Explain = "不会执行任何操作")]
    public static void None()
    {

    }
    [FunctionInfo(Name = "注释", Text = "——————·——————", Explain = "你可以输入一段文本用于注释,不会执行任何操作")]
    public static void Comment(string value)
    {
        
    }
    #endregion

    #region 条件判断
    [FunctionInfo(Name = "如果条件成立则运行Then否则运行Else", Text = "如果条件成立则运行Then否则运行Else")]
    public static void If_Then_Else(ConditionDataArray c, ActionDataArray t,ActionDataArray e)
    {
        // Exactly one of the two blocks runs, chosen by a single evaluation of the condition
        // block.
        if (c.CheckingCondition())
        {
            t.Run();
        }
        else
        {
            e.Run();
        }
    }
    #endregion

    #region 循环

    [FunctionInfo(Name = "循环整数做动作", Text = "For循环(使用变量·从下标·开始到下标·)")]

    [VarDataDefaultValue(Index = 0, Value = "i")]
    [VarDataDefaultValue(Index = 1, Value = 0)]
    [VarDataDefaultValue(Index = 2, Value = 10)]
    public static void For_A(string varName,int startIndex,int endIndex, ActionDataArray a)
    {
        // The loops below cast the variable to int on every pass, so an existing non-int value is
        // replaced by 0 and a missing one is created first.
        if (EventManager.varDataDic.ContainsKey(varName))
        {
            if (EventManager.varDataDic[varName] is not int)
            {
                EventManager.varDataDic[varName] = 0;
            }
        }
        else
        {
            EventManager.varDataDic.Add(varName, 0);
        }

        // The end bound is exclusive in both directions. Example: start 0, end 3 runs with 0, 1,
        // 2; start 3, end 0 runs with 3, 2, 1. Equal bounds take the else branch and run nothing.
        if (startIndex < endIndex)
        {
            EventManager.varDataDic[varName] = startIndex;
            // The condition rereads the dictionary on each pass, so an action that writes the same
            // variable changes how many passes remain.
            while ((int)EventManager.varDataDic[varName] <endIndex)
            {
                a.Run();
                EventManager.varDataDic[varName] = ((int)EventManager.varDataDic[varName])+1;
            }
        }
        else
        {
            EventManager.varDataDic[varName] = startIndex;
            while ((int)EventManager.varDataDic[varName] > endIndex)
            {
                a.Run();
                EventManager.varDataDic[varName] =((int)EventManager.varDataDic[varName]) - 1;
            }
        }
    }

    [FunctionInfo(Name = "While循环", Text = "While循环(运行动作直到条件不成立)", Explain = "不建议初学者使用该函数，否则很容易造成死循环！")]
    public static void While(ConditionDataArray cda, ActionDataArray ada)
    {
        // Guard counter: it is raised before the body runs and checked against 100, so the body
        // runs at most 99 times even if the condition never turns false.
        int w = 0;
        while (cda.CheckingCondition())
        {
            w++;
            if(w >=100)
            {
                break;
            }
            ada.Run();
        }
    }
    
    #endregion

    #region 变量赋值

    [FunctionInfo(Name = "设置全局变量",Text ="设置一个全局变量，类型为·，名字为·，值为·",Explain ="如果有同名变量，则会覆盖掉前面的。你可以在所有函数中使用")]
    public static void SetVariable(VariableType type,VariableName name,VarData value)
    {
        // An existing entry of the same name is overwritten whatever it held. The type parameter
        // is not read here; only value.Get(false) is stored.
        if (!EventManager.varDataDic.ContainsKey(name.value))
        {
            EventManager.varDataDic.Add(name.value, value.Get(false));
        }
        else
        {
            EventManager.varDataDic[name.value] = value.Get(false);
        }
    }

    #endregion

    #region 内部计时器

    [FunctionInfo(Name = "内部计时器",Text = "开启一个计时器，每隔·秒运行一次动作。总共运行·次",Explain = "如果运行次数小于0则代表无限")]

    [VarDataDefaultValue(Index = 0, Value = 0.03f)]
    [VarDataDefaultValue(Index = 1, Value = -1)]
    public static void InteriorTimer(float time, int runNumber,ActionDataArray a)
    {
        // A zero count returns without creating a timer. A positive count sets a fixed number of
        // runs, and a negative count makes the timer loop.
        if (runNumber == 0)
        {
            return;
        }
        var t = Timer.Create(null, time);
        if (runNumber >0)
        {
            t.runNumber = runNumber;
        }
        else
        {
            t.isLoop = true;
        }
        t.runFunctionDataArray = a;
    }

    #endregion

    #region 单位组选取

    [FunctionInfo(Name = "选取单位组内单位做动作", Text = "选取·运行动作")]
    public static void SelectUnitGroupRunAction(Unit[] unitGroup,ActionDataArray action)
    {
        if(unitGroup != null)
        {
            for (int i = 0; i < unitGroup.Length; i++)
            {
                // Each unit is published as the selected unit before the action runs, so the
                // action can read it. After the loop, the field still holds the last unit. A null
                // group does nothing.
                FunctionVar.selectUnit = unitGroup[i];
                action.Run();
            }
        }
    }
    #endregion
}


public class FunctionRoot_Return
{

}
public class FunctionRoot_Event
{

}
public class FunctionRoot
{
}
public class FunctionVar
{
    /// <summary>
    /// 正在运行的函数内的选取单位
    /// </summary>
    public static Unit selectUnit;

    public static KeyCode lastKey;

    public static Player triggerPlayer;
}
public class GameFunction : FunctionRoot_Action
{
    #region 游戏
    [FunctionInfo(Name = "游戏胜利", Explain = "让游戏直接胜利")]
    public static void Win()
    {
        UI_Win.Create();
    }

    [FunctionInfo(Name = "创建对话框", Explain = "让游戏直接胜利", Text = "创建一个对话框，图片为·，名字为·，内容为·")]
    public static void CreateDialogBox(Sprite sprite,string name ,string content )
    {
        // The arguments are passed as content then name, the reverse of this method's parameter
        // order.
        UI_DialogBox.Create(sprite, content, name);
    }
    #endregion
}
