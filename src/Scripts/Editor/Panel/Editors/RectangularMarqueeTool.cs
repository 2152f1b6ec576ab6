/*
 * Shows the marquee as a scaled frame while dragging. On release it box-casts over the rectangle
 * to collect 2D colliders on the editor's current layer within 0.99 of the current depth. It then
 * raises E_OnSelectEnd with the hits and the release position.
 */
using UnityEngine;

/// <summary>
/// 矩形选框：框选当前层、当前深度的物体
/// </summary>
public class RectangularMarqueeTool : MarqueeTool
{
    /// <summary>
    /// 选框的显示（1x1大小的图片，按选框缩放）
    /// </summary>
    public Transform frame;

    public delegate void D_OnSelectEnd(RaycastHit2D[] hitArray, Vector2 pos);
    public event D_OnSelectEnd E_OnSelectEnd;

    Vector2 startPos;

    void Awake()
    {
        frame.gameObject.SetActive(false);
    }

    protected override void OnMarquee(MarqueeState state, TouchInfo ti)
    {
        Vector2 pos = ti.worldPos;
        if (state == MarqueeState.Begin)
        {
            startPos = pos;
            frame.gameObject.SetActive(true);
        }

        Rect r = Tool.CreateRect(startPos, pos);
        frame.position = new Vector3(r.center.x, r.center.y, frame.position.z);
        frame.localScale = new Vector3(r.size.x, r.size.y, 1);

        if (state == MarqueeState.End)
        {
            frame.gameObject.SetActive(false);
            string layer = UI_GameEditor.GetInstance().pop.CurrentLayer;
            // A null layer means every layer is searched.
            int layerMask = layer == null ? ~0 : 1 << LayerMask.NameToLayer(layer);
            float depth = GameEditor.Depth;
            // The 0.01 minimum lets a click with no drag still cast a tiny box.
            Vector2 size = new Vector2(Mathf.Max(r.size.x, 0.01f), Mathf.Max(r.size.y, 0.01f));
            // The depth band is depth ± 0.99; a depth of 3 searches 2.01 to 3.99.
            RaycastHit2D[] hitArray = Physics2D.BoxCastAll(r.center, size, 0, Vector2.zero, 0, layerMask, depth - 0.99f, depth + 0.99f);
            if (E_OnSelectEnd != null)
            {
                E_OnSelectEnd(hitArray, pos);
            }
        }
    }

    protected override void OnCancel()
    {
        frame.gameObject.SetActive(false);
    }
}
