/*
 * A message box built from a prefab with a label, content text and a confirm button; while enabled
 * in a game scene it pauses the game and resumes it on disable. Update runs three unscaled
 * countdowns: one raises E_OnTimerExpires, one keeps the confirm button non-interactive for a
 * minimum show time, and one closes the box automatically. Close raises the instance close event
 * and then the static close event, and destroys the object. LateUpdate keeps the box height
 * following the content text.
 */
using UnityEngine;
using UnityEngine.UI;

[FunctionClassInfo(Name = "信息框")]
public class UI_InfoBox : MonoBehaviour
{
    public Text labelText;
    public Text contentText;
    public ScrollRect sr;
    public Button confirmButton;
    private RectTransform rt;

    private UI_NodeManager nm;
    private UI_Windows windows;

    [FunctionInfoAttribute(Name = "触发的信息框")]
    public static UI_InfoBox TInfoBox;

    public event Data.D_Void E_OnClose
    ;

    [FunctionInfoAttribute(Name = "当信息框关闭")]
    public static event Data.D_Void ET_OnClose;
    public event Data.D_Void E_OnTimerExpires;

    private float minY = 200f;
    private float maxY = 500f;

    float timerTime;
    float closeTime;

    void Awake()
    {
        nm = GetComponent<UI_NodeManager>();
        rt = GetComponent<RectTransform>();
        windows = GetComponent<UI_Windows>();
        if (windows != null)
        {
            windows.E_OnClose += Close;
        }

        nm.currentSR = this.sr;
    }

    void OnEnable()
    {
        // Close is subscribed on enable and removed on disable, so node-manager close requests
        // only reach an enabled box.
        if (nm)
            GetComponent<UI_NodeManager>().E_OnClose += Close;
        if (Scene.IsGameScene)
        {
            Game.Pause();
        }
    }

    void OnDisable()
    {
        if (nm)
            GetComponent<UI_NodeManager>().E_OnClose -= Close;
        if (Scene.IsGameScene)
        {
            Game.Recovery();
        }
    }

    public void SetCloseButtonActive(bool be)
    {
        confirmButton.gameObject.SetActive(be);
    }

    /// <summary>
    /// A time of zero or less never raises E_OnTimerExpires.
    /// </summary>
    public void SetTimer(float time)
    {
        timerTime = time;
    }

    void Update()
    {
        if(timerTime > 0)
        {
            // Unscaled delta keeps these countdowns independent of Time.timeScale.
            timerTime -= Time.unscaledDeltaTime;
            if(timerTime <= 0)
            {
                if (E_OnTimerExpires != null)
                    E_OnTimerExpires();
            }
        }
        if (minShowTime > 0)
        {
            minShowTime -= Time.unscaledDeltaTime;
            if (minShowTime <= 0)
            {
                // Resetting through SetMinShowTime makes the confirm button interactive again.
                SetMinShowTime(0);
            }
        }

        if (closeTime > 0) {
            closeTime -= Time.unscaledDeltaTime;
            if (closeTime <= 0) {
                // Close destroys the object, so this countdown closes the box only once.
                Close ();
            }
        }
    }

    public void Close()
    {
        OnClose();
        Destroy(gameObject);
    }

    /// <summary>
    /// Zero or less means no automatic close.
    /// </summary>
    public void SetCloseTime(float time) {
        closeTime = time;
    }

    void OnClose()
    {
        if (E_OnClose != null)
        {
            E_OnClose();
        }

        if (ET_OnClose != null)
        {
            // Handlers of the static ET_OnClose event read the closing box from TInfoBox, which is
            // set only when such a handler exists.
            TInfoBox = this;
            ET_OnClose();
        }
    }

    float currentY;
    Vector2 size;
    void LateUpdate()
    {
        // The height is the content height plus 100, clamped to 200..500; for example, content 50
        // gives 200, 300 gives 400 and 600 gives 500.
        currentY = contentText.GetComponent<RectTransform>().sizeDelta.y + 100f;
        size = new Vector2(rt.sizeDelta.x, Mathf.Clamp(currentY, minY, maxY));
        rt.sizeDelta = size;
    }

    void KeyControl()
    {

    }

    [FunctionInfoAttribute(Name = "最后创建的信息框", Type = "R")]
    public static UI_InfoBox lastCreatedInfoBox;

    [FunctionInfoAttribute(Name = "创建", Text = "创建一个信息框，标题为·，内容为·")]
    public static UI_InfoBox Create(string label, string content)
    {
        UI_InfoBox ib = OBJ.CreateUI("UI/UI_InfoBox", null).GetComponent<UI_InfoBox>();
        ib.SetLabel(label); ib.SetContent(content);

        lastCreatedInfoBox = ib;

        UI_Panel.Create(ib.transform, UI_Panel.PanelMode.Common);

        return ib;
    }

    private float minShowTime;
    public void SetMinShowTime(float time)
    {
        minShowTime = time;

        // Any positive time disables the confirm button, and zero or less enables it.
        if (minShowTime > 0)
        {
            confirmButton.interactable = false;
        }
        else
        {
            confirmButton.interactable = true;
        }
    }

    [FunctionInfoAttribute(Name = "设置标题", Text = "设置·的标题为·")]
    public void SetLabel(string label)
    {
        // The label goes through TextData.GetText before display, so GetLabel returns the resolved
        // text rather than the argument.
        labelText.text = TextData.GetText(label);
    }

    [FunctionInfoAttribute(Name = "获取标题", Type = "R")]
    public string GetLabel()
    {
        return labelText.text;
    }

    [FunctionInfoAttribute(Name = "设置内容", Text = "设置·的内容为·")]
    public void SetContent(string content)
    {
        contentText.text = TextData.GetText(content);
    }

    public void SetButtonColor(Color c)
    {
        confirmButton.image.color = c;
    }

    public void SetButtonText(string text)
    {
        confirmButton.GetComponentInChildren<Text>().text = text;
    }

    [FunctionInfoAttribute(Name = "获取内容", Type = "R")]
    public string GetContent()
    {
        return contentText.text;
    }
}
