using Xunit;

// The program's start: the host opens the main menu, loads other scenes on request and quits cleanly.
public class StartTests
{
    [Fact]
    public void NewUser_SeesTheMainMenu_OpensTheEditor_AndQuits()
    {
        var (code, output) = HostProcess.Run(HostProcess.NewDataFolder(), "show", "click 游戏编辑器", "step 30", "show", "quit");
        Assert.Equal(0, code);
        string[] screens = output.Split("scene: ");
        // screens[1] is the main menu; screens[2] is the scene after the editor was opened and 30
        // steps ran.
        Assert.Contains("MainMenu", screens[1]);
        Assert.Contains("当前版本：", screens[1]);
        Assert.Contains("游戏编辑器", screens[1]);
        Assert.StartsWith("GameEditor_", screens[2]);
    }
}
