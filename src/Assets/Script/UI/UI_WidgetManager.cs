/*
 * Keeps at most one widget per achievement id under a single manager object, which is created on
 * demand. Creating a widget for an id first destroys the one already shown for that id.
 */
using System.Collections.Generic;
using UnityEngine;

// 挂件管理器：管理展示的成就挂件
public class UI_WidgetManager : MonoBehaviour
{
    private static UI_WidgetManager instance;
    private Dictionary<string, UI_Widget> widgetDic = new Dictionary<string, UI_Widget>();

    private static UI_WidgetManager GetInstance()
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/UI_WidgetManager", null).GetComponent<UI_WidgetManager>();
        }
        return instance;
    }

    void OnDestroy()
    {
        // Clearing the static reference lets the next GetInstance build a fresh manager instead of
        // returning a destroyed one.
        if (instance == this)
        {
            instance = null;
        }
    }

    public static UI_Widget CreatorAchievementWidget(AchievementSystem.AchievementInfo ai)
    {
        RemoveWidget(ai.id);
        UI_WidgetManager wm = GetInstance();
        UI_Widget w = UI_Widget.Create(wm.transform);
        w.name = ai.id;
        w.ReplaceSprite(ai.GetSprite(), -1);
        wm.widgetDic[ai.id] = w;
        return w;
    }

    public static void RemoveWidget(string id)
    {
        // Removing never creates the manager; with no manager there is nothing to remove.
        if (instance == null)
        {
            return;
        }
        UI_Widget w;
        if (instance.widgetDic.TryGetValue(id, out w))
        {
            instance.widgetDic.Remove(id);
            // The entry is dropped even when its widget object was already destroyed elsewhere.
            if (w != null)
            {
                Destroy(w.gameObject);
            }
        }
    }
}
