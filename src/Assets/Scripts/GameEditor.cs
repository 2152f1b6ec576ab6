/*
 * Runs the level editor scene and saves and loads its games. On Awake, GO does one of three
 * things: it loads a game directory, reloads the in-memory GameData left by a test run, or builds
 * a new game with one starter trigger and one level. Any of these is then handed to Game through
 * an event-driven load. Saving has two stages: SaveGame switches the mini-map camera and the edit
 * layer, then five frames later SaveGame_ fills metadata, snapshots the mini-map and writes every
 * GameData field as its own one-line JSON file. Loading scans a game directory once per field
 * type, matching file extensions to field names and checking that all files carry the same id.
 * Static flags and fields link these steps: isSaveGameStart, useAutoBackup, useXOperation, the XID
 * state and the cached test level and camera position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Reflection;

public class GameEditor: MonoBehaviour
{
    public static bool isTestMode                   = false;
    public static string loadFileName               = string.Empty;
    /// <summary>
    /// Camera position cached by SaveGame_ from the TestOrigin unit. GO moves the main camera there
    /// on the next editor start, then resets this to Data.NullVector2, which marks that no position
    /// is pending.
    /// </summary>
    public static Vector2 usePos                    = Data.NullVector2;
    /// <summary>
    /// Entry data set before the editor scene starts. GO moves it into entryData and replaces it
    /// with a fresh instance, so values set here affect only the next start.
    /// </summary>
    public static GameEditor.EditorData ed = new GameEditor.EditorData();
    public class EditorData
    {
        public float cameraOrthographicSize;
        public Vector2 cameraPos;
        public Rect levelDisplayArea;
        public string editorTutorial;

        /// <summary>
        /// Resets the view fields to zero and leaves editorTutorial as it is. A
        /// cameraOrthographicSize of zero makes GO skip restoring the entry view.
        /// </summary>
        public void Clear()
        {
            levelDisplayArea            = new Rect();
            cameraPos                   = new Vector2();
            cameraOrthographicSize      = 0.0f;
        }
    }

    /// <summary>
    /// Directory name of the game last loaded through LoadGame(filePath, fileName).
    /// </summary>
    public string fileName = string.Empty;

    public PlaceUnitControl puc;
    public PlaceUnitArray pua;
    public RectangularMarqueeTool rmt;
    public RenderTexture miniMapRT;
    public Camera miniMapCamera;
    public UI_MiniMap mm;

    /// <summary>
    /// Filled by GetInstance on the first lookup that finds the object.
    /// </summary>
    static GameEditor instance                      = null;

    Transform origin                                = null;
    /// <summary>
    /// Current edit depth, read and written only through the static Depth property.
    /// </summary>
    float depth                                     = 0;

    /// <summary>
    /// Current edit layer name, set through Layer, which also pushes it to EventManager and the
    /// walls.
    /// </summary>
    string layer                                    = null;

    /// <summary>
    /// Level id cached by SaveGame_ from the TestOrigin unit; GO selects that level on the next
    /// editor start and then clears it.
    /// </summary>
    public static string useLevelId                 = null;

    /// <summary>
    /// Raised at the start of LoadGame(GameData), before the current Game is deleted.
    /// </summary>
    public event Data.D_Void E_OnLoadGameStart;
    /// <summary>
    /// Raised after Game.Create, deferred through Invoke so listeners run outside the data-load
    /// callback.
    /// </summary>
    public static event Data.D_Void E_OnLoadGameEnd;
    public static event Data.D_Void E_OnSaveGame;
    public static event Data.D_Void E_OnSaveGameEnd;

    //1.241
    public static string loadFilePath           = null;
    /// <summary>
    /// saveFileName and saveFilePath carry the arguments of SaveGame across the five-frame delay to
    /// SaveGame_T; SaveGame_ clears both.
    /// </summary>
    static string saveFileName                  = null;
    static string saveFilePath                  = null;
    /// <summary>
    /// Culling mask the mini-map camera had before SaveGame changed it; SaveGame_ restores it.
    /// </summary>
    static int miniMapCameraDefCullingMask      = 0;//EditorCameraUpdate
    /// <summary>
    /// Layer that was active before SaveGame switched to Unit; SaveGame_ restores it.
    /// </summary>
    static string saveLayer                     = null;//GameSaveSetLayerTemp
    /// <summary>
    /// Set once a tutorial runs, so F12 cannot start it again in the same editor session.
    /// </summary>
    private bool isRunEditorTutorial            = false;
    /// <summary>
    /// Record of tutorials already shown, loaded in GO under the key [EditorTutorialData] and saved
    /// again when a tutorial runs.
    /// </summary>
    private EditorTutorial.EditorTutorialData etd = null;
    private EditorData entryData                = null;//编辑器入口（SK_ToEditor）的数据，只用于这次打开

    /// <summary>
    /// Id read from the first game file that carried one during GameFileToGameData; every later
    /// file must carry the same id.
    /// </summary>
    static string XID                           = null;
    static Data.D_Void bu                       = null;

    /// <summary>
    /// Lazily finds the GameObject named GameEditor and caches its component. It returns null while
    /// no such object exists, and the static members that dereference the result, such as Depth and
    /// Layer, then throw NullReferenceException.
    /// </summary>
    public static GameEditor GetInstance()
    {
        if (instance == null && GameObject.Find("GameEditor"))
        {
            instance = GameObject.Find("GameEditor").GetComponent<GameEditor>();
        }
        return instance;
    }

    /// <summary>
    /// Returns the Origin(Clone) object already in the scene, or creates one from Editor/Origin
    /// under this transform. The result is cached, and Unity's overloaded null check makes the
    /// cache refresh after that object is destroyed.
    /// </summary>
    public Transform Origin
    {
        get
        {
            if (origin == null)
            {
                if (GameObject.Find("Origin(Clone)"))
                {
                    origin = GameObject.Find("Origin(Clone)").transform;
                }
                else
                {
                    origin = OBJ.Create("Editor/Origin", transform).transform;
                }
            }
            return origin;
        }
    }

    /// <summary>
    /// Static access to the instance depth. Setting it also forwards the value to
    /// EventManager.SetDepth, so both stay in step.
    /// </summary>
    public static float Depth
    {
        get
        {
            return GetInstance().depth;
        }
        set
        {
            GetInstance().depth = value;
            EventManager.SetDepth(value);
        }
    }

    //1.241
    public static string Layer
    {
        get
        {
            return GetInstance().layer;
        }
        // Stores the name, forwards it to EventManager and moves every object in LevelManager.Wall
        // onto the layer with that name, so the walls follow the edit layer.
        set
        {
            GetInstance().layer = value;
            EventManager.SetLayer(value);
            for (int i = 0; i < LevelManager.Wall.Length; i++)
            {
                LevelManager.Wall[i].gameObject.layer = LayerMask.NameToLayer(value);
            }
        }
    }

    /// <summary>
    /// Static shorthand for the GameData singleton. Assigning it replaces the singleton through
    /// GameData.SetInstance, which is how CreateGame, LoadGame and SaveGame_ swap the current data.
    /// </summary>
    static GameData gd
    {
        get
        {
            return GameData.GetInstance();
        }
        set
        {
            GameData.SetInstance(value);
        }
    }

    /// <summary>
    /// Builds a blank game in memory. Data events are closed while every array is created and
    /// reopened just before the load. The game gets one trigger that runs
    /// SystemFunction.CreatePlayerUnit on Game.E_GameStart, and one level holding a single Origin
    /// unit at the zero position, sized 64 by 64.
    /// </summary>
    public void CreateGame()//新建游戏
    {
        Debug.Log("新建游戏");
        EventManager.CloseDataEvent();
        gd                                          = GameData.Create();
        gd.idd                                      = new IDData();//id数据
        gd.ada                                      = new AnimationDataArray();//动画数据
        gd.gid                                      = new GameInfoData();//游戏信息
        //1.241
        if (User.GetUserInfo() != null)
        {
            gd.gid.author                           = User.GetUserInfo().name;
        }
        gd.egid                                     = new ExtendedGameInfoData();
        gd.aada                                     = new AttributeAssociationDataArray();
        gd.lda                                      = new LevelDataArray();//关卡数据
        gd.uda                                      = new UnitDataArray();//单位数据
        gd.sda                                      = new SkillDataArray();//技能数据
        gd.ida                                      = new ItemDataArray();//道具数据
        gd.gbda                                     = new GameBackgroundDataArray();//游戏背景数据
        gd.spda                                     = new SpriteDataArray();//贴图数据
        gd.tda                                      = new TriggerDataArray();//触发器数据
        gd.auda                                     = new AudioDataArray();//音频数据
        gd.gatd                                     = new GameAttributeData();
        //游戏初始化：创建玩家单位
        TriggerData td                              = new TriggerData();//触发器数据
        td.name                                     = "游戏初始化";
        td.eventData                                = new EventDataArray();
        FunctionData fd1                            = new FunctionData();
        // Type E marks this FunctionData as the trigger's event; the action below uses type A.
        fd1.type                                    = "E";
        fd1.declaringType                           = typeof(Game).Name;
        fd1.name                                    = "E_GameStart";
        td.eventData.fdArray                        = new FunctionData[] { fd1 };
        Type t1                                     = typeof(SystemFunction);
        // The action is found by name through reflection, and fd2.Set reads it from this
        // MethodInfo.
        MethodInfo mi                               = t1.GetMethod("CreatePlayerUnit");
        td.actionData                               = new ActionDataArray();
        FunctionData fd2                            = new FunctionData();
        fd2.type                                    = "A";
        fd2.Set(mi);
        td.actionData.fdArray                       = new FunctionData[] { fd2 };
        gd.tda.AddData(td);
        // Loads the data once with the argument true before the level is added; LoadGame later
        // calls LoadData(false) on the complete set.
        gd.LoadData(true);

        //添加新关卡
        LevelData ld                                = new LevelData();
        ld.isInit                                   = true;
        ld.name                                     = "Level - 1";
        PlaceUnitData pud                           = new PlaceUnitData();
        pud.type                                    = "Origin";
        // The Origin unit takes a new id from the UnitData id sequence.
        pud.ID                                      = Tool.GetID(typeof(UnitData));
        pud.pos                                     = VectorData.Create(Vector3.zero);
        pud.rotate                                  = VectorData.Create(Vector3.zero);
        pud.size                                    = VectorData.Create(new Vector2(64f, 64f));
        ld.puda                                     = new PlaceUnitDataArray();
        ld.puda.pudArray                            = new PlaceUnitData[] { pud };
        gd.lda.AddData(ld);
        EventManager.OpenDataEvent();

        LoadGame(gd);
    }

    public void LoadInternalGame(string name)
    {
    }

    /// <summary>
    /// Recursively deletes the directory filePath/fileName; a missing directory is ignored.
    /// </summary>
    public void DeleteGame(string filePath, string fileName)
    {
        DirectoryInfo dir = new DirectoryInfo(filePath + "/" + fileName);
        if (dir.Exists == true)
        {
            dir.Delete(true);
        }
    }

    /// <summary>
    /// Reads a game directory through GameFileToGameData and loads it. If the read fails or returns
    /// null, it shows an info box and the current game stays in place. The file name is set on
    /// gd.gid after LoadGame returns, because LoadGame only starts the event-driven load.
    /// </summary>
    public void LoadGame(string filePath, string fileName)//载入游戏
    {
        Debug.Log("载入游戏");
        gd                                          = GameFileToGameData(filePath, fileName);
        if (gameFileToGameDataSuccess == false || gd == null)
        {
            UI_InfoBox.Create("载入失败！", "游戏文件不完整！");
            return;
        }
        this.fileName                               = fileName;
        LoadGame(gd);
        gd.gid.SetFileName(fileName);
    }

    /// <summary>
    /// Listeners get E_OnLoadGameStart, then the running Game is deleted. LoadGameEnd is hooked to
    /// the data's E_OnLoadAllDataEnd before LoadData(false) is called, so the end event is not
    /// missed. Null data is ignored and raises no events.
    /// </summary>
    public void LoadGame(GameData gd)
    {
        if (gd == null)
        {
            return;
        }

        if (E_OnLoadGameStart != null)
        {
            E_OnLoadGameStart();
        }

        Game.Delete();
        gd.E_OnLoadAllDataEnd += LoadGameEnd;
        gd.LoadData(false);
    }

    /// <summary>
    /// Unhooks itself first, so a later load of the same GameData does not call it twice. It then
    /// builds the Game from gd and defers the E_OnLoadGameEnd broadcast through Invoke.
    /// </summary>
    void LoadGameEnd()
    {
        gd.E_OnLoadAllDataEnd -= LoadGameEnd;
        Game.Create(gd);

        this.Invoke("LoadGameEndEventSending", 0.0f);
    }

    void LoadGameEndEventSending()
    {
        if (E_OnLoadGameEnd != null)
        {
            E_OnLoadGameEnd();
        }
    }

    static void SaveGameEndEventSending()
    {
        if (E_OnSaveGameEnd != null)
        {
            E_OnSaveGameEnd();
        }
    }

    /// <summary>
    /// True from SaveGame until SaveGame_ finishes; any SaveGame call in between returns without
    /// effect.
    /// </summary>
    static bool isSaveGameStart                     = false;//1.241
    public static bool IsSaveGameStart
    {
        get
        {
            return isSaveGameStart;
        }
    }

    /// <summary>
    /// First stage of a save. It records the target, makes the mini-map camera render only the
    /// Default and Unit layers and sets the edit layer to Unit. It then waits five frames before
    /// SaveGame_T, so the camera renders with the new mask before the texture is read. A second
    /// call while a save is pending returns at once.
    /// </summary>
    public static void SaveGame(string fileName, string savePath = null)
    {
        if (isSaveGameStart)
        {
            return;
        }
        isSaveGameStart                             = true;

        saveFileName                                = fileName;
        saveFilePath                                = savePath;

        saveLayer                                   = Layer;
        Camera emmc                                 = GetInstance().miniMapCamera;
        miniMapCameraDefCullingMask                 = emmc.cullingMask;
        // Example: if Default is layer 0 and Unit is layer 8, the mask is 1 | 256 = 257.
        emmc.cullingMask                            = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Unit");
        Layer                                       = "Unit";

        Timer.Create_DelayFrame((Data.D_Void)SaveGame_T, 5);
    }

    /// <summary>
    /// Second stage, run by the frame timer. For an auto backup the files go to
    /// Data.GameFileSavePath_AutoBackup, and the original target is passed on as reSavePath so the
    /// game's recorded path does not move to the backup folder. useAutoBackup is cleared only after
    /// SaveGame_ returns, because SaveGame_, JsonToGameFile and Backups all read it.
    /// </summary>
    private static void SaveGame_T()
    {
        string ruSavePath                           = null;
        if (useAutoBackup)
        {
            ruSavePath                              = saveFilePath;
            saveFilePath                            = Data.GameFileSavePath_AutoBackup;
            UnityEngine.Debug.Log(ruSavePath+"____"+saveFilePath);
        }
        SaveGame_(saveFileName, saveFilePath, ruSavePath);

        useAutoBackup                               = false;
    }

    /// <summary>
    /// Set by callers before SaveGame to request an auto backup; SaveGame_T clears it after the
    /// save.
    /// </summary>
    public static bool useAutoBackup                = false;//自动备份
    /// <summary>
    /// Reused buffer for filtering attribute associations in SaveGame_, cleared on each save.
    /// </summary>
    private static List<AttributeAssociationData> aadList = new List<AttributeAssociationData>();
    //1.241
    public static void SaveGame_(string fileName, string savePath = null, string reSavePath = null)
    {
        // With no data, or empty data, a fresh GameData is created, so the save still writes a
        // full set of files.
        if (gd == null || gd.IsNullData())
        {
            gd                                      = GameData.Create();
        }

        if (E_OnSaveGame != null)
        {
            E_OnSaveGame();
        }

        // The id is created once and kept across saves. gid.id mirrors it, and GameDataToJson
        // stamps it into every file, where the loader checks it.
        if (gd.egid.id == null)
        {
            gd.egid.id                              = Tool.GetGuid(null);
        }

        gd.gid.id                                   = gd.egid.id;
        // openView is false only when the player editor permission is None.
        gd.gid.openView                             = gd.Gatd.pep == GameAttributeData.PlayerEditorPermission.None ? false : true;
        // Encryption is on unless the game attributes set noEncryption; JsonToGameFile reads this
        // static flag later.
        useXOperation                               = GameData.GetInstance().Gatd.noEncryption ? false : true;
        if (useXOperation == true)
        {
            gd.gid.mVer                             = 1.241f;
        }
        if (gd.gid.user == null && User.GetUserInfo() != null)
        {
            gd.gid.user                             = User.GetUserInfo().id;
        }
        // Each save raises the stored version by one.
        gd.gid.ver                                  += 1;
        // A failure to read the game version is ignored and leaves gVer unchanged.
        try
        {
            gd.gid.gVer                             = Data.GetGameVer();
        }
        catch (Exception)
        {
        }

        // Star data from the editor UI is stored before the level data is saved below.
        UI_GameEditor.GetInstance().gi.SaveStarData();//保存星星数据

        gd.gid.SetFileName(fileName);
        gd.od                                       = new OriginData();
        // Records the Origin unit's local position, or zero when no Origin unit is found.
        PlaceUnit po                                = PlaceUnitManager.GetPlaceUnit_Type("Origin");
        if (po)
        {
            gd.od.originPos                         = VectorData.Create(po.transform.localPosition);
        }
        else
        {
            gd.od.originPos                         = VectorData.Create(Vector3.zero);
        }
        //缓存编辑位置
        PlaceUnit tpo                               = PlaceUnitManager.GetPlaceUnit_Type("TestOrigin");
        // When a TestOrigin unit exists, its level id and world position go into the static
        // useLevelId and usePos, which GO uses to restore the view the next time the editor opens.
        if (tpo != null)
        {
            UnityEngine.Debug.Log("不空");
            useLevelId                              = tpo.GetLevel().ld.id;
            usePos                                  = (Vector2)tpo.transform.position;
        }
        //存最终数据
        gd.lda.Save();//先存关卡数据，再存其它，这样作为文件名（url）的其它依赖数据就会存放到指定的地方
        // Keeps only associations whose oada holds a value, so empty entries are not written.
        // Example: of three entries, if the second has a null oada, the saved array has two.
        aadList.Clear();
        for (int i = 0; i < gd.aada.aads.Length; i++)
        {
            if (gd.aada.aads[i].oada != null && gd.aada.aads[i].oada.IsNullValue() == false)
            {
                aadList.Add(gd.aada.aads[i]);
            }
        }
        gd.aada.aads                                = aadList.ToArray();
        if (savePath == null)
        {
            if (gd.gid.GetFilePath() != null && gd.gid.GetFilePath() != string.Empty)
            {
                savePath                            = gd.gid.GetFilePath();
            }
            else
            {
                savePath                            = Data.GameFileSavePath;
            }
        }

        //1.241
        //小地图
        if (gd.egid.useMiniMap && GetInstance())
        {
            // The render texture is made active so ReadPixels copies from it. The previous active
            // texture is restored after the PNG is encoded, and the temporary Texture2D is
            // destroyed at once.
            RenderTexture mmrt                      = GetInstance().miniMapRT;
            gd.egid.miniMapWidth                    = mmrt.width;
            gd.egid.miniMapHeight                   = mmrt.height;
            RenderTexture ort                       = RenderTexture.active;
            RenderTexture.active                    = mmrt;
            Texture2D t                             = new Texture2D(mmrt.width, mmrt.height, TextureFormat.RGBA32, false);
            t.ReadPixels(new Rect(0, 0, mmrt.width, mmrt.height), 0, 0);
            gd.egid.miniMapData                     = t.EncodeToPNG();
            UnityEngine.Object.Destroy(t);
            t                                       = null;
            RenderTexture.active                    = ort;
        }
        else
        {
            // Without the mini-map option, or when GetInstance finds no editor object, stored
            // mini-map bytes are cleared.
            gd.egid.miniMapData                     = null;
        }

        GameEditor.JsonToGameFile(savePath, fileName, GameDataToJson(gd));
        if (useAutoBackup == true)
        {
            UI_Aikesi.Instance.SetTextContent(new UI_Aikesi.TextContent("自动备份结束！", 4.0f));
        }
        else
        {
            UI_Aikesi.Instance.SetTextContent(new UI_Aikesi.TextContent("保存游戏结束！", 4.0f));
        }
        // Clears the pending state and releases the SaveGame guard, then restores the camera mask
        // and layer captured in SaveGame.
        saveFileName                                = null;
        saveFilePath                                = null;

        isSaveGameStart                             = false;

        GetInstance().miniMapCamera.cullingMask     = miniMapCameraDefCullingMask;
        Layer                                       = saveLayer;

        if (reSavePath != null)
        {
            gd.gid.SetFilePath(reSavePath);
        }
        else
        {
            gd.gid.SetFilePath(savePath);
        }

        // A pending copy source is copied into the saved game folder and then set to null, so the
        // copy happens once.
        if (gd.gid.GetCopyFilePath() != null)
        {
            Debug.Log(gd.gid.GetCopyFilePath()+"___"+gd.gid.GetFileFullPath());
            FileManager.CopyDir(gd.gid.GetCopyFilePath(), gd.gid.GetFileFullPath(), true);
            gd.gid.SetCopyFilePath(null);
        }

        SaveGameEndEventSending();
    }

    /// <summary>
    /// Subscribes while enabled and unsubscribes on disable, so a disabled editor ignores level
    /// selection.
    /// </summary>
    void OnEnable()
    {
        EventManager.E_SelectLevel                  += OnSelectLevel;
    }
    void OnDisable()
    {
        EventManager.E_SelectLevel                  -= OnSelectLevel;
    }

    /// <summary>
    /// Writes the current depth and layer back through their setters, so EventManager and the walls
    /// get them again after a level change.
    /// </summary>
    void OnSelectLevel(Level level)
    {
        Depth                                       = depth;
        Layer                                       = layer;
    }

    /// <summary>
    /// Per-frame shortcuts: F11 opens the game attribute editor, F12 the editor tutorial and Esc
    /// toggles the menu. The arrow keys change Depth while no node manager or UI window is open.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F11))
        {
            UI_GameEditor.GetInstance().oae.SetInit(new GameAttributeData());//游戏属性显示修改窗口
            UI_GameEditor.GetInstance().oae.Set(GameData.GetInstance().Gatd, null);
        }
        if (Input.GetKeyDown(KeyCode.F12))
        {
            RunEditorTutorial();
        }
        if (XInput.IsPressEscKey())
        {
            // Esc closes an open menu when at most one node manager is open; otherwise it opens
            // the menu only when no node manager and no UI window is open.
            if (UI_Menu.Instance && UI_Menu.Instance.gameObject.activeSelf && UI_NodeManager.NMCount <= 1)
            {
                UI_Menu.Instance.Close();
            }
            else if (UI_NodeManager.NMCount <= 0 && UIManager.GetUICount() <= 0)
            {
                UI_Menu.Create();
            }
        }

        if (UI_NodeManager.NMCount <= 0 && UIManager.GetUICount() <= 0)
        {
            if (XInput.IsPressKey(KeyCode.LeftArrow))
            {
                // Left raises the depth by one and Right lowers it, on each frame XInput reports
                // the key as pressed.
                Depth++;
            }
            else if (XInput.IsPressKey(KeyCode.RightArrow))
            {
                Depth--;
            }
        }
    }

    /// <summary>
    /// Runs a tutorial at most once per editor session. The tutorial named in entryData wins over
    /// the one in the game's editor attributes. entryData is set in GO, so this needs Awake to have
    /// run. The record is saved under [EditorTutorialData], which GO checks with etd.Get on later
    /// opens to choose between the F12 hint and running the tutorial.
    /// </summary>
    void RunEditorTutorial()
    {
        if (isRunEditorTutorial == true)
        {
            return;
        }
        string editorTutorial                       = string.IsNullOrEmpty(entryData.editorTutorial) ? GameData.GetInstance().Gatd.ead.editorTutorial : entryData.editorTutorial;
        if (editorTutorial != null)
        {
            UI_Aikesi.Instance.Clear();
            EditorTutorial.Run(editorTutorial);
            isRunEditorTutorial                     = true;
            //保存状态
            if (etd != null)
            {
                etd.Add(gd);
                InternalData.Save("[EditorTutorialData]", etd);
            }
        }
    }

    /// <summary>
    /// Setup runs in Awake, which Unity calls before any Start in the scene.
    /// </summary>
    void Awake()
    {
        GO();
    }

    /// <summary>
    /// On the first run only, asks whether to open the editor tutorial. The [ET] key is stored
    /// right away, so the prompt does not return whatever the answer.
    /// </summary>
    void Start()
    {
        if (InternalData.IsExists("[ET]") == false)
        {
            UI_Confirmed.Create("查看编辑器教程？", 
                "欢迎来到关卡编辑器\n你是否需要查看编辑器教程？",
                ET);
            InternalData.Save("[ET]", true);
        }
        MusicManager.ClearAll();
    }

    /// <summary>
    /// Confirm callback that opens the tutorial video page in the browser.
    /// </summary>
    void ET()
    {
        Application.OpenURL("https://video.example/editor-tutorial");
    }

    /// <summary>
    /// Chooses how the editor starts. A pending loadFilePath is split into parent folder and
    /// directory name, loaded, then cleared; if that directory is missing, the method returns with
    /// nothing loaded. Otherwise, GameData from a test run or marked as an editor level is
    /// reloaded, and the cached level, camera position, entry view and tutorial are restored. In
    /// every other case a new game is created.
    /// </summary>
    void GO()
    {
        Data.ResolutionData rData                  = Data.GetResolutionData();
        Data.SetResolution(rData);

        EventManager.OpenDataEvent();
        entryData                                   = ed;
        ed                                          = new EditorData();

        if (loadFilePath != null)
        {
            DirectoryInfo dir                       = new DirectoryInfo(loadFilePath);
            if (dir.Exists == false)
            {
                return;
            }
            Debug.Log(dir.Parent.FullName+"__"+dir.Name);
            LoadGame(dir.Parent.FullName, dir.Name);
            loadFilePath                            = null;
            return;
        }

        if (gd != null)
        {
            if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Test || gd.Gatd.ead.isEditorLevel == true)
            {
                Debug.Log("载入游戏");
                gd.Init();
                LoadGame(gd);
                // Cached by SaveGame_ from the TestOrigin unit; used and cleared here.
                if (useLevelId != null)
                {
                    LevelManager.SelectLevel(LevelManager.GetLevel(useLevelId));
                    useLevelId                      = null;
                }
                if (usePos != Data.NullVector2)
                {
                    Camera.main.transform.position  = new Vector3(usePos.x, usePos.y, Camera.main.transform.position.z);
                    usePos                          = Data.NullVector2;
                }
                // Applied after usePos, so the entry view wins; a size of zero or less leaves the
                // camera as it is.
                if (entryData.cameraOrthographicSize > 0)//编辑器入口的视图
                {
                    Camera.main.orthographicSize    = entryData.cameraOrthographicSize;
                    Camera.main.transform.position  = new Vector3(entryData.cameraPos.x, entryData.cameraPos.y, Camera.main.transform.position.z);
                }
                //教程
                EditorAttributeData ead             = GameData.GetInstance().Gatd.ead;
                // Tutorial handling runs only when the entry data or the game attributes name a
                // tutorial. A missing record starts empty, and etd.Get then decides between
                // showing the F12 hint and starting the tutorial now.
                if (!string.IsNullOrEmpty(entryData.editorTutorial) || (ead.editorTutorial != null && ead.editorTutorial != string.Empty))
                {
                    etd                             = InternalData.Load<EditorTutorial.EditorTutorialData>("[EditorTutorialData]");
                    if (etd == null)
                    {
                        etd                         = new EditorTutorial.EditorTutorialData();
                    }
                    if (etd.Get(gd))
                    {
                        UI_Aikesi.Instance.AddTextContent("按下 [F12] 查看教程", 10.0f, false);
                    }
                    else
                    {
                        RunEditorTutorial();
                    }
                }

                return;
            }
        }
        CreateGame();
    }

    //1.241
    /// <summary>
    /// 游戏数据转Json
    /// </summary>
    /// <returns></returns>
    public static GameJson[] GameDataToJson(GameData gd)
    {
        // Makes one entry per public field of the GameData, at the same index as the field. Fields
        // marked JsonIgnore leave a null slot, which JsonToGameFile skips. Each entry wraps the
        // field value in a JsonData stamped with gd.gid.id and is keyed by the field's type name
        // and its suffix.
        FieldInfo[] fi                              = gd.GetType().GetFields();

        GameJson[] gjson                            = new GameJson[fi.Length];

        for (int i = 0; i < fi.Length; i++)
        {
            JsonIgnoreAttribute[] jia               = (JsonIgnoreAttribute[])fi[i].GetCustomAttributes(typeof(JsonIgnoreAttribute), false);
            if (jia != null && jia.Length > 0)
            {
                continue;
            }
            JsonData jData                          = JsonData.Create(fi[i].GetValue(gd));
            jData.id                                = gd.gid.id;
            gjson[i]                                = new GameJson();
            gjson[i].name                           = fi[i].FieldType.ToString();
            gjson[i].suffix                         = GetTypeSuffix(fi[i].FieldType.ToString());
            gjson[i].json                           = XJson.ToJson(jData);
        }
        return gjson;
    }

    /// <summary>
    /// Serializes every public field, with no JsonIgnore filter, into a string array in field
    /// order. This is the layout the string[] JsonToGameFile overload writes and GameFileToData_X
    /// reads line by line.
    /// </summary>
    public static string[] GameDataToJson_X(GameData gd)
    {
        FieldInfo[] fi                              = gd.GetType().GetFields();

        string[] jl                                 = new string[fi.Length];

        int index                                   = 0;
        for (int i = 0; i < fi.Length; i++)
        {
            JsonData jData                          = JsonData.Create(fi[i].GetValue(gd));
            jl[index]                               = XJson.ToJson(jData);
            index                                   += 1;
        }
        return jl;
    }

    /// <summary>
    /// Copies a game folder into Data.GameFileBackupsPath, named one above the highest numeric
    /// folder name. Names that are not integers are skipped through the caught parse error. When
    /// the folder count reaches 30, the lowest-numbered folder is deleted first; example: folders 3
    /// to 32 make 30, so 3 is deleted and the copy goes to 33. With no numeric folders the copy
    /// goes to 1. Nothing happens in the Unity editor or during an auto backup.
    /// </summary>
    public static void Backups(DirectoryInfo dir)//备份存档
    {
        if (Application.isEditor || useAutoBackup == true)//编辑器状态不处理
        {
            return;
        }

        DirectoryInfo bdir                          = new DirectoryInfo(Data.GameFileBackupsPath);
        if (bdir.Exists == false)
        {
            bdir.Create();
        }
        //用数字来判断最大值和最小值
        DirectoryInfo[] bDirs                       = bdir.GetDirectories();
        int minDigit                                = 0;
        int maxDigit                                = 0;
        bool hasDigitDir                            = false;
        for (int i = 0; i < bDirs.Length; i++)
        {
            try
            {
                int dig                             = int.Parse(bDirs[i].Name);
                // The !hasDigitDir test makes the first parsed number both the minimum and the
                // maximum, since both start at 0.
                if (dig < minDigit || !hasDigitDir)//第一个数是最小值
                {
                    minDigit                        = dig;
                    bdir                            = bDirs[i];
                }
                if (dig > maxDigit || !hasDigitDir)
                {
                    maxDigit                        = dig;
                }
                hasDigitDir                         = true;
            }
            catch
            {
            }
        }

        if (hasDigitDir && bdir != null && bDirs.Length >= 30)//最大能存储30个存档
        {
            bdir.Delete(true);//移除最小值
        }

        CopyDir(dir.FullName, Data.GameFileBackupsPath + "/" + (maxDigit + 1).ToString());//拷贝文件到备份目录
    }

    /// <summary>
    /// 复制文件夹及文件
    /// </summary>
    /// <param name="fromDir"></param>
    /// <param name="toDir"></param>
    public static void CopyDir(string fromDir, string toDir)
    {
        // Copies only the files directly inside fromDir, not subfolders. A missing source does
        // nothing, and File.Copy throws if toDir already holds a file of the same name.
        if (!Directory.Exists(fromDir))
            return;
        if (!Directory.Exists(toDir))
        {
            Directory.CreateDirectory(toDir);
        }
        string[] files                              = Directory.GetFiles(fromDir);
        foreach (string formFileName in files)
        {
            string fileName                         = Path.GetFileName(formFileName);
            string toFileName                       = Path.Combine(toDir, fileName);
            File.Copy(formFileName, toFileName);
        }
    }

    //存Json到文件
    public static void JsonToGameFile(string path, string fileName, GameJson[] jsonArray)
    {
        // The prefix is added only when it appears nowhere in the name.
        if (fileName.IndexOf(Data.GameFilePrefix) < 0)
        {
            fileName                                = Data.GameFilePrefix + fileName;//加上前缀
        }
        DirectoryInfo dir                           = new DirectoryInfo(path + "/" + fileName);//创建文件目录
        if (dir.Exists == false)
        {
            dir.Create();
        }
        // The backup runs before the new files are written, so it holds the previous save.
        Backups(dir);//打包成备份文件

        Debug.Log("存数据开始！");
        // Each GameJson becomes its own file holding one line of JSON, encrypted with
        // XJson.XEncrypt when useXOperation is set. Null slots and entries without a suffix are
        // skipped. GameFileToData reads back only this first line.
        for (int i = 0; i < jsonArray.Length; i++)
        {
            if (jsonArray[i] == null)
            {
                continue;
            }
            if (jsonArray[i].suffix != null)
            {
                // Example: name LevelDataArray with suffix .lda writes LevelDataArray.lda in the
                // game folder.
                StreamWriter sw                     = new StreamWriter(dir.FullName + "/" + jsonArray[i].name + jsonArray[i].suffix);
                if (useXOperation == true)
                {
                    sw.WriteLine(XJson.XEncrypt(jsonArray[i].json));
                }
                else
                {
                    sw.WriteLine(jsonArray[i].json);
                }
                Debug.Log("数据 [" + jsonArray[i].suffix + "] 存储完成！");
                sw.Close();
            }
        }
        Debug.Log("存数据完成！");
    }

    /// <summary>
    /// Writes all strings as lines of one file, fileName plus Data.GameFileSuffix, directly under
    /// path, with no backup, prefix or encryption.
    /// </summary>
    public static void JsonToGameFile(string path, string fileName, string[] jsonArray)//废弃的暂存占位函数
    {
        Debug.Log("寻找目录！");
        DirectoryInfo dir                           = new DirectoryInfo(path + "/");//创建文件目录
        if (dir.Exists == false)
        {
            dir.Create();
        }

        Debug.Log("存数据开始！");
        StreamWriter sw                             = new StreamWriter(path + "/" + fileName + Data.GameFileSuffix);
        for (int i = 0; i < jsonArray.Length; i++)
        {
            sw.WriteLine(jsonArray[i]);
            Debug.Log("数据" + i + "存储完成！");
        }
        sw.Close();
        UI_Aikesi.Instance.SetTextContent(new UI_Aikesi.TextContent("保存游戏结束！", 4.0f));
        Debug.Log("存数据完成！");
    }

    /// <summary>
    /// Maps a GameData field type name to a dot plus the field name; LoadTypeSuffixDic fills it
    /// once.
    /// </summary>
    private static Dictionary<string, string> typeSuffixDic = new Dictionary<string, string>();

    /// <summary>
    /// Set to false when any file line fails to parse or the whole read throws; LoadGame(filePath,
    /// fileName) checks it after GameFileToGameData.
    /// </summary>
    public static bool gameFileToGameDataSuccess    = true;

    /// <summary>
    /// Whether saved files are encrypted; SaveGame_ sets it from the game attributes before
    /// writing.
    /// </summary>
    public static bool useXOperation                = true;

    /// <summary>
    /// Rebuilds a GameData from a game directory by reading each field type with GameFileToData.
    /// When fileName is null, the part of path after the last slash becomes the name; example:
    /// a/b/Game gives path a/b and name Game. Item, background, sprite and audio arrays default to
    /// empty when their files are missing. The XID state is reset first, and mismatched ids raise
    /// an exception that is shown in an info box.
    /// </summary>
    public static GameData GameFileToGameData(string path, string fileName = null)//返回null表示失败
    {
        try
        {
            gameFileToGameDataSuccess                = true;
            if (fileName == null && path.LastIndexOf('/') >= 0)
            {
                fileName                            = path.Substring(path.LastIndexOf('/') + 1, path.Length - path.LastIndexOf('/') - 1);
                path                                = path.Substring(0, path.LastIndexOf('/'));
            }
            DirectoryInfo dir;
            if (fileName == null)
            {
                dir                                 = new DirectoryInfo(path);//创建文件目录
            }
            else
            {
                dir                                 = new DirectoryInfo(path + "/" + fileName);//创建文件目录
            }

            if (dir.Exists == false)
            {
                return null;
            }
            GameData gd                             = GameData.Create();
            
            XID                                     = null;
            XIDMatching                             = true;
            XIDindex                                = 0;
            gd.egid                                 = GameFileToData<ExtendedGameInfoData>(path, fileName);
            gd.gid                                  = GameFileToData<GameInfoData>(path, fileName);
            gd.idd                                  = GameFileToData<IDData>(path, fileName);
            gd.od                                   = GameFileToData<OriginData>(path, fileName);
            gd.aada                                 = GameFileToData<AttributeAssociationDataArray>(path, fileName);
            gd.uda                                  = GameFileToData<UnitDataArray>(path, fileName);
            gd.ada                                  = GameFileToData<AnimationDataArray>(path, fileName);
            gd.lda                                  = GameFileToData<LevelDataArray>(path, fileName);
            gd.sda                                  = GameFileToData<SkillDataArray>(path, fileName);
            gd.ida                                  = GameFileToData<ItemDataArray>(path, fileName);
            if (gd.ida == null)//兼容1.2.4版本
            {
                gd.ida                              = new ItemDataArray();
            }
            gd.gbda                                 = GameFileToData<GameBackgroundDataArray>(path, fileName);
            if (gd.gbda == null)
            {
                gd.gbda                             = new GameBackgroundDataArray();
            }
            gd.tda                                  = GameFileToData<TriggerDataArray>(path, fileName);
            gd.spda                                 = GameFileToData<SpriteDataArray>(path, fileName);
            if (gd.spda == null)//兼容1.2.5
            {
                gd.spda                             = new SpriteDataArray();
            }
            gd.gatd                                 = GameFileToData<GameAttributeData>(path, fileName);
            gd.auda                                 = GameFileToData<AudioDataArray>(path, fileName);
            if (gd.auda == null)//兼容
            {
                gd.auda                             = new AudioDataArray();
            }
            // Throws when ids were found but did not all agree, or when a file without an id was
            // read before the first file that had one.
            if (XID != null && XIDMatching == false)//必须要XID相等
            {
                throw new Exception("数据不匹配");
            }

            // File name and path are recorded so a later SaveGame_ with no savePath writes back to
            // the same folder.
            gd.gid.SetFileName(fileName);
            gd.gid.SetFilePath(path);//设置游戏文件路径
            return gd;
        }
        catch (Exception e)
        {
            gameFileToGameDataSuccess               = false;
            UI_InfoBox.Create("游戏文件转化游戏数据失败！", e.Message);
            Debug.LogError("游戏文件转化为游戏数据时发生错误：" + e);
            return null;
        }
    }

    //类型名字转后缀
    public static string GetTypeSuffix(string typeName)
    {
        // Returns the suffix for a full type name, or null for value types and for types that are
        // not GameData fields.
        LoadTypeSuffixDic();
        if (typeSuffixDic.ContainsKey(typeName))
        {
            return typeSuffixDic[typeName];
        }
        return null;
    }
    /// <summary>
    /// Fills the map once from GameData's public reference-type fields. When two fields share a
    /// type, the first field's name wins.
    /// </summary>
    private static void LoadTypeSuffixDic()
    {
        if (typeSuffixDic.Count > 0)
        {
            return;
        }
        typeSuffixDic.Clear();
        FieldInfo[] fi                              = typeof(GameData).GetFields();
        for (int i = 0; i < fi.Length; i++)
        {
            if (fi[i].FieldType.IsValueType)
            {
                continue;
            }
            if (!typeSuffixDic.ContainsKey(fi[i].FieldType.ToString()))
            {
                typeSuffixDic.Add(fi[i].FieldType.ToString(), "." + fi[i].Name);
            }
        }
    }

    /// <summary>
    /// Finds the file for type T in the game directory by extension, reads its first line and
    /// deserializes it when the JsonData type name equals T's name. It returns default(T) when the
    /// folder, suffix or file is missing or an error is caught. Each successful read updates the
    /// shared XID state: the first id seen becomes XID, and a later mismatch, or an earlier read
    /// without an id, clears XIDMatching.
    /// </summary>
    public static T GameFileToData<T>(string path, string fileName = null)//返回default(T)表示失败
    {
        T t                                         = default(T);
        try
        {
            DirectoryInfo dir;
            if (fileName == null)
            {
                dir                                 = new DirectoryInfo(path);//创建文件目录
            }
            else
            {
                dir                                 = new DirectoryInfo(path + "/" + fileName);//创建文件目录
            }

            if (dir.Exists == false)
            {
                return t;
            }

            string suffix                           = GetTypeSuffix(typeof(T).ToString());//后缀
            if (suffix == null)
            {
                return t;
            }
            FileInfo[] files                        = dir.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                string extension                    = Path.GetExtension(files[i].FullName);//获取后缀
                if (extension != suffix)
                {
                    continue;
                }
                StreamReader sr                     = new StreamReader(files[i].FullName);
                string json                         = sr.ReadLine();
                // An empty file ends the search without checking the remaining files.
                if (json == null)
                {
                    sr.Close();
                    break;
                }
                JsonData jsonData                   = JsonToJsonData(json);
                if (jsonData != null)
                {
                    if (jsonData.type == typeof(T).Name)
                    {
                        t                           = JsonToData<T>(jsonData.json);
                        if (XID == null)//第一次读到ID
                        {
                            XID                     = jsonData.id;
                            if (XIDindex != 0)//解决一开始无XID的问题
                            {
                                XIDMatching         = false;//前面有数据是XID到但不匹配
                            }
                        }
                        else if (XID != jsonData.id)
                        {
                            XIDMatching             = false;
                        }
                        XIDindex                    += 1;
                        sr.Close();
                        break;
                    }
                }
                else
                {
                    // A line that cannot be parsed marks the whole game read as failed, but the
                    // search goes on with the next file.
                    gameFileToGameDataSuccess       = false;
                }
                sr.Close();
            }

            return t;
        }
        catch (Exception e)
        {
            Debug.LogError("游戏文件转化为数据时发生错误：" + e);
            return t;
        }
    }

    /// <summary>
    /// XIDMatching and XIDindex are shared across GameFileToData calls and reset by
    /// GameFileToGameData; XIDindex counts the successful reads.
    /// </summary>
    private static bool XIDMatching = true;
    private static int XIDindex = 0;

    /// <summary>
    /// Reads a single combined game file line by line and returns the first entry whose type name
    /// matches T, or default(T) if none does. A file name without a dot gets Data.GameFileSuffix.
    /// </summary>
    public static T GameFileToData_X<T>(string path, string fileName)
    {
        if (fileName.LastIndexOf('.') < 0)//当不需要文件后缀时
        {
            fileName                                += Data.GameFileSuffix;
        }
        StreamReader sw                             = new StreamReader(path + "/" + fileName);
        T t                                         = default(T);
        string json                                 = null;
        while (true)
        {
            json                                    = sw.ReadLine();
            if (json == null)
            {
                break;
            }
            JsonData jsonData                       = JsonToJsonData(json);
            if (jsonData != null && jsonData.type == typeof(T).Name)//只返回指定类型名的Data
            {
                t                                   = JsonToData<T>(jsonData.json);
                break;
            }
        }
        sw.Close();
        return t;
    }

    /// <summary>
    /// A line starting with a closing brace is treated as encrypted and passed through
    /// XJson.XDecrypt before parsing; failures are logged and return null.
    /// </summary>
    public static JsonData JsonToJsonData(string json)
    {
        JsonData jd                                 = null;
        try
        {
            if (json.Length > 0 && json[0] == '}')//确定为XJson文件格式
            {
                json                                = XJson.XDecrypt(json);
            }
            jd                                      = XJson.ToObject<JsonData>(json);
        }
        catch
        {
            Debug.LogError("Json转到JsonData失败！ - " + json);
        }
        return jd;
    }

    /// <summary>
    /// Deserializes through XJson, logging and returning default(T) on failure.
    /// </summary>
    public static T JsonToData<T>(string json)
    {
        T t                                         = default(T);
        try
        {
            t                                       = XJson.ToObject<T>(json);
        }
        catch (Exception e)
        {
            Debug.LogError("Json转换Data失败！" + e + "\n" + json);
        }
        return t;
    }

    /// <summary>
    /// One file to write: name is the field type name, suffix is a dot plus the field name, and
    /// json is the serialized JsonData.
    /// </summary>
    public class GameJson
    {
        public string name;
        public string suffix;
        public string json;
    }
}

/// <summary>
/// 游戏属性标签
/// </summary>
public class InfoAttribute : System.Attribute
{
    /// <summary>
    /// Properties are set through named arguments: Serialized starts true, KeyboardShortcuts starts
    /// KeyCode.None, and the rest start null or false.
    /// </summary>
    public InfoAttribute()
    {
    }

    private string name                             = null;
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name                                    = value;
        }
    }

    private Type setType                            = null;
    public Type SetType
    {
        get
        {
            return setType;
        }
        set
        {
            setType                                 = value;
        }
    }

    private bool serialized                         = true;
    public bool Serialized
    {
        get
        {
            return serialized;
        }
        set
        {
            serialized                              = value;
        }
    }

    private string text                             = null;
    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text                                    = value;
        }
    }

    private string explain                          = null;
    public string Explain
    {
        get
        {
            return explain;
        }
        set
        {
            explain                                 = value;
        }
    }

    private KeyCode keyboardShortcuts               = KeyCode.None;
    public KeyCode KeyboardShortcuts
    {
        get
        {
            return keyboardShortcuts;
        }
        set
        {
            keyboardShortcuts                       = value;
        }
    }

    private bool oae                                = false;
    /// <summary>
    /// Inside the Unity editor this always reads false, whatever was set; elsewhere it returns the
    /// stored value.
    /// </summary>
    public bool OAE
    {
        get
        {
            if (Application.isEditor == true)
            {
                return false;
            }
            return oae;
        }
        set
        {
            oae                                     = value;
        }
    }
}
