/*
 * A selectable frame for one unit type in the placement list, built from a prefab; a frame with no
 * UnitData acts as the cancel choice. Set keeps ud and obj equal, and the placement panels use obj
 * to match frames to unit data.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 放置面板中的单位类型框（单位为空时是“取消选择”框）
/// </summary>
public class UI_PlaceUnitSelectFrame : UI_SelectFrame
{
    public const string NONE = "取消选择";

    public Image icon;
    public UnitData ud;

    public static UI_PlaceUnitSelectFrame Create(UnitData ud, Transform parent)
    {
        UI_PlaceUnitSelectFrame pusf = OBJ.CreateUI("UI/GameEditor/UI_PlaceUnitSelectFrame", parent).GetComponent<UI_PlaceUnitSelectFrame>();
        pusf.Set(ud);
        return pusf;
    }

    public void Set(UnitData ud)
    {
        this.ud = ud;
        obj = ud;
        // The label is the unit's name, or NONE for the cancel frame.
        value = ud == null ? NONE : ud.name;
        text.text = value;
        icon.sprite = ud == null ? null : ud.GetSprite();
        // The cancel frame gets no sprite and a plain white tint.
        icon.color = ud == null ? Color.white : ud.colorData.ToColor();
    }
}
