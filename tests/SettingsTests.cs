/*
 * Drives settings, skins, achievements and replays in two ways: scripted host commands (click,
 * key, type, step, show, quit) run in a child process whose "scene: " dumps are read back, or
 * in-process with EngineLoop stepped by hand and objects inspected directly. Tests that check
 * persistence run a second process on the same data folder, so only what was saved can reappear.
 * StartEmptyGame builds the bare editor-style game shared by the skin, achievement and in-process
 * replay tests. Positions and DistanceToPath turn the printed sprite positions into a path and
 * compare a replay ghost against it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Settings (key bindings, extended settings), skins, achievements and replays.
public class SettingsTests
{
    /// <summary>
    /// The text before the first "scene: " is whatever came before any "show", so i = 1 is the
    /// first dump, i = 2 the second, and so on.
    /// </summary>
    static string Screen(string output, int i) { return output.Split("scene: ")[i]; }

    [Fact]
    public void Settings_RebindJumpAndSwitches_StayAfterRestart()
    {
        string data = HostProcess.NewDataFolder();
        // Clicking Keys/Jump and then pressing X rebinds Jump. Clicking 录像 flips the REC toggle,
        // which the second run reads as off, and 120 is typed into the auto-backup field.
        var (code, _) = HostProcess.Run(data, "click 设置", "click Keys/Jump", "key down X", "key up X", "click 确定",
            "click 录像", "type AutoBackup/InputField 120", "click 关闭", "quit");
        Assert.Equal(0, code);
        // A new process on the same data folder, so these values can only come from what the first
        // run saved.
        var (_, output) = HostProcess.Run(data, "click 设置", "show", "quit");
        string screen = Screen(output, 1);
        // The trailing "\n" makes the match exact: "X" alone, not a key name that only starts with
        // X. Left is checked so that only the rebound key is shown to have changed.
        Assert.Contains("Keys/Jump/KeyText: X\n", screen);
        Assert.Contains("Keys/Left/KeyText: LeftArrow\n", screen);
        Assert.Contains("REC [toggle]: off", screen);
        Assert.Contains("AutoBackup/InputField [input]: 120", screen);
    }

    [Fact]
    public void Settings_ReboundKeyIsWhatThePlayerInputJumpsWith()
    {
        EngineLoop.Reset();
        Application.SetDataFolder(HostProcess.NewDataFolder());
        // The menu is built by hand in a fresh engine, with no host scene, so a Canvas object is
        // made before UI_SetMenu.Create.
        new GameObject("Canvas", typeof(RectTransform));
        UI_SetMenu.Create();
        // Each UI action below is followed by one frame step, so the engine processes it before
        // the next action reads its result.
        EngineLoop.Step(Host.FrameTime);
        Object.FindObjectsOfType<Button>().First(b => b.name == "Jump").onClick.Invoke();
        EngineLoop.Step(Host.FrameTime);
        // X is held for exactly one frame and then released; the key-mapping dialog takes that key
        // as the new binding before confirm is invoked.
        Input.SetKey(KeyCode.X, true);
        EngineLoop.Step(Host.FrameTime);
        Input.SetKey(KeyCode.X, false);
        Object.FindObjectOfType<UI_KeyMapping>().confirmButton.onClick.Invoke();
        EngineLoop.Step(Host.FrameTime);
        Object.FindObjectOfType<UI_SetMenu>().closeButton.onClick.Invoke();
        EngineLoop.Step(Host.FrameTime);

        var got = new List<ControlKey>();
        PlayerInput pi = PlayerInput.Create(0);
        // Only events with state 0 are recorded, so got lists one ControlKey per event of that
        // state.
        pi.E_Input += (ck, state) => { if (state == 0) got.Add(ck); };
        // Space, the old Jump key, is held first and must produce nothing. It stays held while X
        // is pressed, so the single Jump below comes from X.
        Input.SetKey(KeyCode.Space, true);
        EngineLoop.Step(Host.FrameTime);
        pi.Update();
        Assert.Empty(got);
        Input.SetKey(KeyCode.X, true);
        EngineLoop.Step(Host.FrameTime);
        pi.Update();
        Assert.Equal(new[] { ControlKey.Jump }, got);
        // The "[Key]Player1" pref holds the key names joined by '&', indexed by ControlKey, so the
        // Jump slot reads "X".
        Assert.Equal("X", PlayerPrefs.GetString("[Key]Player1").Split('&')[(int)ControlKey.Jump]);
        Input.SetKey(KeyCode.X, false);
        Input.SetKey(KeyCode.Space, false);
        // Restores Space in the first KeyManager entry, so later tests run in this process jump
        // with Space again.
        KeyManager.GetInstance().list[0].kcaArray[(int)ControlKey.Jump] = new KeyCodeArray(KeyCode.Space);
    }

    [Fact]
    public void Settings_ReboundJumpKey_JumpsInAChosenGame()
    {
        string data = HostProcess.NewDataFolder();
        PlayTests.MakeGame(data);
        HostProcess.StartInProcess(data);
        // Screens appends "quit"; [..^1] drops it, so the in-process host stays in the chosen game
        // for the checks below.
        foreach (string c in PlayTests.Screens(new[] { "click 设置", "click Keys/Jump", "key down X", "key up X", "click 确定", "click 关闭" }, PlayTests.ChooseGame)[..^1]) Host.Run(c);
        Transform p = Unit.GetPlayerUnit().transform;
        float ground = p.position.y;
        Host.Run("key down Space");
        Host.Run("step 10");
        Host.Run("key up Space");
        // Ten frames on Space leave the player's height unchanged, because Space no longer jumps.
        Assert.Equal(ground, p.position.y, 2);
        Host.Run("key down X");
        Host.Run("step 10");
        Host.Run("key up X");
        Assert.True(p.position.y > ground + 1f, "rose: " + p.position.y);
        // Puts Space back as the Jump key, as the test above does.
        KeyManager.GetInstance().list[0].kcaArray[(int)ControlKey.Jump] = new KeyCodeArray(KeyCode.Space);
    }

    [Fact]
    public void Skins_LockedByLevelIsRefused_OpenOneApplies()
    {
        string data = HostProcess.NewDataFolder();
        // The second click selects Player_Kid, whose box shows the level requirement, and quit
        // follows without any other skin being applied.
        var (_, output) = HostProcess.Run(data, "click 皮肤", "click Player3", "click >", "show", "click Player_Kid", "quit");
        Assert.Contains("Grid/UI_SkinBox(Clone)/Button/Text: 成就等级需到达 / Lv 1", Screen(output, 1));
        // The folder is pointed at the child's data so InternalData reads what that process saved.
        // Player3 is still stored, so the locked skin did not replace it.
        Application.SetDataFolder(data);
        Assert.Equal("Player3", InternalData.Load<string>("[GameSkin]"));
    }

    [Fact]
    public void Skins_TheAppliedSkinAndColourAreThePlayersInTheGame()
    {
        GameSkinManager.GameSkin gs = GameSkinManager.GetInstance().GSList.First(x => x.name == "Player3");
        gs.SetColor(Color.red);
        GameSkinManager.GetInstance().SetCurrentGameSkin(gs);
        Unit player = StartEmptyGame();
        AnimationData ad = player.ua.GetAnimationData();
        // The current skin is cleared before the asserts, so a failing assert cannot leave Player3
        // set for later tests.
        GameSkinManager.GetInstance().SetCurrentGameSkin(null);
        Assert.Equal("Player3", ad.name);
        Assert.Equal(Color.red, ad.GetColor());
    }

    [Fact]
    public void Achievements_DyingInAnOfficialLevel_UnlocksDeathWithPopUp()
    {
        Unit player = StartEmptyGame();
        // Placing the game file under a folder named 官方 is what lets the death below count for the
        // official-level achievement.
        GameData.GetInstance().gid.SetFilePath(Path.Combine(HostProcess.NewDataFolder(), "官方", "AG_Test"));
        player.Kill();
        // Five frames let the kill add to the Death resource and open the unlock pop-up. The 200
        // frames further down are long enough for the pop-up to close by itself.
        EngineLoop.Run(5, Host.FrameTime);
        Assert.Equal(1, GameResourceManager.GetResourceData("Death").value);
        UI_UnlockFrame_New f = Object.FindObjectOfType<UI_UnlockFrame_New>();
        Assert.Equal("初见杀", f.text.text);
        Assert.True(InternalData.Load<GlobalArchive.AchievementData>("[AchievementData]").GetAchievementInfo("Death").isUnlock);
        EngineLoop.Run(200, Host.FrameTime);
        Assert.Null(Object.FindObjectOfType<UI_UnlockFrame_New>());
    }

    [Fact]
    public void Achievements_UnlockOnlyAtMaxValue_ValueNeverDrops_ExhibitWidget()
    {
        EngineLoop.Reset();
        Application.SetDataFolder(HostProcess.NewDataFolder());
        new GameObject("Canvas", typeof(RectTransform));
        AchievementSystem asys = AchievementSystem.GetInstance();
        // Setting 5 after 9999 leaves the value at 9999, and no pop-up appears at 9999. Adding 1
        // reaches the unlock, and only then is the pop-up shown.
        asys.SetValue("Money", 9999);
        asys.SetValue("Money", 5);
        EngineLoop.Step(Host.FrameTime);
        Assert.Null(Object.FindObjectOfType<UI_UnlockFrame_New>());
        AchievementSystem.AchievementInfo ai = asys.GetLocalAchievement().GetAchievementInfo("Money");
        Assert.Equal(9999, ai.value);
        asys.AddValue("Money", 1);
        EngineLoop.Step(Host.FrameTime);
        Assert.Equal("有钱人", Object.FindObjectOfType<UI_UnlockFrame_New>().text.text);

        asys.AddExhibit(ai);
        EngineLoop.Step(Host.FrameTime);
        // Exhibiting an achievement creates a UI_Widget named after its id. Removing it destroys
        // the widget and drops the id from the saved exhibit list.
        Assert.Equal("Money", Object.FindObjectOfType<UI_Widget>().name);
        Assert.True(ai.IsExhibit);
        asys.RemoveExhibit(ai);
        EngineLoop.Step(Host.FrameTime);
        Assert.Null(Object.FindObjectOfType<UI_Widget>());
        Assert.DoesNotContain("Money", InternalData.Load<GlobalArchive.AchievementData>("[AchievementData]").eaiList);
    }

    // A game as the editor makes it (player created by the "游戏初始化" trigger) with one empty level, in the game scene.
    static Unit StartEmptyGame()
    {
        EngineLoop.Reset();
        HostProcess.StartInProcess(HostProcess.NewDataFolder());
        GameData gd = PlayTests.NewGameData();
        // The id "g1" is what Replay_RecordedRunPlaysBackAsGhostOnTheSamePath passes to
        // UnitRECManager.Get to fetch the recording.
        gd.gid.id = "g1";
        gd.od = new OriginData { originPos = VectorData.Create(new Vector3(2, 1, 0)) };
        // An empty placement array leaves only the level itself, so the player lands at the origin
        // (2, 1) on nothing that any test placed.
        gd.lda.AddData(new LevelData { isInit = true, name = "Level - 1", puda = new PlaceUnitDataArray { pudArray = new PlaceUnitData[0] } });
        Scene.LoadGameScene();
        EngineLoop.Run(5, Host.FrameTime);
        // the game reports the art this bare game lacks in info boxes that pause it; the player closes them
        for (UI_InfoBox ib; (ib = Object.FindObjectOfType<UI_InfoBox>()) != null; EngineLoop.Run(2, Host.FrameTime))
            ib.confirmButton.onClick.Invoke();
        return Unit.GetPlayerUnit();
    }

    // The sprite positions "show" prints for the objects whose path ends so (e.g. "Level - 1/Player/Sprite").
    static List<Vector2> Positions(string output, string path)
    {
        // Takes the text after the last " at ", splits it at ", ", and parses both parts with the
        // invariant culture. For example, "… at 1.28, 1.26" gives (1.28, 1.26).
        return output.Split('\n').Where(l => l.Contains(path + " [sprite]:")).Select(l => l.Substring(l.LastIndexOf(" at ") + 4).Split(", "))
            .Select(xy => new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture))).ToList();
    }

    static float DistanceToPath(Vector2 p, List<Vector2> path)
    {
        float best = float.MaxValue;
        // For each segment a→b, p is projected onto it, with t clamped to [0, 1], and the distance
        // to that point is kept if it is smaller. For example, p = (1, 1) against (0, 0)–(2, 0)
        // gives t = 0.5, the point (1, 0), and distance 1. A zero-length segment uses a. A path of
        // fewer than two points returns float.MaxValue.
        for (int i = 1; i < path.Count; i++)
        {
            Vector2 a = path[i - 1], ab = path[i] - a;
            float t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            best = Mathf.Min(best, (a + ab * t - p).magnitude);
        }
        return best;
    }

    [Fact]
    public void Replay_AWonRunIsUploaded_AndThePlaybackModeReplaysItAsAGhostOnTheSamePath()
    {
        string data = HostProcess.NewDataFolder(), storeDir = HostProcess.NewDataFolder();
        PlayTests.MakeGame(data);
        GameInfoData gid = GameData.GetInstance().gid;
        Store store = new Store(storeDir);// the game is on the server (as if its author had uploaded it)
        store.games[gid.id] = new Store.Game { id = gid.id, gidJson = XJson.ToJson(new JsonData { type = "GameInfoData", id = gid.id, json = XJson.ToJson(gid) }) };
        store.Save();
        GameServer server = new GameServer(storeDir);
        // Port 0 lets the server take a free port; server.Port reports the one it got, and the
        // host is pointed at it.
        server.Start(0);
        var play = new List<string> { "step 180", "click 取消" };
        play.AddRange(PlayTests.ChooseGame);
        play.AddRange(new[] { "show", "key down RightArrow", "step 5", "show", "key down Space" });
        // A dump every 5 frames while jumping right gives the recorded path enough points for the
        // ghost to be compared against.
        for (int i = 0; i < 14; i++) play.AddRange(new[] { "step 5", "show" });
        play.AddRange(new[] { "key up Space", "key up RightArrow", "step 20", "show", "key down E", "key up E", "step 60", "show", "click 确定", "step 30",
            "click 返回", "step 60", "click Right/Confirm", "click GameHall/GameInfo/GameMode", "click 录像回放", "click GameHall/GameInfo/StartGame", "step 60",
            "click UI_RankingList(Clone)/Grid/UI_RankingListInfo(Clone)", "click 选择", "step 60", "show" });
        for (int i = 0; i < 30; i++) play.AddRange(new[] { "step 5", "show" });
        play.Add("quit");
        var (code, output) = HostProcess.RunOnline(data, "127.0.0.1:" + server.Port, play.ToArray());
        server.Stop();
        Assert.Equal(0, code);
        // Everything before the first 上传成功！ belongs to the played run and everything after it to
        // the replay, so two parts also prove the upload happened.
        string[] s = output.Split("上传成功！", 2);
        Assert.Equal(2, s.Length);
        List<Vector2> path = Positions(s[0], "Level - 1/Player/Sprite");
        // Only dumps after 加载录像回放结束 are searched, so ghost positions printed before the playback
        // loaded are ignored.
        string replay = s[1].Substring(s[1].IndexOf("加载录像回放结束"));
        List<Vector2> ghost = Positions(replay, "Level - 1/UnitPlayback(Clone)");
        Assert.True(path.Max(p => p.y) > path[0].y + 1f && path[^1].x > 5f, "jumped and reached the exit");
        Assert.True(ghost.Count > 10, "ghost seen " + ghost.Count + " times");
        // Each ghost point must lie within 0.15 of the polyline through the run's positions, not
        // merely near one sampled point.
        Assert.All(ghost, g => Assert.True(DistanceToPath(g, path) < 0.15f, g + " off the path"));
        Assert.True(ghost.Max(g => g.y) > path[0].y + 1f && (ghost[^1] - path[^1]).magnitude < 0.15f, "the ghost jumped and ended where the run ended");
        Assert.Contains("Level - 1/UnitPlayback(Clone)/Player/Sprite", replay);// the player is carried by the ghost
    }

    [Fact]
    public void Replay_RecordedRunPlaysBackAsGhostOnTheSamePath()
    {
        Unit player = StartEmptyGame();
        var path = new List<Vector2>();
        Input.SetKey(KeyCode.RightArrow, true);
        // 60 frames holding RightArrow, then 30 frames after release. Every frame's position is
        // kept, so the ghost can be matched point by point.
        for (int i = 0; i < 60; i++) { EngineLoop.Step(Host.FrameTime); path.Add(player.GetPos()); }
        Input.SetKey(KeyCode.RightArrow, false);
        for (int i = 0; i < 30; i++) { EngineLoop.Step(Host.FrameTime); path.Add(player.GetPos()); }
        Assert.True(path[^1].x - path[0].x > 1f);
        UnitREC urec = UnitRECManager.Get("g1");
        UnitRECInfo uri = UnitRECInfo.Create(new UserInfo { id = "u1", name = "P1" }, urec.GetURAS(-1));

        // The ghost replays the one recording. The loop stops once the ghost compares equal to
        // null, which the next assert shows happens when playback ends.
        UnitPlaybackManager.Create(new[] { uri }, 0);
        UnitPlayback ghost = Object.FindObjectOfType<UnitPlayback>();
        var ghostPath = new List<Vector2>();
        for (int i = 0; i < 300 && ghost != null; i++)
        {
            EngineLoop.Step(Host.FrameTime);
            // (Data.NullVector2 hides a paused ghost; before its first recorded step it stands at the origin)
            if (ghost != null && ghost.transform.position.x < 1000 && (Vector2)ghost.transform.position != Vector2.zero) ghostPath.Add(ghost.transform.position);
        }
        Assert.Null(Object.FindObjectOfType<UnitPlayback>());
        Assert.True(ghostPath.Count > 30);
        // Each kept ghost point must be within 0.2 of some recorded position, and both ends must
        // match, so the whole run was replayed.
        Assert.All(ghostPath, g => Assert.Contains(path, p => (p - g).magnitude < 0.2f));
        Assert.True((ghostPath[0] - path[0]).magnitude < 0.2f && (ghostPath[^1] - path[^1]).magnitude < 0.2f);
    }
}
