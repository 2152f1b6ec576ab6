/*
 * Makes the UI graphic it is attached to reject every raycast, so it never receives pointer
 * events.
 */
using UnityEngine.UI;
using UnityEngine;

public class DUIRayIgnore : MonoBehaviour, ICanvasRaycastFilter
{  // 用于以编辑器的方式,设置无视摄像头事件
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
