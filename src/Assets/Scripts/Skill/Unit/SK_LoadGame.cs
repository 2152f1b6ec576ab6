/*
 * Acts as an in-world door to another game file. It resolves the file path, loads the game info
 * and clearance record, shows the grade as floating text, and stays locked until the lead door has
 * a clearance record. Start-up registers this door as the lead door's nextLevelSK and sets the
 * lock state on a short timer. Interaction loads the game data; when server info (sgid) exists it
 * first checks for an update, and a newer server version drops the local data, which leads to a
 * download panel whose completion replays the interaction. A successful load replaces the global
 * GameData instance and loads the game scene.
 */
using UnityEngine;
using UnityEngine.Events;

public class SK_LoadGame : InteractiveSkill, IPointing
{
    [Info(Name = "游戏名字(文件名)")]
    public string gameName;
    [Info(Name = "默认路径")]
    public string defPath;
    /// <summary>
    /// With a non-empty defPath the file is defPath/AG_&lt;gameName&gt;; otherwise it sits under
    /// the current GameData's file path. For example, gameName "Level1" ends in "/AG_Level1".
    /// </summary>
    public string GamePath
    {
        get
        {
            if (defPath != null && defPath.Length > 0)
            {
                return defPath + "/AG_" + gameName;
            }
            else
            {
                return GameData.GetInstance().gid.GetFilePath() + "/AG_" + gameName;
            }
        }
    }
    [Info(Name = "前置关卡")]
    public Unit leadLevel;
    /// <summary>
    /// Filled at start from leadLevel; while it has no cd, this door stays locked.
    /// </summary>
    public SK_LoadGame leadLevelSK;

    private string path;
    private string playerPath;
    private GameInfoData gid;
    private ExtendedGameInfoData egid;
    /// <summary>
    /// Left null when no game info loads; otherwise it holds what GetClearanceData returns for the
    /// game id. Following doors and SK_PassInspection test it for null.
    /// </summary>
    public GameArchiveData.ClearanceData cd;
    private UI_FloatingText ft_;
    public GameInfoData sgid;
    private Unit targetUnit;
    public string icon = "window";
    public string icon_Close = "window_close";
    public SK_LoadGame nextLevelSK;
    [Info(Name = "初始锁定")]
    public bool initLock = false;
    private bool isLock = false;
    /// <summary>
    /// Game data loaded on interaction; it is cleared on disable and when the server holds a newer
    /// version.
    /// </summary>
    private GameData gd;
    private UI_InfoBox ib;
    private UI_ServerDownPanel sdp;

    public void OnPointing(Unit unit)
    {
        leadLevel = unit;
    }

    private void OnDisable()
    {
        if (ft_ != null)
        {
            ft_.SetShowState(false);
        }

        gd = null;
    }

    private void OnEnable()
    {
        if (ft_ != null)
        {
            ft_.SetShowState(true);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        interactiveUnitTargetType = "HostPlayer";
        collisionUnitTargetType = "HostPlayer";
    }

    protected override void OnStart_()
    {
        base.OnStart_();

        if (leadLevel != null)
        {
            leadLevelSK = (SK_LoadGame)leadLevel.GetSkill(typeof(SK_LoadGame));

            if (leadLevelSK != null)
            {
                leadLevelSK.nextLevelSK = this;
            }
        }

        LoadClearanceData();
        ShowStar();

        // Deferred by 0.01 s, so the result does not depend on whether the lead door's start-up,
        // which loads its cd, ran before this one.
        Timer.Create(SetLockStatus_, 0.01f);
    }

    private void LoadClearanceData()
    {
        path = GamePath;
        playerPath = Data.GameFilePath + "/编辑器教程相关/AG_" + gameName;

        // A local file takes priority, and the server-supplied sgid is the fallback.
        gid = GameEditor.GameFileToData<GameInfoData>(path);

        if (gid == null)
        {
            gid = sgid;
        }

        if (gid != null)
        {
            gid.SetFilePath(path);
            cd = GameData.GetInstance().Gad.GetClearanceData(gid.id);
        }
    }

    private void ShowStar()
    {
        if (cd != null)
        {
            GameArchiveData.ClearanceData.GradeData gd = cd.GetGrade();

            if (ft_ == null)
            {
                ft_ = UI_FloatingTextManager.CreateFloatingText("[ " + gd.grade + " ]\n", unit.GetPos_Pivot(new Vector2(0, 1)));
            }
            else
            {
                // Each call appends another grade line, which is why SetServerGameInfoData clears
                // the text before calling ShowStar.
                ft_.SetText(ft_.GetText() + "[ " + gd.grade + " ]\n");
            }

            ft_.SetColor(gd.color);
        }
    }

    /// <summary>
    /// Re-targets the door at a server game: gameName becomes the server id, the text is cleared,
    /// and clearance and lock state are reloaded. If the door is unlocked, the grade line is
    /// replaced by the name and author, each cut to six characters plus "..."; for example,
    /// "ABCDEFGH" becomes "ABCDEF...".
    /// </summary>
    public void SetServerGameInfoData(GameInfoData gid)
    {
        if (gid != null)
        {
            sgid = gid;
            gameName = gid.id;
            path = GamePath;

            if (ft_ != null)
            {
                ft_.SetText(string.Empty);
            }

            LoadClearanceData();
            ShowStar();
            SetLockStatus_();

            if (!isLock)
            {
                string name = gid.name;

                if (name.Length > 6)
                {
                    name = name.Substring(0, 6) + "...";
                }

                string author = gid.author;

                if (author.Length > 6)
                {
                    author = author.Substring(0, 6) + "...";
                }

                string text = name + "\n作者 - " + author + "\n\n";

                if (ft_ != null)
                {
                    ft_.SetText(text);
                }
                else
                {
                    ft_ = UI_FloatingTextManager.CreateFloatingText(text, unit.GetPos_Pivot(new Vector2(0, 1)));
                }
            }
        }
    }

    /// <summary>
    /// Writes this door's level and position into the GameData instance that is current before
    /// StartGame swaps instances, so it must run before SetInstance.
    /// </summary>
    private void OnStartGame()
    {
        GameData.GetInstance().Gad.InitLevel = level;
        GameData.GetInstance().Gad.InitPoint = transform.position;
    }

    public override string GetPromptText()
    {
        if (isLock)
            return TextData.GetText("@<LevelLock>");
        else
            return TextData.GetText("@<InteractionLoadGame>");
    }

    public void SetLockStatus(bool be)
    {
        if (be)
        {
            isLock = true;
            unit.SetSprite(SpriteManager.GetSprite(icon_Close));
        }
        else
        {
            isLock = false;
            unit.SetSprite(SpriteManager.GetSprite(icon));
        }
    }

    private void SetLockStatus_()
    {
        // Locked when there is no game name, when the lead door exists but has no clearance
        // record, or when initLock is set; locking also blanks the floating text.
        if (gameName == null || (leadLevelSK != null && leadLevelSK.cd == null) || initLock)
        {
            SetLockStatus(true);

            if (ft_ != null)
            {
                ft_.SetText(string.Empty);
            }
        }
        else
        {
            SetLockStatus(false);
        }
    }

    public bool GetLockStatus()
    {
        return isLock;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (cd != null && gid != null)
        {
            UI_InfoPanel.ClearInfo();

            string info = string.Empty;

            // Builds one line per grade entry: "Star" shows collected/maximum stars, entries with
            // a positive baseValue show value/baseValue, and all others show the value alone.
            if (cd.grds != null)
            {
                for (int i = 0; i < cd.grds.Length; i++)
                {
                    if (cd.grds[i].name == "Star")
                    {
                        info = info + "<color=yellow>" + cd.grds[i].Name + "</color> : " + cd.star + " / " + cd.GetStarMax() + "\n";
                    }
                    else if (cd.grds[i].baseValue > 0)
                    {
                        info = info + "<color=yellow>" + cd.grds[i].Name + "</color> : " + cd.grds[i].value + " / " + cd.grds[i].baseValue + "\n";
                    }
                    else
                    {
                        info = info + "<color=yellow>" + cd.grds[i].Name + "</color> : " + cd.grds[i].value + "\n";
                    }
                }
            }

            UI_InfoPanel.AddInfo(info, 0);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);

        UI_InfoPanel.ClearInfo();
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);

        if (isLock)
            return;

        // Interaction is ignored while the game info UI is open.
        if (!UI_GameInfo.IsOpen)
        {
            targetUnit = target;
            GameWorld.lastGameName = gameName;

            DeletePromptText();

            Debug.Log(GameData.GetInstance().gid.name);
            gd = GameEditor.GameFileToGameData(path);

            // Only server-backed games that also have local data check for updates; the info box
            // has a minimum show time of 5.
            if (gd != null && sgid != null)
            {
                ib = UI_InfoBox.Create("检测更新", "检测更新中，请稍后...");
                ib.SetMinShowTime(5);

                gd.LoadServerGameInfo(LoadServerInfoEnd);
            }
            else
            {
                StartGame(gd);
            }
        }
    }

    private void LoadServerInfoEnd()
    {
        if (ib != null)
        {
            ib.Close();
        }

        // A newer server version drops the local data, so StartGame takes the download branch.
        if (gd != null && gd.GetServerGameInfo() != null && gd.GetServerGameInfo().ver > gd.gid.ver)
        {
            gd = null;
        }

        StartGame(gd);
    }

    private void StartGame(GameData gd)
    {
        bool be = false;

        if (gd != null)
        {
            // A missing archive array is replaced by a new one, and play starts at archive index
            // 0; clearGameArchiveData always receives false here.
            GameArchiveArrayData ary = GameArchiveArray.Load(gd);

            if (ary == null)
            {
                ary = GameArchiveArrayData.Create();
            }

            gd.gameArchiveDataArray = ary;
            gd.gameArchiveIndex = 0;
        }

        if (gd != null)
        {
            OnStartGame();
            GameData.SetInstance(gd);

            Scene.LoadGameScene();

            if (nextLevelSK != null)
            {
                gd.SetNextGameInfo(nextLevelSK);
            }

            Game.gli.loadMode = GameLoadInfo.GameLoadMode.World;
            Game.gli.gameMode = GameMode.None;
            Game.gli.clearGameArchiveData = be;

            if (sgid != null)
            {
                Game.gli.unUseWroldItem = true;
            }
        }
        else if (sgid != null && sdp == null)
        {
            sdp = UI_ServerDownPanel.Create(sgid.id, GamePath, OnDownEnd);
        }
        else
        {
            Debug.LogError("关卡文件不存在 - " + path);
        }
    }

    /// <summary>
    /// Closes the panel and replays the interaction with the unit that started it, so the path is
    /// loaded again.
    /// </summary>
    private void OnDownEnd(UI_ServerDownPanel sdp_)
    {
        sdp.Close();

        OnInteraction(targetUnit);
    }
}
