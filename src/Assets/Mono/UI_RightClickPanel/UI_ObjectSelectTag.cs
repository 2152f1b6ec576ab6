/*
 * One collapsible category in an object picker, made of a header button and a grid of object
 * frames. The tag keeps its own list of frames and forwards their click events. Whenever frames
 * are added or removed, or the category is toggled, it resizes its RectTransform to the header
 * height plus the visible grid rows, so a parent can read GetSize. GetObjectSelectFrame also
 * reports how many rows lie before a frame, which lets a caller compute its offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对象选择面板中的一个分类标签：标题按钮（点击展开/收起）和下面的对象框网格
/// </summary>
public class UI_ObjectSelectTag : MonoBehaviour
{
    public Text label;
    public Button tagButton;
    public GridLayoutGroup grid;

    /// <summary>
    /// 分类名
    /// </summary>
    public new string tag;

    public delegate void D_OnClickTag(UI_ObjectSelectTag ost);
    public event D_OnClickTag E_OnClickTag;
    public event UI_ObjectSelectFrame.D_OnClick E_OnClick;

    List<UI_ObjectSelectFrame> osfList = new List<UI_ObjectSelectFrame>();
    bool isOpen = true;
    RectTransform rt;

    public static UI_ObjectSelectTag Create(string name, Transform parent)
    {
        UI_ObjectSelectTag ost = OBJ.CreateUI("UI/GameEditor/UI_ObjectSelectTag", parent).GetComponent<UI_ObjectSelectTag>();
        ost.tag = name;
        ost.label.text = name;
        return ost;
    }

    void Awake()
    {
        rt = GetComponent<RectTransform>();
        tagButton.onClick.AddListener(OnClickTag);
    }

    public void Add(object obj)
    {
        UI_ObjectSelectFrame.Create(obj, grid.transform).SetTag(this);
    }

    public void AddOSF(UI_ObjectSelectFrame osf)
    {
        osfList.Add(osf);
        osf.transform.SetParent(grid.transform);
        osf.E_OnClick += OnClickFrame;
        UpdateSize();
    }

    public void RemoveOSF(UI_ObjectSelectFrame osf)
    {
        // Only unhooks the frame and drops it from the list. Its GameObject stays where it is.
        osfList.Remove(osf);
        osf.E_OnClick -= OnClickFrame;
        UpdateSize();
    }

    /// <summary>
    /// 标题加上展开的网格的尺寸
    /// </summary>
    public Vector2 GetSize()
    {
        return rt.sizeDelta;
    }

    /// <summary>
    /// 网格中一格的尺寸（含间距）
    /// </summary>
    public Vector2 GetGridFrameSize()
    {
        return grid.cellSize + grid.spacing;
    }

    /// <summary>
    /// 查找对象框，rows为它之前的行数（找不到时为全部行数）
    /// </summary>
    public UI_ObjectSelectFrame GetObjectSelectFrame(object obj, out int rows)
    {
        int columns = GetColumnCount();
        for (int i = 0; i < osfList.Count; i++)
        {
            if (osfList[i].obj == obj)
            {
                // With 3 columns, the frame at index 7 sits after 7 / 3 = 2 full rows.
                rows = i / columns;
                return osfList[i];
            }
        }
        // When the frame is not found, a ceiling division gives the total row count, so 7 frames
        // in 3 columns make 3 rows. A closed category contributes 0 rows.
        rows = isOpen ? (osfList.Count + columns - 1) / columns : 0;
        return null;
    }

    int GetColumnCount()
    {
        float width = grid.GetComponent<RectTransform>().rect.size.x;
        // n cells need only n - 1 gaps, so one spacing is added back. Width 300, cell 90 and
        // spacing 10 give (300 + 10) / 100 = 3 columns. The minimum of 1 keeps the divisions by
        // the column count from dividing by zero.
        return Mathf.Max(1, (int)((width + grid.spacing.x) / GetGridFrameSize().x));
    }

    void UpdateSize()
    {
        float height = tagButton.GetComponent<RectTransform>().sizeDelta.y;
        if (isOpen)
        {
            int columns = GetColumnCount();
            height += (osfList.Count + columns - 1) / columns * GetGridFrameSize().y;
        }
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
    }

    void OnClickTag()
    {
        isOpen = !isOpen;
        grid.gameObject.SetActive(isOpen);
        UpdateSize();
        if (E_OnClickTag != null)
        {
            E_OnClickTag(this);
        }
    }

    void OnClickFrame(UI_ObjectSelectFrame osf)
    {
        if (E_OnClick != null)
        {
            E_OnClick(osf);
        }
    }
}
