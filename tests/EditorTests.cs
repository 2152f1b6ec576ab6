/*
 * xUnit tests drive the whole program by text commands: click or rclick by name or path, type into
 * a field, pointer at pixel coordinates, key down and up, step frames, show a screen dump and
 * quit. Most run through HostProcess.Run or RunPhone, which return the printed output; InProcess
 * instead starts the program in this process, so static state such as MusicManager, LevelManager
 * and Camera.main can be asserted directly afterwards. Each show prints a screen that begins with
 * "scene: ", so the tests split the output on that marker and index the screens from the end, [^1]
 * being the last show. Shared command arrays place a standard level and save it under the name
 * test, which later commands load back by clicking test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The editor, driven from the program's start: main menu → 游戏编辑器 → place, save, load, test play.
public class EditorTests
{
    // Opens the editor, paints a row of four bricks (one grid = 0.64 units = 46 px) and places a slime above them.
    static readonly string[] PlaceRowAndMonster =
    {
        "click 游戏编辑器", "step 30", "click 取消",
        "click 砖块", "pointer 594 216", "key down Mouse0", "pointer 640 216", "pointer 686 216", "pointer 732 216", "key up Mouse0",
        "click 史莱姆", "pointer 640 288", "key down Mouse0", "key up Mouse0",
        "click 取消选择",
    };

    /// <summary>
    /// Saves under the name test; the load steps in the other tests pick the game by that name, and
    /// the 20 steps let the save finish.
    /// </summary>
    static readonly string[] SaveAsTest = { "click Top/Save", "type SaveGamePanel/Name test", "click 保存游戏", "step 20" };

    // The program started in this process (its start-up connection stopped, so no failure box pauses play), then the
    // commands; what they printed.
    static string InProcess(string data, params string[] commands)
    {
        // Runs from a reset engine loop, so a second InProcess call in one test starts the program
        // afresh.
        UnityEngine.EngineLoop.Reset();
        HostProcess.StartInProcess(data);
        // Select runs each command through Host.Run, and Concat enumerates them in array order,
        // joining what each one printed.
        return string.Concat(commands.Select(Host.Run));
    }

    /// <summary>
    /// Regex.Escape makes the brackets and dots in texts such as "[sprite]: Brick at" match
    /// literally; overlapping matches are not counted.
    /// </summary>
    static int Count(string output, string what) => Regex.Matches(output, Regex.Escape(what)).Count;

    [Fact]
    public void NewGame_OpensWithFirstLevelAndItsOrigin()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), "click 游戏编辑器", "step 30", "show", "quit");
        Assert.Contains("scene: GameEditor_", output);
        Assert.Contains("Button/Text: Level - 1", output);
        Assert.Contains("[sprite]: Origin at 0, 0", output);
        Assert.Contains("PlaceObject/Grid/UI_PlaceUnitSelectFrame(Clone)/Text: 史莱姆", output);
        Assert.DoesNotContain("PhoneControl", output);// the phone's touch control removes itself on the desktop player
    }

    // The phone player: the tutorial's address is opened; a touch places a brick; 取消选择, a touch selects it, 移动 and a
    // touch move it; the camera follows a drag in 移动 mode and zooms with one in 缩放 mode.
    [Fact]
    public void PhonePlayer_TouchPlacesAndMovesAUnit_AndTheCameraModesMoveAndZoom()
    {
        string[] tap = { "key down Mouse0", "key up Mouse0" };
        // The first tap places the brick; after 取消选择 the second tap selects it instead of placing
        // another; after 移动 the third tap moves it.
        var (_, output) = HostProcess.RunPhone(HostProcess.NewDataFolder(), new[] { "click 游戏编辑器", "step 30", "click 确定",
            "click 砖块", "pointer 594 216" }.Concat(tap).Concat(new[] { "click KeyControl/Grid/取消选择" }).Concat(tap)
            .Concat(new[] { "click PlaceUnitArrayControl/Move", "pointer 732 334" }).Concat(tap).Concat(new[] {
            "click CameraControl/Grid/移动", "step 30", "pointer 640 300", "key down Mouse0", "pointer 640 200", "key up Mouse0", "show",
            "click CameraControl/Grid/缩放", "step 30", "pointer 640 300", "key down Mouse0", "pointer 760 300", "key up Mouse0", "show", "quit" }).ToArray());
        Assert.Contains("open url: https://video.example/editor-tutorial", output);
        // s[0] is the output before the first show; s[1] is the screen after the 移动 drag and s[2]
        // the one after the 缩放 drag.
        string[] s = output.Split("scene: ");
        Assert.Equal(1, Count(s[1], "[sprite]: Brick at"));
        // Moving from pointer x 594 to 732 is 138 px, three grids of 46 px, so the brick's x goes
        // from -0.64 to -0.64 + 3 * 0.64 = 1.28.
        Assert.Contains("[sprite]: Brick at 1.28, -0.64 alpha 0.5\n", s[1]);// moved, still selected
        Assert.Contains("camera: 0, 1.3 size 5\n", s[1]);
        // The camera keeps its place while a 120 px drag in 缩放 mode takes its size from 5 to 7.
        Assert.Contains("camera: 0, 1.3 size 7\n", s[2]);
    }

    [Fact]
    public void PlaceAndSave_WritesOneScrambledFilePerGameDataField()
    {
        string data = HostProcess.NewDataFolder();
        var (_, output) = HostProcess.Run(data, PlaceRowAndMonster.Concat(SaveAsTest).Concat(new[] { "show", "quit" }).ToArray());
        // Only the last screen is checked, the one printed by the show after saving.
        string shown = output.Substring(output.LastIndexOf("scene:"));
        Assert.Equal(4, Count(shown, "[sprite]: Brick at"));
        // This is the brick painted at pointer 732, 216; pointer x 640 gives world x 0, and each
        // 46 px step adds 0.64.
        Assert.Contains("[sprite]: Brick at 1.28, -1.92", shown);
        Assert.Contains("[sprite]: Slime at", shown);
        Assert.Contains("保存游戏结束！", shown);

        string game = Directory.GetDirectories(Path.Combine(data, "GameFile", "我的游戏"), "AG_*").Single();
        string[] files = Directory.GetFiles(game).Select(Path.GetFileName).ToArray();
        // One file per game data field, fifteen extensions in all.
        foreach (string ext in new[] { ".gid", ".egid", ".idd", ".od", ".gatd", ".aada", ".uda", ".ada", ".lda", ".spda", ".sda", ".ida", ".gbda", ".tda", ".auda" })
            Assert.Contains(files, f => f.EndsWith(ext));
        // First throws if no .lda file was written.
        Assert.StartsWith("}", File.ReadAllText(files.Select(f => Path.Combine(game, f)).First(f => f.EndsWith(".lda"))));
        // Saving also leaves at least one folder under GameFileBackups.
        Assert.NotEmpty(Directory.GetDirectories(Path.Combine(data, "GameFileBackups")));
    }

    [Fact]
    public void LoadBack_AfterNewGame_BringsThePlacedUnitsBack()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), PlaceRowAndMonster.Concat(SaveAsTest).Concat(new[]
        {
            "click Top/Create", "step 10", "show",
            "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20", "show", "quit",
        }).ToArray());
        string[] screens = output.Split("scene: ");
        // screens[^2] is the screen after Top/Create, which starts an empty level.
        Assert.Equal(0, Count(screens[^2], "[sprite]: Brick at"));
        string loaded = screens[^1];
        Assert.Equal(4, Count(loaded, "[sprite]: Brick at"));
        // The slime placed at pointer 640, 288 comes back at its saved place.
        Assert.Contains("[sprite]: Slime at 0, -1.36", loaded);
    }

    // 矩形 fills the dragged cells with one unit each; 拉伸 stretches one unit over them (it sits at their middle).
    [Fact]
    public void PlaceModes_RectFillsTheDraggedCells_PullStretchesOneUnitOverThem()
    {
        // 矩形 drags from 594, 216 to 700, 320; 拉伸 drags from 870, 216 to 970, 320, which lies 230
        // to 330 px right of x 640.
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), "click 游戏编辑器", "step 30", "click 取消", "click 砖块",
            "click 矩形", "pointer 594 216", "key down Mouse0", "pointer 640 262", "pointer 700 320", "key up Mouse0",
            "click 拉伸", "pointer 870 216", "key down Mouse0", "pointer 916 262", "pointer 970 320", "key up Mouse0", "click 取消选择", "show", "quit");
        string shown = output.Substring(output.LastIndexOf("scene:"));
        // Nine bricks from the 3 by 3 rectangle plus one stretched brick make ten.
        Assert.Equal(10, Count(shown, "[sprite]: Brick at"));
        foreach (string x in new[] { "-0.64", "0", "0.64" })
            foreach (string y in new[] { "-1.92", "-1.28", "-0.64" })
                Assert.Contains("[sprite]: Brick at " + x + ", " + y + "\n", shown);
        // The stretch spans x 3.2 (230 px = 5 grids) to 4.48 (7 grids) and y -1.92 to -0.64, and
        // one brick sits at their middle: (3.2 + 4.48) / 2 = 3.84 and -1.28.
        Assert.Contains("[sprite]: Brick at 3.84, -1.28\n", shown);
    }

    [Fact]
    public void TestPlay_StartsTheGameSceneWithThePlacedUnits()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), PlaceRowAndMonster.Concat(new[] { "click Top/Test", "step 60", "show", "quit" }).ToArray());
        string shown = output.Substring(output.LastIndexOf("scene:"));
        Assert.StartsWith("scene: Game\n", shown);
        // In the Game scene each unit's sprite sits under its unit's Brick, Slime or Player
        // object, so the path part tells the play's units apart from the editor's.
        Assert.Equal(4, Count(shown, "/Brick/Sprite [sprite]: Brick at"));
        Assert.Contains("/Slime/Sprite [sprite]: Slime at", shown);
        Assert.Contains("/Player/Sprite [sprite]:", shown);
    }

    // The editor after placing the row and the slime, then the given commands and a last look at the screen.
    static string Last(params string[] commands)
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), PlaceRowAndMonster.Concat(commands).Concat(new[] { "show", "quit" }).ToArray());
        // Only the text from the last show on is kept.
        return output.Substring(output.LastIndexOf("scene:"));
    }

    /// <summary>
    /// Pointer 640, 256 hits the slime at 0, -1.36 and lies above the bricks' row at 216.
    /// </summary>
    static readonly string[] SelectSlime = { "pointer 640 256", "key down Mouse0", "key up Mouse0" };
    /// <summary>
    /// Pointer 732, 216 hits the rightmost brick, the one at 1.28, -1.92.
    /// </summary>
    static readonly string[] SelectLastBrick = { "pointer 732 216", "key down Mouse0", "key up Mouse0" };

    [Fact]
    public void MoveAndCopy_FollowThePointerOnTheGrid()
    {
        string shown = Last(SelectSlime.Concat(new[] { "click PlaceUnitArrayControl/Move", "pointer 732 334", "key down Mouse0", "key up Mouse0",
            "click PlaceUnitArrayControl/Copy", "pointer 824 334", "key down Mouse0", "key up Mouse0" }).ToArray());
        // Moved to pointer x 732, the slime's x is 1.28; the copy at 824, 92 px (two grids)
        // further right, is at 2.56.
        Assert.Contains("[sprite]: Slime at 1.28, -0.72", shown);
        Assert.Contains("[sprite]: Slime at 2.56, -0.72", shown);
        // After the move no slime is left at the placed spot, so the copy was made from the moved
        // slime.
        Assert.DoesNotContain("[sprite]: Slime at 0, -1.36", shown);
    }

    [Fact]
    public void Resize_DraggingTheRightHandleKeepsTheLeftEdge()
    {
        // The brick at 1.28 spans 0.96 to 1.6; its right handle is grabbed at 758 and dragged to
        // 801, 161 px or 3.5 grids right of x 640, which is 2.24.
        string shown = Last(SelectLastBrick.Concat(new[] { "pointer 758 216", "key down Mouse0", "pointer 780 216", "pointer 801 216", "key up Mouse0" }).ToArray());
        // With the left edge kept at 0.96 and the right edge at 2.24 the brick's middle is (0.96 +
        // 2.24) / 2 = 1.6.
        Assert.Contains("[sprite]: Brick at 1.6, -1.92", shown);
    }

    [Fact]
    public void RotateAndFlip_TheSelectedUnit()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), PlaceRowAndMonster.Concat(SelectLastBrick).Concat(new[] { "click PlaceUnitArrayControl/Rotate2", "show",
            "click PlaceUnitArrayControl/Rotate", "type UI_TextInputBox(Clone)/InputField 90", "click UI_TextInputBox(Clone)/Confirm", "click PlaceUnitArrayControl/FlipX",
            "show", "quit" }).ToArray());
        string[] screens = output.Split("scene: ");
        Assert.Contains("[sprite]: Brick at 1.28, -1.92 turned 270 alpha 0.5\n", screens[^2]);// 反向旋转: a quarter turn back (still selected: half alpha)
        // Typing 90 gives 90 after the 270, not 270 + 90.
        Assert.Contains("[sprite]: Brick at 1.28, -1.92 turned 90 flipped x", screens[^1]);
        // The neighbouring brick at 0.64 keeps no rotation or flip, so only the selected unit
        // changed.
        Assert.Contains("[sprite]: Brick at 0.64, -1.92\n", screens[^1]);
    }

    [Fact]
    public void DeleteThenUndoF1AndRedoF2()
    {
        // The box from 570, 190 to 760, 240 takes in the four bricks at y 216 but not the slime at
        // 256.
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), PlaceRowAndMonster.Concat(new[] { "pointer 570 190", "key down Mouse0", "pointer 760 240", "key up Mouse0",
            "click PlaceUnitArrayControl/Delete", "show", "key down F1", "key up F1", "show", "key down F2", "key up F2", "show", "quit" }).ToArray());
        string[] screens = output.Split("scene: ");
        // Skip(1) drops the output before the first show; the three screens are after the delete,
        // the undo and the redo.
        Assert.Equal(new[] { 0, 4, 0 }, screens.Skip(1).Select(x => Count(x, "[sprite]: Brick at")).ToArray());
        Assert.All(screens.Skip(1), x => Assert.Contains("[sprite]: Slime at", x));
    }

    [Fact]
    public void AltClick_PointsTheSelectedUnitAtAnother()
    {
        // LeftAlt is held only while the brick is clicked, with the slime still selected.
        string shown = Last(SelectSlime.Concat(new[] { "key down LeftAlt" }).Concat(SelectLastBrick).Concat(new[] { "key up LeftAlt" }).ToArray());
        // The line runs from the slime's place to the clicked brick's.
        Assert.Contains("[line]: 0, -1.36 to 1.28, -1.92", shown);
    }

    [Fact]
    public void ObjectLibrary_AddRenameCloneDelete_AndDragIntoANewCategoryKeptBySave()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), "click 游戏编辑器", "step 30", "click 取消", "click Top/ObjectEditor", "click 怪物/ShrinkButton",
            "click 怪物", "rclick 怪物", "click UI_MiniSelectPanel(Clone)/Grid/添加", "type 自定义单位/InputField 哥布林",
            "rclick ObjectSelect/哥布林", "click UI_MiniSelectPanel(Clone)/Grid/克隆",
            "rclick ObjectSelect/史莱姆", "show",
            "rclick ObjectSelect/哥布林", "click UI_MiniSelectPanel(Clone)/Grid/<color=red>删除</color>", "click 确定",
            "rclick ObjectSelect/单位", "click UI_MiniSelectPanel(Clone)/Grid/添加类别", "show",
            "drag ObjectSelect/哥布林(Clone) ObjectSelect/新类别", "click Top/Save", "type SaveGamePanel/Name test", "click 保存游戏", "step 20",
            "click Top/Create", "step 10", "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20", "click 新类别/ShrinkButton", "show", "quit");
        string[] screens = output.Split("scene: ");
        // screens[^3] is the show after right-clicking 史莱姆, so only that menu's lines are checked.
        Assert.DoesNotContain("删除", screens[^3].Split('\n').Where(l => l.Contains("UI_MiniSelectPanel")));// a built-in unit can't be deleted
        Assert.Contains("Button/Text: 哥布林(Clone)", screens[^2]);
        // The trailing newline keeps this from matching the clone's 哥布林(Clone) line, so only the
        // deleted original must be gone.
        Assert.DoesNotContain("Button/Text: 哥布林\n", screens[^2]);
        Assert.Contains("Button/Text: 史莱姆", screens[^2]);
        Assert.Contains("Button/Text: 新类别", screens[^2]);
        // loaded back with 怪物 folded and 新类别 open: the dragged unit shows, under its new category
        Assert.Contains("Button/Text: 哥布林(Clone)", screens[^1]);
        // 怪物 stays folded after the load, so its 史莱姆 is not listed while the moved clone shows
        // under 新类别.
        Assert.DoesNotContain("Button/Text: 史莱姆", screens[^1]);
    }

    [Fact]
    public void Levels_AddSetInitialSettingsAndDeleteButNeverTheLast()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), "click 游戏编辑器", "step 30", "click 取消",
            "rclick LevelPanel/关卡", "click UI_MiniSelectPanel(Clone)/Grid/添加", "type New Level/InputField Boss",
            "rclick LevelPanel/Boss", "click UI_MiniSelectPanel(Clone)/Grid/设为初始关卡",
            "rclick LevelPanel/Level - 1", "show", "click UI_MiniSelectPanel(Clone)/Grid/设置关卡",
            "type LevelAttributePanel/Right 40", "type LevelAttributePanel/Name 第一关", "click LevelAttributePanel/Yes",
            "rclick LevelPanel/第一关", "click UI_MiniSelectPanel(Clone)/Grid/设置关卡", "show", "click LevelAttributePanel/No",
            "rclick LevelPanel/第一关", "click UI_MiniSelectPanel(Clone)/Grid/<color=red>删除</color>", "click 确定",
            "rclick LevelPanel/Boss", "click UI_MiniSelectPanel(Clone)/Grid/<color=red>删除</color>", "click 确定", "show", "quit");
        string[] screens = output.Split("scene: ");
        // After Boss is set as the initial level, Level - 1's menu offers 设为初始关卡.
        Assert.Contains("Grid/设为初始关卡/Text", screens[^3]);// Level - 1 is no longer the first level
        // Reopened, the settings panel shows the 40 typed before 第一关 was saved.
        Assert.Contains("LevelAttributePanel/Right [input]: 40", screens[^2]);
        Assert.Contains("Button/Text: 第一关", screens[^2]);
        // 第一关 is deleted first; the delete of Boss, by then the only level, must leave it in the
        // list.
        Assert.Contains("Button/Text: Boss", screens[^1]);
        Assert.DoesNotContain("第一关", screens[^1]);
        Assert.DoesNotContain("[sprite]: Origin", screens[^1]);
    }

    [Fact]
    public void Attributes_DoubleClickOpensTheValuePanelAndSetsTheValue()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), "click 游戏编辑器", "step 30", "click 取消", "click Top/ObjectEditor", "click 怪物/ShrinkButton",
            "click ObjectSelect/史莱姆", "click ObjectEditor/Attributes/宽度", "click ObjectEditor/Attributes/宽度", "show",
            "type UI_TextInputBox/InputField 80", "click UI_TextInputBox/Confirm", "click UI_VarSetPanel(Clone)/Confirm",
            "key down F11", "key up F11", "click ObjectAttributesEditor/时间限制", "click ObjectAttributesEditor/时间限制",
            "type UI_TextInputBox/InputField 30", "click UI_TextInputBox/Confirm", "click UI_VarSetPanel(Clone)/Confirm", "show", "quit");
        string[] screens = output.Split("scene: ");
        // The first double click on 宽度 opens the value panel, whose label names the value's kind.
        Assert.Contains("UI_VarSetPanel(Clone)/Label: 实数", screens[^2]);
        string[] lines = screens[^1].Split('\n');
        // The value is on the line after its label; the ObjectEditor prefix keeps this to the
        // library's 宽度 and not another one on the screen.
        Assert.Contains("ValueText: 80", lines[Array.FindIndex(lines, l => l.StartsWith("Canvas/UI_GameEditor/ObjectEditor/") && l.EndsWith("Text: 宽度")) + 1]);
        // 时间限制 is set in the editor that F11 opens, after the library's panel.
        Assert.Contains("ValueText: 30", lines[Array.FindIndex(lines, l => l.EndsWith("Text: 时间限制")) + 1]);
    }

    // 游戏信息 → 其它设置: the game info's attributes; 允许其他玩家查看关卡 set to 真 and saved (保存 closes the editor) is
    // what 其它设置 shows when opened again.
    [Fact]
    public void GameInfo_OtherSettings_EditsAndKeeps_OpenView()
    {
        const string E = "UI_ObjectAttributesEditor(Clone)";
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), "click 游戏编辑器", "step 30", "click 取消", "click Top/GameInfo", "click 其它设置", "step 5",
            $"click {E}/允许其他玩家查看关卡", $"click {E}/允许其他玩家查看关卡", "click UI_VarSetPanel_Boolean(Clone)/True", "click UI_VarSetPanel(Clone)/Confirm",
            $"click {E}/Save", "step 5", "show", "click 其它设置", "step 5", "show", "quit");
        string[] screens = output.Split("scene: ");
        // 保存 closes the attributes editor, so none of its objects are on the screen.
        Assert.DoesNotContain(E, screens[^2]);
        string[] lines = screens[^1].Split('\n');
        // The value line follows the label line, read in the editor opened again.
        Assert.EndsWith("ValueText: True", lines[Array.FindIndex(lines, l => l.StartsWith("Canvas/" + E) && l.EndsWith("Text: 允许其他玩家查看关卡")) + 1]);
    }

    // The slime gets the unit attribute skill (SK_UnitAttribute) in the object library and its hp (最大血量) is set to 25.
    [Fact]
    public void MonsterHp_ChangedInTheLibraryIsSavedAndLoadedBack()
    {
        const string A = "UI_VarSetPanel_Array(Clone)";
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), PlaceRowAndMonster.Concat(new[] { "click Top/ObjectEditor", "click 怪物/ShrinkButton",
            "click ObjectSelect/史莱姆", "click ObjectEditor/Attributes/技能", "click ObjectEditor/Attributes/技能",
            $"click {A}/List/Grid/SK_CollisionDamage_Monster", $"click {A}/Add", $"click {A}/Revise",
            "type UI_TextInputBox/InputField SK_UnitAttribute", "click UI_TextInputBox/Confirm", "click 字符串/Confirm", "click 数组/Confirm",
            "click Types/Grid/技能", "click ObjectSelect/单位属性", "click ObjectEditor/Attributes/最大血量", "click ObjectEditor/Attributes/最大血量",
            "type UI_TextInputBox/InputField 25", "click UI_TextInputBox/Confirm", "click 实数/Confirm" }).Concat(SaveAsTest).Concat(new[] {
            "click Top/Create", "step 10", "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20",
            "click Types/Grid/技能", "click ObjectSelect/单位属性", "show", "click Types/Grid/单位", "click 怪物/ShrinkButton", "click ObjectSelect/史莱姆", "show", "quit" }).ToArray());
        string[] screens = output.Split("scene: ");
        string[] lines = screens[^2].Split('\n');
        Assert.EndsWith("ValueText: 25", lines[Array.FindIndex(lines, l => l.EndsWith("Text: 最大血量")) + 1]);
        // The array panel's Add and Revise made the second element, which is kept through the save
        // and reload next to the first.
        Assert.Contains("ValueText: [SK_CollisionDamage_Monster] , [SK_UnitAttribute]", screens[^1]);
        Assert.Equal(4, Count(screens[^1], "[sprite]: Brick at"));
    }

    // Someone else's game whose editor is open to a password (开放编辑 with 编辑器密码): loading it asks for the password;
    // a wrong one is refused and asked again, the right one opens editing.
    [Fact]
    public void SomeoneElsesGame_AsksItsEditorPassword_AWrongOneIsRefused_TheRightOneOpensEditing()
    {
        string data = HostProcess.NewDataFolder();
        // The game is made under another user with editing permitted and an editor password set.
        PlayTests.MakeGame(data, gd =>
        {
            gd.gid.user = "S_someone";
            gd.gatd.pep = GameAttributeData.PlayerEditorPermission.Edit;
            gd.gid.openView = true;// as the editor's save marks a game whose editor is open
            gd.gatd.ep = "1234";
        });
        // The screens are: the password box, the box after 9999, and the box after 1234.
        var (_, output) = HostProcess.Run(data, "click 游戏编辑器", "step 30", "click 取消", "click Top/Load", "step 10", "click AG_Play", "click Right/Confirm", "step 20", "show",
            "type UI_TextInputBox(Clone)/InputField 9999", "click UI_TextInputBox(Clone)/Confirm", "show", "type UI_TextInputBox(Clone)/InputField 1234", "click UI_TextInputBox(Clone)/Confirm", "show", "quit");
        string[] screens = output.Split("scene: ");
        Assert.Contains("UI_TextInputBox(Clone)/Label: 请输入编辑器密码", screens[^3]);
        Assert.Contains("UI_TextInputBox(Clone)/Label: 密码错误", screens[^2]);
        // A wrong password must not open editing: no 开放编辑 box yet.
        Assert.DoesNotContain("开放编辑", screens[^2]);
        Assert.Contains("UI_InfoBox(Clone)/Label: 开放编辑", screens[^1]);
        // The right password closes the input box.
        Assert.DoesNotContain("UI_TextInputBox", screens[^1]);
    }

    // The settings' backup time (10 s): 7 s before it the bubble warns, then the saved game is copied into 自动备份.
    [Fact]
    public void AutoBackup_WarnsThenCopiesTheSavedGameIntoTheBackupFolder()
    {
        string data = HostProcess.NewDataFolder();
        // The backup time is set to 10 in the settings before the editor opens; the two shows come
        // after 200 and 700 steps.
        var (_, output) = HostProcess.Run(data, new[] { "click 设置", "type AutoBackup/InputField 10", "click 关闭" }.Concat(PlaceRowAndMonster).Concat(SaveAsTest)
            .Concat(new[] { "step 200", "show", "step 500", "show", "quit" }).ToArray());
        string[] screens = output.Split("scene: ");
        Assert.Contains("UI_Aikesi/Bubble/Text: 即将进行自动备份", screens[^2]);
        Assert.Contains("UI_Aikesi/Bubble/Text: 自动备份结束！", screens[^1]);
        string game = Path.GetFileName(Directory.GetDirectories(Path.Combine(data, "GameFile", "我的游戏"), "AG_*").Single());
        // The backup lands at GameFile/自动备份/<game folder>/LevelDataArray.lda, under the same AG_*
        // folder name as the saved game.
        Assert.True(File.Exists(Path.Combine(data, "GameFile", "自动备份", game, "LevelDataArray.lda")));
    }

    [Fact]
    public void GameInfo_EditedFieldsAreSavedWithTheGame()
    {
        var (_, output) = HostProcess.Run(HostProcess.NewDataFolder(), new[] { "click 游戏编辑器", "step 30", "click 取消", "click Top/GameInfo",
            "type 游戏信息/GameDescribe 一个测试", "type 游戏信息/MaxPlayerNumber 4", "type StarGrid/UI_StarFrame(Clone)/Time 120", "show" }
            .Concat(SaveAsTest).Concat(new[] { "click Top/Create", "step 10", "show",
            "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20", "show", "quit" }).ToArray());
        string[] screens = output.Split("scene: ");
        Assert.Contains("UI_StarFrame(Clone)/Time [input]: 120", screens[^3]);
        // screens[^2] is after Top/Create: a new game shows the default description.
        Assert.Contains("游戏信息/GameDescribe [input]: 无描述信息", screens[^2]);
        Assert.Contains("游戏信息/GameDescribe [input]: 一个测试", screens[^1]);
        Assert.Contains("游戏信息/MaxPlayerNumber [input]: 4", screens[^1]);
    }

    // A placed unit's own skill value: 游戏入口's 游戏名字 set from its 技能 tab (both units one click places are selected)
    // opens at play and leads into that game (AG_Play: its spikes and exit).
    [Fact]
    public void GameLoader_GivenAGameNameInItsSkillTab_LeadsIntoThatGameAtPlay()
    {
        string data = HostProcess.NewDataFolder();
        PlayTests.MakeGame(data);
        // The drag from 690, 400 to 770, 330 selects both units the one click placed, so the 技能
        // tab shows SK_LoadGame.
        string output = InProcess(data, new[] { "click 游戏编辑器", "step 30", "click 取消", "click 游戏入口", "pointer 732 360", "key down Mouse0", "key up Mouse0",
            "click 取消选择", "pointer 690 400", "key down Mouse0", "pointer 770 330", "key up Mouse0",
            "click Tabs/Grid/技能", "click Skills/List/Grid/SK_LoadGame", "click Skills/List/Grid/SK_LoadGame",
            "click ObjectAttributesEditor/游戏名字(文件名)", "click ObjectAttributesEditor/游戏名字(文件名)",
            "type UI_TextInputBox/InputField Play", "click UI_TextInputBox/Confirm", "click 字符串/Confirm", "click ObjectAttributesEditor/Save", "click 取消选择" }
            .Concat(SaveAsTest).Concat(new[] { "click Top/Test", "step 30", "key down RightArrow", "step 30", "key up RightArrow", "show",
            "key down E", "key up E", "step 60", "show" }).ToArray());
        string[] screens = output.Split("scene: ");
        // After walking right the window sprite shows it unlocked.
        Assert.Contains("GameLoader/Sprite [sprite]: window at 1.28, 0", screens[^2]);// unlocked: it has a game name
        Assert.Contains("按下 [E] 键进入关卡", screens[^2]);
        // After E the play is in AG_Play: its exit is shown and the editor's GameLoader is gone.
        Assert.Contains("[sprite]: Exit at 5.12, 1.28", screens[^1]);
        Assert.DoesNotContain("GameLoader", screens[^1]);
    }

    // A placed sign's own text (its SK_DialogBox 内容) and width, saved and loaded back: reselected, it shows its own values
    // (not the type's), and at play its text floats over it.
    [Fact]
    public void Sign_KeepsItsOwnTextAndWidth_ThroughSaveAndReload_AndShowsTheTextAtPlay()
    {
        // The same box selection is used before the save and after the reload.
        string[] select = { "pointer 690 400", "key down Mouse0", "pointer 770 330", "key up Mouse0" };
        string output = InProcess(HostProcess.NewDataFolder(), new[] { "click 游戏编辑器", "step 30", "click 取消", "click 告示牌", "pointer 732 360", "key down Mouse0", "key up Mouse0",
            "click 取消选择" }.Concat(select).Concat(new[] { "click Tabs/Grid/技能", "click Skills/List/Grid/对话框", "click Skills/List/Grid/对话框",
            "click ObjectAttributesEditor/内容", "click ObjectAttributesEditor/内容", "type UI_TextInputBox/InputField 小心前面", "click UI_TextInputBox/Confirm",
            "click 字符串/Confirm", "click ObjectAttributesEditor/Save", "click Tabs/Grid/属性", "click PlaceUnitAttribute/Attributes/宽度", "click PlaceUnitAttribute/Attributes/宽度",
            "type UI_TextInputBox/InputField 96", "click UI_TextInputBox/Confirm", "click 实数/Confirm", "click 取消选择" }).Concat(SaveAsTest).Concat(new[] {
            "click Top/Create", "step 10", "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20" }).Concat(select).Concat(new[] {
            "show", "click Tabs/Grid/技能", "click Skills/List/Grid/对话框", "click Skills/List/Grid/对话框", "show", "click ObjectAttributesEditor/Close", "click 取消选择",
            "click Top/Test", "step 30", "key down RightArrow", "step 30", "key up RightArrow", "show" }).ToArray());
        string[] screens = output.Split("scene: ");
        // screens[^3] is the reselected sign's attribute tab after the reload, screens[^2] its 对话框
        // skill and screens[^1] the play.
        string[] lines = screens[^3].Split('\n');
        Assert.EndsWith("ValueText: 96", lines[Array.FindIndex(lines, l => l.EndsWith("Text: 宽度")) + 1]);
        lines = screens[^2].Split('\n');
        Assert.EndsWith("ValueText: 小心前面", lines[Array.FindIndex(lines, l => l.EndsWith("Text: 内容")) + 1]);
        Assert.Contains("UI_FloatingText(Clone)/Text: 小心前面", screens[^1]);
    }

    // F11's game attributes: 最大死亡次数 1 set and saved (保存) after a placed unit's skill was opened in the same editor,
    // kept through the game's save and reload, and at play the first death ends in the game-over view.
    [Fact]
    public void F11_MaxDeaths_SavedAndLoadedBack_EndsThePlayAtTheFirstDeath()
    {
        // The spike's 碰撞伤害 skill is opened and saved before F11 in the same editor.
        string output = InProcess(HostProcess.NewDataFolder(), new[] { "click 游戏编辑器", "step 30", "click 取消", "click 尖刺", "pointer 732 360", "key down Mouse0", "key up Mouse0",
            "click 取消选择", "pointer 732 360", "key down Mouse0", "key up Mouse0", "click Tabs/Grid/技能", "click Skills/List/Grid/碰撞伤害", "click Skills/List/Grid/碰撞伤害",
            "click ObjectAttributesEditor/Save", "click 取消选择", "key down F11", "key up F11", "click ObjectAttributesEditor/最大死亡次数", "click ObjectAttributesEditor/最大死亡次数",
            "type UI_TextInputBox/InputField 1", "click UI_TextInputBox/Confirm", "click 实数/Confirm", "click ObjectAttributesEditor/Save" }.Concat(SaveAsTest).Concat(new[] {
            "click Top/Create", "step 10", "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20", "key down F11", "key up F11", "show",
            "click ObjectAttributesEditor/Close", "click Top/Test", "step 30", "key down RightArrow", "step 30", "key up RightArrow", "step 60", "show" }).ToArray());
        string[] screens = output.Split("scene: ");
        string[] lines = screens[^2].Split('\n');
        // Reloaded, F11 shows the 1 set before the save.
        Assert.EndsWith("ValueText: 1", lines[Array.FindIndex(lines, l => l.EndsWith("Text: 最大死亡次数")) + 1]);
        // Walking right into the spike at play ends the game at the first death.
        Assert.Contains("UI_Over(Clone)/Label: 游戏失败", screens[^1]);
    }

    // A new game's level plays the default 默认音乐 (GameWorld). F11's 默认背景 (背景2) and 默认音乐 (Music1), saved and loaded
    // back: the editor shows that background's sprites, and so does the play, where that clip plays.
    [Fact]
    public void F11_DefaultBackgroundAndMusic_ShowInTheEditorAndAtPlay()
    {
        // A first run checks only the default music; it is read from MusicManager because the
        // program ran in this process.
        InProcess(HostProcess.NewDataFolder(), new[] { "click 游戏编辑器", "step 30", "click 取消" }.Concat(SaveAsTest).Concat(new[] { "click Top/Test", "step 30" }).ToArray());
        Assert.Equal("GameWorld", MusicManager.GetCurrentBGMusic().clip.name);
        Assert.True(MusicManager.GetCurrentBGMusic().isPlaying);
        // A second run on a new data folder, started afresh by InProcess.
        string output = InProcess(HostProcess.NewDataFolder(), new[] { "click 游戏编辑器", "step 30", "click 取消", "key down F11", "key up F11",
            "click ObjectAttributesEditor/默认背景", "click ObjectAttributesEditor/默认背景", "click 背景2", "click 对象/Confirm",
            "click ObjectAttributesEditor/默认音乐", "click ObjectAttributesEditor/默认音乐", "click 音乐/ShrinkButton", "click Music1", "click 对象/Confirm",
            "click ObjectAttributesEditor/Save" }.Concat(SaveAsTest).Concat(new[] { "click Top/Create", "step 10", "show",
            "click Top/Load", "step 10", "click test", "click Right/Confirm", "step 20", "show", "click Top/Test", "step 30", "show" }).ToArray());
        string[] screens = output.Split("scene: ");
        // screens[^3] is after Top/Create, before the saved game is loaded.
        Assert.Contains("GameBackground/BG [sprite]: BG at", screens[^3]);// a new game: the default background
        Assert.Contains("GameBackground/BG [sprite]: BG2 at", screens[^2]);
        Assert.Contains("GameBackground/Bottom [sprite]: Bottom2 at", screens[^2]);
        // Split removed the "scene: " marker, so the last screen begins with the scene's name.
        Assert.StartsWith("Game\n", screens[^1]);
        Assert.Contains("GameBackground/BG [sprite]: BG2 at", screens[^1]);
        Assert.Contains("GameBackground/FO [sprite]: FO2 at", screens[^1]);
        Assert.Equal("Music1", MusicManager.GetCurrentBGMusic().clip.name);
        Assert.True(MusicManager.GetCurrentBGMusic().isPlaying);
    }

    // The editor attribute bar: G halves the grid, + + raises the depth to 2, 重置 brings it back, the scene mode shows the
    // grid instead of the background. A click on the minimap's top right corner takes the camera to the level's top right
    // (the cursor's position, read under the same pointer, moves with it).
    [Fact]
    public void EditorBar_GridDepthAndSceneMode_AndTheMinimapMovesTheCamera()
    {
        // The pointer is put at 1260, 180 before the third show and stays there through the
        // minimap click.
        string output = InProcess(HostProcess.NewDataFolder(), "click 游戏编辑器", "step 30", "click 取消", "show", "key down G", "key up G",
            "click EditorAttributePanel/DepthA", "click EditorAttributePanel/DepthA", "click EditorAttributePanel/SceneMode", "show",
            "click EditorAttributePanel/DepthR", "pointer 1260 180", "show", "click MiniMap", "show");
        string[] screens = output.Split("scene: ");
        // screens[1] is the editor as opened: grid 0.64, depth 0, background shown.
        Assert.Contains("EditorAttributePanel/Grid/Text: 网格：0.64", screens[1]);
        Assert.Contains("EditorAttributePanel/Depth: 深度：0", screens[1]);
        Assert.Contains("GameBackground/BG [sprite]", screens[1]);
        // G halved the grid from 0.64 to 0.32, and two DepthA clicks took the depth from 0 to 2.
        Assert.Contains("EditorAttributePanel/Grid/Text: 网格：0.32", screens[2]);
        Assert.Contains("EditorAttributePanel/Depth: 深度：2", screens[2]);
        Assert.Contains("EditorAttributePanel/SceneMode/Text: 使用网格", screens[2]);
        Assert.DoesNotContain("GameBackground", screens[2]);
        Assert.Contains("EditorAttributePanel/Depth: 深度：0", screens[3]);
        // Before the minimap click the pointer at 1260, 180 reads 8.61, -2.50.
        Assert.Contains("EditorAttributePanel/Pos: 坐标：8.61 , -2.50", screens[3]);
        Level level = LevelManager.CurrentLevel;
        UnityEngine.Vector2 corner = level.GetCenter() + level.GetSize() * 0.5f;
        // The camera's x and y must equal the level's top right corner, its centre plus half its
        // size.
        Assert.Equal(corner, (UnityEngine.Vector2)UnityEngine.Camera.main.transform.position);
        // After the jump the same pointer reads the corner moved by the same 8.61 and -2.50.
        Assert.Contains("EditorAttributePanel/Pos: 坐标：" + (corner.x + 8.61f).ToString("f2") + " , " + (corner.y - 2.5f).ToString("f2"), screens[4]);
    }
}
