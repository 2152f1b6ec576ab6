/*
 * Lets the user pick a placed unit in the scene through UI_VarValueSelectPanel and reports that
 * unit's pud.ID as the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Unit : UI_VarSetExpandedPanel
{
    public override void Init()
    {
        base.Init();

        labelName = "单位";
    }

    public void OnClickSceneSelect()
    {
        UI_VarValueSelectPanel vvsp = UI_VarValueSelectPanel.Create(typeof(Unit));
        vvsp.De_OnSelectPlaceUnit = OnUnitSelectEnd;
    }

    #region 事件
    private void OnUnitSelectEnd(PlaceUnit pu)
    {
        SetEnd(pu.pud.ID);
    }
    #endregion


}
