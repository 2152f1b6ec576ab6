/*
 * Grid cell showing an icon, an optional label and a count. A null label, or a count of zero or
 * less, hides that text.
 */
using UnityEngine;
using UnityEngine.UI;

// 格子：图标、文字、数量
public class UI_GridBox : MonoBehaviour
{
    public Image image;
    public Text text;
    public Text countText;

    public static UI_GridBox Create(GridLayoutGroup grid)
    {
        return OBJ.CreateUI("UI/UI_GridBox", grid.transform).GetComponent<UI_GridBox>();
    }

    public void SetSprite(Sprite sp)
    {
        image.sprite = sp;
    }

    public void SetText(string text)
    {
        this.text.gameObject.SetActive(text != null);
        this.text.text = text;
    }

    // 数量为0时不显示
    public void SetCount(int count)
    {
        countText.gameObject.SetActive(count > 0);
        // The number is written even while hidden.
        countText.text = count.ToString();
    }
}
