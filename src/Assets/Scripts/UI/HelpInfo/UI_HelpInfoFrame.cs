/*
 * Builds a collapsible help entry from a prefab and fills its label and content texts. Each click
 * on the label toggles the content text between shown and hidden.
 */
using UnityEngine;
using UnityEngine.UI;

// 帮助信息：点击标题展开或收起内容
public class UI_HelpInfoFrame : MonoBehaviour
{
    public Button labelButton;
    public Text labelText;
    public Text contentText;

    void Awake()
    {
        labelButton.onClick.AddListener(OnClickLabel);
    }

    public static UI_HelpInfoFrame Create(Transform parent, string label, string content)
    {
        UI_HelpInfoFrame hif = OBJ.CreateUI("UI/GameEditor/UI_HelpInfoFrame", parent).GetComponent<UI_HelpInfoFrame>();
        hif.labelText.text = label;
        hif.contentText.text = content;
        return hif;
    }

    private void OnClickLabel()
    {
        // Toggles based on the content's own active flag, so each click reverses the previous
        // state.
        contentText.gameObject.SetActive(!contentText.gameObject.activeSelf);
    }
}
