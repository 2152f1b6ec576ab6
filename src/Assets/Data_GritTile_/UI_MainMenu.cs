/*
 * Runs the main menu. Start clears leftover game state, applies the resolution, sets up the
 * version label and music, and reacts to the load mode the menu was entered with. Update drives
 * several timers: adding level entries one by one, unlocking input, fading in the purchase panel,
 * and retrying a network rejoin. LoadGameFile gates every entry into the game. When the stored
 * unpack version is old or a required folder is missing, it unpacks the bundled zip in a coroutine
 * and later calls back the method that asked for it. ToGameWorld builds the ordered list of level
 * directories that Update turns into panel entries.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

/// <summary>
/// 主菜单
/// </summary>
public class UI_MainMenu : MonoBehaviour
{
    public UI_GameHall gh;
    public UI_Net net;
	/// <summary>
	/// Steam购买面板
	/// </summary>
	public GameObject steamBuyPanel;
    /// <summary>
    /// Seconds before the purchase panel is considered for display.
    /// </summary>
    float steamBuyPanelOpenTime = 2;
    string steamBuyTextContent;
    Text steamBuyText;
    Text steamBuyButtonText;
    Button steamBuyButton;
    /// <summary>
    /// Fade counter that runs from 1 to 0 over one second once the panel opens.
    /// </summary>
    float steamBuyPanelCGT = 0;
    /// <summary>
    /// 版本文本
    /// </summary>
    public Text verText;
    Button verUpdateButton;
    /// <summary>
    /// 遮罩面板
    /// </summary>
    public GameObject maskPanel;
    static bool verUpdate = false;

    UI_NodeManager nm;
    /// <summary>
    /// Input stays locked and the mask panel shown for this many seconds, after which OpenControl
    /// runs once.
    /// </summary>
    float openControlTime = 0.125f;
    /// <summary>
    /// PlayerPrefs key holding the game version whose files were last unpacked. It is written after
    /// a successful unzip.
    /// </summary>
    string verKey = "[LUVER]";
    float luVer = 0;
    string url;

    /// <summary>
    /// Static, so it survives scene reloads. Once true, LoadGameFile skips all checks for the rest
    /// of the process.
    /// </summary>
    static bool loadGameFileEnd = false;

    // Use this for initialization
    void Start ()
    {
        SpriteManager.ClearGameData();
        PlayerManager.gamePlayerInfoArray = null;
        nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            // Keeps key control off until OpenControl clears it.
            nm.CloseKeyControl = true;
        }
        
        Data.ResolutionData rd = Data.GetResolutionData();
        Data.SetResolution(rd);
        verText.rectTransform.sizeDelta = new Vector2(verText.rectTransform.sizeDelta.x, 100);
        verText.text = "当前版本：" + Data.GetGameVer();
        verUpdateButton = verText.GetComponent<Button>();
        verUpdateButton.onClick.AddListener(Callback_VerUpdateOK);

		GameManager.GetInstance();
        MusicManager.AddBGMusic(MusicManager.GetInstance().musicAudioClipList[6], true);

        // Custom mode reopens the game hall directly. Custom_Net goes through the network rejoin
        // path instead.
        if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Custom)
        {
            OnClickStartGameButton();
        }
        else if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Custom_Net)
        {
            ReOpenGameHall();
        }

        GameData.SetInstance(null);
        GameWorld.gameWorldData = null;

        if (PlayerPrefs.HasKey(verKey))
        {
            luVer = PlayerPrefs.GetFloat(verKey);
        }
        else
        {
            // With no stored key, the current version is assumed, so a first launch is not flagged
            // as a new version. LoadGameFile still unpacks if the folders are missing.
            luVer = Data.GetGameVer();
        }
        Debug.Log(luVer + "------");
        // An older stored version marks this as a new version and requests that save data be
        // cleared.
        if (luVer < Data.GetGameVer())
        {
            Data.isNewVer = true;
            UI_GameFielSelectPanel.isClearSaveData = true;
        }
    }

    float levelLoadTime_;
    /// <summary>
    /// At most one level entry is added to the info panel per 0.1 seconds.
    /// </summary>
    float levelLoadTime = 0.1f;
    int levelLoadIndex = 0;

    UI_GameInfoPanel gip;

	/// <summary>
	/// ToGameWorld moves the directory whose name ends with each entry to that entry's index,
	/// fixing the display order.
	/// </summary>
	string[] sortID = { 
        "fa5a825e562d44e48a064a78973ad70f",
        "571a91418e054439afc6f42247d601b8",
        "96e7ab1a30fb4ec09dcff27a967cb18e",
        "54de57527794424d8ed85a1d5c28e667",
        "0819c8d54e8145cfb8216e4e47ca411a",
        "4c3e373dfb2e465a85614ded2b719947",
        "e3fc355c520e4b28a0c8b58213fca275",
        "b8c613f831bc4ede90f9a8e94ff9953d",
        "22b99dd7332c4e3799cce9f63296531b",
    };



    DirectoryInfo[] dis;

    /// <summary>
    /// 检查Update
    /// </summary>
    void Update()
    {
        if (gip != null && dis != null && dis.Length > 0)
        {
            levelLoadTime_ += Time.deltaTime;
            // The timer resets only when an entry is actually added. A skipped directory leaves it
            // above the limit, so the next one is processed on the following frame.
            if (levelLoadTime_ > levelLoadTime)
            {
                if (dis[levelLoadIndex].Name.StartsWith(Data.GameFilePrefix))
                {
                    GameInfo gi = GameInfo.Create(dis[levelLoadIndex].FullName);
					if (gi != null)
                    {
						// Indexes 0 and 1 are the two fixed entries ToGameWorld prepends, so they
						// get the dedicated icons.
						if (levelLoadIndex == 0)
						{
							gi.icon = worldGISprite;
						}
						else if (levelLoadIndex == 1)
						{
							gi.icon = cpGISprite;
						}
                        XTween.CreateUIScale(gip.Add(gi).gameObject, 0.5f);
                        levelLoadTime_ = 0;
                    }
                }
                levelLoadIndex++;
                // After the last directory, the list is dropped and node scaling is turned back
                // on. ToGameWorld disabled it while entries were being added.
                if (levelLoadIndex >= dis.Length)
                {
                    dis = null;
                    levelLoadIndex = 0;
                    gip.nm.useNodeScale = true;
                }
            }
        }

        if (openControlTime > 0)
        {
            openControlTime -= Time.deltaTime;
            if (openControlTime <= 0)
            {
                OpenControl();
            }
        }

		if (steamBuyPanelOpenTime > 0)
        {
            steamBuyPanelOpenTime -= Time.deltaTime;
            if (steamBuyPanelOpenTime <= 0)
            {
                bool on = false;
                // On the phone platform the panel is activated with its button and text fully
                // transparent, and the fade counter starts at 1.
                if (on || Data.GamePlatform == GamePlatform.Phone)
                {
                    steamBuyPanel.SetActive(true);
                    steamBuyButton = steamBuyPanel.GetComponentInChildren<Button>();
                    steamBuyButtonText = steamBuyButton.GetComponentInChildren<Text>();
                    if (on)
                    {
                        steamBuyButtonText.text = "Steam正版";
                        steamBuyButtonText.color = Color.green;
                    }
                    else
                    {
                        steamBuyButtonText.color = new Color(1, 1, 1, 0);
                    }
                    steamBuyButton.image.color = new Color(1, 1, 1, 0);
                    steamBuyPanelCGT = 1;
                }
            }
        }
        if (steamBuyPanelCGT > 0)
        {
            steamBuyPanelCGT -= Time.deltaTime;
            if (steamBuyPanelCGT <= 0)
            {
                steamBuyPanelCGT = 0;
            }
            // Lerp runs from transparent at 1 to white at 0. A counter of 0.5 gives half alpha, so
            // the button fades in.
            Color c = Color.Lerp(Color.white, new Color(1, 1, 1, 0), steamBuyPanelCGT);
            steamBuyButtonText.color = c;
            steamBuyButton.image.color = c;
        }

        if (reJoinGame)
        {
            // Both rejoin timers advance only while connected. The join message is resent every
            // 0.2 seconds, and the attempt stops after 5 connected seconds, relabelling the info
            // box as a timeout.
            if (NetManager.GetInstance().IsConnect())
            {
                reJoinGameTime_ += Time.deltaTime;
                if (reJoinGameTime_ > reJoinGameTime)
                {
                    reJoinGameTime_ = 0;
                    gh.SendJoinMessage();
                }
                reJoinGameMaxTime_ += Time.deltaTime;
                if (reJoinGameMaxTime_ > reJoinGameMaxTime)
                {
                    reJoinGameMaxTime_ = 0;
                    reJoinGame = false;
                    if (reJoinIB != null)
                    {
                        reJoinIB.SetLabel("无法加入主机游戏");
                        reJoinIB.SetContent("加入主机游戏超时！");
                    }
                }
            }
        }

        // Both Control keys held with F12 ask for confirmation and then wipe all PlayerPrefs,
        // including the stored unpack version.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightControl) && Input.GetKeyDown(KeyCode.F12))
        {
            UI_Confirmed.Create("你确定要这么做吗？", "点击确定后将清除所有存档！", DeletePlayerPrefs);
        }
    }

    void DeletePlayerPrefs()
    {
        Debug.Log("清除所有存档");
        PlayerPrefs.DeleteAll();
    }

    void OpenControl()
    {
        maskPanel.gameObject.SetActive(false);
        if (nm != null)
        {
            nm.CloseKeyControl = false;
        }
    }

    public void SetUpdateUrl(string url)
    {
        // A null argument keeps the previously set address.
        if (url != null)
        {
            this.url = url;
        }
    }

    void Callback_VerUpdate(JsonTI jti)
    {   
        verUpdate = true;
        // Only content longer than one character shows a box. When an address is present, closing
        // the box leads to a download confirmation that opens it.
        if (jti.content.Length > 1)
        {
            if (jti.label == null)
            {
                jti.label = "通知";
            }
            UI_InfoBox ib = UI_InfoBox.Create(jti.label, jti.content);
            url = jti.url;
            if (url != null)
            {
                ib.E_OnClose += Callback_VerUpdateNext;
            }
        }
    }

    void Callback_VerUpdateNext()
    {
        UI_Confirmed.Create("下载新版本？", "是否要下载新版本？", Callback_VerUpdateOK);
    }

    void Callback_VerUpdateOK()
    {
        if (url != null)
        {
            Application.OpenURL(url);
        }
    }

    public static UI_MainMenu GetMainMenu()
    {
        // Finds the menu by its tag and returns null when the object or component is absent.
        GameObject go = GameObject.FindWithTag("UI_MainMenu");
        if (go != null)
        {
            UI_MainMenu mm = go.GetComponent<UI_MainMenu>();
            if (mm != null)
            {
                return mm;
            }
        }
        return null;
    }

    /// <summary>
    /// Passed to ZipTool.UnzipFile. Each override only defers to the base behaviour.
    /// </summary>
    public class UnzipCallback : ZipTool.UnzipCallback
    {
        public override void OnFinished(bool _result)
        {
            base.OnFinished(_result);
        }

        public override void OnPostUnzip(ZipEntry _entry)
        {
            base.OnPostUnzip(_entry);
        }

        public override bool OnPreUnzip(ZipEntry _entry)
        {
            return base.OnPreUnzip(_entry);
        }
    }


    /// <summary>
    /// Moves each bundled subfolder into Data.GameFilePath, renaming two known folder names, and
    /// deletes an existing target first. It throws when the bundled folder has no subdirectories.
    /// </summary>
    void LoadGameFile_New()
    {
        DirectoryInfo di;
        string path;
        if (Data.GamePlatform == GamePlatform.Phone)
        {
            path = Application.dataPath + "/assets";
        }
        else
        {
            path = Application.dataPath + "/StreamingAssets";
        }
        di = new DirectoryInfo(path);
        DirectoryInfo[] dis;
        dis = di.GetDirectories();
        if (dis == null || dis.Length <= 0)
        {
            throw new Exception("缺少官方游戏文件！");
        }
        for (int i = 0; i < dis.Length; i++)
        {
            di = new DirectoryInfo(dis[i].FullName);
            if (di.Exists)
            {
                string name = di.Name;
                if (name.Equals("Official"))
                {
                    name = "官方";
                }
                else if (name.Equals("CC"))
                {
                    name = "自定义挑战";
                }
                string path_ = Data.GameFilePath + "/" + name;
                if (Directory.Exists(path_))
                {
                    Directory.Delete(path_);
                }
                di.MoveTo(path_);
            }
        }
    }

    IEnumerator LoadGameFileX()
    {
        WWW www = null;
        // On the phone platform the archive is read from inside the application package through a
        // jar URL; elsewhere it is read from StreamingAssets.
        if (Data.GamePlatform == GamePlatform.Phone)
        {
            www = new WWW("jar:file://" + Application.dataPath + "!/assets/GameFile.zip");
        }
        else
        {
            www = new WWW("file://" + Application.dataPath + "/StreamingAssets/GameFile.zip");
        }
        while (!www.isDone)
        {
            yield return null;
        }

        Debug.Log(www.bytes.Length);
        try
        {
            UnzipCallback uc = new UnzipCallback();
            // On success the version is stored, so the next launch skips unpacking. The saved
            // callback then re-runs the action that triggered the unpack.
            loadGameFileEnd = ZipTool.UnzipFile(www.bytes, Data.GameFilePath, null, uc);
            Debug.Log("End");
            if (loadGameFileEnd)
            {
                PlayerPrefs.SetFloat(verKey, Data.GetGameVer());
                if (loadGameFileEndCallback != null)
                {
                    loadGameFileEndCallback();
                }
            }
        }
        catch (Exception e)
        {
            // Errors reuse the progress box when it exists, with its minimum show time dropped to
            // 0, and otherwise open a new box.
            if (ZipTool.unzipIB != null)
            {
                ZipTool.unzipIB.SetLabel("解压游戏发生错误！");
                ZipTool.unzipIB.SetContent(e.Message);
                ZipTool.unzipIB.SetMinShowTime(0f);
            }
            else
            {
                UI_InfoBox.Create("解压游戏发生错误！", e.Message);
            }
        }
    }

    public Sprite worldGISprite;
    public Sprite cpGISprite;
    GameInfo worldGI;
    GameInfo worldGI_New;
    GameInfo CPGI;
    UI_SelectBoxPanel sbp;

    public void OnClickNetButton()
    {
        net.Open();
    }

    UI_InfoBox reJoinIB;
    float reJoinGameTime_;
    float reJoinGameTime = 0.2f;
    float reJoinGameMaxTime_;
    float reJoinGameMaxTime = 5;
    bool reJoinGame;

    /// <summary>
    /// Hooked to the rejoin box's close event, so dismissing the box stops retrying and closes the
    /// connection.
    /// </summary>
    void CancelReJoin()
    {
        reJoinGame = false;
        NetManager.GetInstance().Close();
    }

    void OnRead(NetCallbackInfo nci)
    {
        if (nci.type == "[OKJoin]")
        {
            NetManager.GetInstance().InitCallback();
            if (reJoinIB != null)
            {
                // Unhooks CancelReJoin before closing the box, so that closing it after a
                // successful join does not drop the connection.
                reJoinIB.E_OnClose -= CancelReJoin;
                reJoinIB.Close();
            }
            gh.Join_Net();
        }
    }

    void ReOpenGameHall()
    {
        if (NetManager.GetInstance().IsConnect())
        {
            // A server reopens the hall at once. A client starts the timed rejoin loop in Update
            // and waits for "[OKJoin]" in OnRead.
            if (NetManager.GetInstance().IsServer)
            {
                gh.Open_Net();
            }
            else if (NetManager.GetInstance().IsClient)
            {
                reJoinGame = true;
                NetManager.GetInstance().InitCallback();
                NetManager.GetInstance().De_Read = OnRead;
                if (reJoinIB == null)
                {
                    reJoinIB = UI_InfoBox.Create("加入主机游戏中", "正在尝试加入主机游戏...\n\n点击确定取消加入");
                    reJoinIB.E_OnClose += CancelReJoin;
                }
            }
        }
    }

    /// <summary>
    /// GDP按钮事件
    /// </summary>
    public void OnClickGDPButton()
    {
        // Sets the hall's default open value before opening it.
        UI_GameHall.defOpenValue = "gdp";
        OnClickStartGameButton();
    }

    /// <summary>
    /// 开始游戏按钮事件
    /// </summary>
    public void OnClickStartGameButton()
    {
        gh.Open();
        gh.SelectGameFile();
    }

    /// <summary>
    /// 游戏编辑器的事件
    /// </summary>
    public void OnClickGameEditor()
    {
        Scene.LoadScene("GameEditor_", 0.01f);
	}

	/// <summary>
	/// 游戏设置
	/// </summary>
	public void OnClickSetButton()
	{
		UI_SetMenu.Create ();
	}

    /// <summary>
    /// 退出游戏按钮事件
    /// </summary>
    public void OnClickQuitButton()
    {
        Application.Quit();
    }

    public static string ETName = "AG_EditorTutorial";

	/// <summary>
	/// 进去真正的游戏世界场景
	/// </summary>
    public void ToGameWorld()
    {
        // A false result means an unpack has started. ToGameWorld is passed as the callback, so it
        // runs again once unpacking finishes.
        if (!LoadGameFile (ToGameWorld)) 
        {
            return;
        }

        // The panel and directory list are built only on the first call. Later calls just show the
        // panel again.
        if (gip == null)
        {
            gip = UI_GameInfoPanel.Create();
            gip.nm.useNodeScale = false;

            DirectoryInfo di = new DirectoryInfo(Data.GameFilePath + "/官方");
            dis = di.GetDirectories();
            levelLoadIndex = 0;
            // Reordering happens only when there are at least as many directories as IDs. Example:
            // if the name ending with sortID[0] sits at index 5, dis[5] and dis[0] swap.
            if (dis.Length >= sortID.Length)
            {
                for (int i = 0; i < sortID.Length; i++)
                {
                    for (int j = 0; j < dis.Length; j++)
                    {
                        if (dis[j].Name.EndsWith(sortID[i]))
                        {
                            DirectoryInfo ddi = dis[j];
                            dis[j] = dis[i];
                            dis[i] = ddi;
                        }
                    }
                }
            }
            if (dis != null)
            {
                // Prepends the world and new-world folders at indexes 0 and 1, ahead of the sorted
                // directories.
                DirectoryInfo[] dis_ = new DirectoryInfo[dis.Length + 2];
                dis_[0] = new DirectoryInfo(Data.GameFilePath + "/官方/世界关卡/AG_World");
                dis_[1] = new DirectoryInfo(Data.GameFilePath + "/官方/新世界/AG_NewWorld");
                dis.CopyTo(dis_, 2);
                dis = dis_;
            }
            
            gip.E_OnSelect += OnSelectGameInfoBox;
        }
        else
        {
            gip.Show();
        }
        
    }

    /// <summary>
    /// Set once a start begins, so repeated selections cannot launch the game twice.
    /// </summary>
    bool isToGameWorld = false;

    Data.D_Void loadGameFileEndCallback;

    bool LoadGameFile(Data.D_Void callback)
    {
        // In the editor, no unpack check is done and the call always proceeds.
        if (!Application.isEditor)
        {
            if (!loadGameFileEnd)
            {
                // Unpacks when the stored version is older or when any of the three required level
                // folders is missing.
                if (luVer < Data.GetGameVer()
                    || !Directory.Exists(Data.GameFilePath + "/官方/世界关卡/AG_World")
                    || !Directory.Exists(Data.GameFilePath + "/自定义挑战/AG_CP")
                    || !Directory.Exists(Data.GameFilePath + "/官方/新世界/AG_NewWorld"))
                {
                    loadGameFileEnd = false;
                    if (ZipTool.unzipIB == null)
                    {
                        ZipTool.unzipIB = UI_InfoBox.Create("解压文件中...", "解压文件中，请稍后...");
                        ZipTool.unzipIB.SetMinShowTime(5);
                    }
                    // Only the latest requester is kept; an earlier pending callback is replaced.
                    loadGameFileEndCallback = callback;
                    StartCoroutine(LoadGameFileX());
                    return false;
                }
                else
                {
                    loadGameFileEnd = true;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 当用户选定游戏文件
    /// </summary>
    /// <param name="gib">ui游戏信息盒</param>
    void OnSelectGameInfoBox(UI_GameInfoBox gib)
    {
        StartGame(gib.gi);
    }

    void StartGame(GameInfo gi)
    {
        if (gi != null && !isToGameWorld)
        {
            isToGameWorld = true;
            GameWorld.ToGameWorld(gi.filePath, gi.fileName, GameLoadInfo.GameLoadMode.Game);
        }
    }

    void OnSelectBox(UI_SelectBox sb)
    {
        // The box value must be a string array of path then name; anything else is ignored.
        if (!(sb.GetValue() is string[]))
        {
            return;
        }
        string[] gameInfo = (string[])sb.GetValue();
        if (gameInfo.Length < 2)
        {
            return;
        }
        GameWorld.ToGameWorld(gameInfo[0], gameInfo[1], GameLoadInfo.GameLoadMode.Game);
    }

    public void OnClickCPButton()
    {
        // Starts the custom-challenge level once files are present, and is re-invoked by the
        // unpack callback otherwise.
        if (LoadGameFile(OnClickCPButton))
        {
            string filePath = Data.GameFilePath + "/自定义挑战";
            string fileName = "AG_CP";
            StartGame(GameInfo.Create(filePath + "/" + fileName));
        }
    }

    public void OnClickSteamButton()
    {
        // Opens the store page in the browser.
        Application.OpenURL("https://store.steampowered.com/app/913550/_/");
    }

    /// <summary>
    /// Opens the editor tutorial page in the browser.
    /// </summary>
    public void ToEditorTutorial()
    {
        Application.OpenURL("https://tutorial.example/editor");
    }

    public static void OnSelectLevel(GameInfo gi)
    {
        // Static entry that finds the menu by tag, then opens the hall and passes it the chosen
        // level. It does nothing if the menu or its hall is missing.
        GameObject go = GameObject.FindWithTag("UI_MainMenu");
        if (go != null)
        {
            UI_MainMenu mm = go.GetComponent<UI_MainMenu>();
            if (mm != null && mm.gh != null)
            {
                mm.gh.Open();
                mm.gh.SelectGameFileEnd(gi);
            }
        }
    }
}
