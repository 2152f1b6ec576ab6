/*
 * Lists the levels in a button-node tree. Clicking a node that holds a LevelData makes
 * LevelManager select it, and the E_SelectLevel event then marks the matching node; this event is
 * followed only while the panel is enabled.
 */
using UnityEngine;

/// <summary>
/// 关卡列表：点击关卡切换正在编辑的关卡（右键添加、删除、设置关卡）
/// </summary>
public class UI_LevelPanel : MonoBehaviour
{
    public RectTransform content;
    public UI_ButtonNode rootNode;
    UI_ButtonNodeArray bna;

    void Awake()
    {
        UI_ObjectSelectPanel_LevelData.Create(rootNode);
        rootNode.E_OnClick += OnClickNode;
        bna = gameObject.AddComponent<UI_ButtonNodeArray>();
        bna.associateRt = content;
        bna.SetRootNode(rootNode);
    }

    void OnEnable()
    {
        EventManager.E_SelectLevel += OnSelectLevel;
    }

    void OnDisable()
    {
        EventManager.E_SelectLevel -= OnSelectLevel;
    }

    void OnClickNode(UI_ButtonNode bn)
    {
        if (bn.value is LevelData)
        {
            LevelManager.SelectLevel_LevelData((LevelData)bn.value);
        }
    }

    //标出正在编辑的关卡
    void OnSelectLevel(Level level)
    {
        // A null level, or a level whose data has no node, leaves the marked node unchanged.
        UI_ButtonNode bn = level == null ? null : rootNode.Find(level.ld);
        if (bn != null)
        {
            bna.SelectNode(bn);
        }
    }
}
