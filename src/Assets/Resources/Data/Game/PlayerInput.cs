/// <summary>
/// 按键类
/// </summary>
using System;
using UnityEngine;
using static Data;
using System.Collections.Generic;

/// <summary>
/// Polls one key set (and optionally a gamepad set) on every Update. It builds two parallel
/// direction vectors, one from InputState and one from InputState_IC, and raises key and axis
/// events for each channel. It also records what fired in an InputInfo that can be replayed later
/// through SetInput.
/// </summary>
public class PlayerInput
{
    /// <summary>
    /// When true, Update returns at once. Axes keep their last values, no events fire and key
    /// listeners are not checked.
    /// </summary>
    public bool isClose;

    /// <summary>
    /// Used only by OnRead to compare the incoming InputInfo index with this player's ID.
    /// </summary>
    Player player;
    /// <summary>
    /// Key set taken from KeyManager's list in Create; it is always polled, after the gamepad set.
    /// </summary>
    Key k;
    Key handleK;

    /// <summary>
    /// When true, Update first polls the analog axes and the gamepad mapping handleK, then the
    /// normal key set.
    /// </summary>
    public bool useHandleK;

    /// <summary>
    /// Entry 0 reads the two named Unity input axes unless axis_ES is non-zero; entry 1 always
    /// copies axis_ES. A later active entry overwrites the axis set by an earlier one.
    /// </summary>
    public HandleControl[] hcs = new HandleControl[]
    {
        new HandleControl("Horizontal_J", "Vertical_J"),
        new HandleControl("Xbox +X", "Xbox +Y")
    };

    /// <summary>
    /// type is the non-negative state reported by the key array; for direction entries, state 0
    /// adds a unit step and state 2 takes it back.
    /// </summary>
    public delegate void D_Input(ControlKey ck, int type);

    public event D_Input E_Input;

    public event D_Input E_Input_IC;

    public delegate void D_InputAxis(Vector2 axis);

    public event D_InputAxis E_InputAxis;

    public event D_InputAxis E_InputAxis_IC;

    /// <summary>
    /// Externally supplied axis; when non-zero it replaces the analog read of the first gamepad
    /// entry.
    /// </summary>
    public Vector2 axis_ES;
    /// <summary>
    /// Accumulated from unit steps of direction keys or copied from analog input; not clamped here.
    /// </summary>
    Vector2 axis;
    Vector2 axis_IC;
    /// <summary>
    /// Previous values, so axis events fire only when the vector changes.
    /// </summary>
    Vector2 lastAxis;
    Vector2 lastAxis_IC;

    /// <summary>
    /// All three are reset at the start of each Update; analog input sets all of them and blocks
    /// key-based direction steps for that frame.
    /// </summary>
    bool isHandleAxisInput;
    bool isAxisInput;
    bool isAxisInput_IC;

    public List<KeyListeners> keyListenersList = new List<KeyListeners>();

    public void SetPlayer(Player player)
    {
        this.player = player;
    }

    /// <summary>
    /// A negative index is treated as 0, and null is returned when KeyManager has no key at that
    /// index. The gamepad mapping has nine entries: the first four are KeyCode.None, so directions
    /// come only from analog axes, and the rest map joystick buttons 0, 2, 1, 3 and 5.
    /// </summary>
    public static PlayerInput Create(int index)
    {
        if (index < 0)
        {
            index = 0;
        }
        if (!KeyManager.keyExist(index))
        {
            return null;
        }
        return new PlayerInput()
        {
            k = KeyManager.GetInstance().list[index],
            handleK = KeyManager.CreateKey("手柄", new KeyCodeArray[]
            {
                new KeyCodeArray(new KeyCode[] { KeyCode.None, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.None, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.None, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.None, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button0, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button2, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button1, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button3, }),
                new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button5, })
            }, false)
        };
    }

    /// <summary>
    /// Clamps the index into range, so with 3 listeners index 7 gives the last one and -2 gives the
    /// first; an empty list gives null.
    /// </summary>
    public KeyListeners GetKeyListeners(int index)
    {
        if (keyListenersList.Count <= 0)
        {
            return null;
        }
        if (index < 0)
        {
            index = 0;
        }
        if (index >= keyListenersList.Count)
        {
            index = keyListenersList.Count - 1;
        }
        return keyListenersList[index];
    }

    public Key K
    {
        get
        {
            return k;
        }
    }

    /// <summary>
    /// Returns the first KeyCode of the entry, or KeyCode.None when the key set, the entry or its
    /// codes are missing or the index is past the end.
    /// </summary>
    public KeyCode GetKeyCode(int index)
    {
        if (k == null)
        {
            return KeyCode.None;
        }
        if (k.kcaArray == null || k.kcaArray.Length <= index)
        {
            return KeyCode.None;
        }
        if (k.kcaArray[index].keyCode == null || k.kcaArray[index].keyCode.Length <= 0)
        {
            return KeyCode.None;
        }
        return k.kcaArray[index].keyCode[0];
    }

    /// <summary>
    /// With the mapping from Create, indices 0 to 3 always give KeyCode.None.
    /// </summary>
    public KeyCode GetKeyCode_Handle(int index)
    {
        if (handleK == null)
        {
            return KeyCode.None;
        }
        if (handleK.kcaArray == null || handleK.kcaArray.Length <= index)
        {
            return KeyCode.None;
        }
        if (handleK.kcaArray[index].keyCode == null || handleK.kcaArray[index].keyCode.Length <= 0)
        {
            return KeyCode.None;
        }
        return handleK.kcaArray[index].keyCode[0];
    }

    /// <summary>
    /// 获取Input方向
    /// </summary>
    public Vector2 GetAxis()
    {
        // Returns the stored accumulated value without clamping.
        return axis;
    }
    /// <summary>
    /// 添加输入按键监听
    /// </summary>
    public void AddKeyListeners(int state, string key, D_Void callback)
    {
        // The Key setter turns the string into a KeyCode by enum name; a name that matches nothing
        // leaves keyCode at KeyCode.None.
        KeyListeners keyListeners = new KeyListeners();
        keyListeners.state = state;
        keyListeners.Key = key;
        keyListeners.callback = callback;
        keyListenersList.Add(keyListeners);
    }

    /// <summary>
    /// Per-frame record of what fired. Update clears its flags first, and GetInputInfo hands out
    /// this same instance, or null when nothing fired.
    /// </summary>
    InputInfo ii = new InputInfo();

    public InputInfo GetInputInfo()
    {
        if (ii.IsInit())
        {
            return null;
        }
        return ii;
    }

    /// <summary>
    /// 按键检测
    /// </summary>
    private void KeystrokeDetection(Key k)
    {
        if (useHandleK)
        {
            for (int i = 0; i < hcs.Length; i++)
            {
                if (i == 0)
                {
                    // Analog sticks are read only while no external axis is set.
                    if(axis_ES == Vector2.zero){
                        hcs[i].handleAxis = new Vector2(
                        Input.GetAxis(hcs[i].xName),
                        Input.GetAxis(hcs[i].yName)
                        );
                    }else{
                        hcs[i].handleAxis = axis_ES;
                    }
                }
                else
                {
                    hcs[i].handleAxis = axis_ES;
                }
                // Also runs when the current value is zero but the last was not, so a stick
                // returning to rest writes zero once. For example, last (1,0) and now (0,0) sets
                // axis to zero, and the next idle frame is skipped.
                if (hcs[i].handleAxis != Vector2.zero || hcs[i].lastHandleAxis != Vector2.zero)
                {
                    axis = hcs[i].handleAxis;
                    axis_IC = hcs[i].handleAxis;
                    hcs[i].lastHandleAxis = hcs[i].handleAxis;
                    isHandleAxisInput = true;
                    isAxisInput = true;
                    isAxisInput_IC = true;
                }
            }
        }
        // Each entry is read twice, once per channel, and each channel fires its own event and
        // moves its own vector; a negative state means the entry reported nothing.
        for (int i = 0; i < k.kcaArray.Length; i++)
        {
            int state = k.kcaArray[i].InputState_IC();

            if (state >= 0)
            {
                // Entries 0 to 3 are up, down, left and right. Holding up and right with state 0
                // on both gives (1,1), and a later state 2 on up brings y back to 0.
                if (i <= 3 && !isHandleAxisInput)
                {
                    isAxisInput_IC = true;
                    if (state == 0)
                    {
                        switch (i)
                        {
                            case 0:
                                axis_IC.y++;
                                break;
                            case 1:
                                axis_IC.y += -1;
                                break;
                            case 2:
                                axis_IC.x += -1;
                                break;
                            case 3:
                                axis_IC.x++;
                                break;
                        }
                    }
                    else if (state == 2)
                    {
                        switch (i)
                        {
                            case 0:
                                axis_IC.y--;
                                break;
                            case 1:
                                axis_IC.y -= -1;
                                break;
                            case 2:
                                axis_IC.x -= -1;
                                break;
                            case 3:
                                axis_IC.x--;
                                break;
                        }
                    }
                }
                // ii is overwritten by every reporting entry, so it keeps only the last entry of
                // the frame, with the normal channel written after the IC one.
                ControlKey ck = k.GetControlKey(i);
                if (E_Input_IC != null)
                {
                    E_Input_IC(ck, state);
                }
                ii.ck = ck;
                ii.state = state;
                ii.isInputIC = true;
            }
            state = k.kcaArray[i].InputState();
            if (state >= 0)
            {
                if (i <= 3 && !isHandleAxisInput)
                {
                    isAxisInput = true;
                    if (state == 0)
                    {
                        switch (i)
                        {
                            case 0:
                                axis.y++;
                                break;
                            case 1:
                                axis.y += -1;
                                break;
                            case 2:
                                axis.x += -1;
                                break;
                            case 3:
                                axis.x++;
                                break;
                        }
                    }
                    else if (state == 2)
                    {
                        switch (i)
                        {
                            case 0:
                                axis.y--;
                                break;
                            case 1:
                                axis.y -= -1;
                                break;
                            case 2:
                                axis.x -= -1;
                                break;
                            case 3:
                                axis.x--;
                                break;
                        }
                    }
                }
                ControlKey ck = k.GetControlKey(i);
                if (E_Input != null)
                {
                    E_Input(ck, state);
                }
                ii.ck = ck;
                ii.state = state;
                ii.isInput = true;
            }
        }
        // The event gets a copy clamped to -1..1. The last value is updated even with no
        // subscriber, so a change seen without listeners is not announced later.
        if (lastAxis_IC != axis_IC)
        {
            if (E_InputAxis_IC != null)
            {
                Vector2 axis = axis_IC;
                axis.x = Mathf.Clamp(axis.x, -1, 1);
                axis.y = Mathf.Clamp(axis.y, -1, 1);
                E_InputAxis_IC(axis);
                ii.axis = axis;
                ii.isInputAxisIC = true;
            }
            lastAxis_IC = axis_IC;
        }
        if (lastAxis != axis)
        {
            if (E_InputAxis != null)
            {
                Vector2 axis = this.axis;
                axis.x = Mathf.Clamp(axis.x, -1, 1);
                axis.y = Mathf.Clamp(axis.y, -1, 1);
                // The unclamped field is passed to the event here, while the clamped copy goes
                // into ii.
                E_InputAxis(this.axis);
                ii.axis = axis;
                ii.isInputAxis = true;
            }
            lastAxis = axis;
        }
    }

    /// <summary>
    /// Order matters: flags and ii are reset, the gamepad is polled before the keys, then axes with
    /// no input this frame are zeroed, and listeners are checked last. Because the zeroing happens
    /// after the change check, the drop to zero is announced on the next Update.
    /// </summary>
    public void Update()
    {
        if (isClose)
        {
            return;
        }

        isHandleAxisInput = false;
        isAxisInput = false;
        isAxisInput_IC = false;
        ii.Init();
        if (useHandleK)
        {
            KeystrokeDetection(handleK);
        }
        KeystrokeDetection(k);
        if (!isAxisInput)
        {
            axis = Vector2.zero;
        }
        if (!isAxisInput_IC)
        {
            axis_IC = Vector2.zero;
        }
        for (int i = 0; i < keyListenersList.Count; i++)
        {
            keyListenersList[i].Check();
        }
    }

    /// <summary>
    /// Replays a recorded frame by raising the matching events; the same ii.axis goes to both axis
    /// events, and the local axis fields are not changed.
    /// </summary>
    public void SetInput(InputInfo ii)
    {
        if (ii.isInputAxis)
        {
            if (E_InputAxis != null)
            {
                E_InputAxis(ii.axis);
            }
        }
        if (ii.isInputAxisIC)
        {
            if (E_InputAxis_IC != null)
            {
                E_InputAxis_IC(ii.axis);
            }
        }
        if (ii.isInput)
        {
            if (E_Input != null)
            {
                E_Input(ii.ck, ii.state);
            }
        }
        if (ii.isInputIC)
        {
            if (E_Input_IC != null)
            {
                E_Input_IC(ii.ck, ii.state);
            }
        }
    }

    /// <summary>
    /// Message type that OnRead accepts for remote input.
    /// </summary>
    public const string SETINPUT = "[SetInput]";

    /// <summary>
    /// Applies the InputInfo only when its index equals this player's ID, dispatching through the
    /// player's own PlayerInput.
    /// </summary>
    private void OnRead(NetCallbackInfo nci)
    {
        if(nci.type == SETINPUT){
            InputInfo ii = nci.GetData<InputInfo>();
            if (ii != null && player != null && ii.index == player.GetPlayerInfo().playerID)
            {
                player.GetPlayerInput().SetInput(ii);
            }
        }
    }
    /// <summary>
    /// 代表一个按键的监听
    /// </summary>
    public class KeyListeners
    {
        public int state;
        public KeyCode keyCode;
        public D_Void callback;

        /// <summary>
        /// Linear scan over all KeyCode values; the first name match wins, and no match leaves
        /// keyCode unchanged.
        /// </summary>
        public string Key
        {
            set
            {
                foreach (KeyCode i in Enum.GetValues(typeof(KeyCode)))
                {
                    if (value == i.ToString())
                    {
                        keyCode = i;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// FunctionVar.lastKey is set before the callback runs, even when no callback is attached.
        /// </summary>
        public void Check()
        {
            if (XInput.IsPressKey(keyCode, state))
            {
                FunctionVar.lastKey = keyCode;
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
    /// <summary>
    /// 手柄操作控制
    /// </summary>
    public class HandleControl
    {
        public string xName;
        public string yName;
        /// <summary>
        /// lastHandleAxis lets one zero reading through after movement, so the axis returns to
        /// rest.
        /// </summary>
        public Vector2 handleAxis;
        public Vector2 lastHandleAxis;

        public HandleControl(string x, string y)
        {
            xName = x;
            yName = y;
        }
    }
    /// <summary>
    /// 按键信息
    /// </summary>
    public class InputInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int index;
        /// <summary>
        /// 是触发axis
        /// </summary>
        public bool isInputAxis;
        /// <summary>
        /// 是触发axis_IC
        /// </summary>
        public bool isInputAxisIC;
        /// <summary>
        /// 是触发按键
        /// </summary>
        public bool isInput;
        /// <summary>
        /// 是触发按键_IC
        /// </summary>
        public bool isInputIC;
        /// <summary>
        /// xy轴
        /// </summary>
        public VectorData vd;
        /// <summary>
        /// Stored as VectorData in vd for serialization; a missing vd reads as zero.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Vector2 axis{
            get
            {
                if (vd != null)
                {
                    return vd.ToVector2();
                }
                return Vector2.zero;
            }
            set
            {
                vd = VectorData.Create(value);
            }
        }
        /// <summary>
        /// 按键信息
        /// </summary>
        public ControlKey ck;
        /// <summary>
        /// 状态
        /// </summary>
        public int state;

        /// <summary>
        /// Clears only the flags; axis, ck and state keep the previous frame's values.
        /// </summary>
        public void Init(){
            isInput = false;
            isInputIC = false;
            isInputAxis = false;
            isInputAxisIC = false;
        }

        /// <summary>
        /// True when no flag is set, meaning nothing fired since the last Init.
        /// </summary>
        public bool IsInit()
        {
            if(isInput || isInputIC || isInputAxis || isInputAxisIC){
                return false;
            }
            return true;
        }
    }
}
