/*
 * Shows an array as read-only UI_ButtonNode children under a root node, each labelled with its
 * index and value text. Each element is wrapped in a constant VarData. Double-clicking a node that
 * holds a VarData opens that VarData's editor, and when editing ends the node's label is
 * refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ArrayEditor : MonoBehaviour
{
    public Transform rootNodeRt;
    UI_ButtonNode root;
    UI_ButtonNodeArray bna;
    void Awake()
    {
        root = UI_ButtonNode.CreateRoot(rootNodeRt, "Root");
        bna = gameObject.AddComponent<UI_ButtonNodeArray>();
        bna.SetRootNode(root);
        root.E_OnDoubleClick += OnDoubleClick;

        int[] array = new int[] { 1, 5, 3, 78, 1 };
        Set(array);
    }

    void OnDoubleClick(UI_ButtonNode bn)
    {
        if (bn.value != null && bn.value is VarData)
        {
            (bn.value as VarData).Set();
            (bn.value as VarData).SetCallback(OnSetVarDataEnd);
        }
    }
    void OnSetVarDataEnd()
    {

        // The callback carries no node, so the last clicked node is used, and nothing happens if
        // it no longer holds a VarData.
        if (root.LastClickNode == null || root.LastClickNode.value == null || !(root.LastClickNode.value is VarData))
        {
            return;
        }
        SetButtonNode(root.LastClickNode, (VarData)root.LastClickNode.value);
    }

    public void Set(System.Array array)
    {
        root.ClearArray(false);

        for (int i = 0; i < array.Length; i++)
        {
            UI_ButtonNode bn = root.Add();
            // Nodes cannot be revised and each value is marked constant.
            bn.canRevise = false;
            VarData vd = new VarData();
            vd.Set(array.GetValue(i));
            vd.isConst = true;
            SetButtonNode(bn, vd);
        }
    }



    void SetButtonNode(UI_ButtonNode bn, VarData vd)
    {
        bn.value = vd;
        bn.SetText("[" + bn.GetIndex() + "]", vd.GetValueText(false));
    }

    void Save()
    {
        VarData[] vda = root.GetAllValue<VarData>();
        if (vda.Length <= 0)
        {
            return;
        }
        System.Array array = System.Array.CreateInstance(vda[0].GetType(), vda.Length);

    }
}
