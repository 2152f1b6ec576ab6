/*
 * Previews an image and, for editable sprite data, lets the user split it into a grid of
 * sub-images. Set(SpriteData) remembers the data so splitting is possible. Set(Sprite) shows a
 * single piece and clears that data, which disables splitting.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片编辑器：显示选中的图片，可以把图片按列数、行数分割为图片数组
/// </summary>
public class UI_SpriteEditor : MonoBehaviour
{
    public Image image;
    public Text infoText;
    public GameObject splitPanel;
    public InputField columnIF;
    public InputField rowIF;
    public Button splitButton;

    SpriteData sd;

    void Awake()
    {
        splitButton.onClick.AddListener(OnClickSplitButton);
        splitPanel.SetActive(false);
    }

    public void Set(SpriteData sd)
    {
        this.sd = sd;
        gameObject.SetActive(true);
        ShowSprite(sd.name, sd.GetSprite());
        columnIF.text = sd.column.ToString();
        rowIF.text = sd.row.ToString();
        splitPanel.SetActive(false);
    }

    /// <summary>
    /// 显示分割后的一张图片
    /// </summary>
    public void Set(Sprite sprite)
    {
        sd = null;
        gameObject.SetActive(true);
        ShowSprite(sprite.name, sprite);
        splitPanel.SetActive(false);
    }

    void ShowSprite(string name, Sprite sprite)
    {
        image.sprite = sprite;
        // With no sprite, only the name is shown. Otherwise the pixel size is added on a second
        // line.
        infoText.text = sprite == null ? name : name + "\n" + (int)sprite.rect.width + " x " + (int)sprite.rect.height;
    }

    /// <summary>
    /// 打开分割设置（内置图片不能分割）
    /// </summary>
    public void OpenSpriteSplit()
    {
        if (sd == null || sd.IsInternalData)
        {
            return;
        }
        splitPanel.SetActive(true);
    }

    void OnClickSplitButton()
    {
        int column, row;
        // Nothing happens without sprite data, or on non-numeric or negative input. Zero passes
        // this check.
        if (sd == null || !int.TryParse(columnIF.text, out column) || !int.TryParse(rowIF.text, out row) || column < 0 || row < 0)
        {
            return;
        }
        sd.SaveSprtie(sd.GetSprite(), column, row, null);
        EventManager.OnUpdateData(sd);
        // Running Set again refreshes the preview and input fields from the saved data and hides
        // the split panel.
        Set(sd);
    }
}
