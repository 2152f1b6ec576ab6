/*
 * Lists unit data in the object tree, tinted with each unit's colour, and binds to GameData's uda
 * array. Hidden units appear only when running in the Unity editor. Each update also calls
 * PlaceUnitManager.UpdatePlaceUnit with the unit so placed instances follow the change, and new
 * units in a specific classify get collision mode None.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectSelectPanel_UnitData : UI_ObjectSelectPanel_Root
{
    public const string ADD = "添加单位";
    public const string CLONE = "克隆单位";
    public const string REMOVE = "删除单位";

    protected override void AddData(object data)
    {
        base.AddData(data);
        UnitData d = (UnitData)data;
        AddUnitData(d);
        //如果是装饰单位，默认不碰撞地形
        if (d.classify == "装饰")
        {
            d.colliderData.collisionMode = ColliderData.CollisionMode.None;
        }
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        base.UpdateData(bn, data);
        UpdateUnitData(bn, (UnitData)data);

        //刷新实例化单位
        PlaceUnitManager.UpdatePlaceUnit((UnitData)data);
    }

    private void AddUnitData(UnitData ud)
    {
        UI_ButtonNode bn = rootNode.Add(ud.name, ud);
        UpdateUnitData(bn, ud);
    }

    private void UpdateUnitData(UI_ButtonNode bn, UnitData ud)
    {
        bn.SetSprite(ud.GetSprite());
        bn.SetIconColor(ud.colorData.ToColor());
        bn.SetText(ud.name);

        UpdateObjectData(bn, ud);
    }

    private void OnRightSelect(UI_SelectFrame sf, bool be)
    {

    }

    public override void UpdateData()
    {

        base.UpdateData();
        UnitData[] uds = GameData.GetInstance().uda.GetAllAvailableDataArray<UnitData>();
        for (int i = 0; i < uds.Length; i++)
        {
            // Application.isEditor is true only inside the Unity editor, so builds leave out units
            // with hide set.
            if (!uds[i].hide || Application.isEditor)
            {
                AddUnitData(uds[i]);
            }
        }
    }

    public static UI_ObjectSelectPanel_UnitData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_UnitData osr = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_UnitData>();
        osr.rootNode = rootNode;
        osr.AddDataType(typeof(UnitData));

        return osr;
    }
    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().uda);

    }
}
