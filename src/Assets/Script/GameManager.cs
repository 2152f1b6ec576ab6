/*
 * Lazily created manager that survives scene loads and records when the application is quitting.
 * During shutdown, GetInstance stops creating new objects and returns the existing instance or
 * null.
 */
using UnityEngine;

/// <summary>
/// 游戏管理器：跨场景存在，记录程序是否正在退出
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager instance;
    private static bool isQuit = false;

    /// <summary>
    /// 程序正在退出（退出时不再创建新的管理器对象）
    /// </summary>
    public static bool IsQuit
    {
        get { return isQuit; }
    }

    public static GameManager GetInstance()
    {
        if (instance == null && !isQuit)
        {
            instance = new GameObject("GameManager").AddComponent<GameManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    private void OnApplicationQuit()
    {
        // Set only by this component's own quit message, so it stays false if no GameManager was
        // ever created.
        isQuit = true;
    }
}
