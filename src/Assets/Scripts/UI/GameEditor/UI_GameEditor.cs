/*
 * Runs the game editor's top-level UI: saving, loading, test runs, uploading, edit-permission
 * checks and a timed auto-backup. A save goes through SaveGame, which may first rewrite the game's
 * identity in GameData via SetGameAttribute and then calls GameEditor.SaveGame. The
 * E_OnSaveGameEnd event then resets the backup timer and, when saveEndRun is set, moves to the
 * game scene. Uploading needs a winning test run of the same id and version, which is recorded in
 * static fields that outlive the scene change, so Start can resume the upload when the editor
 * scene comes back with isUploadGame set. Static CT fields hold an archive that TestGame_CT hands
 * to the next test run.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_GameEditor : MonoBehaviour
{
    public Button createButton;
    public Button loadButton;
    public Button resettingButton;
    public Button testButton;
    /// <summary>
    /// Shown only while CTGAD is set and the last tested game id matches the loaded game, as
    /// CheckCTGAD decides after each load.
    /// </summary>
    public Button CTestButton;
    public Transform canHideTransfrom;
    public GameObject puac;
    public UI_GameInfoEditor gi;
    public UI_SaveGamePanel sgp;
    public UI_ObjectEditor oe;
    public UI_LevelEditor le;
    public UI_SelectPlaceUnit spu;
    public UI_PlaceUnit pu;
    public UI_PlaceObjectPanel pop;
    public UI_Tool tool;
    public EditorControl ec;
    public UI_AttributePanel ap;
    public UI_PathPanel pp;
    public UI_ObjectAttributesEditor oae;
    public UI_LevelPanel lp;
    public UI_LevelAttributePanel lap;
    public Transform bottom;
    public UI_HelpInfoPanel hip;

    private GameEditor ge;

    /// <summary>
    /// Continue-test state kept across scenes; ToGameScene clears all three once the archive has
    /// been handed to a test run.
    /// </summary>
    public static string CTLevelID = null;
    public static Vector2 CTPos = Data.NullVector2;
    public static GameArchiveData CTGAD = null;

    /// <summary>
    /// Yields null when there is no instance or the field is unassigned; the Unity bool checks also
    /// treat destroyed objects as missing.
    /// </summary>
    public static Transform CanHideTransfrom
    {
        get
        {
            if (GetInstance())
            {
                if (GetInstance().canHideTransfrom)
                {
                    return GetInstance().canHideTransfrom;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }

    public static UI_GameEditor instance;

    /// <summary>
    /// The tag lookup runs only in the editor scene while nothing is cached, so in other scenes
    /// this returns the cached value, which may be null.
    /// </summary>
    public static UI_GameEditor GetInstance()
    {
        if (instance == null && Scene.IsEditorScene)
        {
            GameObject o = GameObject.FindWithTag("UI_GameEditor");
            if (o)
            {
                instance = o.GetComponent<UI_GameEditor>();
            }
        }
        return instance;
    }


    /// <summary>
    /// autoBackupTime is the interval in seconds, read from settings in Start; autoBackupTime_
    /// counts the elapsed time; autoBackupHint keeps the warning to one per interval.
    /// </summary>
    private float autoBackupTime;
    private float autoBackupTime_;
    private bool autoBackupHint;

    private void Start()
    {
        ge = GameEditor.GetInstance();
        autoBackupTime = ExtendedSetInfoData.GetInstance().autoBackupTime;
        sgp.E_OnClose += OnCloseSGP;
        // Editor-world levels hide create and load and offer the reset button instead.
        if (GameData.GetInstance().Gatd.IsEditorLevel())
        {
            createButton.gameObject.SetActive(false);
            loadButton.gameObject.SetActive(false);
            resettingButton.gameObject.SetActive(true);
        }
        // isUploadGame is static, so it survives the trip to the game scene and back; it is
        // cleared first so the upload resumes once, and only after a win.
        if (isUploadGame)
        {
            isUploadGame = false;
            if (Game.isWin)
            {
                UploadGameStart();
            }
        }

        CTestButton.onClick.AddListener(TestGame_CT);
    }

    /// <summary>
    /// -1 means no pending reset of saveEndRun; positive values count down in Update.
    /// </summary>
    private float delayCancelSaveEndRunTime = -1;
    private bool saveEndRun = false;
    /// <summary>
    /// Static so that the game tested last in this session is remembered when the editor scene
    /// reloads.
    /// </summary>
    private static string lastTestID = null;
    /// <summary>
    /// Id and version of the game whose test run can qualify an upload; UploadGame compares them
    /// with the current game and Game.isWin.
    /// </summary>
    public static string uploadGameID = null;
    public static int uploadGameVer = 0;

    /// <summary>
    /// The events are static, so unsubscribing in OnDisable keeps a disabled or destroyed editor
    /// from receiving save and load callbacks.
    /// </summary>
    private void OnEnable()
    {
        GameEditor.E_OnLoadGameEnd += OnLoadGameEnd;
        GameEditor.E_OnSaveGameEnd += OnSaveGameEnd;
    }

    private void OnDisable()
    {
        GameEditor.E_OnLoadGameEnd -= OnLoadGameEnd;
        GameEditor.E_OnSaveGameEnd -= OnSaveGameEnd;
    }

    private void OnLoadGameEnd()
    {
        // Only games with an id get a permission check; a newly created game has none yet.
        if (GameData.GetInstance().gid.id != null)
        {
            DetectEditPermissionStart();
        }
        CheckCTGAD();
    }

    private void CheckCTGAD()
    {
        if (CTestButton == null)
        {
            return;
        }
        if (CTGAD != null && lastTestID == GameData.GetInstance().gid.id)
        {
            CTestButton.gameObject.SetActive(true);
        }
        else
        {
            CTestButton.gameObject.SetActive(false);
        }
    }

    private void UploadGameStart()
    {
        Debug.Log(GameData.GetInstance().gid.GetFileFullPath());
        // When Create returns null no end callback is attached, so the ranking check that follows
        // an upload does not run.
        FileTransfer ft = FileTransfer.Create(GameData.GetInstance().gid.GetFileFullPath());
        if (ft != null)
        {
            ft.De_OnSendEnd = UploadGameEnd;
        }
    }

    private void UploadGameEnd(JsonTI jti)
    {
        RankingList.GetRankingList(GameData.GetInstance().gid.id, LoadServerRLEnd, 1);
    }

    private void LoadServerRLEnd(JsonTI jti)
    {
        // The clear prompt is offered only when a ranking list with a positive average time
        // exists.
        if (jti.rl == null || jti.rl.timeAVG <= 0)
        {
            return;
        }
        UI_Confirmed.Create("是否清除纪录", "是否需要清除 <color=green>[排行榜]</color> 以及 <color=green>[世界纪录]</color>", ClearServerRL);
    }

    private void ClearServerRL()
    {
        // Clearing is two requests in sequence: "RL" here, then "WRI" in its callback, and only
        // then the completion box.
        ClientControl.Send(new JsonTI() { type = "<ReGameData>", content = GameData.GetInstance().gid.id, label = "RL" }, OnClearServerRLEnd);
    }
    private void OnClearServerRLEnd(JsonTI jti)
    {
        ClientControl.Send(new JsonTI() { type = "<ReGameData>", content = GameData.GetInstance().gid.id, label = "WRI" }, OnClearServerWRIEnd);
    }
    private void OnClearServerWRIEnd(JsonTI jti)
    {
        UI_InfoBox.Create("清除完成！", "已清除排行榜以及世界纪录");
    }


    public void CreateGame()
    {
        ge.CreateGame();
    }

    /// <summary>
    /// Changes GameData in place so the next save writes a separate game. Example: with saveAs set
    /// on a game named "A", the name becomes "A(New)", both ids go null, and below a new GUID fills
    /// both ids and the file name becomes "AG_" plus that GUID.
    /// </summary>
    private void SetGameAttribute()
    {
        if (GameData.GetInstance().Gatd.saveAs)
        {
            GameData.GetInstance().Gatd.saveAs = false;
            GameData.GetInstance().gid.name += "(New)";
            GameData.GetInstance().gid.id = null;
            GameData.GetInstance().egid.id = null;

            // Read before SetFileNameToNull, while the file name is still set.
            GameData.GetInstance().gid.SetCopyFilePath(GameData.GetInstance().gid.GetFileFullPath());
            GameData.GetInstance().gid.SetFileNameToNull();
        }

        // In copy mode for another user's game, the original id and user move to id_O and user_O,
        // the author becomes the current user, and permission and password are reset so the copy
        // starts with no open access.
        if (User.GetUserID() != GameData.GetInstance().gid.user && GameData.GetInstance().Gatd.pep == GameAttributeData.PlayerEditorPermission.Copy)
        {
            GameData.GetInstance().gid.name = ("(再创作)" + GameData.GetInstance().gid.name);
            GameData.GetInstance().gid.author = User.GetUserName();
            GameData.GetInstance().gid.id_O = GameData.GetInstance().gid.id;
            GameData.GetInstance().gid.user_O = GameData.GetInstance().gid.user;
            GameData.GetInstance().gid.user = null;
            GameData.GetInstance().gid.id = null;
            GameData.GetInstance().egid.id = null;
            GameData.GetInstance().Gatd.pep = GameAttributeData.PlayerEditorPermission.None;
            GameData.GetInstance().Gatd.ep = null;
            GameData.GetInstance().gid.SetCopyFilePath(GameData.GetInstance().gid.GetFileFullPath());
            GameData.GetInstance().gid.SetFileNameToNull();
        }

        // egid.id and gid.id always share one GUID after this step.
        if (GameData.GetInstance().egid.id == null)
        {
            GameData.GetInstance().egid.id = Tool.GetGuid("N");
            GameData.GetInstance().gid.id = GameData.GetInstance().egid.id;
        }

        if (GameData.GetInstance().gid.GetFileName() == null)
        {
            GameData.GetInstance().gid.SetFileName("AG_" + GameData.GetInstance().gid.id);
        }
    }

    public void SaveGame(bool saveEndRun = false)
    {
        // Editor-world levels skip SetGameAttribute and save under GameWorldLevelSavePath with
        // their current file name.
        if (!DetectEditPermission())
        {
            UI_Aikesi.Instance.AddHelpTextContent("你不能修改别人的关卡！", 2);
            return;
        }
        if (GameData.GetInstance().Gatd.IsEditorLevel())
        {
            GameEditor.SaveGame(GameData.GetInstance().gid.GetFileName(), Data.GameWorldLevelSavePath);
        }
        else
        {
            SetGameAttribute();
            GameEditor.SaveGame(GameData.GetInstance().gid.GetFileName(), GameData.GetInstance().gid.GetFilePath());
        }
    }

    private void OnCloseSGP()
    {
        // saveEndRun is cleared half a second after the save panel closes, through the countdown
        // in Update.
        delayCancelSaveEndRunTime = 0.5f;
    }

    private void Update()
    {
        if (delayCancelSaveEndRunTime > 0)
        {
            delayCancelSaveEndRunTime -= Time.deltaTime;
            if (delayCancelSaveEndRunTime <= 0)
            {
                this.saveEndRun = false;
                delayCancelSaveEndRunTime = -1;
            }
        }

        // An interval of zero or less turns auto-backup off.
        if (this.autoBackupTime > 0)
        {
            if (this.autoBackupTime_ < this.autoBackupTime)
            {
                this.autoBackupTime_ += Time.deltaTime;

                // The warning fires only for intervals above 7 seconds, once 7 or fewer remain;
                // with a 60 second interval it shows when the elapsed time reaches 53.
                if (!autoBackupHint && autoBackupTime > 7)
                {
                    float time = autoBackupTime - autoBackupTime_;
                    if (time <= 7)
                    {
                        UI_Aikesi.Instance.AddHelpTextContent("即将进行自动备份", 5);
                        autoBackupHint = true;
                    }
                }

                if (this.autoBackupTime_ >= this.autoBackupTime)
                {
                    // The timer restarts whether or not the save ran; OnSaveGameEnd also resets it
                    // when a save finishes.
                    if (CanAutoSave())
                    {
                        GameEditor.useAutoBackup = true;
                        SaveGame(saveEndRun: false);
                    }
                    this.autoBackupTime_ = 0;
                    autoBackupHint = false;
                }
            }
        }
    }

    /// <summary>
    /// Cached GameData, refreshed in LoadGame_ after each load.
    /// </summary>
    private GameData cgd;

    /// <summary>
    /// 是否可以进行自动保存
    /// </summary>
    /// <returns></returns>
    private bool CanAutoSave()
    {
        // Unsaved games, pending save-as and copy mode are left out because SaveGame would pass
        // them through SetGameAttribute and write a new game instead of a backup.
        if (cgd == null)
        {
            cgd = GameData.GetInstance();
        }
        return DetectEditPermission() &&
            cgd.gid.GetFileName() != null &&
            !cgd.Gatd.saveAs &&
            cgd.Gatd.pep != GameAttributeData.PlayerEditorPermission.Copy;
    }

    public void LoadGame()
    {
        // In a build the picker is limited to three locked categories and edit mode; inside the
        // Unity editor it opens unrestricted.
        if (!Application.isEditor)
        {
            var gffsp = UI_GameFielSelectPanel.Create(LoadGame_);
            gffsp.SetLockType(new string[] { "我的游戏", "下载完成", "自动备份" });
            gffsp.AddTypeSF("自动备份", "自动备份");
            gffsp.SetShowMode(UI_GameFielSelectPanel.ShowMode.CanEdit);
        }
        else
        {
            UI_GameFielSelectPanel.Create(LoadGame_);
        }
    }

    public void LoadGame_(GameInfo gi)
    {
        // A null selection loads nothing.
        if (gi == null)
        {
            return;
        }
        GameEditor.GetInstance().LoadGame(gi.gid.GetFilePath(), gi.gid.GetFileName());
        Debug.Log(gi.gid.GetFilePath() + "___" + gi.gid.GetFileName() + "___" + gi.gid.ver);
        cgd = GameData.GetInstance();
    }

    private bool canEdit;
    private void DetectEditPermissionStart()
    {
        // canEdit is reset for each loaded game. If the game is not yet editable, the game tested
        // last this session gets its mode silently, a password-protected game prompts, and any
        // other game gets its mode with a hint.
        canEdit = false;
        if (!DetectEditPermission())
        {
            GameAttributeData gad = GameData.GetInstance().Gatd;
            if (GameData.GetInstance().gid.id == lastTestID)
            {
                SetEditPermission(false);
            }
            else if (gad != null && gad.ep != null && gad.ep.Length > 0)
            {
                UI_TextInputBox.Create(OnInputEPEnd, "请输入编辑器密码", "", InputField.ContentType.Standard).CloseCancel();
            }
            else
            {
                SetEditPermission(true);
            }
        }
    }

    /// <summary>
    /// Edit and Copy modes set canEdit; View and every other mode clear it. The hint box appears
    /// only when openHint is true.
    /// </summary>
    private void SetEditPermission(bool openHint = true)
    {
        GameAttributeData gad = GameData.GetInstance().Gatd;
        if (gad == null)
        {
            canEdit = false;
            return;
        }
        if (gad.pep == GameAttributeData.PlayerEditorPermission.Edit)
        {
            canEdit = true;
            if (openHint)
            {
                UI_InfoBox.Create("开放编辑", "任何人都可以修改此图，但是后上传的会覆盖掉先上传的。注意：请不要进行恶意修改，若被发现将可能进行封号处理");
            }
        }
        else if (gad.pep == GameAttributeData.PlayerEditorPermission.Copy)
        {
            canEdit = true;
            if (openHint)
            {
                UI_InfoBox.Create("开放复刻", "你可以在此图基础上再创作。保存后将作为一张新地图，不与原图共享数据。");
            }
        }
        else if (gad.pep == GameAttributeData.PlayerEditorPermission.View)
        {
            canEdit = false;
            if (openHint)
            {
                UI_InfoBox.Create("开放查看", "你可以查看此图，但是不能进行修改！");
            }
        }
        else
        {
            canEdit = false;
            if (openHint)
            {
                UI_InfoBox.Create("注意", "[账号未登录] 或者 [关卡作者不匹配] 将无法保存关卡");
            }
        }
    }

    /// <summary>
    /// True when the game info allows editing, the session flag is set, or the code runs inside the
    /// Unity editor.
    /// </summary>
    private bool DetectEditPermission()
    {
        GameInfoData gid = GameData.GetInstance().gid;
        if (gid == null)
        {
            return false;
        }
        return gid.CanEdit || canEdit || Application.isEditor;
    }

    private void OnInputEPEnd(string str)
    {
        canEdit = false;
        // A null input leaves editing off; a wrong password reopens the prompt until it matches or
        // is cancelled.
        if (str == null)
        {
            return;
        }
        string ep = GameData.GetInstance().Gatd.ep;
        if (ep == null)
        {
            return;
        }
        if (str.Equals(ep))
        {
            // Even with the right password the mode decides: a View game stays read-only.
            SetEditPermission();
        }
        else
        {
            UI_TextInputBox.Create(OnInputEPEnd, "密码错误", "", InputField.ContentType.Standard).CloseCancel();
        }
    }

    private bool useCT = false;

    public void TestGame_CT()
    {
        // useCT is read and cleared in ToGameScene.
        useCT = true;
        TestGame();
    }

    public void TestGame()
    {
        if (!DetectEditPermission())
        {
            UI_Aikesi.Instance.AddHelpTextContent("你不能用别人的关卡进行测试！", 2);
            return;
        }
        // These flags are set before saving so that OnSaveGameEnd switches to the game scene once
        // the save completes.
        saveEndRun = true;
        GameEditor.isTestMode = true;
        SaveGame(true);
    }
    public void OpenFolder()
    {
        if (GameData.GetInstance().gid.GetFileFullPath() == null)
        {
            UI_Aikesi.Instance.AddHelpTextContent("保存游戏后才能使用", 5);
            return;
        }
        Debug.Log(GameData.GetInstance().gid.GetFileFullPath());
        Tool.OpenFolder(GameData.GetInstance().gid.GetFileFullPath());
    }
    private void OnSaveGameEnd()
    {
        // Any finished save, manual or automatic, restarts the backup interval.
        autoBackupTime_ = 0;
        if (saveEndRun)
        {
            ToGameScene();
        }
    }

    private void ToGameScene()
    {
        Debug.Log("测试游戏");
        Level level = LevelManager.CurrentLevel;
        PlaceUnit pu = null;
        if (level != null)
        {
            // A place unit named "Origin_Test" marks a test start point in the current level.
            pu = level.GetPlaceUnit("Origin_Test");
        }

        if (useCT)
        {
            Debug.Log("使用上次存档测试");
            uploadGameVer = 0;
            uploadGameID = null;
        }

        // The test start point is used only for ordinary tests; such runs clear the upload record,
        // so only a run from the regular start can qualify an upload.
        if (pu && !isUploadGame)
        {
            Debug.Log("使用测试起点");
            Game.InitLevel = pu.GetLevel();
            Game.InitPoint = pu.transform.position;
            uploadGameVer = 0;
            uploadGameID = null;
        }
        else
        {
            uploadGameVer = GameData.GetInstance().gid.ver;
            uploadGameID = GameData.GetInstance().gid.id;
        }
        Scene.LoadGameScene(GameEditor.GetInstance().fileName);

        // Editor-world levels keep their load mode; other games load in test mode.
        if (!GameData.GetInstance().Gatd.IsEditorLevel())
        {
            Game.gli.loadMode = GameLoadInfo.GameLoadMode.Test;
        }
        Game.gli.gameMode = GameMode.None;

        // Lets the returning editor skip the password prompt and decide whether the continue-test
        // button appears.
        lastTestID = GameData.GetInstance().gid.id;

        if(useCT)
        {
            // The stored archive is kept by turning off archive clearing, then the statics are
            // cleared so it is used once.
            Game.InitGameArchiveData = CTGAD;
            Game.gli.clearGameArchiveData = false;
            CTLevelID = null;
            CTGAD = null;
            CTPos = Data.NullVector2;
            useCT = false;
        }
    }

    public static bool isUploadGame = false;

    public void UploadGame()
    {
        Debug.Log("上传游戏");
        if (User.GetUserInfo() == null)
        {
            UI_InfoBox.Create("账号未登录", "必须登录了账号后才能上传游戏！");
            return;
        }
        if (GameData.GetInstance().gid.GetFilePath() == null)
        {
            UI_InfoBox.Create("请先保存游戏", "需要保存游戏后才能上传！");
            return;
        }

        long size = IO.GetDirectoryLength(GameData.GetInstance().gid.GetFileFullPath());

        Debug.Log("文件大小：" + size);

        // The limit is 30 × 1024 × 1024 = 31,457,280 bytes; a size equal to it is already
        // rejected.
        if (size >= 1024 * 1024 * 30)
        {
            UI_InfoBox.Create("游戏文件过大！", "游戏大小不能超过30MB");
            return;
        }

        if (GameData.GetInstance().gid.IsDefInfo())
        {
            UI_Confirmed.Create("请先填写基本信息", "请在 <color=green>[游戏信息]</color> 内填写\n <color=green>[游戏名字]</color>、<color=green>[作者名字]</color>、<color=green>[游戏类型]</color>、<color=green>[游戏难度]</color>", OpenGameInfo);
            // Clearing the record means an earlier winning test no longer qualifies, so after
            // filling in the info a new test is needed.
            uploadGameID = null;
            return;
        }


        // A matching winning test uploads at once; an account that passes DirectPassingCheck is
        // asked first, and that question takes precedence even when a test already qualifies.
        // Declining falls back to the test prompt.
        if ((uploadGameID == GameData.GetInstance().gid.id && uploadGameVer == GameData.GetInstance().gid.ver && Game.isWin) || DirectPassingCheck())
        {
            if (DirectPassingCheck())
            {
                UI_Confirmed.Create("直传游戏？", "账号已满足直传条件，是否需要直接上传？\n\n<color=red>【警告】\n严禁恶意上传无解图\n如有发现将进行封号处理</color>", DirectPassing).E_OnClickNoButton += CreateUploadGameBox;
            }
            else
            {
                UploadGameStart();
            }
        }
        else
        {
            CreateUploadGameBox();
        }
    }

    private bool DirectPassingCheck()
    {
        // Requires level 4 or higher and a server value of at least 50 for the "Fans" achievement.
        var ach = AchievementSystem.GetInstance().GetAchievementInfo_Server("Fans");
        return AchievementSystem.GetInstance().GetLevel() >= 4 && ach != null && ach.value >= 50;
    }

    private void DirectPassing()
    {
        SaveGame();
        UploadGameStart();
    }

    private void CreateUploadGameBox()
    {
        UI_Confirmed.Create("上传游戏？", "上传游戏前需要先通关一次\n点击 <color=green>[确定]</color> 开始", UploadGame_);
    }

    private void OpenGameInfo()
    {
        tool.Open("游戏信息");
    }

    /// <summary>
    /// After the test run is won, Start in the reloaded editor scene sees isUploadGame and starts
    /// the upload.
    /// </summary>
    private void UploadGame_()
    {
        isUploadGame = true;
        TestGame();
    }

    public void ResettingGameWorld()
    {
        // Reloads the tutorial game from the fixed official folder under the current file name,
        // and only for editor-world levels.
        if (GameData.GetInstance().Gatd.IsEditorLevel())
        {
            GameEditor.GetInstance().LoadGame(Data.GameFilePath + "/官方/编辑器教程", GameData.GetInstance().gid.GetFileName());
        }
    }

    public void OpenObjectEditor()
    {
        // Each call toggles the panel between shown and hidden.
        oe.gameObject.SetActive(!oe.gameObject.activeSelf);
    }
    public void OpenLevelEditor()
    {
        le.gameObject.SetActive(!le.gameObject.activeSelf);
    }
}
