/*
 * Modal confirm dialog. Create builds it, translates the label and content through TextData,
 * optionally subscribes an OK callback and adds a Common UI_Panel behind it. Either button
 * destroys the dialog and then raises its matching event; a node-manager close counts as No. While
 * enabled in a game scene it pauses the game and resumes it when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

// 确认框：点击确定或取消
public class UI_Confirmed : MonoBehaviour
{
    public Text labelText;
    public Text contentText;
    public Button okButton;
    public Button noButton;

    public event Data.D_Void E_OnClickOKButton;
    public event Data.D_Void E_OnClickNoButton;

    void Awake()
    {
        okButton.onClick.AddListener(OnClickOKButton);
        noButton.onClick.AddListener(OnClickNoButton);
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm)
        {
            // Closing through the node manager is handled like pressing No.
            nm.E_OnClose += OnClickNoButton;
        }
    }

    void OnEnable()
    {
        if (Scene.IsGameScene)
        {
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

    public static UI_Confirmed Create(string label, string content, Data.D_Void okCallback = null)
    {
        UI_Confirmed c = OBJ.CreateUI("UI/UI_Confirmed", null).GetComponent<UI_Confirmed>();
        c.labelText.text = TextData.GetText(label);
        c.contentText.text = TextData.GetText(content);
        if (okCallback != null)
        {
            c.E_OnClickOKButton += okCallback;
        }
        UI_Panel.Create(c.transform, UI_Panel.PanelMode.Common);
        return c;
    }

    private void OnClickOKButton()
    {
        // Destroy takes effect at the end of the frame, so the callback still runs on a live
        // object.
        Close();
        if (E_OnClickOKButton != null)
        {
            E_OnClickOKButton();
        }
    }

    private void OnClickNoButton()
    {
        Close();
        if (E_OnClickNoButton != null)
        {
            E_OnClickNoButton();
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
