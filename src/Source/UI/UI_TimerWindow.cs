/*
 * Shows a timer's label and current time in a small window refreshed every frame, and removes the
 * window when a non-looping timer fires its callback.
 */
using UnityEngine;
using UnityEngine.UI;

// UI计时器
[FunctionClassInfo(Name = "计时器窗口")]
public class UI_TimerWindow : MonoBehaviour
{
    public Text label;
    public Text time;

    private Timer timer;
    [FunctionInfoAttribute(Name = "最后创建的计时器窗口")]
    public static UI_TimerWindow lastCreatedTimerWindow;

    private void Update()
    {
        if (timer)
        {
            SetTime(timer.time_);
        }
    }

    // 创建一个计时器窗口
    [FunctionInfoAttribute(Name = "创建计时器窗口", Text = "为" + fi.same0 + "创建一个计时器窗口")]
    public static UI_TimerWindow Create(Timer timer)
    {
        // The window is moved under "UI_TimerManager" when such an object exists; otherwise it
        // stays where CreateUI placed it.
        UI_TimerWindow uitw = OBJ.CreateUI("UI/UI_TimerWindow").GetComponent<UI_TimerWindow>();
        GameObject tm = GameObject.Find("UI_TimerManager");
        if (tm)
        {
            uitw.transform.SetParent(tm.transform);
        }

        uitw.SetTimer(timer);
        lastCreatedTimerWindow = uitw;
        return uitw;
    }

    // 设置计时器窗口的标题
    [FunctionInfoAttribute(Name = "设置计时器窗口标题", Text = "设置" + fi.same0 + "的标题为" + fi.same1 + "")]
    public void SetLabel(string label)
    {
        this.label.text = label;
    }

    // 获取计时器窗口的标题
    [FunctionInfoAttribute(Name = "计时器窗口标题", Text = "" + fi.same0 + "的标题", Type = "R")]
    public string GetLabel()
    {
        return label.text;
    }

    // 将对象绑定到计时器窗口上
    [FunctionInfoAttribute(Name = "绑定计时器", Text = "将" + fi.same0 + "绑定到" + fi.same1 + "")]
    public void SetTimer(Timer timer)
    {
        if (this.timer)
        {
            // Unsubscribing from the previous timer stops it from deleting this window later.
            this.timer.Callback -= OnTimerRun;
        }
        this.timer = timer;
        SetLabel(timer.GetLabel());
        timer.Callback += OnTimerRun;
    }
    
    // 删除计时器窗口
    [FunctionInfoAttribute(Name = "删除计时器窗口", Text = "删除" + fi.same0 + "")]
    public void Delete()
    {
        Destroy(gameObject);
    }

    public void SetTime(float time)
    {
        // The value is truncated to whole seconds. Below 60 it shows seconds only; otherwise it
        // shows minutes and seconds without padding, e.g. 125.7 gives "2:5".
        int t = (int)time;
        if (t < 60)
        {
            this.time.text = t.ToString();
        }
        else
        {
            this.time.text = (t / 60).ToString() + ":" + (t % 60).ToString();
        }        
    }

    private void OnTimerRun()
    {
        // A looping timer keeps its window, while any other timer removes it when its callback
        // fires.
        if (!timer.isLoop)
        {
            Delete();
        }
    }
}
