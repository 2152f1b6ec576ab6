using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The editor (issue 9), driven from the program's start: main menu → 游戏编辑器 → place, save, load, test play.
public class EditorTests
{
    // A data folder without '-': a game saved under a path with '-' counts as someone else's (GameInfoData.CanEdit).
    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "editortest" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Opens the editor, paints a row of four bricks (one grid = 0.64 units = 46 px) and places a slime above them.
    static readonly string[] PlaceRowAndMonster =
    {
        "click 游戏编辑器", "step 30", "click 取消",
        "click 砖块", "pointer 594 216", "key down Mouse0", "pointer 640 216", "pointer 686 216", "pointer 732 216", "key up Mouse0",
        "click 史莱姆", "pointer 640 288", "key down Mouse0", "key up Mouse0",
        "click 取消选择",
    };

    static readonly string[] SaveAsTest = { "click Top/Save", "type SaveGamePanel/Name test", "click 保存游戏", "step 20" };

    static int Count(string output, string what) => Regex.Matches(output, Regex.Escape(what)).Count;

    [Fact]
    public void NewGame_OpensWithFirstLevelAndItsOrigin()
    {
        var (_, output) = HostProcess.Run(NewFolder(), "click 游戏编辑器", "step 30", "show", "quit");
        Assert.Contains("scene: GameEditor_", output);
        Assert.Contains("Button/Text: Level - 1", output);
        Assert.Contains("[sprite]: Origin at 0, 0", output);
        Assert.Contains("PlaceObject/Grid/UI_PlaceUnitSelectFrame(Clone)/Text: 史莱姆", output);
    }

    [Fact]
    public void PlaceAndSave_WritesOneScrambledFilePerGameDataField()
    {
        string data = NewFolder();
        var (_, output) = HostProcess.Run(data, PlaceRowAndMonster.Concat(SaveAsTest).Concat(new[] { "show", "quit" }).ToArray());
        string shown = output.Substring(output.LastIndexOf("scene:"));
        Assert.Equal(4, Count(shown, "[sprite]: Brick at"));
        Assert.Contains("[sprite]: Brick at 1.28, -1.92", shown);
        Assert.Contains("[sprite]: Slime at", shown);
        Assert.Contains("保存游戏结束！", shown);

        string game = Directory.GetDirectories(Path.Combine(data, "GameFile", "我的游戏"), "AG_*").Single();
        string[] files = Directory.GetFiles(game).Select(Path.GetFileName).ToArray();
        foreach (string ext in new[] { ".gid", ".egid", ".idd", ".od", ".gatd", ".aada", ".uda", ".ada", ".lda", ".spda", ".sda", ".ida", ".gbda", ".tda", ".auda" })
            Assert.Contains(files, f => f.EndsWith(ext));
        Assert.StartsWith("}", File.ReadAllText(files.Select(f => Path.Combine(game, f)).First(f => f.EndsWith(".lda"))));
        Assert.NotEmpty(Directory.GetDirectories(Path.Combine(data, "GameFileBackups")));
    }

    [Fact]
    public void LoadBack_AfterNewGame_BringsThePlacedUnitsBack()
    {
        var (_, output) = HostProcess.Run(NewFolder(), PlaceRowAndMonster.Concat(SaveAsTest).Concat(new[]
        {
            "click Top/Create", "step 10", "show",
            "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20", "show", "quit",
        }).ToArray());
        string[] screens = output.Split("scene: ");
        Assert.Equal(0, Count(screens[^2], "[sprite]: Brick at"));
        string loaded = screens[^1];
        Assert.Equal(4, Count(loaded, "[sprite]: Brick at"));
        Assert.Contains("[sprite]: Slime at 0, -1.36", loaded);
    }

    [Fact]
    public void TestPlay_StartsTheGameSceneWithThePlacedUnits()
    {
        var (_, output) = HostProcess.Run(NewFolder(), PlaceRowAndMonster.Concat(new[] { "click Top/Test", "step 60", "show", "quit" }).ToArray());
        string shown = output.Substring(output.LastIndexOf("scene:"));
        Assert.StartsWith("scene: Game\n", shown);
        Assert.Equal(4, Count(shown, "/Brick/Sprite [sprite]: Brick at"));
        Assert.Contains("/Slime/Sprite [sprite]: Slime at", shown);
        Assert.Contains("/Player/Sprite [sprite]:", shown);
    }
}
