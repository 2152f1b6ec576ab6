/*
 * A one-use dialog for picking sprites from the sprite library tree. Each instance comes from a
 * Create overload that stores either a single-sprite or a many-sprite callback, and is then
 * wrapped in a UI_Panel. Confirming, by the yes button or by double-clicking a sprite node,
 * gathers the selected sprite nodes and passes them to the stored callback. The dialog is then
 * destroyed, as it also is by the no button or Esc.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择图片：在图片库中选中图片后确定（双击直接确定）
/// </summary>
public class UI_SpritePanel : MonoBehaviour
{
    public RectTransform content;
    public UI_ButtonNode rootNode;
    public Button yesButton;
    public Button noButton;

    public delegate void D_OnSelectSprite(SpriteData sd);
    public delegate void D_OnSelectSprites(SpriteData[] sds);

    /// <summary>
    /// Each public Create overload sets only one of these two callbacks.
    /// </summary>
    D_OnSelectSprite De_OnSelectSprite;
    D_OnSelectSprites De_OnSelectSprites;
    UI_ButtonNodeArray bna;

    public static UI_SpritePanel Create(D_OnSelectSprite callback)
    {
        UI_SpritePanel sp = Create();
        sp.De_OnSelectSprite = callback;
        return sp;
    }

    public static UI_SpritePanel Create(D_OnSelectSprites callback)
    {
        UI_SpritePanel sp = Create();
        sp.De_OnSelectSprites = callback;
        return sp;
    }

    static UI_SpritePanel Create()
    {
        UI_SpritePanel sp = OBJ.CreateUI("UI/GameEditor/UI_SpritePanel", UI_GameEditor.CanHideTransfrom).GetComponent<UI_SpritePanel>();
        UI_Panel.Create(sp.transform, UI_Panel.PanelMode.Common);
        return sp;
    }

    void Awake()
    {
        UI_ObjectSelectPanel_SpriteData.Create(rootNode);
        rootNode.E_OnDoubleClick += OnDoubleClickNode;
        bna = gameObject.AddComponent<UI_ButtonNodeArray>();
        bna.associateRt = content;
        bna.SetRootNode(rootNode);
        yesButton.onClick.AddListener(OnClickYesButton);
        noButton.onClick.AddListener(Close);
    }

    void OnEnable()
    {
        UIManager.AddUI(gameObject);
    }

    void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
    }

    void Update()
    {
        // Esc closes the dialog only when it is UIManager's current UI, so the key does nothing
        // here while another UI is current.
        if (UIManager.CurrentUI == gameObject && XInput.IsPressEscKey())
        {
            Close();
        }
    }

    void OnDoubleClickNode(UI_ButtonNode bn)
    {
        if (bn.value is SpriteData)
        {
            OnClickYesButton();
        }
    }

    void OnClickYesButton()
    {
        List<SpriteData> sdList = new List<SpriteData>();
        // Only nodes whose value is a SpriteData count; other selected nodes are skipped.
        for (int i = 0; i < bna.selectedNodeList.Count; i++)
        {
            if (bna.selectedNodeList[i].value is SpriteData)
            {
                sdList.Add((SpriteData)bna.selectedNodeList[i].value);
            }
        }
        // With no sprite selected, a help message is shown and the dialog stays open.
        if (sdList.Count <= 0)
        {
            UI_Aikesi.Instance.AddHelpTextContent("请选择一张图片", 2);
            return;
        }
        if (De_OnSelectSprite != null)
        {
            // The single-sprite callback receives the first sprite in selection-list order.
            De_OnSelectSprite(sdList[0]);
        }
        if (De_OnSelectSprites != null)
        {
            De_OnSelectSprites(sdList.ToArray());
        }
        Close();
    }

    void Close()
    {
        // Destroying the dialog rather than hiding it makes each one single-use; OnDisable still
        // runs, so the dialog is removed from UIManager.
        Destroy(gameObject);
    }
}
