/*
 * Lists game info boxes in a grid and forwards each box's selection through E_OnSelect. The first
 * box carrying a UI_Node becomes the navigation node. The close button and the node manager's
 * close event only hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

// 游戏信息面板：一排游戏信息盒，选择一个游戏开始
public class UI_GameInfoPanel : MonoBehaviour
{
    public event UI_GameInfoBox.D_OnSelect E_OnSelect;

    public GridLayoutGroup grid;
    public Button closeButton;
    [HideInInspector]
    public UI_NodeManager nm;

    void Awake()
    {
        nm = GetComponent<UI_NodeManager>();
        nm.E_OnClose += Close;
        closeButton.onClick.AddListener(Close);
    }

    public static UI_GameInfoPanel Create()
    {
        return OBJ.CreateUI("UI/UI_GameInfoPanel", null).GetComponent<UI_GameInfoPanel>();
    }

    public UI_GameInfoBox Add(GameInfo gi)
    {
        UI_GameInfoBox gib = UI_GameInfoBox.Create(grid.transform);
        gib.Set(gi);
        gib.E_OnSelect += OnSelect;
        UI_Node n = gib.GetComponent<UI_Node>();
        // The current node is set only while none exists, so later boxes never take the focus.
        if (n && nm.currentNode == null)
        {
            nm.SetCurrentNode(n);
        }
        return gib;
    }

    private void OnSelect(UI_GameInfoBox gib)
    {
        if (E_OnSelect != null)
        {
            E_OnSelect(gib);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
