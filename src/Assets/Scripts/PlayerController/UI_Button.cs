/*
 * Pointer down sets a pressed flag and raises the down event. Update then raises the stay event
 * every frame while the flag is set, and pointer up or disabling clears the flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// 手机控制按钮：按下、按住(每帧)
public class UI_Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public delegate void D_OnButton(UI_Button button);
    public event D_OnButton E_OnButtonDown;
    public event D_OnButton E_OnButtonStay;

    private bool isPress;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPress = true;
        if (E_OnButtonDown != null)
        {
            E_OnButtonDown(this);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPress = false;
    }

    void OnDisable()
    {
        // Clearing the flag here stops Stay events from resuming on re-enable when the pointer was
        // released while the button was disabled.
        isPress = false;
    }

    void Update()
    {
        if (isPress && E_OnButtonStay != null)
        {
            E_OnButtonStay(this);
        }
    }
}
