/*
 * Spawns a UI_Pointing prefab at a point and turns it toward a target. Its height is stretched to
 * the distance between the two points, measured in the root Canvas's local space.
 */
using UnityEngine;

/// <summary>
/// 提示用
/// </summary>
public class UI_Pointing : MonoBehaviour
{
    Canvas canvas;

    /// <summary>
    /// 創建提示行BOX
    /// </summary>
    public static void Create(Vector2 pos, Vector2 targetPos)
    {
        UI_Pointing ps = OBJ.CreateUI("UI/UI_Pointing").GetComponent<UI_Pointing>();

        ps.transform.position = pos;
        // Rotation uses world positions, while the length comes from Set, which does nothing
        // without a Canvas.
        ps.transform.eulerAngles = new Vector3(0, 0, Tool.VectorToAngle(pos, targetPos));
        ps.canvas = ps.transform.root.GetComponent<Canvas>();
        ps.Set(pos, targetPos);
    }

    /// <summary>
    /// 設置提示行長度
    /// </summary>
    public void Set(Vector2 pos, Vector2 targetPos)
    {
        if (canvas)
        {
            // Both points go world to screen to canvas-local through the Canvas camera, and only
            // the height changes. For example, points 200 local units apart give a height of 200.
            pos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), pos, canvas.worldCamera, out pos);
            targetPos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, targetPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), targetPos, canvas.worldCamera, out targetPos);

            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, Vector2.Distance(pos, targetPos));
        }
    }
}
