// Stand-in for Unity: Resources (views, i.e. prefabs, read from JSON files; missing art becomes blank placeholders).
//
// Files live under Application.resourcesPath (default: "Resources" beside the running program).
//   Resources.Load<GameObject>("UI/UI_InfoBox") reads UI/UI_InfoBox.json and builds an inactive template tree, which
//   Object.Instantiate copies. Sprite / Texture2D read <path>.png|.jpg, AudioClip <path>.wav|.ogg|.mp3; when the file is
//   missing a blank placeholder of that name is returned. Loaded assets are cached per path and type.
// View JSON: one object node, children nested the same way:
//   {"name":"UI_InfoBox", "active":true, "tag":"Untagged", "layer":5,
//    "components":[{"type":"RectTransform","fields":{"sizeDelta":[400,300]}},
//                  {"type":"UI_InfoBox","enabled":true,"fields":{"text":"Panel/Text","okButton":"@Buttons/Ok"}},
//                  {"type":"Text","fields":{"text":"hello","color":[1,1,1,1]}}],
//    "children":[{"name":"Panel", ...}]}
//   "type": a simple class name (or a full one), looked up in the loaded assemblies.
//   "fields": a field or settable property of that name (public or not). Values for GameObject / Component members
//   (and arrays / lists of them) are object paths: "." this object, "a/b" a path below it, ".." its parent,
//   "@" the view's root, "@a/b" a path below the root; a component member gets GetComponent of its type there.
//   A UnityEvent member (e.g. a Button's "onClick") takes a list of persistent calls "path:Component.Method"
//   (e.g. "@:UI_InfoBox.Close"), run on click before the runtime listeners; on a UnityEvent<T> (a Toggle's "onValueChanged")
//   a method taking the value gets it.
//   Sprite / Texture2D / AudioClip members take a resource path. Vector2/3/4, Color and Rect take arrays of numbers,
//   enums a name or a number; anything else is read with System.Text.Json (fields included).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var hit) && hit != null) return hit;
            var obj = LoadUncached(path, type);
            if (obj != null) cache[(path, type)] = obj;
            return obj;
        }
        internal static void ClearCache() => cache.Clear();

        static string FullPath(string path, params string[] exts)
            => exts.Select(e => Path.Combine(Application.resourcesPath, path + e)).FirstOrDefault(File.Exists);

        static Object LoadUncached(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string view = FullPath(path, ".json"), image = FullPath(path, ".png", ".jpg", ".jpeg"), sound = FullPath(path, ".wav", ".ogg", ".mp3");
            if (type == typeof(Object))
                type = view != null ? typeof(GameObject) : image != null ? typeof(Texture2D) : sound != null ? typeof(AudioClip) : null;
            if (type == typeof(GameObject)) return view != null ? BuildView(view) : null;
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                var tex = new Texture2D(100, 100) { name = name };
                if (image != null) tex.LoadImage(File.ReadAllBytes(image));
                if (type != typeof(Sprite)) return tex;
                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            if (type == typeof(AudioClip)) return AudioClip.FromFile(name, sound != null ? File.ReadAllBytes(sound) : null);
            return null;
        }

        // ---- views ----

        static GameObject BuildView(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var links = new List<(Component c, JsonElement fields)>();
            var root = BuildNode(doc.RootElement, null, links);
            foreach (var (c, fields) in links)
                foreach (var f in fields.EnumerateObject()) SetMember(c, f.Name, f.Value, root);
            return root;
        }

        static GameObject BuildNode(JsonElement e, Transform parent, List<(Component, JsonElement)> links)
        {
            var go = new GameObject(Str(e, "name") ?? "GameObject", true);
            if (e.TryGetProperty("active", out var a)) go.SetActiveFlag(a.GetBoolean());
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            var listed = new List<Component>();
            if (e.TryGetProperty("components", out var comps))
                foreach (var ce in comps.EnumerateArray())
                {
                    string typeName = Str(ce, "type");
                    var type = FindType(typeName) ?? throw new InvalidDataException("View type not found: " + typeName);
                    // A component already added through [RequireComponent] is the one listed.
                    var c = go.components.FirstOrDefault(x => x.GetType() == type && !listed.Contains(x)) ?? go.AddComponent(type);
                    listed.Add(c);
                    if (ce.TryGetProperty("enabled", out var en) && c is Behaviour b) b.enabledFlag = en.GetBoolean();
                    if (ce.TryGetProperty("fields", out var fields)) links.Add((c, fields));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var ch in children.EnumerateArray()) BuildNode(ch, go.transform, links);
            return go;
        }
        static string Str(JsonElement e, string prop) => e.TryGetProperty(prop, out var v) ? v.GetString() : null;

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(asm =>
            {
                try { return asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null).ToArray(); }
            }).ToList();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            return types[name] = t;
        }

        static void SetMember(Component c, string member, JsonElement value, GameObject root)
        {
            for (var t = c.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Convert(value, f.FieldType, c.gameObject, root)); return; }
                var p = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType, c.gameObject, root)); return; }
            }
            throw new InvalidDataException("View field not found: " + c.GetType().Name + "." + member);
        }

        static object Convert(JsonElement v, Type type, GameObject self, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || (type.IsInterface && v.ValueKind == JsonValueKind.String))
            {
                var go = Resolve(v.GetString(), self, root);
                if (go == null) throw new InvalidDataException("View path not found: " + v.GetString() + " from " + self.name);
                if (type == typeof(GameObject)) return go;
                return go.GetComponent(type) ?? throw new InvalidDataException("View: no " + type.Name + " on " + go.name);
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip))
                return Load(v.GetString(), type);
            if (type == typeof(Events.UnityEvent) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>)))
            {
                var ev = Activator.CreateInstance(type);
                var add = type.GetMethod("AddPersistentCall", Members);
                foreach (var call in v.EnumerateArray().Select(x => x.GetString()))
                {
                    int colon = call.IndexOf(':'), dot = call.LastIndexOf('.');
                    var go = Resolve(call.Substring(0, colon), self, root) ?? throw new InvalidDataException("View path not found: " + call + " from " + self.name);
                    var target = go.GetComponent(FindType(call.Substring(colon + 1, dot - colon - 1))) ?? throw new InvalidDataException("View: no target for " + call);
                    add.Invoke(ev, new object[] { target, call.Substring(dot + 1) });
                }
                return ev;
            }
            if (type.IsArray && v.ValueKind == JsonValueKind.Array && IsLink(type.GetElementType()))
            {
                var items = v.EnumerateArray().Select(x => Convert(x, type.GetElementType(), self, root)).ToArray();
                var arr = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsLink(type.GetGenericArguments()[0]))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in v.EnumerateArray()) list.Add(Convert(x, type.GetGenericArguments()[0], self, root));
                return list;
            }
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (v.ValueKind == JsonValueKind.Array && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(Rect)))
            {
                var n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                float N(int i, float d) => i < n.Length ? n[i] : d;
                if (type == typeof(Vector2)) return new Vector2(N(0, 0), N(1, 0));
                if (type == typeof(Vector3)) return new Vector3(N(0, 0), N(1, 0), N(2, 0));
                if (type == typeof(Color)) return new Color(N(0, 0), N(1, 0), N(2, 0), N(3, 1));
                return new Rect(N(0, 0), N(1, 0), N(2, 0), N(3, 0));
            }
            return JsonSerializer.Deserialize(v.GetRawText(), type, new JsonSerializerOptions { IncludeFields = true });
        }
        static bool IsLink(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(AudioClip);

        static GameObject Resolve(string path, GameObject self, GameObject root)
        {
            var t = self.transform;
            if (path.StartsWith("@")) { t = root.transform; path = path.Substring(1); }
            foreach (var part in path.Split('/'))
            {
                if (part == "" || part == ".") continue;
                t = part == ".." ? t.parentT : t.Find(part);
                if (t == null) return null;
            }
            return t.gameObject;
        }
    }
}
