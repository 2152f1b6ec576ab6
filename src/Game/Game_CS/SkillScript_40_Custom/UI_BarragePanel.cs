/*
 * Panel created on first use that assigns a line to each new barrage. AddBarrage makes the panel
 * if needed and creates a UI_Barrage under it. It picks the line whose slowest item has moved
 * furthest, places the barrage there and records it in a list. Each barrage removes itself from
 * that list when destroyed. GetBarrage searches the list for the obj reference that callers set.
 */
using System.Collections.Generic;
using UnityEngine;

// 弹幕面板：弹幕从右向左飘过画面
public class UI_BarragePanel : MonoBehaviour
{
    // 弹幕的行数
    public int lineCount = 8;

    private static UI_BarragePanel instance;
    private List<UI_Barrage> list = new List<UI_Barrage>();
    private RectTransform rt;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private static UI_BarragePanel GetInstance()
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/Game/UI_BarragePanel", null).GetComponent<UI_BarragePanel>();
        }
        return instance;
    }

    public static UI_Barrage AddBarrage(string content)
    {
        UI_BarragePanel bp = GetInstance();
        UI_Barrage b = UI_Barrage.Create(bp.transform);
        // The barrage needs this link so that its OnDestroy can take it out of the panel's list.
        b.bp = bp;
        b.SetText(content);
        // GetFreeLine runs before the new barrage is added, so it does not count against its own
        // line.
        b.SetLine(bp.GetFreeLine(), bp.lineCount, bp.rt.rect.width, bp.rt.rect.height);
        bp.list.Add(b);
        return b;
    }

    // 找到属于这个物体的弹幕
    public static UI_Barrage GetBarrage(object obj)
    {
        // If no panel exists yet, nothing was ever added, so this returns null without creating
        // one.
        if (instance == null)
        {
            return null;
        }
        for (int i = 0; i < instance.list.Count; i++)
        {
            if (instance.list[i] != null && instance.list[i].obj == obj)
            {
                return instance.list[i];
            }
        }
        return null;
    }

    public void Remove(UI_Barrage b)
    {
        list.Remove(b);
    }

    // 找到最空闲的一行(该行最后一条弹幕走得最远)
    private int GetFreeLine()
    {
        int line = 0;
        float best = -1;
        for (int l = 0; l < lineCount; l++)
        {
            float schedule = 1;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].line == l)
                {
                    schedule = Mathf.Min(schedule, list[i].GetSchedule());
                }
            }
            if (schedule > best)
            {
                best = schedule;
                line = l;
            }
        }
        return line;
    }
}
