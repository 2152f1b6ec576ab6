/*
 * Touch controls for the editor on non-PC platforms; on PC the object destroys itself in Awake.
 * Awake fills three select panels: camera modes (select, move, scale), virtual modifier keys and
 * virtual letter keys. While the component is enabled, those keys are registered with XInput. A
 * drag area pans the main camera by the pointer delta. The first touch's start, hold and end are
 * forwarded to EditorControl while move or scale mode is chosen, and a quick second tap returns to
 * select mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 手机触屏，虚拟按键
/// </summary>
public class UI_EditorControl_Phone : MonoBehaviour
{
    public EditorControl ec;
    public RectangularMarqueeTool rmt;
    public UI_SelectPanel cameraControlSP;
    public UI_SelectPanel keyControlSP;
    public UI_SelectPanel keyControlSP2;
    public PlaceUnitArray pua;
    public PlaceUnitControl puc;
    public PlaceUnitEditor pue;
    public UI_PlaceObjectPanel pop;
    public UI_AttributePanel ap;
    public UI_EventCallback moveEC;
    /// <summary>
    /// These strings are both button captions and identifiers: OnSelect and the touch handlers
    /// compare the selected value against them.
    /// </summary>
    public const string MOVE = "移动";
    public const string SELECT = "选择";
    public const string SCALE = "缩放";

    /// <summary>
    /// Modifier keys are captioned by what they do in the editor.
    /// </summary>
    public const string CTRL = "无视网格";
    public const string SHIFT = "橡皮擦";
    public const string ALT = "指向";
    public const string SPACE = "取消选择";
    public const string ESC = "菜单";

    public const string A = "A";
    public const string S = "S";
    public const string D = "D";
    public const string F = "F";
    public const string C = "C";
    public const string Q = "Q";
    public const string W = "W";
    public const string E = "E";
    public const string R = "R";
    public const string T = "T";

    /// <summary>
    /// Last pointer position, used to compute each drag step's delta.
    /// </summary>
    Vector3 currentMovePos;
    /// <summary>
    /// Set only by the camera panel's selection; until then touches are not forwarded.
    /// </summary>
    string currentControl;

    /// <summary>
    /// Countdown in seconds since the last first-finger touch began; a new touch while it is above
    /// zero counts as a double tap within 0.3 s.
    /// </summary>
    float doubleClickTime_;
    float doubleClickTime = 0.3f;
    public void Awake()
    {
        if (Data.GamePlatform == GPlatform.PC)
        {
            Destroy(gameObject);
            return;
        }

        cameraControlSP.Add(SELECT);
        cameraControlSP.Add(MOVE);
        cameraControlSP.Add(SCALE);
        cameraControlSP.E_OnSelect += OnSelect;

        // Each key gets its own VirtualKey, so vk is replaced before every Add.
        VirtualKey vk = new VirtualKey();

        vk.kc = KeyCode.LeftShift;
        keyControlSP.Add(SHIFT, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.LeftControl;
        keyControlSP.Add(CTRL, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.LeftAlt;
        keyControlSP.Add(ALT, vk);

        // SPACE has no VirtualKey, so it is never registered with XInput and only acts through
        // OnSelectKey.
        keyControlSP.Add(SPACE);

        vk = new VirtualKey();
        vk.kc = KeyCode.Escape;
        UI_SelectFrame escFrame;
        escFrame = keyControlSP.Add(ESC, vk);
        escFrame.SetUseClick(true);

        keyControlSP.E_OnSelect_C += OnSelectKey;


        vk = new VirtualKey();
        vk.kc = KeyCode.A;
        keyControlSP2.Add(A, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.S;
        keyControlSP2.Add(S, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.D;
        keyControlSP2.Add(D, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.F;
        keyControlSP2.Add(F, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.C;
        keyControlSP2.Add(C, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.Q;
        keyControlSP2.Add(Q, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.W;
        keyControlSP2.Add(W, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.E;
        keyControlSP2.Add(E, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.R;
        keyControlSP2.Add(R, vk);

        vk = new VirtualKey();
        vk.kc = KeyCode.T;
        keyControlSP2.Add(T, vk);

        keyControlSP2.E_OnSelect_C += OnSelectKey2;
        // Shrinks and moves the attribute panel to fit the phone layout.
        ap.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        ap.GetComponent<RectTransform>().anchoredPosition = new Vector2(35, 135);
        moveEC.E_OnPointerDown += OnPointerDown;
        // Pointer up goes to the same handler, so a later drag starts from a fresh position.
        moveEC.E_OnPointerUp += OnPointerDown;
        moveEC.E_OnDrag += OnDrag;
        // Replaces the inspector value with the editor's instance before subscribing.
        pop = UI_GameEditor.GetInstance().pop;
        pop.E_OnSelectUnitData += OnSelectUnitData;
    }

    private void OnSelectUnitData(UnitData ud)
    {
        // Choosing unit data re-clicks whichever key frame is currently selected, if any.
        if (keyControlSP.GetCurrentSelectFrame() != null)
        {
            keyControlSP.GetCurrentSelectFrame().OnClick();
        }
    }

    private void OnDrag(PointerEventData eventData)
    {
        // Pan speed grows with zoom and is capped: an orthographic size of 5 gives 1.0, while 10
        // would give 2.0 and is cut to 1.5.
        float scrollSpeed = Camera.main.orthographicSize * 0.2f;
        if (scrollSpeed > 1.5f)
            scrollSpeed = 1.5f;
        // Previous minus current position, so the camera moves against the finger and the scene
        // appears to follow it.
        Vector3 move = (currentMovePos - (Vector3)eventData.position) * scrollSpeed * Time.deltaTime;
        Camera.main.transform.position += move;
        currentMovePos = eventData.position;
    }

    private void OnPointerDown(PointerEventData eventData)
    {
        currentMovePos = eventData.position;
    }

    private void OnPointerExit(PointerEventData eventData)
    {
        currentMovePos = new Vector3();
    }

    void OnSelect(UI_SelectFrame sf)
    {
        currentControl = sf.value;
        // Every mode disables the marquee and placement tools first; only SELECT turns them back
        // on.
        rmt.closeControl = true;
        puc.closeControl = true;
        pue.closeControl = true;
        if (sf.value == SELECT)
        {
            rmt.closeControl = false;
            puc.closeControl = false;
            pue.closeControl = false;
        }
    }

    void OnSelectKey(UI_SelectFrame sf, bool isCancel)
    {
        for (int i = 0; i < keyControlSP.List.Count; i++)
        {
            if (keyControlSP.List[i].obj is VirtualKey)
            {
                VirtualKey vk = (VirtualKey)keyControlSP.List[i].obj;
                // The chosen key gets state 0, and every other key not at -1 gets 2. On a cancel
                // no key gets 0.
                if (!isCancel && keyControlSP.List[i] == sf)
                {
                    vk.state = 0;
                }
                else
                {
                    if (vk.state != -1)
                    {
                        vk.state = 2;
                    }

                }
            }
        }

        // SPACE re-selects itself in the panel, calls SelectToTail on the place-object list and
        // clears the placed units. It then sets every key not at -1 to state 2 again, including
        // any the loop above had set to 0.
        if (sf.value == SPACE && !isCancel)
        {
            //防止列表重复选中
            keyControlSP.Select(sf);
            UI_GameEditor.GetInstance().pop.placeObject.SelectToTail();
            pua.ClearPlaceUnit();
            for (int i = 0; i < keyControlSP.List.Count; i++)
            {
                if (keyControlSP.List[i].obj is VirtualKey)
                {
                    VirtualKey vk = (VirtualKey)keyControlSP.List[i].obj;
                    if (vk.state != -1)
                        { vk.state = 2; }
                }
            }
        }
    }

    void OnSelectKey2(UI_SelectFrame sf, bool isCancel)
    {
        for (int i = 0; i < keyControlSP2.List.Count; i++)
        {
            if (keyControlSP2.List[i].obj is VirtualKey)
            {
                VirtualKey vk = (VirtualKey)keyControlSP2.List[i].obj;
                // Same state rule as OnSelectKey, applied to the letter keys.
                if (!isCancel && keyControlSP2.List[i] == sf)
                {

                    vk.state = 0;
                }
                else
                {
                    if (vk.state != -1)
                        vk.state = 2;
                }
            }
        }
    }

    void OnEnable()
    {
        XTouch.E_TouchStart += TouchStart;
        XTouch.E_Touch += TouchStay;
        XTouch.E_TouchEnd += TouchEnd;
        // Awake also subscribed OnSelectUnitData to this event; only this handler is added here
        // and removed in OnDisable.
        UI_GameEditor.GetInstance().pop.E_OnSelectUnitData += OnSetUnitData;
        // Every VirtualKey in both panels is registered with XInput while the component is
        // enabled, and OnDisable removes the same keys.
        for (int i = 0; i < keyControlSP.List.Count; i++)
        {
            if (keyControlSP.List[i].obj is VirtualKey)
            {
                XInput.AddVirtualKey((VirtualKey)keyControlSP.List[i].obj);
            }
        }

        for (int i = 0; i < keyControlSP2.List.Count; i++)
        {
            if (keyControlSP2.List[i].obj is VirtualKey)
            {
                XInput.AddVirtualKey((VirtualKey)keyControlSP2.List[i].obj);
            }
        }
    }

    void OnDisable()
    {
        XTouch.E_TouchStart -= TouchStart;
        XTouch.E_Touch -= TouchStay;
        XTouch.E_TouchEnd -= TouchEnd;
        UI_GameEditor.GetInstance().pop.E_OnSelectUnitData -= OnSetUnitData;

        for (int i = 0; i < keyControlSP.List.Count; i++)
        {
            if (keyControlSP.List[i].obj is VirtualKey)
            {
                XInput.RemoveVirtualKey((VirtualKey)keyControlSP.List[i].obj);
            }
        }

        for (int i = 0; i < keyControlSP2.List.Count; i++)
        {
            if (keyControlSP2.List[i].obj is VirtualKey)
            {
                XInput.RemoveVirtualKey((VirtualKey)keyControlSP2.List[i].obj);
            }
        }
    }

    void OnSetUnitData(UnitData ud)
    {
        if (ud != null)
        {
            // Non-null unit data switches the camera panel back to select mode.
            cameraControlSP.Select(SELECT);
        }
    }

    void Update()
    {
        if (doubleClickTime_ > 0)
            doubleClickTime_ -= Time.deltaTime;
    }

    void TouchStart(TouchInfo ti)
    {
        // Only the touch with ID 0 drives the controls; other fingers are ignored.
        if (ti.touchID != 0) return;

        // A touch that starts within 0.3 s of the previous one selects SELECT; every touch
        // restarts the timer.
        if (doubleClickTime_ > 0)
        {
            cameraControlSP.Select(SELECT);
        }
        doubleClickTime_ = doubleClickTime;
        if (currentControl == MOVE)
        {
            // The int arguments carry the touch phase and the camera action.
            ec.Touch_Phone(ti, (int)MarqueeTool.MarqueeState.Begin, (int)EditorControl.CameraState.Move);
        }
        else if (currentControl == SCALE)
        {
            ec.Touch_Phone(ti, (int)MarqueeTool.MarqueeState.Begin, (int)EditorControl.CameraState.Scale);
        }
    }
    void TouchStay(TouchInfo ti)
    {
        if (ti.touchID != 0) return;

        if (currentControl == MOVE)
        {
            ec.Touch_Phone(ti, (int)MarqueeTool.MarqueeState.Drag, (int)EditorControl.CameraState.Move);
        }
        else if (currentControl == SCALE)
        {
            ec.Touch_Phone(ti, (int)MarqueeTool.MarqueeState.Drag, (int)EditorControl.CameraState.Scale);
        }
    }
    void TouchEnd(TouchInfo ti)
    {
        if (ti.touchID != 0) return;

        if (currentControl == MOVE)
        {
            ec.Touch_Phone(ti, (int)MarqueeTool.MarqueeState.End, (int)EditorControl.CameraState.Move);
        }
        else if (currentControl == SCALE)
        {
            ec.Touch_Phone(ti, (int)MarqueeTool.MarqueeState.End, (int)EditorControl.CameraState.Scale);
        }
    }
}
