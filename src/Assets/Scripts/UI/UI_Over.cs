/*
 * Failure panel that force-pauses the game while it is shown and offers restart or quit. The
 * static isOver flag stays true from creation until the panel is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

// 游戏失败面板
public class UI_Over : MonoBehaviour
{
    // 游戏是否已经失败(失败后不能复活)
    public static bool isOver;

    public Button reButton;
    public Button returnButton;

    void Awake()
    {
        reButton.onClick.AddListener(OnClickReButton);
        returnButton.onClick.AddListener(OnClickReturnButton);
    }

    void OnEnable()
    {
        Game.Pause_Force();
    }

    void OnDisable()
    {
        Game.Recovery();
    }

    void OnDestroy()
    {
        isOver = false;
    }

    public static UI_Over Create()
    {
        // The flag is set before the panel is built, and OnDestroy resets it.
        isOver = true;
        UI_Over o = OBJ.CreateUI("UI/Game/UI_Over", null).GetComponent<UI_Over>();
        UI_Panel.Create(o.transform, UI_Panel.PanelMode.Common);
        return o;
    }

    private void OnClickReButton()
    {
        Game.Restart();
    }

    private void OnClickReturnButton()
    {
        Game.Quit();
    }
}
