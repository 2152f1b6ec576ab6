// Stand-in for Unity: MonoBehaviour (scripts: coroutines, Invoke timers, print).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        sealed class Timer { public MonoBehaviour owner; public string method; public float at, rate; }
        static readonly List<Timer> timers = new List<Timer>();


        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Life.FindWithArg(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)Life.Invoke(m, this, m.GetParameters().Length == 0 ? null : new[] { value });
            return e == null ? null : StartCoroutine(e, methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) => Coroutine.Stop(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(this, c => c.root == routine);
        public void StopCoroutine(string methodName) => Coroutine.Stop(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Coroutine.StopAll(this);

        public void Invoke(string methodName, float time) => timers.Add(new Timer { owner = this, method = methodName, at = Time.time + time, rate = -1 });
        /// <summary>
        /// A repeat rate of zero or less makes this a single call here, because the timer is
        /// removed once it fires; Unity instead refuses such a rate with an error.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => timers.Add(new Timer { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => timers.RemoveAll(t => t.owner == this);
        public void CancelInvoke(string methodName) => timers.RemoveAll(t => t.owner == this && t.method == methodName);
        public bool IsInvoking() => timers.Any(t => t.owner == this);
        public bool IsInvoking(string methodName) => timers.Any(t => t.owner == this && t.method == methodName);

        // Runs the Invoke timers that are due (once per frame, by EngineLoop).
        internal static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || Time.time < t.at - 1e-5f) continue;
                if (t.rate > 0) t.at += t.rate; else timers.Remove(t);
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                var m = Life.Find(t.owner.GetType(), t.method);
                if (m != null) Life.Invoke(m, t.owner, null);
                else Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
            }
        }
        internal static void ClearTimers() => timers.Clear();
    }
}
