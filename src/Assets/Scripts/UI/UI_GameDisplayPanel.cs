/*
 * A Unity panel that lists levels from the server in a grid and lets the user filter them by
 * category, sort key, level name and author, then open one. Awake creates the embedded search
 * panel gfsp, and Start restyles it and wires its callbacks. The category list is fetched from the
 * server once and kept in the static gsis. Each search becomes a GameFileFindInfo handed to
 * gfsp.Load_Find, and returned entries are relabelled by the chosen sort key. Inputs, selections,
 * the last query and its reply live in GDPD, loaded lazily under "[GDPD]" and saved on close, so
 * reopening restores the previous view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

public class UI_GameDisplayPanel : MonoBehaviour
{
    UI_GameSearchPanel usp;
    /// <summary>
    /// Key of the selected sort mode; also the key SetGameFileLabel uses to pick which statistic
    /// each entry shows.
    /// </summary>
    string lastSS;
    /// <summary>
    /// Category most recently selected; its srList is reused by the parameterless Search.
    /// </summary>
    GameSearchInfo lastGSI;
    List<SearchRules> srList = new List<SearchRules>();
    UI_GameInfoBox gib;
    public RectTransform gameInfoPanel;
    public Button gameSearchButton;
    public UI_GameFielSelectPanel gfsp;
    public RectTransform topRt;
    public RectTransform leftRt;
    public RectTransform centerRt;
    private UI_EditFrame nameEF;
    private UI_EditFrame authorEF;
    private UI_EditFrame tagEF;
    public UI_SelectPanel gameSP;
    public UI_SelectPanel typeSP;
    public UI_SelectPanel ssSP;
    public RectTransform tagRT;
    public UI_SelectPanel srSP;
    public UI_SelectPanel cSP;
    public GridLayoutGroup grid;
    /// <summary>
    /// Shared by all instances, so once the categories load, later panels skip the server request.
    /// </summary>
    public static GameSearchInfo[] gsis;
    UI_InfoBox ib;
    public string defType;
    /// <summary>
    /// True only while SetGSIS restores the saved category, so OnSelectType records it without
    /// clearing the grid or starting a search.
    /// </summary>
    bool closeSearch;
    private void Awake()
    {
        // Created in Awake so it exists before Start wires its delegates and re-parents it;
        // closing it closes this panel too.
        gfsp = UI_GameFielSelectPanel.CreateSearch(OnSelectGameFile);
        gfsp.E_OnClose += OnClose;
    }
    void Close()
    {
        // Saved before destruction so the next panel can restore inputs, selections and results.
        SaveGDPD();
        Destroy(gameObject);
    }
    void OnClose()
    {
        Close();
    }
    private void Start()
    {
        gfsp.De_OnUpdateGameList = OnUpdateGameList;
        gfsp.De_OnFindEnd = OnSearchEnd;
        // Embeds the search panel in the centre area and insets its content 100 px from the left
        // and 60 px top and bottom, hiding its background and both header images.
        gfsp.transform.SetParent(centerRt);
        RectTransform topRT = gfsp.leftRt.parent as RectTransform;
        topRT.offsetMax = new Vector2(topRT.offsetMax.x, -60);
        topRT.offsetMin = new Vector2(100, 60);
        gfsp.transform.Find("BG").gameObject.SetActive(false);
        topRT.transform.Find("GameNameImage").gameObject.SetActive(false);
        topRT.transform.Find("AuthorNameImage").gameObject.SetActive(false);
        gfsp.leftRt.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

        // Subscribed before LoadType, which may select a category straight away when gsis is
        // already cached.
        typeSP.E_OnSelect += OnSelectType;
        LoadType();
        Start_();
    }
    void LoadType()
    {
        // The cached list is applied directly, with no info box and no request.
        if (gsis != null)
        {
            SetGSIS(gsis);
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "[GDPTL]";
        SetInfoBox("获取信息中", "正在从服务器上获取分类信息...");
        // The reply arrives in OnLoadTypeEnd, which fills the category panel and closes the info
        // box.
        ClientControl.Send(jti, OnLoadTypeEnd);
    }
    void OnLoadTypeEnd(JsonTI jti)
    {
        // Local name shadows the static field; SetGSIS stores it there only when non-null.
        GameSearchInfo[] gsis = jti.GetData<GameSearchInfo[]>();
        SetGSIS(gsis);
    }
    void SetGSIS(GameSearchInfo[] gsis)
    {
        if (gsis != null)
        {
            for (int i = 0; i < gsis.Length; i++)
            {
                AddType(gsis[i]);
            }
            // A saved category is restored with searching suppressed, since Start_ reloads the
            // saved reply from GDPD.jti; otherwise AutoSelect runs with closeSearch false and can
            // trigger a fresh search.
            if (GDPD.type != null)
            {
                closeSearch = true;
                typeSP.Select(GDPD.type);
                closeSearch = false;
            }
            else
            {
                typeSP.AutoSelect();
            }
            // Cached only on success, so a failed load is retried by the next panel.
            UI_GameDisplayPanel.gsis = gsis;
        }
        // Closed in both cases, including a null reply.
        if (ib != null)
        {
            ib.Close();
        }

    }
    void AddType(GameSearchInfo gsi)
    {
        UI_SelectFrame frame = typeSP.Add(gsi.label);
        frame.obj = gsi;
    }
    /// <summary>
    /// Keeps a single info box, updating its text rather than stacking new ones.
    /// </summary>
    void SetInfoBox(string label, string content)
    {
        if (ib == null)
        {
            ib = UI_InfoBox.Create(label, content);
        }
        else
        {
            ib.SetLabel(label);
            ib.SetContent(content);
        }
    }
    public static UI_GameDisplayPanel Create()
    {
        UI_GameDisplayPanel gdp = OBJ.CreateUI("UI/UI_GameDisplayPanel").GetComponent<UI_GameDisplayPanel>();
        return gdp;
    }
    void Start_()
    {
        ssSP.E_OnSelect += OnSelectSS;
        // Each option displays the dictionary's text, while its value holds the key that
        // OnSelectSS stores in lastSS.
        foreach (string key in SearchRules.sortModeTextDic.Keys)
        {
            ssSP.Add(SearchRules.sortModeTextDic[key]).value = key;
        }
        gameSearchButton.onClick.AddListener(OnClickGameSearchButton);
        gameSP.E_OnSelect += OnSelectGameFile;
        nameEF = UI_EditFrame.CreateInputField(topRt, "关卡名");
        nameEF.GetComponent<RectTransform>().anchoredPosition = new Vector2(180, 0);
        nameEF.text.color = Color.white;
        nameEF.text.rectTransform.anchoredPosition = new Vector2(-10, 0);
        // The author field is parented to the name field and the search button to the author
        // field, so each sits 10 px after the previous one.
        authorEF = UI_EditFrame.CreateInputField(nameEF.transform, "作者名");
        authorEF.SetOffset(new Vector2(10, 0));
        authorEF.text.color = Color.white;
        authorEF.text.rectTransform.anchoredPosition = new Vector2(-10, 0);
        UI_EditFrame search = UI_EditFrame.CreateButton(authorEF.transform, "查找", OnClickGameSearchButton);
        search.SetOffset(new Vector2(10, 0));

        // The selected file name and find info are set before the saved reply is replayed, so gfsp
        // can rebuild the previous result and reselect the level.
        if (GDPD.jti != null)
        {
            gfsp.CurrentSelectGameFileName = GDPD.gotoGameFileName;
            gfsp.Gffi = GDPD.gffi;
            gfsp.Load_Server_Callback(GDPD.jti);
        }
        if (GDPD.findName != null)
        {
            nameEF.inputField.text = GDPD.findName;
        }
        if (GDPD.findAuthor != null)
        {
            authorEF.inputField.text = GDPD.findAuthor;
        }
        if (GDPD.ss != null)
        {
            ssSP.Select(GDPD.ss);
        }
        else
        {
            ssSP.AutoSelect();
        }
        // A non-empty defType overrides the restored category; selecting it runs OnSelectType with
        // closeSearch false, so it searches.
        if (defType != null && defType.Length > 0)
        {
            typeSP.Select(defType);
        }
    }
    void OnSelectGameFile(GameInfo gi)
    {
        // Stored so a reopened panel can reselect this level; the hall is told to reopen this
        // panel.
        GDPD.gotoGameFileName = "AG_" + gi.gid.id;
        Debug.Log(GDPD.gotoGameFileName);
        UI_MainMenu.OnSelectLevel(gi);
        UI_GameHall.defOpenValue = "gdp";
    }

    /// <summary>
    /// Any list refresh from gfsp re-runs the current category search.
    /// </summary>
    void OnUpdateGameList()
    {
        Search();
    }
    void OnSelectSearchRules(UI_SelectFrame sf)
    {
        if (sf.obj is SearchRules)
        {
            SearchRules sr = (SearchRules)sf.obj;
            srList.Clear();
            srList.Add(sr);
        }
    }

    void OnSelectType(UI_SelectFrame sf)
    {
        if (sf.obj is GameSearchInfo)
        {
            GameSearchInfo gsi = (GameSearchInfo)sf.obj;
            if (gsi == null)
            {
                return;
            }
            lastGSI = gsi;
            if (!closeSearch)
            {
                gameSP.Clear();
                // Switching category also switches to that category's default sort mode before
                // searching.
                ssSP.Select(gsi.ss);
                Search();
            }
            
            GDPD.type = sf.value;
        }
    }

    void Search()
    {
        // Uses only the category rules and sort key; the name and author fields are applied only
        // by OnClickGameSearchButton.
        GameSearchInfo gsi = new GameSearchInfo();
        if (lastGSI != null)
        {
            gsi.srList = lastGSI.srList;
        }
        gsi.ss = lastSS;
        Search(gsi);
    }

    /// <summary>
    /// Everything persisted between panel openings under the "[GDPD]" key.
    /// </summary>
    private class GameDisplayPanelData
    {
        public string findName;
        public string findAuthor;
        public string type;
        public string ss;
        public GameFileFindInfo gffi;
        public JsonTI jti;
        public string gotoGameFileName;
    }
    UI_GameDisplayPanel.GameDisplayPanelData GDPD
    {
        // Loaded on first access; a missing or unreadable save yields empty data.
        get
        {
            if (gdpd == null)
            {
                gdpd = InternalData.Load<UI_GameDisplayPanel.GameDisplayPanelData>("[GDPD]");
                if (gdpd == null)
                {
                    gdpd = new GameDisplayPanelData();
                }
            }
            return gdpd;
        }
    }
    UI_GameDisplayPanel.GameDisplayPanelData gdpd;
    void SaveGDPD()
    {
        // The other fields are written as events happen; only the two text fields need copying at
        // save time.
        GDPD.findName = nameEF.inputField.text;
        GDPD.findAuthor = authorEF.inputField.text;
        InternalData.Save("[GDPD]", GDPD);
    }
    void Search(GameSearchInfo gsi)
    {
        GameFileFindInfo gffi = new GameFileFindInfo();
        gffi.gsi = gsi;
        gfsp.Load_Find(gffi, 0, -1);

        // Kept so the query can be restored along with its reply.
        GDPD.gffi = gffi;
    }

    /// <summary>
    /// Static map from sort key to switch case, built on first use.
    /// </summary>
    static Dictionary<string, int> ds;
    void OnSearchEnd(JsonTI jti)
    {
        // Results arrive with default labels, so they are relabelled by the current sort key and
        // the reply is saved.
        SetGameFileLabel(lastSS);

        GDPD.jti = jti;
    }

    void OnSelectSS(UI_SelectFrame sf)
    {
        if (sf.value == null)
        {
            return;
        }
        // Relabels only when the key actually changes, but the choice is persisted either way.
        if (lastSS != sf.value)
        {
            lastSS = sf.value;
            SetGameFileLabel(lastSS);
        }

        GDPD.ss = sf.value;
    }

    void OnLoadGameFileEnd(JsonTI jti)
    {
        // Entries whose gidJson does not parse are skipped; the rest get a server path of their
        // folder plus "AG_" and id, are labelled by the sort key and added to the grid.
        if (jti.gfia != null && jti.gfia.gfis != null)
        {
            GameFileInfo[] gfis = jti.gfia.gfis;
            for (int i = 0; i < gfis.Length; i++)
            {
                GameInfoData gid = gfis[i].GetData<GameInfoData>(gfis[i].gidJson);
                if (gid != null)
                {
                    gid.SetServerFullPath(Path.Combine(gfis[i].path, "AG_" + gid.id));
                    gid.gfi = gfis[i];
                    ServerGameInfo sgi = gfis[i].sgi;
                    SetGameFileLabel(lastSS, gid, gfis[i], sgi);

                    AddGameFileSF(gid);
                }
            }
        }
    }

    void SetGameFileLabel(string label)
    {
        // Walks gfsp's entries; only those whose data carries both file info and server info are
        // relabelled and their shown file name refreshed.
        UI_SelectPanel sp = gfsp.sp;
        ServerGameInfo sgi = null;
        GameInfoData gid = null;
        GameFileInfo gfi = null;
        List<UI_SelectFrame> list = sp.List;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].obj is GameInfoData)
            {
                gid = (GameInfoData)list[i].obj;
                gfi = gid.gfi;
                if (gfi != null && gfi.sgi != null)
                {
                    sgi = gid.gfi.sgi;
                    if (sgi != null)
                    {
                        SetGameFileLabel(label, gid, gfi, sgi);
                        if (list[i] is UI_GameFileSelectFrame)
                        {
                            UI_GameFileSelectFrame gsf = (UI_GameFileSelectFrame)list[i];
                            gsf.SetFileName(gid.GetLabel());
                            gsf.fileNameText.text = gid.GetLabel();
                        }
                    }
                }
            }
        }
    }
    void SetGameFileLabel(string label, GameInfoData gid, GameFileInfo gfi, ServerGameInfo sgi)
    {
        // All four are required; a null label (no sort mode chosen yet) leaves labels unchanged.
        if (label == null || gid == null || gfi == null || sgi == null)
        {
            return;
        }
        if (label != null)
        {
            if (ds == null)
            {
                ds = new Dictionary<string, int>(){
                    {"ut", 0},
                    {"ct", 1},
                    {"lc", 2},
                    {"dc", 3},
                    {"cc", 4},
                    {"ccr", 5},
                    {"fans", 6},
                    {"ta", 7},
                    {"da", 8},
                    {"name", 9},
                    {"author", 10},
                    {"id", 11}
                };
            }
            int index;
            // Unknown keys leave the label as it was. Example: label "dc" maps to index 3, so a
            // level with downloadTimes 42 shows "42"; "ut" maps to 0 and shows gfi.updateTime.
            if (ds.TryGetValue(label, out index))
            {
                switch (index)
                {
                    case 0:
                        gid.SetLabel(gfi.updateTime);
                        break;
                    case 1:
                        gid.SetLabel(gfi.createTime);
                        break;
                    case 2:
                        gid.SetLabel("" + sgi.GetLike());
                        break;
                    case 3:
                        gid.SetLabel("" + sgi.downloadTimes);
                        break;
                    case 4:
                        gid.SetLabel("" + sgi.clearanceTimes);
                        break;
                    case 5:
                        gid.SetLabel("" + sgi.GetCRText());
                        break;
                    case 6:
                        gid.SetLabel("" + sgi.fansCount);
                        break;
                    case 7:
                        gid.SetLabel("" + sgi.timeAVG);
                        break;
                    case 8:
                        gid.SetLabel("" + sgi.deathAVG);
                        break;
                    case 9:
                        gid.SetLabel(gid.name);
                        break;
                    case 10:
                        gid.SetLabel(gid.author);
                        break;
                    case 11:
                        gid.SetLabel(gid.id);
                        break;
                }
            }
        }

    }

    void OnSelectGameFile(UI_SelectFrame sf)
    {
        if (sf.obj is GameInfoData)
        {
            // The info box is created on first selection and reused afterwards.
            if (gib == null)
            {
                gib = UI_GameInfoBox.Create(gameInfoPanel);
                gib.autoCreateGameInfo = true;
                gib.E_OnSelect += OnSelectGameInfoBox;
            }
            GameInfoData gid = (GameInfoData)sf.obj;
            gib.Set(gid);
            // Server info is cleared first so stats from a previously selected level are not
            // shown.
            gib.Set((ServerGameInfo)null);
            // LocalPath is set by SetServerGSF when a downloaded copy exists: its details are read
            // from disk and stats fetched by id, otherwise the file info is loaded from the server
            // path. A local copy that fails to parse loads nothing more.
            if (gid.LocalPath != null)
            {
                ExtendedGameInfoData egid = GameEditor.GameFileToData<ExtendedGameInfoData>(gid.LocalPath);
                if (egid != null)
                {
                    gib.Set(egid);
                    gib.LoadServerInfo(gid.id);
                }
            }
            else
            {
                gib.LoadServerGameFileInfo(gid.GetServerFullPath());
            }
        }
    }
    void OnSelectGameInfoBox(UI_GameInfoBox gib)
    {
        UI_MainMenu.OnSelectLevel(gib.gi);
    }

    UI_GameFileSelectFrame AddGameFileSF(GameInfoData gid)
    {
        UI_GameFileSelectFrame sf = UI_GameFileSelectFrame.Create(gid.GetFileName(), grid.transform);
        // Users without edit rights see another user's level that is not openView dimmed to alpha
        // 0.25 and non-interactable; their own levels and unowned ones stay normal.
        if (User.GetUserInfo() == null || !User.GetUserInfo().CanEditLevel())
        {
            if (gid.user != null && gid.user != User.GetUserID() && !gid.openView)
            {
                sf.SetInteractable(false);
                Color color = sf.gameNameText.color;
                color.a = 0.25f;
                sf.gameNameText.color = color;
                color = sf.fileNameText.color;
                color.a = 0.25f;
                sf.fileNameText.color = color;
                color = sf.authorNameText.color;
                color.a = 0.25f;
                sf.authorNameText.color = color;
                sf.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.25f));
            }
        }
        sf.gameNameText.horizontalOverflow = HorizontalWrapMode.Overflow;
        sf.SetFileName(gid.GetLabel());
        sf.fileNameText.text = gid.GetLabel();
        // A star marks levels the server reports as cleared, though SetServerGSF may rewrite the
        // name text without it.
        if (gid.gfi != null && gid.gfi.sgi != null && gid.gfi.sgi.isClearance)
        {
            sf.gameNameText.text = "★" + gid.name;
        }
        else
        {
            sf.gameNameText.text = gid.name;
        }
        sf.authorNameText.text = gid.author;
        // obj is assigned after the frame is added, and selection handlers read it to get the
        // level data.
        SetServerGSF(sf, gid);
        gameSP.Add(sf);
        sf.obj = gid;
        return sf;
    }

    /// <summary>
    /// A plain text entry with white text, a half-transparent highlight and node scaling turned
    /// off.
    /// </summary>
    UI_SelectFrame AddDirectorySF(string name, object obj)
    {
        UI_SelectFrame sf = gameSP.Add(name);
        UI_Node node = sf.GetComponent<UI_Node>();
        if (node)
        {
            node.useNodeScale = false;
        }
        sf.SetTextColor(Color.white);
        sf.obj = obj;
        ColorBlock cb = sf.button.colors;
        cb.highlightedColor = new Color(1, 1, 1, 0.5f);
        sf.button.colors = cb;
        return sf;
    }

    /// <summary>
    /// Stored as a frame's obj to carry a load index and direction.
    /// </summary>
    class ServerLoadInfo
    {
        public int index;
        public int continueLoadDir;
    }
    UI_SelectFrame AddContinueLoadSF(string content, int index, int dir)
    {
        ServerLoadInfo sli = new ServerLoadInfo();
        sli.index = index;
        sli.continueLoadDir = dir;
        UI_SelectFrame sf = AddDirectorySF(content, sli);
        sf.SetTextColor(new Color(0.1f, 0.1f, 0.1f));
        return sf;
    }

    Color defServerGameNameColor = Color.white;

    void SetServerGSF(UI_GameFileSelectFrame sf, GameInfoData gid)
    {
        // Marked as a server level in every case; a null id leaves colour and LocalPath untouched.
        gid.IsLocatedOnTheServer = true;
        if (gid.id != null)
        {
            string fullPath = Data.ServerDownloadPath + "/AG_" + gid.id;
            string catchPath = Data.ServerDownloadPath + "/缓存游戏/" + "AG_" + "缓存游戏";
            // The download folder counts only if it lies inside ServerDownloadPath and exists;
            // otherwise the cache folder is used only when its stored id matches this level.
            bool exists = UI_GameFielSelectPanel.IsInsideFolder(Data.ServerDownloadPath, fullPath) && IO.DirectoryExists(fullPath);
            GameInfoData tgid = null;
            if (!exists)
            {
                if (IO.DirectoryExists(catchPath))
                {
                    tgid = GameEditor.GameFileToData<GameInfoData>(catchPath);
                    if (tgid == null || tgid.id != gid.id)
                    {
                        tgid = null;
                    }
                }
            }
            if (exists || tgid != null)
            {
                GameInfoData serverGid = null;
                if (exists)
                {
                    serverGid = GameEditor.GameFileToData<GameInfoData>(fullPath);
                    gid.LocalPath = fullPath;
                }
                else
                {
                    serverGid = tgid;
                    gid.LocalPath = catchPath;
                }
                // A local copy older than the listing gets "[New]"; e.g. local ver 2 against
                // server ver 3 shows it, while ver 3 against 3 does not.
                if (serverGid != null && serverGid.ver < gid.ver)
                {
                    sf.gameNameText.text = "[New]" + gid.name;
                }
                else
                {
                    sf.gameNameText.text = gid.name;
                }
                sf.gameNameText.color = Color.green;
            }
            else
            {
                // No local copy: default colour, and a null LocalPath makes OnSelectGameFile load
                // details from the server.
                sf.gameNameText.color = defServerGameNameColor;
                gid.LocalPath = null;
            }
        }
    }

    void OnClickGameSearchButton()
    {
        // Rules are added only for non-empty fields, so with both empty the search carries just
        // the sort key; category rules from lastGSI are not included.
        GameSearchInfo gsi = new GameSearchInfo();
        if (nameEF.inputField.text.Length > 0)
        {
            gsi.AddSearchRules(new SearchRules("name", null, nameEF.inputField.text));
        }
        if (authorEF.inputField.text.Length > 0)
        {
            gsi.AddSearchRules(new SearchRules("author", null, authorEF.inputField.text));
        }
        gsi.ss = lastSS;
        Search(gsi);
    }
}
