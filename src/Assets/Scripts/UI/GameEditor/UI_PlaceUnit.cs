/*
 * Lets the editor pick an edit mode (place, edit or eraser) and shows and edits the size, position
 * and rotation of the selected place unit. The chosen mode is kept as the selected frame's text in
 * currentEditorType. The panel follows the placement panel's unit list, remembering the chosen
 * unit frame and raising click and selection events. Finished size and rotation edits become
 * E_SetPlaceUnitSizeEnd and E_SetPlaceUnitRotateEnd events for listeners.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 摆放单位面板：编辑方式（放置、编辑、橡皮擦），选中的单位类型框，以及选中的摆放单位的大小、位置、旋转
/// </summary>
public class UI_PlaceUnit : MonoBehaviour
{
    public const string PLACE = "放置";
    public const string EDIT = "编辑";
    public const string ERASER = "橡皮擦";

    public UI_SelectPanel editorTypeSP;
    public InputField sizeXIF;
    public InputField sizeYIF;
    public InputField rotateIF;
    public Text posText;

    /// <summary>
    /// Holds one of PLACE, EDIT or ERASER, taken from the text of the selected mode frame.
    /// </summary>
    public string currentEditorType = PLACE;
    public UI_PlaceUnitSelectFrame currentPlaceUnitSelectFrame;

    public delegate void D_OnPlaceUnitSelectFrame(UI_PlaceUnitSelectFrame pusf);
    /// <summary>
    /// 选择了单位类型框（或取消选择）
    /// </summary>
    public event D_OnPlaceUnitSelectFrame E_SelectPlaceUnitFrame;
    /// <summary>
    /// 点击了一个单位类型框
    /// </summary>
    public event D_OnPlaceUnitSelectFrame E_ClickPlaceUnitFrame;

    public delegate void D_OnSetSize(Vector2 size);
    public event D_OnSetSize E_SetPlaceUnitSizeEnd;
    public delegate void D_OnSetRotate(Vector3 rotate);
    public event D_OnSetRotate E_SetPlaceUnitRotateEnd;

    void Awake()
    {
        sizeXIF.onEndEdit.AddListener(OnSetSizeEnd);
        sizeYIF.onEndEdit.AddListener(OnSetSizeEnd);
        rotateIF.onEndEdit.AddListener(OnSetRotateEnd);
    }

    void Start()
    {
        editorTypeSP.Add(PLACE);
        editorTypeSP.Add(EDIT);
        editorTypeSP.Add(ERASER);
        editorTypeSP.E_OnSelect += OnSelectEditorType;
        // Selects PLACE, which matches the field's initial value.
        editorTypeSP.Select(0);
        // Subscribes to the placement panel's unit list, reached through UI_GameEditor.
        UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect += OnSelectPlaceUnitFrame;
    }

    void OnSelectEditorType(UI_SelectFrame sf)
    {
        if (sf != null)
        {
            // A deselection keeps the last mode.
            currentEditorType = sf.value;
        }
    }

    void OnSelectPlaceUnitFrame(UI_SelectFrame sf)
    {
        UI_PlaceUnitSelectFrame pusf = sf as UI_PlaceUnitSelectFrame;
        // The cancel frame, which has no UnitData, counts as no selection.
        if (pusf != null && pusf.ud == null)
        {
            pusf = null;
        }
        currentPlaceUnitSelectFrame = pusf;
        // The click event fires only for a real unit frame, while the selection event below fires
        // every time, with null for cancel or deselection.
        if (pusf != null && E_ClickPlaceUnitFrame != null)
        {
            E_ClickPlaceUnitFrame(pusf);
        }
        if (E_SelectPlaceUnitFrame != null)
        {
            E_SelectPlaceUnitFrame(pusf);
        }
    }

    public void SetPlaceUnitSize(PlaceUnit pu)
    {
        Vector2 size = pu.pud.GetWorldSize();
        sizeXIF.text = size.x.ToString();
        sizeYIF.text = size.y.ToString();
    }

    public void SetPlaceUnitPos(Vector3 pos)
    {
        // Shown as "x, y"; z is dropped.
        posText.text = pos.x + ", " + pos.y;
    }

    public void SetPlaceUnitRotate(Vector3 rotate)
    {
        rotateIF.text = rotate.z.ToString();
    }

    void OnSetSizeEnd(string str)
    {
        float x, y;
        // Finishing an edit in either size field sends both values, and nothing is sent unless
        // both parse.
        if (float.TryParse(sizeXIF.text, out x) && float.TryParse(sizeYIF.text, out y) && E_SetPlaceUnitSizeEnd != null)
        {
            E_SetPlaceUnitSizeEnd(new Vector2(x, y));
        }
    }

    void OnSetRotateEnd(string str)
    {
        float z;
        // Only the z angle can be edited; for example, entering 45 sends (0, 0, 45).
        if (float.TryParse(str, out z) && E_SetPlaceUnitRotateEnd != null)
        {
            E_SetPlaceUnitRotateEnd(new Vector3(0, 0, z));
        }
    }
}
