/*
 * Each test builds a game through PlayTests.MakeGame, adding triggers whose FunctionData trees
 * point at real methods found by reflection, then drives the host with scripted commands and
 * checks the printed scenes. Fd turns a method and its argument values into a FunctionData, and
 * Trigger puts such actions under a game-start event and a boolean condition. The output is split
 * on "scene: ", so index 0 is whatever comes before the first show and index 1 onward holds one
 * show each.
 */
using System;
using System.Reflection;
using Xunit;

// Visual scripting at game time: the triggers saved in the game file register when the game starts and run their
// event → condition → actions (with a wait) over the [FunctionInfo] members.
public class TriggerTests
{
    /// <summary>
    /// Argument slots are filled in order: a FunctionData becomes a nested call, a VarData a
    /// variable, a FunctionDataArray an action block, and any other value is converted by
    /// ObjectToValue. A null leaves the slot as Set left it.
    /// </summary>
    static FunctionData Fd(string type, MethodInfo mi, params object[] values)
    {
        FunctionData fd = new FunctionData { type = type };
        fd.Set(mi);
        for (int i = 0; i < values.Length; i++)
            if (values[i] is FunctionData f) fd.varDataArray[i].fd = f;
            else if (values[i] is VarData v) fd.varDataArray[i].var = v;
            else if (values[i] is FunctionDataArray a) fd.varDataArray[i].fda = a;
            else if (values[i] != null) fd.varDataArray[i].ObjectToValue(values[i]);
        return fd;
    }

    static TriggerData Trigger(string name, bool condition, params FunctionData[] actions)
    {
        TriggerData td = new TriggerData { name = name, eventData = new EventDataArray(), conditionData = new ConditionDataArray(), actionData = new ActionDataArray() };
        // Unlike the condition and the actions, the event is given by its type, declaring type and
        // name strings only, without Set on a MethodInfo.
        td.eventData.fdArray = new[] { new FunctionData { type = "E", declaringType = "Game", name = "E_GameStart" } };
        // The condition compares a constant, so passing false gives a trigger that is added to the
        // game but never reaches its actions.
        td.conditionData.fdArray = new[] { Fd("C", typeof(ConditionFunction).GetMethod("BooleanComparison"), condition) };
        td.actionData.fdArray = actions;
        return td;
    }

    [Fact]
    public void GameStart_Trigger_WhoseConditionHolds_ShowsText_AddsGold_Waits_ThenKills_AndAFailingOneDoesNothing()
    {
        string data = HostProcess.NewDataFolder();
        PlayTests.MakeGame(data, gd =>
        {
            gd.tda.AddData(Trigger("条件成立", true,
                Fd("A", typeof(UI_FloatingText).GetMethod("Create", new[] { typeof(UnityEngine.Vector2), typeof(string) }), "1.28,2.5", "条件成立了"),
                Fd("A", typeof(GameResourceManager).GetMethod("AddResource"), "Gold", 5f),
                Fd("A", typeof(ActionFunction).GetMethod("S_Wait"), 1f),
                Fd("A", typeof(UnitFunction).GetMethod("Unit_Kill"), Fd("R", typeof(Unit).GetMethod("GetPlayerUnit")))));
            gd.tda.AddData(Trigger("条件不成立", false,
                Fd("A", typeof(GameResourceManager).GetMethod("AddResource"), "Gold", 100f)));
        });
        // All but the last of ChooseGame's commands are sent, then 20 steps. The first show falls
        // inside the 1 s wait and the second 120 steps later, after Unit_Kill.
        var (code, output) = HostProcess.Run(data, PlayTests.Screens(PlayTests.ChooseGame.AsSpan(0, PlayTests.ChooseGame.Length - 1).ToArray(),
            new[] { "step 20", "show", "step 120", "show" }));
        Assert.Equal(0, code);
        string[] s = output.Split("scene: ");
        Assert.Contains("UI_FloatingText(Clone)/Text: 条件成立了", s[1]);
        // Gold is 5 here and still 5 in the second show, so the false-condition trigger's 100 was
        // never added.
        Assert.Contains("Resources/Gold/Text: 5", s[1]);
        Assert.Contains("Resources/Death/Text: 0", s[1]);// waiting 1 s
        Assert.Contains("Resources/Gold/Text: 5", s[2]);
        Assert.Contains("Resources/Death/Text: 1", s[2]);
        Assert.Contains("死亡了", s[2]);
    }

    // A global variable set by one trigger's action is read by another's condition and action, and by the loop
    // variable of the 系统 For action.
    [Fact]
    public void Variables_SetByAnAction_AreReadByConditionsAndActions()
    {
        string data = HostProcess.NewDataFolder();
        MethodInfo get = typeof(ReturnFunctionManager).GetMethod("GetVariableValue"), add = typeof(GameResourceManager).GetMethod("AddResource");
        MethodInfo real = typeof(ReturnFunctionManager).GetMethod("RealComparison");
        PlayTests.MakeGame(data, gd =>
        {
            // SetVariable stores the real (实数) value 5 under 奖励, which the other two triggers read
            // back through GetVariableValue.
            gd.tda.AddData(Trigger("设置", true, Fd("A", typeof(FunctionRoot_Action).GetMethod("SetVariable"), "实数", "奖励",
                new VarData { type = typeof(float).ToString(), value = "5" })));
            // The For loop's variable i is read with the same GetVariableValue call as the global
            // 奖励.
            TriggerData read = Trigger("读取", true, Fd("A", add, "Gold", Fd("R", get, "奖励")),
                Fd("A", typeof(ActionFunction).GetMethod("For"), "i", 0, 3, new ActionDataArray { fdArray = new[] { Fd("A", add, "Gold", Fd("R", get, "i")) } }));
            // 奖励 == 5 holds once 设置 has run, while 不读取's 奖励 > 5 fails, so its 100 Gold must not
            // show. The expected 8 needs 设置 to run before 读取, and they are added in that order.
            read.conditionData.fdArray = new[] { Fd("C", real, Fd("R", get, "奖励"), "==", 5f) };
            gd.tda.AddData(read);
            TriggerData not = Trigger("不读取", true, Fd("A", add, "Gold", 100f));
            not.conditionData.fdArray = new[] { Fd("C", real, Fd("R", get, "奖励"), ">", 5f) };
            gd.tda.AddData(not);
        });
        var (_, output) = HostProcess.Run(data, PlayTests.Screens(PlayTests.ChooseGame, new[] { "show" }));
        Assert.Contains("Resources/Gold/Text: 8\n", output);// 5, then 0 + 1 + 2 by the loop
    }

    // The actions 创建对话框 (its name and text, 下一步 closes it) and, a second later, 游戏胜利 (the win view with the
    // time, gold, deaths and one frame per star; 返回 goes back to the main menu).
    [Fact]
    public void DialogBoxAction_ShowsItsText_ThenWinAction_ShowsTheWinView()
    {
        string data = HostProcess.NewDataFolder();
        // The null first argument leaves CreateDialogBox's first slot unset, and the name and the
        // text fill the next two.
        PlayTests.MakeGame(data, gd => gd.tda.AddData(Trigger("对话", true,
            Fd("A", typeof(GameFunction).GetMethod("CreateDialogBox"), null, "老人", "欢迎来到这里"),
            Fd("A", typeof(ActionFunction).GetMethod("S_Wait"), 1f),
            Fd("A", typeof(GameFunction).GetMethod("Win")))));
        // The shows come during the dialog, 2 steps after 下一步, 60 steps later once Win has run,
        // and 30 steps after 返回.
        var (_, output) = HostProcess.Run(data, PlayTests.Screens(PlayTests.ChooseGame.AsSpan(0, PlayTests.ChooseGame.Length - 1).ToArray(),
            new[] { "step 20", "show", "click UI_DialogBox(Clone)/Next", "step 2", "show", "step 60", "show", "click UI_Win(Clone)/ReturnButton", "step 30", "show" }));
        string[] s = output.Split("scene: ");
        Assert.Contains("UI_DialogBox(Clone)/Name: 老人", s[1]);
        Assert.Contains("UI_DialogBox(Clone)/Content: 欢迎来到这里", s[1]);
        Assert.DoesNotContain("UI_DialogBox", s[2]);
        Assert.DoesNotContain("UI_Win", s[2]);
        Assert.Contains("UI_Win(Clone)/Label: 胜利！", s[3]);
        // A time of 1.0 matches the 1 s wait that comes before Win.
        Assert.Contains("UI_Win(Clone)/Time: 1.0", s[3]);
        Assert.Contains("UI_Win(Clone)/StarGrid/UI_StarInfoFrame(Clone)/Condition: 时间 ≤", s[3]);
        Assert.StartsWith("MainMenu", s[4]);
    }
}
