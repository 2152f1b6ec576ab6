/*
 * Lists playable game files from local folders and from a game server, grouped under type tabs.
 * The user can browse folders, page and sort server listings, search, download, delete and rate
 * games, and finally pick one, which is handed to E_OnClickSelectButton before the panel destroys
 * itself. Start builds the tabs and selects one, and OnSelectType then calls Load(type); that
 * saves the previous tab's SaveData, gets the new one through GetSaveData, and either rebuilds a
 * local listing through a deferred Load_Callback or sets isLoad_Server so that Update runs
 * Load_Server, whose reply Load_Server_Callback draws. Every list row is a select frame in sp
 * whose obj decides in OnSelect what a click does: climb a folder, run a command, open a server
 * folder or local DirectoryInfo, follow a ServerLoadInfo paging link or show a GameInfoData game.
 * Per-tab state lives in sd and is written to InternalData under its key whenever the tab changes
 * or the panel is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// 游戏文件选择面板
/// </summary>
public class UI_GameFielSelectPanel : MonoBehaviour {

    #region 控件
    /// <summary>
    /// The scroll view whose content holds grid; GoTo moves sr.content so the selected row is
    /// visible, and the content's drag offset drives the pull gestures in Update.
    /// </summary>
    [Header("滚动视窗")]
    public ScrollRect sr;
    /// <summary>
    /// Looked up among sr's children in Start; UpdateScrollbar moves its value off the exact ends
    /// one frame after each GoTo.
    /// </summary>
    Scrollbar sc;
    /// <summary>
    /// Parent of every list row; Update keeps its cell width equal to the left panel's width, and
    /// its anchoredPosition.y tells Update how far the list has been dragged past either end.
    /// </summary>
    [Header("游戏文件列表")]
    public GridLayoutGroup grid;
    [Header("左面板")]
    public RectTransform leftRt;
    [Header("右面板")]
    public RectTransform rightRt;
    /// <summary>
    /// sp holds every row of the list (folders, command rows, paging links and game frames) and
    /// reports clicks to OnSelect; sp_New holds the type tabs, each carrying its type string as
    /// obj.
    /// </summary>
    [Header("类型选择器")]
    public UI_SelectPanel sp;
    public UI_SelectPanel sp_New;
    /// <summary>
    /// Keyboard and controller navigation over the rows: focus changes go to OnUseKeySelectNode,
    /// confirmations to OnUseKeyConfirmNode, and its close event to OnClickCancelButton.
    /// </summary>
    [Header("导航")]
    public UI_NodeManager nm;
    [Header("游戏信息面板")]
    public Text nameText;
    public Text authorText;
    public Text describeText;
    public Image iconImage;
    public GameObject gameInfoPanel;
    public Button confirmButton;
    public Button downloadButton;
    public Button deleteButton;
    public Text downloadScheduleText;
    public Text tagText;
    #endregion

    #region Button

    /// <summary>
    /// Besides the buttons, loadText serves both as the delayed "Loading..." label and as the
    /// no-games message, and DropdownCheck reads its text and visibility.
    /// </summary>
    [Header("按钮")]
    public Text loadText;
    public Text loadInfoText;
    public Text DTText;
    public Text CCRText;
    public Text WRText;
    public GameObject infoPanel;
    public Dropdown sortDD;
    public Button fileNameButton;
    public Button gameNameButton;
    public Button authorNameButton;
    public Button likeButton;
    public Text likeCountText;
    public Button likeUserButton;
    public Text likeUserCountText;
    public Button disLikeButton;
    public Button aoButton;
    public Button rankingButton;
    public Button openFolderButton;
    public Text fileSizeText;
    #endregion

    List<DirectoryInfo> directoryInfoList = new List<DirectoryInfo>();

    /// <summary>
    /// 游戏文件目录(当前打开)
    /// </summary>
    private SaveData sd;

    //游戏文件目录
    private string path_;
    //游戏文件的当前选中
    private string currentSelectGameFileName;
    /// <summary>
    /// Name of the file to select again after a reload; OnSelect writes it, OnSelectGameFile copies
    /// it into sd.name, GetSaveData restores it from sd.name, and LoadGameFile and
    /// Load_Server_Callback match rows against it.
    /// </summary>
    public string CurrentSelectGameFileName
    {
        get { return currentSelectGameFileName; }
        set { currentSelectGameFileName = value; }
    }
    //游戏文件列表
    private List<GameInfoData> gidList = new List<GameInfoData>();
    //选择的游戏文件信息
    private GameInfo currentGameInfo = new GameInfo();
    //固定查找模式
    private bool isFixedLookup;

    /// <summary>
    /// Callback type for a chosen game; the handler receives the shared currentGameInfo object
    /// filled by OnSelectGameFile, with its icon set just before the call.
    /// </summary>
    public delegate void D_OnClickSelectButton(GameInfo gi);
    public delegate void D_CallBack();

    /// <summary>
    /// Raised only from OnClickSelectButton; the cancel event comes from OnClickCancelButton, and
    /// E_OnClose comes from Close, which runs its body once even if both buttons are used.
    /// </summary>
    public event D_OnClickSelectButton E_OnClickSelectButton;
    public event D_CallBack E_OnClickCancelButton;
    public event D_CallBack E_OnClose;

    /// <summary>
    /// Per-tab browsing state stored through InternalData under key: initPath is the root where the
    /// return row disappears, path the folder shown, name the selected file, index the first item
    /// of the server page, lastJTI the last server reply reused as a cache, lastGffi the last
    /// search and st the sort order.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public string initPath;
        public string path;
        public string name;
        public int index;
        public JsonTI lastJTI;
        public GameFileFindInfo lastGffi;
        public string key = "[LastSelectedGameData]";
        public sortType st = sortType.Time;
    }
    /// <summary>
    /// One server classification tab: name becomes the tab label and the SaveData key, and path is
    /// the starting server folder; the array is cached under "[SCIS]", so tabs exist before the
    /// server answers.
    /// </summary>
    public class ServerClassificationInfo
    {
        public string name;
        public string path;
    }

    /// <summary>
    /// Writing path also writes sd.path, so sd must already exist; code that can run before any
    /// SaveData exists assigns path_ directly instead.
    /// </summary>
    private string path
    {
        get
        {
            return path_;
        }
        set
        {
            path_ = value;
            sd.path = path;
        }
    }
    /// <summary>
    /// Search criteria passed to the latest CreateFind, kept across panels; OnClickCancelButton
    /// resets it to null.
    /// </summary>
    public static GameFileFindInfo lastGffi = null;
    /// <summary>
    /// 创建查找游戏窗口
    /// </summary>
    public static UI_GameFielSelectPanel CreateFind(GameFileFindInfo gffi, D_OnClickSelectButton callback)
    {
        // In a fixed-lookup panel Load, Load_Server and AddTypeSF return early and Start skips tab
        // selection. Because Load_Find sets isFind here, before Start runs, Start also skips the
        // classification fetch.
        UI_GameFielSelectPanel gfsp = Create(callback);
        gfsp.isFixedLookup = true;
        gfsp.gameInfoPanel.gameObject.SetActive(false);

        gfsp.Load_Find(gffi);
        lastGffi = gffi;
        return gfsp;
    }
    /// <summary>
    /// 创建查找面板
    /// </summary>
    public static UI_GameFielSelectPanel CreateSearch(D_OnClickSelectButton callback)
    {
        // With null criteria Load_Find sends nothing and, in fixed lookup, adds no rows, so the
        // list stays empty until Load_Find is called again with criteria.
        return CreateFind(null, callback);
    }
    /// <summary>
    /// 创建游戏选择窗口
    /// </summary>
    public static UI_GameFielSelectPanel Create(D_OnClickSelectButton callback)
    {
        // The callback is added to E_OnClickSelectButton, which OnClickSelectButton raises with
        // the chosen game just before closing.
        UI_GameFielSelectPanel gfsp = OBJ.CreateUI("UI/UI_GameFileSelectPanel", null).
            GetComponent<UI_GameFielSelectPanel>();

        gfsp.E_OnClickSelectButton += callback;
        return gfsp;
    }
    /// <summary>
    /// 服务器游戏列表即将更新
    /// </summary>
    Text serverUpdateText;
    /// <summary>
    /// Created on first use beside loadText, anchored to the top centre 25 units down, with
    /// loadText's size, font and alignment; Update fades it in from transparent while the list is
    /// pulled down and hides it again afterwards.
    /// </summary>
    Text ServerUpdateText
    {
        get
        {
            if (serverUpdateText == null)
            {
                GameObject go = new GameObject("ServerUpdateText", typeof(RectTransform), typeof(Text));
                go.transform.SetParent(loadText.transform.parent, false);
                serverUpdateText = go.GetComponent<Text>();
                serverUpdateText.rectTransform.anchorMax = new Vector2(0.5f, 1);
                serverUpdateText.rectTransform.anchorMin = new Vector2(0.5f, 1);
                serverUpdateText.rectTransform.anchoredPosition = new Vector2(0, -25);
                serverUpdateText.rectTransform.sizeDelta = loadText.rectTransform.sizeDelta;
                serverUpdateText.font = loadText.font;
                serverUpdateText.fontSize = 18;
                serverUpdateText.alignment = loadText.alignment;
                serverUpdateText.text = "即将刷新游戏列表...";
            }
            return serverUpdateText;
        }
    }
    /// <summary>
    /// 跳转文本
    /// </summary>
    Text gotoText;
    /// <summary>
    /// Built the same way as ServerUpdateText but anchored to the bottom centre 25 units up; it
    /// announces the jump-to-index prompt that appears when the list is pulled up past its end.
    /// </summary>
    Text GoToText
    {
        get
        {
            if (gotoText == null)
            {
                GameObject go = new GameObject("gotoText", typeof(RectTransform), typeof(Text));
                go.transform.SetParent(loadText.transform.parent, false);
                gotoText = go.GetComponent<Text>();
                gotoText.rectTransform.anchorMax = new Vector2(0.5f, 0);
                gotoText.rectTransform.anchorMin = new Vector2(0.5f, 0);
                gotoText.rectTransform.anchoredPosition = new Vector2(0, 25);
                gotoText.rectTransform.sizeDelta = loadText.rectTransform.sizeDelta;
                gotoText.font = loadText.font;
                gotoText.fontSize = 18;
                gotoText.alignment = loadText.alignment;
                gotoText.text = "即将开启页面跳转...";
            }
            return gotoText;
        }
    }
    /// <summary>
    /// PLAYKEY equals SaveData's default key; EDITORKEY is the key LoadEditorKey reads and writes.
    /// </summary>
    public const string PLAYKEY = "[LastSelectedGameData]";
    public const string EDITORKEY = "[LastSelectedGameData_Editor]";
    /// <summary>
    /// Last cell size applied to grid; comparing its width with leftRt each frame limits the resize
    /// to frames where the panel width changed.
    /// </summary>
    Vector2 gridSize;
    /// <summary>
    /// Progress of the current pull gesture, from 0 to 1, shared by the refresh and jump gestures;
    /// it grows by 4 per second, so a pull has to be held for a quarter of a second before it arms.
    /// </summary>
    float updateServerGameListTime;
    /// <summary>
    /// Fully transparent white, the starting colour of both gesture labels' fade.
    /// </summary>
    Color defUpdateServerGameListTextColor = new Color(1, 1, 1, 0);
    /// <summary>
    /// True from sending a listing request until Load_Server_Callback finishes, and reset by
    /// Load(type); while it is true DropdownCheck fails and both pull gestures are off.
    /// </summary>
    bool isLoadServerGameList;

    /// <summary>
    /// When set, a completed pull-down calls this instead of OnClickLoadText; its presence also
    /// enables the gestures while the sort dropdown is hidden.
    /// </summary>
    public Data.D_Void De_OnUpdateGameList;

    /// <summary>
    /// PlayerPrefs key for the last chosen tab; OnSelectType writes it and Start reads it to
    /// restore the tab.
    /// </summary>
    string LAST_TYPE_KEY = "[LastType]";
    /// <summary>
    /// GetSaveData resets these three flags for each tab: openServerDir adds the server row at the
    /// root folder, openReturnDir adds the one-level-up row below the root, and openReturnToRootDir
    /// adds the jump-to-root row to server listings.
    /// </summary>
    bool openServerDir;
    bool openReturnDir = true;
    bool openReturnToRootDir;
    /// <summary>
    /// Set to defer a server reload; Update consumes it on the next frame and calls Load_Server
    /// once, so several triggers in one frame produce a single reload.
    /// </summary>
    bool isLoad_Server;
    /// <summary>
    /// Direction of the page change that produced the current request: 1 forward, -1 back, 0 none.
    /// Load_Server_Callback uses it to place focus and then resets it to 0.
    /// </summary>
    public int continueLoadDir;
    /// <summary>
    /// True while the list shows search results; GetSaveData clears it and Load_Find sets it. While
    /// it is set, paging with stored criteria goes through Load_Find and OnClickLoadText does
    /// nothing.
    /// </summary>
    bool isFind;
    UI_GameFileFindPanel gffp;
    ServerGameInfo currentServerGameInfo;
    Color returnTextColor = new Color(0, 1, 1);
    Color findTextColor = new Color(0, 0, 0);
    /// <summary>
    /// Root server folder that Load_Server uses when there is no SaveData to supply initPath.
    /// </summary>
    string serverDefPath = "X:\\DataBase\\GF";
    string serverDefPath_NR = "X:\\DataBase\\GF\\新作推荐";
    string serverDefPath_R = "X:\\DataBase\\GF\\推荐";
    string serverDefPath_N = "X:\\DataBase\\GF\\审核中的游戏";
    /// <summary>
    /// Page size for server listings and searches; it is sent as count, and a cached reply is
    /// reused only when its count equals it.
    /// </summary>
    int loadServerGameFileCount = 12;
    /// <summary>
    /// Colour given back to server game names that have no local copy.
    /// </summary>
    Color defServerGameNameColor = Color.white;

    /// <summary>
    /// Three jobs run each frame: keeping the grid cell as wide as the left panel, running a
    /// deferred server reload, and handling the pull-down-to-refresh and pull-up-to-jump gestures
    /// on the list.
    /// </summary>
    void Update()
    {
        if (gridSize.x != leftRt.rect.size.x)
        {
            // Only the width follows the panel; the cell height stays as the prefab or, on phones,
            // Start set it.
            grid.cellSize = new Vector2(leftRt.rect.size.x, grid.cellSize.y);

            gridSize = grid.cellSize;
        }

        if (isLoad_Server)
        {
            Load_Server();
            isLoad_Server = false;
        }
        // The refresh gesture works when an external refresh handler is set, or when the search
        // tab is not active and DropdownCheck passes, that is, a server listing is shown and no
        // request is pending.
        if (De_OnUpdateGameList != null || (sd != null && sd.key != TYPE_FIND && DropdownCheck()))
        {
            // A negative offset beyond 50 units means the content is dragged down past its top;
            // the label fades in while the pull is held, and the refresh fires on mouse release
            // once the progress has reached 1.
            if (((RectTransform)grid.transform).anchoredPosition.y < -50)
            {
                updateServerGameListTime += Time.deltaTime * 4f;

                if (updateServerGameListTime >= 1)
                {

                }
                else
                {
                    ServerUpdateText.color
                        = Color.Lerp(defUpdateServerGameListTextColor, Color.white, updateServerGameListTime);
                }
                // Releasing before the progress reaches 1 does nothing. After that point the
                // content snaps back to the top, the label hides, and either De_OnUpdateGameList
                // or OnClickLoadText reloads the list; the latter skips the cached reply.
                if (Input.GetMouseButtonUp(0) && updateServerGameListTime >= 1)
                {
                    updateServerGameListTime = 0;

                    ((RectTransform)grid.transform).anchoredPosition = Vector2.zero;
                    ServerUpdateText.gameObject.SetActive(false);
                    if (De_OnUpdateGameList != null)
                    {
                        De_OnUpdateGameList();
                    }
                    else
                    {
                        OnClickLoadText();
                    }
                }
                else
                {
                    ServerUpdateText.gameObject.SetActive(true);
                }
            }
            else if (serverUpdateText != null
                && serverUpdateText.gameObject.activeSelf)
            {
                // When the content is no longer pulled down the visible label is hidden and the
                // progress restarts, so a new pull must be held for the full quarter second again.
                serverUpdateText.gameObject.SetActive(false);

                updateServerGameListTime = 0;
            }
        }
        // The jump gesture shares the progress value and fires when the list is dragged up past
        // its end.
        if (DropdownCheck())
        {
            if (((RectTransform)grid.transform).sizeDelta.y > 50)
            {
                // The threshold is the content height minus 400, but at least 50. Content 1000
                // units tall gives 600, so the gesture arms once the content is scrolled more than
                // 600 units up; content 420 tall gives 20, which is raised to 50.
                float ySize = ((RectTransform)grid.transform).sizeDelta.y - 400;
                if (ySize < 50)
                {
                    ySize = 50;
                }
                if (((RectTransform)grid.transform).anchoredPosition.y > ySize)
                {
                    updateServerGameListTime += Time.deltaTime * 4f;

                    if (updateServerGameListTime >= 1)
                    {

                    }
                    else
                    {
                        GoToText.color
                            = Color.Lerp(defUpdateServerGameListTextColor, Color.white, updateServerGameListTime);
                    }
                    if (Input.GetMouseButtonUp(0) && updateServerGameListTime >= 1)
                    {
                        updateServerGameListTime = 0;

                        ((RectTransform)grid.transform).anchoredPosition = new Vector2(0, ySize - 50);
                        GoToText.gameObject.SetActive(false);
                        UI_TextInputBox.Create(OnGoToIndex, "跳转下标", "0", InputField.ContentType.IntegerNumber);
                    }
                    else
                    {
                        GoToText.gameObject.SetActive(true);
                    }
                }
                else if (gotoText != null
                    && gotoText.gameObject.activeSelf)
                {
                    gotoText.gameObject.SetActive(false);

                    updateServerGameListTime = 0;
                }
            }
        }
    }
    /// <summary>
    /// Both gestures need three things: no pending listing request, a visible sort dropdown (a
    /// server listing) or an external refresh handler, and loadText either hidden or reading
    /// "Loading...". While the no-games message is shown this returns false.
    /// </summary>
    bool DropdownCheck()
    {
        return (isLoadServerGameList == false && (sortDD.gameObject.activeSelf || De_OnUpdateGameList != null)
            && (loadText.gameObject.activeSelf == false || loadText.text == "Loading..."));
    }
    /// <summary>
    /// Text that does not parse leaves i at 0, so the jump starts at the first item; for example
    /// "24" requests the page beginning at item 24 with the direction set to forward.
    /// </summary>
    void OnGoToIndex(string text)
    {
        ServerLoadInfo sli = new ServerLoadInfo();
        int i = 0;
        Int32.TryParse(text, out i);
        sli.index = i;
        sli.continueLoadDir = 1;
        Load_Server_New(null, sli);
    }
    /// <summary>
    /// Payload of a paging row and of the jump prompt: index is the first item to request and
    /// continueLoadDir the direction used afterwards to place focus.
    /// </summary>
    class ServerLoadInfo
    {
        public int index;
        public int continueLoadDir; //加载方向: 1 -前进  0 -保持 -1 后退
    }

    /// <summary>
    /// OnSelect(null) clears the info panel and hides the confirm, download and delete buttons
    /// before anything is listed; autoSelect is turned off so sp does not pick a row by itself.
    /// </summary>
    void Awake()
    {
        sp.E_OnSelect += OnSelect;
        sp.autoSelect = false;

        OnSelect(null);
    }

    /// <summary>
    /// Loads the editor's saved state, or creates one rooted at the save folder. Because
    /// GetSaveData reloads whenever sd.key differs from the requested type, this state lasts only
    /// until a tab is loaded.
    /// </summary>
    public void LoadEditorKey()
    {
        sd = InternalData.Load<SaveData>(EDITORKEY);
        if (sd == null)
        {
            sd = new SaveData();
            sd.key = EDITORKEY;
            sd.path = Data.GameFileSavePath;
        }
    }

    /// <summary>
    /// Order matters: the tabs from AddAllTypeSF and the sort dropdown listener must exist before
    /// SetType. SetType clicks a tab and so runs Load(type), which may change the dropdown value.
    /// </summary>
    void Start()
    {
        authorText.gameObject.AddComponent<Button>().onClick.AddListener(OnClickNameButton);

        authorText.fontSize = 18;
        // isClearSaveData is a static one-shot request; it is cleared after one panel has handled
        // it.
        if (isClearSaveData)
        {
            ClearSaveData();
            isClearSaveData = false;
        }
        if (Data.GamePlatform == GamePlatform.Phone)
        {
            openFolderButton.gameObject.SetActive(false);
        }

        likeUserButton.onClick.AddListener(OnClickLikeUserButton);
        likeButton.onClick.AddListener(OnClickLikeButton);
        disLikeButton.onClick.AddListener(OnClickDisLikeButton);
        aoButton.onClick.AddListener(OnClickAdministratorOptions);
        rankingButton.onClick.AddListener(OnClickRankingButton);

        // Users allowed to set tags get a clickable tag label, and a prompt that is shown whenever
        // a game has no tags.
        UserInfo ui = User.GetUserInfo();
        if (ui != null && ui.CanSetTag())
        {
            defTag = "<color=white>设置标签</color>";
            tagText.gameObject.AddComponent<Button>().onClick.AddListener(OnClickTagButton);
        }

        if (sr)
        {
            sc = sr.GetComponentInChildren<Scrollbar>();
        }

        // isReType is static, so the PlayerPrefs cleanup in ReType runs at most once per process,
        // and only when Data.isNewVer is set.
        if (Data.isNewVer && isReType == false)
        {
            ReType();
        }
        sp_New.E_OnSelect += OnSelectType;

        sortDD.onValueChanged.AddListener(OnSetSortDD);

        // The server classifications are fetched one second later through a Timer; search panels
        // skip the fetch because Load_Find has already set isFind.
        if (isFind == false)
        {
            Timer.Create(LoadClassificationFromServer, 1);
        }

        // Tabs from the cached classifications are built now from InternalData, so the last known
        // tabs work before the server answers.
        AddAllTypeSF();

        loadText.GetComponent<Button>().onClick.AddListener(OnClickLoadText);
        loadInfoText.GetComponent<Button>().onClick.AddListener(OnClickLoadInfoText);

        if (Data.GamePlatform == GamePlatform.Phone)
        {
            grid.cellSize = new Vector2(grid.cellSize.x, 37.5f);
        }


        // Assigned through the field because sd can still be null here and the path setter writes
        // to sd.
        path_ = Data.GameFilePath;

        downloadButton.onClick.AddListener(OnClickDownloadButton);
        deleteButton.onClick.AddListener(OnClickDeleteButton);

        nm.E_OnUseKeySelectNode += OnUseKeySelectNode;
        nm.E_OnUseKeyConfirmNode += OnUseKeyConfirmNode;

        nm.E_OnClose += OnClickCancelButton;

        // Tab choice when not in fixed lookup and no tab is selected yet: the static one-shot
        // autoSelectType first, then the tab stored under LAST_TYPE_KEY, else TYPE_PLAYERCREATE,
        // and finally the first locked type if nothing is selected. SetType ignores a name that
        // has no tab.
        if (isFixedLookup == false && sp_New.GetCurrentSelectFrame() == null)
        {
            if (autoSelectType != null)
            {
                SetType(autoSelectType);
                autoSelectType = null;
            }
            if (PlayerPrefs.HasKey(LAST_TYPE_KEY))
            {
                SetType(PlayerPrefs.GetString(LAST_TYPE_KEY));
            }
            else
            {
                // TYPE_PLAYERCREATE is not among the fixed tabs added by AddAllTypeSF, so this
                // finds a tab only when a server classification uses that name.
                SetType(TYPE_PLAYERCREATE);
            }
            if (sp_New.GetCurrentSelectFrame() == null && lockTypes != null && lockTypes.Length > 0)
            {
                SetType(lockTypes[0]);
            }
        }
    }
    /// <summary>
    /// Removes every tab; AddServerClassification calls it before rebuilding the tabs.
    /// </summary>
    void DeleteAllTypeSF()
    {
        sp_New.Clear();
    }
    /// <summary>
    /// Tabs are added in a fixed order: the cached server classifications first, then the local,
    /// downloaded, own-games and search tabs, each passing through AddTypeSF's lock filter.
    /// </summary>
    void AddAllTypeSF()
    {
        scis = InternalData.Load<ServerClassificationInfo[]>("[SCIS]");
        if (scis != null)
        {
            for (int i = 0; i < scis.Length; i++)
            {
                AddTypeSF(scis[i].name, scis[i].name);
            }
        }
        AddTypeSF(TYPE_LOCALGAME, TYPE_LOCALGAME);
        AddTypeSF(TYPE_DOWNLOAD, TYPE_DOWNLOAD);
        AddTypeSF(TYPE_MYGAME, TYPE_MYGAME);
        AddTypeSF(TYPE_FIND, TYPE_FIND);
    }
    UI_InfoBox infoBox;
    /// <summary>
    /// Reuses a single info box, replacing its label and content when it already exists, so
    /// repeated status messages do not stack.
    /// </summary>
    void SetInfoBox(string label, string content)
    {
        if (infoBox == null)
        {
            infoBox = UI_InfoBox.Create(label, content);
        }
        else
        {
            infoBox.SetLabel(label);
            infoBox.SetContent(content);
        }
    }
    /// <summary>
    /// Relies on Unity's object test, so a box that was already destroyed is not closed again.
    /// </summary>
    void CloseInfoBox()
    {
        if (infoBox)
        {
            infoBox.Close();
        }
    }
    /// <summary>
    /// 从服务上获取游戏分类
    /// </summary>
    void LoadClassificationFromServer()
    {
        // Needs a logged-in user. The progress box appears only while no classification has ever
        // been cached, so later launches refresh the tabs silently; the reply goes to
        // LoadClassificationFromServerEnd.
        JsonTI jti = new JsonTI();
        jti.type = "[GDC]";
        if (User.GetUserInfo() == null)
        {
            SetInfoBox("账号未登录", "账号未登录，无法从服务器上获取游戏信息");
            return;
        }
        if (scis == null)
        {
            SetInfoBox("获取游戏分类中", "正在从服务器上获取游戏分类...");
        }
        ClientControl.Send(jti, LoadClassificationFromServerEnd);
    }
    void LoadClassificationFromServerEnd(JsonTI jti)
    {
        // The box closes before the reply is checked, so a reply without classifications leaves
        // the cached tabs as they are.
        CloseInfoBox();
        if (jti.scis != null)
        {
            AddServerClassification(jti.scis);
        }
    }
    /// <summary>
    /// Rebuilds the tabs only when the new list differs from the cached one in length, or at any
    /// position in name or path; two swapped entries count as a change.
    /// </summary>
    void AddServerClassification(ServerClassificationInfo[] nscis)
    {
        if (nscis == null)
        {
            return;
        }
        bool isChange = false;
        if (scis != null)
        {
            if (scis.Length != nscis.Length)
            {
                isChange = true;
            }
            else
            {
                for (int i = 0; i < scis.Length; i++)
                {
                    // A null cached entry also counts as a change.
                    if (scis[i] == null || scis[i].name != nscis[i].name || scis[i].path != nscis[i].path)
                    {
                        isChange = true;
                        break;
                    }
                }
            }
        }
        else
        {
            isChange = true;
        }

        // The current tab's value is remembered and the list is saved under "[SCIS]" before
        // AddAllTypeSF reloads it from there. The same tab is then selected again, or the first
        // tab if it no longer exists.
        if (isChange)
        {
            string select = null;
            if (sp_New.GetCurrentSelectFrame() != null)
            {
                select = sp_New.GetCurrentSelectFrame().value;
            }
            DeleteAllTypeSF();

            InternalData.Save("[SCIS]", nscis);
            AddAllTypeSF();

            if (select != null)
            {
                sp_New.Select(select);
            }
            if (sp_New.GetCurrentSelectFrame() == null && sp_New.GetSelectFrameCount() > 0)
            {
                sp_New.Select(0);
            }
        }
    }
    /// <summary>
    /// Finds the first tab whose obj string equals type and clicks it, which reaches OnSelectType
    /// through sp_New's selection; a type with no tab leaves the selection unchanged.
    /// </summary>
    void SetType(string type)
    {
        for (int i = 0; i < sp_New.List.Count; i++)
        {
            if (sp_New.List[i].obj is string && (string)sp_New.List[i].obj == type)
            {
                sp_New.List[i].OnClick();
                break;
            }
        }
    }
    /// <summary>
    /// Tabs are filtered as they are added, so this must be called before Start builds them; a null
    /// or empty array lets every tab through.
    /// </summary>
    public void SetLockType(string[] types)
    {
        lockTypes = types;
    }
    string[] lockTypes;

    /// <summary>
    /// In CanEdit mode AddGameFileSF greys out and disables the games that the current user may not
    /// edit.
    /// </summary>
    ShowMode sm;
    /// <summary>
    /// 设置游戏选择显示模式
    /// </summary>
    public void SetShowMode(ShowMode sm)
    {
        // AddGameFileSF reads this when it creates each frame, so it affects only rows built after
        // this call.
        this.sm = sm;
    }
    public enum ShowMode
    {
        All,        //全部显示
        CanEdit, //可编辑显示
    }
    /// <summary>
    /// Each type string is at once the tab label, the tab value passed to Load(type) and the
    /// InternalData key of that tab's SaveData.
    /// </summary>
    public const string TYPE_PLAYERCREATE = "玩家创作";

    public const string TYPE_PLAYERCREATE_N = "最近更新";
    public const string TYPE_PLAYERCREATE_NR = "新作推荐";
    public const string TYPE_PLAYERCREATE_R = "推荐";

    public const string TYPE_OfficialGame = "官方游戏";
    public const string TYPE_LOCALGAME = "本地游戏";
    public const string TYPE_DOWNLOAD = "下载完成";
    public const string TYPE_MYGAME = "我的游戏";
    public const string TYPE_AUTOBACKUP = "自动备份";
    public const string TYPE_SSGAME = "自选";
    public const string TYPE_FIND = "查找";

    public static bool isClearSaveData;
    void ClearSaveData()
    {
    }
    static bool isReType;
    /// <summary>
    /// Deletes the PlayerPrefs entry whose key is TYPE_PLAYERCREATE_NR and sets the static flag so
    /// Start does not repeat it.
    /// </summary>
    void ReType()
    {
        if (PlayerPrefs.HasKey(TYPE_PLAYERCREATE_NR))
        {
            PlayerPrefs.DeleteKey(TYPE_PLAYERCREATE_NR);
        }
        isReType = true;
    }
    /// <summary>
    /// 查看作者个人信息
    /// </summary>
    void OnClickNameButton()
    {
        // Opens the author's profile for the game currently shown; nothing happens before a game
        // is selected.
        if (currentGameInfoData != null)
        {
            UI_UserPanel_New.Creator(currentGameInfoData.user);
        }
    }

    #region Type

    /// <summary>
    /// Server classifications, loaded from the "[SCIS]" cache by AddAllTypeSF; GetSaveData uses
    /// them to give matching tabs their server folder.
    /// </summary>
    ServerClassificationInfo[] scis;

    /// <summary>
    /// Tabs whose obj is not a string are ignored; the tab is loaded first and only then stored as
    /// the last type in PlayerPrefs.
    /// </summary>
    void OnSelectType(UI_SelectFrame sf)
    {
        if (sf.obj is string)
        {
            string s = (string)sf.obj;
            Load(s);
            lastType = s;
            PlayerPrefs.SetString(LAST_TYPE_KEY, lastType);
        }
    }
    /// <summary>
    /// 添加类型按钮
    /// </summary>
    public void AddTypeSF(string type, string value)
    {
        // With a non-empty lockTypes only listed types get a tab, and in fixed lookup no tab is
        // added at all. A null value gives a disabled tab, and the label is inset by 5 units on
        // each side.
        bool isAdd = true;
        if (lockTypes != null && lockTypes.Length > 0)
        {
            isAdd = false;
            for (int i = 0; i < lockTypes.Length; i++)
            {
                if (type == lockTypes[i])
                {
                    isAdd = true;
                    break;
                }
            }
        }
        if (isFixedLookup == false && isAdd)
        {
            UI_SelectFrame sf = sp_New.Add(type, value);
            if (value == null)
            {
                sf.SetInteractable(false);
            }
            if (sf.text)
            {
                sf.text.rectTransform.offsetMax = new Vector2(-5, -5);
                sf.text.rectTransform.offsetMin = new Vector2(5, 5);
            }
        }
    }

    /// <summary>
    /// Last tab opened through OnSelectType, mirrored into PlayerPrefs.
    /// </summary>
    string lastType;
    #endregion

    /// <summary>
    /// 按类型加载
    /// </summary>
    void Load(string type)
    {
        // ClientControl.Close runs first, as in the other paths that start a new listing, and the
        // pending-list flag is cleared so the gestures work for the new tab.
        ClientControl.Close();
        isLoadServerGameList = false;
        // The outgoing tab's state is saved under its own key before sd is replaced; a null result
        // from InternalData.Save is handled by deleting that key.
        if (sd != null && InternalData.Save(sd.key, sd) == null)
        {
            InternalData.Delete(sd.key);
        }
        // GetSaveData replaces sd and sets path_, the selection and the open flags; for the search
        // tab it also opens the search view, so nothing more is done here.
        sd = GetSaveData(type);
        if (type == TYPE_FIND)
        {
            return;
        }
        bool isServerPath = false;
        // The stored folder decides local or server. A path that contains Data.GameFilePath once
        // backslashes become slashes is local; any other path containing "DataBase" is a server
        // folder. Everything else, including an empty path, is listed locally.
        if (sd != null && sd.path != null && sd.path != string.Empty)
        {
            Debug.Log(sd.path);
            if (sd.path.Replace("\\", "/").Contains(Data.GameFilePath))
            {
                isServerPath = false;
            }
            else if (sd.path.Contains("DataBase"))
            {
                isServerPath = true;
            }
            else
            {
                isServerPath = false;
            }
        }
        if (isServerPath == false)
        {
            Load();
        }
        else
        {
            // A server folder is shown by Load_Server on the next frame, starting from the stored
            // folder rather than the tab root.
            serverPath = path;
            isLoad_Server = true;
        }
        // Setting the dropdown to the tab's saved sort raises onValueChanged when the value
        // differs, and OnSetSortDD then schedules a server reload.
        if (sortDD.gameObject.activeSelf)
        {
            sortDD.value = (int)defSort;
        }
    }

    /// <summary>
    /// GameData created when the panel is enabled and registered through GameData.SetInstance_ED;
    /// OnSelectGameFile stores the shown game's data in it.
    /// </summary>
    GameData gd;
    /// <summary>
    /// 当激活时
    /// </summary>
    void OnEnable()
    {
        // A GameData is created and registered only if none is held; the virtual key overlay is
        // hidden while the panel is active.
        if (gd == null)
        {
            gd = GameData.Create();
            GameData.SetInstance_ED(gd);
        }
        if (UI_VirtualKeyManager.Instance != null)
        {
            UI_VirtualKeyManager.Instance.Hide();
        }
    }

    /// <summary>
    /// 当未激活时
    /// </summary>
    void OnDisable()
    {
        // Unregisters the GameData, saves the current tab's state under its key and shows the
        // virtual keys again. Unity calls this before destroying the object, so the Destroy in
        // Close also passes through here.
        gd = null;
        GameData.SetInstance_ED(null);

        if (sd != null)
        {
            if (InternalData.Save(sd.key, sd) == null)
            {
                InternalData.Delete(sd.key);
            }
        }
        if (UI_VirtualKeyManager.Instance != null)
        {
            UI_VirtualKeyManager.Instance.Show();
        }
    }

    /// <summary>
    /// Game data of the selected row, set in OnSelect; the download, delete, like, share and author
    /// actions act on it.
    /// </summary>
    GameInfoData currentGameInfoData;
    /// <summary>
    /// 获得存储数据
    /// </summary>
    public SaveData GetSaveData(string type)
    {
        // Returns the SaveData for a tab and also stores it in sd; a null type means the local
        // tab. The state is loaded from InternalData only when the held one belongs to another
        // key, and a new one is made when nothing is stored.
        if (type == null)
        {
            type = TYPE_LOCALGAME;
        }
        if (sd == null || (sd != null && sd.key != type))
        {
            sd = InternalData.Load<SaveData>(type);
            if (sd == null)
            {
                sd = new SaveData();
                sd.key = type;
            }
        }
        Debug.Log(sd.key);
        // The open flags start from defaults for every tab; below, only the official and
        // self-selected tabs change them.
        openServerDir = false;
        openReturnDir = true;
        openReturnToRootDir = false;
        if (scis != null)
        {
            // A classification tab gets its server folder as root, and as current folder only if
            // none was stored, so the last visited subfolder survives a restart.
            for (int i = 0; i < scis.Length; i++)
            {
                if (scis[i].name == type)
                {
                    if (sd.path == null)
                    {
                        sd.path = scis[i].path;
                    }
                    sd.initPath = scis[i].path;
                }
            }
        }
        // The local tab always roots at Data.GameFilePath and keeps the stored folder only if it
        // lies under that root. With root "C:/G", a stored "C:\G\mods" becomes "C:/G/mods",
        // contains the root and is kept, while "D:/other" is reset to the root.
        if (type == TYPE_LOCALGAME)
        {
            sd.initPath = Data.GameFilePath;
            if (sd.path == null || sd.path.Replace("\\", "/").Contains(sd.initPath) == false)
            {
                sd.path = Data.GameFilePath;
            }
        }
        else if(type == TYPE_DOWNLOAD)
        {
            // The download, own-games and auto-backup tabs are reset to their fixed folders every
            // time, so they always open at their root.
            sd.path = Data.ServerDownloadPath;
            sd.initPath = sd.path;
        }
        else if (type == TYPE_OfficialGame)
        {
            // The official tab remembers its folder but gets no one-level-up row; its initPath is
            // not set here.
            if (sd.path == null)
            {
                sd.path = Data.GameFilePath_Official;
            }
            openReturnDir = false;
        }
        else if (type == TYPE_MYGAME)
        {
            sd.path = Data.GameFileSavePath;
            sd.initPath = sd.path;
        }
        else if (type == TYPE_AUTOBACKUP)
        {
            sd.path = Data.GameFileSavePath_AutoBackup;
            sd.initPath = sd.path;
        }
        else if (type == TYPE_SSGAME)
        {
            // The self-selected tab shows the server row at its root and a jump-to-root row in
            // server listings.
            if (sd.path == null)
            {
                sd.path = Data.GameFilePath;
            }
            openServerDir = true;
            openReturnToRootDir = true;
        }

        // path_ and the selected name come from the state; path_ is set directly because the
        // setter would only write the same value back to sd.
        path_ = sd.path;
        currentSelectGameFileName = sd.name;
        isFind = false;
        // The search tab restores the last session. A cached reply is shown without a new request,
        // with its criteria kept so paging continues; otherwise the last criteria are searched
        // again, or an empty search view is shown.
        if (type == TYPE_FIND)
        {
            if (sd.lastJTI != null)
            {
                Load_Find(null);
                if (sd.lastGffi != null)
                {
                    gffi = sd.lastGffi;
                }

                Load_Server_Callback(sd.lastJTI);
            }
            else if (sd.lastGffi != null)
            {
                Load_Find(sd.lastGffi);
            }
            else
            {
                Load_Find(null);
            }
        }
        else
        {
            // Leaving the search tab closes the search form if one was created.
            if (gffp)
            {
                gffp.Close();
            }
        }
        return sd;
    }
    /// <summary>
    /// The dropdown index is cast straight to sortType, so the options must follow the enum order,
    /// with index 0 meaning None; the choice goes into sd.st and a server reload is deferred to
    /// Update.
    /// </summary>
    void OnSetSortDD(int value)
    {
        sortType st = sortType.None;
        st = (sortType)value;
        defSort = st;
        isLoad_Server = true;
    }
    public enum sortType
    {
        None,
        Time,               //时间
        Download,           //下载
        Clearance,          //通关
        ClearanceRate,      //通关率
        Like,               //点赞
        Difficulty,         //难度
        Type,               //类型
        FileName,           //文件名
        GameName,           //游戏名
        AuthorName,         //游戏作者
    }
    /// <summary>
    /// Stands in for sd.st: reads give None while there is no state, and writes are dropped in that
    /// case.
    /// </summary>
    sortType defSort
    {
        get
        {
            if (sd != null)
            {
                return sd.st;
            }
            return sortType.None;
        }
        set
        {
            if (sd != null)
            {
                sd.st = value;
            }
        }
    }

    static string[] gameDifficultyArray;
    /// <summary>
    /// Enum names of GameFileFindInfo.GameDifficulty, cached on first use; Sort's difficulty mode
    /// groups frames in this declaration order.
    /// </summary>
    static string[] GameDifficultyArray
    {
        get
        {
            if (gameDifficultyArray == null)
            {
                gameDifficultyArray = Enum.GetNames(typeof(GameFileFindInfo.GameDifficulty));
            }
            return gameDifficultyArray;
        }
    }
    /// <summary>
    /// Scratch list for Sort, holding the game frames not yet placed.
    /// </summary>
    List<UI_GameFileSelectFrame> sortList = new List<UI_GameFileSelectFrame>();
    /// <summary>
    /// Reorders the rows already in sp without contacting the server: game frames are taken out,
    /// put back after the other rows in the chosen order, and sp.Sort stores the new order. None
    /// leaves the list as it is.
    /// </summary>
    void Sort(sortType st)
    {
        if (st == sortType.None)
        {
            return;
        }
        sortList.Clear();
        // sl is sp's own list, so removing and adding here changes the list in place; folder and
        // paging rows stay at the front.
        List<UI_SelectFrame> sl = sp.List;

        //排除游戏文件框
        for (int i = 0; i < sl.Count; i++)
        {
            if (sl[i] is UI_GameFileSelectFrame)
            {
                UI_GameFileSelectFrame gfsf = (UI_GameFileSelectFrame)sl[i];

                gfsf.SetSortText(string.Empty);
                sortList.Add(gfsf);
                sl.RemoveAt(i); i--;
            }
        }

        // Time mode puts frames with a known age back first, sorted from the smallest totalDays
        // (newest) up; frames with totalDays 0 stay in sortList and the final loop appends them at
        // the end.
        if (st == sortType.Time)
        {
            for (int i = 0; i < sortList.Count; i++)
            {
                if (sortList[i].totalDays != 0)
                {
                    if (sortList[i].gfi != null)
                    {
                        sortList[i].SetSortText(sortList[i].gfi.updateTime);
                    }
                    sl.Add(sortList[i]);
                    sortList.RemoveAt(i); i--;
                }
            }

            if (sl.Count > 0)
            {
                //天数进行排序
                for (int i = 0; i < sl.Count; i++)
                {
                    // Exchange sort over sl that swaps only pairs of game frames, so rows of other
                    // kinds keep their positions; ages 3, 1, 2 come out as 1, 2, 3.
                    for (int i2 = i + 1; i2 < sl.Count; i2++)
                    {
                        if (sl[i] is UI_GameFileSelectFrame && sl[i2] is UI_GameFileSelectFrame)
                        {
                            UI_GameFileSelectFrame sf = (UI_GameFileSelectFrame)sl[i];
                            UI_GameFileSelectFrame sf2 = (UI_GameFileSelectFrame)sl[i2];

                            if (sf.totalDays > sf2.totalDays)
                            {
                                UI_SelectFrame tsf = sl[i];
                                sl[i] = sl[i2];
                                sl[i2] = tsf;
                            }
                        }
                    }
                }
            }
        }
        // Download and clearance-rate modes order frames that have server stats from highest to
        // lowest inside sortList. Frames without stats are never swapped, and the final loop
        // appends the list in its new order.
        if (st == sortType.Download || st == sortType.ClearanceRate)
        {
            for (int i = 0; i < sortList.Count; i++)
            {
                if (sortList[i].gfi != null && sortList[i].gfi.sgi != null)
                {
                    ServerGameInfo sgi = sortList[i].gfi.sgi;
                    if (st == sortType.Download)
                    {
                        sortList[i].SetSortText(sgi.downloadTimes.ToString());
                    }
                    else if (st == sortType.ClearanceRate)
                    {
                        sortList[i].SetSortText((int)(sgi.GetCR() * 100) + "%");
                    }
                    // Whenever a later frame beats position i, the two swap and the sort text of
                    // position i is rewritten for the new occupant; download counts 5, 9, 7 become
                    // 9, 7, 5.
                    for (int i2 = i + 1; i2 < sortList.Count; i2++)
                    {
                        if (sortList[i2].gfi != null && sortList[i2].gfi.sgi != null)
                        {
                            ServerGameInfo sgi2 = sortList[i2].gfi.sgi;
                            bool isTarget = false;
                            if (st == sortType.Download)
                            {
                                if (sgi.downloadTimes < sgi2.downloadTimes)
                                {
                                    isTarget = true;
                                }
                            }
                            else if (st == sortType.ClearanceRate)
                            {
                                if (sgi.GetCR() < sgi2.GetCR())
                                {
                                    isTarget = true;
                                }
                            }
                            if (isTarget)
                            {
                                UI_GameFileSelectFrame timeSf = sortList[i];
                                sortList[i] = sortList[i2];
                                sortList[i2] = timeSf;

                                sgi = sortList[i].gfi.sgi;
                                if (st == sortType.Download)
                                {
                                    sortList[i].SetSortText(sgi.downloadTimes.ToString());
                                }
                                else if (st == sortType.ClearanceRate)
                                {
                                    sortList[i].SetSortText((int)(sgi.GetCR() * 100) + "%");
                                }
                            }
                        }
                    }
                }
            }
        }

        // Difficulty mode walks the difficulty names in enum order and moves every frame with that
        // difficulty into the list, labelled with the name from GetEnumName. Frames whose
        // difficulty matches no name are appended afterwards in their current order.
        if (st == sortType.Difficulty)
        {
            for (int i = 0; i < GameDifficultyArray.Length; i++)
            {
                for (int i2 = 0; i2 < sortList.Count; i2++)
                {
                    if (sortList[i2].GetGameDifficulty() == GameDifficultyArray[i])
                    {
                        string startCr = GameFileFindInfo.GetEnumName(
                            typeof(GameFileFindInfo.GameDifficulty), sortList[i2].GetGameDifficulty());

                        string crStr = null;
                        if (startCr != null)
                        {
                            if (crStr == null)
                            {
                                crStr = startCr;
                            }
                            else
                            {
                                crStr += " - " + startCr;
                            }
                        }
                        sortList[i2].SetSortText(crStr);

                        sl.Add(sortList[i2]);
                        // Removing the frame and stepping i2 back keeps the scan on the element
                        // that moved into this slot.
                        sortList.RemoveAt(i2); i2--;
                    }
                }
            }
            for (int i = 0; i < sortList.Count; i++)
            {
                sl.Add(sortList[i]);
            }
        }
        else
        {
            // The name modes group rather than sort alphabetically: the first remaining frame
            // moves together with every later frame of the same name, and the scan restarts at the
            // front. Authors A, B, A, C come out as A, A, B, C.
            for (int i = 0; i < sortList.Count; i++)
            {
                if (st == sortType.AuthorName)
                {
                    string name = sortList[i].GetAuthorName();
                    sl.Add(sortList[i]);
                    sortList.RemoveAt(i);
                    for (int i2 = i; i2 < sortList.Count; i2++)
                    {
                        if (sortList[i2].GetAuthorName() == name)
                        {
                            sl.Add(sortList[i2]);
                            sortList.RemoveAt(i2); i2--;
                        }
                    }
                    // i is decremented because the frame at i was removed, so the next pass starts
                    // again at the new first frame.
                    i--;
                }
                else if (st == sortType.FileName)
                {
                    string name = sortList[i].GetFileName();
                    sortList[i].SetSortText(name);
                    sl.Add(sortList[i]);
                    sortList.RemoveAt(i);
                    for (int i2 = i; i2 < sortList.Count; i2++)
                    {
                        if (sortList[i2].GetFileName() == name)
                        {
                            sortList[i2].SetSortText(name);
                            sl.Add(sortList[i2]);
                            sortList.RemoveAt(i2); i2--;
                        }
                    }
                    i--;
                }
                else if (st == sortType.GameName)
                {
                    string name = sortList[i].GetGameName();
                    sl.Add(sortList[i]);
                    sortList.RemoveAt(i);
                    for (int i2 = i; i2 < sortList.Count; i2++)
                    {
                        if (sortList[i2].GetGameName() == name)
                        {
                            sl.Add(sortList[i2]);
                            sortList.RemoveAt(i2); i2--;
                        }
                    }
                    i--;
                }
                else
                {
                    // Other modes, such as Like, Clearance or Type, and the frames Time mode left
                    // behind, are appended in their current order.
                    sl.Add(sortList[i]);
                    sortList.RemoveAt(i); i--;
                }
            }
        }


        //重新储存顺序
        sp.Sort();
    }

    #region Load

    /// <summary>
    /// 从服务器加载游戏框
    /// </summary>
    void SetServerGSF(UI_GameFileSelectFrame sf, GameInfoData gid)
    {
        // Marks the game as a server game and colours its row by whether a local copy exists,
        // checking the download folder AG_<id> first and then the shared cache folder if it holds
        // the same id. LocalPath points at the copy found, or is cleared.
        gid.IsLocatedOnTheServer = true;

        if (gid.id != null)
        {
            string pcfp = Data.ServerDownloadPath + "/AG_" + gid.id;
            string tg = Data.ServerDownloadPath + "/缓存游戏/AG_缓存游戏";
            // The download folder counts only if it resolves inside Data.ServerDownloadPath; an id
            // that leads outside it is treated as not downloaded.
            bool isDirectoryExists = IsInsideFolder(Data.ServerDownloadPath, pcfp) && IO.DirectoryExists(pcfp);

            GameInfoData tgid = null;
            if (isDirectoryExists == false && IO.DirectoryExists(tg))
            {
                tgid = GameEditor.GameFileToData<GameInfoData>(tg);
                if (tgid == null || tgid.id != gid.id)
                {
                    tgid = null;
                }
            }

            if (isDirectoryExists || tgid != null)
            {
                GameInfoData pcfgid = null;
                if (isDirectoryExists)
                {
                    pcfgid = GameEditor.GameFileToData<GameInfoData>(pcfp);
                    gid.LocalPath = pcfp;
                }
                else
                {
                    pcfgid = tgid;
                    gid.LocalPath = tg;
                }
                // A local copy older than the server version gets a "[New]" prefix, for example
                // local ver 3 against server ver 5. Otherwise the label is reset to the game name,
                // which also drops prefixes from earlier calls.
                if (pcfgid != null && pcfgid.ver < gid.ver)
                {
                    sf.gameNameText.text = "[New]" + sf.gameNameText.text;
                }
                else
                {
                    sf.gameNameText.text = gid.name;
                }
                sf.gameNameText.color = Color.green;
            }
            else
            {
                sf.gameNameText.color = defServerGameNameColor;
                gid.LocalPath = null;
            }

            // A star prefix is added when the server data has isCl set; it comes after the version
            // check, so a row can show both.
            if (gid.gfi != null && gid.gfi.isCl)
            {
                sf.gameNameText.text = "★" + sf.gameNameText.text;
            }
        }
    }
    /// <summary>
    /// Timer behind Load, reused so that repeated Load calls restart one pending callback instead
    /// of creating several.
    /// </summary>
    Timer loadTimer;
    /// <summary>
    /// 加载文件目录
    /// </summary>
    void Load()
    {
        // Lists the current local folder, with the rebuild done in Load_Callback. Hiding the sort
        // dropdown also turns off the pull gestures, because DropdownCheck needs it visible unless
        // a refresh handler is set.
        if (isFixedLookup)
        {
            return;
        }
        sortDD.gameObject.SetActive(false);

        if (loadTimer == null)
        {
            loadTimer = Timer.Create_DelayFrame(Load_Callback, 0);
        }
        else
        {
            loadTimer.ReRemainingTime();
        }
    }
    void Load_Callback()
    {
        // The loading label is not shown for local folders. A null path falls back to
        // Data.GameFilePath through the setter, which also stores it in sd.path.
        SetLoadTextActive(false);

        //如果游戏加载文件夹为空 ， 则设置为默认文件夹
        if (path == null)
        {
            path = Data.GameFilePath;
        }

        // The info panel is cleared and all rows removed, then folders are added before game
        // frames, so folders come first; focus then goes to the first row if navigation has none.
        OnSelect(null);
        ClearSF();
        LoadGameDirectory();

        LoadGameFile();

        AutoSelectNode();
        sp.NodeSort();
    }
    /// <summary>
    /// One-shot tab name that Start selects before the stored last tab; Start sets it back to null.
    /// </summary>
    public static string autoSelectType;

    /// <summary>
    /// 连接服务器
    /// </summary>
    void ConnectionServer()
    {
        // Adds the server row only on tabs with openServerDir. The row starts grey and disabled,
        // and the reply to the "[CS]" request enables it.
        if (openServerDir == false)
        {
            return;
        }

        serverPath = null;
        serverSF = AddDirectorySF("服务器(测试阶段)", new ConnectionServerInfo());
        //服务器未连接之前禁止进入
        serverSF.button.interactable = false;
        serverSF.SetTextColor(Color.gray);

        ClientControl.Send("[CS]", null, ConnectionServer_);
    }
    /// <summary>
    /// Payload of the server row; be becomes true once the server has answered, and only then does
    /// clicking the row open the server listing.
    /// </summary>
    class ConnectionServerInfo
    {
        public bool be;
    }
    /// <summary>
    /// Server row at the root folder, kept so the "[CS]" reply can unlock it.
    /// </summary>
    UI_SelectFrame serverSF;

    /// <summary>
    /// The reply's content is not used; the answer itself unlocks the row, turning it green and
    /// interactable.
    /// </summary>
    void ConnectionServer_(JsonTI jti)
    {
        if (serverSF)
        {
            serverSF.SetTextColor(Color.green);
            if (serverSF.obj is ConnectionServerInfo)
            {
                ((ConnectionServerInfo)serverSF.obj).be = true;
            }
            //服务器连接之后可以继续
            serverSF.button.interactable = true;
        }
    }
    /// <summary>
    /// 添加目录框
    /// </summary>
    UI_SelectFrame AddDirectorySF(string name, object obj)
    {
        // obj decides what clicking the row does in OnSelect; node scaling is turned off and the
        // highlight set to half-transparent white.
        UI_SelectFrame sf = sp.Add(name);
        UI_Node node = sf.GetComponent<UI_Node>();
        if (node)
        {
            node.useNodeScale = false;
        }

        sf.SetTextColor(Color.white);
        sf.obj = obj;

        ColorBlock colors = sf.button.colors;
        colors.highlightedColor = new Color(1, 1, 1, 0.5f);
        sf.button.colors = colors;

        return sf;
    }
    /// <summary>
    /// 清除选择游戏文件框
    /// </summary>
    void ClearSF()
    {
        // The navigation node is cleared first so nm does not keep pointing at a row that sp.Clear
        // removes.
        nm.currentNode = null;
        sp.Clear();
    }
    /// <summary>
    /// Removes the one-level-up rows (obj null) and the folder rows, stepping i back after each
    /// removal so no row is skipped.
    /// </summary>
    void ClearGameDirectorySF()
    {
        for (int i = 0; i < sp.List.Count; i++)
        {
            if (sp.List[i].obj == null || sp.List[i].obj is DirectoryInfo)
            {
                sp.Remove(sp.List[i]); i--;
            }
        }
    }
    /// <summary>
    /// 加载游戏目录
    /// </summary>
    void LoadGameDirectory()
    {
        // Subfolders whose name contains Data.GameFilePrefix are games and are left to
        // LoadGameFile; the rest become folder rows.
        ClearGameDirectorySF();
        DirectoryInfo[] di = IO.GetAllGameDirectory(path);

        string initPath = null;
        if (sd != null)
        {
            initPath = sd.initPath;
        }
        // Only path has its backslashes turned into slashes before the comparison. At the root the
        // server row may be added; below it the one-level-up row appears when the tab allows it.
        if (initPath == null)
        {
            initPath = Data.GameFilePath;
        }

        //接收当前的位置在默认文件夹之后
        if (path.Replace("\\", "/") != initPath)
        {
            //返回上一级文件
            //此处只能写 null 是因为在选择的时候是选择对象信息，而不是内容信息
            if (openReturnDir)
            {
                AddDirectorySF("[ 返回上一级 ]", null);
            }
        }
        else
        {
            ConnectionServer();
        }
        for (int i = 0; i < di.Length; i++)
        {
            //读取游戏文件
            if (di[i].Name.IndexOf(Data.GameFilePrefix) >= 0)
            {
                continue;
            }
            AddDirectorySF(di[i].Name, di[i]);
        }
    }
    GameArchiveData gad;
    /// <summary>
    /// World-level archive loaded on first use from the official world folder; while that folder
    /// cannot be read it stays null and is tried again on the next access.
    /// </summary>
    GameArchiveData Gad
    {
        get
        {
            if (gad == null)
            {
                ExtendedGameInfoData egid = GameEditor.GameFileToData<ExtendedGameInfoData>(Data.GameFilePath + "/官方/世界关卡", "AG_World");
                if (egid != null)
                {
                    gad = GameArchive.Load(GameLoadInfo.GameLoadMode.Game, egid);
                }
            }
            return gad;
        }
    }
    /// <summary>
    /// 清除游戏文件框
    /// </summary>
    void ClearGameFileSF()
    {
        // Removes game frames and their entries in gidList, leaving folder and command rows in
        // place.
        for (int i = 0; i < sp.List.Count; i++)
        {
            if (sp.List[i].obj is GameInfoData)
            {
                gidList.Remove((GameInfoData)sp.List[i].obj);
                sp.Remove(sp.List[i]); i--;
            }
        }
    }
    /// <summary>
    /// In CanEdit mode, users without level-edit rights see other users' games disabled and faded
    /// to 25% alpha unless the game has openView; a game with no user stays enabled.
    /// </summary>
    UI_GameFileSelectFrame AddGameFileSF(GameInfoData gid)
    {
        UI_GameFileSelectFrame sf = UI_GameFileSelectFrame.Create(gid.GetFileName(), grid.transform);
        sp.Add(sf);

        if (sm == ShowMode.CanEdit)
        {
            if (User.GetUserInfo() == null || User.GetUserInfo().CanEditLevel() == false)
            {
                //除作者以外不可进入编辑
                if (gid.user != null && gid.user != User.GetUserID() && gid.openView == false)
                {
                    sf.SetInteractable(false);

                    Color c = sf.gameNameText.color;
                    c.a = 0.25f;
                    sf.gameNameText.color = c;
                    c = sf.fileNameText.color;
                    c.a = 0.25f;
                    sf.fileNameText.color = c;
                    c = sf.authorNameText.color;
                    c.a = 0.25f;
                    sf.authorNameText.color = c;

                    sf.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.25f));
                }
            }
        }

        sf.SetFileName(gid.GetFileName());

        // The file name column is filled only in local listings; with the sort dropdown visible it
        // is left as created.
        if (sortDD.gameObject.activeSelf == false)
        {
            sf.fileNameText.text = gid.GetFileName();
        }
        sf.gameNameText.text = gid.name;
        sf.authorNameText.text = gid.author;
        sf.obj = gid;
        return sf;
    }
    /// <summary>
    /// 加载游戏文件
    /// </summary>
    void LoadGameFile()
    {
        // Game folders are listed newest first by LastWriteTime using an exchange sort, except in
        // paths containing "官方", which keep the order IO.GetAllGameDirectory returns.
        ClearGameFileSF();

        DirectoryInfo[] di = IO.GetAllGameDirectory(path);

        if (path.Contains("官方") == false)
        {
            //排序
            for (int i = 0; i < di.Length; i++)
            {
                for (int i2 = i + 1; i2 < di.Length; i2++)
                {
                    if (di[i].LastWriteTime < di[i2].LastWriteTime)
                    {
                        DirectoryInfo ti = di[i];
                        di[i] = di[i2];
                        di[i2] = ti;
                    }
                }
            }
        }

        string fileName;
        // Only folders carrying the game prefix are read; when a folder's info cannot be read,
        // AddGameInfoData returns null and the folder gets no row.
        for (int i = 0; i < di.Length; i++)
        {
            //读取游戏文件
            if (di[i].Name.IndexOf(Data.GameFilePrefix) < 0)
            {
                continue;
            }
            // 记录文件名
            fileName = di[i].Name;
            GameInfoData tempGid = AddGameInfoData("" + fileName);
            if (tempGid != null)
            {
                tempGid.SetFileName(fileName);
                UI_SelectFrame sf = AddGameFileSF(tempGid);
                // Outside the editor, a world-mode level with no clearance record in the world
                // archive is shown locked: navigation and the button are disabled and the name is
                // replaced.
                if (tempGid.IsWorldLevelPath && Application.isEditor == false)
                {
                    //是世界模式相关的关卡，需要查询存档
                    if (Gad == null || Gad.GetClearanceData(tempGid.ID) == null)
                    {
                        //尚未解锁的关卡
                        UI_Node node = sf.gameObject.GetComponent<UI_Node>();
                        if (node)
                        {
                            node.enabled = false;
                        }
                        ((UI_GameFileSelectFrame)sf).gameNameText.text = "未解锁";
                        ((UI_GameFileSelectFrame)sf).button.enabled = false;
                        ((UI_GameFileSelectFrame)sf).SetColor(new Color(0.5f, 0.5f, 0.5f));
                        ((UI_GameFileSelectFrame)sf).gameNameText.color = Color.red;
                    }
                }

                // The row matching the remembered name is clicked through GoTo; the layout is
                // rebuilt first so the row's position is current when GoTo scrolls to it.
                if (tempGid.GetFileName() == currentSelectGameFileName)
                {
                    gotoSF = sf;
                    LayoutRebuilder.ForceRebuildLayoutImmediate(sr.content);
                    GoTo();
                }
            }
        }
    }


    /// <summary>
    /// Keyboard focus only scrolls: gotoSF is cleared so GoTo clicks nothing. Focusing a row that
    /// is not a game cancels the current selection, with canCancel raised only for that call.
    /// </summary>
    void OnUseKeySelectNode(UI_Node n)
    {
        gotoSF = null;

        if (n.GetComponent<UI_SelectFrame>())
        {
            gotoSF_ = n.GetComponent<UI_SelectFrame>();

            if (gotoSF_.obj is GameInfoData == false && sp.GetCurrentSelectFrame() != gotoSF_)
            {
                sp.canCancel = true;
                sp.CancelSelect();
                sp.canCancel = false;
            }

            GoTo();
        }
    }
    /// <summary>
    /// Acts only on game frames and only when the confirm or download button is visible; confirm
    /// wins when both are.
    /// </summary>
    void OnUseKeyConfirmNode(UI_Node n)
    {
        if (confirmButton.gameObject.activeSelf == false && downloadButton.gameObject.activeSelf == false)
        {
            return;
        }
        UI_SelectFrame sf = n.GetComponent<UI_SelectFrame>();
        if (sf && sf.GetType() == typeof(UI_GameFileSelectFrame))
        {
            if (confirmButton.gameObject.activeSelf)
            {
                OnClickSelectButton();
            }
            else
            {
                OnClickDownloadButton();
            }
        }
    }

    /// <summary>
    /// gotoSF is a row that GoTo clicks once and then forgets. gotoSF_ is the last keyboard-focused
    /// row, which GoTo scrolls to ahead of the current selection. gotoRect is the visible area
    /// computed in GoTo.
    /// </summary>
    UI_SelectFrame gotoSF;
    UI_SelectFrame gotoSF_;
    Rect gotoRect;
    /// <summary>
    /// Clicks a pending row, then scrolls only if the target lies outside the visible area. With a
    /// 400-unit viewport and content at y 0 the area spans 0 to 400; a row 600 units down gives
    /// point y 600, which is outside, so the content moves to 600 minus half the row height, 580
    /// for a 40-unit row.
    /// </summary>
    void GoTo()
    {
        if (gotoSF != null)
        {
            gotoSF.OnClick();
            gotoSF = null;
        }
        UI_SelectFrame csf = gotoSF_;
        if (csf == null)
        {
            csf = sp.GetCurrentSelectFrame();
        }
        if (csf == null)
        {
            return;
        }
        Vector2 point = new Vector2(0, -Tool.GetUILocalPos(sr.content, csf.GetComponent<RectTransform>()).y);
        gotoRect = new Rect();
        gotoRect.size = sr.GetComponent<RectTransform>().rect.size;
        gotoRect.center = sr.content.anchoredPosition + gotoRect.size * .5f;
        if (gotoRect.Contains(point) == false)
        {
            sr.content.anchoredPosition = point + new Vector2(0, -csf.GetComponent<RectTransform>().sizeDelta.y * .5f);
        }
        // The scrollbar correction runs one frame later, after the new content position has
        // applied, and reuses one timer.
        if (updateScrollbar == null)
        {
            updateScrollbar = Timer.Create_DelayFrame(UpdateScrollbar, 1);
        }
        else
        {
            updateScrollbar.ReRemainingTime();
        }
    }
    Timer updateScrollbar;
    /// <summary>
    /// Moves the scrollbar value 0.0001 back inside the range when it sits at or beyond 0 or 1.
    /// </summary>
    void UpdateScrollbar()
    {
        if (sc != null)
        {
            if (sc.value <= 0)
            {
                sc.value += 0.0001f;
            }
            else if (sc.value >= 1)
            {
                sc.value -= 0.0001f;
            }
        }
    }

    /// <summary>
    /// 加载信息
    /// </summary>
    GameInfoData AddGameInfoData(string name)
    {
        // Reads the game's info from path and name, records both on it and adds it to gidList,
        // where OnSelect finds it by reference; returns null when the file cannot be read.
        GameInfoData tempGameInfoData
            = GameEditor.GameFileToData<GameInfoData>(path, name);

        if (tempGameInfoData != null)
        {
            tempGameInfoData.SetFilePath(path);
            tempGameInfoData.SetFileName(name);

            gidList.Add(tempGameInfoData);
            return tempGameInfoData;
        }
        return null;
    }

    #endregion

    #region 返回

    /// <summary>
    /// 继续加载
    /// </summary>
    void Load_Server_New(UI_SelectFrame sf, ServerLoadInfo sli)
    {
        // In a search with criteria, paging reruns the search from the requested index. Otherwise
        // the index goes into sd, where Load_Server puts it into both the request and the cache
        // check.
        if (gffi != null && isFind)
        {
            Load_Find(gffi, sli.index, loadServerGameFileCount);
            return;
        }
        if (sd != null)
        {
            sd.index = sli.index;
        }
        continueLoadDir = sli.continueLoadDir;
        Load_Server();
    }
    /// <summary>
    /// Server folder currently listed; null makes Load_Server start at the tab's initPath.
    /// </summary>
    string serverPath;
    /// <summary>
    /// 连接服务器回调
    /// </summary>
    void Load_Server()
    {
        // Rebuilds the list for serverPath: command rows first, then either the cached reply or a
        // request whose answer Load_Server_Callback draws. Fixed-lookup panels never list folders.
        if (isFixedLookup)
        {
            return;
        }
        string initPath = serverDefPath;
        if (sd != null)
        {
            initPath = sd.initPath;
        }
        if (serverPath == null)
        {
            serverPath = initPath;
        }


        sortDD.gameObject.SetActive(true);
        OnSelect(null);
        ClearSF();

        // serverPath is compared in backslash form. Below the root, and where allowed, a
        // one-level-up row is added; otherwise tabs that ask for one get a jump-to-root row.
        if (serverPath.Replace("/", "\\") != initPath && openReturnDir)
        {
            AddDirectorySF("[ 返回上一级 ]", "ServerReturn").SetTextColor(returnTextColor);
        }
        else if (openReturnToRootDir)
        {
            AddDirectorySF("[ 返回 ]", "ReturnToRoot").SetTextColor(returnTextColor);
        }

        // The loading label appears only if the reply takes longer than a second; see
        // SetLoadTextActive.
        SetLoadTextActive(true);

        //加载文件信息
        if (sd != null &&
            sd.lastJTI != null && sd.lastJTI.ggfo != null &&
            sd.lastJTI.ggfo.path == serverPath && sd.lastJTI.ggfo.index == sd.index
            && sd.lastJTI.ggfo.sort == sd.st.ToString() && sd.lastJTI.ggfo.count == loadServerGameFileCount)
        {
            // The cached reply is reused only when its folder, start index, sort name and page
            // size all match the current request; any difference, such as a new sort, sends a
            // fresh request.
            Load_Server_Callback(sd.lastJTI);
        }
        else
        {
            // Request for one page: the folder, the first index (0 without state), 12 items and
            // the sort name. isLoadServerGameList blocks the pull gestures until the reply is
            // drawn, and a transport error opens an info box.
            JsonTI jti = new JsonTI(); ;
            jti.userID = User.GetUserID();
            jti.type = "[GAGF]";

            jti.ggfo = new JsonTI.GetGameFileOptions();
            jti.ggfo.path = serverPath;
            if (sd != null)
            {
                jti.ggfo.index = sd.index;
            }
            else
            {
                jti.ggfo.index = 0;
            }
            jti.ggfo.count = loadServerGameFileCount;
            jti.ggfo.sort = defSort.ToString();
            isLoadServerGameList = true;

            ClientControl.Send(jti, Load_Server_Callback).De_errorCallback += Load_Server_ErrorCallback;
        }

        AutoSelectNode();
    }
    /// <summary>
    /// Gives navigation the first row when it has no current node; ic is passed on to
    /// SetCurrentNode unchanged.
    /// </summary>
    void AutoSelectNode(bool ic = false)
    {
        if (nm.currentNode == null && sp.List.Count > 0)
        {
            nm.SetCurrentNode(sp.List[0].GetComponent<UI_Node>(), ic);
        }
    }
    void Load_Server_ErrorCallback(Exception ex)
    {
        UI_InfoBox.Create("连接服务器发生错误！", ex.Message);
    }
    /// <summary>
    /// 加载服务器游戏
    /// </summary>
    public void Load_Server_Callback(JsonTI jti)
    {
        // Draws a server reply for folder listings, searches and cached replies alike. sfCount is
        // taken first, so that only the rows this call adds count when deciding whether to show
        // the no-games message.
        SetLoadTextActive(false);

        int sfCount = sp.GetSelectFrameCount();

        gotoSF = null;

        //加载服务器信息
        if (jti != null && jti.gdia != null && jti.gdia.gdis != null)
        {
            // Subfolders become rows whose obj is their full path string, which OnSelect opens as
            // a server folder.
            for (int i = 0; i < jti.gdia.gdis.Length; i++)
            {
                UI_SelectFrame sf = AddDirectorySF(jti.gdia.gdis[i].GetName(), jti.gdia.gdis[i].fullPath);
            }
        }


        if (jti != null && jti.gfia != null && jti.gfia.gfis != null)
        {
            // endIndex is the index after the last item returned. Items exist before this page
            // when endIndex minus the item count is above 0, and after it when endIndex is below
            // maxCount. With maxCount 30 and 12 items ending at 24, the earlier-items row shows 12
            // and links to index 0, and the later-items row shows 6 and links to index 24.
            bool isNext = jti.gfia.endIndex - jti.gfia.gfis.Length > 0;
            bool isPrevious = jti.gfia.endIndex < jti.gfia.maxCount;
            if (isNext)
            {
                //继续加载下一页
                UI_SelectFrame continueSpNext = AddContinueLoadSF("上一页 - (" + (jti.gfia.endIndex - jti.gfia.gfis.Length) + ")"
                    , jti.gfia.endIndex - jti.gfia.gfis.Length - loadServerGameFileCount, -1);
                // After a forward page change focus goes to the earlier-items row at the top;
                // after a backward change it goes to the later-items row at the bottom.
                if (continueLoadDir == 1)
                {
                    nm.SetCurrentNode(continueSpNext.node, false);
                }
            }
            for (int i = 0; i < jti.gfia.gfis.Length; i++)
            {
                // Items whose game data cannot be parsed get no row; each row's file name is the
                // game id.
                GameInfoData tgid = jti.gfia.gfis[i].GetData<GameInfoData>(jti.gfia.gfis[i].gidJson);

                if (tgid != null)
                {
                    tgid.SetFileName(tgid.id);

                    UI_GameFileSelectFrame gfsf = AddGameFileSF(tgid);
                    // When the reply carries RLA text for this position, that text replaces the
                    // sort text and the row is tinted. Otherwise the sort text shows the value the
                    // list is sorted by, and sort modes without a case here show nothing.
                    if (jti.gfia.RLA != null && i < jti.gfia.RLA.Length)
                    {
                        gfsf.SetSortText(jti.gfia.RLA[i]);
                        gfsf.SetColor(new Color(0.78f, 0.58f, 0.78f));
                    }
                    else
                    {
                        GameFileInfo gfi = jti.gfia.gfis[i];
                        if (gfi != null && gfi.sgi != null)
                        {
                            switch (defSort)
                            {
                                case sortType.Time:
                                    gfsf.SetSortText(gfi.updateTime);
                                    break;
                                case sortType.Download:
                                    gfsf.SetSortText(gfi.sgi.downloadTimes.ToString());
                                    break;
                                case sortType.Clearance:
                                    gfsf.SetSortText(gfi.sgi.clearanceTimes.ToString());
                                    break;
                                case sortType.Like:
                                    gfsf.SetSortText(gfi.sgi.GetLike().ToString());
                                    break;
                                case sortType.ClearanceRate:
                                    gfsf.SetSortText((int)(gfi.sgi.GetCR() * 100) + "%");
                                    break;
                                case sortType.FileName:
                                    gfsf.SetSortText(tgid.id);
                                    break;
                                case sortType.Difficulty:
                                    gfsf.SetSortText(GameFileFindInfo.GetEnumName(
                                        typeof(GameFileFindInfo.GameDifficulty), tgid.gd));
                                    break;
                                case sortType.Type:
                                    gfsf.SetSortText(
                                        GameFileFindInfo.GetEnumName(typeof(GameFileFindInfo.GameType), tgid.gt));
                                    break;
                            }
                        }
                    }

                    // The game's path is the item's own path when it has one, else the listed
                    // folder; the server full path is recorded before SetServerGSF may add a local
                    // path.
                    if (jti.gfia.gfis[i].path != null && jti.gfia.gfis[i].path != string.Empty)
                    {
                        tgid.SetFilePath(jti.gfia.gfis[i].path);
                    }
                    else
                    {
                        tgid.SetFilePath(serverPath);
                    }
                    tgid.SetServerFullPath(tgid.GetFileFullPath());
                    gfsf.gfi = jti.gfia.gfis[i];
                    tgid.gfi = gfsf.gfi;


                    // Age in days from updateTime, stored as an absolute value for Sort's Time
                    // mode; a time that cannot be parsed is logged and leaves totalDays unchanged.
                    try
                    {
                        System.TimeSpan ti = System.DateTime.Now - Convert.ToDateTime(jti.gfia.gfis[i].updateTime);
                        float days = (float)ti.TotalDays;
                        gfsf.totalDays = Mathf.Abs(days);
                    }
                    catch (Exception ex)
                    {
                        Debug.Log("转化时间发生错误！" + ex.Message);
                    }

                    gidList.Add(tgid);

                    SetServerGSF(gfsf, tgid);

                    // Focus target after paging: forward with no earlier items selects the first
                    // game, backward with no later items selects the last game, and without paging
                    // the row whose name matches the remembered selection is chosen.
                    if (isNext == false && i == 0 && continueLoadDir == 1)
                    {
                        gotoSF = gfsf;
                    }
                    else if (isPrevious == false && continueLoadDir == -1 && i == jti.gfia.gfis.Length - 1)
                    {
                        gotoSF = gfsf;
                    }
                    if (continueLoadDir == 0
                        && currentSelectGameFileName != null && tgid.GetFileName() == currentSelectGameFileName)
                    {
                        gotoSF = gfsf;
                    }
                }
            }
            if (isPrevious)
            {
                //继续加载上一页
                UI_SelectFrame continueSpNext = AddContinueLoadSF("下一页 - (" + (jti.gfia.maxCount - jti.gfia.endIndex) + ")"
                    , jti.gfia.endIndex, 1);
                if (continueLoadDir == -1)
                {
                    nm.SetCurrentNode(continueSpNext.node, false);
                }
            }
        }
        // Directory and paging rows count too, so the no-games message appears only when the reply
        // added no rows at all.
        int sfNewCount = sp.GetSelectFrameCount() - sfCount;
        if (sfNewCount <= 0)
        {
            ShowNullGameText();
        }
        else
        {
            HideNullGameText();
        }

        AutoSelectNode();

        // Without a target or a selection, the first row is selected if it is a game frame;
        // command rows are not clicked.
        if (gotoSF == null && sp.GetCurrentSelectFrame() == null)
        {
            gotoSF = sp.GetSelectFrame(0);
            if (gotoSF != null && gotoSF.GetType() != typeof(UI_GameFileSelectFrame))
            {
                gotoSF = null;
            }
        }

        if (gotoSF != null)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(sr.content);
            GoTo();
        }
        // The direction is reset and the pending flag cleared only after drawing, which makes the
        // gestures usable again.
        continueLoadDir = 0;
        sp.NodeSort();
        isLoadServerGameList = false;
        if (sd != null)
        {
            // Each item's egidJson is dropped before the reply is kept as sd.lastJTI, the cache
            // that Load_Server checks and the search tab restores.
            if (jti != null && jti.gfia != null && jti.gfia.gfis != null)
            {
                for (int i = 0; i < jti.gfia.gfis.Length; i++)
                {
                    jti.gfia.gfis[i].egidJson = null;
                }
            }
            sd.lastJTI = jti;
        }
    }
    /// <summary>
    /// Paging row carrying the target index and direction in a ServerLoadInfo, drawn in dark text.
    /// </summary>
    UI_SelectFrame AddContinueLoadSF(string content, int index, int dir)
    {
        ServerLoadInfo li = new ServerLoadInfo();
        li.index = index;
        li.continueLoadDir = dir;
        UI_SelectFrame csf = AddDirectorySF(content, li);

        csf.SetTextColor(new Color(0.1f, 0.1f, 0.1f));
        return csf;
    }
    /// <summary>
    /// Search criteria used for paging; GetSaveData restores them from sd.lastGffi when a cached
    /// search is shown.
    /// </summary>
    public GameFileFindInfo Gffi
    {
        get
        {
            return gffi;
        }
        set
        {
            gffi = value;
        }
    }

    GameFileFindInfo gffi; //查找对象
    /// <summary>
    /// Shows search results. The criteria and search mode are stored, the list is cleared and,
    /// outside fixed lookup, a row opening the search form is added. Only non-null criteria send a
    /// request, and they are kept in sd for the next visit.
    /// </summary>
    public void Load_Find(GameFileFindInfo gffi, int index = 0, int count = -1)
    {
        this.gffi = gffi;
        isFind = true;

        if (count < 0)
        {
            count = loadServerGameFileCount;
        }
        OnSelect(null);
        sortDD.gameObject.SetActive(false);
        ClearSF();
        if (isFixedLookup == false)
        {
            AddDirectorySF("[ 查找游戏 ]", "Find").SetTextColor(findTextColor);
        }
        AutoSelectNode(true);
        if (gffi != null)
        {
            SetLoadTextActive(true);

            JsonTI jti;
            // Criteria with gsi are sent as "[GS]", with index and count written into that gsi
            // object. Others are sent as "[FAGF]", with paging options only when index is 0 or
            // more and count is above 0.
            if (gffi.gsi != null)
            {
                jti = new JsonTI();
                jti.gsi = gffi.gsi;
                jti.gsi.index = index;
                jti.gsi.count = count;
                jti.type = "[GS]";
            }
            else
            {
                jti = new JsonTI();
                jti.type = "[FAGF]";
                jti.gffi = gffi;
                if (index >= 0 && count > 0)
                {
                    jti.ggfo = new JsonTI.GetGameFileOptions();
                    jti.ggfo.index = index;
                    jti.ggfo.count = count;
                }
            }
            ClientControl.Send(jti, Load_Find_Callback);
            if (sd != null)
            {
                sd.lastGffi = gffi;
            }
        }
    }
    public ClientControl.D_Callback_JTI De_OnFindEnd;
    /// <summary>
    /// Draws the result like any server reply, then passes the raw reply to an external listener.
    /// </summary>
    void Load_Find_Callback(JsonTI jti)
    {
        Load_Server_Callback(jti);

        if (De_OnFindEnd != null)
        {
            De_OnFindEnd(jti);
        }
    }
    /// <summary>
    /// Clears the cached reply so an empty result is not reused, and shows the no-games message,
    /// which also disables the pull gestures.
    /// </summary>
    void ShowNullGameText()
    {
        if (sd != null)
        {
            sd.lastJTI = null;
        }
        loadText.gameObject.SetActive(true);
        loadText.text = "没有找到游戏文件";
    }
    /// <summary>
    /// Puts back "Loading..." as the label text, the value DropdownCheck accepts.
    /// </summary>
    void HideNullGameText()
    {
        loadText.gameObject.SetActive(false);
        loadText.text = "Loading...";
    }

    /// <summary>
    /// loadText is hidden at once. When be is true a one-second timer later shows it according to
    /// loadTextActive, so replies faster than a second never show the label; be false pauses and
    /// rewinds that timer.
    /// </summary>
    void SetLoadTextActive(bool be)
    {
        loadInfoText.text = "Loading...";
        loadText.gameObject.SetActive(false);
        loadTextActive = be;

        if (be == false)
        {
            if (loadTextTimer != null)
            {
                loadTextTimer.Pause();
                loadTextTimer.ReRemainingTime();
            }
        }
        else
        {
            if (loadTextTimer == null)
            {
                loadTextTimer = Timer.Create(SetLoadTextActive_, 1);
            }
            else
            {
                loadTextTimer.UnPause();
                loadTextTimer.ReRemainingTime();
            }
        }
    }
    /// <summary>
    /// Forces a fresh server listing by dropping the cached reply and search; ignored in search
    /// mode and fixed lookup.
    /// </summary>
    void OnClickLoadText()
    {
        if (isFixedLookup || isFind)
        {
            return;
        }
        if (sd != null)
        {
            sd.lastJTI = null;
            sd.lastGffi = null;
        }
        ClientControl.Close();
        Load_Server();
    }
    /// <summary>
    /// Retries fetching the selected server game's details.
    /// </summary>
    void OnClickLoadInfoText()
    {
        ClientControl.Close();
        loadInfoText.gameObject.SetActive(false);
        OnSelectGameFile_Server(currentGameInfoData);
    }
    bool loadTextActive;
    Timer loadTextTimer;
    void SetLoadTextActive_()
    {
        loadText.gameObject.SetActive(loadTextActive);
    }

    #endregion

    #region 排序

    /// <summary>
    /// 根据作者名排序
    /// </summary>
    public void OnClickSort_AuthorName()
    {
        // Manual sorts reorder only the rows already loaded.
        Sort(sortType.AuthorName);
    }
    /// <summary>
    /// 根据游戏名排序
    /// </summary>
    public void OnClickSort_GameName()
    {
        Sort(sortType.GameName);
    }
    /// <summary>
    /// 根据文件名排序
    /// </summary>
    public void OnClickSort_FileName()
    {
        Sort(sortType.FileName);
    }
    public void OnClickSort_Difficulty()
    {
        Sort(sortType.Difficulty);
    }

    #endregion

    #region GameFile Control

    void OnSelectServer()
    {
        Debug.Log("选择服务器！");
        Load_Server();
    }
    #region Find

    /// <summary>
    /// Hides the list and its sort buttons and shows the search form. The form is created once
    /// under the left panel's parent and filled from the last search; later calls only show it
    /// again.
    /// </summary>
    void OnSelectFind()
    {
        sp.SelectToNull();

        fileNameButton.gameObject.SetActive(false);
        gameNameButton.gameObject.SetActive(false);
        sortDD.gameObject.SetActive(false);
        authorNameButton.gameObject.SetActive(false);
        leftRt.gameObject.SetActive(false);
        if (gffp == null)
        {
            gffp = UI_GameFileFindPanel.Create(OnConfirmFind, leftRt.parent);
            if (sd != null && sd.lastGffi != null)
            {
                gffp.Set(sd.lastGffi);
            }
            gffp.HideBG();

            gffp.De_OnClose += OnCloseFind;
        }
        else
        {
            gffp.Show();
        }
    }
    /// <summary>
    /// Restores the controls that OnSelectFind hid, once the form closes.
    /// </summary>
    void OnCloseFind()
    {
        fileNameButton.gameObject.SetActive(true);
        sortDD.gameObject.SetActive(true);
        gameNameButton.gameObject.SetActive(true);
        authorNameButton.gameObject.SetActive(true);
        leftRt.gameObject.SetActive(true);
    }
    void OnConfirmFind(GameFileFindInfo gffi)
    {
        Load_Find(gffi);
    }
    #endregion

    /// <summary>
    /// Setting path to null makes Load_Callback reopen Data.GameFilePath; the setter also clears
    /// sd.path.
    /// </summary>
    void OnSelectReturnToRoot()
    {
        ClientControl.Close();
        path = null;
        Load();
    }
    /// <summary>
    /// 选择上一级目录
    /// </summary>
    void OnSelectReturn()
    {
        // Drops the last path segment, trying backslashes first: "C:/G/a/b" becomes "C:/G/a". A
        // path with no separator stays as it is and nothing reloads.
        if (path.LastIndexOf("\\") >= 0)
        {
            path = path.Remove(path.LastIndexOf("\\"));
            Load();
        }
        else if (path.LastIndexOf("/") >= 0)
        {
            path = path.Remove(path.LastIndexOf("/"));
            Load();
        }
    }
    /// <summary>
    /// 服务器选择上一级目录
    /// </summary>
    void OnSelectReturn_Server()
    {
        // Same for the server folder, followed by a server reload; the cache check in Load_Server
        // decides whether a request is sent.
        ClientControl.Close();
        if (serverPath.LastIndexOf("\\") >= 0)
        {
            serverPath = serverPath.Remove(serverPath.LastIndexOf("\\"));
            Load_Server();
        }
        else if (serverPath.LastIndexOf("/") >= 0)
        {
            serverPath = serverPath.Remove(serverPath.LastIndexOf("/"));
            Load_Server();
        }
    }
    /// <summary>
    /// Reloads the current server folder.
    /// </summary>
    void OnSelectReturn_ServerFind()
    {
        ClientControl.Close();
        Load_Server();
    }
    /// <summary>
    /// 服务器选择目录
    /// </summary>
    void OnSelectDirectory_Server(string path)
    {
        // path is set too, so sd.path holds the server folder and Load(type) reopens it as a
        // server listing next time.
        this.path = path;
        serverPath = path;
        Load_Server();
    }
    /// <summary>
    /// Opens a local subfolder by its full path through the deferred Load.
    /// </summary>
    void OnSelectDirectory(DirectoryInfo di)
    {
        path = di.FullName;
        Debug.Log("=======" + path);

        Load();
    }
    #endregion
    /// <summary>
    /// Every call first clears the info panel and hides the action buttons, and a null frame stops
    /// there. The row's obj then picks the action; the fixed command strings are tested before the
    /// general string case, which treats any other string as a server folder path.
    /// </summary>
    void OnSelect(UI_SelectFrame sf)
    {
        nameText.text = string.Empty;
        authorText.text = string.Empty;
        describeText.text = string.Empty;
        iconImage.sprite = null;

        gameInfoPanel.gameObject.SetActive(false);

        confirmButton.gameObject.SetActive(false);
        downloadButton.gameObject.SetActive(false);
        SetDeleteButtonActive(false);
        downloadScheduleText.text = string.Empty;
        tagText.text = string.Empty;
        loadInfoText.gameObject.SetActive(false);
        if (sf == null)
        {
            return;
        }

        nm.SetCurrentNode(sf.GetComponent<UI_Node>(), false);
        if (sf.obj == null)
        {
            OnSelectReturn();
        }
        else if (sf.obj is ConnectionServerInfo)
        {
            ConnectionServerInfo csi = (ConnectionServerInfo)sf.obj;
            if (csi.be)
            {
                OnSelectServer();
            }
        }
        else if (sf.obj is string && (string)sf.obj == "Find")
        {
            OnSelectFind();
        }
        else if (sf.obj is string && (string)sf.obj == "ReturnToRoot")
        {
            OnSelectReturnToRoot();
        }
        else if (sf.obj is string && (string)sf.obj == "ServerReturn_Find")
        {
            OnSelectReturn_ServerFind();
        }
        else if (sf.obj is string && (string)sf.obj == "ServerReturn")
        {
            OnSelectReturn_Server();
        }
        else if (sf.obj is string)
        {
            OnSelectDirectory_Server((string)sf.obj);
        }
        else if (sf.obj is DirectoryInfo)
        {
            OnSelectDirectory((DirectoryInfo)sf.obj);
        }
        else if (sf.obj is ServerLoadInfo)
        {
            Load_Server_New(sf, (ServerLoadInfo)sf.obj);
        }
        else
        {
            // Game rows are matched by reference against gidList, which also sets the remembered
            // file name; server games go through OnSelectGameFile_Server and local ones straight
            // to OnSelectGameFile.
            GameInfoData gid = null;

            for (int i = 0; i < gidList.Count; i++)
            {
                if (gidList[i] == sf.obj)
                {
                    gid = gidList[i];
                    currentSelectGameFileName = gid.GetFileName();
                    break;
                }
            }

            currentGameInfoData = gid;
            if (gid.IsLocatedOnTheServer)
            {
                OnSelectGameFile_Server(gid);
            }
            else
            {
                OnSelectGameFile(gid);
            }
        }
    }
    /// <summary>
    /// 选择服务器游戏框
    /// </summary>
    void OnSelectGameFile_Server(GameInfoData gid)
    {
        // A downloaded server game is shown at once from its local copy, keeping its server path
        // and the download button for updates, and any pending fetch is cancelled. Otherwise the
        // details are fetched after 0.5 seconds; selecting again within that time restarts the
        // wait, so only the last choice is fetched.
        if (gid == null)
        {
            return;
        }
        GameInfoData pcfgid = null;
        if (gid.LocalPath != null)
        {
            pcfgid = GameEditor.GameFileToData<GameInfoData>(gid.LocalPath);
        }

        if (gid.LocalPath != null && pcfgid != null)
        {
            ExtendedGameInfoData egid = GameEditor.GameFileToData<ExtendedGameInfoData>(gid.LocalPath);
            GameAttributeData gad = GameEditor.GameFileToData<GameAttributeData>(gid.LocalPath);
            pcfgid.SetServerFullPath(gid.GetFileFullPath());
            pcfgid.SetFilePath(gid.LocalPath);
            pcfgid.IsLocatedOnTheServer = true;
            pcfgid.LocalPath = gid.LocalPath;
            OnSelectGameFile(pcfgid, egid, gad);
            downloadButton.gameObject.SetActive(true);
            downloadButton.interactable = true;

            if (timer)
            {
                timer.Delete();
                timer = null;
            }
        }
        else
        {
            if (timer)
            {
                timer.SetRemainingTime(0.5f);
            }
            else
            {
                timer = Timer.Create(OnSelectGameFile_Server_, 0.5f);
            }
        }
    }
    void OnSelectGameFile_Server_()
    {
        // Stops when the selection is no longer a game. While the request runs, key navigation and
        // all game rows are locked, so the reply is drawn for the same game.
        if (sp.GetCurrentSelectFrame() == null ||
            sp.GetCurrentSelectFrame().obj is GameInfoData == false || currentGameInfoData == null)
        {
            return;
        }

        if (timer)
        {
            timer = null;
        }

        nm.CloseKeyControl = true;
        for (int i = 0; i < sp.List.Count; i++)
        {
            if (sp.List[i].obj is GameInfoData)
            {
                sp.List[i].SetInteractable(false);
            }
        }

        loadInfoText.gameObject.SetActive(true);
        ClientControl.Send("[GGF]", currentGameInfoData.GetFileFullPath(),
            OnSelectGameFile_Server_Callback);
    }
    bool openConfirmButton;
    /// <summary>
    /// When set, the confirm button stays visible after a server game's details arrive; otherwise
    /// it is hidden until OnGetServerGameInfo, which can show it again based on file size.
    /// </summary>
    public void OpenConfirmButton()
    {
        openConfirmButton = true;
    }
    /// <summary>
    /// 选择服务器游戏回调
    /// </summary>
    void OnSelectGameFile_Server_Callback(JsonTI jti)
    {
        // A reply without file info is shown with empty attributes, id "X" and a message asking
        // the user to pull the list down to refresh; either way rows and navigation are unlocked
        // again.
        if (jti == null)
        {
            Debug.LogError("JTI is Null");
            return;
        }

        GameAttributeData gad;
        ExtendedGameInfoData egid;
        if (jti.gfi != null)
        {
            gad = jti.gfi.GetData<GameAttributeData>(jti.gfi.gadJson);
            egid = jti.gfi.GetData<ExtendedGameInfoData>(jti.gfi.egidJson);
        }
        else
        {
            gad = new GameAttributeData();
            egid = new ExtendedGameInfoData();
            egid.id = "X";
            egid.describe = "无法从服务器上获取关卡文件，请尝试下拉游戏列表进行刷新";

        }
        OnSelectGameFile(currentGameInfoData, egid, gad);
        downloadButton.gameObject.SetActive(true);
        downloadButton.interactable = true;

        if (openConfirmButton)
        {
            confirmButton.gameObject.SetActive(true);
        }
        else
        {
            confirmButton.gameObject.SetActive(false);
        }

        loadInfoText.gameObject.SetActive(false);
        nm.CloseKeyControl = false;
        for (int i = 0; i < sp.List.Count; i++)
        {
            if (sp.List[i].obj is GameInfoData)
            {
                sp.List[i].SetInteractable(true);
            }
        }
    }
    /// <summary>
    /// Wait timer for fetching a server game's details; cleared when the fetch starts or a local
    /// copy is shown.
    /// </summary>
    Timer timer;
    /// <summary>
    /// 获得服务器游戏信息
    /// </summary>
    void GetServerGameInfo()
    {
        // Clears the statistic labels and button colours, then requests the statistics of the game
        // in currentGameInfo with "[SGI]", adding the user id when logged in; the answer goes to
        // OnGetServerGameInfo.
        if (currentGameInfo != null)
        {
            JsonTI jti = new JsonTI();
            jti.gfi = null;
            jti.type = "[SGI]";
            jti.content = currentGameInfo.gid.id;
            if (User.GetUserInfo() != null)
            {
                jti.userID = User.GetUserInfo().id;
            }


            DTText.text = string.Empty;
            downloadScheduleText.text = string.Empty;
            tagText.text = string.Empty;
            CCRText.text = string.Empty;
            WRText.text = string.Empty;
            likeCountText.text = string.Empty;
            likeUserCountText.text = string.Empty;


            ClientControl.Send(jti, OnGetServerGameInfo);

            SetLikeOrDisLikeTextColor(likeButton, false);
            SetLikeOrDisLikeTextColor(disLikeButton, false);
            SetLikeUserTextColor(false);
        }
    }
    /// <summary>
    /// 获得服务器游戏信息回调
    /// </summary>
    void OnGetServerGameInfo(JsonTI jti)
    {
        // The statistics are kept in currentServerGameInfo, which the like, follow, favourite and
        // tag actions read.
        currentServerGameInfo = jti.sgi;
        if (jti.sgi != null)
        {
            DTText.text = jti.sgi.downloadTimes.ToString();
            // The clearance rate stays unknown below 5 downloads. Otherwise it is truncated to a
            // whole percent and shown as 1% when that gives 0 but at least one clearance exists,
            // so 0.004 shows 1% and 0.256 shows 25%.
            if (jti.sgi.downloadTimes < 5)
            {
                CCRText.text = "未知";
            }
            else if (jti.sgi.downloadTimes == 0)
            {
                CCRText.text = "0%";
            }
            else
            {
                float value = jti.sgi.GetCR();
                int l = (int)(jti.sgi.GetCR() * 100);
                if (l <= 0 && jti.sgi.clearanceTimes > 0)
                {
                    CCRText.text = "1%";
                }
                else
                {
                    CCRText.text = l + "%";
                }
            }
            if (jti.sgi.wri == null)
            {
                WRText.text = "暂无数据";
            }
            else
            {
                WRText.text = jti.sgi.wri.worldRecordName + "\n" + jti.sgi.wri.worldRecordTime;
            }
            likeCountText.text = jti.sgi.GetLike().ToString();
            likeUserCountText.text = jti.sgi.fansCount.ToString();


            //标签设置
            if (jti.sgi.isLike)
            {
                SetLikeOrDisLikeTextColor(likeButton, true);
            }
            if (jti.sgi.isDisLike)
            {
                SetLikeOrDisLikeTextColor(disLikeButton, true);
            }

            if (jti.sgi.isLikeUser)
            {
                SetLikeUserTextColor(true);
            }

            // Size in MB is bytes divided by 1048576, so 3145728 bytes shows "3.00 MB". Above 2 MB
            // the confirm button is hidden for a server game without a local copy and shown
            // otherwise; smaller games always get it.
            if (jti.sgi.fileSize > 0)
            {
                float mb = jti.sgi.fileSize / 1048576f;

                if (mb > 2)
                {
                    if (currentGameInfoData == null ||
                        (currentGameInfoData.IsLocatedOnTheServer && currentGameInfoData.LocalPath == null))
                    {
                        //在线游戏
                        confirmButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        confirmButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    confirmButton.gameObject.SetActive(true);
                }
                downloadScheduleText.text = mb.ToString("f2") + " MB";
            }

            // Comma-separated tags are shown one per line; untagged games show defTag.
            if (jti.sgi.tag != null)
            {
                tagText.text = "<color=white>[ 标签 ]</color>\n" + jti.sgi.tag.Replace(",", "\n");
            }
            else
            {
                tagText.text = defTag;
            }
        }
    }
    /// <summary>
    /// Empty unless Start found that the user may set tags.
    /// </summary>
    string defTag = string.Empty;
    /// <summary>
    /// Sends the tag setting for the shown game; needs both the selected game and its server
    /// statistics.
    /// </summary>
    void OnClickTagButton()
    {
        if (currentGameInfoData != null && currentServerGameInfo != null)
        {
            ServerData.SetLevelTag(currentGameInfoData.id, currentServerGameInfo.tag);
        }
    }

    /// <summary>
    /// Enables or disables only game frames, leaving folder and paging rows usable.
    /// </summary>
    void SetGSFInteractable(bool be)
    {
        for (int i = 0; i < sp.List.Count; i++)
        {
            if (sp.List[i] is UI_GameFileSelectFrame)
            {
                sp.List[i].SetInteractable(be);
            }
        }
    }
    /// <summary>
    /// Downloads into AG_&lt;id&gt; under Data.ServerDownloadPath, the folder SetServerGSF checks;
    /// the download panel closes itself, and OnDownEnd refreshes the row and the details.
    /// </summary>
    void OnClickDownloadButton()
    {
        if (downloadButton.interactable == false)
        {
            return;
        }
        string pcfp = Data.ServerDownloadPath + "/AG_" + currentGameInfoData.id;
        UI_ServerDownPanel uisdp = UI_ServerDownPanel.Create(currentGameInfoData.GetFileFullPath(), 
            currentGameInfoData.id, pcfp, OnDownEnd);
        uisdp.autoClose = true;
    }
    /// <summary>
    /// 读取内容进行
    /// </summary>
    void ReadContentSchedule(SocketReceive.SocketReceiveInfo rc)
    {
        // Shows the current transfer's progress after the overall percentage; values outside 0 up
        // to just below 1 are ignored. With downloadSchedule "40" and progress 0.5 the label reads
        // "40.50%".
        if (rc.GetSchedule() < 0 || rc.GetSchedule() >= 1)
        {
            return;
        }
        if (downloadSchedule == null)
        {
            downloadSchedule = string.Empty;
        }
        downloadScheduleText.text = downloadSchedule + "." +
                 (int)(rc.GetSchedule() * 100) + "%";
    }


    /// <summary>
    /// 下载游戏文件
    /// </summary>
    void Download(JsonTI jti)
    {
        // Receives a download one entry per reply: each reply's file or folder is written under
        // Data.ServerDownloadPath_DCF, and the next entry is requested with "[GFT_DATA]", which
        // calls this method again. Content "X" or "N" ends in failure; a reply without an entry
        // ends in success.
        if (jti.content == "X" || jti.content == "N")
        {
            downloadScheduleText.text = "<color=red>失败！</color>";
            downloadButton.interactable = true;

            SetGSFInteractable(true);
        }
        else if (jti.fti != null)
        {
            StreamWriter sw = null;
            FileStream fs = null;
            try
            {
                string file = Data.ServerDownloadPath_DCF + "/" + jti.fti.FullPath;
                // An entry whose resolved path leaves the download folder is refused by throwing,
                // and the catch turns that into the failed state.
                if (IsInsideFolder(Data.ServerDownloadPath_DCF, file) == false)
                {
                    throw new IOException("文件路径超出下载目录：" + jti.fti.FullPath);
                }
                downloadSchedule = ((int)(jti.fti.schedule * 100)).ToString();
                downloadScheduleText.text = downloadSchedule + "%";

                if (jti.fti.isDirectory)
                {
                    DirectoryInfo di = new DirectoryInfo(file);
                    if (di.Exists == false)
                    {
                        di.Create();
                    }
                }
                else
                {
                    if (jti.fti.data != null)
                    {
                        Debug.Log(file);
                        fs = new FileStream(file, FileMode.Create);
                        fs.Write(jti.fti.data, 0, jti.fti.data.Length);
                        fs.Close();
                        fs.Dispose();
                    }
                    else
                    {
                        if (jti.fti.value != null)
                        {
                            sw = new StreamWriter(file);
                            sw.Write(jti.fti.value);
                            sw.Close();
                            sw.Dispose();
                        }
                    }
                }

                // The next entry is requested only after this one was written; its progress
                // updates arrive through ReadContentSchedule.
                ClientControl.SendInfo si = ClientControl.Send("[GFT_DATA]", null, Download);
                si.sc.callback_SRI = ReadContentSchedule;
            }
            catch (Exception ex)
            {
                // Any error shows the exception, marks the download as failed, unlocks the game
                // rows and closes a stream left open.
                UI_InfoBox.Create("错误！", "下载游戏文件遇到问题：\n" + ex);
                downloadScheduleText.text = "<color=red>失败！</color>";
                downloadButton.interactable = true;
                SetGSFInteractable(true);
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }
        }
        else
        {
            // On completion the received folder replaces any existing copy in the download folder,
            // the confirm button gets focus, and the row and details are refreshed. For a
            // logged-in user the download is reported with "<SGI_D>" by reusing the same reply
            // object.
            downloadScheduleText.text = "完成！";

            DirectoryInfo dicfp = new DirectoryInfo(Data.ServerDownloadPath_DCF + "/AG_" + currentGameInfoData.id);
            if (dicfp.Exists)
            {
                //删除自己存档
                DirectoryInfo dpcfp = new DirectoryInfo(Data.ServerDownloadPath + "/AG_" + currentGameInfoData.id);
                if (dpcfp.Exists)
                {
                    dpcfp.Delete(true);
                }
                Directory.Move(dicfp.FullName, dpcfp.FullName);
            }
            confirmButton.gameObject.SetActive(true);
            nm.SetCurrentNode(confirmButton.GetComponent<UI_Node>(), false);
            downloadButton.interactable = true;
            SetGSFInteractable(true);

            SetServerGSF((UI_GameFileSelectFrame)sp.GetCurrentSelectFrame(), currentGameInfoData);
            OnSelectGameFile_Server(currentGameInfoData);

            //发送到服务器记录
            if (User.GetUserInfo() != null && currentGameInfo != null)
            {
                jti.type = "<SGI_D>";
                jti.content = currentGameInfo.gid.id;
                jti.userInfo = User.GetUserInfo();
                ClientControl.Send(jti, OnSendDownInfoEnd);
            }
        }
    }

    /// <summary>
    /// Refreshes the statistics so the reported download shows up.
    /// </summary>
    void OnSendDownInfoEnd(JsonTI jti)
    {
        GetServerGameInfo();
    }
    /// <summary>
    /// Resolves both paths to full paths and checks that file begins with the base folder plus a
    /// separator, compared ordinally and so case-sensitively. The separator blocks plain prefix
    /// matches: base "C:\Down" does not contain "C:\Download\x". An empty base means the current
    /// directory, and the base folder itself does not count as inside.
    /// </summary>
    public static bool IsInsideFolder(string baseFolder, string file)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
            .TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        return Path.GetFullPath(file).StartsWith(root, StringComparison.Ordinal);
    }
    /// <summary>
    /// Runs when the download panel finishes: focus moves to confirm, and the row colour, the shown
    /// data and the statistics are refreshed.
    /// </summary>
    void OnDownEnd(UI_ServerDownPanel sdp)
    {
        nm.SetCurrentNode(confirmButton.GetComponent<UI_Node>(), false);
        SetServerGSF((UI_GameFileSelectFrame)sp.GetCurrentSelectFrame(), currentGameInfoData);
        OnSelectGameFile_Server(currentGameInfoData);
        GetServerGameInfo();
    }
    delegate void D_OnDownEnd();
    D_OnDownEnd De_OnDownEnd;
    string downloadFilePath;
    /// <summary>
    /// Whole-number percentage of the last received entry, which ReadContentSchedule puts in front
    /// of the current transfer's progress.
    /// </summary>
    string downloadSchedule;
    /// <summary>
    /// 点击删除按钮
    /// </summary>
    void OnClickDeleteButton()
    {
        // Deletion happens only after the user confirms.
        UI_Confirmed.Create("删除游戏文件？", "确定要删除游戏文件？", DeleteGameFile);
    }

    /// <summary>
    /// Deletes, with all its contents, the local copy of a downloaded server game or the folder of
    /// a local game. A server game stays listed and is selected again to show its new state, while
    /// a local listing is reloaded. Nothing happens when the folder does not exist.
    /// </summary>
    void DeleteGameFile()
    {
        if (currentGameInfoData == null)
        {
            return;
        }
        DirectoryInfo di = null;
        if (currentGameInfoData.LocalPath != null)
        {
            di = new DirectoryInfo(currentGameInfoData.LocalPath);
        }
        else
        {
            di = new DirectoryInfo(currentGameInfoData.GetFileFullPath());
        }

        if (di.Exists)
        {
            //目录存在
            di.Delete(true);
            if (currentGameInfoData.IsLocatedOnTheServer)
            {
                SetServerGSF((UI_GameFileSelectFrame)sp.GetCurrentSelectFrame(), currentGameInfoData);
                OnSelect(sp.GetCurrentSelectFrame());
            }
            else
            {
                Load();
            }
        }
    }

    static SpriteDataArray spda
    {
        get
        {
            return SpriteManager.Spda;
        }
    }

    /// <summary>
    /// 选择游戏文件框
    /// </summary>
    void OnSelectGameFile(GameInfoData gid, ExtendedGameInfoData egid = null, GameAttributeData gad = null)
    {
        // Shows a game's details. A minimum version mVer of 0 means no limit, while mVer 5 with
        // game version 4 is refused. Missing extended info or attributes are read from path and
        // the remembered file name, and if either is still missing the game is reported
        // incomplete.
        if (gid != null)
        {
            //如果游戏版本支持要高于游戏版本
            if (gid.mVer != 0 && Data.GetGameVer() < gid.mVer)
            {
                UI_InfoBox.Create("无法载入游戏！", "该游戏只支持[" + gid.mVer + "]以上的版本");
                return;
            }

            if (sd != null)
            {
                sd.name = currentSelectGameFileName;
            }
            if (egid == null)
            {
                egid = GameEditor.GameFileToData<ExtendedGameInfoData>(path, currentSelectGameFileName);
            }
            if (gad == null)
            {
                gad = GameEditor.GameFileToData<GameAttributeData>(path, currentSelectGameFileName);
            }
            if (egid == null || gad == null)
            {
                UI_InfoBox.Create("无法载入游戏！", "游戏文件不完整！");
                return;
            }
            nameText.text = gid.name;
            authorText.text = "[<color=#FF0033>" + gid.author + "</color>]";
            describeText.text = egid.describe;
            // Descriptions taller than 20 units are aligned top-left; shorter ones are centred.
            if (describeText.text != null && describeText.preferredHeight > 20)
            {
                describeText.alignment = TextAnchor.UpperLeft;
            }
            else
            {
                describeText.alignment = TextAnchor.UpperCenter;
            }


            // currentGameInfo is one shared object, so every selection overwrites what
            // E_OnClickSelectButton will receive; gd gets the same data.
            currentGameInfo.gid = gid;
            currentGameInfo.egid = egid;
            currentGameInfo.gad = gad;


            gd.gid = gid;
            gd.egid = egid;

            iconImage.sprite = egid.GetIconSprite();

            gameInfoPanel.gameObject.SetActive(true);
            confirmButton.gameObject.SetActive(true);


            // Delete is offered for local games outside the Belvanex path and for server games
            // with a local copy.
            if (
                (gid.IsBelvanexPath == false
                && gid.IsLocatedOnTheServer == false)
                || (gid.LocalPath != null && gid.IsLocatedOnTheServer)
                )
            {
                SetDeleteButtonActive(true);
            }

            GetServerGameInfo();

            // On PC the folder button appears only when the game exists on disk, either locally or
            // as a download.
            if (Data.GamePlatform == GamePlatform.PC)
            {
                //是否在服务器同级而是在电脑本地，则显示文件夹按钮
                if (gid.IsLocatedOnTheServer == false || gid.LocalPath != null)
                {
                    openFolderButton.gameObject.SetActive(true);
                }
                else
                {
                    openFolderButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            SetDeleteButtonActive(false);
        }
    }
    /// <summary>
    /// The delete button and the download progress text share one spot: showing one hides the
    /// other.
    /// </summary>
    void SetDeleteButtonActive(bool be)
    {
        deleteButton.gameObject.SetActive(be);
        downloadScheduleText.gameObject.SetActive(!be);
    }
    /// <summary>
    /// The icon comes from the displayed sprite; the handlers then receive currentGameInfo and the
    /// panel closes.
    /// </summary>
    public void OnClickSelectButton()
    {
        currentGameInfo.icon = iconImage.sprite;

        if (E_OnClickSelectButton != null)
        {
            E_OnClickSelectButton(currentGameInfo);
        }
        Close();
    }

    public void OnClickOpenFolderButton()
    {
        if (currentGameInfo != null)
        {
            Tool.OpenFolder(currentGameInfo.gid.GetFileFullPath());
        }
    }

    /// <summary>
    /// Needs a logged-in user; the server toggles the like, and its answer goes to OnLikeEnd.
    /// </summary>
    void OnClickLikeButton()
    {
        if (currentGameInfo == null)
        {
            return;
        }
        if (User.GetUserInfo() == null)
        {
            UI_InfoBox.Create("无法完成操作！", "请先登录！");
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "<Like>";
        jti.label = currentGameInfo.gid.id;
        jti.content = User.GetUserInfo().id;
        ClientControl.Send(jti, OnLikeEnd);
    }
    /// <summary>
    /// "Y" means the like was added: the count rises by one and the button turns green. "C" means
    /// it was removed: the count drops and the colour resets. A count label that does not parse as
    /// a number is left unchanged.
    /// </summary>
    void OnLikeEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "点赞失败！\n" + jti.error);
        }
        else
        {
            string temp = string.Empty;
            try
            {
                int i = int.Parse(likeCountText.text);
                if (jti.content == "Y")
                {
                    temp = (i + 1).ToString();
                }
                else if (jti.content == "C")
                {
                    temp = (i - 1).ToString();
                }
                likeCountText.text = temp;
            }
            catch
            {

            }
            if (jti.content == "Y")
            {
                SetLikeOrDisLikeTextColor(likeButton, true);
            }
            else if (jti.content == "C")
            {
                SetLikeOrDisLikeTextColor(likeButton, false);
            }
        }
    }
    void OnClickDisLikeButton()
    {
        if (currentGameInfo == null)
        {
            return;
        }
        if (User.GetUserInfo() == null)
        {
            UI_InfoBox.Create("无法完成操作！", "请先登录！");
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "<DisLike>";
        jti.label = currentGameInfo.gid.id;
        jti.content = User.GetUserInfo().id;
        ClientControl.Send(jti, OnDisLikeEnd);
    }
    /// <summary>
    /// A dislike moves the same like count the other way: "Y" lowers it by one and turns the
    /// dislike button red, while "C" raises it and resets the colour.
    /// </summary>
    void OnDisLikeEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "踩失败！\n" + jti.error);
        }
        else
        {
            string temp = string.Empty;
            try
            {
                int i = int.Parse(likeCountText.text);
                if (jti.content == "Y")
                {
                    temp = (i - 1).ToString();
                }
                else if (jti.content == "C")
                {
                    temp = (i + 1).ToString();
                }
                likeCountText.text = temp;
            }
            catch
            {

            }
            if (jti.content == "Y")
            {
                SetLikeOrDisLikeTextColor(disLikeButton, true);
            }
            else if (jti.content == "C")
            {
                SetLikeOrDisLikeTextColor(disLikeButton, false);
            }
        }
    }
    /// <summary>
    /// Green while the author is followed, white otherwise.
    /// </summary>
    void SetLikeUserTextColor(bool be)
    {
        if (be)
        {
            likeUserButton.GetComponentInChildren<Text>().color = Color.green;
        }
        else
        {
            likeUserButton.GetComponentInChildren<Text>().color = Color.white;
        }
    }
    /// <summary>
    /// Only the like and dislike buttons get a highlight colour; any button is reset to white when
    /// be is false.
    /// </summary>
    void SetLikeOrDisLikeTextColor(Button button, bool be)
    {
        if (button == null || button.GetComponentInChildren<Text>() == null)
        {
            return;
        }
        if (be)
        {
            if (button == likeButton)
            {
                button.GetComponentInChildren<Text>().color = Color.green;
            }
            else if (button == disLikeButton)
            {
                button.GetComponentInChildren<Text>().color = Color.red;
            }
        }
        else
        {
            button.GetComponentInChildren<Text>().color = Color.white;
        }
    }
    /// <summary>
    /// Ranking list opened from this panel; Close closes it too.
    /// </summary>
    UI_RankingList rl;
    public void OnClickRankingButton()
    {
        // Needs a selected game; RankingCallback shows the list when the reply contains one.
        if (currentGameInfo != null && currentGameInfo.gid != null)
        {
            RankingList.GetRankingList(currentGameInfo, RankingCallback, 17);
        }
    }
    void RankingCallback(JsonTI jti)
    {
        if (jti.rl != null)
        {
            rl = UI_RankingList.Create(null, jti.rl, false);
        }
    }

    public void OnClickAdministratorOptions()
    {
        OpenAdministratorOptions();
    }
    /// <summary>
    /// Menu labels; OnSelectAdministratorOptions matches the chosen box's text against them.
    /// </summary>
    const string AO_LIKEAUTHOR = "关注作者";
    const string AO_DISLIKEAUTHOR = "取消关注作者";
    const string AO_SHARELEVEL = "分享关卡";
    const string AO_ADDTYPE = "添加分类";
    const string AO_TYPE = "分类";
    const string AO_DELETE = "删除";
    const string AO_FAV = "收藏";
    const string AO_CFAV = "取消收藏";
    const string AO_CANCEL = "取消";
    static bool administratorOptionsTips;
    /// <summary>
    /// Builds the management menu. Sharing appears for logged-in users with a selected game, and
    /// favourite or unfavourite depending on whether the statistics list favourites. Users who may
    /// set levels also get classify and delete, plus adding classifications in the editor only.
    /// </summary>
    void OpenAdministratorOptions()
    {
        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("游戏文件管理");
        if (currentGameInfoData != null && User.GetUserInfo() != null)
        {
            sbp.Add(AO_SHARELEVEL);
        }
        if (currentServerGameInfo != null && currentServerGameInfo.favorites != null)
        {
            sbp.Add(AO_CFAV);
        }
        else
        {
            sbp.Add(AO_FAV);
        }
        if (User.GetUserInfo() != null && User.GetUserInfo().CanSetLevel())
        {
            if (Application.isEditor)
            {
                sbp.Add(AO_ADDTYPE);
            }
            sbp.Add(AO_TYPE);
            sbp.Add(AO_DELETE);
        }
        
        sbp.Add(AO_CANCEL);
        sbp.E_OnSelect += OnSelectAdministratorOptions;
    }
    /// <summary>
    /// Dispatches on the chosen label and does nothing for logged-out users; the cancel label
    /// matches no branch.
    /// </summary>
    void OnSelectAdministratorOptions(UI_SelectBox sb)
    {
        if (User.GetUserInfo() == null)
        {
            return;
        }
        if (sb.GetText() == AO_LIKEAUTHOR)
        {
            OnLikeUser();
        }
        else if (sb.GetText() == AO_DISLIKEAUTHOR)
        {
            OnDisLikeUser();
        }
        else if (sb.GetText() == AO_SHARELEVEL)
        {
            UI_Confirmed.Create("是否分享关卡 [" + currentGameInfoData.name + "] ", "将会把关卡推送至所有关注过你的人", OnShareLevel);
        }
        else if (sb.GetText() == AO_FAV)
        {
            JsonTI jti = new JsonTI();
            jti.type = "[UGFL]";
            jti.content = User.GetUserInfo().id;
            ClientControl.Send(jti, OnLoadFavoritesEnd);
        }
        else if (sb.GetText() == AO_CFAV)
        {
            if (currentGameInfo != null)
            {
                JsonTI jti = new JsonTI();
                jti.type = "<DUGI>";
                jti.userID = User.GetUserInfo().id;
                jti.content = currentGameInfo.gid.id;
                ClientControl.Send(jti, OnDeleteFavoritesGameInfoEnd);
            }
        }
        else if (sb.GetText() == AO_ADDTYPE)
        {
            UI_TextInputBox.Create(OnAddTypeDir, "请输入需要添加的分类名字", string.Empty, InputField.ContentType.Standard);
        }
        else if (sb.GetText() == AO_TYPE)
        {
            JsonTI jti = new JsonTI();
            jti.type = "[GAD]";
            ClientControl.Send(jti, GetAllTypeDir);
        }
        else if (sb.GetText() == AO_DELETE)
        {
            Debug.Log(AO_DELETE);
            UI_TextInputBox.Create(OnConfirmDelete, "请输入删除理由", string.Empty, InputField.ContentType.Standard);
        }
    }
    /// <summary>
    /// Toggles following the author once statistics are loaded; following your own game is refused
    /// and reported to the achievement system under "Shameless".
    /// </summary>
    void OnClickLikeUserButton()
    {
        if (currentServerGameInfo != null)
        {
            if (currentGameInfo != null && currentGameInfo.gid.user == User.GetUserID())
            {
                UI_InfoBox.Create("臭不要脸", "你居然想关注自己");
                AchievementSystem.GetInstance().SetValue("Shameless", 1);
                return;
            }
            if (currentServerGameInfo.isLikeUser)
            {
                OnDisLikeUser();
            }
            else
            {
                OnLikeUser();
            }
        }
    }
    void OnLikeUser()
    {
        JsonTI jti = new JsonTI();
        jti.type = "<LU>";
        jti.userInfo = User.GetUserInfo();
        jti.content = currentGameInfoData.user;
        ClientControl.Send(jti, OnLikeUserEnd);
    }

    /// <summary>
    /// On success the local fan count and follow flag are updated without asking the server again.
    /// </summary>
    void OnLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
        }
        else
        {
            currentServerGameInfo.fansCount++;
            currentServerGameInfo.isLikeUser = true;
            SetLikeUserTextColor(true);
            likeUserCountText.text = currentServerGameInfo.fansCount.ToString();
        }
    }
    void OnDisLikeUser()
    {
        JsonTI jti = new JsonTI();
        jti.type = "<DLU>";
        jti.userID = User.GetUserID();
        jti.content = currentGameInfoData.user;
        ClientControl.Send(jti, OnDisLikeUserEnd);
    }
    /// <summary>
    /// Mirror of OnLikeUserEnd: clears the follow flag and lowers the shown fan count by one.
    /// </summary>
    void OnDisLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
        }
        else
        {
            currentServerGameInfo.isLikeUser = false;
            currentServerGameInfo.fansCount--;
            SetLikeUserTextColor(false);
            likeUserCountText.text = currentServerGameInfo.fansCount.ToString();
        }
    }
    /// <summary>
    /// Sends the selected game's data with the user's info under "&lt;ID_SL&gt;".
    /// </summary>
    void OnShareLevel()
    {
        JsonTI jti = new JsonTI();
        jti.type = "<ID_SL>";
        jti.userInfo = User.GetUserInfo();
        jti.infoData = new UI_InfoListPanel.InfoData();
        jti.infoData.gid = currentGameInfoData;
        ClientControl.Send(jti, OnShareLevelEnd);
    }
    void OnShareLevelEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
        }
        else
        {
            UI_InfoBox.Create("成功", "分享关卡成功");
        }
    }
    /// <summary>
    /// "PR" entries are skipped. With exactly one other favourites list the game is added to it
    /// directly; otherwise a list is offered to choose from.
    /// </summary>
    void OnLoadFavoritesEnd(JsonTI jti)
    {
        if (jti.contents != null)
        {
            int length = 0;
            string lastName = null;
            if (jti.contents != null)
            {
                for (int i = 0; i < jti.contents.Length; i++)
                {
                    if (jti.contents[i] != "PR")
                    {
                        length++;
                        lastName = jti.contents[i];
                    }
                }
            }
            if (length <= 1 && lastName != null)
            {
                AddFavoritesGameInfo(lastName);
            }
            else
            {
                UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("收藏夹");
                if (jti.contents != null)
                {
                    for (int i = 0; i < jti.contents.Length; i++)
                    {
                        if (jti.contents[i] != "PR")
                        {
                            sbp.Add(jti.contents[i]);
                        }
                    }
                }
                sbp.AddCanacel();
                sbp.E_OnSelect += OnClickAddFavoritesGameInfoButton;
            }
        }
    }
    void OnClickAddFavoritesGameInfoButton(UI_SelectBox sb)
    {
        AddFavoritesGameInfo(sb.GetText());
    }
    /// <summary>
    /// Adds the shown game to the named favourites list under "&lt;AUGI&gt;".
    /// </summary>
    void AddFavoritesGameInfo(string favName)
    {
        if (currentGameInfo == null)
        {
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "<AUGI>";
        jti.label = favName;
        jti.userID = User.GetUserInfo().id;
        jti.content = currentGameInfo.gid.id;
        ClientControl.Send(jti, OnAddFavoritesGameInfoEnd);
    }
    void OnAddFavoritesGameInfoEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", "收藏游戏失败！");
        }
        else
        {
            UI_InfoBox.Create("成功", "收藏游戏成功！");
            if (currentServerGameInfo != null)
            {
                // An empty array only marks the game as favoured, so the next menu offers to
                // remove it; removing it sets the field back to null.
                currentServerGameInfo.favorites = new string[] { };
            }
        }
    }
    void OnDeleteFavoritesGameInfoEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", "取消收藏游戏失败！");
        }
        else
        {
            UI_InfoBox.Create("成功", "取消收藏游戏成功！");
            if (currentServerGameInfo != null)
            {
                currentServerGameInfo.favorites = null;
            }
        }
    }
    /// <summary>
    /// Requests a new classification folder with the entered name.
    /// </summary>
    void OnAddTypeDir(string content)
    {
        JsonTI jti = new JsonTI();
        jti.type = "<AD>";
        jti.content = content;
        jti.userInfo = User.GetUserInfo();
        ClientControl.Send(jti, OnAddTypeDirEnd);
    }
    void OnAddTypeDirEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "添加游戏分类失败");
        }
        else
        {
            UI_InfoBox.Create("成功！", "已完成分类添加");
        }
    }
    /// <summary>
    /// Each folder is shown by its file name without extension and carries its full path as value,
    /// which OnConfirmSetTypeDir sends.
    /// </summary>
    void GetAllTypeDir(JsonTI jti)
    {
        if (jti.contents == null)
        {
            UI_InfoBox.Create("失败！", "获取文件夹信息失败！");
            return;
        }
        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("选择分类");
        for (int i = 0; i < jti.contents.Length; i++)
        {
            UI_SelectBox sb = sbp.Add(Path.GetFileNameWithoutExtension(jti.contents[i]));
            sb.SetTextValue(jti.contents[i]);
        }
        sbp.Add(AO_CANCEL);
        sbp.E_OnSelect += OnConfirmSetTypeDir;
    }
    /// <summary>
    /// Returns for logged-out users, boxes without a value and games without an id; otherwise asks
    /// the server with "&lt;MD&gt;" to move the game's server path into the chosen folder.
    /// </summary>
    void OnConfirmSetTypeDir(UI_SelectBox sb)
    {
        if (User.GetUserInfo() == null || sb.GetTextValue() == null
            || currentGameInfo == null || currentGameInfo.gid == null
            || currentGameInfo.gid.id == null)
        {
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "<MD>";
        jti.url = sb.GetTextValue();
        jti.content = currentGameInfo.gid.GetServerFullPath();
        jti.userInfo = User.GetUserInfo();
        ClientControl.Send(jti, OnSetTypeDirEnd);
    }
    /// <summary>
    /// After a successful move the row is removed from the current listing and navigation is
    /// re-sorted.
    /// </summary>
    void OnSetTypeDirEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "进行分类失败！");
        }
        else
        {
            UI_InfoBox.Create("成功！", "进行分类成功！");
            if (sp.GetCurrentSelectFrame() != null)
            {
                sp.Remove(sp.GetCurrentSelectFrame());
            }
            sp.NodeSort();
        }
    }
    /// <summary>
    /// Sends the game's name, its server path and the entered reason with "&lt;AO_Delete&gt;".
    /// </summary>
    void OnConfirmDelete(string content)
    {
        if (currentGameInfo == null)
        {
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "<AO_Delete>";
        jti.label = currentGameInfo.gid.name;
        jti.url = currentGameInfo.gid.GetServerFullPath();
        jti.content = content;
        jti.userInfo = User.GetUserInfo();
        ClientControl.Send(jti, OnDeleteEnd);
    }
    /// <summary>
    /// Same cleanup as after a move: the removed game's row leaves the listing.
    /// </summary>
    void OnDeleteEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "删除游戏失败！");
        }
        else
        {
            UI_InfoBox.Create("成功！", "删除游戏成功！");
            if (sp.GetCurrentSelectFrame() != null)
            {
                sp.Remove(sp.GetCurrentSelectFrame());
            }
            sp.NodeSort();
        }
    }

    /// <summary>
    /// Guards Close so that its cleanup and E_OnClose run only once.
    /// </summary>
    private bool isClose;
    /// <summary>
    /// Clears the static search memory, raises the cancel event and closes.
    /// </summary>
    public void OnClickCancelButton()
    {
        lastGffi = null;

        if (E_OnClickCancelButton != null)
        {
            E_OnClickCancelButton();
        }
        Close();
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        // Closes the ranking list, calls ClientControl.Close, raises E_OnClose and destroys the
        // panel; OnDisable saves the current tab's state during destruction.
        if (isClose)
        {
			return;
		}
		isClose = true;
		
        if (rl != null)
        {
            rl.Close();
        }
        ClientControl.Close();
        if (E_OnClose != null)
        {
            E_OnClose();
        }
        Destroy(gameObject);
    }
}
