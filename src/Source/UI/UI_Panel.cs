/*
 * Backdrop that blocks interaction with the UI behind it. In Common mode it becomes the sibling
 * just before the target, reusing one already there. It hides its image while the target is
 * inactive and destroys itself with the target. In Fill mode it is the target's last child with a
 * transparent image. Both modes stretch to fill their parent.
 */
using UnityEngine;
using UnityEngine.UI;

// 面板屏障：在界面后面(或上面)生成一个面板，挡住面板后面的界面
public class UI_Panel : MonoBehaviour
{
    public enum PanelMode
    {
        Common, // 放在目标的后面，作为目标的屏障，目标关闭时一起关闭
        Fill    // 铺满目标(目标为空时铺满整个界面)，挡住目标的操作
    }

    public Image image;

    private PanelMode mode;
    private Transform target;
    private bool hasTarget;

    public static UI_Panel Create(Transform target, PanelMode mode = PanelMode.Common)
    {
        UI_Panel p;
        if (mode == PanelMode.Common)
        {
            // 目标已经有屏障了
            int index = target.GetSiblingIndex();
            if (target.parent != null && index > 0)
            {
                // If the previous sibling already serves this target it is returned, so repeated
                // calls do not stack panels.
                p = target.parent.GetChild(index - 1).GetComponent<UI_Panel>();
                if (p != null && p.target == target)
                {
                    return p;
                }
            }
            p = OBJ.CreateUI("UI/UI_Panel", target.parent).GetComponent<UI_Panel>();
            // Inserting at the target's index moves the target one place later, which puts the
            // panel directly behind it.
            p.transform.SetSiblingIndex(target.GetSiblingIndex());
        }
        else
        {
            p = OBJ.CreateUI("UI/UI_Panel", target).GetComponent<UI_Panel>();
            p.transform.SetAsLastSibling();
            p.image.color = new Color(0, 0, 0, 0);
        }
        p.mode = mode;
        p.target = target;
        p.hasTarget = target != null;

        RectTransform rt = p.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
        return p;
    }

    void Update()
    {
        if (mode != PanelMode.Common || !hasTarget)
        {
            return;
        }
        // Unity's null check is true once the target is destroyed.
        if (target == null)
        {
            // 目标被删除，屏障也删除
            Destroy(gameObject);
            return;
        }
        // This checks activeSelf only, so a target hidden by an inactive parent still shows the
        // backdrop.
        image.enabled = target.gameObject.activeSelf;
    }
}
