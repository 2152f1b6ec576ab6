/*
 * Tweens a target object's scale and position along AnimationCurves. Create attaches one XTween
 * component per target to a shared, lazily made manager GameObject, and callers then add curves,
 * each bound to a channel name and a duration. Every Update, or every FixedUpdate when isFixed is
 * set, Run advances each curve's normalized progress, writes the evaluated value into the target's
 * transform, and drops curves that reach 1 unless isLoop restarts them. When no curves remain or
 * the target is gone, E_OnRunEnd fires and the component destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class XTween : MonoBehaviour
{
    /// <summary>
    /// The tweened object, set only by Create and matched by Get; these fields hide the inherited
    /// ones because the component itself sits on the manager object, not on the target.
    /// </summary>
    private GameObject gameObject;
    private Transform transform;

    public delegate void D_OnRunEnd(XTween xt);

    public class XTAC {
        public float time = 0.5f;
        /// <summary>
        /// Normalized progress starting at 0; Run adds delta/time on each step and treats 1 or more
        /// as finished.
        /// </summary>
        public float time_;
        public string type;
        AnimationCurve ac;

        /// <summary>
        /// The built-in helpers key start values at 0 and end values at 1, so progress from 0 to 1
        /// spans the whole tween.
        /// </summary>
        public XTAC (string type, float time, params TV[] tv) { 
            ac = new AnimationCurve();
            for (int i = 0; i < tv.Length; i++)
            {
               ac.AddKey(tv[i].time,tv[i].value);
            }
            this.type = type;
            this.time = time;
        }

        public float Evaluate(float time) { 
          return ac.Evaluate(time);
        }

        

    }

    public class TV {
        public float time;
        public float value;

        public TV (float time,float value) { 
            this.time = time;
            this.value = value;
        }
    }

    List<XTAC> list = new List<XTAC>();

    //是否固定时间
    public bool isFixed;
    //是否不受游戏速度影响
    public bool isUnscaled;
    //是否循环
    public bool isLoop = false;

    public event D_OnRunEnd E_OnRunEnd;

    void Awake() { }

    public void ClearAnimationCurve() { 
        list.Clear();
    }

    /// <summary>
    /// Run acts only on the types Scale, ScaleX, ScaleY, ScaleZ, Position, X, Y and Z; a curve with
    /// any other name just runs out without changing the transform.
    /// </summary>
    public void AddAnimationCurve(string type,float time,params TV[]tv) { 
        list.Add(new XTAC(type,time,tv));
    }

    public void MoveTo(Vector3 pos, float time)
    {
        // The start keys copy the position at call time, not when the tween begins running.
        AddAnimationCurve("X", time, new TV(0, transform.position.x), new TV(1, pos.x));
        AddAnimationCurve("Y", time, new TV(0, transform.position.y), new TV(1, pos.y));
        AddAnimationCurve("Z", time, new TV(0, transform.position.z), new TV(1, pos.z));
    }

    public void MoveTo(Vector2 pos, float time)
    {
        AddAnimationCurve("X", time, new TV(0, transform.position.x), new TV(1, pos.x));
        AddAnimationCurve("Y", time, new TV(0, transform.position.y), new TV(1, pos.y));
    }

    

    void Start() {
        // Takes one immediate fixed-size step, so the first applied value is already slightly past
        // progress 0.
        Run(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Sets each curve's progress to 1, then one more step pushes it past 1 and evaluates it just
    /// beyond its end; non-looping curves are then removed, while looping ones restart at 0.
    /// </summary>
    public void End() { 
        for (int i = 0; i < list.Count; i++)
        {
           var xt = list[i];
           xt.time_ = 1;
        }
        Run(Time.fixedDeltaTime);
    }

    void Run(float time) {
        
        // Unity compares a destroyed transform equal to null, so a destroyed target ends the tween
        // here.
        if (transform == null)
        {
            Delete(); return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            var xt = list[i];
            if (xt == null) continue;
            //坐标运算
            if (xt.time > 0)
            {
                // Example: time 0.5 with delta 0.02 adds 0.04 per step and reaches 1 after 25
                // steps; a zero or negative time jumps straight to 1.
                xt.time_ += (time / xt.time);
            }else
            {
                xt.time_ = 1;
            }

            //缩放
            if (xt.type == "Scale")
            {
                transform.localScale = new Vector3(xt.Evaluate(xt.time_), xt.Evaluate(xt.time_) , xt.Evaluate(xt.time_));
            }else if (xt.type == "ScaleX")
            {
                transform.localScale = new Vector3(xt.Evaluate(xt.time_), transform.localScale.y, transform.localScale.z);
            }else if (xt.type == "ScaleY")
            {
                transform.localScale = new Vector3(transform.localScale.x, xt.Evaluate(xt.time_), transform.localScale.z);
            }else if (xt.type == "ScaleZ")
            {
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, xt.Evaluate(xt.time_));
            }

            //坐标
            Vector3 dt = transform.position;
            // dt starts from the current position, so X, Y and Z curves each replace only their
            // own axis and combine within one Run.
            if (xt.type == "Position")
            {
                dt = new Vector3(xt.Evaluate(xt.time_), xt.Evaluate(xt.time_), xt.Evaluate(xt.time_));
            }
            else if (xt.type == "X")
            {
                dt.x = xt.Evaluate(xt.time_);
            }
            else if (xt.type == "Y")
            {
                dt.y = xt.Evaluate(xt.time_);
            }
            else if (xt.type == "Z")
            {
                dt.z = xt.Evaluate(xt.time_);
            }

            if (dt != transform.position) { 
                transform.position = dt;
            }

            // The check comes after the write, so the final value is applied before removal; i--
            // makes the loop revisit the element that shifted into slot i.
            if (xt.time_ >= 1)
            {
                if (!isLoop)
                {
                    list.RemoveAt(i);
                    i--;
                }
                else {
                    xt.time_ = 0;
                }
            }
        }

        // This also ends a tween that never received a curve.
        if (list.Count <= 0) { 
            Delete();
        }
    }

    void Update()
    {
        if (!isFixed) {
            if (isUnscaled)
            {
                Run(Time.unscaledDeltaTime);
            }
            else
            {
                Run(Time.deltaTime);
            }
        }
    }

    void FixedUpdate() {
        if (isFixed) { 
            Run(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Destroys only this component; the manager object and the target remain.
    /// </summary>
    void Delete() {
        if (E_OnRunEnd != null) {
            E_OnRunEnd(this);
        }
        Destroy(this);
    }



    /// <summary>
    /// Host for every XTween component; it is recreated if it has been destroyed.
    /// </summary>
    static GameObject XTManager;
    public static GameObject GetXTManager() {
        if (XTManager == null) { 
            XTManager = new GameObject("XTManager");
        }
        return XTManager;
    }

    public static XTween CreateUIScale_End(GameObject obj,float time = 0.5f) { 
        XTween xt = Create(obj);
        float scaleX = obj.transform.localScale.x;
        // Starts at the current x scale, grows 0.1 larger at 20% of the time, then shrinks to 0 on
        // unscaled time. If obj already has a tween, the curve joins it and the unscaled flag then
        // applies to its other curves as well.
        xt.AddAnimationCurve("Scale",time,
            new TV(0f, scaleX),
            new TV(0.2f, scaleX + 0.1f),
            new TV(1f, 0f));
        xt.isUnscaled = true;
        return xt;
    }

    public static XTween CreateUIScale(GameObject obj, float time =0.5f) { 
        XTween xt = Create(obj);
        // Pops in from 0.5 to 1.1 at 80% of the time, then settles at 1.
        xt.AddAnimationCurve("Scale", time,
            new TV(0f, 0.5f),
            new TV(0.8f, 1.1f),
            new TV(1f, 1f));
        xt.isUnscaled = true;
        return xt;
    }

    public static XTween Get(GameObject obj) { 
        XTween[] xt = GetXTManager().GetComponents<XTween>();
        for (int i = 0; i < xt.Length; i++)
        {
            if (xt[i].gameObject == obj)
            {
                return xt[i];
            }
        }
        return null;
    }

    public static XTween Create(GameObject obj) { 
        // Each target gets at most one tween this way; later calls add curves to that tween and
        // share its flags.
        XTween xt = Get(obj);
        if (xt != null) return xt;

        xt = GetXTManager().AddComponent<XTween>();
        xt.gameObject = obj;
        xt.transform = obj.transform;
        return xt;
    }
}
