/*
 * Box with a title and body text. Create builds it from a prefab with no parent and fills both
 * texts. The setters change its size and each font size afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

// 描述框：标题和内容
public class UI_Describe : MonoBehaviour
{
    public Text labelText;
    public Text text;

    private RectTransform rt;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    public static UI_Describe Create(string label, string text)
    {
        UI_Describe d = OBJ.CreateUI("UI/Game/UI_Describe", null).GetComponent<UI_Describe>();
        d.SetText(label, text);
        return d;
    }

    public void SetText(string label, string text)
    {
        labelText.text = label;
        this.text.text = text;
    }

    public void SetSize(Vector2 size)
    {
        // This is the final size only when the anchors coincide; otherwise it is added to the
        // anchored area.
        rt.sizeDelta = size;
    }

    public void SetLabelFontSize(int size)
    {
        labelText.fontSize = size;
    }

    public void SetTextFontSize(int size)
    {
        text.fontSize = size;
    }
}
