/*
 * Builds and maintains a tree of UI_ButtonNode entries for one kind of editor data, with a
 * configurable right-click menu for adding, cloning, renaming, deleting and grouping entries.
 * Start wires the root node's right-click, double-click and end-drag events plus the global
 * EventManager add/update/remove events and GameEditor.E_OnLoadGameEnd, then runs OnLoad, which
 * calls Init and then LoadAllData. LoadAllData rebuilds the tree through the virtual
 * UpdateDataStart, UpdateData and UpdateDataEnd steps, and subclasses override these to add their
 * own nodes. Menu actions change the DataArray, and incoming global events are filtered by
 * dataTypeList before any node is touched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectSelectPanel_Root : MonoBehaviour
{
    /// <summary>
    /// Tree root for this panel; it must be assigned before Start runs, because Start subscribes to
    /// its events at that point.
    /// </summary>
    public UI_ButtonNode rootNode;
    /// <summary>
    /// Backing store for the menu actions; while it is null, add, classify and delete actions do
    /// nothing.
    /// </summary>
    DataArray dataArray;

    /// <summary>
    /// The first registered type, or null if none is registered. OnAddData instantiates this type,
    /// and the clone and delete checks compare the exact runtime type against it, so instances of
    /// derived types do not pass.
    /// </summary>
    private System.Type DataType
    {
        get
        {
            if (dataTypeList.Count > 0)
            {
                return dataTypeList[0];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Types whose global add/update/remove events this panel reacts to. Matching uses
    /// data.GetType(), so it is exact with no inheritance, and Add does not reject duplicates.
    /// </summary>
    List<System.Type> dataTypeList = new List<System.Type>();

    /// <summary>
    /// Menu entries in insertion order. OnRightClick shows each entry whose condition is null or
    /// returns true at that moment.
    /// </summary>
    List<RightClickBox> rightClickBoxList = new List<RightClickBox>();

    //是否使用默认控制
    public bool canUseDefaultControl = true;

    //克隆用的
    protected UI_ButtonNode rightClickNode;

    /// <summary>
    /// When true at OnEnable, the tree is rebuilt once; it is reset to false afterwards either way.
    /// </summary>
    public bool reload;

    public bool canDoubleClickModifyDataName = true;
    public bool useRightClick = true;
    public bool useDoubleClick = true;
    /// <summary>
    /// These three change flags are set by the handlers below and cleared together in every
    /// OnEnable.
    /// </summary>
    public bool isUpdateData;
    public bool isAddOrDeleteData;
    public bool isAddOrDeleteClassify;
    /// <summary>
    /// True only while OnDeleteClassifyConfirm runs, so that any RemoveData_ call arriving during a
    /// classify deletion is ignored.
    /// </summary>
    private bool isDeleteClassify;
    /// <summary>
    /// Value of the node last passed to OnRightClick, or null if there is no such node. Every menu
    /// condition and action reads this value.
    /// </summary>
    protected object rightClickValue
    {
        get
        {
            if (rightClickNode == null)
            {
                return null;
            }
            else
            {
                return rightClickNode.value;
            }
        }
    }

    /// <summary>
    /// Cache from a classify string to its node, used by UpdateObjectData. LoadAllData clears it
    /// and classify deletion removes its entry, so removed nodes are not reused.
    /// </summary>
    Dictionary<string, UI_ButtonNode> classifyNodeDic = new Dictionary<string, UI_ButtonNode>();



    /// <summary>
    /// Menu text of the clone entry. It is protected so subclasses can find or remove that entry by
    /// text.
    /// </summary>
    protected const string RCB_CLONE = "克隆";

    private void OnEnable()
    {
        if (reload)
        {
            LoadAllData();
        }
        reload = false;
        isUpdateData = false;
        isAddOrDeleteData = false;
        isAddOrDeleteClassify = false;
    }

    private void Awake()
    {

    }

    /// <summary>
    /// Handlers are bound before OnLoad builds the tree. The double-click handler is attached only
    /// if canDoubleClickModifyDataName is true at this point, so a factory must change that flag
    /// before Start.
    /// </summary>
    private void Start()
    {
        rootNode.E_OnRightClick += OnRightClick;
        if (canDoubleClickModifyDataName)
        {
            rootNode.E_OnDoubleClick += OnDoubleClick;
        }
        rootNode.E_OnEndDrag += OnEndDrag;
        rootNode.IsArray = true;

        rootNode.SetSprite(SpriteManager.GetInstance().folder);
        OnLoad();
        EventManager.E_AddData += AddData_;
        EventManager.E_UpdateData += UpdateData_;
        EventManager.E_RemoveData += RemoveData_;
        GameEditor.E_OnLoadGameEnd += OnLoad;
    }

    /// <summary>
    /// Classify nodes and the root itself are ignored; any other node opens rename.
    /// </summary>
    private void OnDoubleClick(UI_ButtonNode bn)
    {
        if (!useDoubleClick)
        {
            return;
        }
        if ((bn.value is ClassifyData) || (bn == rootNode))
        {

        }
        else
        {
            OnModifyDataName(bn);
        }
    }

    private void OnLoad()
    {
        Init();
        //加载数据
        LoadAllData();
    }

    /// <summary>
    /// Detaches the static event handlers so they are not invoked on a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.E_AddData -= AddData_;
        EventManager.E_UpdateData -= UpdateData_;
        EventManager.E_RemoveData -= RemoveData_;
        GameEditor.E_OnLoadGameEnd -= OnLoad;
    }

    //添加可添加用的数据类型
    public void AddDataType(System.Type type)
    {
        dataTypeList.Add(type);
    }
    //移除可添加用的数据类型
    public void RemoveDataType(System.Type type)
    {
        dataTypeList.Remove(type);
    }

    /// <summary>
    /// After the subclass creates the node, AddDataEnd positions and selects it.
    /// </summary>
    private void AddData_(object data)
    {
        if (dataTypeList.Contains(data.GetType()))
        {
            AddData(data);
            AddDataEnd(data);
            isAddOrDeleteData = true;
        }
    }
    /// <summary>
    /// Does nothing when rootNode.Find has no node for this data.
    /// </summary>
    private void UpdateData_(object data)
    {
        if (dataTypeList.Contains(data.GetType()))
        {
            UI_ButtonNode bn = rootNode.Find(data);
            if (bn)
            {
                UpdateData(bn, data);
                isUpdateData = true;
            }
        }
    }
    /// <summary>
    /// A removal is applied only for a registered type, outside a classify deletion, and when the
    /// Detection_RemoveData hook agrees.
    /// </summary>
    private void RemoveData_(object data)
    {
        if (dataTypeList.Contains(data.GetType()) && !isDeleteClassify && Detection_RemoveData(data))
        {
            RemoveData(data);
            RemoveDataEnd(data);
            isAddOrDeleteData = true;
        }
    }

    /// <summary>
    /// Hook for subclasses to veto removals; by default every removal passes.
    /// </summary>
    protected virtual bool Detection_RemoveData(object data)
    {
        return true;
    }
    /// <summary>
    /// Subclasses create the node for the new data here; the base version adds nothing.
    /// </summary>
    protected virtual void AddData(object data)
    {

    }

    /// <summary>
    /// If the new node shares a parent with the last clicked node, it is placed just after that
    /// node: for example, clicked index 2 puts it at 3, and Sort then rewrites the indices. The
    /// node is then clicked and double-clicked, so rename opens when the double-click handler is
    /// active. Without default control the node is made non-revisable.
    /// </summary>
    protected virtual void AddDataEnd(object data)
    {
        if (rootNode.LastAddNode != null)
        {
            if (rootNode.LastClickNode != null && rootNode.LastAddNode.parentNode == rootNode.LastClickNode.parentNode)
            {
                int index = rootNode.LastClickNode.GetIndex() + 1;
                rootNode.LastAddNode.SetIndex(index, false);
                Sort(rootNode.LastAddNode.parentNode);
            }
            rootNode.LastAddNode.OnClick();
            rootNode.LastAddNode.OnDoubleClick();
            if (!canUseDefaultControl)
            {
                rootNode.LastAddNode.canRevise = false;
            }
        }
    }

    protected virtual void UpdateData(UI_ButtonNode bn, object data)
    {

    }

    /// <summary>
    /// Internal data is shown dark red and locked against changes. UseOADA colours it red
    /// afterwards, overriding the dark red. If the current parent's classify differs, the node is
    /// moved under the classify node, taken from the cache or created through GetClassificationNode
    /// and cached. If that lookup returns null, the node stays where it is.
    /// </summary>
    protected virtual void UpdateObjectData(UI_ButtonNode bn, ObjectData od)
    {
        if (od.IsInternalData)
        {
            bn.canRevise = false;
            bn.SetTextInitColor(new Color(0.5f, 0, 0));
        }

        od.UpdateOADA();
        if (od.UseOADA)
        {
            bn.SetTextInitColor(Color.red);
        }

        if (od.classify != null)
        {
            ///添加到指定classify分类下
            //添加到相应父节点
            if (bn.parentNode == null || bn.parentNode.classify != od.classify)
            {
                UI_ButtonNode pn = null;
                if (classifyNodeDic.ContainsKey(od.classify))
                {
                    pn = classifyNodeDic[od.classify];
                }
                else
                {
                    pn = rootNode.GetClassificationNode(od.classify, true);
                    classifyNodeDic.Add(od.classify, pn);
                }

                if (pn)
                {
                    bn.SetParentNode(pn);
                }
            }
        }
    }

    /// <summary>
    /// Default removal deletes the matching node, if one exists.
    /// </summary>
    protected virtual void RemoveData(object data)
    {
        UI_ButtonNode bn = rootNode.Find(data);
        if (bn)
        {
            bn.Delete(false);
        }
    }

    /// <summary>
    /// Selects the sibling that now sits at the deleted position, falls back to the last child when
    /// that position is past the end, and falls back to the parent when no children remain. For
    /// example, deleting index 2 of 3 leaves Count 2, and 2 &lt;= 2 selects list[1]. The parent's
    /// indices are then rewritten.
    /// </summary>
    protected virtual void RemoveDataEnd(object data)
    {
        if (rootNode.LastDeleteNodeParentNode && rootNode.LastDeleteNodeIndex >= 0)
        {
            if (rootNode.LastDeleteNodeParentNode.list.Count <= rootNode.LastDeleteNodeIndex)
            {
                if (rootNode.LastDeleteNodeParentNode.list.Count > 0)
                {
                    rootNode.LastDeleteNodeParentNode.list[rootNode.LastDeleteNodeParentNode.list.Count - 1].OnClick();
                }
                else
                {
                    rootNode.LastDeleteNodeParentNode.OnClick();
                }
            }
            else
            {
                rootNode.LastDeleteNodeParentNode.list[rootNode.LastDeleteNodeIndex].OnClick();
            }
            Sort(rootNode.LastDeleteNodeParentNode);
        }
    }

    /// <summary>
    /// The default menu is built only the first time a data array is set; later calls just swap the
    /// array. The two delete entries share the same text but keep different conditions, so at most
    /// the applicable one is shown.
    /// </summary>
    protected void SetDataArray(DataArray da)
    {
        bool first = false;
        if (dataArray == null)
        {
            first = true;
        }
        dataArray = da;
        //右键盒子

        if (first)
        {
            AddRightClickBox("添加", OnAddData);
            AddRightClickBox(RCB_CLONE, OnCloneData, DataDetection_Value);
            AddRightClickBox("修改名字", OnModifyDataName, DataDetection_ModifyName);
            AddRightClickBox("添加类别", OnAddClassify, DataDetection_AddClassifyData);
            AddRightClickBox("<color=red>删除</color>", OnDeleteData, DataDetection_InternalData);

            AddRightClickBox("<color=red>删除</color>", OnDeleteClassify, DataDetection_DeleteClassifyData);
        }
    }

    /// <summary>
    /// Returns the first entry whose text matches exactly, or null.
    /// </summary>
    protected RightClickBox GetRightClickBox(string name)
    {
        for (int i = 0; i < rightClickBoxList.Count; i++)
        {
            if (rightClickBoxList[i].text == name)
            {
                return rightClickBoxList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// An add is skipped only when the first entry with this text already has the same callback and
    /// condition. Delegate equality compares target and method, so calling this again from Init
    /// does not duplicate entries. Same text with a different callback or condition adds a second
    /// entry.
    /// </summary>
    protected void AddRightClickBox(string text, Data.D_Void callback, Data.D_Boolean condition = null)
    {
        var rcb = GetRightClickBox(text);
        if (rcb != null)
        {
            if (rcb.callback == callback && rcb.condition == condition)
            {
                return;
            }
        }

        rcb = new RightClickBox();
        rcb.text = text;
        rcb.callback = callback;
        rcb.condition = condition;

        rightClickBoxList.Add(rcb);
    }

    /// <summary>
    /// Removes only the first entry with this text.
    /// </summary>
    protected void RemoveRightClickBox(string name)
    {
        RightClickBox rcb = GetRightClickBox(name);
        if (rcb != null)
        {
            rightClickBoxList.Remove(rcb);
        }
    }

    protected void ClearRightClickBox()
    {
        rightClickBoxList.Clear();
    }

    /// <summary>
    /// Menu entry; a null condition means the entry is always shown.
    /// </summary>
    public class RightClickBox
    {
        public string text;
        public Data.D_Void callback;
        public Data.D_Boolean condition;
    }

    /// <summary>
    /// The new classify is placed right after the right-clicked node when both share a parent.
    /// UpdateClassifyData applies that index before Sort rewrites the sibling indices, and the node
    /// is then selected and offered for renaming.
    /// </summary>
    private void OnAddClassify()
    {
        if (dataArray != null && rightClickNode)
        {
            ///添加
            ClassifyData cd = dataArray.AddClassifyData("新类别");
            var bn = rootNode.AddClassify(cd);
            if (bn.parentNode == rightClickNode.parentNode)
            {
                cd.index = rightClickNode.GetIndex() + 1;
            }
            UpdateClassifyData(bn, cd);
            Sort(bn.parentNode);
            bn.OnClick();
            OnModifyDataName(bn);
            isAddOrDeleteClassify = true;
        }
    }

    /// <summary>
    /// A negative index leaves the node at its current position. The value is assigned only when it
    /// differs.
    /// </summary>
    protected virtual void UpdateClassifyData(UI_ButtonNode bn, ClassifyData cd)
    {
        bn.SetText(cd.name);
        bn.classify = cd.id;
        if (cd.index >= 0)
        {
            bn.SetIndex(cd.index, false);
        }
        if (bn.value != cd)
        {
            bn.value = cd;
        }
    }

    /// <summary>
    /// The actual deletion runs in the confirm callback, which checks its conditions again because
    /// rightClickNode may change while the dialog is open.
    /// </summary>
    private void OnDeleteClassify()
    {
        if (dataArray != null && (rightClickValue is ClassifyData))
        {
            UI_Confirmed.Create("确定删除？", "删除后会清除所有相关的数据(包括内部)，且无法恢复！", OnDeleteClassifyConfirm);
        }
    }

    /// <summary>
    /// Order matters here. The cache entry and the node go first, and the node deletion sets
    /// rootNode.LastDeleteNodeParentNode, which Sort then uses after the data is removed from the
    /// array.
    /// </summary>
    private void OnDeleteClassifyConfirm()
    {
        if (dataArray != null && rightClickNode != null && rightClickNode.value is ClassifyData)
        {
            isDeleteClassify = true;
            var bn = rightClickNode.parentNode;
            if (classifyNodeDic.ContainsKey(rightClickNode.classify))
            {
                classifyNodeDic.Remove(rightClickNode.classify);
            }

            rightClickNode.Delete(false);


            dataArray.RemoveClassifyData((ClassifyData)rightClickNode.value);


            Sort(rootNode.LastDeleteNodeParentNode);
            isAddOrDeleteClassify = true;
            isDeleteClassify = false;
        }
    }

    /// <summary>
    /// Requires at least one registered type. Walking up from the last clicked node, each non-empty
    /// classify overwrites the last one, so the classify nearest the root wins: a node inside B
    /// inside A ends up with A.
    /// </summary>
    private void OnAddData()
    {
        if (dataArray != null)
        {
            object o = System.Activator.CreateInstance(DataType);
            if (rootNode.LastClickNode && o is ObjectData)
            {
                UI_ButtonNode atn = rootNode.LastClickNode;
                while (atn)
                {
                    if (atn.classify != null && atn.classify != string.Empty)
                    {
                        ((ObjectData)o).classify = atn.classify;
                    }
                    atn = atn.parentNode;
                }

            }

            //到达不同操作函数中的EventManager调用函数，其之后将回到AddData（）   
            dataArray.AddData(o);
        }
    }

    /// <summary>
    /// Only the exact DataType is cloned. EventManager.OnCloneData receives the copy before the
    /// name suffix is added and before it enters the data array.
    /// </summary>
    private void OnCloneData()
    {
        if (rightClickValue != null && (rightClickValue.GetType() == DataType))
        {
            object o = Tool.CopyOjbect(rightClickValue);
            //导航 自定义事件用 获得克隆体
            EventManager.OnCloneData(o);
            if (o is ObjectData)
            {

                ((ObjectData)o).name += "(Clone)";
            }
            dataArray.AddData(o);
        }
    }

    private void OnUpdateData()
    {

    }

    /// <summary>
    /// The dragged data takes on the classify of its new parent, which may be null. The old parent
    /// is reindexed when it changed, and then the new parent is reindexed.
    /// </summary>
    private void OnEndDrag(UI_ButtonNode bn, UI_ButtonNode target)
    {
        if (bn.value is ObjectData)
        {
            ObjectData od = (ObjectData)bn.value;
            if (bn.parentNode && bn.parentNode.classify != od.classify)
            {
                od.classify = bn.parentNode.classify;
            }

            if (bn.lastParentNode != null && bn.lastParentNode != bn.parentNode)
            {
                Sort(bn.lastParentNode);
            }
            Sort(bn.parentNode);
            Debug.Log(od.classify + "tz" + od.index);
        }
    }

    //将节点下的obj重刷index
    private void Sort(UI_ButtonNode node)
    {

        for (int i = 0; i < node.list.Count; i++)
        {
            if (node.list[i].od != null)
            {
                node.list[i].od.index = i;
            }

        }
    }

    private void OnModifyDataName()
    {
        OnModifyDataName(rightClickNode);
    }

    /// <summary>
    /// Rename opens only for non-internal ObjectData; the result arrives in OnModifyDataNameEnd.
    /// </summary>
    private void OnModifyDataName(UI_ButtonNode bn)
    {
        if (bn && (bn.value is ObjectData) && !((ObjectData)bn.value).IsInternalData)
        {
            bn.OpenInputField();
            bn.E_OnInputTextEnd += OnModifyDataNameEnd;
        }
    }

    /// <summary>
    /// Updates the label and the data name, then broadcasts the update, which this panel's
    /// UpdateData_ also receives.
    /// </summary>
    private void OnModifyDataNameEnd(UI_ButtonNode bn, string name)
    {
        if (bn != null && bn.value is ObjectData)
        {
            bn.SetText(name);
            ((ObjectData)bn.value).name = name;
            isUpdateData = true;
            EventManager.OnUpdateData(bn.value);
        }
    }

    /// <summary>
    /// Deletion runs only after confirmation, and the type check is repeated in the callback.
    /// </summary>
    private void OnDeleteData()
    {
        if (dataArray != null)
        {
            if (rightClickValue != null && (rightClickValue.GetType() == DataType))
            {
                UI_Confirmed.Create("确定删除？", "删除后会清除所有相关的数据，且无法恢复！", OnDeleteDataConfirm);
            }
        }
    }

    private void OnDeleteDataConfirm()
    {
        if (dataArray != null)
        {
            if (rightClickValue != null && (rightClickValue.GetType() == DataType))
            {
                dataArray.RemoveData(rightClickValue);
            }
        }
    }

    /// <summary>
    /// The clone entry is shown for any non-classify value, but OnCloneData itself acts only on the
    /// exact DataType.
    /// </summary>
    private bool DataDetection_Value()
    {
        if (rightClickValue == null || (rightClickValue is ClassifyData))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private bool DataDetection_ModifyName()
    {
        if (rightClickValue != null && rightClickValue is ObjectData)
        {
            if (((ObjectData)rightClickValue).IsInternalData)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The delete entry is shown for exact-DataType values unless they are internal ObjectData.
    /// </summary>
    private bool DataDetection_InternalData()
    {
        if (rightClickValue != null && (rightClickValue.GetType() == DataType))
        {
            if (rightClickValue is ObjectData)
            {
                if (((ObjectData)rightClickValue).IsInternalData)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Operator precedence makes this read as (node set and its parent is the root) or (node is the
    /// root), so classifies are added only at the top level.
    /// </summary>
    private bool DataDetection_AddClassifyData()
    {
        if (rightClickNode && (rightClickNode.parentNode == rootNode) || rightClickNode == rootNode)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only top-level, non-internal classify nodes offer deletion.
    /// </summary>
    private bool DataDetection_DeleteClassifyData()
    {
        if (rightClickNode && (rightClickNode.parentNode == rootNode) && (rightClickValue is ClassifyData) && (!((ClassifyData)rightClickValue).IsInternalData))
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Called by OnLoad before LoadAllData; subclasses set their data array and menu entries here.
    /// </summary>
    protected virtual void Init()
    {

    }

    /// <summary>
    /// The node is stored before the conditions run, because every condition reads rightClickValue.
    /// No menu is created when the list is empty.
    /// </summary>
    public virtual void OnRightClick(UI_ButtonNode bn)
    {
        if (!useRightClick)
        {
            return;
        }
        if (!canUseDefaultControl)
        {
            return;
        }
        rightClickNode = bn;
        if (rightClickBoxList.Count > 0)
        {
            UI_MiniSelectPanel msp = UI_MiniSelectPanel.Create(null);
            for (int i = 0; i < rightClickBoxList.Count; i++)
            {
                if (rightClickBoxList[i].condition == null || rightClickBoxList[i].condition())
                {
                    msp.Add(rightClickBoxList[i].text, rightClickBoxList[i].callback);
                }
            }
        }
    }


    /// <summary>
    /// The cache is cleared first because UpdateData clears the whole tree.
    /// </summary>
    public void LoadAllData()
    {
        classifyNodeDic.Clear();
        UpdateDataStart();
        UpdateData();
        UpdateDataEnd();
    }

    ///获取各数据类型的起始接入点
    public virtual void UpdateDataStart()
    {

    }

    ///加载实际数据
    public virtual void UpdateData()
    {
        // Classify nodes are added before subclasses append their data, so data nodes can be moved
        // beneath them.
        rootNode.ClearArray(false);
        if (dataArray != null)
        {
            ClassifyData[] cds = dataArray.GetAllAvailableClassifyData();
            for (int i = 0; i < cds.Length; i++)
            {
                rootNode.AddClassify(cds[i]);
            }
        }

    }

    ///对节点进行排序和对UI进行优化
    public virtual void UpdateDataEnd()
    {
        // After sorting, every top-level expandable node is collapsed.
        rootNode.ObjectDataSort();
        for (int i = 0; i < rootNode.list.Count; i++)
        {
            if (rootNode.list[i].IsArray)
            {
                rootNode.list[i].CloseArray();
            }
        }
    }
}
