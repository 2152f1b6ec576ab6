/*
 * A lazily created singleton panel that shows a game's name, icon and description with start and
 * restart buttons. Open loads data from a path, fills the widgets, activates the panel and plays a
 * scale-in tween. Close plays a scale-out tween and deactivates the panel when it ends. While that
 * tween exists, closeXT is set, and Open, StartGame and RestartGame do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_GameInfo : UI_Root {

    public Image icon;
    public Text gameName, gameDescribe;
    public Button startButton, restartButton;

    private string gamePath;

    private static UI_GameInfo instance = null;
    private static bool isOpen = false;

    private XTween closeXT;
    public delegate void D_OnStartGame();
    public D_OnStartGame De_OnStartGame;


    public static UI_GameInfo GetInstance()
    {
        if (instance == null)
        {
            // The first access instantiates the prefab. Later calls reuse that same object.
            instance = OBJ.CreateUI("UI/UI_GameInfo").GetComponent<UI_GameInfo>();
        }
        return instance;
    }

    public override void OnAwake()
    {
        startButton.onClick.AddListener(StartGame);
        restartButton.onClick.AddListener(RestartGame);
    }

    public static bool IsOpen
    {
        get
        {
            return isOpen;
        }
    }
    
    void OnEnable()
    {
        // isOpen follows the panel's active state, so deactivating it in Close_ clears the flag.
        isOpen = true;
    }

    void OnDisable()
    {
        isOpen = false;
    }

    public override void RClose()
    {
        base.RClose();
        Close();
    }

    public static void Close()
    {
        // Each call creates a new close tween and hooks Close_ to its end.
        GetInstance().closeXT = XTween.CreateUIScale_End(GetInstance().gameObject);
        GetInstance().closeXT.E_OnRunEnd += GetInstance().Close_;
    }

    void Close_(XTween xt)
    {
        // Clearing the tween here re-enables Open and the buttons.
        closeXT = null;
        gameObject.SetActive(false);
    }

    public static void Open( string path )
    {
        GameInfoData gid = GameEditor.GameFileToData<GameInfoData>(path);
        ExtendedGameInfoData egid = GameEditor.GameFileToData<ExtendedGameInfoData>(path);
        Open(gid, egid);
    }

    public static void Open( GameInfoData gid, ExtendedGameInfoData egid )
    {
        // Calls made during the closing animation are ignored.
        if (GetInstance().closeXT != null)
        {
            return;
        }
        // A null gid leaves the panel untouched. A null egid still opens the panel but keeps the
        // previous icon, description and button state.
        if ( gid != null )
        {
            Set(gid);
            if (egid != null)
            {
                Set(egid);
            }
            GetInstance().gameObject.SetActive(true);
            // The stored path is what StartGame and RestartGame load the game from.
            GetInstance().gamePath = gid.GetFilePath();
            XTween.CreateUIScale(GetInstance().gameObject);
        }
    }

    public static void Set( GameInfoData gid )
    {
        GetInstance().gameName.text = gid.name + " - [<color=#FF0033>" + gid.author + "</color>]";
    }

    public static void Set ( ExtendedGameInfoData egid )
    {
        GetInstance().icon.sprite = SpriteManager.GetSprite(egid.iconPath);
        GetInstance().gameDescribe.text = egid.describe;
        // A saved archive for this id turns the start button into "continue" and shows the restart
        // button.
        if (GameArchive.ArchiveIsExists(egid.id))
        {
            GetInstance().startButton.GetComponentInChildren<Text>().text = "继续游戏";
            GetInstance().restartButton.gameObject.SetActive(true);
        }
        else
        {
            GetInstance().startButton.GetComponentInChildren<Text>().text = "开始游戏";
            GetInstance().restartButton.gameObject.SetActive(false);
        }
    }

    public void StartGame()
    {
        if (closeXT)
        {
            return;
        }
        if( De_OnStartGame != null)
        {
            De_OnStartGame();
        }
        GameData.SetInstance( GameEditor.GameFileToGameData(gamePath) );
        Scene.LoadGameScene(null);
    }

    public void RestartGame()
    {
        if (closeXT)
        {
            return;
        }
        if( De_OnStartGame != null)
        {
            De_OnStartGame();
        }
        GameData.SetInstance( GameEditor.GameFileToGameData(gamePath) );
        // The archive is cleared for the freshly loaded game data, so this must follow
        // SetInstance.
        GameArchive.Clear( GameData.GetInstance() );
        Scene.LoadGameScene(null);
    }

}
