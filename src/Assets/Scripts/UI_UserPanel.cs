/*
 * Drives the user menu: it shows the login state (name and icon), lets the player rename, pick an
 * icon, save or log out, and manages the player's own uploaded games. Start wires every button,
 * resets the view through Init, then StartLogin either tries an automatic login or redisplays an
 * existing session. Most flows finish in callbacks: User.Login and User.Save report back into
 * OnLoginEnd and related methods, and ClientControl.Send callbacks complete server deletes, data
 * resets and cloud save loads. Two fields carry state between them: ui for the shown user and gid
 * for the selected game, whose null state hides the game action buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// 用户菜单, 退出菜单
/// </summary>
public class UI_UserPanel : MonoBehaviour
{
    [Header("用户图标")]
    public Image iconImage;
    public Image iconImage_I;
    public Button iconButton_I;
    [Header("用户名")]
    public Text nameText;   //原本的用户名
    public InputField nameIF;   //输入框
    [Header("用户购按钮")]
    public Button userButton;
    [Header("信息面板")]
    public GameObject infoPanel;
    public Button returnButton;
    public Button saveButton;
    public Button quitButton;

    [Header("游戏选择")]
    public Button gameSelectButton;
    public UI_GameHall gameHall;
    public Button openGameButton;
    public Button deleteGameButton;
    public Button reGameDataButton;
    public Button editGameButton;
    public Image gameIconImage;
    public Text gameNameText;
    public Text genuineText;

    /// <summary>
    /// Static, so only the first panel that starts in this run attempts the automatic login; later
    /// instances take the else branch of StartLogin.
    /// </summary>
    private static bool autoLogin = true;
    /// <summary>
    /// Copy of the user shown in the panel; null means the logged-out view set by Init.
    /// </summary>
    private UserInfo ui;
    /// <summary>
    /// gi holds the picked GameInfo and gid the data of that game; gid decides which action buttons
    /// are visible.
    /// </summary>
    private GameInfo gi;
    private GameInfoData gid;//玩家自己的关卡

    /// <summary>
    /// Static, so once the player declines cloud sync, later logins in this run skip the save-key
    /// checks in OnLoginEnd.
    /// </summary>
    static private bool isCancelServerSave = false;
    /// <summary>
    /// Countdown in seconds for a delayed login; a value at or below zero means no retry is
    /// pending.
    /// </summary>
    private float autoLoginTime = -1;

    private void Start()
    {
        //注册事件
        iconButton_I.onClick.AddListener(OnClickSelectIcon);
        nameIF.onEndEdit.AddListener(OnInputUserName);
        userButton.onClick.AddListener(OnClickUserButton);
        returnButton.onClick.AddListener(OnClickReturnButton);
        saveButton.onClick.AddListener(OnClickSaveButton);
        quitButton.onClick.AddListener(OnClickQuitButton);
        gameSelectButton.onClick.AddListener(OnClickSelectGame);
        deleteGameButton.onClick.AddListener(OnClickDeleteGame);
        reGameDataButton.onClick.AddListener(OnClickDeleteData);
        editGameButton.onClick.AddListener(OnClickEditGame);
        // The edit button's child label, if it has one, is overwritten at runtime.
        Text edit_t = editGameButton.GetComponentInChildren<Text>();
        if (edit_t)
            edit_t.text = "移动至我的游戏";
        openGameButton.onClick.AddListener(OnClickOpenGame);

        // Init runs before StartLogin so the logged-out view is in place before any login callback
        // fills it.
        Init();
        StartLogin();
    }

    /// <summary>
    /// 开始登入
    /// </summary>
    public void StartLogin()
    {
        if(autoLogin)
        {
            // With a stored key, login starts at once; without one, Update counts 0.5 s down by
            // frame time and then tries once.
            if(User.IsHasUserKey())
                User.Login(OnLoginEnd, false);
            else
                autoLoginTime = 0.5f;   //没有key则等个0.5s尝试
            autoLogin = false;
        }
        else//非自动登入则检查有没有登入信息
        {
            // Reuses the session held by User, so a new panel shows the logged-in user without
            // sending a new request.
            if (User.GetUserInfo() != null)
                OnLoginEnd(User.GetUserInfo());
        }
    }

    private void Update()
    {
        if(autoLoginTime > 0)
        {
            autoLoginTime -= Time.deltaTime;
            // Login fires only if nobody logged in during the wait, so a manual login made within
            // that half second is not repeated.
            if (autoLoginTime <= 0 && User.GetUserInfo() == null)
                User.Login(OnLoginEnd, false);
        }
    }

    #region 初始化
    /// <summary>
    /// 初始化页面
    /// </summary>
    private void Init()
    {
        nameText.text = "未登入";
        nameIF.text = "未登入";
        // Both icon images fall back to the null sprite, and SetGID(null) clears and hides the
        // game section.
        iconImage.sprite = SpriteManager.GetNullSprite();
        iconImage_I.sprite = SpriteManager.GetNullSprite();
        SetGID(null);
    }
    #endregion

    #region 修改用户信息
    /// <summary>
    /// 输入用户名
    /// </summary>
    private void OnInputUserName(string name)
    {
        // Edits change ui and SetUserInfo redraws it; no request is sent from here. If ui is null,
        // SetUserInfo(null) only resets the view.
        if (ui != null)
            ui.name = name;
        SetUserInfo(ui);
    }

    /// <summary>
    /// 初始化选择图标
    /// </summary>
    private void OnClickSelectIcon()
    {
        UI_SpritePanel.Create(OnSelectIconEnd);
    }
    //选择图标结束
    private void OnSelectIconEnd(SpriteData sd)
    {
        if (ui != null)
            ui.iconID = sd.id;
        SetUserInfo(ui);
    }
    #endregion

    #region 选择游戏

    /// <summary>
    /// 打开游戏
    /// </summary>
    private void OnClickOpenGame()
    {
        // Opening needs a downloaded copy, so a game with no local path shows a notice instead.
        // The info panel closes before the game hall opens with the selection.
        if (gameHall && gi != null)
        {
            if (gid.LocalPath == null)
            {
                UI_InfoBox.Create("请先下载到本地！", "请先将游戏下载到本地！");
                return;
            }
            CloseInfoPanel();
            gameHall.Open();
            gameHall.SelectGameFileEnd(gi);
        }
    }

    #endregion

    #region 选择用户自己的游戏

    /// <summary>
    /// 初始化选择游戏
    /// </summary>
    private void OnClickSelectGame()
    {
        if (ui == null)
            return;
        // The file picker is filtered to games whose user is this player's id, and its confirm
        // button is turned on.
        UI_GameFielSelectPanel gs = UI_GameFielSelectPanel.CreateFind(
            new GameFileFindInfo { user = ui.id }, OnSelectGameEnd);
        gs.OpenConfirmButton();
    }

    //结束选择游戏
    private void OnSelectGameEnd(GameInfo gi)
    {
        this.gi = gi;
        // The icon comes from the GameInfo, while the name and buttons come from its gid through
        // SetGID.
        gameIconImage.sprite = gi.icon;
        SetGID(gi.gid);
    }

    //设置GameInfoData
    private void SetGID(GameInfoData gid)
    {
        this.gid = gid;
        // Null hides all four game actions and restores the prompt text and the null icon; a
        // non-null value shows them and keeps whatever icon was set before.
        if (gid == null)
        {
            gameNameText.text = "点击下方选择我的游戏";

            openGameButton.gameObject.SetActive(false);
            editGameButton.gameObject.SetActive(false);
            deleteGameButton.gameObject.SetActive(false);
            reGameDataButton.gameObject.SetActive(false);

            gameIconImage.sprite = SpriteManager.GetNullSprite();
        }
        else
        {
            gameNameText.text = gid.name;

            openGameButton.gameObject.SetActive(true);
            editGameButton.gameObject.SetActive(true);
            deleteGameButton.gameObject.SetActive(true);
            reGameDataButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 编辑。移动到MyGame中
    /// </summary>
    private void OnClickEditGame()
    {
        if (gid == null)
            return;
        if (gid.LocalPath == null)
        {
            UI_InfoBox.Create("请先下载到本地！", "请先将游戏下载到本地！");
            return;
        }
        // The local folder is moved, not copied, into GameFileSavePath under its own folder name,
        // so a LocalPath ending in abc lands at GameFileSavePath/abc. A missing source folder ends
        // silently, and an existing target stops with a message so nothing is overwritten.
        DirectoryInfo dir = new DirectoryInfo(gid.LocalPath);
        if (!dir.Exists)
            return;
        DirectoryInfo dir2 = new DirectoryInfo(Data.GameFileSavePath + "/" + dir.Name);
        if (dir2.Exists)
        {
            UI_InfoBox.Create("移动失败", "我的游戏中已经存在该关卡");
            return;
        }

        try
        {
            // Any exception from the move is shown to the player instead of being thrown.
            dir.MoveTo(dir2.FullName);
            UI_InfoBox.Create("移动成功", "已将该关卡移动至我的游戏中");
        }
        catch(System.Exception e)
        {
            UI_InfoBox.Create("移动失败", e.Message);
        }
    }

    /// <summary>
    /// 删除游戏
    /// </summary>
    private void OnClickDeleteGame()
    {
        if(gid == null)
            return;
        UI_Confirmed.Create("确定删除?", "你确定要删除 <color=green>[" + gid.name + "]</color> 吗?\n\n" +
            "<color=red>注意：这里是从服务器上删除\n(删除后其他玩家将无法下载)</color>", OnConfirmDeleteGame);
    }

    //删除
    private void OnConfirmDeleteGame()
    {
        // gid is checked again because the selection may have been cleared while the dialog was
        // open.
        if (gid == null)
            return;
        ClientControl.Send("<Delete>", gid.GetServerFullPath(), OnDeleteGameEnd);
    }

    //删除游戏完成
    private void OnDeleteGameEnd(JsonTI jti)
    {
        // The reply is not inspected; any reply clears the selection.
        SetGID(null);
    }

    /// <summary>
    /// 重置游戏数据
    /// </summary>
    private void OnClickDeleteData()
    {
        // The order of the options matters: OnSelectDeleteData maps index 0 to messages, 1 to
        // world records, 2 to ranking, 3 to all and 4 to cancel.
        UI_SelectBoxPanel sp = UI_SelectBoxPanel.Create("需要删除哪些数据");
        sp.E_OnSelect += OnSelectDeleteData;
        sp.Add("留言");
        sp.Add("世界纪录");
        sp.Add("排行榜");
        sp.Add("全部");
        sp.Add("取消");
    }
    //选择重置类型
    private void OnSelectDeleteData(UI_SelectBox sb)
    {
        if (sb.index == 4)
            return;
        if (sb.index == 3)
        {
            OnClickReGameData();
        }
        else
        {
            // The dialog is built with no callback, and the handler for the chosen index is
            // attached afterwards, so each confirm sends one labelled reset.
            UI_Confirmed ic = UI_Confirmed.Create("删除数据?", "你确定要删除 <color=red>" + sb.GetText() + "</color> 吗?", null);
            if (sb.index == 0)
                ic.E_OnClickOKButton += OnConfirmDeletePMData;
            else if (sb.index == 1)
                ic.E_OnClickOKButton += OnConfirmDeleteWRIData;
            else if (sb.index == 2)
                ic.E_OnClickOKButton += OnConfirmDeleteRankingData;
        }
    }

    /// <summary>
    /// 重置游戏数据
    /// </summary>
    private void OnClickReGameData()
    {
        if (gid == null)
            return;
        UI_Confirmed.Create("重置游戏数据?", "你确定要重置 <color=green>[" + gid.name + "]</color> 吗?\n\n" +
            "<color=red>注意：重置后将清除 下载次数、通关次数、玩家留言、世界纪录等</color>", OnConfirmReGameData);
    }

    private void OnConfirmReGameData()
    {
        if (gid == null)
            return;
        SendReGameData(null);
    }

    //发送重置请求
    private void SendReGameData(JsonTI jti)
    {
        // A null request means a full reset of gid.id. Otherwise the prepared request, whose label
        // names one kind of data, is sent as it is.
        if(jti == null)
            ClientControl.Send("<ReGameData>", gid.id, OnReGameDataEnd);
        else
            ClientControl.Send(jti, OnReGameDataEnd);
    }

    //删除留言
    private void OnConfirmDeletePMData()
    {
        if (gid == null)
            return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        // The label picks the data to clear: PM for messages, WRI for world records and RL for
        // ranking.
        jti.label = "PM";
        SendReGameData(jti);
    }
    //删除数据
    private void OnConfirmDeleteDownData()
    {
        if (gid == null)
            return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        // Same request shape as the others, with the label Down.
        jti.label = "Down";
        SendReGameData(jti);
    }
    //世界纪录
    private void OnConfirmDeleteWRIData()
    {
        if (gid == null)
            return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "WRI";
        SendReGameData(jti);
    }
    //排行榜
    private void OnConfirmDeleteRankingData()
    {
        if (gid == null)
            return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "RL";
        SendReGameData(jti);
    }
    //重置数据完成
    private void OnReGameDataEnd(JsonTI jti)
    {
        UI_InfoBox.Create("重置数据完成！", "已重置游戏数据");
    }

    #endregion

    #region 打开面板
    //打开面板
    private void OpenInfoPanel()
    {
        // Called only from OnLoginEnd_OpenInfoPanel after SetUserInfo, so ui is the user that was
        // just set.
        UI_UserPanel_New.Creator(ui.id, this);
    }

    //关闭面板
    private void CloseInfoPanel()
    {
        // Only infoPanel is hidden; the panel created in OpenInfoPanel is not touched here.
        infoPanel.SetActive(false);
    }

    /// <summary>
    /// 返回
    /// </summary>
    private void OnClickReturnButton()
    {
        CloseInfoPanel();
    }

    /// <summary>
    /// 保存
    /// </summary>
    private void OnClickSaveButton()
    {
        // A name longer than 10 characters blocks the save. With no session the check is skipped
        // and User.Save still runs.
        if (User.GetUserInfo() != null && User.GetUserInfo().name.Length > 10)
        {
            UI_InfoBox.Create("名字过长", "名字不能超过10个字符");
            return;
        }
        User.Save(OnSaveEnd);
    }
    //保存完成
    private void OnSaveEnd(JsonTI jti)
    {
        CloseInfoPanel();
    }

    /// <summary>
    /// 退出登入
    /// </summary>
    private void OnClickQuitButton()
    {
        // Both the local copy and User's session are cleared, then the view resets to logged out.
        ui = null;
        User.Clear();
        CloseInfoPanel();
        Init();
    }
    #endregion

    #region 登入

    /// <summary>
    /// 按钮
    /// </summary>
    public void OnClickUserButton()
    {
        // With a session the info panel opens at once. Otherwise login runs and OnLoginEnd only
        // updates the view, so a second click is needed to open the panel.
        if(User.GetUserInfo() != null)
        {
            OnLoginEnd_OpenInfoPanel(User.GetUserInfo());
        }
        else
        {
            User.Login(OnLoginEnd, true);
        }
    }

    /// <summary>
    /// 登入完成并打开面板
    /// </summary>
    private void OnLoginEnd_OpenInfoPanel(UserInfo ui)
    {
        SetUserInfo(ui);
        OpenInfoPanel();
    }

    /// <summary>
    /// 登入完成
    /// </summary>
    private void OnLoginEnd(UserInfo ui)
    {
        SetUserInfo(ui);
        if (isCancelServerSave)
            return;
        // Each device keeps a generated key under [UserSaveKey], and the account's key names the
        // device whose save is synced.
        string lkey = InternalData.Load<string>("[UserSaveKey]");
        if (lkey == null || lkey.Length <= 0)   //本机没有key则生成一个
        {
            lkey = Tool.GetGuid(null);
            InternalData.Save("[UserSaveKey]", lkey);
        }
        // When the keys differ, an account with no key is offered sync for this device. An account
        // tied to another device is first offered that cloud save, and refusing falls back to the
        // sync offer.
        if (lkey != ui.key)
        {
            if (ui.key == null || ui.key.Length <= 0)
                SetUserKeyStart();
            else
                UI_Confirmed.Create("是否载入云存档", "注意：载入云存档后当前存档数据会被覆盖！", LoadUserSave).E_OnClickNoButton += OnCancelUserSave;
        }
    }
    //设置云同步
    private void SetUserKeyStart()
    {
        UI_Confirmed.Create("是否启用云同步", "是否让服务器同步这台设备的游戏存档\n\n<color=red>注意：只有游戏时间大于10分钟的存档才会同步</color>", SetUserKey).E_OnClickNoButton += OnCancelServerSave;
    }
    //拒绝启用,这个小窗口判定
    private void OnCancelServerSave()
    {
        // Static, so the save-key prompts stay away for the rest of the run.
        isCancelServerSave = true;
    }
    //设置同步服务器
    private void SetUserKey()
    {
        // Writes this device's key into the session user and saves it, which makes this the sync
        // device.
        UserInfo ui = User.GetUserInfo();
        if (ui != null)
        {
            string key = InternalData.Load<string>("[UserSaveKey]");
            ui.key = key;
            User.Save(SetUserKeyEnd);
        }
    }
    private void SetUserKeyEnd(JsonTI jti)
    {
        UI_InfoBox.Create("设置成功", "已成功设置为云同步设备");
    }

    /// <summary>
    /// 关闭确认载入
    /// </summary>
    private void OnCancelUserSave()
    {
        SetUserKeyStart();
    }

    /// <summary>
    /// 载入用户存档
    /// </summary>
    private void LoadUserSave()
    {
        loadUserSaveIB = UI_InfoBox.Create("加载云存档中", "加载云存档中，请稍后...");
        // SetMinShowTime(10) keeps the box up while the request runs, and the reply lowers the
        // minimum to 0.
        loadUserSaveIB.SetMinShowTime(10);
        ClientControl.Send(new JsonTI { type = "[SAVE]", userID = User.GetUserID()}, LoadUserSaveEnd);
    }
    //载入完成
    private void LoadUserSaveEnd(JsonTI jti)
    {
        if(loadUserSaveIB != null)
        {
            loadUserSaveIB.SetContent("加载完成！");
            loadUserSaveIB.SetMinShowTime(0);
            // Each server entry is written to PlayerPrefs under its own key, replacing any local
            // value with the same key.
            if(jti.ssda != null)
            {
                //循环添加数据
                foreach (GameArchive.ServerSaveData ssd in jti.ssda.ssds)
                    PlayerPrefs.SetString(ssd.key, ssd.json);
            }

            //写入标识
            if (ui != null)
            {
                // The device key is then stored on the account, so the next login finds matching
                // keys and skips the prompts.
                string lkey = InternalData.Load<string>("[UserSaveKey]");
                ui.key = lkey;
                User.Save(null);
            }
        }
    }
    //载入框
    private UI_InfoBox loadUserSaveIB;
    #endregion

    #region 设置登入显示
    /// <summary>
    /// 设置UI中的用户信息显示
    /// </summary>
    private void SetUserInfo(UserInfo ui)
    {
        this.ui = ui;
        if(ui == null)
        {
            Init();
        }
        else
        {
            nameText.text = ui.name;
            // An administrator name, when present, is appended in brackets after the user name.
            if (ui.AdministratorName() != null)
                nameText.text += " - (" + ui.AdministratorName() + ")";
            nameIF.text = ui.name;
            // Both icon images show the same sprite for the user's iconID.
            iconImage.sprite = SpriteManager.GetSprite(ui.iconID, false);
            iconImage_I.sprite = SpriteManager.GetSprite(ui.iconID, false);

            if (ui.isSteamUser)
            {
                genuineText.gameObject.SetActive(false);
            }
            else
                genuineText.gameObject.SetActive(false);
        }
            
    }
    #endregion
}
