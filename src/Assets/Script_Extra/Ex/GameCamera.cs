/*
 * Controls the main camera by switching among three companion components: level lock, rect lock
 * and transform follow. Static functions marked with FunctionInfo route through the singleton to
 * these components. SetCameraMode stores the mode, and SetCameraMode_ runs two frames later to
 * enable the matching component; None draws nothing. Awake applies the starting None mode, and
 * Start_ switches to LockLevel one frame after Start if no mode was chosen. Update also handles
 * display-area objects: the last one added chooses between rect lock and following. When the last
 * one is removed while offline and a player is alive, follow mode returns 30 frames later. Tab
 * cycles the rect margin.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CameraLockTransform))]
[RequireComponent(typeof(CameraLockLevel))]
[RequireComponent(typeof(CameraLockRect))]
[FunctionClassInfo(Name = "摄像机")]
public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// World-unit margin CameraLockRect adds around a rect off PC. Tab cycles it through 1, 3 and
    /// 5.
    /// </summary>
    public static Vector2 extraRectSize = Vector2.one;

    public enum CameraMode
    {
        None,
        [Info(Name = "锁定关卡")]
        LockLevel,
        [Info(Name = "锁定区域")]
        LockRect,
        [Info(Name = "跟随单位")]
        LockTransform,
    }

    /// <summary>
    /// Starts as None.
    /// </summary>
    CameraMode cm;

    Camera camera;
    public CameraLockLevel cll;
    public CameraLockRect clr;
    public CameraLockTransform clt;

    static GameCamera instance;
    /// <summary>
    /// The lookup through Camera.main runs only while no instance is cached.
    /// </summary>
    public static GameCamera GetInstance()
    {
        if (!instance)
        {
            instance = Camera.main.GetComponent<GameCamera>();
        }

        return instance;
    }

    /// <summary>
    /// Read from Camera.main during Awake.
    /// </summary>
    static float initCameraSize;
    public static float InitCameraSize
    {
        get
        {
            return initCameraSize;
        }
    }
    public void Awake()
    {
        // RequireComponent normally adds these components. The fallbacks add any that are still
        // missing.
        cll = GetComponent<CameraLockLevel>();
        if (!cll)
        {
            cll = gameObject.AddComponent<CameraLockLevel>();
        }

        clr = GetComponent<CameraLockRect>();
        if (!clr)
        {
            clr = gameObject.AddComponent<CameraLockRect>();
        }

        clt = GetComponent<CameraLockTransform>();
        if (!clt)
        {
            clt = gameObject.AddComponent<CameraLockTransform>();
        }

        camera = GetComponent<Camera>();

        // Saved so SetCameraMode_ can restore them after the None mode blanks the camera.
        defCameraClearFlags = camera.clearFlags;
        defCameraCullingMask = camera.cullingMask;

        // cm is still None here, so the camera renders nothing until a real mode is applied.
        SetCameraMode_();

        initCameraSize = Camera.main.orthographicSize;
    }
    void Start()
    {
        // If nothing has chosen a mode one frame after Start, LockLevel is used.
        Timer.Create_DelayFrame(Start_, 1);
    }
    void Start_()
    {
        if (cm == CameraMode.None)
        {
            SetCameraMode(CameraMode.LockLevel);
        }
    }

    [FunctionInfo(Name = "设置摄像机显示范围", Text = "设置摄像机显示范围为·")]
    public static void SetCameraOrthographicSize(float size = 5)
    {
        // A size of 0 is ignored. Any other value is also stored as the follow component's initial
        // size, so following keeps it.
        if (size == 0)
        {
            return;
        }
        GetInstance().GetComponent<Camera>().orthographicSize = size;

        if (GetInstance().clt)
        {
            GetInstance().clt.SetInitCameraSize(size);
        }
    }
    [FunctionInfo(Name = "摄像机显示范围", Type = "R")]
    public static float GetCameraOrthographicSize()
    {
        return GetInstance().GetComponent<Camera>().orthographicSize;
    }

    [FunctionInfo(Name = "锁定X坐标", Text = "锁定摄像机的X坐标为·")]
    public static void SetLockX(bool be)
    {
        if (GetInstance().clt)
        {
            GetInstance().clt.lockX = be;
        }
    }
    [FunctionInfo(Name = "锁定X坐标", Type = "R")]
    public static bool GetLockX()
    {
        if (GetInstance().clt)
        {
            return GetInstance().clt.lockX;
        }
        return false;
    }
    [FunctionInfo(Name = "设置锁定X坐标", Text = "设置摄像机X坐标锁定为·")]
    public static void SetLockXPos(float x)
    {
        if (GetInstance().clt)
        {
            GetInstance().clt.lockXPos = x;
        }
    }
    [FunctionInfo(Name = "锁定X坐标", Type = "R")]
    public static float GetLockXPos()
    {
        if (GetInstance().clt)
        {
            return GetInstance().clt.lockXPos;
        }
        return 0;
    }
    [FunctionInfo(Name = "设置X坐标偏移", Text = "设置摄像机X坐标偏移为·")]
    public static void SetXPosOffset(float x)
    {
        if (GetInstance().clt)
        {
            // The offset adds to the current value rather than replacing it: two calls with 2 give
            // 4.
            GetInstance().clt.posOffset += new Vector3(x, 0, 0);
        }
    }
    [FunctionInfo(Name = "X坐标偏移", Type = "R")]
    public static float GetXPosOffset()
    {
        if (GetInstance().clt)
        {
            return GetInstance().clt.posOffset.x;
        }
        return 0;
    }

    [FunctionInfo(Name = "锁定Y坐标", Text = "锁定摄像机的Y坐标为·")]
    public static void SetLockY(bool be)
    {
        if (GetInstance().clt)
        {
            GetInstance().clt.lockY = be;
        }
    }
    [FunctionInfo(Name = "锁定Y坐标", Type = "R")]
    public static bool GetLockY()
    {
        if (GetInstance().clt)
        {
            return GetInstance().clt.lockY;
        }
        return false;
    }
    [FunctionInfo(Name = "设置锁定Y坐标", Text = "设置摄像机Y坐标锁定为·")]
    public static void SetLockYPos(float y)
    {
        if (GetInstance().clt)
        {
            GetInstance().clt.lockYPos = y;
        }
    }
    [FunctionInfo(Name = "锁定Y坐标", Type = "R")]
    public static float GetLockYPos()
    {
        if (GetInstance().clt)
        {
            return GetInstance().clt.lockYPos;
        }
        return 0;
    }
    [FunctionInfo(Name = "设置Y坐标偏移", Text = "设置摄像机Y坐标偏移为·")]
    public static void SetYPosOffset(float y)
    {
        if (GetInstance().clt)
        {
            GetInstance().clt.posOffset += new Vector3(0, y, 0);
        }
    }
    [FunctionInfo(Name = "Y坐标偏移", Type = "R")]
    public static float GetYPosOffset()
    {
        if (GetInstance().clt)
        {
            return GetInstance().clt.posOffset.y;
        }
        return 0;
    }

    [FunctionInfo(Name = "设置旋转角度", Text = "设置摄像机的旋转角度为·")]
    public static void SetRotate(float z)
    {
        // Replaces the whole rotation with a turn about z only.
        GetInstance().transform.eulerAngles = new Vector3(0, 0, z);
    }
    [FunctionInfo(Name = "旋转角度", Type = "R")]
    public static float GetRotate()
    {
        return GetInstance().transform.eulerAngles.z;
    }

    [FunctionInfo(Name = "设置摄像机模式", Text = "设置摄像机模式为·")]
    public static void TSetCameraMode(CameraMode cm)
    {
        GetInstance().SetCameraMode(cm);
    }
    [FunctionInfo(Name = "摄像机模式", Text = "摄像机模式")]
    public static CameraMode TGetCameraMode()
    {
        return GetInstance().cm;
    }
    public void SetCameraMode(CameraMode cm)
    {
        // Asking for the current mode does nothing.
        if (this.cm == cm)
        {
            return;
        }

        this.cm = cm;

        // A new timer is created only while setCameraModeTimer is null. The mode stored when
        // SetCameraMode_ runs is the one applied.
        if (setCameraModeTimer == null)
        {
            setCameraModeTimer = Timer.Create_DelayFrame(SetCameraMode_, 2);
        }
    }
    Timer setCameraModeTimer;
    CameraClearFlags defCameraClearFlags;
    int defCameraCullingMask;
    public void SetCameraMode_()
    {
        // Disabling all three first lets their OnDisable handlers run; CameraLockRect hides its
        // masks there. Enabling the follow component resets its zoom and snaps it.
        clt.enabled = false;
        cll.enabled = false;
        clr.enabled = false;

        camera.cullingMask = defCameraCullingMask;
        camera.clearFlags = defCameraClearFlags;

        if (this.cm == CameraMode.LockLevel)
        {
            cll.enabled = true;
        }
        else if (this.cm == CameraMode.LockRect)
        {
            clr.enabled = true;
        }
        else if (this.cm == CameraMode.LockTransform)
        {
            clt.enabled = true;
        }
        else if (this.cm == CameraMode.None)
        {
            // The None mode has an empty culling mask and does no clearing.
            camera.cullingMask = 0;
            camera.clearFlags = CameraClearFlags.Nothing;
        }
    }

    [FunctionInfo(Name = "设置锁定范围", Text = "设置锁定范围为·")]
    public static void SetLockRect_Unit(Unit unit)
    {
        if (unit == null)
        {
            return;
        }

        if (TGetCameraMode() != CameraMode.LockRect)
        {
            TSetCameraMode(CameraMode.LockRect);
        }

        // SetRect changes the camera at once, even before the delayed mode switch enables the rect
        // component.
        SetLockRect(unit.GetRect());
    }
    [FunctionInfo(Name = "设置锁定范围(指定中心点)", Text = "设置锁定范围为·,中心点为·")]
    public static void SetLockRect_UnitCenter(Unit unit, Vector2 center)
    {
        if (unit == null)
        {
            return;
        }

        // No mode check is needed here because SetCameraMode returns early when the mode is
        // unchanged.
        TSetCameraMode(CameraMode.LockRect);
        SetLockRect(unit.GetRect(), center);
    }
    public static void SetLockRect(Rect rect)
    {
        GetInstance().clr.SetRect(rect);
    }
    public static void SetLockRect(Rect rect, Vector2 center)
    {
        GetInstance().clr.SetRect(rect, center);
    }
    [FunctionInfo(Name = "设置锁定单位", Text = "设置锁定单位·", Explain = "只对[锁定单位]模式有效")]
    public static void SetLockUnit(Unit unit)
    {
        if (unit == null)
        {
            return;
        }
        // Replaces every followed target with this one unit.
        GetInstance().clt.ClearTarget();
        GetInstance().clt.AddTarget(unit.transform);
    }
    [FunctionInfo(Name = "添加锁定单位", Text = "添加锁定单位·", Explain = "只对[锁定单位]模式有效")]
    public static void AddLockUnit(Unit unit)
    {
        if (unit == null)
        {
            return;
        }

        GetInstance().clt.AddTarget(unit.transform);
    }
    [FunctionInfo(Name = "取消锁定单位", Text = "取消锁定·", Explain = "只对[锁定单位]模式有效")]
    public static void RemoveLockUnit(Unit unit)
    {
        if (unit == null)
        {
            return;
        }

        GetInstance().clt.RemoveTarget(unit.transform);
    }
    [FunctionInfo(Name = "清空锁定单位", Text = "清空锁定单位", Explain = "只对[锁定单位]模式有效")]
    public static void ClearLockUnit()
    {
        GetInstance().clt.ClearTarget();
    }

    [FunctionInfo(Name = "设置平滑过渡速度", Text = "设置平滑过渡速度为·", Explain = "只对[锁定单位]模式有效，速度越小摄像机跟随的越慢。若速度大于1则摄像机不再平滑移动")]
    public static void SetSmoothTransitionSpeed(float time = 0.1f)
    {
        // Used as the Lerp t per physics step in the follow component.
        GetInstance().clt.lerpSpeed = time;
    }
    [FunctionInfo(Name = "平滑过渡速度", Type = "R")]
    public static float GetSmoothTransitionSpeed()
    {
        return GetInstance().clt.lerpSpeed;
    }

    /// <summary>
    /// A stack of display areas; the most recently added one is in charge.
    /// </summary>
    List<SK_DisplayArea> displayAreaSKList = new List<SK_DisplayArea>();
    public void AddDisplayAreaSK(SK_DisplayArea da)
    {
        if (displayAreaSKList.Contains(da) == false)
        {
            displayAreaSKList.Add(da);


            if (TGetCameraMode() != CameraMode.LockRect)
            {
                // Outside rect mode, clearing the current area makes Update re-evaluate the top
                // entry next frame.
                currentDisplayAreaSK = null;
            }
        }
    }
    public void RemoveDisplayAreaSK(SK_DisplayArea da)
    {
        if (displayAreaSKList.Contains(da))
        {
            displayAreaSKList.Remove(da);

            // The last area removed while offline flags a return to following. While networked,
            // rect mode stays.
            if (displayAreaSKList.Count <= 0 && !NetManager.GetInstance().IsConnect())
            {
                quitLockRectMode = true;
                currentDisplayAreaSK = null;
            }
            else if (displayAreaSKList.Count > 0)
            {
                // A direct call re-evaluates the new top area without waiting a frame.
                Update();
            }
        }
    }

    SK_DisplayArea currentDisplayAreaSK;
    
    bool quitLockRectMode;
    bool quitLockRectModeRun;
    int quitLockRectModeRunDelayFrame;
    void Update()
    {
        // Any margin other than 1, 3 or 5 is left unchanged.
        if (XInput.IsPressKey(KeyCode.Tab, 0))
        {
            if (extraRectSize == new Vector2(1, 1))
            {
                extraRectSize = new Vector2(3, 3);
            }
            else if (extraRectSize == new Vector2(3, 3))
            {
                extraRectSize = new Vector2(5, 5);
            }
            else if (extraRectSize == new Vector2(5, 5))
            {
                extraRectSize = new Vector2(1, 1);
            }
        }

        if (displayAreaSKList.Count > 0)
        {
            if (currentDisplayAreaSK != displayAreaSKList[displayAreaSKList.Count - 1])
            {
                currentDisplayAreaSK = displayAreaSKList[displayAreaSKList.Count - 1];

                // A destroyed top entry is popped; the next entry is picked up on the following
                // frame.
                if (currentDisplayAreaSK == null)
                {
                    displayAreaSKList.RemoveAt(displayAreaSKList.Count - 1);
                }
            }

            if (currentDisplayAreaSK != null)
            {
                // If all players are inside the area, or a network game is running, the camera
                // locks to the area's rect every frame. Otherwise it follows, snapping once on the
                // switch.
                if (currentDisplayAreaSK.IsContainAllPlayer() || NetManager.GetInstance().IsConnect())
                {
                    if (TGetCameraMode() != CameraMode.LockRect)
                    {
                        TSetCameraMode(CameraMode.LockRect);
                    }

                    SetLockRect_Unit(currentDisplayAreaSK.unit);
                }
                else
                {
                    if (TGetCameraMode() != CameraMode.LockTransform)
                    {
                        TSetCameraMode(CameraMode.LockTransform);
                        GetInstance().clt.Set(false);
                    }
                }
            }
            // Any active area cancels a pending exit from rect mode.
            quitLockRectMode = false;
            quitLockRectModeRun = false;
        }
        else if (quitLockRectMode)
        {
            // While every player is dead, the exit stays pending.
            if (Game.isAllPlayerDeath == false)
            {
                quitLockRectMode = false;
                quitLockRectModeRun = true;
                // The exit then waits 30 frames.
                quitLockRectModeRunDelayFrame = 30;
            }
        }
        else if (quitLockRectModeRun)
        {
            if(quitLockRectModeRunDelayFrame > 0)
            {
                quitLockRectModeRunDelayFrame--;
            }
            else
            {
                if (TGetCameraMode() == CameraMode.LockRect)
                {
                    // The resolution from Data.GetResolutionData is applied again before switching
                    // back to following.
                    Data.ResolutionData res = Data.GetResolutionData();
                    Data.SetResolution(res);

                    if (TGetCameraMode() != CameraMode.LockTransform)
                    {
                        TSetCameraMode(CameraMode.LockTransform);
                        GetInstance().clt.Set(false);
                    }
                }

                quitLockRectModeRun = false;
            }
        }
    }


    public static float GetCameraOffsetDis()//获得摄像机和锁定目标之间的距离
    {
        // Returns 0 unless the camera is in follow mode.
        if (GetInstance().cm == CameraMode.LockTransform)
        {
            return GetInstance().clt.cameraOffsetDis;
        }

        return 0;
    }
}
