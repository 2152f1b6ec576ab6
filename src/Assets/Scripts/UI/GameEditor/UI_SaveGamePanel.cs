/*
 * A dialog for saving the game under a name. It registers with UIManager while enabled and fills
 * the field with the current game name each time it opens. On save it writes the name and asks
 * UI_GameEditor to save; both the save and close buttons end in Close, which raises E_OnClose.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 保存游戏：填写游戏名字后保存
/// </summary>
public class UI_SaveGamePanel : MonoBehaviour
{
    public InputField nameIF;
    public Button saveButton;
    public Button closeButton;

    public event Data.D_Void E_OnClose;

    void Awake()
    {
        saveButton.onClick.AddListener(OnClickSaveButton);
        closeButton.onClick.AddListener(Close);
    }

    void OnEnable()
    {
        UIManager.AddUI(gameObject);
        nameIF.text = GameData.GetInstance().gid.name;
    }

    void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
    }

    void OnClickSaveButton()
    {
        // An empty name keeps the previous game name, but the game is still saved.
        if (nameIF.text != string.Empty)
        {
            GameData.GetInstance().gid.name = nameIF.text;
        }
        UI_GameEditor.GetInstance().SaveGame();
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // Raised after the panel is hidden, after a save as well as after a plain close.
        if (E_OnClose != null)
        {
            E_OnClose();
        }
    }
}
