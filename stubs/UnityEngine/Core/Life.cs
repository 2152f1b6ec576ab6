// Stand-in for Unity: the life-cycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy…) found by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Life
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> noArg = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo> anyArg = new Dictionary<(Type, string), MethodInfo>();

        // Most derived method of that name, private or public, declared in the class or a base.
        internal static MethodInfo Find(Type type, string name)
        {
            if (noArg.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
            return noArg[(type, name)] = m;
        }

        internal static MethodInfo FindWithArg(Type type, string name)
        {
            if (anyArg.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return anyArg[(type, name)] = m;
        }

        internal static void Call(Component c, string name)
        {
            var m = Find(c.GetType(), name);
            if (m != null) Invoke(m, c, null);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // SendMessage: a method of that name taking no argument or one.
        internal static bool CallMessage(Component c, string name, object arg)
        {
            var m = FindWithArg(c.GetType(), name);
            if (m == null) return false;
            Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { arg });
            return true;
        }

        internal static void Activate(Component c)
        {
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (c.IsEnabled && !c.enableCalled) { c.enableCalled = true; Call(c, "OnEnable"); }
            if (!c.started && c.IsEnabled) EngineLoop.QueueStart(c);
        }

        internal static void Deactivate(Component c)
        {
            if (c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
        }

        // The active-in-hierarchy state of go (and of the children that follow it) has just turned to `on`.
        internal static void Propagate(GameObject go, bool on)
        {
            foreach (var c in go.components.ToArray())
            {
                if (on && !go.activeInHierarchy) return;
                if (on) Activate(c);
                else
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
                }
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf && !ch.destroyed) Propagate(ch.gameObject, on);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Propagate(go, false);
                var tree = go.Walk(true).ToList();
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray()) Finish(c);
                var p = go.transform.parentT;
                if (p != null) p.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                    GameObject.all.Remove(g);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component comp)
            {
                Deactivate(comp);
                Finish(comp);
                comp.go.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Finish(Component c)
        {
            if (c.awoken) { c.awoken = false; Call(c, "OnDestroy"); }
            if (c is MonoBehaviour mb) { Coroutine.StopAll(mb); mb.CancelInvoke(); }
        }
    }
}
