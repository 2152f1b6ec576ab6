/*
 * Shows one editor at a time inside a closable tool panel, choosing among content's children by
 * their GameObject names.
 */
using UnityEngine;
using UnityEngine.UI;

// 编辑器工具面板：content下每个子物体是一个编辑器(以编辑器名字命名)，一次显示一个
public class UI_Tool : MonoBehaviour
{
    public Transform content;
    public Button closeButton;

    void Awake()
    {
        closeButton.onClick.AddListener(Close);
    }

    // 打开工具面板并显示这个编辑器
    public void Open(string name)
    {
        gameObject.SetActive(true);
        SelectEditor(name);
    }

    public void SelectEditor(string name)
    {
        for (int i = 0; i < content.childCount; i++)
        {
            Transform t = content.GetChild(i);
            // Every child is switched, so a name that matches no child hides all editors.
            t.gameObject.SetActive(t.name == name);
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
}
