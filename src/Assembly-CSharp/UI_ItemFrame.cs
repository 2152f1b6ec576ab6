/*
 * Item slot that Create loads from the UI/Game/UI_ItemFrame prefab. SetItemData then shows the
 * item's sprite and its use count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemFrame : MonoBehaviour
{
    public Image image;
    public Image selectImage;
    public Text countText;

    public ItemData id;

    public void SetItemData(ItemData id)
    {
        image.sprite = id.GetSprite();
        // The count text is written only when canUseCount is positive. Otherwise the existing text
        // is kept.
        if (id.canUseCount > 0)
        {
            countText.text = id.canUseCount.ToString();
        }

        this.id = id;
    }

    public static UI_ItemFrame Create(Transform parent)
    {
        return OBJ.CreateUI("UI/Game/UI_ItemFrame", parent).GetComponent<UI_ItemFrame>();
    }
}
