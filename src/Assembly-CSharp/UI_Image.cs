/*
 * An Image whose RectTransform is resized from its sprite by Tool.GetSpriteSize, using the size
 * the rect had at Start as the reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Image : Image
{
    private Vector2 initSize;

    private void UpdateImageSize()
    {
        if (this.sprite != null)
        {
            this.rectTransform.sizeDelta = Tool.GetSpriteSize(this.sprite, initSize);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Captured before the resize, so it records the starting size rather than a sprite-derived
        // one.
        initSize = rectTransform.sizeDelta;
        UpdateImageSize();
    }

    public static UI_Image Create(Transform parent)
    {
        return OBJ.CreateUI("UI/UI_Image", parent).GetComponent<UI_Image>();
    }
}
