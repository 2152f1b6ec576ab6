/*
 * Shows the data tree of one type at a time. Each type name gets a root node built once, cached in
 * rootNodeDic, and hidden or shown on every switch. A new root gets a loader panel chosen by type,
 * plus click and double-click handlers. A click sends the node's value to De_Callback, its object
 * data to the object callback, and a skill to the skill callback, which also destroys the panel.
 * Find selects a node without running any of these callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象库：按类型（单位、技能、图片……）显示一棵数据树，点击节点选择数据
/// 每个类型一个根节点，根节点上挂对应的 UI_ObjectSelectPanel_XXX 负责加载数据
/// </summary>
public class UI_ObjectSelectPanel_New : MonoBehaviour
{
    public const string PATH = "UI/GameEditor/UI_ObjectSelectPanel_New";

    public RectTransform content;   //根节点的容器（滚动区域内容）
    public UI_ButtonNode rootNode;  //当前类型的根节点
    public UI_ButtonNodeArray bna;

    public delegate void D_Callback(object obj);
    public D_Callback De_Callback;
    public D_Callback De_Callback_DoubleClick;

    public delegate void D_OnSelectObjectData(ObjectData od);
    public delegate void D_OnSelectSkillData(SkillData sd);
    D_OnSelectObjectData De_OnSelectObjectData;
    D_OnSelectSkillData De_OnSelectSkillData;

    /// <summary>
    /// Roots are kept across type switches, so returning to a type reuses its already loaded tree.
    /// </summary>
    Dictionary<string, UI_ButtonNode> rootNodeDic = new Dictionary<string, UI_ButtonNode>();
    string currentType;

    /// <summary>
    /// 内嵌的选择面板：点击对象数据时回调
    /// </summary>
    public static UI_ObjectSelectPanel_New Create(Transform parent, System.Type type, D_OnSelectObjectData callback)
    {
        UI_ObjectSelectPanel_New osp = OBJ.CreateUI(PATH, parent).GetComponent<UI_ObjectSelectPanel_New>();
        osp.De_OnSelectObjectData = callback;
        // The type is turned into the same name string that the cache and AddSelectPanel use.
        osp.UpdateData(GetTypeName(type));
        return osp;
    }

    /// <summary>
    /// 选择技能：选中一个技能后回调并关闭
    /// </summary>
    public static UI_ObjectSelectPanel_New Create(Transform parent, string typeName, D_OnSelectSkillData callback)
    {
        UI_ObjectSelectPanel_New osp = OBJ.CreateUI(PATH, parent).GetComponent<UI_ObjectSelectPanel_New>();
        osp.De_OnSelectSkillData = callback;
        osp.UpdateData(typeName);
        return osp;
    }

    /// <summary>
    /// SpriteData, AudioData and LevelData are mapped explicitly. Any other type uses
    /// UI_ObjectEditor.GetTypeString, or the bare class name when that returns null.
    /// </summary>
    static string GetTypeName(System.Type type)
    {
        if (type == typeof(SpriteData))
        {
            return UI_ObjectEditor.TYPE_SPRITE;
        }
        if (type == typeof(AudioData))
        {
            return UI_ObjectEditor.TYPE_AUDIO;
        }
        if (type == typeof(LevelData))
        {
            return UI_ObjectEditor.TYPE_LEVEL;
        }
        return UI_ObjectEditor.GetTypeString(type) ?? type.Name;
    }

    void Awake()
    {
        if (bna == null)
        {
            // A prefab without a UI_ButtonNodeArray gets one here, before it is bound to content.
            bna = gameObject.AddComponent<UI_ButtonNodeArray>();
        }
        bna.associateRt = content;
    }

    /// <summary>
    /// 切换显示的类型
    /// </summary>
    public void UpdateData(string typeName)
    {
        // Asking again for the shown type does nothing. rootNode is null at first, so the first
        // call always builds a root.
        if (currentType == typeName && rootNode != null)
        {
            return;
        }
        currentType = typeName;
        foreach (UI_ButtonNode bn in rootNodeDic.Values)
        {
            // Every cached root is hidden before the chosen one is shown, so only one tree is
            // visible.
            bn.gameObject.SetActive(false);
        }

        UI_ButtonNode root;
        if (!rootNodeDic.TryGetValue(typeName, out root))
        {
            root = UI_ButtonNode.CreateRoot(content, typeName);
            AddSelectPanel(root, typeName);
            root.E_OnClick += OnClickNode;
            root.E_OnDoubleClick += OnDoubleClickNode;
            rootNodeDic.Add(typeName, root);
        }
        root.gameObject.SetActive(true);
        rootNode = root;
        bna.SetRootNode(root);
        // The updateNode flag is set each time a root is shown, whether it is new or reused.
        root.updateNode = true;
    }

    //按类型在根节点上挂加载数据的面板（没有对应数据的类型只显示类型名）
    static void AddSelectPanel(UI_ButtonNode root, string typeName)
    {
        switch (typeName)
        {
            case UI_ObjectEditor.TYPE_UNIT: UI_ObjectSelectPanel_UnitData.Create(root); break;
            case UI_ObjectEditor.TYPE_SKILL: UI_ObjectSelectPanel_SkillData.Create(root); break;
            case UI_ObjectEditor.TYPE_LEVEL: UI_ObjectSelectPanel_LevelData.Create(root); break;
            case UI_ObjectEditor.TYPE_ITEM: UI_ObjectSelectPanel_ItemData.Create(root); break;
            case UI_ObjectEditor.TYPE_BACKGROUND: UI_ObjectSelectPanel_GameBackgroundData.Create(root); break;
            case UI_ObjectEditor.TYPE_SPRITE: UI_ObjectSelectPanel_SpriteData.Create(root); break;
            case UI_ObjectEditor.TYPE_AUDIO: UI_ObjectSelectPanel_AudioData.Create(root); break;
            case UI_ObjectEditor.TYPE_ANIMATION: UI_ObjectSelectPanel_AnimationData.Create(root); break;
            case UI_ObjectEditor.TYPE_TRIGGER: UI_ObjectSelectPanel_TriggerData.Create(root); break;
        }
    }

    /// <summary>
    /// 选中值为value的节点（value可以是数据或数据的id），不触发回调
    /// </summary>
    public void Find(object value)
    {
        // A string argument is always treated as an id and searched by FindID. Any other value
        // goes to rootNode.Find.
        UI_ButtonNode bn = value is string ? FindID(rootNode, (string)value) : rootNode.Find(value);
        if (bn == null)
        {
            return;
        }
        for (UI_ButtonNode p = bn.parentNode; p != null; p = p.parentNode)
        {
            // Every ancestor is opened so the selected node is visible in the tree.
            p.OpenArray();
        }
        bna.SelectNode(bn);
        // The static last-selected node is set as well as the array's selection.
        UI_ButtonNodeArray.lastSelectedNode = bn;
    }

    static UI_ButtonNode FindID(UI_ButtonNode node, string id)
    {
        // Depth-first search in pre-order that returns the first match. ClassifyData nodes never
        // match by id, but their children are still searched.
        if (node.od != null && !(node.value is ClassifyData) && node.od.id == id)
        {
            return node;
        }
        for (int i = 0; i < node.list.Count; i++)
        {
            UI_ButtonNode bn = FindID(node.list[i], id);
            if (bn != null)
            {
                return bn;
            }
        }
        return null;
    }

    void OnClickNode(UI_ButtonNode bn)
    {
        if (De_Callback != null)
        {
            De_Callback(bn.value);
        }
        // Nodes whose value is ClassifyData are excluded, so the callback only receives object
        // data from leaf entries.
        if (De_OnSelectObjectData != null && bn.od != null && !(bn.value is ClassifyData))
        {
            De_OnSelectObjectData(bn.od);
        }
        // This runs after the generic and object callbacks, so those still fire for the click
        // before the skill picker destroys itself.
        if (De_OnSelectSkillData != null && bn.value is SkillData)
        {
            De_OnSelectSkillData((SkillData)bn.value);
            Destroy(gameObject);
        }
    }

    void OnDoubleClickNode(UI_ButtonNode bn)
    {
        if (De_Callback_DoubleClick != null)
        {
            De_Callback_DoubleClick(bn.value);
        }
    }
}
