/*
 * Lets a handle resize a target RectTransform by dragging. Start picks the edge the handle
 * controls from the handle's own anchorMax: -1 for left or bottom, 1 for right or top.
 * OnPointerDown records the press point in root canvas space. Each OnDrag passes the movement
 * since the last event to SetSize, which grows the target, clamps it to minSize..maxSize and
 * shifts its anchored position by part of the growth, scaled by the pivot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_ScaleControl : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    private Vector2 pos;
    public RectTransform target;
    private RectTransform canvasRT;

    public bool leftRight = true;
    public bool upDown = true;
    public Vector2 minSize = new Vector2(100, 100);
    public Vector2 maxSize = new Vector2(600, 400);

    /// <summary>
    /// Keeps its serialized value on an axis whose anchorMax lies strictly between 0 and 1; with
    /// the default of zero, drags on that axis change nothing.
    /// </summary>
    [SerializeField] private Vector2 relativePosition = Vector2.zero;
    Vector2 pivotOffset = Vector2.zero;

    void Start()
    {
        if (!target)
        {
            target = GetComponent<RectTransform>();
        }

        if (GetComponent<RectTransform>().anchorMax.x <= 0)
        {
            relativePosition.x = -1;
        }
        else if (GetComponent<RectTransform>().anchorMax.x >= 1)
        {
            relativePosition.x = 1;
        }

        if (GetComponent<RectTransform>().anchorMax.y <= 0)
        {
            relativePosition.y = -1;
        }
        else if (GetComponent<RectTransform>().anchorMax.y >= 1)
        {
            relativePosition.y = 1;
        }

        canvasRT = transform.root.GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 p;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, eventData.position, eventData.pressEventCamera, out p);
        pos = p;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 p;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, eventData.position, eventData.pressEventCamera, out p);
        Vector2 size = p - pos;
        SetSize(size);
        // Advancing the baseline on every event makes the next delta incremental rather than
        // measured from the press point.
        pos = p;
    }

    void SetSize(Vector2 size)
    {
        Vector2 originalSize = target.sizeDelta;
        target.sizeDelta += new Vector2(size.x * relativePosition.x, size.y * relativePosition.y);

        target.sizeDelta = new Vector2(Mathf.Clamp(target.sizeDelta.x, minSize.x, maxSize.x), Mathf.Clamp(target.sizeDelta.y, minSize.y, maxSize.y));
        pivotOffset = target.pivot;

        if (relativePosition.x < 0)
        {
            pivotOffset.x = 1 - pivotOffset.x;
        }
        if (relativePosition.y > 0)
        {
            pivotOffset.y = 1 - pivotOffset.y;
        }

        // Uses the clamped change, not the raw drag. Example: with pivot 0.5, relativePosition.x 1
        // and a drag of +10 with room to grow, width grows by 10 and anchoredPosition.x moves by
        // +5.
        target.anchoredPosition += new Vector2((target.sizeDelta.x - originalSize.x) * relativePosition.x * pivotOffset.x, (target.sizeDelta.y - originalSize.y) * relativePosition.y * pivotOffset.y);
    }

}
