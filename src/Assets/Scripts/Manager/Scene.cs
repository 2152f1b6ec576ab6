/*
 * Loads scenes after an optional delay through a temporary loader object that persists across the
 * load. LoadScene replaces any pending loader, and the loader's Update counts the delay down in
 * unscaled time before calling SceneManager.LoadScene once. The static constructor registers a
 * sceneLoaded hook. That hook clears the pending loader, resets timeScale, raises
 * ES_OnLoadSceneEnd and runs the loader's callback. For the game scene it then installs gameGD and
 * starts the game. Finally it destroys the loader object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景加载：主菜单、编辑器、游戏场景
/// </summary>
public class Scene : MonoBehaviour
{
    public const string MAINMENU = "MainMenu";
    public const string GAMEEDITOR = "GameEditor_";
    public const string GAME = "Game";

    public delegate void D_OnLoadSceneEnd();
    /// <summary>
    /// 场景加载完毕时
    /// </summary>
    public static event D_OnLoadSceneEnd ES_OnLoadSceneEnd;

    /// <summary>
    /// 进入游戏场景后运行的游戏数据，为空时使用当前的GameData
    /// </summary>
    public GameData gameGD;

    private string sceneName;
    private float delay;
    private D_OnLoadSceneEnd callback;
    private bool isLoad;

    private static Scene loadingScene;//正在加载的场景
    private static int loadSceneCount = 0;

    static Scene()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// 场景加载的次数
    /// </summary>
    public static int LoadSceneCount
    {
        get { return loadSceneCount; }
    }

    /// <summary>
    /// 正在加载场景
    /// </summary>
    public static bool IsLoadScene
    {
        get { return loadingScene != null; }
    }

    public static bool IsGameScene
    {
        get { return SceneManager.GetActiveScene().name == GAME; }
    }

    public static bool IsEditorScene
    {
        get { return SceneManager.GetActiveScene().name == GAMEEDITOR; }
    }

    public static bool IsMainMenuScene
    {
        get { return SceneManager.GetActiveScene().name == MAINMENU; }
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="name">场景名字</param>
    /// <param name="delay">延迟加载的时间(秒)</param>
    public static Scene LoadScene(string name, float delay = 0f)
    {
        if (loadingScene != null)
        {
            // Only one loader is kept pending, so a newer request replaces the older one.
            Destroy(loadingScene.gameObject);
        }
        Scene scene = new GameObject("LoadScene").AddComponent<Scene>();
        DontDestroyOnLoad(scene.gameObject);
        scene.sceneName = name;
        scene.delay = delay;
        loadingScene = scene;
        return scene;
    }

    /// <summary>
    /// 加载游戏场景
    /// </summary>
    /// <param name="name">游戏文件名</param>
    public static Scene LoadGameScene(string name = null)
    {
        if (name != null)
        {
            Debug.Log("载入游戏：" + name);
        }
        return LoadScene(GAME);
    }

    /// <summary>
    /// 加载游戏场景，加载完毕时运行回调
    /// </summary>
    public static Scene LoadGameScene(D_OnLoadSceneEnd callback, string name = null)
    {
        Scene scene = LoadGameScene(name);
        scene.callback = callback;
        return scene;
    }

    /// <summary>
    /// 进入编辑器场景
    /// </summary>
    public static Scene ToEditorScene()
    {
        return LoadScene(GAMEEDITOR);
    }

    void Update()
    {
        if (isLoad)
        {
            return;
        }
        // Unscaled time lets the delay elapse even when timeScale is 0.
        delay -= Time.unscaledDeltaTime;
        if (delay <= 0f)
        {
            // isLoad is set first so later frames before the switch do not call LoadScene again.
            isLoad = true;
            SceneManager.LoadScene(sceneName);
        }
    }

    private static void OnSceneLoaded(UnityEngine.SceneManagement.Scene s, LoadSceneMode lsm)
    {
        // Every scene load runs this hook, including ones not started through LoadScene. In that
        // case scene is null, but the count and timeScale still change.
        Scene scene = loadingScene;
        loadingScene = null;
        loadSceneCount++;
        Time.timeScale = 1f;

        if (ES_OnLoadSceneEnd != null)
        {
            ES_OnLoadSceneEnd();
        }
        // The callback runs before gameGD is installed and before GameStart, so it still sees the
        // previous GameData.
        if (scene != null && scene.callback != null)
        {
            scene.callback();
        }
        if (s.name == GAME)
        {
            if (scene != null && scene.gameGD != null)
            {
                GameData.SetInstance(scene.gameGD);
            }
            //开始游戏
            if (Game.GetInstance() != null)
            {
                Game.GetInstance().GameStart();
            }
        }
        if (scene != null)
        {
            Destroy(scene.gameObject);
        }
    }
}
