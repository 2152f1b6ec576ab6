/*
 * Gives each qualifying unit inside a countdown of maxTime seconds, shown in floating text, and
 * kills the unit when it reaches zero; leaving removes both the text and the timer. The text and
 * remaining time are stored on the unit under keys from GetSkillKey, and the tracked units are
 * held in list. A maxTime of 0 or less turns the skill off.
 */
using System.Collections.Generic;
using UnityEngine;

[SkillInfo(Name = "氧气", AffectTargetType = "Player")]
public class SK_Oxygen : Skill
{
    [Info(Name = "最大时间")]
    public float maxTime = 0;
    [Info(Name = "描述")]
    public string des = "氧气：";
    public float updateTime = 0.1f;

    private List<Unit> list = new List<Unit>();

    public SK_Oxygen()
    {

    }

    public string GetFTText()
    {
        return des;
    }

    private string FTText()
    {
        return GetSkillKey("FT");
    }

    private string TimeText()
    {
        return GetSkillKey("Time");
    }

    public override void OnFixedUpdate()
    {
        base.OnUpdate();

        if (maxTime <= 0)
            return;

        // Ticks every 0.1 s of fixed time, and each tick takes 0.1 off the remaining time. For
        // example, maxTime 3 reaches zero after 30 ticks.
        updateTime -= Time.fixedDeltaTime;

        if (updateTime <= 0)
        {
            updateTime = 0.1f;
        }
        else
        {
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            // Destroyed units are dropped, and i-- keeps the index on the element that shifted
            // into that slot.
            if (list[i] == null)
            {
                list.RemoveAt(i);
                i--;
                continue;
            }

            UI_FloatingText ft = list[i].GetValue<UI_FloatingText>(FTText());

            if (ft == null)
            {
                continue;
            }

            float currentTime = list[i].GetValue<float>(TimeText());
            currentTime -= 0.1f;

            if (currentTime <= 0)
            {
                list[i].Kill();
            }
            else
            {
                ft.SetText(GetFTText() + currentTime.ToString("f1"));

                list[i].AddValue(TimeText(), currentTime);
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (maxTime <= 0)
            return;

        if (TargetDetection(targetUnit))
        {
            UI_FloatingText ft = targetUnit.GetValue<UI_FloatingText>(FTText());

            if (ft == null)
            {
                ft = UI_FloatingTextManager.CreateFloatingText(GetFTText(), targetUnit);
                targetUnit.AddValue(FTText(), ft);
            }

            // Entering resets the time to maxTime and reuses any floating text already stored on
            // the unit.
            targetUnit.AddValue(TimeText(), maxTime);

            list.Add(targetUnit);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);

        // Only tracked units are cleaned up, and Remove takes out one entry.
        if (list.Contains(targetUnit))
        {
            UI_FloatingText ft = targetUnit.GetValue<UI_FloatingText>(FTText());

            if (ft != null)
            {
                ft.Delete();
            }

            targetUnit.RemoveValue(FTText());
            targetUnit.RemoveValue(TimeText());

            list.Remove(targetUnit);
        }
    }
}
