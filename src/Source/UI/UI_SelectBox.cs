/*
 * One option button inside a UI_SelectBoxPanel. Create instantiates it and records the owning
 * panel. A click runs the optional per-option callback, then notifies the panel through OnSelect.
 * Besides its visible text it holds an object value and a separate text value for callers to read
 * back.
 */
using UnityEngine;
using UnityEngine.UI;

// 选择框(选择框面板里的一个选项)
[FunctionClassInfo(Name = "选择框")]
public class UI_SelectBox : MonoBehaviour
{
    public Button button;
    public Text text;
    public UI_Node node;
    [FunctionInfoAttribute(Name = "下标")]
    public int index;

    private UI_SelectBoxPanel sbp;
    private object value;
    private string textValue;
    private Data.D_Void callback;

    void Awake()
    {
        // Awake replaces any inspector value with the UI_Node on this object.
        node = GetComponent<UI_Node>();
        button.onClick.AddListener(OnClick);
    }

    public static UI_SelectBox Create(Transform parent, UI_SelectBoxPanel sbp)
    {
        UI_SelectBox sb = OBJ.CreateUI("UI/Game/UI_SelectBox", parent).GetComponent<UI_SelectBox>();
        sb.sbp = sbp;
        return sb;
    }

    public void OnClick()
    {
        if (callback != null)
        {
            callback();
        }
        // sbp is set only by Create, and the panel is told after the callback has run.
        sbp.OnSelect(this);
    }

    public void SetCallback(Data.D_Void callback)
    {
        this.callback = callback;
    }

    [FunctionInfoAttribute(Name = "设置内容", Text = "设置·的内容为·")]
    public void SetText(string str)
    {
        text.text = str;
    }

    [FunctionInfoAttribute(Name = "内容", Text = "·的内容", Type = "R")]
    public string GetText()
    {
        return text.text;
    }

    public void SetTextColor(Color c)
    {
        text.color = c;
    }

    public void SetButtonColor(Color c)
    {
        button.image.color = c;
    }

    public void SetValue(object value)
    {
        this.value = value;
    }

    public object GetValue()
    {
        return value;
    }

    public void SetTextValue(string value)
    {
        textValue = value;
    }

    public string GetTextValue()
    {
        return textValue;
    }
}
