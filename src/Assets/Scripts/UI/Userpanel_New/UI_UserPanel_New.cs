/*
 * Drives a user profile panel that either shows the logged-in user with editing controls or
 * another user with a follow button. Each Creator overload instantiates the prefab and calls Init,
 * which resets everything to an empty state. It then applies a UserInfo, either directly or after
 * a "[GUI]" server reply; SetUserInfo decides which owner-only controls appear. A game picked from
 * search, favorites or play records is stored in gi/gid and shown through SetGID, which also gates
 * the owner-only game actions. Nearly every action sends a JsonTI through ClientControl.Send and
 * finishes in a callback that updates this panel or opens an info box.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_UserPanel_New : MonoBehaviour
{ 
    public Image iconImage;
    public InputField nameIF;

    public Button returnButton;
    public Button saveButton;
    public Button loginButton;
    public Button quitButton;

    public Button gameSelectButton; 
    private UI_GameHall gameHall;
    /// <summary>
    /// Lazily finds the main-menu object by tag and caches its hall; while nothing is found it
    /// returns null and searches again on the next access.
    /// </summary>
    private UI_GameHall GameHall
    {
        get
        {
            if (gameHall == null)
            {
                GameObject ugo = GameObject.FindGameObjectWithTag("UI_MainMenu");
                if (ugo != null)
                {
                    UI_MainMenu um = ugo.GetComponent<UI_MainMenu>();
                    if (um != null)
                    {
                        gameHall = um.gh;
                    }
                }
            }
            return gameHall;
        }
    }
    public Button openGameButton;
    public Button deleteGameButton;
    public Button reGameDataButton; 
    public Button editGameButton;

    private GameObject gameEditPanel;
    public Image gameIconImage;
    public Text gameNameText;
    public Text gameDescribeText;


    public Button playRecordButton;
    public Button favoritesButton;
    public Button addFavoritesButton;
    public Button deleteFavoritesButton;

    public Button likeListButton;
    public Button fansListButton;
    public Button likeButton;
     
    #region ButtonText 
    Text favoritesButtonText;
    Text likeListButtonText;
    Text fansListButtonText;
    Text likeButtonText;

    #endregion
     
    public RectTransform leftButtonPanel;
    private void Awake()
    { 
        // The edit panel is taken as the parent of the game name text; SetGID shows and hides it,
        // so this must be set before Init runs.
        gameEditPanel = gameNameText.transform.parent.gameObject; 
        iconImage.GetComponent<Button>().onClick.AddListener(OnClickSelectIcon);

        // These texts are cached here because SetUserInfo and the like/fans callbacks write to
        // them, possibly before Start has run.
        favoritesButtonText = favoritesButton.GetComponentInChildren<Text>();
        likeButtonText = likeButton.GetComponentInChildren<Text>();
        likeListButtonText = likeListButton.GetComponentInChildren<Text>();
        fansListButtonText = fansListButton.GetComponentInChildren<Text>();
    }

    void Start()
    {
        nameIF.onEndEdit.AddListener(OnInputUserName);
        returnButton.onClick.AddListener(OnClickReturnButton);
        saveButton.onClick.AddListener(OnClickSaveButton);
        quitButton.onClick.AddListener(OnClickQuitButton);
        loginButton.onClick.AddListener(OnClickLoginButton);


        gameSelectButton.onClick.AddListener(OnClickSelectGame);
        deleteGameButton.onClick.AddListener(OnClickDeleteGame);
        reGameDataButton.onClick.AddListener(OnClickDeleteData);
        editGameButton.onClick.AddListener(OnClickEditGame);

        Text text = editGameButton.GetComponentInChildren<Text>();
        if (text)
        {
            // The edit button is relabelled because OnClickEditGame moves the local game folder
            // into the user's own games rather than opening an editor.
            text.text = "移动至我的游戏";
        } 

        openGameButton.onClick.AddListener(OnClickOpenGame);
         
        playRecordButton.onClick.AddListener(OnClickPlayRecord);
        favoritesButton.onClick.AddListener(OnClickFavorites);
        addFavoritesButton.onClick.AddListener(OnClickCreatorFavoritesButton);
        deleteFavoritesButton.onClick.AddListener(OnClickDeleteFavoritesButton);
         
        likeListButton.onClick.AddListener(OnClickLikeListButton);
        fansListButton.onClick.AddListener(OnClickFansListButton);
        likeButton.onClick.AddListener(OnClickLikeButton);

        // The follow button stays hidden until LoadURIEnd confirms a relation query for another
        // user's profile.
        likeButton.gameObject.SetActive(false);

    }


    public static UI_UserPanel_New Creator(string uid, UI_UserPanel up_ = null)
    {
        UI_UserPanel_New upn = OBJ.CreateUI("UI/UI_UserPanel_New").GetComponent<UI_UserPanel_New>();
        // When opened from a UI_UserPanel, that panel's icon and name widgets are mirrored by
        // SetUserInfo, and up_ is kept so a successful account switch can reopen it.
        if (up_ != null)
        {
            upn.userIconImage = up_.iconImage;
            upn.userNameText = up_.nameText;
            upn.up_ = up_;
        }
        upn.Init();

        // The panel stays in the Init state until the "[GUI]" reply arrives and OnLoadUserInfoEnd
        // applies the returned user.
        ClientControl.Send("[GUI]", uid, upn.OnLoadUserInfoEnd);

        return upn;
    }

    void OnLoadUserInfoEnd(JsonTI jti)
    { 
        SetUserInfo(jti.userInfo);  
    } 


    UserInfo ui;
    public static UI_UserPanel_New Creator(UserInfo ui, UI_UserPanel up_ = null)
    {
        UI_UserPanel_New upn = OBJ.CreateUI("UI/UI_UserPanel_New").GetComponent<UI_UserPanel_New>();
        if (up_ != null)
        {
            upn.userIconImage = up_.iconImage;
            upn.userNameText = up_.nameText;       
        }
        upn.Init(); 
        upn.SetUserInfo(ui);
        return upn;
    }


    UI_UserPanel up_; 

    // 玩家对应的图片
    Image userIconImage;
    // 玩家对应的名字
    Text userNameText; 

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Returns the panel to an unknown, read-only state with all owner-only buttons hidden and
        // no game selected; it is used on creation, logout and a null user.
        nameIF.text = "未知";
        iconImage.sprite = SpriteManager.GetNullSprite();
        saveButton.gameObject.SetActive(false);
        quitButton.gameObject.SetActive(false);
        loginButton.gameObject.SetActive(false);
        addFavoritesButton.gameObject.SetActive(false);
        deleteFavoritesButton.gameObject.SetActive(false);
        leftButtonPanel.gameObject.SetActive(false);
        nameIF.interactable = false;
        SetGID(null);
    }

    /// <summary>
    /// 输入玩家名字
    /// </summary>
    /// <param name="name"></param>
    private void OnInputUserName(string name)
    {
    }
    /// <summary>
    /// 选择玩家图片
    /// </summary>
    private void OnClickSelectIcon()
    {
        // Only the profile owner may change the icon; for other users the click does nothing.
        if(ui!=null && ui.id == User.GetUserID())
        {
            UI_SpritePanel.Create(OnSelectIconEnd);
        }
    }
    private void OnSelectIconEnd(SpriteData sd)
    {
        iconImage.sprite = sd.GetSprite();
    }

    GameInfo gi = null;
    GameInfoData gid = null;

    UI_SelectBoxPanel fsbp = null;

    private void OnClickSelectGame()
    {
        if (ui == null) return; 
        UI_GameFielSelectPanel.CreateFind(new GameFileFindInfo() { user = ui.id }, OnSelectGameEnd).OpenConfirmButton();
    }

    /// <summary>
    /// 完成按钮点击事件
    /// </summary>
    private void OnClickSaveButton()
    {
        // Names longer than 10 characters are rejected; Length counts UTF-16 code units.
        if (nameIF.text.Length > 10)
        {
            UI_InfoBox.Create("名字过长", "名字不能超过10个字符");
            return;
        }

        if (ui != null && ui.id == User.GetUserID())
        { 
            User.SetUserInfo(ui);
        }

        if (ui != null)
        { 
            ui.name = nameIF.text;
            // The icon is stored by sprite name, which SetUserInfo later resolves through
            // SpriteManager.GetSprite.
            ui.iconID = iconImage.sprite.name;
            // Refreshing through SetUserInfo also copies the new name and icon into the calling
            // panel's widgets before saving.
            SetUserInfo(ui);

            User.Save(OnSaveEnd);
        }

    }
    void OnSaveEnd(JsonTI jti)
    {
        UI_InfoBox.Create("完成", "信息保存结束");
    }

    private void OnClickQuitButton()
    {
        if (userNameText != null)
        {
            userNameText.text = "未登入";
        }
        if (userIconImage != null)
        {
            userIconImage.sprite = SpriteManager.GetNullSprite();
        }
        // Clears the viewed user before User.Clear so the panel no longer treats it as the owner.
        this.ui = null;
     
        User.Clear();
        // Destroy is deferred until the end of the frame, so the Init call below still runs on
        // this object.
        Close();

        Init();
    }
      
    UI_InfoBox loginIB = null;
    private void OnClickLoginButton()
    {
        // The account menu is offered only while a user is logged in.
        if(User.GetUserInfo()==null) return;


        UI_SelectBoxPanel sb = UI_SelectBoxPanel.Create("请选择");

        sb.Add("输入登录码切换账号").SetCallback(OnInputLoginCode);
        sb.Add("获取当前账号登陆码").SetCallback(GetLoginCode);

        // The cancel option appears only when the last user info has a non-null AA value.
        if(User.GetLastUserInfo()!=null && User.GetLastUserInfo().AA!=null)
        {
            sb.Add("取消跨平台登录").SetCallback(CancelAA);
        }

        sb.AddCanacel();
    }

    private void OnInputLoginCode()
    {
        UI_TextInputBox.Create(OnInputLoginCodeEnd, "请输入登录码", "请输入其他平台账号中获取的登录码");
    }

    /// <summary>
    /// All login requests share one info box; the 5-second minimum show time keeps it up while a
    /// request is pending, and each reply lowers it to 0.
    /// </summary>
    UI_InfoBox CreateLoginIB()
    {
        if (loginIB == null)
        {
            loginIB = UI_InfoBox.Create(string.Empty, string.Empty);
        }
        loginIB.SetMinShowTime(5f);
        return loginIB;
    }

    private void CancelAA()
    {
        CreateLoginIB();
        loginIB.SetContent("正在取消跨平台登录...");
        // This request shares the login-code callback, so success is handled the same way: the
        // session is cleared and the caller's panel reopened.
        ClientControl.Send(new JsonTI() { type = "[CAA]", userInfo = User.GetLastUserInfo() }, OnInputLoginCodeEnd_Callback);
    }
    /// <summary>
    /// 切换用户输入登录码结束
    /// </summary>
    /// <param name="text"></param>
    private void OnInputLoginCodeEnd(string text)
    {
        CreateLoginIB();
        loginIB.SetContent("正在验证登录码...");

        ClientControl.Send(new JsonTI()
        {
            type = "[ULC]",
            content = text,
            userInfo = User.GetUserInfo()
        }, OnInputLoginCodeEnd_Callback);

    }
    /// <summary>
    /// On success, OnClickQuitButton clears the local session and destroys this panel, and up_ then
    /// re-runs its user button so the switched account is loaded.
    /// </summary>
    void OnInputLoginCodeEnd_Callback(JsonTI jti)
    {
        CreateLoginIB();
        loginIB.SetMinShowTime(0f);

        if (jti.IsError())
        {
            loginIB.SetLabel("失败");
            loginIB.SetContent(jti.error);
        }
        else
        { 
            loginIB.Close();
            OnClickQuitButton();
            if (up_ != null)
            {
                up_.OnClickUserButton();
            }
        }
    }

    private void GetLoginCode()
    {
        CreateLoginIB();
        loginIB.SetContent("正在获取登录码...");
 
        ClientControl.Send(new JsonTI()
        {
            type = "[LC]",
            userInfo = User.GetUserInfo()
        }, OnGetLoginCodeEnd);
    }
    void OnGetLoginCodeEnd(JsonTI jti)
    {
        CreateLoginIB();
        loginIB.SetMinShowTime(0f);
        // The returned code is shown in red rich text inside the same shared info box.
        loginIB.SetContent("你当前账号的登录码为 [<color=red><size=18>" + jti.content + "</size></color>] \n\n注意：\n - 请在5分钟内使用\n - 不要将登录码告诉其他人");
    }
    private void OnSelectGameEnd(GameInfo gi)
    {
        this.gi = gi; 
        gameIconImage.sprite = gi.icon; 

        // Passes the extended data so the description text can be filled in.
        SetGID(gi.gid, gi.egid);
    }


    /// <summary>
    /// 判断是否是该游戏的拥有者
    /// </summary>
    private bool IsUserLevel(GameInfoData gid)
    {
        if (gid == null) return false;

        // Ownership is decided by comparing the game's user field with the logged-in user's id; a
        // null game is never owned.
        return gid.user == User.GetUserID();
    }

    /// <summary>
    /// 设置游戏信息
    /// </summary>
    /// <param name="gid"></param>
    private void SetGID(GameInfoData gid, ExtendedGameInfoData egid = null)
    {
        this.gid = gid;
        if (gid == null)
        {
            gameEditPanel.gameObject.SetActive(false);
            // With no game, the left buttons sit at their anchored origin; a selected game shifts
            // them 180 units left to make room for the edit panel.
            leftButtonPanel.anchoredPosition = Vector2.zero;
            gameNameText.text = "未选择游戏";
            gameDescribeText.text = string.Empty;
            openGameButton.gameObject.SetActive(false);
            editGameButton.gameObject.SetActive(false);
            deleteGameButton.gameObject.SetActive(false);
            reGameDataButton.gameObject.SetActive(false);
            gameIconImage.sprite = SpriteManager.GetNullSprite();
        }
        else
        {
            gameEditPanel.gameObject.SetActive(true);
            leftButtonPanel.anchoredPosition = new Vector2(-180, 0);
            gameNameText.text = gid.name;
            if (egid != null)
            {
                gameDescribeText.text = egid.describe;
            }
            else
            {
                gameDescribeText.text = string.Empty;
            }
            openGameButton.gameObject.SetActive(true);
            // Edit, delete and reset are shown only for the owner's own games, while open is shown
            // for any game.
            editGameButton.gameObject.SetActive(IsUserLevel(gid));
            deleteGameButton.gameObject.SetActive(IsUserLevel(gid));
            reGameDataButton.gameObject.SetActive(IsUserLevel(gid));
            nameIF.interactable = true;
        }
    }

    /// <summary>
    /// 打开游戏
    /// </summary>
    private void OnClickOpenGame()
    {
        // Opening needs both a main-menu hall found by tag and a selected game; the panel closes
        // before the hall takes over the selection.
        if (GameHall && gi != null)
        {
            Close();
            GameHall.Open();
            GameHall.SelectGameFileEnd(gi);
        } 
    } 


    /// <summary>
    /// 点击编辑游戏
    /// </summary>
    private void OnClickEditGame()
    {
        if (gid == null) return;
        // Only a game already downloaded has a local folder to move; a missing folder on disk ends
        // the method without a message.
        if (gid.LocalPath == null)
        {
            UI_InfoBox.Create("请先下载到本地！", "请先将游戏下载到本地！");
            return;
        }

        DirectoryInfo gdi = new DirectoryInfo(gid.LocalPath);
        if (!gdi.Exists)
        { 
            return;
        }

        // The target keeps the folder name; for example, a local folder named "abc" moves to
        // GameFileSavePath + "/abc".
        DirectoryInfo myGameDi = new DirectoryInfo(Data.GameFileSavePath + "/" + gdi.Name);
        if(myGameDi.Exists)
        {
            UI_InfoBox.Create("移动失败", "我的游戏中已经存在该关卡");
        } 
        else
        {
            try
            {
                gdi.MoveTo(myGameDi.FullName);
                UI_InfoBox.Create("移动成功", "已将该关卡移动至我的游戏中");
            }
            catch(Exception e)
            {
                // Any exception from MoveTo, such as a move across volumes or a locked file, is
                // shown instead of being thrown.
                UI_InfoBox.Create("移动失败", e.Message);
            }
        }
    }


    /// <summary>
    /// 点击删除游戏按钮
    /// </summary>
    private void OnClickDeleteGame()
    {
        if (gid == null) return; 
        UI_Confirmed.Create("确定删除?", "你确定要删除 <color=green>[" + gid.name + "]</color> 吗?\n\n<color=red>注意：这里是从服务器上删除\n(删除后其他玩家将无法下载)</color>", OnConfirmDeleteGame);
    }
    /// <summary>
    /// 确定删除游戏
    /// </summary>
    private void OnConfirmDeleteGame()
    {
        if (gid == null) return; 
        // Deletion is addressed by the game's server path; the reply clears the selection whether
        // it reports an error or not.
        ClientControl.Send("<Delete>", gid.GetServerFullPath(), OnDeleteGameEnd);
       
    }
    private void OnDeleteGameEnd(JsonTI jti)
    {
        SetGID(null);
    }

    /// <summary>
    /// 点击删除数据按钮
    /// </summary>
    private void OnClickDeleteData()
    {
        UI_SelectBoxPanel sb = UI_SelectBoxPanel.Create("需要删除哪些数据");
        sb.E_OnSelect += OnSelectDeleteData;
        sb.Add("留言");
        sb.Add("世界纪录");
        sb.Add("排行榜");
        sb.Add("全部");
        sb.Add("取消");
    }
    private void OnSelectDeleteData(UI_SelectBox sb)
    {
        // Indices follow the Add order above: 0 to 2 pick a single category, 3 asks for a full
        // reset, and 4 is the cancel entry.
        if (sb.index == 4) return;
        if(sb.index == 3)
        {
            OnClickReGameData();
        }
        else
        {
            // The confirm box text repeats the chosen entry, and OK is wired to the handler that
            // sends that category's label.
            UI_Confirmed uc = UI_Confirmed.Create("删除数据?", "你确定要删除 <color=red>" + sb.GetText() + "</color> 吗?");
            if (sb.index == 0)
            {
                uc.E_OnClickOKButton += OnConfirmDeletePMData;
            }
            else if (sb.index == 1)
            {
                uc.E_OnClickOKButton += OnConfirmDeleteWRIData;
            }
            else if (sb.index == 2)
            {
                uc.E_OnClickOKButton += OnConfirmDeleteRankingData;
            }
        }
    }


    /// <summary>
    /// 点击重置游戏数据按钮
    /// </summary>
    private void OnClickReGameData()
    {
        if (gid == null) return;
        UI_Confirmed.Create("重置游戏数据?", "你确定要重置 <color=green>[" + gid.name + "]</color> 吗?\n\n<color=red>注意：重置后将清除 下载次数、通关次数、玩家留言、世界纪录等</color>", OnConfirmReGameData);
    }

    /// <summary>
    /// 确定重置游戏
    /// </summary>
    private void OnConfirmReGameData()
    {

        if (gid == null) return;
        SendReGameData(null);
    }


    /// <summary>
    /// A null argument sends the plain "&lt;ReGameData&gt;" request with the game id for a full
    /// reset; otherwise it sends the prepared labelled request.
    /// </summary>
    private void SendReGameData(JsonTI jti)
    {
        if (jti == null)
        {
            ClientControl.Send("<ReGameData>", gid.id, OnReGameDataEnd);
        }
        else
        {
            ClientControl.Send(jti, OnReGameDataEnd);
        }
    }

    private void OnConfirmDeletePMData()
    {
        if (gid == null) return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        // The label selects which data set the server clears; the messages, world-record and
        // ranking entries map to PM, WRI and RL.
        jti.label = "PM";
        SendReGameData(jti);
    }

    private void OnConfirmDeleteDownData()
    {
        if (gid == null) return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "Down";
        SendReGameData(jti);
    }

    private void OnConfirmDeleteWRIData()
    {
        if (gid == null) return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "WRI";
        SendReGameData(jti);
    }

    private void OnConfirmDeleteRankingData()
    {
        if (gid == null) return;
        JsonTI jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "RL";
       
        SendReGameData(jti);
    }

    private void OnReGameDataEnd(JsonTI jti)
    {
        UI_InfoBox.Create("重置数据完成！", "已重置游戏数据");
    }

    /// <summary>
    /// 点击收藏夹按钮事件
    /// </summary>
    private void OnClickFavorites()
    {
        if (this.ui == null) return;
        // While a favorites selector has been created and stored in fsbp, further clicks are
        // ignored.
        if (fsbp != null) return;
        LoadFavorites(OnLoadFavoritesEnd);
    }

    /// <summary>
    /// 收藏夹选项点击
    /// </summary>
    /// <param name="sb"></param>
    private void OnClickFavoritesButton(UI_SelectBox sb)
    {
        // An entry with the text 新建 opens a naming box; any other entry is treated as a folder
        // name whose game list is loaded.
        if (sb.GetText() == "新建")
        {
            UI_TextInputBox.Create(OnCreatorFavorites, "收藏夹名字", "收藏夹名字");
        }
        else
        {
            LoadGameInfoList(sb.GetText());
        }
    }


    /// <summary>
    /// 点击删除收藏夹按钮
    /// </summary>
    private void OnClickDeleteFavoritesButton()
    {
        LoadFavorites(OnDeleteFavoritesButton);
    }

    private void OnDeleteFavoritesButton(JsonTI jti)
    {
        if (jti.contents != null)
        {
            OpenFavoritesInfoBox("删除收藏夹", jti.contents, OnClickDeleteFavoritesButton);
        }
    }

    private string lastDeleteFavoritesStr;
    private void OnClickDeleteFavoritesButton(UI_SelectBox sb)
    {
        // The chosen folder name is kept until the confirm box answers, because OnDeleteFavorites
        // takes no arguments.
        lastDeleteFavoritesStr = sb.GetText();
        UI_Confirmed.Create("确定这么做吗", "你确定要删除这个收藏夹吗？", OnDeleteFavorites);
    }
    private void OnDeleteFavorites()
    {
        if (ui == null || lastDeleteFavoritesStr == null) return;

        ClientControl.Send(new JsonTI() { type = "<DUGF>", content = this.ui.id, label = lastDeleteFavoritesStr }
            , OnDeleteFavoritesEnd);

        // Clearing the name makes a repeated confirm return early instead of sending a second
        // delete.
        lastDeleteFavoritesStr = null;
    }
    private void OnDeleteFavoritesEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", "删除收藏夹失败！");
        }
        else
        {
            UI_InfoBox.Create("完成", "删除收藏夹完成！");
        }
    }

    /// <summary>
    /// 点击创建收藏夹按钮
    /// </summary>
    private void OnClickCreatorFavoritesButton()
    {
        UI_TextInputBox.Create(OnCreatorFavorites, "新建收藏夹", string.Empty);
    }

    private void OnCreatorFavorites(string str)
    {
        // Uses ui.id without a null check; the add button is only shown for the owner's own
        // profile.
        ClientControl.Send(new JsonTI() { type = "<AUGF>", content = this.ui.id, label = str }
            , OnCreatorFavoritesEnd);
    }
    private void OnCreatorFavoritesEnd(JsonTI jti)
    {

        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", "创建收藏夹失败！");
        }
        else
        {
            UI_InfoBox.Create("完成", "创建收藏夹完成！");
        }
    }


    /// <summary>
    /// Fetches the user's folder names; each caller passes its own continuation, for browsing or
    /// for deleting.
    /// </summary>
    private void LoadFavorites(ClientControl.D_Callback_JTI callback)
    {
        ClientControl.Send(new JsonTI() { type = "[UGFL]", content = this.ui.id }
            , callback);
    }


    private void OpenFavoritesInfoBox(string label,string[] strs, UI_SelectBoxPanel.D_OnSelect callback)
    {
        fsbp = UI_SelectBoxPanel.Create(label);
        if (strs != null)
        {
            for (int i = 0; i < strs.Length; ++i)
            {
                // "PR" is also the label OnClickPlayRecord loads, so the play record list is
                // stored with the folders but hidden here.
                if (strs[i] != "PR")
                    fsbp.Add(strs[i]);
            }
        }
        fsbp.AddCanacel();
        fsbp.E_OnSelect += callback;
    }


    private void OnLoadFavoritesEnd(JsonTI jti)
    {
        // Counts the folders other than "PR"; for example, ["PR","Default"] gives a count of 1 and
        // loads "Default" directly without a selector.
        if (jti.contents != null && jti.contents.Length > 0)
        {
            int count = 0;
            string lastStr = null;
            for (int i = 0; i < jti.contents.Length; ++i)
            {
                if (jti.contents[i] != "PR")
                {
                    ++count;
                    lastStr = jti.contents[i];
                }
            }
            if(count <= 1 && lastStr != null)
            {
                LoadGameInfoList(lastStr);
            }
            else
            {
                // Two or more folders, or only "PR", open the selector; in the latter case it
                // holds just the cancel entry.
                OpenFavoritesInfoBox("选择收藏夹", jti.contents, OnClickFavoritesButton);
            }
           
        }
    }
     

    /// <summary>
    /// 点击游玩记录按钮
    /// </summary>
    private void OnClickPlayRecord()
    {
        if (this.ui == null) return;
        LoadGameInfoList("PR");
    }
    UI_InfoBox gameInfoListInfoBox;


    private void LoadGameInfoList(string label)
    {

        // Only one list request runs at a time, tracked by its loading box.
        if (gameInfoListInfoBox != null) return;

        gameInfoListInfoBox = UI_InfoBox.Create("获取关卡列表", "获取关卡列表中，请稍后...");
        ClientControl.Send(new JsonTI() { type = "[UGIL]", content = ui.id, label = label }, OnLoadGameInfoListEnd);
    }

    private void OnLoadGameInfoListEnd(JsonTI jti)
    {
        // Non-null contents are game ids and open a file-select panel filtered to those ids; null
        // contents turn the loading box into an empty-list notice.
        if (jti.contents != null)
        {
            if (gameInfoListInfoBox != null)
                gameInfoListInfoBox.Close();
            UI_GameFielSelectPanel.CreateFind(new GameFileFindInfo()
            {
                ids = jti.contents
            }, OnSelectGameEnd);
        }
        else
        {
            if (gameInfoListInfoBox != null)
                gameInfoListInfoBox.SetContent("列表是空的！");
        }
    }

    UI_InfoListPanel ilp;


    private void OnClickLikeButton()
    {

        // Follow state is kept only in the button text colour: green means the viewed user is
        // already followed, so a click unfollows.
        if (likeButtonText.color == Color.green)
        {
            OnDisLikeUser();
        }
        else
        {
            OnLikeUser();
        }
    }

    private void OnLikeUser()
    {
        ClientControl.Send(new JsonTI() { type = "<LU>", userInfo = User.GetUserInfo(), content = ui.id }, OnLikeUserEnd);
    }
    private void OnLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
        }
        else
        {
            SetLikeButtonState(true);

            // The fan count is adjusted locally after success rather than fetched again from the
            // server.
            ui.fansCount++;
            fansListButtonText.text = "粉丝 - <color=yellow>" + ui.fansCount + "</color>";

        }
    }

    private void OnDisLikeUser()
    {
        ClientControl.Send(new JsonTI() { type = "<DLU>", userID = User.GetUserID(), content = ui.id }, OnDisLikeUserEnd);
    }
    private void OnDisLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
        }
        else
        {
            SetLikeButtonState(false);

            ui.fansCount--;
            fansListButtonText.text = "粉丝 - <color=yellow>" + ui.fansCount + "</color>";
        }
    }

    private void OnClickLikeListButton()
    {
        if (ilp != null)
        {
            ilp.Close();
        }
        // Only one like or fans list panel is kept; the previous one is closed before the new one
        // is created.
        ilp = UI_InfoListPanel.Create(UI_InfoListPanel.LoadType.LikeUser, ui);
    }

    private void OnClickFansListButton()
    {
        if (ilp != null)
        {
            ilp.Close();
        }
        ilp = UI_InfoListPanel.Create(UI_InfoListPanel.LoadType.Fans, ui);
    }


    private void OnClickReturnButton()
    {
        Close();
    }
    private void Close()
    {
        if (ilp != null)
        {
            ilp.Close();
        }
        // Any open list panel is closed first, because it is not a child of this object and would
        // outlive it.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Applies a user to the panel; null falls back to Init, and otherwise fields are filled and
    /// copied into the caller's icon and name widgets.
    /// </summary>
    private void SetUserInfo(UserInfo ui)
    {
        this.ui = ui;
        if (ui == null)
        {
            Init();
        }
        else
        {
            nameIF.text = ui.name;
            iconImage.sprite = SpriteManager.GetSprite(ui.iconID);

            if (userNameText != null)
            {
                userNameText.text = nameIF.text;
            }
            if (userIconImage != null)
            {
                userIconImage.sprite = iconImage.sprite;
            }

  
            likeListButtonText.text = "关注 - <color=yellow>" + ui.likeUserCount + "</color>";
            fansListButtonText.text = "粉丝 - <color=yellow>" + ui.fansCount + "</color>";

            Debug.Log(User.GetUserID() + "_______" + ui.id); 

            leftButtonPanel.gameObject.SetActive(true);
            // The owner gets editing, logout, account and favorites controls; any other user
            // instead triggers a relation query that may reveal the follow button.
            if (User.GetUserID() == ui.id)
            {

                saveButton.gameObject.SetActive(true);
                quitButton.gameObject.SetActive(true);
                loginButton.gameObject.SetActive(true);
                addFavoritesButton.gameObject.SetActive(true);
                deleteFavoritesButton.gameObject.SetActive(true);

                nameIF.interactable = true;
            }
            else
            {
                LoadURI();
            }
        }
    }

    private void LoadURI()
    {
        ClientControl.Send(new JsonTI()
        {
            type = "[URI]",
            userID = User.GetUserID(),
            content = ui.id
        },
        LoadURIEnd);
    }

    private void LoadURIEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            return;
        }
        likeButton.gameObject.SetActive(true);
        // A non-zero count in the "[URI]" reply means the current user already follows this
        // profile, which sets the green state.
        SetLikeButtonState(jti.count != 0);
    }

    private void SetLikeButtonState(bool be)
    {
        if (be)
        {
            likeButtonText.color = Color.green;
        }
        else
        {
            likeButtonText.color = Color.white;
        }
    }
}
