/*
 * A clickable list entry that shows a FunctionData's value text. Create instantiates the prefab
 * under parent and calls Set, which stores the data and renders its text. The click and delete
 * handlers raise events that pass the frame itself, so listeners can read its fd.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FunctionFrame : MonoBehaviour {
    public FunctionData fd;
    public Image image;
    public Text text;
    public event D_OnClick E_OnClick;
    public event D_OnClick E_OnClickDelete;
    public static UI_FunctionFrame Create(FunctionData fd, Transform parent)
    {
        UI_FunctionFrame ff = OBJ.CreateUI("UI/GameEditor/FunctionFrame", parent).GetComponent<UI_FunctionFrame>();
        ff.Set(fd);
        return ff;
    }

    public void OnClick()
    {
        if (E_OnClick!=null)
        {
            E_OnClick(this);
        }
    }
    public void OnClickDelete()
    {
        if (E_OnClickDelete!=null)
        {
            E_OnClickDelete(this);
        }
    }

    public void Set(FunctionData fd)
    {
        this.fd = fd;
        text.text = fd.GetValueText(true, false);
    }
    public delegate void D_OnClick(UI_FunctionFrame ff);
}
