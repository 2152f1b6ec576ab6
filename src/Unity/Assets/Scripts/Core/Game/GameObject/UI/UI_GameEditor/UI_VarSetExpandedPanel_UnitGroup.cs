/*
 * Lets the user pick a group of placed units through UI_VarValueSelectPanel and reports their
 * pud.ID values as one comma-separated string.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_UnitGroup : UI_VarSetExpandedPanel
{
    public override void Init()
    {
        base.Init();

        labelName = "单位组";
    }

    public void OnClickSceneSelect()
    {
        UI_VarValueSelectPanel vvsp = UI_VarValueSelectPanel.Create(typeof(Unit[]));
        vvsp.De_OnSelectPlaceUnitGroup = OnUnitGroupSelectEnd;
    }

    #region 事件
    private void OnUnitGroupSelectEnd(PlaceUnit[] puArray)
    {
        // IDs a, b and c become "a,b,c", and an empty array reports an empty string.
        string str = string.Empty;

        for (int i = 0; i < puArray.Length; i++)
        {
            if (i == 0)
            {
                str = puArray[i].pud.ID;
            }
            else
            {
                str += "," + puArray[i].pud.ID;
            }
        }

        SetEnd(str);
    }
    #endregion


}
