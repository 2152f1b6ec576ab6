/*
 * Runs a one-shot pick in the game editor. The caller creates the panel for a type and assigns the
 * matching De_ delegate. The next scene touch, unit placement or placement-panel frame click is
 * then passed to that delegate. SetSelectType locks unit placement and the panel and subscribes to
 * the editor event for the type. Every handler passes on the pick and calls Cancel, which undoes
 * those subscriptions and, for single units, restores the layer and touch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_VarValueSelectPanel : MonoBehaviour
{
    public Text label;

    /// <summary>
    /// Callers set these public fields, and plain assignment replaces any handler set before.
    /// </summary>
    public D_OnSelectPlaceUnit De_OnSelectPlaceUnit;
    public D_OnSelectPlaceUnitGroup De_OnSelectPlaceUnitGroup;
    public D_OnSelectVector De_OnSelectVector;
    public D_OnSelectUnitData De_OnSelectUnitData;

    public Type selectType;
    static private UI_VarValueSelectPanel instance;
    private string currentShowLayer;

    static public UI_VarValueSelectPanel Create(Type type)
    {
        UI_VarValueSelectPanel vvsf = OBJ.CreateUI("UI/GameEditor/UI_VarValueSelectPanel", null).GetComponent<UI_VarValueSelectPanel>();
        vvsf.SetSelectType(type);
        // Hides the editor's hideable UI while the pick is open; Cancel scales it back to one.
        UI_GameEditor.CanHideTransfrom.transform.localScale = Vector3.zero;

        // Records the newest panel so GetCurrentSelectionType can report what is being picked.
        instance = vvsf;

        return vvsf;
    }

    static public Type GetCurrentSelectionType()
    {
        if(instance == null)
        {
            return null;
        }

        return instance.selectType;
    }

    public void SetSelectType(Type type)
    {
        selectType = type;



        GameEditor.GetInstance().pua.lockPlaceUnit = true;
        UI_GameEditor.GetInstance().ap.lockPanel = true;

        // Single-unit picks select an item in placeObject and clear the shown layer. They save
        // that layer in currentShowLayer so Cancel can restore it.
        if (type == typeof(Unit) || type == typeof(PlaceUnit))
        {
            SetLabel("请在<color=#0000FF>[场景]</color>中选择一个<color=#0000FF>(单位)</color>");


            UI_GameEditor.GetInstance().pop.placeObject.Select(100);
            currentShowLayer = UI_GameEditor.GetInstance().pop.GetLayer();
            UI_GameEditor.GetInstance().pop.SetLayer(null);
            GameEditor.GetInstance().pua.pue.CloseTouch();


            GameEditor.GetInstance().pua.E_OnAddPlaceUnit += OnSelectPlaceUnit;
        }
        else if (type == typeof(Unit[]) || type == typeof(PlaceUnit[]))
        {
            SetLabel("请在<color=#0000FF>[场景]</color>中选择一个<color=#0000FF>(单位组)</color>");


            GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += OnSelectPlaceUnitGroup;
        }
        else if (type == typeof(Vector2) || type == typeof(Vector3))
        {
            XTouch.E_TouchEnd += OnSelectVector;
            SetLabel("请在<color=#0000FF>[场景]</color>中选择一个<color=#0000FF>(坐标)</color>");
        }
        else if (type == typeof(UnitData))
        {
            UI_GameEditor.GetInstance().pu.E_ClickPlaceUnitFrame += OnSelectPlaceUnitFrame;
            SetLabel("请在<color=#0000FF>[放置面板]</color>中选择一个<color=#0000FF>(单位类型)</color>");
        }
    }

    #region 事件
    private void OnSelectVector(TouchInfo ti)
    {
        // Touches whose touchID is below -1 are ignored, and the pick stays open.
        if (ti.touchID < -1)
        {
            return;
        }

        if (De_OnSelectVector != null)
        {
            De_OnSelectVector(ti.WorldPos_Grid);
        }

        Cancel();
    }

    private void OnSelectPlaceUnit(PlaceUnit pu)
    {

        if (De_OnSelectPlaceUnit != null)
        {
            De_OnSelectPlaceUnit(pu);
        }

        Cancel();
    }

    private void OnSelectPlaceUnitGroup(PlaceUnit[] puArray)
    {
        if (De_OnSelectPlaceUnitGroup != null)
        {
            De_OnSelectPlaceUnitGroup(puArray);
        }

        Cancel();
    }

    private void OnSelectPlaceUnitFrame(UI_PlaceUnitSelectFrame pusf)
    {
        if (De_OnSelectUnitData != null)
        {
            De_OnSelectUnitData(pusf.ud);
        }

        Cancel();
    }
    #endregion

    public void SetLabel(string text)
    {
        label.text = text;
    }

    private void Cancel_()
    {
        GameEditor.GetInstance().pua.lockPlaceUnit = false;
        UI_GameEditor.GetInstance().ap.lockPanel = false;
        Destroy(gameObject);

        // Clears instance only if no newer panel has replaced it.
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Cancel()
    {
        UI_GameEditor.CanHideTransfrom.transform.localScale = Vector3.one;

        
        // Each branch undoes exactly the subscription SetSelectType made for the same selectType;
        // a type with no branch here has nothing to undo.
        if (selectType == typeof(Unit) || selectType == typeof(PlaceUnit))
        {
            GameEditor.GetInstance().pua.pue.OpenTouch();
            UI_GameEditor.GetInstance().pop.SetLayer(currentShowLayer);
            GameEditor.GetInstance().pua.E_OnAddPlaceUnit -= OnSelectPlaceUnit;
        }
        else if (selectType == typeof(Unit[]) || selectType == typeof(PlaceUnit[]))
        {
            GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= OnSelectPlaceUnitGroup;
        }
        else if (selectType == typeof(Vector2) || selectType == typeof(Vector3))
        {
            XTouch.E_TouchEnd -= OnSelectVector;
        }
        else if (selectType == typeof(UnitData))
        {
            UI_GameEditor.GetInstance().pu.E_ClickPlaceUnitFrame -= OnSelectPlaceUnitFrame;
        }

        // Unsubscribing happens at once so no further event reaches this panel, while unlocking
        // and destroying go through Timer.Create_DelayFrame.
        Timer.Create_DelayFrame(Cancel_, 0);
    }

    #region 定义
    public delegate void D_OnSelectPlaceUnit(PlaceUnit pu);
    public delegate void D_OnSelectPlaceUnitGroup(PlaceUnit[] pu);
    public delegate void D_OnSelectUnitData(UnitData ud);
    public delegate void D_OnSelectVector(Vector2 v);

    #endregion
}
