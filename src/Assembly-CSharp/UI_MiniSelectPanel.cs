/*
 * Keeps at most one right-click menu open through the static current field. Create closes any open
 * menu before placing a new one at the mouse position and subscribing to its own selection.
 * Picking a frame passes it to De_OnSelect and then closes the menu, and Escape closes it as well.
 */
using UnityEngine;

/// <summary>
/// 右键小菜单：在鼠标位置弹出，选择一项后关闭
/// </summary>
public class UI_MiniSelectPanel : UI_SelectPanel
{
    public D_OnSelect De_OnSelect;

    static UI_MiniSelectPanel current;

    public static UI_MiniSelectPanel Create(Transform parent = null)
    {
        if (current != null)
        {
            current.Close();
        }
        UI_MiniSelectPanel msp = OBJ.CreateUI("UI/GameEditor/UI_MiniSelectPanel", parent).GetComponent<UI_MiniSelectPanel>();
        msp.transform.position = Input.mousePosition;
        msp.E_OnSelect += msp.OnSelectFrame;
        current = msp;
        return msp;
    }

    void OnSelectFrame(UI_SelectFrame sf)
    {
        if (sf == null)
        {
            return;
        }
        if (De_OnSelect != null)
        {
            De_OnSelect(sf);
        }
        Close();
    }

    void Update()
    {
        if (XInput.IsPressEscKey())
        {
            Close();
        }
    }

    public void Close()
    {
        // current is cleared only if it still points at this menu, so closing an older menu cannot
        // drop the newer one.
        if (current == this)
        {
            current = null;
        }
        Destroy(gameObject);
    }
}
