/*
 * Builds a tree of row buttons in which each node keeps its children in list and parents their
 * objects under nodeRt. Any change marks the root with updateNode. The root's LateUpdate then lays
 * out the whole tree once, placing visible rows top to bottom and reporting the total size through
 * E_OnUpdateSize. Click, double-click, right-click and drag-end events are raised on the root's
 * events, and the last clicked, added and deleted positions are stored on the root, so a panel
 * listens to the root alone. Renaming goes through inputField, whose end event fires once per
 * subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 层级节点（对象库、触发器、属性面板的树节点）
/// 节点的事件都由根节点发出，面板只需监听根节点
/// </summary>
public class UI_ButtonNode : MonoBehaviour
{
    public const string PATH = "UI/GameEditor/UI_ButtonNode";
    /// <summary>
    /// OnPointerUp compares the pointer id with this value to tell a right-button release from
    /// other releases.
    /// </summary>
    const int RIGHT_POINTER_ID = -2;  //鼠标右键的指针ID

    public Button button;           //节点行（按钮的图片作为选中底色）
    public Text text;
    public Text valueText;
    public Image icon;
    public Button shrinkButton;     //数组符号（展开/收起）
    public Text shrinkText;
    public InputField inputField;   //修改名字
    public RectTransform nodeRt;    //子节点容器

    /// <summary>
    /// lineHeight is the height of one row, and each level of depth is shifted right by indent.
    /// doubleClickTime is the longest gap in seconds between two clicks that still counts as a
    /// double click.
    /// </summary>
    public float lineHeight = 30;
    public float lineWidth = 300;
    public float indent = 20;
    public float doubleClickTime = 0.3f;

    public object value;
    public object type;
    public object target;
    public string classify;

    public bool canRevise = true;
    public bool canDelete = true;
    public bool canAddNode = true;

    /// <summary>
    /// 在根节点上设为true后，下一帧重新排列整棵树
    /// </summary>
    public bool updateNode;

    /// <summary>
    /// A null parentNode marks the root; lastParentNode holds the previous parent after
    /// SetParentNode moves this node.
    /// </summary>
    public UI_ButtonNode parentNode;
    public UI_ButtonNode lastParentNode;
    /// <summary>
    /// The order of list is both the display order and the sibling order of the child objects.
    /// </summary>
    public List<UI_ButtonNode> list = new List<UI_ButtonNode>();

    public delegate void D_OnNode(UI_ButtonNode bn);
    public delegate void D_OnEndDrag(UI_ButtonNode node, UI_ButtonNode targetNode);
    public delegate void D_OnUpdateSize(Vector2 size);
    public delegate void D_OnInputTextEnd(UI_ButtonNode bn, string text);

    public event D_OnNode E_OnClick;
    public event D_OnNode E_OnDoubleClick;
    public event D_OnNode E_OnRightClick;
    public event D_OnEndDrag E_OnEndDrag;
    public event D_OnUpdateSize E_OnUpdateSize;
    /// <summary>
    /// 名字输入结束（一次性：触发后清空）
    /// </summary>
    public event D_OnInputTextEnd E_OnInputTextEnd;

    bool isArray;
    /// <summary>
    /// Array nodes start open, so children show as soon as they are added.
    /// </summary>
    bool isOpen = true;
    Color initTextColor = Color.black;
    /// <summary>
    /// -1 means no first click is waiting for a second.
    /// </summary>
    float lastClickTime = -1;
    /// <summary>
    /// Set by Layout and read by FindNodeAt to map a drop point to a row.
    /// </summary>
    float treeY;                    //距根节点顶端的距离
    bool isDrag;

    //以下只在根节点上记录
    UI_ButtonNode lastClickNode;
    UI_ButtonNode lastAddNode;
    UI_ButtonNode lastDeleteNodeParentNode;
    int lastDeleteNodeIndex = -1;

    public static UI_ButtonNode Create(Transform parent)
    {
        return OBJ.CreateUI(PATH, parent).GetComponent<UI_ButtonNode>();
    }

    public static UI_ButtonNode Create(Transform parent, string name)
    {
        UI_ButtonNode bn = Create(parent);
        bn.SetText(name);
        return bn;
    }

    /// <summary>
    /// The root is made an array so that its children are shown and it has a shrink button.
    /// </summary>
    public static UI_ButtonNode CreateRoot(Transform parent, string name)
    {
        UI_ButtonNode bn = Create(parent, name);
        bn.IsArray = true;
        return bn;
    }

    void Awake()
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Top-left anchors and pivots make anchoredPosition count downward with negative y. The
        // child container starts one row down and one indent to the right.
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(0, 1);
        rt.pivot = new Vector2(0, 1);
        nodeRt.anchorMin = new Vector2(0, 1);
        nodeRt.anchorMax = new Vector2(0, 1);
        nodeRt.pivot = new Vector2(0, 1);
        nodeRt.anchoredPosition = new Vector2(indent, -lineHeight);

        initTextColor = text.color;
        button.onClick.AddListener(OnClickButton);
        shrinkButton.onClick.AddListener(OnClickShrinkButton);
        inputField.onEndEdit.AddListener(OnInputEnd);
        inputField.gameObject.SetActive(false);

        // An existing UI_EventCallback on the button is reused; its drag and pointer-up events
        // drive dragging and right clicks.
        UI_EventCallback ec = button.GetComponent<UI_EventCallback>();
        if (ec == null)
        {
            ec = button.gameObject.AddComponent<UI_EventCallback>();
        }
        ec.E_OnDrag += OnDrag;
        ec.E_OnPointerUp += OnPointerUp;

        UpdateShrinkButton();
        // The node has no parent yet, so this flags the node itself; attaching it later flags the
        // new root.
        Root.updateNode = true;
    }

    void LateUpdate()
    {
        // Only the root lays out. Clearing the flag first means several changes in one frame lead
        // to a single layout.
        if (parentNode == null && updateNode)
        {
            updateNode = false;
            UpdateNode();
        }
    }

    #region 属性

    public UI_ButtonNode Root
    {
        get
        {
            // Walks up the parent chain, so the cost grows with depth and is paid by most
            // operations.
            UI_ButtonNode n = this;
            while (n.parentNode != null)
            {
                n = n.parentNode;
            }
            return n;
        }
    }

    /// <summary>
    /// 节点类型（比较用的字符串）
    /// </summary>
    public string Type
    {
        get { return type == null ? null : type.ToString(); }
    }

    public ObjectData od
    {
        get { return value as ObjectData; }
    }

    /// <summary>
    /// 是否是数组节点（显示数组符号，可以展开）
    /// </summary>
    public bool IsArray
    {
        get { return isArray; }
        // Setting the value always flags a relayout, even when the value does not change.
        set
        {
            isArray = value;
            UpdateShrinkButton();
            Root.updateNode = true;
        }
    }

    public UI_ButtonNode LastClickNode
    {
        // These read the root's records, so any node in the tree gives the same answer.
        get { return Root.lastClickNode; }
    }

    public UI_ButtonNode LastAddNode
    {
        get { return Root.lastAddNode; }
    }

    public UI_ButtonNode LastDeleteNodeParentNode
    {
        get { return Root.lastDeleteNodeParentNode; }
    }

    public int LastDeleteNodeIndex
    {
        get { return Root.lastDeleteNodeIndex; }
    }

    public bool IsClassify()
    {
        return !string.IsNullOrEmpty(classify);
    }

    #endregion

    #region 节点操作

    public UI_ButtonNode Add()
    {
        // SetParentNode also turns this node into an array, so any node that gains a child shows
        // the shrink button.
        UI_ButtonNode bn = Create(nodeRt);
        bn.SetParentNode(this);
        Root.lastAddNode = bn;
        return bn;
    }

    public UI_ButtonNode Add(string name)
    {
        UI_ButtonNode bn = Add();
        bn.SetText(name);
        return bn;
    }

    public UI_ButtonNode Add(string name, object value)
    {
        UI_ButtonNode bn = Add(name);
        bn.value = value;
        return bn;
    }

    public UI_ButtonNode AddArray(string name)
    {
        UI_ButtonNode bn = Add(name);
        bn.IsArray = true;
        return bn;
    }

    /// <summary>
    /// 添加类别节点（有上级类别的放到上级类别节点下）
    /// </summary>
    public UI_ButtonNode AddClassify(ClassifyData cd)
    {
        UI_ButtonNode pn = null;
        // The category named by cd.classify is searched for without being created. If the name is
        // empty or not found, the node goes directly under this node.
        if (!string.IsNullOrEmpty(cd.classify))
        {
            pn = GetClassificationNode(cd.classify, false);
        }
        if (pn == null)
        {
            pn = this;
        }
        UI_ButtonNode bn = pn.Add(cd.name, cd);
        // classify stores the id, so later lookups by cd.id find this node.
        bn.classify = cd.id;
        bn.IsArray = true;
        bn.SetSprite(SpriteManager.GetInstance().folder);
        if (cd.index >= 0)
        {
            bn.SetIndex(cd.index, false);
        }
        return bn;
    }

    /// <summary>
    /// 获取类别节点，没有时可以创建（以类别名为名字）
    /// </summary>
    public UI_ButtonNode GetClassificationNode(string classify, bool create)
    {
        // FindClassify searches the children and their subtrees, not this node itself. A new
        // category goes directly under this node, with the category text as both its name and its
        // classify.
        UI_ButtonNode bn = FindClassify(classify);
        if (bn == null && create)
        {
            bn = Add(classify);
            bn.classify = classify;
            bn.IsArray = true;
            bn.SetSprite(SpriteManager.GetInstance().folder);
        }
        return bn;
    }

    UI_ButtonNode FindClassify(string classify)
    {
        // Depth first: a child and its whole subtree are searched before the next child, and the
        // first match wins.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].classify == classify)
            {
                return list[i];
            }
            UI_ButtonNode bn = list[i].FindClassify(classify);
            if (bn != null)
            {
                return bn;
            }
        }
        return null;
    }

    /// <summary>
    /// 查找值为value的节点（包括自己和所有子节点）
    /// </summary>
    public UI_ButtonNode Find(object value)
    {
        // The static Equals treats two nulls as equal, so Find(null) returns the first node
        // without a value, starting with this one.
        if (Equals(this.value, value))
        {
            return this;
        }
        for (int i = 0; i < list.Count; i++)
        {
            UI_ButtonNode bn = list[i].Find(value);
            if (bn != null)
            {
                return bn;
            }
        }
        return null;
    }

    public T[] GetAllValue<T>()
    {
        // Only direct children are read; values that are null or not of type T are skipped.
        List<T> values = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].value is T)
            {
                values.Add((T)list[i].value);
            }
        }
        return values.ToArray();
    }

    public void SetParentNode(UI_ButtonNode node)
    {
        // Attaching to itself or to one of its own descendants would make a cycle, so those calls
        // do nothing.
        if (node == this || node.IsChildOf(this))
        {
            return;
        }
        lastParentNode = parentNode;
        if (parentNode != null)
        {
            parentNode.list.Remove(this);
        }
        parentNode = node;
        node.list.Add(this);
        node.IsArray = true;
        transform.SetParent(node.nodeRt);
        // The scale is reset after reparenting so the row keeps unit size under its new container.
        transform.localScale = Vector3.one;
        Root.updateNode = true;
    }

    /// <summary>
    /// 是否是node的子孙节点
    /// </summary>
    bool IsChildOf(UI_ButtonNode node)
    {
        // The walk starts from the parent, so a node is not its own child and a root is a child of
        // nothing.
        UI_ButtonNode n = parentNode;
        while (n != null)
        {
            if (n == node)
            {
                return true;
            }
            n = n.parentNode;
        }
        return false;
    }

    public int GetIndex()
    {
        if (parentNode == null)
        {
            return -1;
        }
        return parentNode.list.IndexOf(this);
    }

    /// <summary>
    /// 设置在父节点中的位置
    /// </summary>
    /// <param name="updateNow">立即重新排列，否则在帧末排列</param>
    public void SetIndex(int index, bool updateNow)
    {
        if (parentNode == null)
        {
            return;
        }
        List<UI_ButtonNode> l = parentNode.list;
        // Removing first and then clamping to the remaining count makes any large index append.
        // With three children and this one at 0, SetIndex(5) clamps to 2 and puts it last. Every
        // sibling index is then rewritten so the object order matches list.
        l.Remove(this);
        index = Mathf.Clamp(index, 0, l.Count);
        l.Insert(index, this);
        for (int i = 0; i < l.Count; i++)
        {
            l[i].transform.SetSiblingIndex(i);
        }
        Refresh(updateNow);
    }

    /// <summary>
    /// 删除节点
    /// </summary>
    /// <param name="updateNow">立即重新排列，否则在帧末排列</param>
    public void Delete(bool updateNow)
    {
        // The root is taken before Remove, because once detached this node would report itself as
        // the root. The parent and index are recorded on the root so a listener can tell where the
        // node was.
        UI_ButtonNode root = Root;
        if (parentNode != null)
        {
            root.lastDeleteNodeParentNode = parentNode;
            root.lastDeleteNodeIndex = GetIndex();
        }
        Remove();
        root.Refresh(updateNow);
    }

    /// <summary>
    /// 清空所有子节点
    /// </summary>
    public void ClearArray(bool updateNow)
    {
        // Walking backwards is needed because each Remove takes the child out of list.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            list[i].Remove();
        }
        Refresh(updateNow);
    }

    void Remove()
    {
        UI_ButtonNode root = Root;
        // Any record of this node, or of a node inside it, is cleared so the root never keeps a
        // destroyed node. Destroying the object also destroys all child rows.
        if (root.lastClickNode != null && (root.lastClickNode == this || root.lastClickNode.IsChildOf(this)))
        {
            root.lastClickNode = null;
        }
        if (root.lastAddNode != null && (root.lastAddNode == this || root.lastAddNode.IsChildOf(this)))
        {
            root.lastAddNode = null;
        }
        if (parentNode != null)
        {
            parentNode.list.Remove(this);
            parentNode = null;
        }
        Destroy(gameObject);
    }

    public void Copy(UI_ButtonNode bn)
    {
        ClearArray(false);
        // Unity objects are shared by reference; other values go through Tool.CopyOjbect.
        value = bn.value is Object ? bn.value : Tool.CopyOjbect(bn.value);
        type = bn.type;
        target = bn.target;
        classify = bn.classify;
        canRevise = bn.canRevise;
        canDelete = bn.canDelete;
        canAddNode = bn.canAddNode;
        SetText(bn.text.text, bn.valueText.text);
        initTextColor = bn.initTextColor;
        text.color = bn.text.color;
        SetSprite(bn.icon.sprite);
        icon.color = bn.icon.color;
        for (int i = 0; i < bn.list.Count; i++)
        {
            // Each source child is copied into a new child, which copies the whole subtree
            // recursively.
            Add().Copy(bn.list[i]);
        }
        // Adding children sets IsArray to true, so the source flag is applied only after them.
        IsArray = bn.isArray;
        isOpen = bn.isOpen;
    }

    /// <summary>
    /// 按数据的index排序（没有index的保持原顺序排在后面）
    /// </summary>
    public void ObjectDataSort()
    {
        // The sort works on a copy, so list still holds the old order for the tie-break on
        // original position. That tie-break keeps equal keys in their old order, which List.Sort
        // alone does not. For example, indexes 2, none, 0 become 0, 2, none.
        List<UI_ButtonNode> sorted = new List<UI_ButtonNode>(list);
        sorted.Sort((a, b) =>
        {
            int c = SortIndex(a).CompareTo(SortIndex(b));
            return c != 0 ? c : list.IndexOf(a).CompareTo(list.IndexOf(b));
        });
        list.Clear();
        list.AddRange(sorted);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].transform.SetSiblingIndex(i);
            // Each child's subtree is sorted the same way.
            list[i].ObjectDataSort();
        }
        Root.updateNode = true;
    }

    static int SortIndex(UI_ButtonNode bn)
    {
        if (bn.od == null || bn.od.index < 0)
        {
            // Nodes without ObjectData, or with a negative index, sort last.
            return int.MaxValue;
        }
        return bn.od.index;
    }

    public void OpenArray()
    {
        isOpen = true;
        UpdateShrinkButton();
        Root.updateNode = true;
    }

    public void CloseArray()
    {
        isOpen = false;
        UpdateShrinkButton();
        Root.updateNode = true;
    }

    public void OnClickShrinkButton()
    {
        if (isOpen)
        {
            CloseArray();
        }
        else
        {
            OpenArray();
        }
    }

    #endregion

    #region 显示

    public void SetText(string name)
    {
        text.text = name;
    }

    public void SetText(string name, string value)
    {
        text.text = name;
        valueText.text = value;
    }

    public void SetTextInitColor(Color color)
    {
        initTextColor = color;
        text.color = color;
    }

    public void SetTextColor(Color color)
    {
        text.color = color;
    }

    /// <summary>
    /// 设置文字颜色，保持当前透明度
    /// </summary>
    public void SetTextColor_DefAlpha(Color color)
    {
        // Keeping the alpha preserves the dimming from SetInteractable across a color change.
        color.a = text.color.a;
        text.color = color;
    }

    /// <summary>
    /// 节点底色（选中状态）
    /// </summary>
    public void SetColor(Color color)
    {
        button.image.color = color;
    }

    public void SetSprite(Sprite sprite)
    {
        icon.sprite = sprite;
        // A null sprite hides the icon instead of showing an empty image.
        icon.gameObject.SetActive(sprite != null);
    }

    public void SetIconColor(Color color)
    {
        icon.color = color;
    }

    public void SetInteractable(bool interactable)
    {
        button.interactable = interactable;
        Color c = text.color;
        // Only the alpha changes. A disabled node shows half its initial alpha, so 1 becomes 0.5,
        // and enabling restores the initial alpha.
        c.a = interactable ? initTextColor.a : initTextColor.a * 0.5f;
        text.color = c;
    }

    public void OpenInputField()
    {
        inputField.gameObject.SetActive(true);
        // Handlers for E_OnInputTextEnd must be added for each edit, since the event is cleared
        // after it fires.
        inputField.text = text.text;
    }

    void OnInputEnd(string str)
    {
        // End-of-edit callbacks that arrive while the field is hidden are ignored.
        if (!inputField.gameObject.activeSelf)
        {
            return;
        }
        inputField.gameObject.SetActive(false);
        D_OnInputTextEnd e = E_OnInputTextEnd;
        // The event is cleared before the call so that a handler can subscribe again for the next
        // edit without being wiped.
        E_OnInputTextEnd = null;
        if (e != null)
        {
            e(this, str);
        }
    }

    void UpdateShrinkButton()
    {
        shrinkButton.gameObject.SetActive(isArray);
        shrinkText.text = isOpen ? "-" : "+";
    }

    void Refresh(bool updateNow)
    {
        if (updateNow)
        {
            // Both paths lay out the whole tree from the root, whichever node calls.
            Root.UpdateNode();
        }
        else
        {
            Root.updateNode = true;
        }
    }

    /// <summary>
    /// 重新排列整棵树并发出尺寸
    /// </summary>
    void UpdateNode()
    {
        UI_ButtonNode root = Root;
        float maxWidth = 0;
        // maxWidth collects the widest visible row; a row at depth 2 with indent 20 and lineWidth
        // 300 needs 340.
        float height = root.Layout(0, 0, ref maxWidth);
        root.updateNode = false;
        if (root.E_OnUpdateSize != null)
        {
            root.E_OnUpdateSize(new Vector2(maxWidth, height));
        }
    }

    float Layout(float y, int depth, ref float maxWidth)
    {
        // treeY is this row's distance from the root top. Children are placed inside nodeRt at
        // -cy, and their tree distance adds this row's height. With lineHeight 30, a root with two
        // closed children puts them at 30 and 60 and returns 90.
        treeY = y;
        maxWidth = Mathf.Max(maxWidth, depth * indent + lineWidth);
        float h = lineHeight;
        bool showChildren = isArray && isOpen;
        // Closed or non-array nodes hide the container and count only their own row; hidden rows
        // keep their old treeY.
        nodeRt.gameObject.SetActive(showChildren);
        if (showChildren)
        {
            float cy = 0;
            for (int i = 0; i < list.Count; i++)
            {
                list[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -cy);
                cy += list[i].Layout(y + h + cy, depth + 1, ref maxWidth);
            }
            nodeRt.sizeDelta = new Vector2(lineWidth, cy);
            h += cy;
        }
        GetComponent<RectTransform>().sizeDelta = new Vector2(lineWidth, h);
        return h;
    }

    #endregion

    #region 点击与拖拽

    void OnClickButton()
    {
        // The check runs before OnClick, which changes LastClickNode. A double click needs the
        // previous click to be on this same node within doubleClickTime, as with clicks at 1.0 and
        // 1.2 under a limit of 0.3. Resetting to -1 afterward makes a third click start a new
        // pair.
        bool isDoubleClick = LastClickNode == this && lastClickTime >= 0 && Time.time - lastClickTime <= doubleClickTime;
        OnClick();
        if (isDoubleClick)
        {
            lastClickTime = -1;
            OnDoubleClick();
        }
        else
        {
            lastClickTime = Time.time;
        }
    }

    //拖拽结束或右键点击
    void OnPointerUp(PointerEventData eventData)
    {
        // A release that ends a drag is never taken as a right click. A right-button release
        // without a drag selects the node and then raises the right-click event.
        if (isDrag)
        {
            isDrag = false;
            EndDrag(eventData);
        }
        else if (eventData.pointerId == RIGHT_POINTER_ID)
        {
            OnClick();
            UI_ButtonNode root = Root;
            if (root.E_OnRightClick != null)
            {
                root.E_OnRightClick(this);
            }
        }
    }

    public void OnClick()
    {
        UI_ButtonNode root = Root;
        root.lastClickNode = this;
        if (root.E_OnClick != null)
        {
            root.E_OnClick(this);
        }
    }

    public void OnDoubleClick()
    {
        UI_ButtonNode root = Root;
        if (root.E_OnDoubleClick != null)
        {
            root.E_OnDoubleClick(this);
        }
    }

    void OnDrag(PointerEventData eventData)
    {
        // Roots and nodes with canRevise false never enter the drag state.
        isDrag = canRevise && parentNode != null;
    }

    //拖到另一个节点上，由根节点发出事件，移动由监听者决定
    void EndDrag(PointerEventData eventData)
    {
        UI_ButtonNode root = Root;
        Vector2 p;
        // The drop point is taken in the root's space. With the top-left pivot, y is negative
        // going downward, so -p.y is the distance from the root top.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(root.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out p);
        UI_ButtonNode targetNode = root.FindNodeAt(-p.y);
        // Dropping on nothing, on itself or inside its own subtree raises no event.
        if (targetNode == null || targetNode == this || targetNode.IsChildOf(this))
        {
            return;
        }
        if (root.E_OnEndDrag != null)
        {
            root.E_OnEndDrag(this, targetNode);
        }
        // Moving the node is left to the listener; the tree is flagged for relayout afterward.
        root.updateNode = true;
    }

    /// <summary>
    /// 按距根节点顶端的距离找到显示着的节点
    /// </summary>
    UI_ButtonNode FindNodeAt(float y)
    {
        // Each row spans from treeY up to, but not including, treeY + lineHeight. With rows at 0,
        // 30 and 60, a distance of 45 hits the second row. Children are searched only when they
        // are shown.
        if (y >= treeY && y < treeY + lineHeight)
        {
            return this;
        }
        if (!isArray || !isOpen)
        {
            return null;
        }
        for (int i = 0; i < list.Count; i++)
        {
            UI_ButtonNode bn = list[i].FindNodeAt(y);
            if (bn != null)
            {
                return bn;
            }
        }
        return null;
    }

    #endregion
}
