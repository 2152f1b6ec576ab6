/*
 * Moves a target RectTransform by the pointer's movement while this object is dragged.
 * Pointer-down records the pointer in the root canvas's local space, and each drag adds the change
 * since the last point to the target's anchored position, then stores the new point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拖动控制：按住（窗口标题栏）拖动时移动目标窗口
/// </summary>
public class UI_DragControl : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public RectTransform target;

    private RectTransform canvasRT;
    private Vector2 pos;

    void Start()
    {
        if (!target)
        {
            // With no target assigned, the parent object is moved.
            target = transform.parent.GetComponent<RectTransform>();
        }
        canvasRT = transform.root.GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, eventData.position, eventData.pressEventCamera, out pos);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 p;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, eventData.position, eventData.pressEventCamera, out p);
        target.anchoredPosition += p - pos;
        pos = p;
    }
}
