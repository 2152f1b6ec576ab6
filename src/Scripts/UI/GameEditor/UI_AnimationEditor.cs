/*
 * Keeps an AnimationData's aidArray in step with a grid of UI_AnimationFrame rows. Set rebuilds
 * the rows from the array, the parameterless Add appends a new entry to both the array and the
 * grid, and Delete, called back by a frame, drops that frame's entry from the array. When a frame
 * reports that its sprites changed, a flag raised one frame later makes LateUpdate widen the grid
 * and its cells to fit the widest frame. Start reads the grid's width into minWidth, which acts as
 * the floor for that sizing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_AnimationEditor : MonoBehaviour
{
    public RectTransform grid;
    public Button addButton;

    /// <summary>
    /// One frame per row created through Add(AnimationInfoData), in creation order; LateUpdate
    /// measures these and Clear destroys them.
    /// </summary>
    List<UI_AnimationFrame> list = new List<UI_AnimationFrame>();

    /// <summary>
    /// Data being edited; while it is null, Add only creates rows on screen and Delete changes
    /// nothing.
    /// </summary>
    AnimationData ad;

    float minWidth;//初始格子宽度

    /// <summary>
    /// Starts true so the first LateUpdate runs one sizing pass; it is cleared before the pass so
    /// each request runs at most once.
    /// </summary>
    bool updateGridSize = true;//更新格子大小判断

    /// <summary>
    /// Read only when a row is created, so changing it later does not affect rows that already
    /// exist.
    /// </summary>
    public bool canEdit = true;//可编辑判断

    void Start()
    {
        addButton.onClick.AddListener(Add);
        minWidth = (grid.transform as RectTransform).sizeDelta.x;

    }

    /// <summary>
    /// 设置动画
    /// </summary>
    /// <param name="ad"></param>
    public void Set(AnimationData ad)
    {
        this.ad = ad;
        // Rows from a previous AnimationData are destroyed first; the overload that takes
        // AnimationInfoData is used so the array being loaded is not grown again.
        Clear();
        for (int i = 0; i < ad.aidArray.Length; i++)
        {
            Add(ad.aidArray[i]);
        }
        gameObject.SetActive(true);
    }

    void Clear()
    {
        for (int i = 0; i < list.Count; i++)
        {
            Destroy(list[i].gameObject);
        }
        list.Clear();
    }

    void LateUpdate()
    {
        //调整格子大小
        if (updateGridSize)
        {
            updateGridSize = false;

            float maxWidth = minWidth;
            for (int i = 0; i < list.Count; i++)
            {

                // Width comes from each frame's own GridLayoutGroup RectTransform.
                if ((list[i].grid.transform as RectTransform).sizeDelta.x > maxWidth)
                {
                    maxWidth = (list[i].grid.transform as RectTransform).sizeDelta.x;
                }
            }
            // Resizes only when some frame is wider than the start width, e.g. a widest frame of
            // 400 gives a grid width of 500 and a cell width of 490.
            if (maxWidth != minWidth)
            {
                maxWidth += 100;
                grid.sizeDelta = new Vector2(maxWidth, grid.sizeDelta.y);
                grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(maxWidth - 10, grid.GetComponent<GridLayoutGroup>().cellSize.y);
            }
        }
    }

    /// <summary>
    /// 添加动画
    /// </summary>
    public void Add()
    {
        AnimationInfoData aid = new AnimationInfoData();//创建一个新的AnimationInfoData
        aid.iconPath = new string[] { "Null" };

        if (ad != null)
        {//如果动画数据不为空
            // The first entry of an empty array is named Idle; later entries get no name here.
            if (ad.aidArray.Length <= 0)
            {//动画数据中没有AnimationInfoData
                aid.name = "Idle";
            }
            // Arrays have a fixed length, so the entry is added by copying into an array one slot
            // longer and placing it last.
            AnimationInfoData[] newAidArray = new AnimationInfoData[ad.aidArray.Length + 1];//添加新动画
            ad.aidArray.CopyTo(newAidArray, 0);
            newAidArray[newAidArray.Length - 1] = aid;
            ad.aidArray = newAidArray;
        }
        Add(aid);//编辑界面新增
    }

    public void Add(AnimationInfoData aid)
    {
        UI_AnimationFrame af = UI_AnimationFrame.Create(grid, aid);
        if (!canEdit)
        {
            af.HideEditButton();
        }
        // The frame calls these when its delete button is clicked and when its sprites have been
        // set.
        af.De_OnDelete = Delete;
        af.De_OnSetAnimationEnd = UpdateGridSize;
        list.Add(af);
    }

    public void UpdateGridSize()
    {
        StartCoroutine(UpdateGridSize_I());
    }

    /// <summary>
    /// Raises the flag one frame later, so LateUpdate measures widths after the frame holding the
    /// new images has passed.
    /// </summary>
    public IEnumerator UpdateGridSize_I()
    {
        yield return null;
        updateGridSize = true;
    }

    public void Delete(UI_AnimationFrame af)
    {
        if (ad != null)
        {
            list.Remove(af);

            int count = 0;
            // Sized one less than the old array, so af.aid must appear in it exactly once; entries
            // are compared by reference, e.g. deleting the second of three leaves the first and
            // third in order.
            AnimationInfoData[] newAidArray = new AnimationInfoData[ad.aidArray.Length - 1];
            for (int i = 0; i < ad.aidArray.Length; i++)
            {
                if (ad.aidArray[i] != af.aid)
                {
                    newAidArray[count] = ad.aidArray[i];
                    count++;
                }
            }
            ad.aidArray = newAidArray;
        }
    }
}
