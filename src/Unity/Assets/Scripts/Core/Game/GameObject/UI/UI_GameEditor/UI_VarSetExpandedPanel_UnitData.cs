/*
 * Lets the user pick a unit type in the placement panel through UI_VarValueSelectPanel and reports
 * the chosen UnitData's type as the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_UnitData : UI_VarSetExpandedPanel
{
    public override void Init()
    {
        base.Init();

        labelName = "单位数据";
    }

    public void OnClickSceneSelect()
    {
        UI_VarValueSelectPanel vvsp = UI_VarValueSelectPanel.Create(typeof(UnitData));
        vvsp.De_OnSelectUnitData = OnSelectUnitData;
    }

    #region 事件
    private void OnSelectUnitData(UnitData ud)
    {
        SetEnd(ud.type);
    }
    #endregion

}
