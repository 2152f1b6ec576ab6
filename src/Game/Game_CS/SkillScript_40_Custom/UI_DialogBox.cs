/*
 * One shared dialog with an icon, a name and typewriter-style text. Create reuses or builds the
 * single instance and resets its content. Update reveals showSpeed characters per second, then
 * counts showTime down and closes the dialog. Next, which is also wired to the button, either
 * finishes the reveal or closes. Speed and auto-close time stay on the instance across Create
 * calls, because SetContent keeps them.
 */
using UnityEngine;
using UnityEngine.UI;

// 对话框：头像、名字、内容(内容一个字一个字地显示)，同时只有一个
[FunctionClassInfo(Name = "对话框")]
public class UI_DialogBox : MonoBehaviour
{
    public Image iconImage;
    public Text nameText;
    public Text contentText;
    public Button nextButton;

    private static UI_DialogBox instance;

    private string content = string.Empty;
    private int showLength;
    // 每秒显示的字数，0时直接全部显示
    private float showSpeed;
    private float showLength_;
    // 全部显示后自动关闭的时间，0时不自动关闭
    private float showTime;
    private float showTime_;

    void Awake()
    {
        nextButton.onClick.AddListener(Next);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static bool IsOpen()
    {
        return instance != null;
    }

    [FunctionInfoAttribute(Name = "创建", Text = "创建一个对话框，图片为·，内容为·，名字为·")]
    public static UI_DialogBox Create(Sprite sprite, string content, string name)
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/Game/UI_DialogBox", null).GetComponent<UI_DialogBox>();
        }
        instance.iconImage.sprite = sprite;
        // With no sprite, as for system messages, the icon object is hidden.
        instance.iconImage.gameObject.SetActive(sprite != null);
        instance.nameText.text = name;
        instance.SetContent(content);
        return instance;
    }

    // 单位说话(头像是单位的图片)
    public static UI_DialogBox Create_Unit(Unit unit, string content)
    {
        SpriteRenderer sr = unit.GetComponentInChildren<SpriteRenderer>();
        // Only this path runs the content through TextData.GetText. The icon is the first
        // SpriteRenderer found in the unit's children.
        return Create(sr != null ? sr.sprite : null, TextData.GetText(content), unit.UD.name);
    }

    // 系统提示
    public static UI_DialogBox Create_System(string content)
    {
        return Create(null, content, "系统");
    }

    // 还没显示完时全部显示，显示完了就关闭
    [FunctionInfoAttribute(Name = "下一步", Text = "对话框下一步")]
    public static void Next()
    {
        if (instance == null)
        {
            return;
        }
        if (instance.showLength < instance.content.Length)
        {
            instance.ShowLength(instance.content.Length);
        }
        else
        {
            Close();
        }
    }

    [FunctionInfoAttribute(Name = "关闭", Text = "关闭对话框")]
    public static void Close()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    public void SetShowSpeed(float speed)
    {
        showSpeed = speed;
        // A speed of zero or less shows all text at once; a positive speed restarts the reveal
        // from zero.
        ShowLength(speed > 0 ? 0 : content.Length);
    }

    public void SetShowTime(float time)
    {
        showTime = time;
        // The countdown is set here but only decreases in Update once all text is shown.
        showTime_ = time;
    }

    private void SetContent(string content)
    {
        this.content = content ?? string.Empty;
        // Each new content restarts the auto-close countdown from the configured time.
        showTime_ = showTime;
        ShowLength(showSpeed > 0 ? 0 : this.content.Length);
    }

    // 显示前length个字(跳过富文本标签)
    private void ShowLength(int length)
    {
        if (length > content.Length)
        {
            length = content.Length;
        }
        // A cut just after '<' is extended past the next '>', so a tag is never half shown. For
        // "a<b>c", length 2 becomes 4 and shows "a<b>". If there is no closing '>', all the text
        // is shown.
        while (length < content.Length && length > 0 && content[length - 1] == '<')
        {
            int end = content.IndexOf('>', length);
            length = end < 0 ? content.Length : end + 1;
        }
        showLength = length;
        showLength_ = length;
        contentText.text = content.Substring(0, length);
    }

    void Update()
    {
        if (showLength < content.Length)
        {
            // Unscaled time keeps the text revealing while the game's time scale is zero.
            showLength_ += showSpeed * Time.unscaledDeltaTime;
            // The text is redrawn only when the integer count grows.
            if ((int)showLength_ > showLength)
            {
                float l = showLength_;
                ShowLength((int)l);
                // A tag jump can move showLength past the accumulator; Max stops it lagging behind
                // while keeping the fractional progress.
                showLength_ = Mathf.Max(l, showLength);
            }
            return;
        }
        if (showTime > 0)
        {
            showTime_ -= Time.unscaledDeltaTime;
            if (showTime_ <= 0)
            {
                Close();
            }
        }
    }
}
