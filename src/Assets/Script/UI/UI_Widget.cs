/*
 * Holds a set of images that are changed together or one at a time.
 */
using UnityEngine;
using UnityEngine.UI;

// 挂件：显示在界面上的图片(成就展示、皮肤预览)
public class UI_Widget : MonoBehaviour
{
    public Image[] images;

    public static UI_Widget Create(Transform parent)
    {
        return OBJ.CreateUI("UI/UI_Widget", parent).GetComponent<UI_Widget>();
    }

    // 替换图片，index < 0 时替换所有图片
    public void ReplaceSprite(Sprite sp, int index)
    {
        // Any negative index replaces every image; an index past the end matches nothing and
        // changes nothing.
        for (int i = 0; i < images.Length; i++)
        {
            if (index < 0 || index == i)
            {
                images[i].sprite = sp;
            }
        }
    }

    public void SetColor(Color c)
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].color = c;
        }
    }
}
