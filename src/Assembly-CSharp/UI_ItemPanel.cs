/*
 * Shows one item frame per entry of an SK_ItemControl's list in a grid and lets the player move a
 * single highlight over them. A selection can be made by item data or by a direction. Each change
 * clears the old highlight, sets the new one and raises E_OnSelectItemFrame. Nothing is
 * highlighted until the first selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 物品面板：显示单位的所有物品，用方向键选择
public class UI_ItemPanel : MonoBehaviour
{
    public delegate void D_OnSelectItemFrame(UI_ItemFrame itf);
    public event D_OnSelectItemFrame E_OnSelectItemFrame;

    public GridLayoutGroup grid;
    // 每行的物品数(上下选择时移动的数量)
    public int columnCount = 5;

    private List<UI_ItemFrame> list = new List<UI_ItemFrame>();
    /// <summary>
    /// -1 means no frame is selected yet.
    /// </summary>
    private int index = -1;

    public static UI_ItemPanel Create(SK_ItemControl ic)
    {
        UI_ItemPanel ip = OBJ.CreateUI("UI/Game/UI_ItemPanel", null).GetComponent<UI_ItemPanel>();
        for (int i = 0; i < ic.list.Count; i++)
        {
            UI_ItemFrame itf = UI_ItemFrame.Create(ip.grid.transform);
            itf.SetItemData(ic.list[i]);
            itf.selectImage.enabled = false;
            ip.list.Add(itf);
        }
        return ip;
    }

    public void Select(ItemData id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // The first frame whose id equals the given data is selected. With no match, the
            // selection stays as it is.
            if (list[i].id == id)
            {
                Select(i);
                return;
            }
        }
    }

    private void Select(int index)
    {
        if (index < 0 || index >= list.Count)
        {
            return;
        }
        // The old index is range-checked so the first selection, made from -1, has nothing to
        // clear.
        if (this.index >= 0 && this.index < list.Count)
        {
            list[this.index].selectImage.enabled = false;
        }
        this.index = index;
        list[index].selectImage.enabled = true;
        if (E_OnSelectItemFrame != null)
        {
            E_OnSelectItemFrame(list[index]);
        }
    }

    // 按方向移动选择(左右移动一格，上下移动一行)
    public void Select_Offset(Vector2 axis)
    {
        int offset = 0;
        if (axis.x > 0) offset += 1;
        else if (axis.x < 0) offset -= 1;
        // Up moves back one row and down moves forward one row. With columnCount 5, up gives -5,
        // and up-right gives 1-5 = -4.
        if (axis.y > 0) offset -= columnCount;
        else if (axis.y < 0) offset += columnCount;
        if (offset == 0 || list.Count == 0)
        {
            return;
        }
        // Starting from -1, right selects 0. Left gives -2, which wraps below to Count-2, so with
        // 7 items that is index 5.
        int i = index + offset;
        if (i < 0 || i >= list.Count)
        {
            // 左右移动时循环
            if (axis.y != 0)
            {
                // Any move with a vertical part that leaves the list is ignored, so the selection
                // stays put.
                return;
            }
            // Only left or right moves get here, so i is between -2 and Count and the modulo
            // brings it back into range.
            i = (i + list.Count) % list.Count;
        }
        Select(i);
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
