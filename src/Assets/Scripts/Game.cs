/*
 * Runs one play session in a Unity scene. It loads a game file, either directly or after a server
 * download, builds the levels and player units, and registers resource counters such as Gold,
 * Death and Time. It then tracks pause, death, revive, win and loss for that session. Static state
 * lives on across scene reloads, so Restart and ReGame can reload the scene and hand values to the
 * next instance. That state includes the load info gli, the cached archive data, the pause
 * counter, and the win and cheat flags. Awake stores the instance that static helpers reach
 * through GetInstance, and GameStart_ assigns gd, which SaveGame, AddPlayer and Win_Game
 * dereference. Networked actions are sent to the server or broadcast to all peers, and only the
 * host or an offline game runs them locally. Win_Game scores the run, shows the win panel and, for
 * a logged-in single player, uploads clearance info and then optionally the movement recording.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.IO.Compression;
/// <summary>
/// 游戏正在运行时使用的类
/// </summary>
[FunctionClassInfo(Name = "游戏", Index = 0)]
public class Game : MonoBehaviour
{
    /// <summary>
    /// Copied from gli.gameMode in Init. LoadGameResource and Win_Game branch on it: Competitive
    /// hides the shared counters, adds one counter per player and ranks players by score.
    /// </summary>
    public GameMode gameMode;//游戏模式
    /// <summary>
    /// Session clock. GameStart_ restores it from the cached archive time, SaveGame writes it back,
    /// LoadGameResource binds it to the "Time" resource, and StopTiming and StartTiming toggle its
    /// isPause.
    /// </summary>
    public GameTime gameTime;//游戏时间

    public CharacterUnit player;

    /// <summary>
    /// Set to true only at the end of GameStart_, after levels, resources and the E_GameStart event
    /// have been handled. It is exposed read-only through IsStart.
    /// </summary>
    private bool isStart;
    /// <summary>
    /// Set in Awake and cleared in OnQuit. Static helpers that dereference GetInstance() without a
    /// check assume a session is running.
    /// </summary>
    private static Game instance;
    /// <summary>
    /// The GameData of the running session, assigned in GameStart_ and nulled in OnQuit. OnQuit and
    /// AddPlayer return early while it is null.
    /// </summary>
    private GameData gd;

    //硬件切换检测
    private int changeCount;
    /// <summary>
    /// Wall-clock time at which the previous timing window closed. default(DateTime) means no
    /// window has closed yet, so the first window only records a time.
    /// </summary>
    private DateTime changeDT;
    /// <summary>
    /// Set when a single frame took more than 0.5 unscaled seconds. It closes the current window
    /// without measuring it.
    /// </summary>
    private bool changeCancel;
    /// <summary>
    /// Unscaled frame time accumulated in the current window. The window closes once this exceeds 3
    /// seconds.
    /// </summary>
    private float changeTime;
    /// <summary>
    /// Running sum of the gap between wall-clock time and accumulated frame time over all windows.
    /// It is saved as the archive's ct and sent with clearance info.
    /// </summary>
    private float changeTime_T;

    /// <summary>
    /// Set by Ctrl+F12 in Update. Once true, SaveGame only writes when the game has an archive key.
    /// </summary>
    private bool clearGameArchive;

    /// <summary>
    /// World-record entry from the server game info. UpURECIB shows its name and time next to the
    /// new result.
    /// </summary>
    private WorldRecordInfo wri;

    /// <summary>
    /// When a handler is assigned, it replaces the default Over() call made when Time or Death
    /// reaches its maximum.
    /// </summary>
    public D_OnGameResourceReachMax De_OnGameResourceReachMax;

    /// <summary>
    /// Target level and position held between MovePlayerUnitToLevel and the deferred
    /// MovePlayerUnitToLevel_, which may run after a fade panel finishes.
    /// </summary>
    private static Level toLevel;
    private static Vector2 toLevelPos;
    /// <summary>
    /// Read by the InitLevel getter and consumed (set back to null) by CreateLevel.
    /// </summary>
    private static string initLevelID;
    /// <summary>
    /// Snapshot set by ReGame_Run. The GameArchiveData property prefers it, so LoadGameResource
    /// restores counters from it; GameStart_ clears it after E_GameStart.
    /// </summary>
    private static GameArchiveData initGameArchiveData;
    /// <summary>
    /// Backing field of CacheGameArchiveData. Null means the next read re-binds it to GameData's
    /// Gad; Init sets it to null at every start.
    /// </summary>
    private static GameArchiveData cacheGameArchiveData;

    /// <summary>
    /// Speed that Recovery_ restores when the pause count drops to zero. Only SetGameSpeed changes
    /// it.
    /// </summary>
    private float timeScale = 1f;

    /// <summary>
    /// True from ReGame_Run until the next GameStart_ resets it. While true, ReGame ignores
    /// repeated requests, and OnQuit neither raises useServerSave nor keeps the archive's recording
    /// uri.
    /// </summary>
    public static bool isReGame = false;
    /// <summary>
    /// Data.NullVector2 means unset. CreatePlayerUnit copies any other value into Gad.InitPoint and
    /// then resets this field to unset.
    /// </summary>
    private static Vector2 initPoint = Data.NullVector2;

    /// <summary>
    /// 一个委托
    /// </summary>
    public delegate void D_GameEvent();
    /// <summary>
    /// Handler type for De_OnGameResourceReachMax; it receives the resource that hit its limit.
    /// </summary>
    public delegate void D_OnGameResourceReachMax(GameResourceData grd);
    /// <summary>
    /// 游戏开始时的回调
    /// </summary>
    [FunctionInfo(Name = "游戏开始")]
    public static event D_GameEvent E_GameStart;
    /// <summary>
    /// 游戏结束时的回调
    /// </summary>
    public event D_GameEvent E_GameEnd;


    /// <summary>
    /// 游戏暂停时的回调
    /// </summary>
    [FunctionInfo(Name = "游戏暂停")]
    public static event D_GameEvent E_GamePause;
    /// <summary>
    /// 游戏恢复时的回调
    /// </summary>
    [FunctionInfo(Name = "游戏恢复")]
    public static event D_GameEvent E_GameRecovery;

    /// <summary>
    /// 所有玩家死亡的sk列表
    /// </summary>
    public List<Skill> allPlayerDeathSKList = new List<Skill>();

    /// <summary>
    /// 玩家重生的sk列表
    /// </summary>
    public List<Skill> playerReviveSKList = new List<Skill>();

    /// <summary>
    /// 玩家死亡时的回调
    /// </summary>
    [FunctionInfo(Name = "玩家死亡", Type = "E", Explain = "玩家角色死亡时运行")]
    public static event D_GameEvent E_PlayerDeath;
    /// <summary>
    /// 所有玩家死亡时的回调
    /// </summary>
    [FunctionInfo(Name = "所有玩家死亡", Type = "E", Explain = "所有玩家角色死亡时运行")]
    public static event D_GameEvent E_AllPlayerDeath;
    /// <summary>
    /// Registers a Skill whose OnAllPlayerDeath is called from OnPlayerDeath. Without a running
    /// instance it does nothing. The list accepts duplicates, so a skill added twice is called
    /// twice, and each Remove call drops one occurrence.
    /// </summary>
    public static void AddAllPlayerDeathSKCallback(Skill sk)
    {
        if (GetInstance() == null) { return; }
        GetInstance().allPlayerDeathSKList.Add(sk);
    }
    public static void RemoveAllPlayerDeathSKCallback(Skill sk)
    {
        if (GetInstance() == null) { return; }
        GetInstance().allPlayerDeathSKList.Remove(sk);
    }
    /// <summary>
    /// 玩家角色死亡时运行
    /// </summary>
    private void OnPlayerDeath()
    {
        isAllPlayerDeath = true;

        PlayerGroup apg = PlayerGroup.GetAllPlayer();

        deathPlayerCount = apg.list.Count;

        for (int i = 0; i < apg.list.Count; i++)
        {
            List<Unit> lu = apg.list[i].uc.list;
            for (int j = 0; j < lu.Count; j++)
            {
                if (lu[j].GetState(UnitStateType.Death) == null)
                {
                    isAllPlayerDeath = false;
                    deathPlayerCount--;
                }
            }
        }

        // E_PlayerDeath fires on every player unit death, while E_AllPlayerDeath fires only when
        // no living unit was found.
        if (E_PlayerDeath != null)
        {
            E_PlayerDeath();
        }
        if (isAllPlayerDeath && E_AllPlayerDeath != null)
        {
            E_AllPlayerDeath();
        }
        // The registered skills are told on each player unit death, whatever the flag above is.
        if (GetInstance() != null)
        {
            GetInstance().SendAllPlayerDeathEvent_SK();
        }
    }

    /// <summary>
    /// Walks by index so null entries can be removed in place. The i-- re-checks the element that
    /// shifted into slot i, so none is skipped.
    /// </summary>
    private void SendAllPlayerDeathEvent_SK()
    {
        for (int i = 0; i < allPlayerDeathSKList.Count; i++)
        {
            if (allPlayerDeathSKList[i] == null)
            {
                allPlayerDeathSKList.RemoveAt(i);
                i--;
                continue;
            }
            allPlayerDeathSKList[i].OnAllPlayerDeath();
        }
    }

    /// <summary>
    /// 玩家角色重生时的回调
    /// </summary>
    [FunctionInfo(Name = "玩家重生", Type = "E", Explain = "玩家角色重生时运行")]
    public static event D_GameEvent E_PlayerRevive;
    /// <summary>
    /// 所有玩家角色首次重生时的回调
    /// </summary>
    [FunctionInfo(Name = "第一个玩家重生", Type = "E", Explain = "所有玩家死亡后，第一个玩家重生时运行")]
    public static event D_GameEvent E_FirstPlayerRevive;

    /// <summary>
    /// Registers a Skill whose OnReGame is called on every player revive. It does nothing without a
    /// running instance, and duplicates are kept as for the death list.
    /// </summary>
    public static void AddPlayerReviveSKCallback(Skill sk)
    {
        if (GetInstance() == null) { return; }
        GetInstance().playerReviveSKList.Add(sk);
    }
    public static void RemovePlayerReviveSKCallback(Skill sk)
    {
        if (GetInstance() == null) { return; }
        GetInstance().playerReviveSKList.Remove(sk);
    }
    /// <summary>
    /// 发送玩家角色重生事件
    /// </summary>
    public static void SendPlayerReEvent()
    {
        if (isAllPlayerDeath && E_FirstPlayerRevive != null)
        {
            E_FirstPlayerRevive();
        }
        isAllPlayerDeath = false;
        if (E_PlayerRevive != null)
        {
            E_PlayerRevive();
        }
        if (GetInstance() != null)
        {
            GetInstance().SendPlayerReEvent_SK();
        }
    }

    /// <summary>
    /// Uses the same in-place null removal as SendAllPlayerDeathEvent_SK, then calls OnReGame on
    /// each remaining skill.
    /// </summary>
    private void SendPlayerReEvent_SK()
    {
        for (int i = 0; i < playerReviveSKList.Count; i++)
        {
            if (playerReviveSKList[i] == null)
            {
                playerReviveSKList.RemoveAt(i);
                i--;
                continue;
            }
            playerReviveSKList[i].OnReGame();
        }
    }
    /// <summary>
    /// 玩家跳跃时的回调
    /// </summary>
    [FunctionInfo(Name = "玩家跳跃", Type = "E", Explain = "玩家角色跳跃时运行")]
    public static event D_GameEvent E_PlayerJump;
    /// <summary>
    /// 发送玩家跳跃事件
    /// </summary>
    public static void OnPlayerJump()
    {
        if (E_PlayerJump != null)
        {
            E_PlayerJump();
        }
    }

    public bool IsStart
    {
        get
        {
            return isStart;
        }
    }

    /// <summary>
    /// Subscribes to the static resource-max event. OnDisable removes the handler, so a disabled
    /// Game is no longer called.
    /// </summary>
    private void OnEnable()
    {
        //注册事件
        GameResourceManager.E_OnGameResourceReachMax += OnGameResourceReachMax;
    }

    private void OnDisable()
    {
        //注销事件
        GameResourceManager.E_OnGameResourceReachMax -= OnGameResourceReachMax;

        // OnQuit is guarded by isQuit, so OnApplicationQuit followed by OnDisable saves only once.
        OnQuit();
    }

    private void OnApplicationQuit()
    {
        OnQuit();
    }

    /// <summary>
    /// Unless isServerQuit is set, the host broadcasts "[QuitGame]". A client that has already won
    /// sends "[QuitGame]" to the server and returns without leaving the scene. A client that has
    /// not won closes its connection. Every other path then loads "MainMenu".
    /// </summary>
    public static void Quit()
    {
        if (!isServerQuit)
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[QuitGame]"));
            }
            else if (NetManager.GetInstance().IsClient)
            {
                if (isWin)
                {
                    NetManager.GetInstance().SendToServer(NetMessage.Create("[QuitGame]"));
                    return;
                }
                else
                {
                    NetManager.GetInstance().Close();
                }
            }
        }

        Scene.LoadScene("MainMenu", 0.01f);
    }

    private bool isQuit = false;
    /// <summary>
    /// Runs once per instance: it saves, resets gd.tda, then clears instance and gd. After that,
    /// GetInstance returns null until another Game wakes.
    /// </summary>
    private void OnQuit()
    {
        if (isQuit) { return; }
        isQuit = true;
        if (gd == null) { return; }

        // The archive's recording uri survives only when a recorder exists, is not over time and
        // this is not a ReGame. Otherwise it is dropped before saving.
        if (urec != null && !urec.IsOvertime() && !isReGame)
        {
        }
        else
        {
            CacheGameArchiveData.uri = null;
        }

        // useServerSave is raised only around this one save and lowered straight after, so later
        // saves do not inherit it.
        if (!isReGame)
        {
            GameArchive.useServerSave = true;
        }
        SaveGame();
        GameArchive.useServerSave = false;

        if (gd != null)
        {
            // Undoes the gd.tda.RegisterEvent call that GameStart_ made.
            gd.tda.Init();
        }

        instance = null;
        gd = null;
    }

    /// <summary>
    /// Playback never saves, and nothing is saved until openSave, which AddPlayerUnit sets once a
    /// player unit exists. The method copies the resource values, the clock, changeCount and
    /// changeTime_T into the cache. It writes to disk only when the game has an archive key, or in
    /// world mode when the archive was not cleared and saving is enabled.
    /// </summary>
    public void SaveGame()
    {
        if (gli.gameMode == GameMode.Playback || !openSave)
        {
            return;
        }
        // grdList is filled at the end of LoadGameResource; before that the saved resource values
        // are left untouched.
        if (CacheGameArchiveData.grdList != null)
        {
            CacheGameArchiveData.grds = GameResourceManager.GetAllSaveResourceData(CacheGameArchiveData.grdList);
        }
        CacheGameArchiveData.time = gameTime.GetTime();
        CacheGameArchiveData.cc = changeCount;
        CacheGameArchiveData.ct = changeTime_T;
        if (gd.GameArchiveKey != null || (!clearGameArchive && saveGameArchive && gd.Gatd.isWorldMode))
        {
            Save();
        }
    }
    /// <summary>
    /// Writes unconditionally, skipping SaveGame's playback and openSave checks: the cache becomes
    /// gd.Gad and is passed to GameArchive.Save.
    /// </summary>
    public void Save()
    {
        gd.Gad = CacheGameArchiveData;
        GameArchive.Save(gd);
    }

    private void Awake()
    {
        // The latest Game to wake becomes the instance seen by every static helper.
        instance = this;
    }

    private void Start()
    {
        // Only reports missing game data; the session itself starts through GameStart.
        if (GameData.GetInstance() == null)
        {
            UI_InfoBox.Create("游戏加载失败！", "游戏文件不完整！");
            return;
        }
    }

    private void Start_()
    {
        // Reads the stored resolution settings and applies them.
        Data.ResolutionData rd = Data.GetResolutionData();
        Data.SetResolution(rd);
    }

    /// <summary>
    /// GameInfo parked while a download runs, so LoadGameDownCallback can resume with it.
    /// </summary>
    private static GameInfo gi;

    /// <summary>
    /// 载入游戏的搜寻方式
    /// </summary>
    /// <param name="id"></param>
    public static void LoadGame(string id)
    {
        // Looks up a game by id through the file selection panel, which passes the chosen GameInfo
        // to LoadGameCallback.
        GameFileFindInfo gffi = new GameFileFindInfo();
        gffi.id = id;
        UI_GameFielSelectPanel.CreateFind(gffi, LoadGameCallback);
    }
    /// <summary>
    /// 直接载入游戏
    /// </summary>
    /// <param name="gi"></param>
    public static void LoadGame(GameInfo gi, GameLoadInfo.GameLoadMode lm, GameMode gm)
    {
        // Returns without loading when there is no local file path.
        if (gi == null || gi.gid == null || gi.gid.LocalPath == null) { return; }

        string path = gi.gid.LocalPath;

        // World mode is handed over to GameWorld entirely and skips the scene set-up below.
        if (gm == GameMode.World)
        {
            gi.SetPathInfo(path);
            GameWorld.ToGameWorld(gi.filePath, gi.fileName, lm);
            return;
        }
        GameData gameGD = GameEditor.GameFileToGameData(path);

        Debug.Log(path + "___" + gameGD);
        // Attaches the saved archive array, or a new empty one when none loads, and selects slot 0
        // as the active archive.
        GameArchiveArrayData gaad = GameArchiveArray.Load(gameGD);

        if (gaad == null)
        {
            gaad = GameArchiveArrayData.Create();
        }
        gameGD.gameArchiveDataArray = gaad;
        gameGD.gameArchiveIndex = 0;
        //载入游戏场景
        GameWorld.gameWorldData = null;
        // The parsed GameData is stored on the object returned by LoadGameScene, and the load and
        // game modes go into the static gli that GameStart_ reads.
        Scene.LoadGameScene(null).gameGD = gameGD;
        //设置读取方式
        gli.loadMode = lm;
        gli.gameMode = gm;
    }
    /// <summary>
    /// 载入游戏
    /// </summary>
    /// <param name="gi"></param>
    public static void LoadGameCallback(GameInfo gi)
    {
        // Keeps gi in the static field so the download callback can call back in with it.
        if (gi == null || gi.gid == null) { return; }
        Game.gi = gi;
        if (gi.gid.LocalPath == null)
        {
            //文件不存在，下载文件
            gi.gid.LocalPath = Data.ServerDownloadPath + "/" + "AG_" + gi.gid.id;
            UI_ServerDownPanel sdp = UI_ServerDownPanel.Create(gi.gid.id, gi.gid.LocalPath, LoadGameDownCallback);
        }
        else
        {
            //载入游戏
            GameMode gm = GameMode.None;
            // World mode is chosen only when the archive info reports isWorldMode; every other
            // game loads with GameMode.None.
            if (gi.gad != null && gi.gad.isWorldMode)
            {
                gm = GameMode.World;
            }
            LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, gm);
        }
    }

    private static void LoadGameDownCallback(UI_ServerDownPanel sdp)
    {
        // LocalPath was set before the download started, so this second pass takes the load branch
        // instead of downloading again.
        LoadGameCallback(gi);
        gi = null;
    }


    /// <summary>
    /// Static, so it survives scene reloads. OnServerInfoLoadEnd skips auto-update for a server
    /// version already fetched during this run.
    /// </summary>
    private static int lastAutoUpdateVer = 0;
    /// <summary>
    /// Countdown in scaled seconds, set to 0.5 when a newer version exists. Because Time.deltaTime
    /// is zero while timeScale is zero, the countdown stands still during a pause.
    /// </summary>
    private float autoUpdateTime = 0f;
    private void Update()
    {
        //硬件切换
        if (Time.unscaledDeltaTime > 0.5f)
        {
            changeCancel = true;
        }
        // A window closes after more than 3 s of unscaled frame time or on a cancel. Its frame
        // total is then compared with the wall-clock time since the last close.
        if (changeTime > 3f || changeCancel)
        {
            DateTime dt = DateTime.Now;
            if (!changeCancel)
            {
                if (changeDT != default(DateTime))
                {
                    changeDT.AddSeconds(changeTime);

                    TimeSpan ts = dt - changeDT;
                    // Example: frames add up to 3.01 s but the wall clock moved 4.0 s, so t =
                    // 0.99. That adds 0.99 to changeTime_T and, being over 0.7, one to
                    // changeCount. A wall-clock move of 3.05 s gives t = 0.04, which is only added
                    // to changeTime_T.
                    float t = Mathf.Abs(changeTime - Mathf.Abs((float)ts.TotalSeconds));

                    changeTime_T += t;

                    if (t > 0.7f)
                    {
                        changeCount++;
                        if (changeCount >= 5)
                        {
                        }
                    }
                }
            }
            // Every close, cancelled or not, starts a new window from the current time.
            changeDT = dt;
            changeTime = 0;
            changeCancel = false;
        }
        else
        {
            changeTime += Time.unscaledDeltaTime;
        }

        // Ctrl+F12 clears the saved archive and sets clearGameArchive, so SaveGame stops writing
        // world-mode saves.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F12))
        {
            clearGameArchive = true;
            GameArchive.Clear(gd);
        }

        AddPlayer();

        // Esc closes the menu when it is open and at most one node manager exists, and opens a new
        // menu when none exists.
        if (XInput.IsPressEscKey(0) && Scene.IsGameScene)
        {
            if (UI_Menu.Instance && UI_Menu.Instance.gameObject.activeSelf && UI_NodeManager.NMCount <= 1)
            {
                UI_Menu.Instance.Close();
            }
            else if (UI_NodeManager.NMCount <= 0)
            {
                UI_Menu.Create();
            }
        }

        // Once the countdown crosses zero, a download panel fetches the game file into its own
        // path and closes itself; AutoUpdateEnd then reports completion.
        if (autoUpdateTime > 0f)
        {
            autoUpdateTime -= Time.deltaTime;
            if (autoUpdateTime <= 0f)
            {
                UI_ServerDownPanel sdp = UI_ServerDownPanel.Create(gd.gid.id, gd.gid.GetFileFullPath(), AutoUpdateEnd);
                sdp.autoClose = true;
                sdp.SetLabel("自动更新");
            }
        }
    }
    /// <summary>
    /// 允许在游戏中加入玩家
    /// </summary>
    private void AddPlayer()
    {
        // Only games whose Gatd allows adding players mid-game take part; gd may still be null
        // before GameStart_.
        if (gd == null || !gd.Gatd.canAddPlayersInTheGame) { return; }
        // Key "F" + (i + 1) toggles player id i, for example F2 for id 1 and F13 for id 12. Each
        // toggle either removes an existing player or adds one.
        for (int i = 1; i <= 12; i++)
        {
            if (XInput.IsPressKey("F" + (i + 1), 0))
            {
                if (PlayerManager.GetPlayer_ID(i))
                {
                    Player player = PlayerManager.GetPlayer_ID(i);
                    PlayerManager.Remove(player);
                    // The player roster array is kept in step, because GameStart passes it to
                    // PlayerManager.Create on the next start.
                    PlayerManager.gamePlayerInfoArray = Tool.ArrayDeleteObject(PlayerManager.gamePlayerInfoArray, player.GetPlayerInfo());
                    RemovePlayerUnit(player);
                    continue;
                }

                // A new player is added only when key bindings exist for slot i; otherwise a red
                // notice asks for more key settings.
                if (KeyManager.keyExist(i))
                {
                    PlayerInfo pi = PlayerInfoManager.GetInstance().Get(i);

                    Player player = PlayerManager.Add(pi);

                    PlayerManager.gamePlayerInfoArray = Tool.ArrayAddObject(PlayerManager.gamePlayerInfoArray, player.GetPlayerInfo());
                    AddPlayerUnit(player);
                }
                else
                {
                    UI_InfoPanel.AddInfo("<color=red>没有足够的按键控制！若你想更多的玩家加入，请到按键设置中添加</color>");
                }
            }
        }
    }
    /// <summary>
    /// 新玩家加入游戏
    /// </summary>
    /// <param name="player"></param>
    private void AddPlayerUnit(Player player)
    {
        //角色出生
        UnitData ud = gd.uda.GetUnitData(gd.Gatd.playerRole);
        // Falls back to the unit data named "Player" when the configured role is missing or its
        // unitType is not "CU".
        if (ud == null || ud.unitType != "CU")
        {
            ud = gd.uda.GetUnitData("Player");
        }

        Unit.CreateParameter cp = new Unit.CreateParameter();
        cp.isPlayerUnit = true;

        // Spawns at the archive's InitPoint, which CreatePlayerUnit may have overwritten from a
        // ReGame position.
        CharacterUnit playerUnit = (CharacterUnit)Unit.Create(ud, gd.Gad.InitPoint, cp);

        if (NetManager.GetInstance().IsConnect() && !player.GetPlayerInfo().IsLocalPlayer)
        {
            // In a networked session, units of non-local players have every Rigidbody2D axis
            // frozen on this peer, so local physics does not move them.
            playerUnit.r2d.constraints = RigidbodyConstraints2D.FreezeAll;
        }

        //玩家1
        if (player.GetPlayerIndex() % 2 != 0)
        {
            //变换动画
            playerUnit.SetUnitAnimation(gd.ada.GetAnimationData("Player2"));
        }

        //设置碰撞层为——碰撞
        playerUnit.SetCollisionLayer("Player");

        playerUnit.transform.position -= new Vector3(0f, 0f, 0.01f);

        //控制玩家方角色
        player.uc.SelectUnit(playerUnit);

        playerUnit.SetTag("Player");
        playerUnit.SetPlayer(player);

        // Target types tag the unit for other code: the main player gets MainPlayer and
        // HostPlayer, and the local player gets LocalPlayer.
        if (player.IsMainPlayer())
        {
            playerUnit.UD.AddTargetType("MainPlayer");
            playerUnit.UD.AddTargetType("HostPlayer");
        }
        else
        {

        }
        if (player.IsLocalPlayer)
        {
            playerUnit.UD.AddTargetType("LocalPlayer");
        }

        // A floating name tag follows the unit in networked sessions or when more than one player
        // is present. The join message appears only in World mode.
        bool useFT = false;
        if (NetManager.GetInstance().IsConnect())
        {
            useFT = true;
        }
        if (PlayerManager.GetPlayerCount() > 1)
        {
            if (gameMode == GameMode.World)
            {
                UI_InfoPanel.AddInfo("<color=blue>[" + player.GetPlayerName() + "]</color> 加入了游戏！");
            }
            useFT = true;
        }
        if (useFT)
        {
            UI_FloatingText ft = UI_FloatingTextManager.CreateFloatingText(player.GetPlayerName(), playerUnit.transform);
            ft.SetTarget_Unit(playerUnit);
            ft.SetOffset(playerUnit.GetSize_Scale(new Vector2(0f, 0.3f)));
        }
        //镜头跟随
        if (!NetManager.GetInstance().IsConnect() || (NetManager.GetInstance().IsConnect() && player.IsLocalPlayer))
        {
            GameCamera.GetInstance().clt.AddTarget(playerUnit.transform);
        }

        player.SetSpawnLevel(gd.Gad.InitLevel);
        player.SetSpawnPoint(gd.Gad.InitPoint);

        // In Playback mode the unit loses its skills and is deactivated.
        if (gli.gameMode == GameMode.Playback)
        {
            playerUnit.RemoveAllSkill();
            playerUnit.SetActive(false);
        }

        // Hooks the death check to this unit and unlocks SaveGame now that a player exists.
        playerUnit.AddUnitEventCallback(UnitEvent.Death, OnPlayerDeath);
        openSave = true;
    }

    /// <summary>
    /// 删除玩家的角色
    /// </summary>
    /// <param name="player"></param>
    public void RemovePlayerUnit(Player player)
    {
        // Only the first unit of the player is detached from the camera and deleted.
        Unit unit = player.uc.GetUnit(0);

        UI_InfoPanel.AddInfo("<color=red>[" + player.GetPlayerName() + "]</color> 离开了游戏！");
        GameCamera.GetInstance().clt.RemoveTarget(unit.transform);

        unit.Delete();
    }

    /// <summary>
    /// 创建玩家角色
    /// </summary>
    public void CreatePlayerUnit()
    {
        // In Playback mode a second call returns at once; in other modes the method runs again on
        // every call.
        if (gli.gameMode == GameMode.Playback && isCreatePlayerUnitEnd) { return; }
        isCreatePlayerUnitEnd = true;

        // A position captured by ReGame_Run overrides the archive's spawn point once and is then
        // reset.
        if (initPoint != Data.NullVector2)
        {
            gd.Gad.InitPoint = initPoint;
            initPoint = Data.NullVector2;
        }

        GameCamera.GetInstance().SetCameraMode(GameCamera.CameraMode.LockTransform);

        //循环玩家
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            AddPlayerUnit(PlayerManager.GetInstance().list[i]);
            //回放模式只运行1个
            if (gli.gameMode == GameMode.Playback)
            {
                break;
            }
        }

        //刚开始传送到选中的地编关卡
        if (!UI_GameEditor.isUploadGame)
        {
            // A level and position preselected in the editor are teleported to once and then
            // cleared.
            if (GameEditor.useLevelId != null && GameEditor.usePos != Data.NullVector2)
            {
                MovePlayerUnitToLevel(LevelManager.SelectLevel(LevelManager.GetLevel(GameEditor.useLevelId)), GameEditor.usePos, 1f);
                GameEditor.useLevelId = null;
                GameEditor.usePos = Data.NullVector2;
            }
        }

        //设置玩家死亡点，默认为
        CacheGameArchiveData.SetAllSpawnPointData();
    }

    /// <summary>
    /// Set by the first CreatePlayerUnit call and used to stop repeats in Playback mode.
    /// </summary>
    bool isCreatePlayerUnitEnd = false;

    /// <summary>
    /// 设置结束倒计时
    /// </summary>
    private void SetEndCountdown(float time)
    {
        if (endCountdownTimer) { return; }
        endCountdown = time;
        UI_InfoPanel.AddInfo("开始倒计时！", 60f).color = Color.yellow;
        endCountdownTimer = Timer.Create(OnCountdownRun, 1f);
        endCountdownTimer.isLoop = true;
    }

    private void OnCountdownRun()
    {
        // Example with time 10: ticks 1 to 10 show "10..." down to "1...". On tick 11 the value is
        // 0, so Win runs and the timer is deleted. The value then drops to -1.
        if (endCountdown <= 0)
        {
            UI_InfoPanel.AddInfo("结束！", 60f).color = Color.green;
            Win();
            endCountdownTimer.Delete();
            endCountdownTimer = null;
        }
        else
        {
            //倒计时
            UI_InfoPanel.AddInfo(((int)endCountdown) + "...", 60f);

        }
        endCountdown--;
    }


    private float endCountdown = 0;
    private Timer endCountdownTimer = null;
    /// <summary>
    /// 重开游戏
    /// </summary>
    public static void Restart()
    {
        if (NetManager.GetInstance().IsConnect())
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[RestartGame]"));
                Restart_Run();
            }
            else
            {
                NetManager.GetInstance().SendToServer(NetMessage.Create("[RestartGame]"));
            }
        }
        else
        {
            Restart_Run();
        }
    }
    public static void Restart_Run()
    {

        // Drops the movement recording and its archive uri before reloading the scene.
        DeleteUREC();

        Scene.LoadGameScene();
        // Both flags are read by the next GameStart_: with isRestart set, the cached archive is
        // wiped even when the game has an archive key.
        gli.isRestart = true;
        gli.clearGameArchiveData = true;


    }
    public static void ReGame()
    {
        // Ignored while a ReGame is already pending. Network handling follows the same host,
        // client and offline pattern as Restart.
        if (isReGame) { return; }

        if (NetManager.GetInstance().IsConnect())
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[ReGame]"));
                ReGame_Run();
            }
            else
            {
                NetManager.GetInstance().SendToServer(NetMessage.Create("[ReGame]"));
            }
        }
        else
        {
            ReGame_Run();
        }
    }
    public static void ReGame_Run()
    {
        isReGame = true;

        // Captures the current level, the spawn point and the cached archive so the reloaded scene
        // resumes there. clearGameArchiveData is false, so the archive survives the next
        // GameStart_.
        InitLevel = LevelManager.CurrentLevel;
        InitPoint = GameData.GetInstance().Gad.SpawnPoint;
        InitGameArchiveData = CacheGameArchiveData;
        Scene.LoadGameScene();
        gli.clearGameArchiveData = false;
    }
    private UnitPlaybackManager upm;
    /// <summary>
    /// 设置录像回放状态
    /// </summary>
    /// <param name="be"></param>
    public void SetUnitPlaybackEnable(bool be)
    {
        if (upm)
        {
            if (be)
            {
                upm.UnPause();
            }
            else
            {
                upm.Pause();
            }
        }
    }

    private void OnUnitRECLoadEnd()
    {
        //返回录像播放器
        if (gd.GetUnitRECInfoArray() != null)
        {

            // The start frame is the saved time divided by the fixed step. Example: 12 s at 0.02 s
            // per step gives frame 600. A saved time of 0 falls back to the live clock.
            float time = CacheGameArchiveData.time;
            if (time == 0)
            {
                time = gameTime.GetTime();
            }
            upm = UnitPlaybackManager.Create(gd.GetUnitRECInfoArray(), (int)(time / Time.fixedDeltaTime));
            if (gli.gameMode == GameMode.Playback)
            {
                // In Playback mode the playback is locked onto the player unit.
                upm.LockUnitPlayback(Unit.GetPlayerUnit());
            }

            // Playback starts paused whenever TimingIsStop reports true.
            SetUnitPlaybackEnable(!TimingIsStop());
            if (playbackTextInfo != null)
            {
                playbackTextInfo.SetText("<color=yellow>加载录像回放结束</color>");
            }
        }
        else
        {
            UI_InfoPanel.AddInfo("无录像回放！");
            if (playbackTextInfo != null)
            {
                playbackTextInfo.SetText("<color=red>加载录像回放失败</color>");
            }
        }
    }

    private UI_InfoPanel.UI_TextInfo playbackTextInfo = null;

    /// <summary>
    /// 当服务器信息载入完毕时执行
    /// </summary>
    private void OnServerInfoLoadEnd()
    {
        if (gd.GetServerGameInfo() != null)
        {
            // The online sync component is added unless the game was loaded in Test mode. The game
            // must have the Belvanex path or at least one download, and the info must carry si.
            if (gli.loadMode != GameLoadInfo.GameLoadMode.Test)
            {
                if (gd.gid.IsBelvanexPath || gd.GetServerGameInfo().downloadTimes > 0)
                {
                    //连接服务器读取同步信息
                    if (gd.GetServerGameInfo().si != null)
                    {
                        gameObject.AddComponent<Game_Online>().RunNet(gd.GetServerGameInfo().si);
                    }
                }
            }

            // Auto-update is scheduled when the server or the game enables it, this server version
            // has not already been fetched, and it is newer than the local file.
            if (gd.GetServerGameInfo().autoUpdate || gd.Gatd.autoUpdate)
            {
                if (gd.GetServerGameInfo().ver != lastAutoUpdateVer)
                {
                    if (gd.GetServerGameInfo().ver > gd.gid.ver)
                    {
                        autoUpdateTime = 0.5f;
                    }
                }
            }

            // Server info has arrived, so recording, playback and world-record saving are switched
            // on regardless of the path check in GameStart_.
            SetServerFunctionActive(true);
            if (serverFunctionActiveSelf)
            {
                if (gd.GetServerGameInfo().wri != null)
                {
                    wri = gd.GetServerGameInfo().wri;
                    UI_InfoPanel.AddInfo("[ 世界纪录 ]\n" + "名字：" + wri.worldRecordName + "\n时间：" + wri.worldRecordTime, 10f);
                }
            }

            if (gd.gid.IsCPPath)
            {
                // The clear rate is truncated to a whole percent. Example: GetCR() 0.375 is shown
                // as 37%.
                UI_InfoPanel.AddInfo("——————————\n[ 关卡信息 ]\n名字：" + gd.gid.name + "\n作者：" + gd.gid.author + "\n通关率：" + (int)(gd.GetServerGameInfo().GetCR() * 100) + "%", 10f);

                if (gd.GetServerGameInfo().ci != null)
                {
                    // When a clearance record exists, clicking this notice calls OnClickDirectWin.
                    UI_InfoPanel.AddInfo("\n<color=yellow>你已经通关过此关卡</color>\n<color=grey> - 点击此处直接通关</color>", 7f).SetCallback(OnClickDirectWin);
                }
            }
        }

        // Recordings load in Playback mode. Otherwise they load only when the cached run is under
        // 360 s and playback is enabled by the session, the extended settings and the game.
        if (gli.gameMode == GameMode.Playback || (CacheGameArchiveData.time < 360f && openUnitPlayback && ExtendedSetInfoData.GetInstance().openPlayback && !gd.Gatd.unUnitPlayback))
        {
            //下载角色REC文件
            gd.LoadUnitRECInfo(OnUnitRECLoadEnd, gli.uRecArray);
        }
    }

    /// <summary>
    /// 点击直接通关信息时执行
    /// </summary>
    private void OnClickDirectWin(UI_InfoPanel.UI_TextInfo ti)
    {
        // Replays the stored clearance: its time goes onto the clock and its death count onto the
        // "Death" counter before Win runs.
        if (gd.GetServerGameInfo() != null && gd.GetServerGameInfo().ci != null)
        {
            SetGameTime(gd.GetServerGameInfo().ci.t);
            GameResourceManager.TSetResource("Death", gd.GetServerGameInfo().ci.d);
            Win();
        }
    }

    /// <summary>
    /// 当自动更新运行完毕时运行
    /// </summary>
    /// <param name="sdp"></param>
    private void AutoUpdateEnd(UI_ServerDownPanel sdp)
    {
        // Remembers the fetched version, so a later OnServerInfoLoadEnd in this run does not
        // download it again.
        UI_InfoBox.Create("自动更新完成", "重新进入游戏后生效");
        if (gd != null && gd.GetServerGameInfo() != null)
        {
            lastAutoUpdateVer = (int)gd.GetServerGameInfo().ver;
        }
    }

    private static void DeleteUREC()
    {
        // Dereferences the running instance's gd, so a session must exist.
        UnitREC urec = UnitRECManager.Get(GetInstance().gd.gid.id);
        if (urec != null)
        {
            urec.Delete();
        }
        CacheGameArchiveData.uri = null;
    }

    /// <summary>
    /// 录像管理器
    /// </summary>
    private static UnitREC urec
    {
        get
        {
            if (GetGameTime() >= 360f)
            {
                DeleteUREC();

                return null;
            }
            else
            {
                UnitREC urec = UnitRECManager.Get(GetInstance().gd.gid.id);

                if (urec == null && GetGameTime() <= 1f)
                {
                    UnitRECInfo uri = CacheGameArchiveData.uri;

                    if (uri != null)
                    {
                        urec = UnitREC.Create(Unit.GetPlayerUnit(), GetInstance().gd.gid.id);
                        urec.SetURAS(uri.uras);
                        urec.SetRECTime(GetGameTime());
                        Debug.Log(urec + "___" + GetGameTime());
                        CacheGameArchiveData.uri = null;

                        Debug.Log("清空了存档uri");
                    }
                }
                else
                {
                    CacheGameArchiveData.uri = null;
                }

                return urec;
            }
        }
    }

    //录像状态
    private static bool canUpRec = true;

    //录像上传状态
    private static bool UploadWorldRecordRECEnd = false;


    /// <summary>
    /// 玩家角色移动记录器运行方法
    /// </summary>
    void UnitRECRun()
    {
        //角色移动记录
        openREC = true;
        // Recording needs a non-Playback mode, recording enabled in the extended settings and not
        // disabled by the game, and an existing player unit.
        if (openREC && gli.gameMode != GameMode.Playback && ExtendedSetInfoData.GetInstance().openREC && !gd.Gatd.unUnitREC && Unit.GetPlayerUnit() != null)
        {

            // Starts a new recorder only in the first 360 s; an existing one is rebound to the
            // current player unit and resumed.
            if (urec == null && GetGameTime() < 360f)
            {
                //创建移动记录管理器
                UnitREC.Create(Unit.GetPlayerUnit(), gd.gid.id);
            }
            else if (urec != null)
            {
                urec.SetUnit(Unit.GetPlayerUnit());
                urec.UnPause();
            }
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Init()
    {
        // Resets the per-session static flags and counters. Clearing the cache makes its next read
        // re-bind to GameData's Gad.
        isAllPlayerDeath = false;
        deathPlayerCount = 0;

        isWin = false;

        if (gli != null)
        {
            gameMode = gli.gameMode;
        }

        CacheGameArchiveData = null;
        pauseCount = 0;
        deathPlayerCount = 0;
    }

    private bool openSave = false;

    /// <summary>
    /// Static so it survives scene loads: LoadGame, Restart_Run and ReGame_Run write it, and
    /// GameStart_ reads it.
    /// </summary>
    public static GameLoadInfo gli = new GameLoadInfo();

    private bool openUnitPlayback = true;
    private bool openREC = true;
    private bool saveGameArchive = true;
    private bool saveWorldRecordInfo;
    private bool serverFunctionActiveSelf;
    /// <summary>
    /// One switch for recording, playback, world-record saving and serverFunctionActiveSelf.
    /// GameStart_ sets it from the Belvanex path check, and OnServerInfoLoadEnd turns it on.
    /// </summary>
    private void SetServerFunctionActive(bool be)
    {
        openREC = be;
        openUnitPlayback = be;
        saveWorldRecordInfo = be;
        serverFunctionActiveSelf = be;
    }

    /// <summary>
    /// When set, Quit loads the menu without sending a quit message or closing the connection.
    /// </summary>
    public static bool isServerQuit = false;

    /// <summary>
    /// 开始游戏
    /// </summary>
    public void GameStart()
    {
        // Creates the players from the roster first. Offline the session starts here, while online
        // the Game is passed to NetGame.SetGame instead. Exceptions are logged and not rethrown.
        try
        {
            PlayerManager.Create(PlayerManager.gamePlayerInfoArray);
            if (!NetManager.GetInstance().IsConnect())
            {
                GameStart_();
            }
            else
            {
                NetGame.GetInstance().SetGame(this);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("运行游戏发生错误：" + e.Message);
        }
    }

    /// <summary>
    /// The order of steps matters. gd and gli are bound before gd.Init, levels exist before
    /// resources are loaded, and resources and the archive snapshot are ready before E_GameStart
    /// fires. The clock is restored after that event.
    /// </summary>
    public void GameStart_()
    {
        Debug.Log("GameStart");
        UI_InfoPanel.ClearInfo();
        Init();
        gd = GameData.GetInstance();

        if (gd == null || gd.IsNullData()) { return; }

        // Server features start on only for the Belvanex path; OnServerInfoLoadEnd may turn them
        // on later.
        SetServerFunctionActive(gd.gid.IsBelvanexPath);
       
        gd.Gli = gli;


        gd.Init();


        //设置游戏物理状态
        Physics2D.gravity = new Vector2(0f, gd.Gatd.gravity);

        //基础初始化
        if (!isReGame)
        {
            isUseItem = false;
            isUseCoder = false;
            isInvincible = false;
        }

        isReGame = false;

        // The archive is wiped when the game has no archive key or is restarting, and either
        // gli.clearGameArchiveData or the game's startClearCGAD asks for it. The recording is
        // deleted along with it.
        if (gd.GameArchiveKey == null || (gd.GameArchiveKey != null && gli.isRestart))
        {
            if (gli.clearGameArchiveData || gd.Gatd.startClearCGAD)
            {
                Debug.Log("清除缓存存档-" + gd.gid.name);
                InitGameArchiveData = null;
                gd.Gad.time = 0;
                gd.Gad = null;

                gd.canLoadGameArchiveData = false;

                if (urec != null)
                {
                    urec.Delete();
                }
            }
        }

        gli.isRestart = false;
        gd.isClearance = false;

        // The cheat and item flags are then taken from the archive that is now active.
        isUseCoder = gd.Gad.isUseCoder;
        isUseItem = gd.Gad.isUseItem;

        //联机模式下不载入服务器信息
        if (!NetManager.GetInstance().IsConnect() && gli.loadMode != GameLoadInfo.GameLoadMode.Test)//码匠模式下不载入服务器信息
        {
            if (!isReGame)
            {
                //下载关卡同步信息
                gd.LoadServerGameInfo(OnServerInfoLoadEnd);
            }

        }


        // Both variable dictionaries are emptied before LoadData, so values from the previous
        // session do not carry over.
        VarManager.varDataDic.Clear();
        EventManager.varDataDic.Clear();
        //变量读取
        gd.LoadData(false);

        Create(gd);

        LoadGameResource();

        gd.tda.RegisterEvent();

        isStart = true;

        //游戏开始事件
        if (E_GameStart != null)
        {
            E_GameStart();
        }
        //清空初始化的游戏存档数据
        InitGameArchiveData = null;

        // Restores the clock and the frame-gap counters from the cached archive, so a resumed run
        // keeps its time and totals.
        gameTime.SetTime(CacheGameArchiveData.time);
        changeTime_T = CacheGameArchiveData.ct;
        changeCount = CacheGameArchiveData.cc;

        UnitRECRun();

        if (User.GetUserInfo() == null)
        {
            UI_InfoPanel.AddInfo("注意：当前账号未登入！");
        }

        if (gli.loadMode == GameLoadInfo.GameLoadMode.Custom || gli.loadMode == GameLoadInfo.GameLoadMode.Custom_Net)
        {
            // Custom loads warn when the file's gVer is above this build's game version.
            if (gd.gid.gVer > Data.GetGameVer())
            {
                UI_InfoPanel.AddInfo("注意：这个关卡是由更高的版本 ("+ gd.gid.gVer + ") 创建的\n因此可能会出现空数据或者报错的情况\n");
            }
        }

        if (gli.gameMode == GameMode.Playback)
        {
            // Playback starts paused, with a notice that OnUnitRECLoadEnd later updates with the
            // load result.
            playbackTextInfo = UI_InfoPanel.AddInfo("加载录像回放中...");

            Pause();
        }

        {
            // For this one game id, achievements get the cached archive as the world level.
            if (gd.gid.id.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))
            {
                AchievementSystem.GetInstance().SetWorldLevel(CacheGameArchiveData);
            }

        }
    }


    /// <summary>
    /// 加载游戏资源
    /// </summary>
    private void LoadGameResource()
    {
        GameResourceData grd = null;

        //加载对应的世界资源
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Gold&Idle&1");
        grd.name = "Gold";
        grd.value = 0;

        grd.wsm = GameResourceData.WorldSaveMode.Extra;

        grd.score = 50f;

        // Competitive mode hides the shared counters; each player's score counter is shown
        // instead.
        if (gameMode == GameMode.Competitive)
        {
            grd.isShow = false;
        }
        GameResourceManager.AddResourceData(grd);

        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Diamond&Idle&1");
        grd.name = "Diamond";
        grd.value = 0;

        // Diamond is shown only inside GameWorld.
        if (GameWorld.IsGameWorld)
        {
            grd.isShow = true;
        }
        else
        {
            grd.isShow = false;
        }

        grd.wsm = GameResourceData.WorldSaveMode.Extra;

        grd.score = 300f;
        if (gameMode == GameMode.Competitive)
        {
            grd.isShow = false;
        }
        GameResourceManager.AddResourceData(grd);

        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Star");
        grd.name = "Star";
        grd.value = 0;

        if (!GameWorld.IsGameWorld)
        {
            grd.isShow = false;
        }

        grd.score = 100f;
        GameResourceManager.AddResourceData(grd);

        //加载对应的关卡资源
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Death");
        grd.name = "Death";
        grd.value = 0;

        grd.OverstepBaseValueColor = Color.white;
        grd.wsm = GameResourceData.WorldSaveMode.Extra;

        grd.score = -20f;
        if (gameMode == GameMode.Competitive)
        {
            grd.isShow = false;
        }
        GameResourceManager.AddResourceData(grd);

        // Base and max limits come from the game settings and are applied only when they are
        // positive.
        if (GameData.GetInstance().Gatd.baseDeath > 0)
        {
            grd.baseValue = GameData.GetInstance().Gatd.baseDeath;
            grd.defaultColor = Color.green;
        }
        if (GameData.GetInstance().Gatd.maxDeath > 0)
        {
            grd.maxValue = GameData.GetInstance().Gatd.maxDeath;
        }

        // The Save counter exists only when a base or maximum save count is configured.
        if (GameData.GetInstance().Gatd.baseSave > 0 || GameData.GetInstance().Gatd.maxSave > 0)
        {
            grd = new GameResourceData();
            grd.icon = SpriteManager.GetSprite("Savepoint");
            grd.name = "Save";
            grd.value = 0;

            grd.OverstepBaseValueColor = Color.white;
            GameResourceManager.AddResourceData(grd);

            grd.baseValue = GameData.GetInstance().Gatd.baseSave;
            grd.defaultColor = Color.green;
            if (GameData.GetInstance().Gatd.maxSave > 0)
            {
                grd.maxValue = GameData.GetInstance().Gatd.maxSave;
            }
        }

        if (gameMode == GameMode.Competitive)
        {
            // One score counter per player, named after the player and shown without an icon.
            for (int i = 0; i < PlayerManager.GetPlayerCount(); i++)
            {
                grd = new GameResourceData();
                grd.icon = SpriteManager.GetSprite("");
                grd.name = PlayerManager.GetPlayer(i).GetPlayerName();
                grd.value = 0;

                grd.useIcon = false;
                GameResourceManager.AddResourceData(grd);
            }
        }

        grd = new GameResourceData();

        grd.icon = SpriteManager.GetSprite("Timer");
        grd.name = "Time";
        grd.value = 0;

        grd.useAnimation = false;
        grd.sm = GameResourceData.ShowMode.Time;
        grd.OverstepBaseValueColor = Color.white;
        grd.wsm = GameResourceData.WorldSaveMode.Extra;

        GameResourceManager.AddResourceData(grd);

        // The Time counter object is shared with gameTime and UI_Game.
        gameTime.timeGRD = grd;
        UI_Game.GetInstance().timeGRD = grd;

        if (GameData.GetInstance().Gatd.baseTime > 0)
        {
            grd.baseValue = GameData.GetInstance().Gatd.baseTime;
            grd.defaultColor = Color.green;
        }
        if (GameData.GetInstance().Gatd.timeLimit > 0)
        {
            grd.maxValue = GameData.GetInstance().Gatd.timeLimit;
        }

        GameArchiveData gad = GameArchiveData;
        if (gad != null)
        {
            if (gad.grds != null)
            {
                for (int i = 0; i < gad.grds.Length; i++)
                {
                    // A saved resource missing from the list above is registered with its saved
                    // name and icon, then given its saved value.
                    grd = GameResourceManager.GetResourceData(gad.grds[i].name);

                    if (grd == null)
                    {
                        grd = new GameResourceData();
                        grd.name = gad.grds[i].name;
                        grd.icon = gad.grds[i].icon;

                        GameResourceManager.AddResourceData(grd);
                    }
                    GameResourceManager.SetResource(grd, gad.grds[i].value);
                }
            }
        }

        CacheGameArchiveData.grdList = GameResourceManager.GetResourceDataList();
    }

    void OnGameResourceReachMax()
    {
        // Only Time and Death react to reaching their maximum. A registered
        // De_OnGameResourceReachMax handler takes over from the default Over().
        GameResourceData grd = GameResourceManager.triggerResourceData;
        Debug.Log(grd+ grd.name);

        if (grd == null) { return; }

        if (grd.name == "Time" || grd.name == "Death")
        {


            //在这里触发死亡逻辑
            if (De_OnGameResourceReachMax != null)
            {
                De_OnGameResourceReachMax(grd);
            }
            else
            {
                Over();
            }
        }
    }

    /// <summary>
    /// 报错限数据丢失
    /// </summary>
    public static void OnUseNullData()
    {
        // At most one "file missing" box is open per session, and closing it runs Quit.
        if(GetInstance() != null)
        {
            if(GetInstance().errorIB == null)
            {
                GetInstance().errorIB = UI_InfoBox.Create("游戏文件缺失", "无法继续游戏");
                GetInstance().errorIB.E_OnClose += Quit;
            }
        }
    }

    private UI_InfoBox errorIB = null;

    //是否强制暂停
    private static bool isForcePause = false;

    /// <summary>
    /// Counts Competitive finishers, which decides each one's placement score in Win_Game.
    /// </summary>
    public int winPlayerCount = 0;
    /// <summary>
    /// 获取游戏实例
    /// </summary>
    /// <returns></returns>
    public static Game GetInstance()
    {
        return instance;
    }
    /// <summary>
    /// 删除所有
    /// </summary>
    public static void Delete()
    {
        //删除所有
        LevelManager.Delete();
    }

    /// <summary>
    /// 创建
    /// </summary>
    public static void Create(GameData gd)
    {
        // Builds the game's levels from the given data and does nothing for null.
        if (gd == null)
        {
            return;
        }
        //生成关卡
        CreateLevel(gd);

        if (Scene.IsGameScene)
        {
        }
    }

    /// <summary>
    /// 移动所有玩家角色到指定关卡
    /// </summary>
    /// <param name="level">关卡对象</param>
    /// <param name="pos">位置</param>
    /// <param name="time">过渡时间</param>
    [FunctionInfo(Name = "移动所有玩家单位到指定关卡", Text = "移动所有玩家单位到·关卡的·位置,过度时间·")]
    public static void MovePlayerUnitToLevel(Level level, Vector2 pos, float time = 1f)
    {
        Pause();
        toLevel = level;
        toLevelPos = pos;
        if (time > 0)
        {
            UI_FilterPanel.Create(time, MovePlayerUnitToLevel_);
        }
        else
        {
            MovePlayerUnitToLevel_();
        }
    }

    [FunctionInfo(Name = "创建关卡传送面板",Text = "创建关卡传送面板",Explain = "可以选择传送到之前去过的关卡")]
    public static void CreateLevelPortalPanel()
    {
        // Lists visited spawn points newest first, skipping incomplete entries and levels that no
        // longer exist. The chosen entry is passed to OnSelectLevelPorta.
        GameArchiveData.SpawnPointData[] aspds = CacheGameArchiveData.aspd;

        if (aspds == null || aspds.Length <= 0)
        {
            UI_InfoPanel.AddInfo("没有可传送关卡！");
        }
        else
        {
            UI_SelectBoxPanel usbp = UI_SelectBoxPanel.Create("关卡传送");

            usbp.E_OnSelect = OnSelectLevelPorta;
            Level l = null;
            for (int i = aspds.Length - 1; i >= 0; i--)
            {
                if (aspds[i] == null || aspds[i].levelID == null || aspds[i].pos == null)
                {
                    continue;
                }

                l = LevelManager.GetLevel(aspds[i].levelID);

                if (l != null)
                {
                    usbp.Add(l.name).SetValue(aspds[i]);
                }
            }

            usbp.AddCanacel();
        }
    }

    private static void OnSelectLevelPorta(UI_SelectBox sb)
    {
        if(sb != null)
        {
            // Only a SpawnPointData value whose level still exists triggers a teleport; anything
            // else shows an error notice.
            object value = sb.GetValue();

            if(value != null && value is GameArchiveData.SpawnPointData)
            {
                GameArchiveData.SpawnPointData spd = (GameArchiveData.SpawnPointData)value;

                Level l = LevelManager.GetLevel(spd.levelID);
                if (l == null)
                {
                    UI_InfoPanel.AddInfo("传送关卡错误！");
                }
                else
                {
                    MovePlayerUnitToLevel(l, spd.pos.ToVector2(), 1f);
                }
            }
            else
            {
                UI_InfoPanel.AddInfo("传送目标错误！");
            }
        }
    }


    /// <summary>
    /// 创建过渡动画
    /// </summary>
    /// <param name="time">过渡时间</param>
    [FunctionInfo(Name = "创建过渡动画", Text = "过度时间·")]
    public static void CreateFilterPanel(float time)
    {
        // Shows a fade of the given length with no completion callback.
        UI_FilterPanel.Create(time, null);
    }

    /// <summary>
    /// 设置游戏时间
    /// </summary>
    /// <param name="time"></param>
    [FunctionInfo(Name = "设置游戏时间", Text = "设置游戏时间为·")]
    public static void SetGameTime(float time)
    {
        GetInstance().gameTime.SetTime(time);
    }

    /// <summary>
    /// 增加游戏时间
    /// </summary>
    /// <param name="time"></param>
    [FunctionInfo(Name = "增加游戏时间", Text = "增加游戏时间·")]
    public static void AddGameTime(float time)
    {
        // Adds to the current clock; a negative time moves it back.
        GetInstance().gameTime.SetTime(GetGameTime() + time);
    }

    /// <summary>
    /// 全部玩家死亡
    /// </summary>
    [FunctionInfo(Name = "全部玩家死亡", Type = "R")]
    public static bool isAllPlayerDeath = false;

    /// <summary>
    /// 死亡玩家数量
    /// </summary>
    [FunctionInfo(Name = "死亡玩家数量", Type = "R")]
    public static int deathPlayerCount = 0;

    /// <summary>
    /// 获取游戏时间
    /// </summary>
    [FunctionInfo(Name = "游戏时间", Text = "游戏时间", Type = "R")]
    public static float GetGameTime()
    {
        return GetInstance().gameTime.GetTime();
    }

    /// <summary>
    /// 移动角色到指定关卡
    /// </summary>
    private static void MovePlayerUnitToLevel_()
    {
        Recovery();

        //循环玩家
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            //循环角色
            for (int j = 0; j < PlayerManager.GetInstance().list[i].uc.list.Count; j++)
            {
                PlayerManager.GetInstance().list[i].uc.list[j].SetLevel(toLevel);
                PlayerManager.GetInstance().list[i].uc.list[j].SetPosAndClearForce(toLevelPos);
            }
        }
        //选中关卡
        LevelManager.SelectLevel(toLevel);

        GameCamera.GetInstance().clt.Set(false);

        GameData.GetInstance().Gad.InitLevel = toLevel;
        GameData.GetInstance().Gad.InitPoint = toLevelPos;

        PlayerGroup apg = PlayerGroup.GetAllPlayer();

        for (int i = 0; i < apg.list.Count; i++)
        {
            apg.list[i].SetSpawnLevel(toLevel);
            apg.list[i].SetSpawnPoint(toLevelPos);
        }

        string toLevelId = toLevel.ld.id;

        // Example: with a list of [A, B], moving to C grows it to length 3 and fills index 2 with
        // C. Moving to B only saves. A null list becomes a one-slot array.
        if (CacheGameArchiveData.aspd == null)
        {
            CacheGameArchiveData.aspd = new GameArchiveData.SpawnPointData[1];
        }
        else
        {
            for (int i = 0; i < CacheGameArchiveData.aspd.Length; i++)
            {
                if (CacheGameArchiveData.aspd[i].levelID == toLevelId)
                {
                    GameData.GetInstance().Gad.autoClear = false;
                    GetInstance().SaveGame();
                    return;
                }
            }
            CacheGameArchiveData.aspd = Tool.ArrayAddObject(CacheGameArchiveData.aspd, null);
        }
        CacheGameArchiveData.aspd[CacheGameArchiveData.aspd.Length - 1] = new GameArchiveData.SpawnPointData();
        CacheGameArchiveData.aspd[CacheGameArchiveData.aspd.Length - 1].levelID = toLevelId;
        CacheGameArchiveData.aspd[CacheGameArchiveData.aspd.Length - 1].pos = VectorData.Create(toLevelPos);

        GameData.GetInstance().Gad.autoClear = false;
        GetInstance().SaveGame();
    }

    /// <summary>
    /// 获取或修改当前的游戏存档数据，当刚运行的时候该值为null
    /// </summary>
    public static GameArchiveData CacheGameArchiveData
    {
        get
        {
            if (cacheGameArchiveData == null)
            {
                cacheGameArchiveData = GameData.GetInstance().Gad;
            }
            return cacheGameArchiveData;
        }
        set
        {
            cacheGameArchiveData = value;
        }
    }

    /// <summary>
    /// 初始出生点，若为null则不初始化
    /// </summary>
    public static Vector2 InitPoint
    {
        get
        {
            return initPoint;
        }
        set
        {
            initPoint = value;
        }
    }

    /// <summary>
    /// 初始关卡名称
    /// </summary>
    public static string InitLevelID
    {
        set
        {
            initLevelID = value;
        }
    }
    /// <summary>
    /// 初始关卡
    /// </summary>
    public static Level InitLevel
    {
        get
        {
            Level l = null;
            if (initLevelID != null)
            {
                l = LevelManager.GetLevel(initLevelID);
            }
            if (!l)
            {
                l = LevelManager.GetInitLevel();
            }
            return l;
        }
        set
        {
            initLevelID = value.ld.id;
        }
    }


    /// <summary>
    /// 初始游戏存档数据
    /// </summary>
    public static GameArchiveData InitGameArchiveData
    {
        get
        {
            return initGameArchiveData;
        }
        set
        {
            initGameArchiveData = value;
        }
    }

    /// <summary>
    /// 正在使用的游戏存档数据，初始状态下为加载的存档数据
    /// </summary>
    public static GameArchiveData GameArchiveData
    {
        get
        {
            if (initGameArchiveData != null)
            {
                return initGameArchiveData;
            }
            return GameData.GetInstance().Gad;
        }
    }

    /// <summary>
    /// 世界模式的游戏存档数据
    /// </summary>
    public static GameArchiveData WorldGameArchiveData
    {
        // Null outside world mode.
        get
        {
            if(GameWorld.gameWorldData != null)
            {
                return GameWorld.gameWorldData.Gad;
            }
            return null;
        }
    }

    public static void CreateLevel(GameData gd)
    {
        if (gd.lda == null)
        {
            return;
        }
        LevelData[] ldArray = gd.lda.ldArray;
        for (int i = 0; i < ldArray.Length; i++)
        {
            LevelData ld = ldArray[i];

            // In the game scene, each level's _Game offsets are first copied from the authored
            // offsets before the level is created.
            if (Scene.IsGameScene)
            {
                ldArray[i].upOffset_Game = ldArray[i].upOffset;
                ldArray[i].downOffset_Game = ldArray[i].downOffset;
                ldArray[i].leftOffset_Game = ldArray[i].leftOffset;
                ldArray[i].rightOffset_Game = ldArray[i].rightOffset;
            }
            Level level = LevelManager.CreateLevel(ld);
        }

        // A pending initLevelID becomes the archive's initial level once, and that level is
        // selected.
        if (initLevelID != null)
        {
            gd.Gad.InitLevel = InitLevel;
            initLevelID = null;
        }

        LevelManager.SelectLevel(gd.Gad.InitLevel);
    }

    [FunctionInfo(Name = "设置世界重力", Text = "设置世界重力为·")]
    public static void SetGravity(Vector2 v)
    {
        Physics2D.gravity = v;
    }

    [FunctionInfo(Name = "世界重力", Text = "世界重力", Type = "R")]
    public static Vector2 GetGravity()
    {
        return Physics2D.gravity;
    }

    //停止计时
    [FunctionInfo(Name = "停止计时")]
    public static void StopTiming()
    {
        // Stops the clock and pauses movement playback together; StartTiming resumes both.
        GetInstance().gameTime.isPause = true;
        GetInstance().SetUnitPlaybackEnable(false);
    }

    //恢复计时
    [FunctionInfo(Name = "恢复计时")]
    public static void StartTiming()
    {
        GetInstance().gameTime.isPause = false;
        GetInstance().SetUnitPlaybackEnable(true);
    }

    //计时是停止的
    [FunctionInfo(Name = "计时是停止的", Type = "R")]
    public static bool TimingIsStop()
    {
        return !GetInstance().gameTime.enabled;
    }

    /// <summary>
    /// Sets the force flag for one Pause call, so the time scale drops to 0 even in a networked
    /// session.
    /// </summary>
    public static void Pause_Force()
    {
        isForcePause = true;
        Pause();
        isForcePause = false;
    }
    //暂停
    [FunctionInfo(Name = "暂停", Explain = "暂停游戏")]
    public static void Pause()
    {
        if (!Scene.IsGameScene)
        {
            Time.timeScale = 0;
        }
        else
        {
            pauseCount++;
            if (pauseCount > 0)
            {
                if (isForcePause || !NetManager.GetInstance().IsConnect())
                {
                    Time.timeScale = 0;
                    if (E_GamePause != null)
                    {
                        E_GamePause();
                    }
                }
            }
        }
    }
    //恢复
    [FunctionInfo(Name = "恢复", Explain = "恢复游戏")]
    public static void Recovery()
    {
        if (!Scene.IsLoadScene && !GameManager.IsQuit)
        {
            Timer.Create_DelayFrame(Recovery_, 0);
        }
        else if(!Scene.IsLoadScene)
        {
            Recovery_();
        }
    }

    /// <summary>
    /// Outside the game scene, or without an instance, it simply sets timeScale to 1. Otherwise it
    /// counts down. Example: with pauseCount 2, the first call leaves 1 and time stays frozen, and
    /// the second reaches 0, restores the stored speed and fires E_GameRecovery.
    /// </summary>
    public static void Recovery_()
    {
        if (!Scene.IsGameScene || !GetInstance())
        {
            Time.timeScale = 1;
        }
        else
        {
            pauseCount--;
            if (pauseCount <= 0)
            {
                Time.timeScale = GetInstance().timeScale;
                if (E_GameRecovery != null)
                {
                    E_GameRecovery();
                }
            }
        }
    }

    //游戏是暂停的
    [FunctionInfo(Name = "是暂停的", Explain = "游戏是暂停的", Type = "R")]
    public static bool IsPause()
    {
        if (pauseCount > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 暂停计数
    /// </summary>
    private static int pauseCount = 0;
    //设置游戏速度
    [FunctionInfo(Name = "设置游戏速度", Text = "设置游戏速度为·")]
    public static void SetGameSpeed(float timeScale = 1)
    {
        GetInstance().timeScale = timeScale;
        Time.timeScale = GetInstance().timeScale;
    }

    //获取游戏速度
    [FunctionInfo(Name = "游戏速度", Text = "游戏速度")]
    public static float GetGameSpeed()
    {
        return GetInstance().timeScale;
    }
    /// <summary>
    /// Records the winner, then follows the same pattern as Restart: the host broadcasts "[Win]"
    /// with the player id and runs the win, a client only notifies the server, and offline it runs
    /// at once.
    /// </summary>
    public static void Win_Net(Player winPlayer)
    {
        Game.winPlayer = winPlayer;

        if (NetManager.GetInstance().IsConnect())
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[Win]", winPlayer.GetPlayerID()));
                Win_Run();
            }
            else
            {
                NetManager.GetInstance().SendToServer(NetMessage.Create("[Win]", winPlayer.GetPlayerID()));
            }
        }
        else
        {
            Win_Run();
        }
    }

    /// <summary>
    /// 是否已经作弊
    /// </summary>
    public static bool isUseCoder = false;
    /// <summary>
    /// 是否已用道具
    /// </summary>
    public static bool isUseItem = false;

    //本次游戏的胜利者
    public static Player winPlayer = null;
    //游戏已胜利
    public static bool isWin = false;

    /// <summary>
    /// 本次运行无敌状态
    /// </summary>
    public static bool isInvincible = false;

    [FunctionInfo(Name = "设置是否作弊", Text = "设置游戏的作弊状态为·")]
    public static void SetUseCode(bool be)
    {
        isUseCoder = be;
        // Also stored in the cached archive, so the cheat state is saved with the run.
        CacheGameArchiveData.isUseCoder = be;
    }

    //游戏胜利
    [FunctionInfo(Name = "胜利", Explain = "让游戏直接胜利")]
    public static void Win()
    {
        Win_Run();
    }
    public static void Win_Run()
    {
        Win_Game();
    }
    public static bool IsUnHD()
    {

        return GameData.GetInstance().Gatd.unHD;
    }

    public static void UserItem()
    {
        // Marks item use in the archive only, not in the static isUseItem flag.
        GameData.GetInstance().Gad.isUseItem = true;
    }

    private static void Win_Game()
    {
        // Playback runs never win.
        if (gli.gameMode == GameMode.Playback)
        {
            return;
        }

        GetInstance().gd.isClearance = true;
        // Competitive placements score 500, 300, 200 and then 100. While players are still racing,
        // a 10-second countdown starts and the win panel waits. Example with 3 players: the first
        // two finishers start or keep the countdown, and the third brings the count to 3, so the
        // panel opens.
        if (GetInstance().gameMode == GameMode.Competitive && winPlayer != null)
        {
            GetInstance().winPlayerCount++;

            if (GetInstance().winPlayerCount == 1)
            {
                winPlayer.AddScore(500);
            }
            else if (GetInstance().winPlayerCount == 2)
            {
                winPlayer.AddScore(300);
            }
            else if (GetInstance().winPlayerCount == 3)
            {
                winPlayer.AddScore(200);
            }
            else
            {
                winPlayer.AddScore(100);
            }

            winPlayer = null;

            if (PlayerManager.GetPlayerCount() > GetInstance().winPlayerCount)
            {
                GetInstance().SetEndCountdown(10);

                return;
            }
        }

        wp = UI_WinPanel.Create();

        GameArchiveData.ClearanceData cd = new GameArchiveData.ClearanceData();
        cd.useTime = GetInstance().gameTime.GetTime();
        cd.gameID = GameData.GetInstance().egid.id;
        cd.grds = GameResourceManager.GetAllSaveResourceData(null);

        if (GetInstance().gameMode == GameMode.Competitive)
        {
            // Sorts players by score, highest first, by swapping any later player with a higher
            // score forward.
            Player[] apa = PlayerManager.GetAllPlayer();
            for (int i = 0; i < apa.Length; i++)
            {
                for (int j = i + 1; j < apa.Length; j++)
                {
                    if (apa[i].GetScore() < apa[j].GetScore())
                    {
                        Player pt = apa[i];
                        apa[i] = apa[j];
                        apa[j] = pt;
                    }
                }
            }

            for (int i = 0; i < apa.Length; i++)
            {
                UI_WinInfoFrame wf = wp.AddInfo("第" + (i + 1) + "名：" + apa[i].GetPlayerName() + " - 得分：" + apa[i].GetScore());
            }
        }
        else
        {
            GameResourceData Death = cd.GetGameResourceData("Death");
            GameResourceData Save = cd.GetGameResourceData("Save");
            // This local Time shadows UnityEngine.Time inside the block.
            GameResourceData Time = cd.GetGameResourceData("Time");

            GameResourceData Gold = cd.GetGameResourceData("Gold");
            GameResourceData Diamond = cd.GetGameResourceData("Diamond");
            GameResourceData Star = cd.GetGameResourceData("Star");

            int starCount = 0;
            UI_WinInfoFrame wf = null;
            // With cheating off, each goal row is shown only when its base value is positive and
            // turns green when met. "一命通关" is shown whenever Death exists and turns green with
            // zero deaths.
            if (!isUseCoder)
            {
                if (Gold != null && Gold.baseValue > 0)
                {
                    wf = wp.AddInfo("金币：" + Gold.value + " / " + Gold.baseValue);
                    if (Gold.value >= Gold.baseValue)
                        wf.SetColor(Color.green);
                }

                if (Death != null && Death.baseValue > 0)
                {
                    wf = wp.AddInfo("死亡次数：" + Death.value + " / " + Death.baseValue);
                    if (Death.value <= Death.baseValue)
                        wf.SetColor(Color.green);
                }
                if (Time != null && Time.baseValue > 0)
                {
                    wf = wp.AddInfo("时间：" + Time.value + " / " + Time.baseValue);
                    if (Time.value <= Time.baseValue)
                        wf.SetColor(Color.green);
                }
                if (Diamond != null && Diamond.baseValue > 0)
                {
                    wf = wp.AddInfo("钻石：" + Diamond.value + " / " + Diamond.baseValue);
                    if (Diamond.value >= Diamond.baseValue)
                        wf.SetColor(Color.green);
                }
                if (Star != null && Star.baseValue > 0)
                {
                    wf = wp.AddInfo("星星：" + Star.value + " / " + Star.baseValue);
                    if (Star.value >= Star.baseValue)
                        wf.SetColor(Color.green);
                }
                if (Death != null)
                {
                    wf = wp.AddInfo("一命通关");
                    if (Death.value <= 0)
                        wf.SetColor(Color.green);
                }


                // Up to 7 stars. A missing resource or a negative base counts as met, but a base
                // of 0 is compared literally. Example: Time 95 with base 0 gives no star, while
                // Gold 0 with base 0 gives one. Star needs a value above 0 and a Save counter;
                // deathless runs earn an extra star.
                if (Death == null || (Death != null && (Death.value <= Death.baseValue || Death.baseValue < 0)))
                {
                    starCount++;
                }
                if (Gold == null || (Gold != null && (Gold.value >= Gold.baseValue || Gold.baseValue < 0)))
                {
                    starCount++;
                }
                if (Time == null || (Time != null && (Time.value <= Time.baseValue || Time.baseValue < 0)))
                {
                    starCount++;
                }
                if (Diamond == null || (Diamond != null && (Diamond.value >= Diamond.baseValue || Diamond.baseValue < 0)))
                {
                    starCount++;
                }
                if (Star != null)
                {
                    if (Star.value > 0)
                    {
                        starCount++;
                    }
                }
                if (Save == null || (Save != null && (Save.value >= Save.baseValue || Save.baseValue < 0)))
                {
                    starCount++;
                }

                if (Death == null || (Death != null && Death.value == 0))
                {
                    starCount++;
                }


                // isWin is set only for non-cheating runs in this branch.
                isWin = true;

                // Clearance info is uploaded only for a logged-in user outside Test mode with at
                // most one player. The win panel stays at least 5 s until the reply arrives. The
                // "R" label is added when Gatd.rr is set. Item-free runs add time, resources and
                // the frame-gap totals.
                if (User.GetUserInfo() != null && gli.loadMode != GameLoadInfo.GameLoadMode.Test && PlayerManager.GetPlayerCount() <= 1)
                {

                    wp.SetMinShowTime(5f);
                    //上传本次的通关信息
                    JsonTI upJti = new JsonTI();
                    if (GameData.GetInstance().Gatd.rr)
                    {
                        upJti.label = "R";
                    }
                    upJti.content = GetInstance().gd.gid.id;//要求关卡的ID
                    upJti.type = "<SGI_C>";
                    upJti.userInfo = User.GetUserInfo();

                    Debug.Log("isUseItem - " + isUseItem);

                    if (!isUseItem)
                    {
                        upJti.ci = new ClearanceInfo();

                        upJti.ci.v = GetInstance().gd.gid.ver;

                        upJti.ci.time = cd.useTime;
                        upJti.ci.grds = cd.grds;

                        upJti.ci.cc = GetInstance().changeCount;
                        upJti.ci.ct = GetInstance().changeTime_T;
                    }

                    ClientControl.Send(upJti, UploadClearanceInfoEnd);
                }
            }
            else
            {
                // A cheating run is marked, and its star count stays 0.
                wf = wp.AddInfo("作弊！");
                wf.SetColor(Color.green);
            }



            // The grade comes from the star count stored in the clearance data.
            cd.star = starCount;
            wf = wp.AddInfo("最终评分：" + cd.GetGrade().grade);
            wf.SetColor(cd.GetGrade().color);

        }

        // The clearance data is kept on gd and in the cached archive; achievements receive it only
        // for official levels.
        GetInstance().gd.Cd = cd;


        CacheGameArchiveData.CD = cd;

        if (IsOfficialLevel())
        {
            AchievementSystem.GetInstance().SetClearanceData(cd);
        }

    }

    private static void UploadClearanceInfoEnd(JsonTI jti)
    {
        // Marks the clearance as uploaded and lifts the win panel's minimum display time.
        CacheGameArchiveData.CD.isUpDataToServerEnd = true;

        wp.SetMinShowTime(0f);
        canUpRec = true;
        if (jti.IsError())
        {
            UI_InfoBox.Create("无法上传通关信息", jti.GetErrorText());
        }
        else if (jti.content == "UREC")
        {
            if (!isUseItem && GetInstance().saveWorldRecordInfo)
            {
                UpURECIB(jti.rl != null && jti.rl.playerRanking == 1);
            }
        }

        if (jti.rl != null)
        {
            UI_RankingList.Create(null, jti.rl, false);
        }
    }

    private static void OnCloseRankingList()
    {
        if (wp != null)
        {
            // Moves the win panel back to the centre of its parent.
            wp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        }
    }

    /// <summary>
    /// Shows either a new-record box, comparing with the previous record when one is known, or a
    /// plain upload box. Its close handler decides what follows, and the upload starts right away.
    /// </summary>
    private static void UpURECIB(bool isNewWR = false)
    {
        Debug.Log(3333);
        if (isNewWR)
        {
            if (GetInstance().wri != null)
            {
                worldRecordIB = UI_InfoBox.Create("新世界纪录！", "<b>名字：<color=blue>[" + GetInstance().wri.worldRecordName + "]</color>  >>>  <color=red>[" + User.GetUserInfo().name + "]</color>\n" +
                    "用时：<color=blue>[" + GetInstance().wri.worldRecordTime + "]</color>  >>>  <color=red>[" + GetInstance().gameTime.GetTime() + "]</color></b>");
            }
            else
            {
                worldRecordIB = UI_InfoBox.Create("新世界纪录！", "<b>名字：<color=red>[" + User.GetUserInfo().name + "]</color>\n" +
                    "用时：<color=red>[" + GetInstance().gameTime.GetTime() + "]</color></b>");
            }
        }
        else
        {
            worldRecordIB = UI_InfoBox.Create("上传通关信息", "");
        }
        worldRecordIB.E_OnClose += OnCloseWorldRecordIB;
        worldRecordIB.SetMinShowTime(5f);
        //上传世界记录
        UploadWorldRecordEnd_();
    }

    private static void UploadWorldRecordEnd(JsonTI jti)
    {
        UploadWorldRecordEnd_();
    }

    private static void OnCloseWorldRecordIB()
    {
        // Closing shows the win panel when the upload succeeded or was not possible. Otherwise it
        // pauses and offers a retry, where choosing no also shows the win panel.
        if (UploadWorldRecordRECEnd || !canUpRec)
        {
            ShowWP();
            
        }
        else
        {
            UI_Confirmed sc = UI_Confirmed.Create("是否重试", "当前没有完成通关录像的上传，是否需要重试");
            sc.E_OnClickOKButton += ReUploadWorldRecordREC;
            sc.E_OnClickNoButton += ShowWP;
            Pause();
        }
    }

    private static void ShowWP()
    {
        // Recovery balances the Pause made when the retry prompt opened.
        Recovery();
        if (wp)
        {
            wp.gameObject.SetActive(true);
        }
    }

    private static void ReUploadWorldRecordREC()
    {
        // Rebuilds the dialog first if it is gone, because the upload writes its progress into it.
        if(worldRecordIB == null)
        {
            UpURECIB();
        }
        UploadWorldRecordEnd_();
    }

    private static UI_InfoBox worldRecordIB;
    private static UI_WinPanel wp;

    /// <summary>
    /// 把关卡REC关联信息创建为可运输的文件对象
    /// </summary>
    /// <returns></returns>
    private static UnitRECInfo CreateUnitRECInfo()
    {
        // Returns null without a recorder or a logged-in user.
        if(urec == null || User.GetUserInfo() == null) { return null; }
        UnitRECInfo uri = UnitRECInfo.Create(User.GetUserInfo(), urec.GetURAS(-1));
        uri.SetAni(urec.GetUnit());
        return uri;
    }

    private static void UploadWorldRecordEnd_()
    {
        //回放录像
        //进行下载或继续运行
        Debug.Log(urec + "_____" + worldRecordIB);
        // Needs the dialog, since progress text is appended to it. A blank line first separates
        // earlier content.
        if (worldRecordIB == null) { return; }
        if (worldRecordIB.GetContent() != null && worldRecordIB.GetContent().Length > 0) { worldRecordIB.SetContent(worldRecordIB.GetContent() + "\n\n"); }
        // Uploads only while the recorder exists and is not over time. Otherwise canUpRec is
        // cleared, so closing the dialog goes straight to the win panel.
        if (urec != null && !urec.IsOvertime() && worldRecordIB != null)
        {
            UploadWorldRecordRECEnd = false;
            worldRecordIB.SetContent(worldRecordIB.GetContent() + "<color=green>上传录像中，请稍后！</color>");
            JsonTI sendJti = new JsonTI();
            sendJti.content = GetInstance().gd.gid.id;
            sendJti.type = "<GFREC>";
            sendJti.uri = CreateUnitRECInfo();

            ClientControl.Send(sendJti, OnUnitRECInfoUploadEnd);

            worldRecordIB.SetMinShowTime(5f);
        }
        else
        {
            worldRecordIB.SetContent(worldRecordIB.GetContent() + "<color=green>不满足上传录像条件！</color>");
            worldRecordIB.SetMinShowTime(0f);
            canUpRec = false;
        }
    }

    /// <summary>
    /// 当录像信息上传完毕时执行的方法
    /// </summary>
    /// <param name="jti"></param>
    private static void OnUnitRECInfoUploadEnd(JsonTI jti)
    {
        if (worldRecordIB != null)
        {
            // Only a "Y" reply counts as success and sets UploadWorldRecordRECEnd; either reply
            // lifts the dialog's minimum display time.
            if (jti.content == "Y")
            {
                worldRecordIB.SetContent(worldRecordIB.GetContent() + "\n<color=green>上传成功！</color>");
                UploadWorldRecordRECEnd = true;
            }
            else
            {
                worldRecordIB.SetContent(worldRecordIB.GetContent() + "\n<color=red>上传失败！</color>");
            }
            worldRecordIB.SetMinShowTime(0f);
        }
    }

    //游戏结束
    [FunctionInfo(Name = "失败", Explain = "让游戏直接失败")]
    public static void Over()
    {
        UI_Over.Create();
    }

    public static bool IsOfficialLevel()
    {
        // False without a running session; otherwise true only for the Belvanex path.
        if (GetInstance() == null) { return false; }
        return GetInstance().gd.gid.IsBelvanexPath;
    }
}
