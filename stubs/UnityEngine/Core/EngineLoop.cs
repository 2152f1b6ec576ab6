// Stand-in for Unity's player loop (stand-in's own API for the host): one call to Step runs one frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static float fixedAccumulator;
        internal static bool inFrame;

        // One frame of dt seconds: Start, FixedUpdate + physics steps, Update, coroutines, Invoke, LateUpdate, Destroy, scene load.
        public static void Step(float dt)
        {
            inFrame = true;
            try
            {
                Time.BeginFrame(dt);
                Input.BeginFrame();
                RunStarts();
                fixedAccumulator += Time.deltaTime;
                while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f && Time.fixedDeltaTime > 0)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                    Coroutine.Resume(Coroutine.Phase.Fixed);
                    Time.inFixedStep = false;
                }
                RunStarts();
                Broadcast("Update");
                Coroutine.Resume(Coroutine.Phase.Update);
                MonoBehaviour.RunTimers();
                Broadcast("LateUpdate");
                Coroutine.Resume(Coroutine.Phase.EndOfFrame);
                RunDestroys();
                SceneManagement.SceneManager.RunPending();
            }
            finally { Time.inFixedStep = false; inFrame = false; }
        }

        // Runs n frames of dt each.
        public static void Run(int frames, float dt)
        {
            for (int i = 0; i < frames; i++) Step(dt);
        }

        // Drops every object and all pending work (for tests).
        public static void Reset()
        {
            // a pass again for what the destroyed made (a singleton fetched in OnDestroy, e.g. UnitManager from a Unit's)
            for (int pass = 0; pass < 3 && GameObject.all.Count > 0; pass++)
                foreach (var go in GameObject.all.ToArray()) if (go.transform.parentT == null) Life.DestroyNow(go);
            GameObject.all.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            fixedAccumulator = 0;
            Coroutine.Clear();
            MonoBehaviour.ClearTimers();
            Time.Reset();
            Input.ResetAll();
            Application.quitRequested = false;
            SceneManagement.SceneManager.ResetState();
        }

        internal static void QueueStart(Component c) { if (!pendingStart.Contains(c)) pendingStart.Add(c); }
        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var c in batch)
                {
                    if (c.destroyed || c.started || !c.IsEnabled || !c.go.activeInHierarchy) continue;
                    c.started = true;
                    Life.Call(c, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c.started && c.IsEnabled && !c.destroyed && go.activeInHierarchy && c is Behaviour)
                        Life.Call(c, message);
            }
        }

        static void RunDestroys()
        {
            var due = pendingDestroy.Where(d => d.at <= Time.time).ToList();
            pendingDestroy.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) Life.DestroyNow(d.obj);
        }
    }
}
