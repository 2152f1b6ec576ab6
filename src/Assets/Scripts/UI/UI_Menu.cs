/*
 * Pause menu kept as one reused instance: Create either reactivates it or builds it. Its enable
 * and disable events pause and resume the game, but only in a game scene. Closing just deactivates
 * the object, and that is what triggers the resume.
 */
using UnityEngine;
using UnityEngine.UI;

// 菜单(按下Esc打开)：继续、重新开始、设置、返回
public class UI_Menu : MonoBehaviour
{
    public static UI_Menu Instance;

    public Button continueButton;
    public Button restartButton;
    public Button setButton;
    public Button returnButton;

    void Awake()
    {
        Instance = this;
        continueButton.onClick.AddListener(Close);
        restartButton.onClick.AddListener(OnClickRestartButton);
        setButton.onClick.AddListener(OnClickSetButton);
        returnButton.onClick.AddListener(OnClickReturnButton);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void OnEnable()
    {
        // 编辑器里没有重新开始
        restartButton.gameObject.SetActive(Scene.IsGameScene);
        if (Scene.IsGameScene)
        {
            // Reactivating through Create runs OnEnable again, so each opening pauses the game and
            // each Close resumes it.
            Game.Pause();
        }
    }

    void OnDisable()
    {
        if (Scene.IsGameScene)
        {
            Game.Recovery();
        }
    }

    public static UI_Menu Create()
    {
        if (Instance)
        {
            Instance.gameObject.SetActive(true);
        }
        else
        {
            OBJ.CreateUI("UI/UI_Menu", null).GetComponent<UI_Menu>();
        }
        // For a new menu, the returned Instance is the one that its Awake assigned during
        // creation.
        return Instance;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void OnClickRestartButton()
    {
        // Closing first resumes the game before the restart.
        Close();
        Game.Restart();
    }

    private void OnClickSetButton()
    {
        UI_SetMenu.Create();
    }

    private void OnClickReturnButton()
    {
        Close();
        if (Scene.IsGameScene)
        {
            Game.Quit();
        }
        else
        {
            Scene.LoadScene("MainMenu");
        }
    }
}
