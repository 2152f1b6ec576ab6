/*
 * Turns mouse buttons on desktop and finger touches on Android and iOS into one list of TouchInfo
 * records, and raises start, move, drag and end events for them. Each frame Update picks
 * PhoneTouch or PCTouch. A record is created the first time an ID is seen, its screen and world
 * positions are refreshed every frame, and it is removed on release. Whether the touch began over
 * UI, and which 2D collider lay under it, are fixed when the record is created. Touches that began
 * over UI raise no events. All positions rely on Camera.main.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
/// <summary>
/// 触屏信息类
/// </summary>
[Serializable]
public class TouchInfo
{
    /// <summary>
    /// 触屏的ID
    /// </summary>
    public int touchID;
    /// <summary>
    /// 按屏幕坐标
    /// </summary>
    //1.刚按下的位置
    public Vector3 initTouchPos;
    /// <summary>
    /// 按屏幕坐标
    /// </summary>
    //1.当前帧的位置
    public Vector3 touchPos;
    /// <summary>
    /// 世界坐标
    /// </summary>
    //世界
    //1.刚按下的位置
    public Vector3 initWorldPos;
    /// <summary>
    /// 世界坐标
    /// </summary>
    //世界
    //1.当前帧的位置
    public Vector3 worldPos;
    public Vector3 WorldPos
    {
        get { return worldPos; }
    }
    /// <summary>
    /// Grid forms come from Tool.WorldPosToGridWorldPos and its _New variant, applied to the
    /// current world position.
    /// </summary>
    public Vector3 WorldPos_Grid
    {
        get { return Tool.WorldPosToGridWorldPos(WorldPos); }
    }
    public Vector3 WorldPos_Grid_New
    {
        get { return Tool.WorldPosToGridWorldPos_New(WorldPos); }
    }

    /// <summary>
    /// 是否按在UI上
    /// </summary>
    public bool TouchUI;

    //是否发送过TouchStart消息
    public bool isSendTouchStartEvent;

    //控制的对象（感应到的）
    public GameObject touchGameObject;

    /// <summary>
    /// Screen-space movement since the press; e.g. pressed at (100,50) and now at (130,40) gives
    /// (30,-10,0).
    /// </summary>
    public Vector3 OffsetPos
    {
        get { return touchPos - initTouchPos; }
    }
    /// <summary>
    /// 基于初始点击的世界坐标的偏移值
    /// </summary>
    public Vector3 OffsetWorldPos
    {
        get { return worldPos - initWorldPos; }
    }
    public Vector3 OffsetWorldPos_Grid
    {
        get { return Tool.WorldPosToGridWorldPos(OffsetWorldPos); }
    }
}
/// <summary>
/// MonoBehavioural的触屏类
/// </summary>
public class XTouch : MonoBehaviour
{
    /// <summary>
    /// Unlike XInput's instance, the created object is not kept across scene loads. The Unity null
    /// check in GetInstance recreates it once it has been destroyed.
    /// </summary>
    private static XTouch instance;

    /// <summary>
    /// Outside the editor and game scenes, this rises by 1 per left-button press and otherwise
    /// decays by the elapsed seconds. Reaching 50 shows an info box and resets it.
    /// </summary>
    private float clickTime;
    /// <summary>
    /// Text触屏信息的委托
    /// </summary>
    /// <param name="ti"></param>
    public delegate void D_Touch(TouchInfo ti);
    /// <summary>
    /// 触屏开始事件
    /// </summary>
    public static event D_Touch E_TouchStart;
    public static event D_Touch E_Touch;
    /// <summary>
    /// 触屏结束事件
    /// </summary>
    public static event D_Touch E_TouchEnd;
    /// <summary>
    /// 触屏拖拽事件
    /// </summary>
    public static event D_Touch E_Drag;

    /// <summary>
    /// 获取触点的数量
    /// </summary>
    /// <returns></returns>
    public static int GetTouchCount()
    {
        return GetInstance().touchInfoList.Count;
    }
    /// <summary>
    /// 获取触屏信息
    /// </summary>
    /// <returns></returns>
    public static TouchInfo GetTouchInfo_Index(int index)
    {
        // Out-of-range indices clamp to the nearest valid entry, e.g. index 5 with two touches
        // returns the second. With no touches the result is null.
        if (index < 0)
        {
            index = 0;
        }
        if (index >= GetTouchCount())
        {
            index = GetTouchCount() - 1;
            if (index < 0)
            {
                return null;
            }
        }
        return GetInstance().touchInfoList[index];
    }

    /// <summary>
    /// ID找触屏信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    TouchInfo GetTouchInfo(int id)
    {
        for (int i = 0; i < touchInfoList.Count; i++)
        {
            if (touchInfoList[i].touchID == id)
            {
                return touchInfoList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 增加触屏信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    TouchInfo AddTouchInfo(int id, Vector2 pos)
    {
        // The record is listed before any checks, so GetTouchInfo finds it from this frame on.
        TouchInfo ti = new TouchInfo();
        this.touchInfoList.Add(ti);
        ti.touchID = id;
        if (EventSystem.current)
        {
            // A selected object tagged CanTouch makes the touch count as not on UI. Otherwise
            // finger IDs (0 and up) use the per-pointer UI check, and negative mouse IDs use the
            // default pointer. Without an EventSystem, TouchUI stays false.
            if (EventSystem.current.currentSelectedGameObject && EventSystem.current.currentSelectedGameObject.CompareTag("CanTouch"))
            {
                ti.TouchUI = false;
            }
            else
            {
                if (ti.touchID >= 0)
                {
                    ti.TouchUI = EventSystem.current.IsPointerOverGameObject(ti.touchID);
                }
                else
                {
                    ti.TouchUI = EventSystem.current.IsPointerOverGameObject();
                }
            }

            // A position exactly on the right or top screen edge is also treated as UI.
            if (pos.x == Screen.width || pos.y == Screen.height)
            {
                ti.TouchUI = true;
            }

        }




        ti.initTouchPos = pos;
        ti.touchPos = pos;

        ti.initWorldPos = Camera.main.ScreenToWorldPoint(pos);
        ti.worldPos = Camera.main.ScreenToWorldPoint(pos);

        //控制的对象
        GameObject touchGameObj = null;
        Vector2 spos = Camera.main.ScreenToWorldPoint(ti.touchPos);
        // A zero-direction 2D raycast returns the collider at the point itself. Its object is kept
        // for drag events for the whole life of the record.
        RaycastHit2D hit = Physics2D.Raycast(spos, Vector2.zero);
        if (hit.collider)
        {
            touchGameObj = hit.collider.gameObject;
        }
        ti.touchGameObject = touchGameObj;
        return ti;
    }
    /// <summary>
    /// 删除触屏信息
    /// </summary>
    /// <param name="id"></param>
    void DeleteTouchInfo(int id)
    {
        // Only the first record with the ID is removed.
        for (int i = 0; i < touchInfoList.Count; i++)
        {
            if (touchInfoList[i].touchID == id)
            {
                touchInfoList[i] = null;
                touchInfoList.RemoveAt(i);
                return;
            }
        }
    }
    List<TouchInfo> touchInfoList = new List<TouchInfo>();

    public static XTouch GetInstance()
    {
        if (!instance)
        {
            instance = new GameObject("XTouch").AddComponent<XTouch>();
        }
        return instance;
    }

    void Update()
    {
        if (!Scene.IsEditorScene && !Scene.IsGameScene)
        {
            if (Input.GetMouseButtonDown(0))
            {
                clickTime += 1;
            }
            else if (clickTime > 0)
            {
                clickTime -= Time.deltaTime;
            }
            if (clickTime >= 50)
            {
                UI_InfoBox.Create("BelvanexGame", "Author:Belvanex\nQQ:000000000");
                clickTime = 0;
            }
        }
        // Android and iOS read Unity touches; every other platform uses the mouse.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PhoneTouch();
        }
        else
        {
            PCTouch();
        }
    }
    /// <summary>
    /// 上一帧的鼠标位置
    /// </summary>
    static Vector3 lastMousePosition;
    /// <summary>
    /// 电脑上的触屏事件
    /// </summary>
    void PCTouch()
    {

        for (int i = 0; i < 3; i++)
        {
            if (Input.GetMouseButtonDown(i) || Input.GetMouseButton(i) || Input.GetMouseButtonUp(i))
            {
                // Mouse buttons 0, 1 and 2 get IDs -1, -2 and -3, so they cannot collide with
                // finger IDs.
                int id = -(i + 1);//主要键盘使用的ID

                TouchInfo ti = GetTouchInfo(id);

                if (ti == null)
                {
                    ti = AddTouchInfo(id, Input.mousePosition);

                }
                ti.touchPos = Input.mousePosition;

                ti.worldPos = Camera.main.ScreenToWorldPoint(ti.touchPos);

                // A start is sent only for presses not over UI, and only when handlers exist;
                // isSendTouchStartEvent records that it was sent. On that press frame nothing else
                // happens for this button.
                if (Input.GetMouseButtonDown(i) && !ti.TouchUI)
                {

                    if (E_TouchStart != null)
                    {
                        ti.isSendTouchStartEvent = true;
                        E_TouchStart(ti);
                    }
                }
                else
                {
                    // A held button raises E_Touch every frame. E_Drag also needs a collider
                    // object and a mouse move since the last frame. continue skips the release
                    // check.
                    if (Input.GetMouseButton(i) && (!ti.TouchUI || ti.isSendTouchStartEvent))
                    {
                        if (E_Touch != null)
                        {
                            E_Touch(ti);
                        }
                        if (ti.touchGameObject && lastMousePosition != ti.touchPos)
                        {
                            if (E_Drag != null)
                            {
                                E_Drag(ti);
                            }
                        }
                        continue;
                    }
                    // On release, E_TouchEnd fires under the same UI rule and the record is
                    // dropped, so the next press makes a fresh one.
                    if (Input.GetMouseButtonUp(i))
                    {
                        if (!ti.TouchUI || ti.isSendTouchStartEvent)
                        {
                            if (E_TouchEnd != null)
                            {
                                E_TouchEnd(ti);
                            }
                        }
                        DeleteTouchInfo(id);
                    }
                }
            }

        }
        // This is stored once after all buttons are handled, so the drag test compares against the
        // previous frame's position.
        lastMousePosition = Input.mousePosition;
    }
    /// <summary>
    /// 手机上的触屏事件
    /// </summary>
    void PhoneTouch()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                TouchInfo ti = GetTouchInfo(t.fingerId);
                if (ti == null)
                {
                    ti = AddTouchInfo(t.fingerId, t.position);
                }
                ti.touchPos = t.position;
                ti.worldPos = Camera.main.ScreenToWorldPoint(ti.touchPos);

                // Began sends the start event as on PC. Ended and Canceled send the end event and
                // drop the record. Any other phase raises E_Touch, and also E_Drag whenever a
                // collider object exists, with no movement test.
                if (t.phase == TouchPhase.Began)
                {
                    if (E_TouchStart != null && ((!ti.TouchUI)))
                    {
                        ti.isSendTouchStartEvent = true;
                        E_TouchStart(ti);
                    }
                }
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    if (!ti.TouchUI || ti.isSendTouchStartEvent)
                    {
                        if (E_TouchEnd != null)
                        {
                            E_TouchEnd(ti);
                        }

                    }
                    DeleteTouchInfo(t.fingerId);
                }
                else
                {
                    if (!ti.TouchUI || ti.isSendTouchStartEvent)
                    {
                        if (E_Touch != null)
                        {
                            E_Touch(ti);
                        }
                        if (ti.touchGameObject)
                        {

                            if (E_Drag != null)
                            {
                                E_Drag(ti);

                            }

                        }

                    }

                }
            }

        }
    }
}
