/*
 * Offers the editor the unit types that can be placed, the placement mode and the current layer.
 * The unit list is rebuilt from game data on Start, after a game load, and whenever unit data is
 * added or removed; when a unit is updated, its frames are refreshed in place. Picking a frame
 * raises E_OnSelectUnitData with that frame's UnitData, or with null for the trailing cancel frame
 * or for no selection.
 */
using UnityEngine;

/// <summary>
/// 放置面板：选择要放置的单位类型、放置方式和当前层
/// </summary>
public class UI_PlaceObjectPanel : MonoBehaviour
{
    /// <summary>
    /// 放置方式
    /// </summary>
    public enum PlaceMode
    {
        [Info(Name = "普通")]
        Common,
        [Info(Name = "平铺")]
        Tile,
        [Info(Name = "矩形")]
        Rect,
        [Info(Name = "拉伸")]
        Pull,
    }

    /// <summary>
    /// 单位类型列表，最后一项为“取消选择”
    /// </summary>
    public UI_SelectPanel placeObject;
    /// <summary>
    /// Each mode frame carries its PlaceMode value as obj, and CurrentPlaceMode casts it back.
    /// </summary>
    public UI_SelectPanel placeModeSP;

    /// <summary>
    /// 当前层（为空时显示所有层）
    /// </summary>
    public string layer = "Unit";

    public delegate void D_OnSelectUnitData(UnitData ud);
    public event D_OnSelectUnitData E_OnSelectUnitData;

    public PlaceMode CurrentPlaceMode
    {
        get
        {
            UI_SelectFrame sf = placeModeSP.GetCurrentSelectFrame();
            // Falls back to Common when no mode is selected.
            return sf == null ? PlaceMode.Common : (PlaceMode)sf.obj;
        }
    }

    public string CurrentLayer
    {
        get { return layer; }
    }

    public string GetLayer()
    {
        return layer;
    }

    public void SetLayer(string layer)
    {
        this.layer = layer;
        GameEditor.Layer = layer;
    }

    /// <summary>
    /// 是否还能放置（单位有最大放置数量）
    /// </summary>
    public bool UnitDataCanPlace(UnitData ud)
    {
        int max = ud.GetMaxPlaceNumber();
        // A unit can be placed when count checking is off, when its maximum is negative (no
        // limit), or when fewer than the maximum are placed; for example, a maximum of 3 with 3
        // placed returns false.
        return !PlaceUnitManager.GetInstance().JudgePlaceUnitCount || max < 0 || PlaceUnitManager.GetPlaceUnitCount(ud) < max;
    }

    void Awake()
    {
        foreach (PlaceMode pm in System.Enum.GetValues(typeof(PlaceMode)))
        {
            // The Info attribute's Name is used as the label, or the enum name when no attribute
            // is found.
            InfoAttribute ia = Tool.GetInfoAttribute(typeof(PlaceMode), pm.ToString());
            placeModeSP.Add(ia != null ? ia.Name : pm.ToString(), pm);
        }
        placeObject.E_OnSelect += OnSelectPlaceObject;
    }

    void Start()
    {
        // The first mode, Common, is selected before the unit list is loaded.
        placeModeSP.Select(0);
        LoadUnitData();
    }

    void OnEnable()
    {
        EventManager.E_AddData += OnAddOrRemoveData;
        EventManager.E_RemoveData += OnAddOrRemoveData;
        EventManager.E_UpdateData += OnUpdateData;
        GameEditor.E_OnLoadGameEnd += LoadUnitData;
    }

    void OnDisable()
    {
        EventManager.E_AddData -= OnAddOrRemoveData;
        EventManager.E_RemoveData -= OnAddOrRemoveData;
        EventManager.E_UpdateData -= OnUpdateData;
        GameEditor.E_OnLoadGameEnd -= LoadUnitData;
    }

    void LoadUnitData()
    {
        // Clearing first means a reload never duplicates frames.
        placeObject.Clear();
        UnitData[] uds = GameData.GetInstance().uda.GetAllAvailableDataArray<UnitData>();
        for (int i = 0; i < uds.Length; i++)
        {
            // Hidden units are left out of the list.
            if (!uds[i].hide)
            {
                placeObject.Add(UI_PlaceUnitSelectFrame.Create(uds[i], placeObject.grid.transform));
            }
        }
        // The null frame is always added last, as the cancel choice.
        placeObject.Add(UI_PlaceUnitSelectFrame.Create(null, placeObject.grid.transform));
        placeObject.SelectToNull();
    }

    void OnAddOrRemoveData(object data)
    {
        if (data is UnitData)
        {
            LoadUnitData();
        }
    }

    void OnUpdateData(object data)
    {
        if (data is UnitData)
        {
            for (int i = 0; i < placeObject.List.Count; i++)
            {
                // Frames are matched by reference, so only frames built for that same UnitData
                // instance are refreshed.
                if (placeObject.List[i].obj == data)
                {
                    ((UI_PlaceUnitSelectFrame)placeObject.List[i]).Set((UnitData)data);
                }
            }
        }
    }

    void OnSelectPlaceObject(UI_SelectFrame sf)
    {
        if (E_OnSelectUnitData != null)
        {
            // A selected frame whose obj is not a UnitData, such as the cancel frame, also yields
            // null.
            E_OnSelectUnitData(sf == null ? null : sf.obj as UnitData);
        }
    }
}
