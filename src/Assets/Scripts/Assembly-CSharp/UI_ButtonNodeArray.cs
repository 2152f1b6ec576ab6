/*
 * Keeps a tree of UI_ButtonNode items under one root and handles selecting, copying, cutting,
 * pasting, deleting and drag-dropping them. Update samples the Ctrl and Shift keys every frame,
 * and OnClickNode reads them to choose between single, toggle and range selection. SetRootNode
 * routes the root's click, size and end-drag events into this class, so it must be called before
 * any of those events can reach it. The copy buffer and the last clicked node are static, so every
 * instance shares them; Paste places its nodes relative to that shared last node.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 层级节点数组
/// </summary>
public class UI_ButtonNodeArray : MonoBehaviour
{
    /// <summary>
    /// Holds hidden clones parented to this object's transform rather than references to the
    /// originals, so deleting an original after copying still leaves it pasteable.
    /// </summary>
    public static List<UI_ButtonNode> copyNodeList = new List<UI_ButtonNode>();
    public UI_ButtonNode rootNode;
    public RectTransform associateRt;
    /// <summary>
    /// Anchor for Shift range selection and for Paste; only OnClickNode, through a click or the
    /// LastSelectedNode setter, changes it.
    /// </summary>
    public static UI_ButtonNode lastSelectedNode;
    public List<UI_ButtonNode> selectedNodeList = new List<UI_ButtonNode>();
    /// <summary>
    /// Copy stores this only when at least one node was copied, so copying an empty selection
    /// leaves the earlier value.
    /// </summary>
    bool isShear;


    /// <summary>
    /// Written by Update and read by the next OnClickNode, so a click sees the key state from the
    /// last frame update.
    /// </summary>
    bool isControlKeyDown;
    bool isShiftKeyDown;

    /// <summary>
    /// Assigning runs the full click logic with the current modifier keys, rather than setting the
    /// static field directly.
    /// </summary>
    public UI_ButtonNode LastSelectedNode
    {
        get { return lastSelectedNode; }
        set
        {
            OnClickNode(value);
        }
    }

    void Update()
    {
        isControlKeyDown = XInput.IsPressControlKey(1);
        isShiftKeyDown = XInput.IsPressShiftKey(1);
    }


    /// <summary>
    /// 复制所选节点
    /// </summary>
    /// <param name="isShear"></param>
    public void Copy(bool isShear = false)
    {
        UI_Aikesi.Instance.SetTextContent(new UI_Aikesi.TextContent("复制函数！", 2f));
        //删除之前复制过的节点
        for (int i = 0; i < copyNodeList.Count; i++)
        {
            // The old clones are deleted before the list is cleared; clearing alone would leave
            // the hidden objects in the scene.
            copyNodeList[i].Delete(false);
        }
        copyNodeList.Clear();

        //复制所选节点
        for (int i = 0; i < selectedNodeList.Count; i++)
        {
            // Nodes without canRevise are skipped silently, so the buffer can end up empty even
            // when the selection is not.
            if (selectedNodeList[i].canRevise)
            {
                var node = UI_ButtonNode.Create(transform);
                node.Copy(selectedNodeList[i]);
                // Hidden so the clones stay out of the visible tree until Paste copies them again.
                node.gameObject.SetActive(false);
                copyNodeList.Add(node);
            }
        }

        if (copyNodeList.Count > 0)
        {
            this.isShear = isShear;
        }

    }

    /// <summary>
    /// The buffer is static, so this can be true right after a copy made in another instance.
    /// </summary>
    public bool CanPaste()
    {
        if (copyNodeList.Count > 0)
            return true;
        return false;
    }
    public delegate void D_OnPasteEnd(UI_ButtonNode[] nodeArray);
    public event D_OnPasteEnd E_OnPasteEnd;
    public void Paste(bool isShear = false)
    {
        UI_Aikesi.Instance.SetTextContent(new UI_Aikesi.TextContent("粘贴函数！", 2f));
        // Choosing the target: if the last clicked node is an array that accepts children, the
        // paste goes inside it at index 0; otherwise it goes into that node's parent, just after
        // it. A parentless non-array node ends the paste here.
        if (lastSelectedNode == null) return;

        UI_ButtonNode targetNode = null;
        if (lastSelectedNode.IsArray && lastSelectedNode.canAddNode)
        {
            targetNode = lastSelectedNode;
        }
        else
        {
            if (lastSelectedNode.parentNode == null)
                return;
            targetNode = lastSelectedNode.parentNode;
        }

        // Cleared first so that only the nodes pasted by this call end up selected.
        ClearSelectedNodeList();
        for (int i = 0; i < copyNodeList.Count; i++)
        {
            // Clones whose Type differs from the target's are skipped, and in cut mode they are
            // not deleted here either.
            if (copyNodeList[i].Type == targetNode.Type)
            {
                UI_ButtonNode node = rootNode.Add();
                node.Copy(copyNodeList[i]);
                node.SetParentNode(targetNode);
                // Every pasted node gets the same index, either 0 or the anchor's index plus one.
                if (targetNode == lastSelectedNode)
                    node.SetIndex(0, false);
                else
                    node.SetIndex(lastSelectedNode.GetIndex() + 1, false);
                AddSelectedNode(node);

                // In cut mode each used clone is deleted and the buffer is cleared after the loop,
                // so a cut can be pasted once, while a copy can be pasted again and again.
                if (isShear)
                {
                    copyNodeList[i].Delete(false);
                }
            }
        }

        if (isShear)
        {
            copyNodeList.Clear();
        }

        // Listeners receive the newly pasted nodes; if no clone matched the target's Type, the
        // array is empty.
        if (E_OnPasteEnd != null)
        {
            E_OnPasteEnd(selectedNodeList.ToArray());
        }
    }

    public void Delete()
    {
        for (int i = 0; i < selectedNodeList.Count; i++)
        {
            if (selectedNodeList[i].canDelete)
            {
                // Nodes with canDelete false stay in the tree, but the clear below still deselects
                // them.
                selectedNodeList[i].Delete(false);
            }
        }
        ClearSelectedNodeList();
    }

    public void SetRootNode(UI_ButtonNode node)
    {
        // The old root's handlers are removed first so that switching roots never leaves duplicate
        // subscriptions.
        if (rootNode)
        {
            rootNode.E_OnClick -= OnClickNode;
            rootNode.E_OnUpdateSize -= OnUpdateNodeSize;
            rootNode.E_OnEndDrag -= E_OnEndNodeDrag;
        }

        rootNode = node;
        rootNode.E_OnClick += OnClickNode;
        rootNode.E_OnUpdateSize += OnUpdateNodeSize;
        rootNode.E_OnEndDrag += E_OnEndNodeDrag;
    }

    private void OnUpdateNodeSize(Vector2 size)
    {
        if (associateRt != null)
        {
            // Mirrors the root's reported size onto the linked RectTransform, if one is set.
            associateRt.sizeDelta = size;
        }
    }

    private void E_OnDrag()
    {

    }

    private void E_OnEndNodeDrag(UI_ButtonNode node, UI_ButtonNode targetNode)
    {
        // A drop onto a node of a different Type does nothing.
        if (node.Type != targetNode.Type)
        {
            return;
        }

        if (node.parentNode == targetNode.parentNode)
        {
            Debug.Log("相同父节点");
            // Under the same parent, dropping onto an array that accepts children moves the node
            // inside it, unless the node IsClassify. Otherwise the node only takes the target's
            // index, which reorders siblings.
            if (targetNode.IsArray && targetNode.canAddNode && !node.IsClassify())
            {
                node.SetParentNode(targetNode);
            }
            else
            {
                node.SetIndex(targetNode.GetIndex(), false);
            }
        }
        else if (targetNode.IsArray && targetNode.canAddNode && !node.IsClassify())
        {
            node.SetParentNode(targetNode);
        }
        else if (targetNode.parentNode != null)
        {
            // Outside its own parent, a node that is not IsClassify goes beside the target, at the
            // target's index plus one, when the target's parent accepts children.
            if (!node.IsClassify() && targetNode.parentNode.canAddNode )
            {
                node.SetParentNode(targetNode.parentNode);
                node.SetIndex(targetNode.GetIndex() + 1, false);
            }
            else
            {
                // Otherwise it walks upward from the target's grandparent. If it meets the node's
                // own parent, the node takes that ancestor's index; if the walk reaches the top
                // without a match, nothing changes.
                UI_ButtonNode ptr = targetNode.parentNode.parentNode;
                while (ptr)
                {
                    if (ptr == node.parentNode)
                    {
                        node.SetIndex(ptr.GetIndex(), false);
                        break;
                    }
                    ptr = ptr.parentNode;
                }

            }

        }

    }

    /// <summary>
    /// 点击节点
    /// </summary>
    /// <param name="node"></param>
    private void OnClickNode(UI_ButtonNode node)
    {

        // With no earlier click, the first click counts as the same parent.
        bool isSameParent = true;
        if (lastSelectedNode != null && lastSelectedNode.parentNode != node.parentNode)
        {
            isSameParent = false;
        }

        // Ctrl toggles the clicked node but never removes the last selected one, so the selection
        // cannot become empty.
        if (isControlKeyDown && isSameParent)
        {
            //加选或改选
            if (!selectedNodeList.Contains(node))
            {
                AddSelectedNode(node);
            }
            else
            {
                //如果该节点已经存在选择列表中，则移除取消选择
                if (selectedNodeList.Count > 1)
                {
                    RemoveSelectedNode(node);
                }
            }
        }
        else if (isShiftKeyDown && isSameParent && lastSelectedNode && lastSelectedNode != node)
        {
            if (node.parentNode)
            {
                // Range excluding the anchor, which is already selected: with the anchor at 2 and
                // a click on 5, start is 3 and end is 5; with the anchor at 5 and a click on 2,
                // start is 2 and end is 4. The earlier selection is kept.
                int start;
                if (lastSelectedNode.GetIndex() > node.GetIndex())
                    start = node.GetIndex();
                else
                    start = lastSelectedNode.GetIndex() + 1;
                int end;
                if (lastSelectedNode.GetIndex() > node.GetIndex())
                    end = lastSelectedNode.GetIndex() - 1;
                else
                    end = node.GetIndex();
                for (int i = start; i <= end; i++)
                {
                    // The parent's list is read through the anchor, which the isSameParent check
                    // makes the same parent as the clicked node's.
                    if (!selectedNodeList.Contains(lastSelectedNode.parentNode.list[i]))
                        AddSelectedNode(lastSelectedNode.parentNode.list[i]);
                }
            }
        }
        else
        {
            //单选
            ClearSelectedNodeList();
            AddSelectedNode(node);
        }
        // Updated in every branch, including a Shift click that selected nothing, so the next
        // range starts from this node.
        lastSelectedNode = node;
    }

    /// <summary>
    /// 选择节点
    /// </summary>
    /// <param name="bn"></param>
    public void SelectNode(UI_ButtonNode bn)
    {
        //单选
        ClearSelectedNodeList();
        // Unlike a click, this ignores the modifier keys and leaves lastSelectedNode unchanged.
        AddSelectedNode(bn);
    }

    public void AddSelectedNode(UI_ButtonNode bn)
    {
        // Selection tint; RemoveSelectedNode resets the color to fully transparent.
        bn.SetColor(new Color(0.5f, 0.5f, 1, 1));
        // No duplicate check is made here; OnClickNode checks Contains before it adds.
        selectedNodeList.Add(bn);
    }

    public void ClearSelectedNodeList()
    {
        // The i--, i++ pair keeps i at 0, so each pass removes the first entry until the list is
        // empty.
        for (int i = 0; i < selectedNodeList.Count; i--, i++)
        {
            RemoveSelectedNode(selectedNodeList[i]);
        }
    }

    public void RemoveSelectedNode(UI_ButtonNode bn)
    {
        bn.SetColor(new Color(0, 0, 0, 0));
        selectedNodeList.Remove(bn);
    }
}
