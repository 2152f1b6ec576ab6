/*
 * Runs delayed or repeating actions as components attached to one shared, lazily created
 * GameObject. Each timer counts its remaining time down from its period in FixedUpdate, or in
 * LateUpdate when isLateUpdate is set. A non-negative delayFrameNumber makes it count frames in
 * LateUpdate instead. When the count ends, Run invokes the attached function data array and the
 * callback, and raises the static expiry event for timers made by TCreate. It then either reloads
 * the countdown or destroys the component. expiredTimer and lastCreatedTimer are shared slots
 * where scripts find the timer that just fired or was just made.
 */
using System;
using UnityEngine;

[FunctionClassInfo(Name = "计时器")]
public class Timer : MonoBehaviour {

    [FunctionInfo(Name = "到期的计时器")]
    public static Timer expiredTimer = null;

    [FunctionInfo(Name = "最后创建的计时器")]
    public static Timer lastCreatedTimer = null;

    private static GameObject timerManager;

    /// <summary>
    /// The object is created on first use. Unity's null check is also true for a destroyed object,
    /// so a fresh manager is made if the old one was destroyed, for example by a scene change.
    /// </summary>
    private static GameObject TimerManager {
        get {
            if (timerManager == null) {
                timerManager = new GameObject("TimerManager");
            }
            return timerManager;
        }
    }

    public bool isLoop;
    public float time = 0;
    /// <summary>
    /// Remaining seconds of the current countdown, while time is the period it is reloaded from. A
    /// negative value in either one stops the countdown in both update paths.
    /// </summary>
    public float time_;
    public string label;
    /// <summary>
    /// 初始延迟帧数量
    /// </summary>
    int initDelayFrameNumber = 0;
    /// <summary>
    /// 延迟帧数(结束后必须负数黑化),
    /// </summary>
    public int delayFrameNumber = -1;
    /// <summary>
    /// 运行次数
    /// </summary>
    public int runNumber = -1;
    bool isPause = false;
    public bool isLateUpdate = false;
    public string tag;
    public Data.D_Void Callback;
    public FunctionDataArray runFunctionDataArray;

    [FunctionInfo(Name = "计时器到期")]
    public static event Data.D_Void E_OnTimerExpire;

    [FunctionInfo(Name = "时间消逝", Text = "当时间过去·秒", Type = "E")]
    public static void TimeElapsed(TriggerData td, float second = 0) {
        // This timer fires once. With the default of 0 seconds, time_ starts at 0, drops below
        // zero on the first fixed step and fires then.
        Create(td.Run, second);
    }

    [FunctionInfo(Name = "时间消逝_循环", Text = "当时间每过去·秒", Type = "E")]
    public static void TimeElapsed_Loop(TriggerData td, float second = 2) {
        Timer.Create(td.Run, second).isLoop = true;
    }

    /// <summary>
    /// TCreate subscribes this, so the timer is destroyed together with the function data array
    /// that was running when it was created.
    /// </summary>
    void OnExternalFDADelete() {
        Delete();
    }

    void Run() {
        // This is set before any handler runs, so the function data, the callback and the event
        // can all read which timer fired.
        expiredTimer = this;
        if (runFunctionDataArray != null) {
            runFunctionDataArray.Run(null);
        }
        if (Callback != null) {
            Callback();
        }

        // Only timers made through TCreate raise the shared expiry event, while timers from Create
        // stay silent.
        if (isT && E_OnTimerExpire != null) {
            E_OnTimerExpire();
        }


        // Reloading to the full period discards how far time_ went below zero instead of carrying
        // it into the next cycle.
        if (isLoop) {
            time_ = time;
        } else {
            // A positive runNumber counts the remaining runs. With 3, the timer reloads after the
            // first and second runs, reaches 0 on the third and deletes itself. The default of -1
            // falls to the else branch and deletes after one run.
            if (runNumber > 0) {
                time_ = time;
                runNumber--;
                if (runNumber <= 0) {
                    Delete();
                }
            } else {
                Delete();
            }
        }
    }

    /// <summary>
    /// This acts on the shared manager object, so every timer component on it survives scene loads,
    /// not just this one.
    /// </summary>
    public void DontDestroyOnLoad() {
        DontDestroyOnLoad(this.gameObject);
    }

    bool isT = false;

    [FunctionInfo(Name = "创建计时器", Text = "创建一个计时器，每隔·秒运行一次，是否循环·")]
    public static Timer TCreate(float time = 1, bool loop = false) {
        Timer t = Create(time);
        t.isLoop = loop;
        t.isT = true;
        lastCreatedTimer = t;

        // The timer is tied to its creating function data array only when the game data version is
        // above this threshold. At lower versions the timer outlives that array.
        if (GameData.GetInstance().gid.ver > 1.25920f) {
            FunctionDataArray fda = FunctionDataArray.GetCurrentRunFDA();
            if (fda != null) {
                fda.De_OnDelete += t.OnExternalFDADelete;
            }
        }

        return t;
    }

    [FunctionInfo(Name = "设置剩余时间", Text = "设置·的剩余时间为·")]
    public void SetRemainingTime(float time) {
        time_ = time;
    }

    [FunctionInfo(Name = "剩余时间", Text = "·的剩余时间", Type = "R")]
    public float GetRemainingTime() {
        return time_;
    }


    [FunctionInfo(Name = "设置时间", Text = "设置·的时间为·")]
    public void SetTime(float time) {
        this.time = time;
    }

    [FunctionInfo(Name = "时间", Text = "·的时间", Type = "R")]
    public float GetTime() {
        return time;
    }


    [FunctionInfo(Name = "重置剩余时间", Text = "重置·的剩余时间")]
    public void ReRemainingTime() {
        SetRemainingTime(GetTime());
    }

    public void ReDelayFrame() {
        delayFrameNumber = initDelayFrameNumber;
    }

    public void ReTimer() {
        ReDelayFrame();
        ReRemainingTime();
    }

    [FunctionInfo(Name = "暂停", Text = "暂停·")]
    public void Pause() {
        isPause = true;
    }

    [FunctionInfo(Name = "继续", Text = "继续·")]
    public void UnPause() {
        isPause = false;
    }

    [FunctionInfo(Name = "是否暂停", Text = "·是暂停的", Type = "R")]
    public bool IsPause() {
        return isPause;
    }

    [FunctionInfo(Name = "设置标题", Text = "设置·的标题为·")]
    public void SetLabel(string label) {
        this.label = label;
    }

    [FunctionInfo(Name = "标题", Text = "·的标题", Type = "R")]
    public string GetLabel() {
        return label;
    }

    [FunctionInfo(Name = "设置标签", Text = "设置·的标签为·")]
    public void SetTag(string tag) {
        this.tag = tag;
    }

    [FunctionInfo(Name = "标签", Text = "·的标签", Type = "R")]
    public string GetTag() {
        return tag;
    }

    [FunctionInfo(Name = "设置循环状态", Text = "设置·的循环状态为·")]
    public void SetLoop(bool be) {
        isLoop = be;
    }

    [FunctionInfo(Name = "是循环的", Text = "·是循环的", Type = "R")]
    public bool GetLoop() {
        return isLoop;
    }

    [FunctionInfo(Name = "计时器比较", Text = "···", Type = "R")]
    public bool TimerComparison(ComparisonOperator2 co, Timer timer) {
        if (co.Get(this == timer)) {
            return true;
        }
        return false;
    }

    [FunctionInfo(Name = "删除", Text = "删除·")]
    public void Delete() {
        // Only this component is removed, and the shared manager and the other timers on it stay.
        // Unity defers the destruction to the end of the frame.
        Destroy(this);
    }

    public static Timer Create(float time) {
        Timer t = TimerManager.AddComponent<Timer>();
        t.time = time;
        t.time_ = t.time;
        return t;
    }

    /// <summary>
    /// For a frame-delay timer, time and time_ stay 0 and the non-negative delayFrameNumber keeps
    /// FixedUpdate out, so only LateUpdate drives it. With number 2 it counts down on two
    /// LateUpdates and runs on the third.
    /// </summary>
    public static Timer Create_DelayFrame(Data.D_Void Callback, int number = 0) {
        Timer t = TimerManager.AddComponent<Timer>();
        t.Callback = Callback;
        t.initDelayFrameNumber = number;
        t.delayFrameNumber = number;
        return t;
    }

    public static Timer Create(Data.D_Void Callback, float time) {
        Timer t = Create(time);
        t.Callback = Callback;
        return t;
    }

    public void SetCallback(Data.D_Void callback) {
        Callback = callback;
    }

    void FixedUpdate() {
        // Frame-delay and late-update timers are counted in LateUpdate, so this path handles only
        // plain seconds timers.
        if (delayFrameNumber >= 0 || isLateUpdate) {
            return;
        }
        if (isPause) {
            return;
        }
        // For example, time 0.05 with a fixed step of 0.02 goes 0.05, 0.03, 0.01, then -0.01, and
        // the timer runs on the third step.
        if (time_ >= 0 && time >= 0) {
            time_ -= Time.fixedDeltaTime;
            if (time_ < 0) {
                Run();
            }
        }
    }

    void LateUpdate() {
        if (isPause) {
            return;
        }
        // The frame count is checked before isLateUpdate, so a timer with both set counts frames.
        // Pausing freezes either kind of count.
        if (delayFrameNumber >= 0) {
            if (delayFrameNumber <= 0) {
                Run();
            } else {
                delayFrameNumber--;
            }
        } else if (isLateUpdate && time_ >= 0 && time >= 0) {
            time_ -= Time.deltaTime;
            if (time_ < 0) {
                Run();
            }
        }
    }
}
