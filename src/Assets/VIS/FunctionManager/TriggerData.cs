/*
 * Binds a trigger to static events so that each firing runs it. RegisterEvent passes the trigger
 * to its event data, and AddEventHandler attaches a handler that calls Run. Run checks the
 * conditions and then runs the actions, and Close detaches every handler that was recorded.
 * isRegister gates both registration and running, so a closed trigger ignores late Run calls until
 * it is registered again.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

/// <summary>
/// 触发器数据：事件发生时，如果条件成立则运行动作
/// </summary>
public class TriggerData : ObjectData
{
    /// <summary>
    /// 是否关闭（关闭的触发器不注册事件）
    /// </summary>
    public bool isClose;

    public EventDataArray eventData = new EventDataArray();//事件
    public ConditionDataArray conditionData = new ConditionDataArray();//条件
    public ActionDataArray actionData = new ActionDataArray();//动作

    /// <summary>
    /// 开始运行时的回调（在条件判断之前）
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public Data.D_Void De_OnRunStart;

    private bool isRegister;//已注册事件
    /// <summary>
    /// Each bound event is stored with its exact delegate instance, which Close needs in order to
    /// remove it.
    /// </summary>
    private List<KeyValuePair<EventInfo, Delegate>> eventHandlerList = new List<KeyValuePair<EventInfo, Delegate>>();

    public TriggerData()
    {
        name = "新触发器";
    }

    /// <summary>
    /// 用事件、条件、动作创建并注册一个触发器
    /// </summary>
    public static TriggerData RegisterTrigger(EventDataArray eda, ConditionDataArray cda, ActionDataArray ada)
    {
        TriggerData td = new TriggerData();
        td.eventData = eda;
        td.conditionData = cda;
        td.actionData = ada;
        // Registered at once, whatever isClose says.
        td.RegisterEvent();
        return td;
    }

    /// <summary>
    /// 注册事件：运行事件函数，把触发器绑定到对应的事件上
    /// </summary>
    public void RegisterEvent()
    {
        if (isRegister)
        {
            return;
        }
        // Set before the event data runs, so a nested or repeated call cannot bind twice.
        isRegister = true;
        if (eventData != null)
        {
            eventData.Run(this);
        }
    }

    /// <summary>
    /// 把触发器绑定到一个静态事件上
    /// </summary>
    public void AddEventHandler(EventInfo ei)
    {
        if (ei == null)
        {
            return;
        }
        //生成一个忽略参数、调用Run的委托
        ParameterInfo[] pis = ei.EventHandlerType.GetMethod("Invoke").GetParameters();
        // For an event of type Action<int>, this builds (int p) => this.Run(), so the
        // parameterless Run can serve any event signature with a void result.
        ParameterExpression[] pes = new ParameterExpression[pis.Length];
        for (int i = 0; i < pis.Length; i++)
        {
            pes[i] = Expression.Parameter(pis[i].ParameterType);
        }
        Delegate handler = Expression.Lambda(ei.EventHandlerType, Expression.Call(Expression.Constant(this), typeof(TriggerData).GetMethod("Run", Type.EmptyTypes)), pes).Compile();
        // The target is null, so only static events can be bound.
        ei.AddEventHandler(null, handler);
        eventHandlerList.Add(new KeyValuePair<EventInfo, Delegate>(ei, handler));
    }

    /// <summary>
    /// 运行触发器：条件成立则运行动作
    /// </summary>
    public void Run()
    {
        if (!isRegister)
        {
            return;
        }
        if (De_OnRunStart != null)
        {
            // Runs before the condition check, so it fires even when the conditions fail.
            De_OnRunStart();
        }
        if (conditionData != null && !conditionData.CheckingCondition())
        {
            return;
        }
        if (actionData != null)
        {
            actionData.Run(null);
        }
    }

    /// <summary>
    /// 关闭触发器：注销事件，停止正在等待的动作
    /// </summary>
    public void Close()
    {
        // Clearing the flag first lets RegisterEvent bind the trigger again later.
        isRegister = false;
        for (int i = 0; i < eventHandlerList.Count; i++)
        {
            eventHandlerList[i].Key.RemoveEventHandler(null, eventHandlerList[i].Value);
        }
        eventHandlerList.Clear();
        if (actionData != null)
        {
            actionData.Init();
        }
    }
}
