using System;
using System.IO;
using System.Linq;
using Xunit;

// The trigger tree's right-click menu (modify, copy, paste, delete, 关闭/开启) and the function editor's refusal of a
// Null parameter, from the program's start; the first two begin with the trigger "game start → add 10 Gold".
public class TriggerTreeTests
{
    /// <summary>
    /// The right-click target is the action's text exactly as the tree shows it, colour tags
    /// included, so it breaks if the action's display text changes.
    /// </summary>
    const string AddTen = "rclick <color=green>[游戏资源]</color> - 为<color=#0000FF> Gold </color>资源添加<color=#0000FF> 10 </color>数量";

    static string[] GoldTriggerThen(params string[] more)
    {
        // "quit" comes last so that each run's program exits after its commands.
        return TriggerEditorTests.OpenTriggers.Concat(TriggerEditorTests.WriteGoldTrigger).Concat(more).Append("quit").ToArray();
    }

    // The action copied and pasted twice (three), one deleted, one modified to 25, the game saved: played from the main
    // menu in a new program, the saved game adds 25 + 10 Gold.
    [Fact]
    public void CopyPasteDeleteModify_AreSaved_AndTheSavedGameAddsWhatTheActionsSay()
    {
        string data = HostProcess.NewDataFolder();
        // Copy and two pastes give three actions. The delete leaves two, and one of those is then
        // set to 25.
        HostProcess.Run(data, GoldTriggerThen(AddTen, "click 复制", AddTen, "click 粘贴", AddTen, "click 粘贴", AddTen, "click 删除",
            AddTen, "click 修改", "click 10", "type UI_TextInputBox/InputField 25", "click UI_TextInputBox/Confirm", "click UI_VarSetPanel(Clone)/Confirm",
            "click UI_FunctionEditor(Clone)/Yes", "click Top/Save", "type SaveGamePanel/Name test", "click 保存游戏", "step 20"));
        // A second program on the same data folder sees only what the first one saved.
        var (_, play) = HostProcess.Run(data, "click 开始游戏", "step 30", "click 我的游戏", "step 10", "click test", "click 确定",
            "click GameHall/GameInfo/StartGame", "step 60", "show", "quit");
        Assert.Contains("Resources/Gold/Text: 35\n", play);
    }

    // Two "add 10 Gold" actions, one turned off: test play runs only the other.
    [Fact]
    public void DisabledAction_IsSkippedInTestPlay()
    {
        // Copy and one paste give two actions; 10 rather than 20 means the turned-off one was
        // skipped.
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), GoldTriggerThen(AddTen, "click 复制", AddTen, "click 粘贴", AddTen, "click 关闭/开启",
            "click Top/Test", "step 60", "show"));
        Assert.Contains("Resources/Gold/Text: 10\n", output);
    }

    // 注释, picked by its category 系统, with its text still Null: 确定 is refused with the editor's message and the editor stays.
    [Fact]
    public void FunctionWithANullParameter_IsNotConfirmed()
    {
        UnityEngine.EngineLoop.Reset();
        HostProcess.StartInProcess(HostProcess.NewDataFolder());
        // Commands go through Host.Run in this process with no "quit", so Host.Show can still read
        // the open editor afterwards.
        foreach (string c in TriggerEditorTests.OpenTriggers.Concat(new[] { "rclick ObjectSelect/Content/UI_ButtonNode(Clone)/Button", "click 添加",
            "rclick 动作", "click 添加函数", "click UI_FunctionEditor(Clone)/Type", "click 系统", "click UI_FunctionEditor(Clone)/Function",
            "click [系统] - 注释", "click UI_FunctionEditor(Clone)/Yes" })) Host.Run(c);
        string shown = Host.Show();
        Assert.Contains("UI_Aikesi/Bubble/Text: 函数中不能带有Null的变量", shown);
        Assert.Contains("UI_FunctionEditor(Clone)/Value:  —————— <a href=0>Null</a> ——————", shown);
    }
}
