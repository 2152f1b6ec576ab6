/*
 * Generic movable, resizable window with a title and a close button. Awake passes size limits to
 * each scale control. A limit component below 10 is read as a multiple of the window's current
 * size, and 10 or more as an absolute size. Close hides the window and raises E_OnClose, and
 * Create builds one from the UI prefab with a label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Windows : MonoBehaviour
{
    public Text label;
    public Button closeButton;
    public UI_DragControl dragControl;
    public UI_ScaleControl[] scaleControlArray;
    
    public event Data.D_Void E_OnClose;
    
    public Vector2 windowsMaxSize = Vector2.zero;
    public Vector2 windowsMinSize = Vector2.zero;

    private RectTransform rt;
    private void Awake()
    {
        rt = GetComponent<RectTransform>();
        // Removing the listener first keeps only one registered when Awake runs again from
        // SetWindowsMinSize.
        closeButton.onClick.RemoveListener(Close);
        closeButton.onClick.AddListener(Close);

        // A zero limit vector leaves the controls' existing maximum untouched.
        if (this.windowsMaxSize != Vector2.zero)
        {
            for (int i = 0; i < scaleControlArray.Length; i++)
            {
                scaleControlArray[i].maxSize = windowsMaxSize;
                // Example: windowsMaxSize (2, 600) on a 400x300 window gives a maximum of (800,
                // 600).
                if (this.windowsMaxSize.x < 10)
                {
                    scaleControlArray[i].maxSize.x = windowsMaxSize.x * rt.sizeDelta.x;
                }
                if (this.windowsMaxSize.y < 10)
                {
                    scaleControlArray[i].maxSize.y = windowsMaxSize.y * rt.sizeDelta.y;
                }
            }
        }
        // Same rule as the maximum: a zero vector skips the loop, and components below 10 scale
        // the current size.
        if (this.windowsMinSize != Vector2.zero)
        {
            for (int i = 0; i < scaleControlArray.Length; i++)
            {

                scaleControlArray[i].minSize = windowsMinSize;
                if (this.windowsMinSize.x < 10)
                {
                    scaleControlArray[i].minSize.x = windowsMinSize.x * rt.sizeDelta.x;
                }
                if (this.windowsMinSize.y < 10)
                {
                    scaleControlArray[i].minSize.y = windowsMinSize.y * rt.sizeDelta.y;
                }
            }
        }
    }
    public void SetWindowsMinSize(Vector2 size)
    {
        this.windowsMinSize = size;

        // Re-running Awake applies both limits again against the current size.
        this.Awake();
    }
    public void SetLabel(string text)
    {
        label.text = text;
    }
    public void SwitchScaleControl(bool be)
    {
        for (int i = 0; i < scaleControlArray.Length; i++)
        {
            scaleControlArray[i].gameObject.SetActive(be);
        }
    }
    public void SwitchDragControl(bool be)
    {
        dragControl.enabled = be;
    }
    public void SetSize(Vector2 size)
    {
        rt.sizeDelta = size;
    }
    public void SetScaleControlSize(Vector2 max,Vector2 min)
    {

    }
    static public UI_Windows Create(string label)
    {
        // The window is created through OBJ.CreateUI from the UI/UI_Windows path, and the label is
        // set on the new window.
        UI_Windows w = OBJ.CreateUI("UI/UI_Windows", null).GetComponent<UI_Windows>();
        w.SetLabel(label);

        return w;
    }
    public void Close()
    {
        // The window is only deactivated, not destroyed, so it can be shown again.
        gameObject.SetActive(false);

        if (E_OnClose!=null)
        {
            E_OnClose();
        }
    }
}
