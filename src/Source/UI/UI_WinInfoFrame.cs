/*
 * One line of text on the win panel. It is instantiated under the given parent and has setters for
 * its content and colour.
 */
using UnityEngine;
using UnityEngine.UI;

// 胜利面板上的一条信息
public class UI_WinInfoFrame : MonoBehaviour
{
    public Text contentText;

    public static UI_WinInfoFrame Create(Transform parent)
    {
        return OBJ.CreateUI("UI/Game/UI_WinInfoFrame", parent).GetComponent<UI_WinInfoFrame>();
    }

    public void SetContent(string content)
    {
        contentText.text = content;
    }

    public void SetColor(Color c)
    {
        contentText.color = c;
    }
}
