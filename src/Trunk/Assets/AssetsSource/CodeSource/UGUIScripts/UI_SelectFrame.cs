/*
 * An item of a selection panel that wraps a button, a background image and a label, and carries a
 * string value (set to the name), an arbitrary obj and a node. Clicks are reported through
 * E_Callback, and double clicks also through E_DoubleClickCallback. When deletion is enabled and
 * this frame is the parent panel's current selection, the Delete key asks the panel to remove it.
 * Subclasses extend Awake and Update through OnAwake and OnUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

// 选择框(选择面板UI_SelectPanel里的一项)
public class UI_SelectFrame : MonoBehaviour
{
    public delegate void D_Callback(UI_SelectFrame sf);
    public event D_Callback E_Callback;
    public event D_Callback E_DoubleClickCallback;

    public Button button;
    public Image image;
    public Text text;

    public object obj;
    public string value;
    public UI_Node node;

    /// <summary>
    /// When true, moving onto this frame by key does not select it, and a real click is needed.
    /// </summary>
    private bool useClick;
    private bool canDelete;
    /// <summary>
    /// A value of -1 means no first click is waiting for a second one.
    /// </summary>
    private float lastClickTime = -1f;
    private const float doubleClickTime = 0.3f;

    void Awake()
    {
        button.onClick.AddListener(OnClick);
        OnAwake();
    }

    void Update()
    {
        // 可删除时，选中后按下删除键删除
        if (canDelete && Input.GetKeyDown(KeyCode.Delete))
        {
            UI_SelectPanel sp = GetComponentInParent<UI_SelectPanel>();
            if (sp && sp.GetCurrentSelectFrame() == this)
            {
                sp.Remove(this);
                // After removal, OnUpdate is skipped for this frame.
                return;
            }
        }
        OnUpdate();
    }

    public virtual void OnAwake()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public static UI_SelectFrame Create(string name, Transform parent)
    {
        // The name becomes the object name, the label text and value alike.
        UI_SelectFrame sf = OBJ.CreateUI("UI/GameEditor/SelectFrame", parent).GetComponent<UI_SelectFrame>();
        sf.Set(name);
        return sf;
    }

    public void Set(string name)
    {
        gameObject.name = name;
        text.text = name;
        value = name;
    }

    public void Set(string name, object obj)
    {
        Set(name);
        this.obj = obj;
    }

    public void SetText(string content)
    {
        text.text = content;
    }

    // 点击(双击时再通知双击)
    public void OnClick()
    {
        float t = Time.unscaledTime;
        // Example: clicks at 1.00 s and 1.25 s are 0.25 apart, which is at most 0.3, so the second
        // is a double click. lastClickTime then resets to -1, so a third click at 1.50 starts a
        // new pair instead of forming another double. Unscaled time keeps this working while
        // timeScale is 0.
        bool isDoubleClick = lastClickTime >= 0 && t - lastClickTime <= doubleClickTime;
        lastClickTime = isDoubleClick ? -1f : t;

        if (E_Callback != null)
        {
            // This fires on every click, including the second click of a double, before the
            // double-click event.
            E_Callback(this);
        }
        if (isDoubleClick && E_DoubleClickCallback != null)
        {
            E_DoubleClickCallback(this);
        }
    }

    // 通过按键移动到这个框上：不需要点击确认时直接选择
    public virtual void OnUseKeySelectNode(UI_Node n)
    {
        if (!useClick)
        {
            OnClick();
        }
    }

    public void SetUseClick(bool be)
    {
        useClick = be;
    }

    public void CanDelete(bool be)
    {
        canDelete = be;
    }

    public void SetInteractable(bool be)
    {
        button.interactable = be;
    }

    // 背景颜色
    public void SetColor(Color c)
    {
        image.color = c;
    }

    // 选中状态(背景透明度)
    public void SetAlpha(float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }

    public void SetSprite(Sprite sp)
    {
        image.sprite = sp;
    }

    public void SetFontColor(Color c)
    {
        text.color = c;
    }

    public void SetTextColor(Color c)
    {
        text.color = c;
    }

    public void SetFontSize(int size)
    {
        text.fontSize = size;
    }

    public void SetFontStyle(FontStyle fs)
    {
        text.fontStyle = fs;
    }
}
