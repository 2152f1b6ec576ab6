/*
 * Lists trigger data as a flat set of nodes under the root, one for each entry of GameData's
 * tda.tdArray. Closed triggers are drawn at half alpha, and a menu entry added in Init toggles
 * isClose and redraws the node at once. UpdateObjectData then applies colour rules and classify
 * placement, and can override the text colour set here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectSelectPanel_TriggerData : UI_ObjectSelectPanel_Root
{
    protected override void AddData(object data)
    {
        base.AddData(data);
        AddTriggerData((TriggerData)data);
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        base.UpdateData(bn, data);
        UpdateTriggerData(bn, (TriggerData)data);
    }

    private void AddTriggerData(TriggerData td)
    {
        // The node is created without text or value; UpdateTriggerData sets both.
        UI_ButtonNode bn = rootNode.Add();
        UpdateTriggerData(bn, td);
    }

    private void UpdateTriggerData(UI_ButtonNode bn, TriggerData td)
    {
        bn.SetText(td.name);
        bn.value = td;

        // Black text at alpha 0.5 marks a closed trigger, and full alpha marks an open one.
        if (td.isClose)
        {
            bn.SetTextInitColor(new Color(0, 0, 0, 0.5f));
        }
        else
        {
            bn.SetTextInitColor(new Color(0, 0, 0, 1f));
        }

        UpdateObjectData(bn, td);
    }

    public override void UpdateData()
    {
        base.UpdateData();

        TriggerDataArray tda = GameData.GetInstance().tda;

        // Every trigger in the array is listed, with no filtering.
        for (int i = 0; i < tda.tdArray.Length; i++)
        {
            AddTriggerData(tda.tdArray[i]);
        }
        Debug.Log("触发器数量" + tda.tdArray.Length);
    }

    /// <summary>
    /// Toggles isClose and redraws only the right-clicked node; no data event is raised.
    /// </summary>
    private void SetTriggerDataState()
    {
        if (rightClickValue is TriggerData)
        {
            ((TriggerData)rightClickValue).isClose = !((TriggerData)rightClickValue).isClose;
            UpdateTriggerData(rightClickNode, (TriggerData)rightClickValue);
        }
    }

    private bool SetTriggerDataStateCondition()
    {
        if (rightClickValue is TriggerData)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static UI_ObjectSelectPanel_TriggerData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_TriggerData osr = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_TriggerData>();
        osr.rootNode = rootNode;
        osr.AddDataType(typeof(TriggerData));

        return osr;
    }


    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().tda);

        // Added after SetDataArray's defaults. Because the callback and condition match, repeated
        // Init calls do not duplicate this entry.
        AddRightClickBox("关闭/开启", SetTriggerDataState, SetTriggerDataStateCondition);

    }
}
