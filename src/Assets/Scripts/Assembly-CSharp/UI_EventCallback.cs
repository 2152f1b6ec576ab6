/*
 * Forwards the EventSystem's pointer-down, pointer-up and drag calls on its object to C# events,
 * and does nothing when an event has no subscribers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 把UI的指针事件转成委托事件，挂到任意UI物体上即可监听它的按下、抬起和拖拽
/// </summary>
public class UI_EventCallback : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public delegate void D_OnPointerEvent(PointerEventData eventData);
    public event D_OnPointerEvent E_OnPointerDown;
    public event D_OnPointerEvent E_OnPointerUp;
    public event D_OnPointerEvent E_OnDrag;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (E_OnPointerDown != null)
        {
            E_OnPointerDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (E_OnPointerUp != null)
        {
            E_OnPointerUp(eventData);
        }
    }

    /// <summary>
    /// Because this component handles drag, drags on its object are delivered here instead of to a
    /// drag handler further up the hierarchy.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (E_OnDrag != null)
        {
            E_OnDrag(eventData);
        }
    }
}
