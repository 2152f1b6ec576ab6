/*
 * Scriptable task whose completion condition is polled. SetCondition calls OnUpdate at once, and
 * OnUpdate checks the condition and, if it is unmet, schedules itself again through Timer after
 * conditionUpdateTime. OnFulfil marks the task done, records it, runs the reward actions and
 * raises E_OnFulfil. Set the reward before the condition, because a condition that is already true
 * completes the task inside SetCondition.
 */
using UnityEngine;

/// <summary>
/// 任务控制
/// </summary>
public class Task
{


    #region base
    /// <summary>
    /// 创建任务
    /// </summary>
    /// <returns></returns>
    [FunctionInfo(Name = "创建", Text = "创建一个任务")]
    public static Task Create()
    {
        // Each creation overwrites lastCreatedTask, so scripts can refer to the newest task.
        Task task = new Task();
        Task.lastCreatedTask = task;
        return task;
    }

    /// <summary>
    /// 最后创建的任务
    /// </summary>
    [FunctionInfo(Name = "最后创建的任务")]
    public static Task lastCreatedTask;
    #endregion

    #region Info
    ConditionDataArray cda;
    /// <summary>
    /// 设置完成条件
    /// </summary>
    /// <param name="cda"></param>
    [FunctionInfo(Name = "设置完成条件", Text = "设置·的完成条件为·")]
    public void SetCondition(ConditionDataArray cda)
    {
        this.cda = cda;

        OnUpdate();
    }



    ActionDataArray ada;
    /// <summary>
    /// 设置完成奖励
    /// </summary>
    /// <param name="ada"></param>
    [FunctionInfo(Name = "设置完成奖励", Text = "设置·的完成奖励为·")]
    public void SetAction(ActionDataArray ada)
    {
        this.ada = ada;
    }


    string describe;
    /// <summary>
    /// 设置任务介绍
    /// </summary>
    /// <param name="describe"></param>
    [FunctionInfo(Name = "设置介绍", Text = "设置·的介绍为·")]
    public void SetDescribe(string describe)
    {
        this.describe = describe;
    }


    string rewardDescribe;
    /// <summary>
    /// 设置奖励介绍
    /// </summary>
    /// <param name="rewardDescribe"></param>
    [FunctionInfo(Name = "设置奖励介绍", Text = "设置·的奖励介绍为·")]
    public void SetRewardDescribe(string rewardDescribe)
    {
        this.rewardDescribe = rewardDescribe;
    }


    /// <summary>
    /// Read each time OnUpdate reschedules, so a change applies from the next poll.
    /// </summary>
    float conditionUpdateTime=1; //条件更新的间隔时间 - 秒
    /// <summary>
    /// 设置任务条件的间隔更新时间(任务启动后一直使用)
    /// </summary>
    /// <param name="time"></param>
    [FunctionInfo(Name = "设置条件更新时间", Text = "设置·的条件更新时间为·秒")]
    public void SetConditionUpdateTime(float time = 1)
    {
        this.conditionUpdateTime = time;
    }


    #endregion

    #region controller
    /// <summary>
    /// 最后完成的任务
    /// </summary>
    [FunctionInfo(Name = "最后完成的任务")]
    public static Task lastFulfilledTask;
    /// <summary>
    /// 当任务完成
    /// </summary>
    [FunctionInfo(Name = "当任务完成")]
    public static event Data.D_Void E_OnFulfil;

    /// <summary>
    /// 任务是否完成了
    /// </summary>
    /// <returns></returns>
    [FunctionInfo(Name = "任务完成？", Text = "·是完成的")]
    public bool IsFulfil()
    {
        return isFulfil;
    }

    bool isFulfil;
    /// <summary>
    /// 任务更新
    /// 自动控制状态、判断是否完成任务
    /// </summary>
    [FunctionInfo(Name = "更新任务", Text = "使·更新")]
    public void OnUpdate()
    {
        // Each extra OnUpdate call starts another polling chain, and every chain ends here once
        // the task is done.
        if (isFulfil)
        {
            return;
        }

        // Without a condition the task never completes by itself and keeps polling.
        if (cda != null)
        {
            //条件完成
            if (cda.CheckingCondition())
            {
                OnFulfil();
                return;
            }
        }

        //条件未完成
        Timer.Create(OnUpdate, conditionUpdateTime);
    }

    /// <summary>
    /// 直接完成任务
    /// </summary>
    [FunctionInfo(Name = "完成任务", Text = "使·直接完成")]
    public void OnFulfil()
    {
        // Set first so that pending polls stop and the task fulfils only once through OnUpdate.
        isFulfil = true;

        lastFulfilledTask = this;

        //播放完成任务的反馈信息
        if (ada != null)
        {
            ada.Run();
        }

        //任务完成的事件
        if (E_OnFulfil != null)
        {
            E_OnFulfil();
        }
    }

    #endregion

}
