/*
 * Edits one trigger: its name in a text field, and its events, conditions and actions through a
 * function-array editor. Set switches triggers. Renaming also relabels the trigger's node in the
 * object library tree given by SetRootNode.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 触发器编辑器：修改触发器名字，编辑事件、条件、动作
/// </summary>
public class UI_TriggerEditor : MonoBehaviour
{
    public InputField nameIF;
    public UI_FunctionArrayEditor_New fae;

    UI_ButtonNode rootNode;     //对象库中触发器的根节点
    TriggerData td;

    void Awake()
    {
        nameIF.onEndEdit.AddListener(OnSetNameEnd);
    }

    public void SetRootNode(UI_ButtonNode rootNode)
    {
        this.rootNode = rootNode;
    }

    public void Set(TriggerData td)
    {
        gameObject.SetActive(true);
        // Saving runs before ClearArray so the previous trigger's edits are written while its
        // nodes still exist.
        fae.Save(fae.rootNode);
        fae.rootNode.ClearArray(false);
        this.td = td;
        // A null trigger leaves an empty, read-only editor.
        if (td == null)
        {
            fae.rootNode.value = null;
            fae.rootNode.SetText(string.Empty);
            nameIF.text = string.Empty;
            nameIF.interactable = false;
            return;
        }
        nameIF.interactable = true;
        nameIF.text = td.name;
        fae.SetNodeTrigger(fae.rootNode, td);
    }

    void OnSetNameEnd(string name)
    {
        // Empty names are ignored, so the old name stays.
        if (td == null || name == string.Empty)
        {
            return;
        }
        td.name = name;
        if (rootNode != null)
        {
            UI_ButtonNode bn = rootNode.Find(td);
            if (bn != null)
            {
                bn.SetText(name);
            }
        }
        EventManager.OnUpdateData(td);
    }
}
