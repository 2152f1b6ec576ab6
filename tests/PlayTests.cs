using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Playing a game: a game file written by the game's own save classes (as GameEditor.CreateGame makes it, plus ground,
// spikes and an exit) is chosen in the game hall, run, controlled with the keys, won or lost, quit and continued.
public class PlayTests
{
    // A new game's data as GameEditor.CreateGame makes it: empty data arrays and the "游戏初始化" trigger, whose
    // E_GameStart action creates the player unit.
    public static GameData NewGameData()
    {
        GameData gd = GameData.Create();
        // The instance is set before the arrays are filled and before LoadData, so every later
        // step in this method works on this data.
        GameData.SetInstance(gd);
        gd.idd = new IDData();
        gd.ada = new AnimationDataArray();
        gd.gid = new GameInfoData { id = Guid.NewGuid().ToString() };
        gd.egid = new ExtendedGameInfoData();
        gd.aada = new AttributeAssociationDataArray();
        gd.lda = new LevelDataArray();
        gd.uda = new UnitDataArray();
        gd.sda = new SkillDataArray();
        gd.ida = new ItemDataArray();
        gd.gbda = new GameBackgroundDataArray();
        gd.spda = new SpriteDataArray();
        gd.tda = new TriggerDataArray();
        gd.auda = new AudioDataArray();
        gd.gatd = new GameAttributeData();
        TriggerData td = new TriggerData { name = "游戏初始化", eventData = new EventDataArray(), actionData = new ActionDataArray() };
        td.eventData.fdArray = new[] { new FunctionData { type = "E", declaringType = "Game", name = "E_GameStart" } };
        FunctionData create = new FunctionData { type = "A" };
        // CreatePlayerUnit is found by name through reflection, so renaming it breaks this lookup
        // at run time, not the build.
        create.Set(typeof(SystemFunction).GetMethod("CreatePlayerUnit"));
        td.actionData.fdArray = new[] { create };
        gd.tda.AddData(td);
        // LoadData runs only after every array and the trigger are in place.
        gd.LoadData(true);
        return gd;
    }

    // The game: origin at (1.28, 1.28) over a row of bricks, spikes on the left, the exit (SK_Win) at x 5.12.
    public static string MakeGame(string dataFolder, Action<GameData> edit = null)
    {
        // Tests share one process, so engine state left by an earlier test is cleared before the
        // data folder changes.
        EngineLoop.Reset();
        Application.SetDataFolder(dataFolder);
        GameData gd = NewGameData();
        // The archive slots depend on this: ChooseGame ends by clicking Archive1, and continuing
        // from the archive needs the saved slot.
        gd.gatd.useGameArchive = true;
        LevelData ld = new LevelData { isInit = true, name = "Level - 1" };
        var puds = new List<PlaceUnitData> { Pud("Origin", 1.28f, 1.28f), Pud("Spikes", 0f, 1.28f), Pud("Exit", 5.12f, 1.28f) };
        // Twelve bricks 0.64 apart run from x 0 to 7.04 (11 × 0.64), so both the spikes at 0 and
        // the exit at 5.12 stand on ground.
        for (int i = 0; i < 12; i++) puds.Add(Pud("Brick", i * 0.64f, 0.64f));
        ld.puda = new PlaceUnitDataArray { pudArray = puds.ToArray() };
        gd.lda.AddData(ld);
        // The edit runs before the ids, file name and save, so whatever it changes is written into
        // the game file.
        edit?.Invoke(gd);
        gd.egid.id = Tool.GetGuid(null);
        // Both info records carry the same id.
        gd.gid.id = gd.egid.id;
        gd.gid.SetFileName("Play");
        // This matches the "Origin" unit at (1.28, 1.28), which the tests expect the player to
        // start from.
        gd.od = new OriginData { originPos = VectorData.Create(new Vector3(1.28f, 1.28f, 0f)) };
        gd.lda.Save();
        GameEditor.JsonToGameFile(Data.GameFileSavePath, gd.gid.GetFileName(), GameEditor.GameDataToJson(gd));
        // Full path of the written file; one test moves it and another loads it directly.
        return Data.GameFileSavePath + "/" + gd.gid.GetFileName();
    }

    public static PlaceUnitData Pud(string type, float x, float y)
    {
        return new PlaceUnitData { type = type, ID = Tool.GetID(typeof(UnitData)), pos = VectorData.Create(new Vector3(x, y, 0f)) };
    }

    // Main menu → game hall → "我的游戏" → the game → start → first archive slot.
    public static readonly string[] ChooseGame =
    {
        "click 开始游戏", "step 30", "click 我的游戏", "step 10", "click AG_Play", "step 10", "click 确定", "step 10",
        "click Confirm", "step 10", "click GameHall/GameInfo/StartGame", "step 10", "click Archive1", "step 60",
    };

    public static string[] Screens(params string[][] parts)
    {
        var all = new List<string>();
        foreach (var p in parts) all.AddRange(p);
        // Every script ends with quit so the host exits and Run returns its exit code.
        all.Add("quit");
        return all.ToArray();
    }

    [Fact]
    public void ChosenGame_Runs_HoldRightReachesExit_AndWins()
    {
        string data = HostProcess.NewDataFolder();
        MakeGame(data);
        var (code, output) = HostProcess.Run(data, Screens(ChooseGame, new[] { "show", "key down RightArrow", "step 80", "key up RightArrow", "show", "key down E", "key up E", "step 10", "show" }));
        Assert.Equal(0, code);
        // Each "show" prints one block starting with "scene: ", so s[0] is the output before the
        // first show and s[1] is the first screen.
        string[] s = output.Split("scene: ");
        Assert.StartsWith("Game", s[1]);
        Assert.Contains("Resources/Gold/Text: 0", s[1]);
        Assert.Contains("Resources/Death/Text: 0", s[1]);
        Assert.Contains("Resources/Time/Text:", s[1]);
        Assert.DoesNotContain("按下 [E] 键通关", s[1]);
        Assert.DoesNotContain("VirtualKeys", s[1]);// the phone's keys are not on the desktop player
        Assert.Contains("按下 [E] 键通关", s[2]);
        Assert.DoesNotContain("UI_WinPanel", s[2]);
        Assert.Contains("UI_WinPanel(Clone)/Label: 胜利！", s[3]);
        Assert.Contains("最终评分：", s[3]);
    }

    // The phone player (its games in the persistent folder): the virtual keys alone jump, walk to the exit and win.
    [Fact]
    public void PhonePlayer_VirtualKeysOnly_JumpWalkAndInteractToWin()
    {
        string data = HostProcess.NewDataFolder();
        // The phone player lists its games from this folder, not from the desktop game folder.
        string game = MakeGame(data), phoneGames = Path.Combine(data, "Persistent", "GameFile", "我的游戏");
        Directory.CreateDirectory(phoneGames);
        // Moving the file (rather than copying it) leaves the phone folder as the only place the
        // game can be found.
        Directory.Move(game, Path.Combine(phoneGames, Path.GetFileName(game)));
        var (_, output) = HostProcess.RunPhone(data, Screens(ChooseGame, new[] { "show", "press 跳跃", "step 10", "show", "release 跳跃", "step 60",
            "press 右", "step 80", "release 右", "press 交互", "release 交互", "step 10", "show" }));
        string[] s = output.Split("scene: ");
        Assert.Contains("VirtualKeys/Right/Text: 右", s[1]);
        Assert.Contains("VirtualKeys/Interaction/Text: 交互", s[1]);
        Assert.DoesNotContain("VirtualKeys/Up/", s[1]);// up and down keys come with 使用十字按键 only
        // The player starts at the origin x, with y 1.26 being the brick top 0.96 plus half of its
        // 0.6 height.
        Assert.Equal("1.28, 1.26", PlayerAt(s[1]));
        // While 跳跃 is held, the player rises above 2, at least 0.74 over the ground.
        Assert.True(float.Parse(PlayerAt(s[2]).Split(", ")[1]) > 2f, PlayerAt(s[2]));
        Assert.Contains("UI_WinPanel(Clone)/Label: 胜利！", s[3]);
    }

    [Fact]
    public void Player_Runs_Jumps_AndLandsOnTheGround()
    {
        string data = HostProcess.NewDataFolder();
        string path = MakeGame(data);
        // Running in this process lets the test read the player's Transform directly instead of
        // parsing screens.
        HostProcess.StartInProcess(data);
        GameInfo gi = GameInfo.Create(path);
        gi.gid.LocalPath = path;
        Game.LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, GameMode.None);
        Host.Run("step 40");
        Transform p = Unit.GetPlayerUnit().transform;
        Assert.Equal(1.28f, p.position.x, 2);
        float ground = p.position.y;
        Assert.Equal(1.26f, ground, 2);// stands on the bricks (top 0.96) with half its 0.6 height

        Host.Run("key down RightArrow");
        Host.Run("step 20");
        Host.Run("key up RightArrow");
        // Twenty steps of holding right move the player from 1.28 to past 2.2.
        Assert.True(p.position.x > 2.2f, "moved right: " + p.position.x);
        Assert.Equal(ground, p.position.y, 2);

        Host.Run("key down Space");
        Host.Run("step 10");
        Assert.True(p.position.y > ground + 1f, "rose: " + p.position.y);
        Host.Run("step 30");
        Host.Run("key up Space");
        Host.Run("step 60");
        Assert.Equal(ground, p.position.y, 2);
        Host.Run("quit");
        // The in-process run leaves engine state that would otherwise carry over into the next
        // test.
        EngineLoop.Reset();
        // the program has ended; the next one started in this process is not quitting (NetManager.GetInstance works again)
        typeof(GameManager).GetField("isQuit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

    [Fact]
    public void Spikes_KillThePlayer_ReviveKeyBringsItBack_AndTheDeathLimitEndsTheGame()
    {
        string data = HostProcess.NewDataFolder();
        MakeGame(data);
        // Holding left for 40 steps carries the player from 1.28 onto the spikes at x 0.
        var (code, output) = HostProcess.Run(data, Screens(ChooseGame, new[] { "key down LeftArrow", "step 40", "key up LeftArrow", "show", "key down R", "key up R", "step 60", "show" }));
        Assert.Equal(0, code);
        string[] s = output.Split("scene: ");
        Assert.Contains("死亡了", s[1]);
        Assert.Contains("Resources/Death/Text: 1", s[2]);
        Assert.DoesNotContain("死亡了", s[2]);

        data = HostProcess.NewDataFolder();
        // With a death limit of 1, the first death on the spikes ends the game.
        MakeGame(data, gd => gd.gatd.maxDeath = 1);
        (code, output) = HostProcess.Run(data, Screens(ChooseGame, new[] { "key down LeftArrow", "step 40", "key up LeftArrow", "step 10", "show" }));
        Assert.Contains("UI_Over(Clone)/Label: 游戏失败", output);
    }

    [Fact]
    public void EscMenu_QuitsToTheMainMenu_AndChoosingTheGameAgainContinuesFromTheArchive()
    {
        string data = HostProcess.NewDataFolder();
        MakeGame(data);
        var (code, output) = HostProcess.Run(data, Screens(ChooseGame,
            new[] { "key down LeftArrow", "step 40", "key up LeftArrow", "key down R", "key up R", "step 10", "key down Escape", "key up Escape", "show", "click 返回主菜单", "step 30", "show" },
            ChooseGame, new[] { "step 30", "show" }));
        Assert.Equal(0, code);
        string[] s = output.Split("scene: ");
        Assert.Contains("UI_Menu(Clone)/ReturnButton/Text: 返回主菜单", s[1]);
        Assert.StartsWith("MainMenu", s[2]);
        Assert.StartsWith("Game", s[3]);
        Assert.Contains("Resources/Death/Text: 1", s[3]);
    }

    /// <summary>
    /// Returns the "x, y" text after " at " on the first player sprite line of a screen.
    /// </summary>
    static string PlayerAt(string screen) => screen.Split('\n').First(l => l.Contains("/Player/Sprite [sprite]:")).Split(" at ")[1];

    [Fact]
    public void Jump_FromTheHost_ThePlayerRisesAndLands()
    {
        string data = HostProcess.NewDataFolder();
        MakeGame(data);
        var (_, output) = HostProcess.Run(data, Screens(ChooseGame, new[] { "show", "key down Space", "step 10", "show", "step 30", "key up Space", "step 60", "show" }));
        string[] s = output.Split("scene: ");
        Assert.Equal("1.28, 1.26", PlayerAt(s[1]));
        Assert.True(float.Parse(PlayerAt(s[2]).Split(", ")[1]) > 2f, PlayerAt(s[2]));
        Assert.Equal("1.28, 1.26", PlayerAt(s[3]));
    }

    [Fact]
    public void EscMenu_PausesTheGame_ContinueResumes_AndRestartPutsThePlayerBackAtTheOrigin()
    {
        string data = HostProcess.NewDataFolder();
        MakeGame(data);
        var (_, output) = HostProcess.Run(data, Screens(ChooseGame, new[] { "key down RightArrow", "step 10", "key up RightArrow", "key down Escape", "key up Escape", "show",
            "key down RightArrow", "step 60", "key up RightArrow", "show", "click 继续", "key down RightArrow", "step 10", "key up RightArrow", "show",
            "key down Escape", "key up Escape", "click 重新开始", "step 30", "show" }));
        string[] s = output.Split("scene: ");
        Assert.Contains("UI_Menu(Clone)/RestartButton/Text: 重新开始", s[1]);
        Assert.Equal(PlayerAt(s[1]), PlayerAt(s[2]));// paused: the held key moves nothing, the clock stands
        Assert.Contains("Resources/Time/Text: 1\n", s[2]);
        Assert.DoesNotContain("UI_Menu", s[3]);
        // After being paused, the player must advance more than 0.3 in x to show that 继续 released
        // the pause.
        Assert.True(float.Parse(PlayerAt(s[3]).Split(", ")[0]) > float.Parse(PlayerAt(s[2]).Split(", ")[0]) + 0.3f, PlayerAt(s[3]));
        Assert.StartsWith("Game", s[4]);
        Assert.Equal("1.28, 1.26", PlayerAt(s[4]));
    }

    // The official world (installed by the 世界 button): its first entrance (WL_1) opens level 1; won (over the spikes to
    // the exit) → 返回 banks into the world's archive: the level's 6 stars, its grade over the entrance, the second entrance
    // (led by the first) unlocked. After a restart the world shows the same and the second entrance opens level 2, where
    // dying on the spikes earns 初见杀 (the first death in an official level).
    [Fact]
    public void WorldLevel_Won_BanksIntoTheWorldArchive_KeptAfterARestart()
    {
        string data = HostProcess.NewDataFolder();
        // (the start-up connection ends first, in the menu: ~6 s of real-time frames)
        string[] toWorld = { "step 400", "click 世界", "step 60", "click UI_GameInfoBox(Clone)/Select", "step 60", "show" };
        var (_, output) = HostProcess.Run(data, Screens(toWorld, new[] { "key down RightArrow", "step 40", "key up RightArrow", "key down E", "key up E", "step 60",
            "key down RightArrow", "step 30", "key down Space", "step 40", "key up Space", "step 60", "key up RightArrow", "key down E", "key up E", "step 10", "show",
            "click 返回", "step 120", "show" }));
        string[] s = output.Split("scene: ");
        Assert.Contains("GameLoader/Sprite [sprite]: window at 3.2, 1.28", s[1]);
        Assert.Contains("GameLoader/Sprite [sprite]: window_close at 5.12, 1.28", s[1]);// led by level 1, not yet won
        Assert.Contains("Resources/Star/Text: 0\n", s[1]);
        Assert.Contains("UI_WinPanel(Clone)/NextButton/Text: 下一关", s[2]);
        Assert.Contains("Level - 1/Exit/Sprite", s[2]);
        // This is the world screen after 返回, showing the state just banked.
        string banked = s[3];
        (_, output) = HostProcess.Run(data, Screens(toWorld, new[] { "key down RightArrow", "step 30", "key up RightArrow", "key down E", "key up E", "step 60",
            "key down RightArrow", "step 80", "key up RightArrow", "step 10", "show" }));
        s = output.Split("scene: ");
        // The screen right after banking and the screen after a fresh start must show the same
        // banked state.
        foreach (string world in new[] { banked, s[1] })
        {
            Assert.Contains("Resources/Star/Text: 6\n", world);
            // The occurrence count is the number of split pieces minus one, so exactly one
            // entrance shows a grade.
            Assert.Equal(1, world.Split("UI_FloatingText(Clone)/Text: [ S ]").Length - 1);
            Assert.Contains("GameLoader/Sprite [sprite]: window at 5.12, 1.28", world);
        }
        Assert.Contains("Resources/Death/Text: 1", s[2]);
        Assert.Contains("UI_UnlockFrame_New(Clone)/Text: 初见杀", s[2]);
    }
}
