/*
 * Base for drag-selection tools. While enabled it listens to XTouch events and starts a marquee on
 * a touch start. Drag and end events are forwarded only for that same touch ID, through
 * overridable OnMarquee and OnCancel. Open and Close decide whether new marquees can start, and
 * closing during a drag cancels it.
 */
using UnityEngine;

/// <summary>
/// 选框工具：在场景中按下、拖动、抬起（不在UI上时）完成一次框选
/// </summary>
public class MarqueeTool : MonoBehaviour
{
    public enum MarqueeState
    {
        Begin,
        Drag,
        End,
    }

    /// <summary>
    /// 关闭触屏控制（手机上选择其它操作时）
    /// </summary>
    public bool closeControl = false;

    bool isOpen = true;
    bool isMarquee;
    int touchID;

    protected virtual void OnEnable()
    {
        XTouch.E_TouchStart += TouchStart;
        XTouch.E_Touch += TouchStay;
        XTouch.E_TouchEnd += TouchEnd;
    }

    protected virtual void OnDisable()
    {
        // These unsubscribes match OnEnable, so a disabled tool receives no touches.
        XTouch.E_TouchStart -= TouchStart;
        XTouch.E_Touch -= TouchStay;
        XTouch.E_TouchEnd -= TouchEnd;
    }

    public void Open()
    {
        isOpen = true;
    }

    /// <summary>
    /// 关闭选框，正在进行的框选取消
    /// </summary>
    public void Close()
    {
        isOpen = false;
        if (isMarquee)
        {
            isMarquee = false;
            OnCancel();
        }
    }

    void TouchStart(TouchInfo ti)
    {
        //只响应左键或手指
        if (!isOpen || closeControl || ti.touchID < -1)
        {
            return;
        }
        isMarquee = true;
        // Later events continue this marquee only for this ID; other touches are ignored.
        touchID = ti.touchID;
        OnMarquee(MarqueeState.Begin, ti);
    }

    void TouchStay(TouchInfo ti)
    {
        if (isMarquee && ti.touchID == touchID)
        {
            OnMarquee(MarqueeState.Drag, ti);
        }
    }

    void TouchEnd(TouchInfo ti)
    {
        if (isMarquee && ti.touchID == touchID)
        {
            // The flag is cleared before the End callback, so a Close made inside OnMarquee will
            // not also call OnCancel.
            isMarquee = false;
            OnMarquee(MarqueeState.End, ti);
        }
    }

    protected virtual void OnMarquee(MarqueeState state, TouchInfo ti)
    {
    }

    protected virtual void OnCancel()
    {
    }
}
