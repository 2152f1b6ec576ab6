using System;
using System.IO;
using System.Linq;
using Xunit;

// The editor's trigger editor, animation, audio, sprites and tutorial (issue 10), driven from the program's start.
public class TriggerEditorTests
{
    // A data folder without '-' (a game saved under a path with '-' counts as someone else's).
    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "trigedit" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    static readonly string[] OpenTriggers = { "click 游戏编辑器", "step 30", "click 取消", "click 对象库", "click 触发器" };

    // A new trigger "game start → add 10 Gold", written through the trigger tree, the function editor and the value panel.
    static readonly string[] WriteGoldTrigger =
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
        string data = NewFolder();
        var (_, output) = HostProcess.Run(data, OpenTriggers.Concat(WriteGoldTrigger).Concat(new[]
        {
            "show", "click Top/Save", "type SaveGamePanel/Name test", "click 保存游戏", "step 20", "click Top/Test", "step 60", "show", "quit",
        }).ToArray());
        string[] screens = output.Split("scene: ");
        Assert.Contains("Button/Text: <color=green>[游戏]</color> - 游戏开始", screens[^2]);
        Assert.Contains("资源添加<color=#0000FF> 10 </color>数量", screens[^2]);
        Assert.StartsWith("Game\n", screens[^1]);
        Assert.Contains("Resources/Gold/Text: 10", screens[^1]);
        Assert.Single(Directory.GetFiles(Directory.GetDirectories(Path.Combine(data, "GameFile", "我的游戏"), "AG_*").Single(), "*.tda"));
    }

    // An editor level with a tutorial ("CreateUnit"): entering the editor runs it once and keeps that in InternalData; the
    // first text shows in the bubble, a click on it goes on to choosing a unit, and choosing one goes on to placing it.
    // The next entry only points at F12, and F12 runs it again.
    [Fact]
    public void EditorTutorial_ShowsFirstStep_AdvancesWhenItsActionIsDone_AndF12RunsItAgain()
    {
        UnityEngine.EngineLoop.Reset();
        Host.Start(NewFolder(), "127.0.0.1:1");
        foreach (string c in new[] { "click 游戏编辑器", "step 30", "click 取消" }) Host.Run(c);
        GameData.GetInstance().Gatd.ead.isEditorLevel = true;
        GameData.GetInstance().Gatd.ead.editorTutorial = "CreateUnit";
        foreach (string c in new[] { "click Top/Save", "type SaveGamePanel/Name tutorial", "click 保存游戏", "step 20" }) Host.Run(c);
        Scene.ToEditorScene();
        Host.Run("step 30");
        string first = Host.Show();
        Host.Run("click UI_Aikesi/Bubble");
        string select = Host.Show();
        Host.Run("click 砖块");
        string place = Host.Show();
        Assert.Contains("UI_Aikesi/Bubble/Text: <CreateUnit_Run>", first);
        Assert.Contains("UI_Aikesi/Bubble/Text: <CreateUnit_SelectObject>", select);
        Assert.Contains("UI_Aikesi/Bubble/Text: <CreateUnit_PlaceStart>", place);
        Assert.True(InternalData.Load<EditorTutorial.EditorTutorialData>(EditorTutorial.EditorTutorialData.KEY).Get(GameData.GetInstance()));

        Scene.ToEditorScene();
        Host.Run("step 30");
        string again = Host.Show();
        Host.Run("key down F12");
        Host.Run("key up F12");
        Assert.Contains("按下 [F12] 查看教程", again);
        Assert.Contains("UI_Aikesi/Bubble/Text: <CreateUnit_Run>", Host.Show());
    }

    // Starts the editor in this process, saves a new game, puts two frames and a 2x1 sheet into its Sprite/ folder and
    // imports them (图片 → right-click → 刷新图片).
    static void ImportSprites()
    {
        UnityEngine.EngineLoop.Reset();
        string data = NewFolder();
        Host.Start(data, "127.0.0.1:1");
        foreach (string c in new[] { "click 游戏编辑器", "step 30", "click 取消", "click Top/Save", "type SaveGamePanel/Name sprites", "click 保存游戏", "step 20", "click 对象库", "click 图片" })
            Host.Run(c);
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
        b[19] = (byte)w; b[23] = (byte)h; b[24] = 8; b[25] = 6;
        File.WriteAllBytes(path, b);
    }

    [Fact]
    public void SpritesInTheGamesSpriteFolder_AreImported_AndASheetSplitsIntoFrames()
    {
        ImportSprites();
        foreach (string c in new[] { "click sheet", "click 分割图片", "type Split/Column 2", "type Split/Row 1", "click Split/Split", "step 5" }) Host.Run(c);
        string shown = Host.Show();
        Assert.Contains("Button/Text: walk1", shown);
        Assert.Contains("Button/Text: walk2", shown);
        Assert.Contains("SpriteEditor/Info: sheet / 64 x 32", shown);
        Assert.Contains("Node/UI_ButtonNode(Clone)/Button/Text: ES_sheet_1", shown);
    }

    // A new animation whose Idle is the two imported frames (picked with Ctrl in the sprite panel) plays in its frame.
    [Fact]
    public void AnimationOfTwoImportedSprites_Plays()
    {
        ImportSprites();
        foreach (string c in new[] { "click 动画", "rclick ObjectSelect/Content/UI_ButtonNode(Clone)/Button", "click 添加", "click 自定义动画", "click AnimationEditor/Add",
            "click UI_AnimationFrame(Clone)/EditPanel/UI_EditFrame(Clone)/EditNode/Button", "click walk1", "key down LeftControl", "click walk2", "key up LeftControl",
            "click UI_SpritePanel(Clone)/Yes" }) Host.Run(c);
        AnimationData ad = GameData.GetInstance().ada.GetAllDataArray<AnimationData>().Single(a => !a.IsInternalData);
        Assert.Equal(new[] { "ES_walk1", "ES_walk2" }, ad.aidArray.Single().iconPath);
        UnityEngine.UI.Image preview = UnityEngine.Object.FindObjectOfType<UnitAnimation>().GetComponent<UnityEngine.UI.Image>();
        var shown = new System.Collections.Generic.HashSet<string>();
        for (int i = 0; i < 8; i++) { Host.Run("step 10"); shown.Add(preview.sprite.name); }
        Assert.Equal(new[] { "walk1", "walk2" }, shown.OrderBy(n => n));
    }

    // The Boolean value panel: its True toggle (a view call taking the toggle's value) gives "True", confirmed by the panel.
    [Fact]
    public void BooleanValuePanel_TrueToggle_GivesTrue()
    {
        UnityEngine.EngineLoop.Reset();
        Host.Start(NewFolder(), "127.0.0.1:1");
        foreach (string c in new[] { "click 游戏编辑器", "step 30", "click 取消" }) Host.Run(c);
        object value = null;
        UI_VarSetPanel.Create(v => value = v, typeof(bool), (object)false);
        Host.Run("step 2");
        Host.Run("click UI_VarSetPanel_Boolean(Clone)/True");
        Host.Run("click UI_VarSetPanel(Clone)/Confirm");
        Assert.Equal("True", value);
    }
}
