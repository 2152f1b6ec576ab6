// Stand-in for Unity: Coroutine and the yield instructions (WaitForSeconds, WaitUntil, …), stepped by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 when the operation completes, while Unity's
        /// AsyncOperation reports values in between while loading.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        internal void Complete() => isDone = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float until;
        int frame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            c.Advance();
            return c;
        }

        // Runs the routine (and the routines it yields) up to its next wait.
        void Advance()
        {
            frame = Time.frameCount;
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator sub) { stack.Push(sub); continue; }
                wait = y;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
            Finish();
        }

        void Finish() { done = true; running.Remove(this); }

        bool Ready(Phase p)
        {
            switch (wait)
            {
                case WaitForFixedUpdate _: return p == Phase.Fixed;
                case WaitForEndOfFrame _: return p == Phase.EndOfFrame;
                default:
                    if (p != Phase.Update || frame >= Time.frameCount) return false;
                    switch (wait)
                    {
                        case WaitForSeconds _: return Time.time >= until - 1e-5f;
                        case Coroutine c: return c.done;
                        case AsyncOperation op: return op.isDone;
                        default: return true;
                    }
            }
        }

        internal static void Resume(Phase p)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.Finish(); continue; }
                if (c.Ready(p)) c.Advance();
            }
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in running.ToArray()) if (c.owner == (object)owner && match(c)) c.Finish();
        }
        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);
        internal static void Clear() => running.Clear();
    }
}
