using System;
using System.IO;
using System.Linq;
using Xunit;

// The editor's trigger editor, animation, audio, sprites and tutorial, driven from the program's start.
public class TriggerEditorTests
{
    /// <summary>
    /// Shared with other test classes: these commands open the editor's trigger tree.
    /// </summary>
    internal static readonly string[] OpenTriggers = { "click 游戏编辑器", "step 30", "click 取消", "click 对象库", "click 触发器" };

    // A new trigger "game start → add 10 Gold", written through the trigger tree, the function editor and the value panel.
    internal static readonly string[] WriteGoldTrigger =
    {
        "rclick ObjectSelect/Content/UI_ButtonNode(Clone)/Button", "click 添加",
        "rclick 事件", "click 添加函数", "type UI_FunctionEditor(Clone)/Search 游戏开始", "click UI_FunctionEditor(Clone)/Yes",
        "rclick 动作", "click 添加函数", "type UI_FunctionEditor(Clone)/Search 添加资源",
        "click 1", "type UI_TextInputBox/InputField 10", "click UI_TextInputBox/Confirm", "click UI_VarSetPanel(Clone)/Confirm",
        "click UI_FunctionEditor(Clone)/Yes",
    };

    [Fact]
    public void GameStartTrigger_AddingTenGold_IsSaved_AndTestPlayShowsTenGold()
    {
        string data = HostProcess.NewDataFolder();
        var (_, output) = HostProcess.Run(data, OpenTriggers.Concat(WriteGoldTrigger).Concat(new[]
        {
            "show", "click Top/Save", "type SaveGamePanel/Name test", "click 保存游戏", "step 20", "click Top/Test", "step 60", "show", "quit",
        }).ToArray());
        string[] screens = output.Split("scene: ");
        // screens[^2] is the editor before test play; screens[^1] is the game.
        Assert.Contains("Button/Text: <color=green>[游戏]</color> - 游戏开始", screens[^2]);
        Assert.Contains("资源添加<color=#0000FF> 10 </color>数量", screens[^2]);
        Assert.StartsWith("Game\n", screens[^1]);
        Assert.Contains("Resources/Gold/Text: 10", screens[^1]);
        // The saved game must be the only AG_* folder and hold exactly one .tda file; Single
        // throws on none or several.
        Assert.Single(Directory.GetFiles(Directory.GetDirectories(Path.Combine(data, "GameFile", "我的游戏"), "AG_*").Single(), "*.tda"));
    }

    // An editor level (a game whose editor attributes name the "CreateUnit" tutorial) with a door unit carrying SK_ToEditor:
    // the player walks to it and presses E, the editor opens on the level and runs the tutorial once; its first text shows
    // in the bubble, a click on it goes on to choosing a unit, and choosing one goes on to placing it. Test play starts at
    // the door (SK_ToEditor keeps it as the start); through it again, the tutorial is kept as seen and only F12 is pointed at; F12 runs it again.
    [Fact]
    public void EditorTutorial_FromAnEditorLevelsDoor_ShowsFirstStep_AdvancesWhenItsActionIsDone_AndF12RunsItAgain()
    {
        string data = HostProcess.NewDataFolder();
        MakeDoorGame(data, "CreateUnit", null, 2.56f);
        var (_, output) = HostProcess.Run(data, PlayTests.Screens(PlayTests.ChooseGame, new[] {
            "key down RightArrow", "step 20", "key up RightArrow", "step 10", "key down E", "key up E", "step 60", "show",
            "click 取消", "click UI_Aikesi/Bubble", "show", "click 砖块", "show",
            "click Top/Test", "step 60", "key down E", "key up E", "step 60", "show", "key down F12", "key up F12", "show" }));
        // s[1] to s[5] follow the five "show" commands in order.
        string[] s = output.Split("scene: ");
        Assert.StartsWith("GameEditor_\n", s[1]);
        Assert.Contains("UI_Aikesi/Bubble/Text: 来放置一个单位吧！（点击继续）", s[1]);
        Assert.Contains("UI_Aikesi/Bubble/Text: 在放置面板中选择一个单位", s[2]);
        Assert.Contains("UI_Aikesi/Bubble/Text: 在场景中点击，放置选中的单位", s[3]);
        Assert.Contains("按下 [F12] 查看教程", s[4]);
        Assert.Contains("UI_Aikesi/Bubble/Text: 来放置一个单位吧！（点击继续）", s[5]);
    }

    // A door (SK_ToEditor) given its own tutorial (Move) as a placed unit's skill value, in an editor level with none: through
    // it the editor opens at the game's view (the camera's place and size when E was pressed) and runs that tutorial in
    // plain words. Test play from the door, won at the exit, 返回 opens the editor again: at the game's own view and without
    // the door's tutorial, which belonged to the door's opening (the game has none), on F12 too.
    [Fact]
    public void DoorToTheEditor_OpensAtTheGamesView_AndRunsTheDoorsOwnTutorial()
    {
        string data = HostProcess.NewDataFolder();
        MakeDoorGame(data, null, "Move", 2.56f);
        UnityEngine.EngineLoop.Reset();
        HostProcess.StartInProcess(data);
        foreach (string c in PlayTests.ChooseGame.Concat(new[] { "key down RightArrow", "step 20", "key up RightArrow", "step 10" })) Host.Run(c);
        UnityEngine.Vector3 view = UnityEngine.Camera.main.transform.position;
        Assert.True(view.x > 1, "the game's camera follows the player: " + view);
        // Each command's output is concatenated and then split into screens.
        string[] s = string.Concat(new[] { "key down E", "key up E", "step 60", "show", "click UI_InfoBox(Clone)/OK", "show" }.Select(Host.Run)).Split("scene: ");
        Assert.StartsWith("GameEditor_\n", s[1]);
        UnityEngine.Vector3 at = UnityEngine.Camera.main.transform.position;
        // A small gap is allowed while the camera eases in.
        Assert.True(UnityEngine.Vector2.Distance(view, at) < 0.1f, "the editor's camera at " + at + ", the game's at " + view);// (still easing in)
        Assert.Contains("UI_InfoBox(Clone)/SR/Content: 这个教程教你移动和缩放编辑器的视图", s[1]);
        Assert.Contains("UI_Aikesi/Bubble/Text: 按住鼠标右键拖动，移动视图", s[2]);
        foreach (string c in new[] { "click Top/Test", "step 60", "key down RightArrow", "step 60", "key up RightArrow", "key down E", "key up E", "step 30" }) Host.Run(c);
        view = UnityEngine.Camera.main.transform.position;
        s = string.Concat(new[] { "click 返回", "step 60", "show", "key down F12", "key up F12", "step 5", "show" }.Select(Host.Run)).Split("scene: ");
        Assert.StartsWith("GameEditor_\n", s[1]);
        // After 返回 the camera must be exactly at the game's view.
        Assert.Equal((UnityEngine.Vector2)view, (UnityEngine.Vector2)UnityEngine.Camera.main.transform.position);
        Assert.DoesNotContain("UI_InfoBox", s[1] + s[2]);
        Assert.DoesNotContain("查看教程", s[1] + s[2]);
    }

    // The 指针 tutorial adds its help to the editor's help panel. Its first run, as the editor wakes, comes before the panel's
    // own Start (which hides it); run again by F12, its frame shows the label and the content, and a click on the label folds it.
    [Fact]
    public void EditorTutorial_Help_ShowsInTheHelpPanel_AndItsLabelFoldsTheContent()
    {
        string data = HostProcess.NewDataFolder();
        // The door at 1.28 is reached with no walking; E is pressed first thing.
        MakeDoorGame(data, "Pointer", null, 1.28f);
        const string Frame = "HelpInfoPanel/Scroll/Grid/UI_HelpInfoFrame(Clone)";
        var (_, output) = HostProcess.Run(data, PlayTests.Screens(PlayTests.ChooseGame, new[] {
            "key down E", "key up E", "step 60", "click 取消", "click UI_InfoBox(Clone)/OK", "click Top/Test", "step 60", "key down E", "key up E", "step 60",
            "key down F12", "key up F12", "step 5", "show", "click " + Frame + "/Label", "show" }));
        string[] s = output.Split("scene: ");
        Assert.Contains(Frame + "/Label/Text: ", s[1]);
        Assert.Contains(Frame + "/Content: ", s[1]);
        Assert.Contains(Frame + "/Label/Text:", s[2]);
        // Clicking the label removes the content line.
        Assert.DoesNotContain(Frame + "/Content", s[2]);
    }

    // An editor level whose editor attributes name gameTutorial, with a door (SK_ToEditor) at (x, 1.28) whose placed unit
    // names doorTutorial as its own (each may be null).
    static void MakeDoorGame(string data, string gameTutorial, string doorTutorial, float x)
    {
        PlayTests.MakeGame(data, gd =>
        {
            // An editor level may name a tutorial or none (null).
            gd.gatd.ead.isEditorLevel = true;
            gd.gatd.ead.editorTutorial = gameTutorial;
            UnitData door = new UnitData { name = "编辑器入口", unitType = "Unit", iconPath = "GameLoader", width = 64, height = 64, skill = new[] { "SK_ToEditor" } };
            gd.uda.AddData(door);
            PlaceUnitData pud = PlayTests.Pud(door.id, x, 1.28f);
            if (doorTutorial != null) pud.Oada.Add(typeof(SK_ToEditor), "tutorial", doorTutorial);
            LevelData ld = gd.lda.GetAllDataArray<LevelData>()[0];
            // The door is appended to the first level's existing units.
            ld.puda.pudArray = ld.puda.pudArray.Append(pud).ToArray();
        });
    }

    // Starts the editor in this process, saves a new game, puts two frames and a 2x1 sheet into its Sprite/ folder and
    // imports them (图片 → right-click → 刷新图片).
    static void ImportSprites()
    {
        UnityEngine.EngineLoop.Reset();
        string data = HostProcess.NewDataFolder();
        HostProcess.StartInProcess(data);
        foreach (string c in new[] { "click 游戏编辑器", "step 30", "click 取消", "click Top/Save", "type SaveGamePanel/Name sprites", "click 保存游戏", "step 20", "click 对象库", "click 图片" })
            Host.Run(c);
        // The game saved above must be the only AG_* folder.
        string sprite = Directory.CreateDirectory(Path.Combine(Directory.GetDirectories(Path.Combine(data, "GameFile", "我的游戏"), "AG_*").Single(), "Sprite")).FullName;
        Png(Path.Combine(sprite, "walk1.png"), 32, 32);
        Png(Path.Combine(sprite, "walk2.png"), 32, 32);
        Png(Path.Combine(sprite, "sheet.png"), 64, 32);
        foreach (string c in new[] { "rclick ObjectSelect/Content/UI_ButtonNode(Clone)/Button", "click 刷新图片", "step 10" }) Host.Run(c);
    }

    // A PNG file's header (the size is all the editor reads of it).
    static void Png(string path, int w, int h)
    {
        byte[] b = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
        // w and h are cast to a byte each, so only sizes up to 255 are written as given.
        b[19] = (byte)w; b[23] = (byte)h; b[24] = 8; b[25] = 6;
        File.WriteAllBytes(path, b);
    }

    [Fact]
    public void SpritesInTheGamesSpriteFolder_AreImported_AndASheetSplitsIntoFrames()
    {
        ImportSprites();
        // The 64 × 32 sheet split into 2 columns and 1 row gives two 32 × 32 frames.
        foreach (string c in new[] { "click sheet", "click 分割图片", "type Split/Column 2", "type Split/Row 1", "click Split/Split", "step 5" }) Host.Run(c);
        string shown = Host.Show();
        Assert.Contains("Button/Text: walk1", shown);
        Assert.Contains("Button/Text: walk2", shown);
        Assert.Contains("SpriteEditor/Info: sheet / 64 x 32", shown);
        // Imported sprites carry the "ES_" prefix.
        Assert.Contains("Node/UI_ButtonNode(Clone)/Button/Text: ES_sheet_1", shown);
    }

    // A new animation whose Idle is the two imported frames (picked with Ctrl in the sprite panel), set as the slime's 动画
    // in the object library: the placed slime plays it in test play.
    [Fact]
    public void AnimationOfTwoImportedSprites_PlaysOnAPlacedUnit()
    {
        ImportSprites();
        foreach (string c in new[] { "click 动画", "rclick ObjectSelect/Content/UI_ButtonNode(Clone)/Button", "click 添加", "click 自定义动画", "click AnimationEditor/Add",
            "click UI_AnimationFrame(Clone)/EditPanel/UI_EditFrame(Clone)/EditNode/Button", "click walk1", "key down LeftControl", "click walk2", "key up LeftControl",
            "click UI_SpritePanel(Clone)/Yes", "click Types/Grid/单位", "click 怪物/ShrinkButton", "click ObjectSelect/史莱姆",
            "click ObjectEditor/Attributes/动画", "click ObjectEditor/Attributes/动画", "click UI_ObjectSelectPanel_New(Clone)/自定义动画", "click UI_VarSetPanel(Clone)/Confirm",
            "click Top/ObjectEditor", "click 史莱姆", "pointer 640 288", "key down Mouse0", "key up Mouse0", "click 取消选择", "click Top/Test", "step 60" }) Host.Run(c);
        AnimationData ad = GameData.GetInstance().ada.GetAllDataArray<AnimationData>().Single(a => !a.IsInternalData);
        // The single custom animation's only entry holds both frames in pick order.
        Assert.Equal(new[] { "ES_walk1", "ES_walk2" }, ad.aidArray.Single().iconPath);
        var shown = new System.Collections.Generic.HashSet<string>();
        // Eight samples 10 frames apart must show both frames; group 1 is the sprite name before "
        // at".
        for (int i = 0; i < 8; i++)
        {
            Host.Run("step 10");
            shown.Add(System.Text.RegularExpressions.Regex.Match(Host.Show(), @"/Slime/Sprite \[sprite\]: (\w+) at").Groups[1].Value);
        }
        Assert.Equal(new[] { "walk1", "walk2" }, shown.OrderBy(n => n));
    }
}
