/*
 * Shows a modal list of selectable text boxes, pauses the game while it is enabled, and reports
 * the choice through E_OnSelect or, in multiple mode, E_OnSelect_Array. Add appends a box and
 * links its navigation node into a ring with its neighbours. Update, triggered by the isUpdate
 * flag, shows one page of up to sbLength boxes and lazily adds the page and cancel buttons.
 * OnSelect routes each click: page buttons move the window, confirm and cancel finish, and other
 * boxes either report a choice or toggle in the multi-select list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// 选择框面板
[FunctionClassInfo(Name = "选择框面板")]
public class UI_SelectBoxPanel : MonoBehaviour
{
    public delegate void D_OnSelect(UI_SelectBox sb);
    public delegate void D_OnSelect_Array(UI_SelectBox[] sbs);
    public D_OnSelect E_OnSelect;
    public D_OnSelect_Array E_OnSelect_Array;
    private RectTransform rt;
    public GridLayoutGroup grid;
    public UI_NodeManager nm;
    /// <summary>
    /// Holds every box in creation order, including cancel, confirm and page buttons; a box's index
    /// is its position here.
    /// </summary>
    private List<UI_SelectBox> list = new List<UI_SelectBox>();
    public Text label;
    [FunctionInfoAttribute(Name = "最后创建的选择框面板")]
    public static UI_SelectBoxPanel lastCreatedSelectBoxPanel;

    private int sbLength = 10;
    /// <summary>
    /// First list index of the visible page; the page spans sbIndex to sbIndex + sbLength - 1.
    /// </summary>
    private int sbIndex = 0;
    private bool isUpdate = false;
    /// <summary>
    /// Counts content boxes only. Each helper button offsets the increment made by Add, so page
    /// buttons depend on real choices alone.
    /// </summary>
    private int sbCount = 0;

    private bool isAddCancel = false;
    private UI_SelectBox cancelButton;
    private bool isMultiple = false;
    private List<UI_SelectBox> multipleList;
    private UI_SelectBox confirmButton;

    private UI_SelectBox upButton;
    private UI_SelectBox downButton;

    private void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    private void UpdateGrid()
    {
        // Cells take the panel width minus 40, so each box fills one row.
        grid.cellSize = new Vector2(rt.sizeDelta.x - 40, grid.cellSize.y);
    }

    void OnEnable()
    {
        Game.Pause();
    }

    void OnDisable()
    {
        Game.Recovery();
    }

    // 创建选择框面板
    [FunctionInfoAttribute(Name = "创建", Text = "创建一个选择框面板，标题为" + fi.same0 + "")]
    public static UI_SelectBoxPanel Create(string label)
    {
        UI_SelectBoxPanel sb = OBJ.CreateUI("UI/Game/UI_SelectBoxPanel").GetComponent<UI_SelectBoxPanel>();
        // A separate panel is created with this one to block input behind it.
        UI_Panel.Create(sb.transform); // 通过生成一个面板来实现面板屏障
        sb.SetLabel(label);
        sb.UpdateGrid();
        lastCreatedSelectBoxPanel = sb;
        return sb;
    }
    // 设置选择框面板的标题
    [FunctionInfoAttribute(Name = "设置标题", Text = "设置" + fi.same0 + "的标题为" + fi.same1 + "")]
    public void SetLabel(string label)
    {
        this.label.text = label;
    }

    // 获取选择框面板的标题
    [FunctionInfoAttribute(Name = "标题", Text = "" + fi.same0 + "的标题")]
    public string GetLabel()
    {
        return label.text;
    }

    // 向选择框面板添加选择框
    [FunctionInfoAttribute(Name = "添加", Text = "为" + fi.same0 + "添加一个内容为" + fi.same1 + "的选择框")]
    public UI_SelectBox Add(string str)
    {
        UI_SelectBox sb = UI_SelectBox.Create(grid.transform, this);
        sb.SetText(str);
        sb.index = list.Count;
        list.Add(sb);
        isUpdate = true;
        // Links the new box into a wrap-around chain. With boxes A, B and C, down or right goes A
        // to B to C and back to A, and up or left goes the reverse way.
        if (list.Count > 1)
        {
            list[list.Count - 2].node.down = list[list.Count - 1].node;
            list[list.Count - 2].node.right = list[list.Count - 1].node;
            if (list.Count > 2)
            {
                list[list.Count - 2].node.up = list[list.Count - 3].node;
                list[list.Count - 2].node.left = list[list.Count - 3].node;
            }
            list[list.Count - 1].node.up = list[list.Count - 2].node;
            list[list.Count - 1].node.left = list[list.Count - 2].node;
        }
        if (list.Count == 1)
        {
            // The first box added takes the navigation focus.
            nm.SetCurrentNode(list[0].node);
        }
        if (list.Count > 1)
        {
            list[0].node.up = list[list.Count - 1].node;
            list[0].node.left = list[list.Count - 1].node;
            list[list.Count - 1].node.down = list[0].node;
            list[list.Count - 1].node.right = list[0].node;
        }
        sbCount++;
        return sb;
    }

    public void AddArray(string[] strs)
    {
        if (strs == null) return;
        for (int i = 0; i < strs.Length; i++)
        {
            Add(strs[i]);
        }
    }

    // 更新
    private void Update()
    {
        if (isUpdate)
        {
            // Boxes outside the current page are hidden, while cancel and confirm stay visible on
            // every page. With sbIndex 10, indices 10 to 19 are shown.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == cancelButton || list[i] == confirmButton) continue;
                if (i < sbIndex || i >= sbIndex + sbLength)
                {
                    list[i].gameObject.SetActive(false);
                }
                else
                {
                    list[i].gameObject.SetActive(true);
                }
            }

            // Page buttons are created only once the content exceeds a page. Their visibility is
            // set after the loop so the loop's hiding cannot override it. Up shows when not on the
            // first page, and down shows while more than sbLength content boxes remain from
            // sbIndex.
            if (sbCount > sbLength)
            {
                AddUp();
                AddDown();
                upButton.gameObject.SetActive(sbIndex > 0);
                downButton.gameObject.SetActive(sbCount - sbIndex > sbLength);
            }

            if (isAddCancel)
            {
                AddCanacel_();
                isAddCancel = false;
            }

            isUpdate = false;
        }
    }

    // 添加一个取消按钮
    public void AddCanacel()
    {
        // Deferred to the next Update so the cancel box comes after every box added this frame and
        // after any page buttons.
        isAddCancel = true;
        isUpdate = true;
    }

    private void AddCanacel_()
    {
        cancelButton = Add("取消选择");
        sbCount--;
        cancelButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
        // Closing through the node manager then also closes this panel.
        nm.E_OnClose += Close;
    }

    // 开启多选模式
    public void OpenMultiple()
    {
        // sbCount is lowered here and raised again by Add, so the confirm button does not count as
        // content.
        isMultiple = true;
        sbCount--;
        confirmButton = Add("确定");
        confirmButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
    }

    public void AddUp()
    {
        // Page buttons are created at most once.
        if (upButton != null) return;
        upButton = Add("上一页");
        sbCount--;
        upButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
    }

    public void AddDown()
    {
        if (downButton != null) return;
        downButton = Add("下一页");
        sbCount--;
        downButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
    }

    // 当选框被选中时向面板发送消息
    public void OnSelect(UI_SelectBox sb)
    {
        if (sb == downButton || sb == upButton)
        {
            if (sb == downButton)
            {
                if (sbLength > (list.Count - sbIndex))
                {
                    sbIndex = list.Count - sbIndex;
                }
                else
                {
                    sbIndex += sbLength;
                }

            }
            else if (sb == upButton)
            {
                // Moving up clamps at zero, e.g. sbIndex 5 becomes 0 rather than -5.
                if (sbIndex - sbLength < 0)
                {
                    sbIndex = 0;
                }
                else
                {
                    sbIndex -= sbLength;
                }
            }

            isUpdate = true;
            // Update is called directly so visibility is current before focus is chosen below.
            Update();

            // Focus stays on the clicked page button if it is still visible; otherwise it moves to
            // the other page button.
            if (sb == downButton)
            {
                if (downButton.gameObject.activeSelf == true)
                {
                    nm.SetCurrentNode(downButton.node);
                }
                else
                {
                    nm.SetCurrentNode(upButton.node);
                }
            }
            else if (sb == upButton)
            {
                if (upButton.gameObject.activeSelf == true)
                {
                    nm.SetCurrentNode(upButton.node);
                }
                else
                {
                    nm.SetCurrentNode(downButton.node);
                }
            }

            return;
        }

        if (sb == confirmButton)
        {
            // When nothing was toggled, the array event still fires with an empty array.
            if (multipleList != null)
            {
                if (E_OnSelect_Array != null) E_OnSelect_Array(multipleList.ToArray());
            }
            else
            {
                if (E_OnSelect_Array != null) E_OnSelect_Array(new UI_SelectBox[0]);
            }
            Close();
            return;
        }

        if (sb != cancelButton)
        {
            // In multiple mode a click toggles the box's membership and colour, and the panel
            // stays open until confirm.
            if (isMultiple)
            {
                if (multipleList == null) multipleList = new List<UI_SelectBox>();

                if (multipleList.Contains(sb))
                {
                    sb.SetButtonColor(Color.white);
                    multipleList.Remove(sb);
                }
                else
                {
                    sb.SetButtonColor(new Color(0, 0.4f, 1f, 0.5f));
                    multipleList.Add(sb);
                }
                return;
            }
            else
            {
                if (E_OnSelect != null) E_OnSelect(sb);
            }            
        }
        
        // Cancel reaches here without raising any event.
        Close();
    }

    // 关闭面板
    [FunctionInfoAttribute(Name = "关闭", Text = "关闭" + fi.same0 + "")]
    public void Close()
    {
        // Destroying the object triggers OnDisable, which resumes the game.
        Destroy(gameObject);
    }

    private void OnClickUp()
    {
        
    }

    private void OnClickDown()
    {
        
    }
}
