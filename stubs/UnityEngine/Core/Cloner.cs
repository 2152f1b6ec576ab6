// Stand-in for Unity: the copy behind Object.Instantiate (deep copy of an object tree; links inside re-pointed to the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var asset = original.CloneAsset(); asset.name = original.name + "(Clone)"; return asset; }

            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(srcGo, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, 0);
            copy.name = srcGo.name + "(Clone)";

            var t = copy.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (worldStays && parent != null)
            {
                var src = srcGo.transform;
                Vector3 wp = src.position; Quaternion wr = src.rotation; Vector3 ws = src.lossyScale;
                t.SetParent(parent, false);
                t.position = wp; t.rotation = wr;
                var ps = parent.lossyScale;
                t.localScale = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
            }
            else t.SetParent(parent, false);

            var tree = copy.Walk(true).ToList();
            foreach (var g in tree) { g.isTemplate = false; GameObject.all.Add(g); }
            if (copy.activeInHierarchy) Life.Propagate(copy, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true, src.transform.GetType()) { tag = src.tag, layer = src.layer };
            go.SetActiveFlag(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (var c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
            }
            foreach (var ch in src.transform.children)
            {
                var cc = CopyTree(ch.gameObject, map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // Unity's serialization rule: public or [SerializeField] fields (all fields of the stand-in's own types), not static/readonly/[NonSerialized].
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!own && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    var v = CopyValue(f.GetValue(src), map, depth, own);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static bool IsSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool own)
        {
            switch (v)
            {
                // A null reference stays null in the copy here, while Unity's serializer gives a
                // null plain serialized field of a [Serializable] class type a fresh default
                // instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return Skip;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum) return v;
            if (type.IsValueType) return own || IsSerializable(type) || type.Assembly == engine ? v : Skip;
            // Here nested values stop being copied once depth passes 7, which is shallower than
            // the serialization depth limit of 10 that Unity uses.
            if (depth > 7) return Skip;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { var e = CopyValue(arr.GetValue(i), map, depth + 1, own); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) { var e = CopyValue(item, map, depth + 1, own); if (e != Skip) nl.Add(e); }
                return nl;
            }
            if ((IsSerializable(type) || type.Assembly == engine) && !(v is IEnumerable) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var n = Activator.CreateInstance(type, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }
    }
}
