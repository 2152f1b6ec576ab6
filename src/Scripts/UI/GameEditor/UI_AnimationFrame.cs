/*
 * One row of the animation editor for a single AnimationInfoData. Create instantiates the prefab
 * under a parent and calls Set, which binds the name, play time, tag, priority and loop controls
 * to the data, shows its sprites as thumbnails and plays it on ua. Awake builds the chain of edit
 * controls, so it must have run before Set or HideEditButton use them. Sprites picked in the
 * sprite panel are stored in the data, the thumbnails are rebuilt and the owner is notified
 * through De_OnSetAnimationEnd. The delete button notifies De_OnDelete and then destroys the row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_AnimationFrame : MonoBehaviour
{

    public UnitAnimation ua;
    UI_EditFrame addEf;
    UI_EditFrame editEf;
    UI_EditFrame clearEf;
    UI_EditFrame nameEF;
    UI_EditFrame tagEF;//动画标签编辑框
    UI_EditFrame playTimeEF;
    UI_EditFrame priorityEF;
    UI_EditFrame loopEF;
    UI_EditFrame deleteEF;
    /// <summary>
    /// Parent of the first edit control; Awake creates each later control under the one before it.
    /// </summary>
    public RectTransform editPanel;

    /// <summary>
    /// Holds the sprite thumbnails; its cellSize is the box each sprite is fitted into.
    /// </summary>
    public GridLayoutGroup grid;

    public AnimationInfoData aid;

    /// <summary>
    /// Image components of the thumbnails; each sits inside an ImageBottom holder, and ClearImage
    /// destroys the holder.
    /// </summary>
    List<Image> imageList = new List<Image>();

    public delegate void D_OnDelete(UI_AnimationFrame af);
    public delegate void D_OnSetAnimationEnd();

    /// <summary>
    /// Set by the owning editor; each is checked for null before it is called.
    /// </summary>
    public D_OnDelete De_OnDelete;
    public D_OnSetAnimationEnd De_OnSetAnimationEnd;

    void Awake()
    {
        // Each control is parented to the one created before it, so this order fixes their
        // nesting.
        editEf = UI_EditFrame.CreateButton(editPanel.transform, "编辑动画", OnClickEditAnimation);
        nameEF = UI_EditFrame.Create(editEf.transform, "名字");
        tagEF = UI_EditFrame.Create(nameEF.transform, "标签");
        playTimeEF = UI_EditFrame.Create(tagEF.transform, "播放时间");
        priorityEF = UI_EditFrame.Create(playTimeEF.transform, "优先级");
        loopEF = UI_EditFrame.Create(priorityEF.transform, "循环");
        deleteEF = UI_EditFrame.CreateButton(loopEF.transform, "<color=red>删除</color>", OnClickDeleteAnimation);

    }


    /// <summary>
    /// 编辑动画
    /// </summary>
    void OnClickEditAnimation()
    {
        // Opens a sprite picker that passes the chosen sprites to OnSetAnimationEnd.
        UI_SpritePanel.Create(OnSetAnimationEnd);
    }

    /// <summary>
    /// 删除动画
    /// </summary>
    void OnClickDeleteAnimation()
    {
        // Without data the row is neither reported nor destroyed.
        if (aid == null)
        {
            return;
        }
        if (De_OnDelete != null)
        {
            // The owner is told first, while aid is still reachable from this row, so it can
            // remove that entry from its array.
            De_OnDelete(this);
        }
        Destroy(this.gameObject);
    }

    void OnSetAnimationEnd(SpriteData[] sps)
    {
        if (aid != null)
        {
            // With aid null the sprites are not stored and UpdateImage returns without touching
            // the thumbnails, but the owner is still notified.
            aid.SetSpriteArray(sps);
        }
        UpdateImage();
        if (De_OnSetAnimationEnd != null)
        {
            De_OnSetAnimationEnd();
        }
    }

    void OnSetNameEnd(string name)
    {
    }

    void OnSetPlayTimeEnd(string time)
    {
    }

    void OnSetLoopEnd(bool be)
    {
    }

    #region UI update

    void ClearImage()
    {
        for (int i = 0; i < imageList.Count; i++)
        {
            // Destroying the ImageBottom parent removes the holder and its image together.
            Destroy(imageList[i].transform.parent.gameObject);
        }
        imageList.Clear();
    }

    void AddImage(Sprite sp)
    {
        // The grid lays out the holder into a cell; the image inside is sized separately so it
        // keeps the sprite's proportions.
        RectTransform go = (new GameObject("ImageBottom")).AddComponent<RectTransform>();
        Image img = (new GameObject("Image")).AddComponent<Image>();
        go.transform.SetParent(grid.transform, false);
        img.transform.SetParent(go, false);
        img.transform.localPosition = Vector2.zero;
        img.sprite = sp;
        img.GetComponent<RectTransform>().sizeDelta = Tool.GetSpriteSize(img.sprite, grid.cellSize);//按比例调整图片大小
        imageList.Add(img);
    }

    void UpdateImage()
    {
        if (aid == null)
        {
            return;
        }
        // Thumbnails are rebuilt from scratch, one per entry of GetSpriteArray, in array order.
        ClearImage();
        for (int i = 0; i < aid.GetSpriteArray().Length; i++)
        {
            AddImage(aid.GetSpriteArray()[i]);
        }
    }
    #endregion

    public void Set(AnimationInfoData aid)
    {
        this.aid = aid;

        // Members are named by strings here, so renaming a member of AnimationInfoData is not
        // caught by the compiler.
        nameEF.ValueEdit(aid, "name");
        playTimeEF.ValueEdit(aid, "playTime");
        tagEF.ValueEdit(aid, "tag");
        priorityEF.ValueEdit(aid, "priority");
        loopEF.ValueEdit(aid, "loop");
        UpdateImage();
        ua.Play(aid, true);


    }

    public void HideEditButton()
    {
        // Disables all seven controls created in Awake, including delete, for read-only viewing.
        editEf.SetInteractable(false);
        nameEF.SetInteractable(false);
        tagEF.SetInteractable(false);
        playTimeEF.SetInteractable(false);
        priorityEF.SetInteractable(false);
        loopEF.SetInteractable(false);
        deleteEF.SetInteractable(false);
    }

    public static UI_AnimationFrame Create(Transform parent, AnimationInfoData aid)
    {
        // Set runs right after instantiation and uses the controls built in Awake.
        UI_AnimationFrame arf = OBJ.CreateUI("UI/GameEditor/UI_AnimationFrame", parent).GetComponent<UI_AnimationFrame>();
        arf.Set(aid);
        return arf;
    }
}
