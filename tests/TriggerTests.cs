using System;
using System.Reflection;
using Xunit;

// Visual scripting at game time: the triggers saved in the game file register when the game starts and run their
// event → condition → actions (with a wait) over the [FunctionInfo] members.
public class TriggerTests
{
    static FunctionData Fd(string type, MethodInfo mi, params object[] values)
    {
        FunctionData fd = new FunctionData { type = type };
        fd.Set(mi);
        for (int i = 0; i < values.Length; i++)
            if (values[i] is FunctionData f) fd.varDataArray[i].fd = f;
            else if (values[i] != null) fd.varDataArray[i].ObjectToValue(values[i]);
        return fd;
    }

    static TriggerData Trigger(string name, bool condition, params FunctionData[] actions)
    {
        TriggerData td = new TriggerData { name = name, eventData = new EventDataArray(), conditionData = new ConditionDataArray(), actionData = new ActionDataArray() };
        td.eventData.fdArray = new[] { new FunctionData { type = "E", declaringType = "Game", name = "E_GameStart" } };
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
                Fd("A", typeof(UI_InfoBox).GetMethod("Create"), "触发器", "条件成立了"),
                Fd("A", typeof(GameResourceManager).GetMethod("AddResource"), "Gold", 5f),
                Fd("A", typeof(ActionFunction).GetMethod("S_Wait"), 1f),
                Fd("A", typeof(UnitFunction).GetMethod("Unit_Kill"), Fd("R", typeof(Unit).GetMethod("GetPlayerUnit")))));
            gd.tda.AddData(Trigger("条件不成立", false,
                Fd("A", typeof(GameResourceManager).GetMethod("AddResource"), "Gold", 100f)));
        });
        var (code, output) = HostProcess.Run(data, PlayTests.Screens(PlayTests.ChooseGame.AsSpan(0, PlayTests.ChooseGame.Length - 1).ToArray(),
            new[] { "step 20", "show", "step 60", "click 确定", "step 120", "show" }));
        Assert.Equal(0, code);
        string[] s = output.Split("scene: ");
        Assert.Contains("UI_InfoBox(Clone)/SR/Content: 条件成立了", s[1]);
        Assert.Contains("Resources/Gold/Text: 5", s[1]);
        Assert.Contains("Resources/Death/Text: 0", s[1]);// the info box pauses the game; closed, the wait runs on
        Assert.Contains("Resources/Gold/Text: 5", s[2]);
        Assert.Contains("Resources/Death/Text: 1", s[2]);
        Assert.Contains("死亡了", s[2]);
    }
}
