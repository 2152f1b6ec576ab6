// Stand-in for Unity: GameObject (name, tag, layer, active state, components, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        // Live scene objects (not view templates), for physics and FindObjectOfType.
        internal static IEnumerable<GameObject> All => all.ToArray();

        internal readonly List<Component> components = new List<Component>();
        internal bool isTemplate, dontDestroy;
        bool activeFlag = true;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity's GameObject.tag setter reports an
        /// error for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy
        {
            get
            {
                if (isTemplate || destroyed || !activeFlag) return false;
                var p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool template, Type transformType = null)
        {
            this.name = name;
            isTemplate = template;
            AttachComponent((Component)Activator.CreateInstance(transformType ?? typeof(Transform), true));
            if (!template) all.Add(this);
        }

        internal void AttachComponent(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        internal void SetActiveFlag(bool value) => activeFlag = value;

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy) Life.Propagate(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            // DisallowMultipleComponent is not checked here, so a second copy of such a component
            // is attached; Unity refuses it, logs an error and returns null.
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (activeInHierarchy) Life.Activate(c);
            return c;
        }

        internal void ReplaceTransform(Transform t)
        {
            var old = transform;
            t.go = this;
            t.CopyFrom(old);
            t.parentT = old.parentT;
            t.children.AddRange(old.children);
            foreach (var ch in t.children) ch.parentT = t;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = t;
            components[0] = t;
            old.destroyed = true;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in components) if (c.GetType().Name == type) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return Walk(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault(); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return Walk(includeInactive).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Walk(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Walk(includeInactive).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return Up(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return Up(false).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Up(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray(); }

        // Depth-first over this object and its descendants (inactive ones skipped unless asked).
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var ch in transform.children.ToArray())
                foreach (var g in ch.gameObject.Walk(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Up(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parentT)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Life.CallMessage(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public static GameObject Find(string name)
        {
            bool absolute = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 1; i >= 0 && ok; i--, t = t?.parentT)
                    ok = t != null && t.name == parts[i];
                if (ok && (!absolute || t == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag gives null here, while Unity throws a UnityException when the tag is
        /// not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return all.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
    }
}
