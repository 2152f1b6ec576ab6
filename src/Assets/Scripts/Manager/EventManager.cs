/*
 * Routes game events to trigger listeners and editor data events to editor views. Instance events
 * are raised from this component's own Update, FixedUpdate and game-start hook, so they only fire
 * while an enabled instance exists, which GetInstance creates on first use. Static editor events
 * are raised through static methods. The four data events can be muted as a group with
 * CloseDataEvent until OpenDataEvent is called. triggerUnit, integerA and varDataDic are static
 * and shared across all listeners.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 事件管理器：游戏中触发器使用的事件，以及编辑器中的数据事件
/// </summary>
public class EventManager : MonoBehaviour
{
    public delegate void D_Level(Level level);
    public delegate void D_Float(float value);
    public delegate void D_String(string value);
    public delegate void D_Object(object data);

    #region 游戏事件（每个场景一个实例）
    public event Data.D_Void E_OnGameStart;//游戏开始
    public event Data.D_Void E_OnUpdate;//每帧
    public event Data.D_Void E_OnFixedUpdate;//每个固定时间
    public event Data.D_Void E_OnUnitRevive;//任意单位重生
    public event Data.D_Void E_OnUnitDeath;//任意单位死亡
    public event Data.D_Void E_OnUnitCollisionEnter;//任意单位碰撞开始
    public event Data.D_Void E_OnUnitCollisionExit;//任意单位碰撞结束
    public event Data.D_Void E_OnUnitMoveEnd;//任意单位移动结束
    public event D_Float E_OnSetDepth_;//设置编辑深度

    /// <summary>
    /// 触发单位
    /// </summary>
    public static Unit triggerUnit;
    /// <summary>
    /// 循环整数A
    /// </summary>
    public static int integerA;
    /// <summary>
    /// 全局变量
    /// </summary>
    public static Dictionary<string, object> varDataDic = new Dictionary<string, object>();

    private static EventManager instance;

    public static EventManager GetInstance()
    {
        if (!instance)
        {
            // The object is not marked DontDestroyOnLoad, so it goes with the scene, and the next
            // call after a load creates a fresh instance.
            instance = new GameObject("EventManager").AddComponent<EventManager>();
        }
        return instance;
    }

    void OnEnable()
    {
        // Pairing the subscription with OnDisable keeps the static Game event from holding a
        // disabled or destroyed instance.
        Game.E_GameStart += OnGameStart;
    }

    void OnDisable()
    {
        Game.E_GameStart -= OnGameStart;
    }

    void OnGameStart()
    {
        if (E_OnGameStart != null)
        {
            E_OnGameStart();
        }
    }

    void Update()
    {
        if (E_OnUpdate != null)
        {
            E_OnUpdate();
        }
    }

    void FixedUpdate()
    {
        if (E_OnFixedUpdate != null)
        {
            E_OnFixedUpdate();
        }
    }

    /// <summary>
    /// 单位移动结束(XTween)
    /// </summary>
    public void OnUnitMoveEnd(XTween xt)
    {
        if (E_OnUnitMoveEnd != null)
        {
            // triggerUnit is set only for the duration of the call and is cleared afterwards. It
            // is not touched when no handler is subscribed.
            triggerUnit = xt.GetComponent<Unit>();
            E_OnUnitMoveEnd();
            triggerUnit = null;
        }
    }
    #endregion

    #region 编辑器事件
    public static event D_Level E_SelectLevel;//选择关卡
    public static event D_Float E_OnSetDepth;//设置深度
    public static event D_String E_OnSetLayer;//设置层
    public static event D_Object E_AddData;//添加数据
    public static event D_Object E_UpdateData;//更新数据
    public static event D_Object E_RemoveData;//删除数据
    public static event D_Object E_CloneData;//复制数据

    /// <summary>
    /// A single static flag with no count, so any OpenDataEvent call reopens all four data events
    /// at once.
    /// </summary>
    private static bool closeDataEvent = false;

    /// <summary>
    /// 关闭数据事件（批量创建数据时）
    /// </summary>
    public static void CloseDataEvent()
    {
        closeDataEvent = true;
    }

    /// <summary>
    /// 开启数据事件
    /// </summary>
    public static void OpenDataEvent()
    {
        closeDataEvent = false;
    }

    public static void OnSelectLevel(Level level)
    {
        if (E_SelectLevel != null)
        {
            E_SelectLevel(level);
        }
    }

    public static void SetDepth(float depth)
    {
        if (E_OnSetDepth != null)
        {
            E_OnSetDepth(depth);
        }
        // The per-scene event fires only if an instance already exists, and SetDepth never creates
        // one.
        if (instance && instance.E_OnSetDepth_ != null)
        {
            instance.E_OnSetDepth_(depth);
        }
    }

    public static void SetLayer(string layer)
    {
        if (E_OnSetLayer != null)
        {
            E_OnSetLayer(layer);
        }
    }

    public static void OnAddData(object data)
    {
        if (!closeDataEvent && E_AddData != null)
        {
            E_AddData(data);
        }
    }

    public static void OnUpdateData(object data)
    {
        if (!closeDataEvent && E_UpdateData != null)
        {
            E_UpdateData(data);
        }
    }

    public static void OnRemoveData(object data)
    {
        if (!closeDataEvent && E_RemoveData != null)
        {
            E_RemoveData(data);
        }
    }

    public static void OnCloneData(object data)
    {
        if (!closeDataEvent && E_CloneData != null)
        {
            E_CloneData(data);
        }
    }
    #endregion
}
