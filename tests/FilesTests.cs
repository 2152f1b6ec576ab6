/*
 * Drives the program through HostProcess.Run with scripted commands and checks the screens it
 * prints. Output is cut into screens at each "scene: " marker, and assertions look for object
 * paths and texts in them. SavedGame extracts the GameFile.zip shipped beside the host assembly
 * into a fresh folder. MyGame moves one of those games under the data folder's GameFile/我的游戏, so
 * the program lists it as a local game. Some tests also inspect the data folder on disk after the
 * run, and the last test calls ZipTool directly.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

// The main menu's buttons and the game files: install the official games, list them, choose, start and delete games.
public class FilesTests
{
    /// <summary>
    /// Skip(1) drops whatever was printed before the first screen, so s[0] is the first "show" that
    /// ran.
    /// </summary>
    static string[] Screens(string output) => output.Split("scene: ").Skip(1).ToArray();

    // A game folder written by the game's own save: one of the official games shipped in StreamingAssets/GameFile.zip.
    static string SavedGame(string officialPath)
    {
        // Each call extracts into its own new folder, so two calls in one test never share files.
        string dir = HostProcess.NewDataFolder();
        // The null filter extracts every entry of the archive.
        new FastZip().ExtractZip(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "StreamingAssets", "GameFile.zip"), dir, null);
        return Path.Combine(dir, officialPath);
    }

    static string MyGame(string data, string name, string officialPath)
    {
        string to = Path.Combine(data, "GameFile", "我的游戏", name);
        // Directory.Move needs the destination's parent to exist but not the destination itself.
        // Both folders lie under the temp path, so the move stays on one volume.
        Directory.CreateDirectory(Path.GetDirectoryName(to));
        Directory.Move(SavedGame(officialPath), to);
        return to;
    }

    [Fact]
    public void MainMenuButtons_OpenTheViewsTheyWire_AndQuitEndsTheProgram()
    {
        // Each view is closed before the next button is clicked, so every "show" sees only the
        // view just opened.
        var (code, output) = HostProcess.Run(HostProcess.NewDataFolder(),
            "click 开始游戏", "step 10", "show", "click Right/Cancel",
            "click 局域网", "show", "click Net/Close",
            "click 设置", "show", "click UI_SetMenu(Clone)/Close",
            "click 在线大厅", "step 10", "show", "click 退出", "show");
        // s[0] is after 开始游戏, s[1] after 局域网, s[2] after 设置, s[3] after 在线大厅.
        string[] s = Screens(output);
        Assert.Equal(0, code);
        Assert.Contains("Canvas/GameHall/GameInfo/SelectGame/Text: 选择游戏", s[0]);
        Assert.Contains("UI_GameFileSelectPanel(Clone)/Types/Grid/本地游戏/Text: 本地游戏", s[0]);
        Assert.Contains("Canvas/Net/InfoText: 查找游戏中...", s[1]);
        Assert.DoesNotContain("UI_GameFileSelectPanel", s[1]);
        Assert.Contains("UI_SetMenu(Clone)/Label: 设置", s[2]);
        Assert.Contains("UI_GameDisplayPanel(Clone)/Center/UI_GameFileSelectPanel(Clone)", s[3]);
        Assert.Contains("正在从服务器上获取分类信息...", s[3]);
        // Five "show" commands are sent but only four screens come back: after 退出 ends the
        // program, the last "show" is never read.
        Assert.Equal(4, s.Length);
    }

    [Fact]
    public void WorldButton_InstallsTheOfficialGames_ListsThemInOrder_AndOpensTheChosenOne()
    {
        string data = HostProcess.NewDataFolder();
        // The 60 steps give the extraction, shown by the 解压文件中... box, time to finish before the
        // list is shown.
        var (_, output) = HostProcess.Run(data, "click 世界", "step 60", "show", "click UI_GameInfoBox(Clone)/Select", "step 60", "show", "quit");
        string[] s = Screens(output);
        Assert.Contains("UI_InfoBox(Clone)/Label: 解压文件中...", s[0]);
        // The trailing newline makes each match end at the name itself, so longer names that only
        // begin with it are not counted.
        int world = s[0].IndexOf("UI_GameInfoBox(Clone)/Name: 世界\n"), newWorld = s[0].IndexOf("UI_GameInfoBox(Clone)/Name: 新世界\n");
        Assert.True(world >= 0 && newWorld > world, s[0]);
        Assert.True(File.Exists(Path.Combine(data, "GameFile", "自定义挑战", "AG_CP", "GameInfoData.gid")));
        // A screen starts with its scene name, so the chosen game has moved play to the Game
        // scene.
        Assert.StartsWith("Game\n", s[1]);
    }

    [Fact]
    public void StartButton_ListsASavedGame_ShowsItsDetails_AndHandsItToTheGameHall()
    {
        string data = HostProcess.NewDataFolder();
        // The folder is named AG_Mine, but the list's GameName comes from the game's own data.
        MyGame(data, "AG_Mine", "官方/新世界/AG_NewWorld");
        var (_, output) = HostProcess.Run(data, "click 开始游戏", "click 我的游戏", "step 5", "click AG_Mine", "step 5", "show",
            "click Right/Confirm", "step 5", "show", "quit");
        string[] s = Screens(output);
        Assert.Contains("Grid/AG_Mine/GameName: 新世界", s[0]);
        Assert.Contains("Right/GameInfo/Name: 新世界", s[0]);
        Assert.Contains("Right/GameInfo/Author: [<color=#FF0033>官方</color>]", s[0]);
        Assert.Contains("Right/GameInfo/Describe: 官方新世界关卡", s[0]);
        Assert.Contains("Canvas/GameHall/GameInfo/NameText: 新世界", s[1]);
        Assert.Contains("Canvas/GameHall/GameInfo/GameMode/Label: 常规模式", s[1]);
        Assert.DoesNotContain("UI_GameFileSelectPanel", s[1]);
    }

    [Fact]
    public void DeleteButton_RemovesTheLocalGame_OnlyAfterTheConfirm()
    {
        string data = HostProcess.NewDataFolder();
        string game = MyGame(data, "AG_Mine", "自定义挑战/AG_CP");
        // Delete is first declined with No, and a screen is taken. Then it is confirmed with OK,
        // and a second screen is taken.
        var (_, output) = HostProcess.Run(data, "click 开始游戏", "click 我的游戏", "step 5", "click AG_Mine", "step 5",
            "click Right/Delete", "click UI_Confirmed(Clone)/No", "show",
            "click Right/Delete", "click UI_Confirmed(Clone)/OK", "step 5", "show", "quit");
        string[] s = Screens(output);
        Assert.Contains("Grid/AG_Mine/FileName: AG_Mine", s[0]);
        // s[0] still lists the game after the declined delete.
        Assert.DoesNotContain("AG_Mine", s[1]);
        Assert.False(Directory.Exists(game));
    }

    [Fact]
    public void AGameWhoseFilesComeFromTwoSaves_IsRefusedWhenStarted()
    {
        string data = HostProcess.NewDataFolder();
        string game = MyGame(data, "AG_Mixed", "自定义挑战/AG_CP");
        // Only GameInfoData.gid is replaced, with the one from another official game. The other
        // files stay from AG_CP; true lets the copy overwrite.
        File.Copy(Path.Combine(SavedGame("官方/世界关卡/AG_World"), "GameInfoData.gid"), Path.Combine(game, "GameInfoData.gid"), true);
        var (_, output) = HostProcess.Run(data, "click 开始游戏", "click 我的游戏", "step 5", "click AG_Mixed", "step 5",
            "click Right/Confirm", "click GameHall/GameInfo/StartGame", "step 5", "show", "quit");
        // The refused start leaves the program on MainMenu with an info box.
        string screen = Screens(output)[0];
        Assert.StartsWith("MainMenu\n", screen);
        Assert.Contains("UI_InfoBox(Clone)/Label: 游戏文件转化游戏数据失败！", screen);
        Assert.Contains("UI_InfoBox(Clone)/SR/Content: 数据不匹配", screen);
    }

    [Fact]
    public void ZipTool_RefusesAnEntryOutsideTheTargetFolder()
    {
        var mem = new MemoryStream();
        // IsStreamOwner = false keeps mem open when the zip stream is disposed, which finishes the
        // archive.
        using (var zip = new ZipOutputStream(mem) { IsStreamOwner = false })
        {
            zip.PutNextEntry(new ZipEntry("../escaped.txt"));
            zip.Write(new byte[] { 1 }, 0, 1);
        }
        // Extracting into a subfolder means "../escaped.txt" would land inside the fresh folder,
        // where the next assertion can look for it.
        string dir = Path.Combine(HostProcess.NewDataFolder(), "out");
        Assert.Throws<IOException>(() => ZipTool.UnzipFile(mem.ToArray(), dir));
        Assert.False(File.Exists(Path.Combine(dir, "..", "escaped.txt")));
    }
}
