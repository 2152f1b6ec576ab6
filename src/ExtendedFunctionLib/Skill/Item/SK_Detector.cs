using System.Collections.Generic;
using UnityEngine;

public class SK_Detector : Skill
{
    private List<SK_FalseUnit> falseUnitList = new List<SK_FalseUnit>();

    public override void OnRun()
    {
        Check();
        UI_FilterPanel fp = UI_FilterPanel.Create(1, OnFilterEnd);
        fp.SetStartColor(new Color(1, 1, 1, 0));
        fp.SetEndColor(new Color(1, 1, 1, 1));
    }

    private void Check()
    {
        Level level = LevelManager.CurrentLevel;
        Unit[] units = level.GetAllUnit();
        falseUnitList.Clear();
        for (int i = 0; i < units.Length; i++)
        {
            SK_FalseUnit fu = (SK_FalseUnit)units[i].GetSkill(typeof(SK_FalseUnit));
            if(fu)
            {
                falseUnitList.Add(fu);
            }
        }

        if(falseUnitList.Count <= 0)
        {
            isRunSuccess = false;
        }
    }

    private void OnFilterEnd()
    {
        for(int i = 0; i < falseUnitList.Count; i++)
        {
            falseUnitList[i].permanentDisplay = true;
            falseUnitList[i].Show();
        }

        if(falseUnitList.Count > 0)
        {
            UI_InfoPanel.ClearAndAddInfo("<color=yellow>已显示当前关卡中的虚假单位！</color>");
        }
        else
        {
            UI_InfoPanel.ClearAndAddInfo("当前关卡并没有虚假单位！");
        }
    }
}
