// Stand-in for UnityEngine.Resources (engine): loads the JSON assets and prefabs under EngineHost.ResourcesRoot (format in the contract), cached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => AssetLoader.Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => AssetLoader.Load(path, typeof(T)) as T;
        public static T[] LoadAll<T>(string path) where T : Object => AssetLoader.LoadAll(path, typeof(T)).ConvertAll(o => (T)o).ToArray();
    }

    internal static class AssetLoader
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), Object> s_Placeholders = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static SortedDictionary<string, string> s_Index;
        internal static readonly List<Assembly> s_GameAssemblies = new List<Assembly>();
        static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        /// <summary>Forgets the loaded assets; a reference still held to one reads as destroyed, as after a restart.</summary>
        internal static void Clear()
        {
            foreach (var o in s_Cache.Values) Unload(o);
            s_Cache.Clear(); s_Placeholders.Clear(); s_Index = null;
        }

        static void Unload(Object o)
        {
            o.m_Destroyed = true;
            if (!(o is GameObject go)) return;
            foreach (var c in go.GetComponents<Component>()) c.m_Destroyed = true;
            foreach (Transform child in go.transform) Unload(child.gameObject);
        }

        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim().Trim('/').ToLowerInvariant();
        static SortedDictionary<string, string> Index()
        {
            if (s_Index != null) return s_Index;
            s_Index = new SortedDictionary<string, string>(StringComparer.Ordinal);
            string root = EngineHost.ResourcesRoot;
            if (Directory.Exists(root))
                foreach (var f in Directory.EnumerateFiles(root, "*.json", SearchOption.AllDirectories))
                    s_Index[Key(Path.ChangeExtension(Path.GetRelativePath(root, f), null))] = f;
            return s_Index;
        }

        internal static Object Load(string path, Type want) => Match(LoadAsset(Key(path)), want);
        internal static List<Object> LoadAll(string folder, Type want)
        {
            // A path that names a single asset matches nothing here, because only keys under the
            // path plus a slash are taken, unlike Unity, whose LoadAll returns that one asset when
            // the path names a file.
            string prefix = Key(folder); if (prefix.Length > 0) prefix += "/";
            var list = new List<Object>();
            foreach (var k in new List<string>(Index().Keys))
                if (k.StartsWith(prefix, StringComparison.Ordinal)) { var o = Match(LoadAsset(k), want); if (o != null) list.Add(o); }
            return list;
        }
        static Object Match(Object o, Type want)
        {
            if (o == null) return null;
            if (want.IsInstanceOfType(o)) return o;
            return o is GameObject g && typeof(Component).IsAssignableFrom(want) ? g.GetComponent(want) : null;
        }

        static Object LoadAsset(string key)
        {
            if (s_Cache.TryGetValue(key, out var cached)) return cached;
            if (!Index().TryGetValue(key, out var file)) return null;
            JsonElement el;
            using (var doc = JsonDocument.Parse(File.ReadAllText(file), s_Options)) el = doc.RootElement.Clone();
            string name = Str(el, "name") ?? Path.GetFileNameWithoutExtension(file);
            if (Str(el, "type") is string typeName) return LoadData(key, el, typeName, name);
            var todo = new List<(object, JsonElement)>();
            var root = BuildNode(el, null, todo);
            root.m_Name = name;
            s_Cache[key] = root;
            foreach (var (target, fields) in todo) SetFields(target, fields, root);
            return root;
        }

        static Object LoadData(string key, JsonElement el, string typeName, string name)
        {
            var t = FindType(typeName);
            if (t == null || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
            { Debug.LogError("Resources: '" + key + "' names unknown asset type '" + typeName + "'."); return null; }
            var obj = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.Raw(t) : (Object)Activator.CreateInstance(t, true);
            obj.m_Name = name;
            s_Cache[key] = obj;
            if (el.TryGetProperty("fields", out var fields)) SetFields(obj, fields, null);
            if (obj is ScriptableObject so) ScriptableObject.Wake(so);
            return obj;
        }

        static string Str(JsonElement el, string prop) => el.ValueKind == JsonValueKind.Object && el.TryGetProperty(prop, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static GameObject BuildNode(JsonElement el, Transform parent, List<(object, JsonElement)> todo)
        {
            bool rect = false;
            if (el.TryGetProperty("components", out var comps)) foreach (var c in comps.EnumerateArray()) rect |= Str(c, "type") == "RectTransform";
            var go = new GameObject(Str(el, "name") ?? "GameObject", null, rect);
            var tr = go.m_Transform;
            if (parent != null) { tr.m_Parent = parent; parent.m_Children.Add(tr); }
            if (Str(el, "tag") is string tag) go.tag = tag;
            if (el.TryGetProperty("layer", out var layer))
                go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : Math.Max(0, LayerMask.NameToLayer(layer.GetString()));
            if (el.TryGetProperty("active", out var active)) go.m_ActiveSelf = active.GetBoolean();
            if (el.TryGetProperty("position", out var p)) tr.m_LocalPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (el.TryGetProperty("euler", out var e)) tr.m_LocalRotation = Transform.Norm(Quaternion.Euler((Vector3)Convert(e, typeof(Vector3), null)));
            if (el.TryGetProperty("scale", out var s)) tr.m_LocalScale = (Vector3)Convert(s, typeof(Vector3), null);
            if (comps.ValueKind == JsonValueKind.Array)
            {
                foreach (var c in comps.EnumerateArray())
                {
                    var t = FindType(Str(c, "type") ?? "");
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Resources: unknown component type '" + Str(c, "type") + "' on " + go.name); continue; }
                    var comp = typeof(Transform).IsAssignableFrom(t) ? tr : Engine.AddComponent(go, t, false);
                    if (c.TryGetProperty("enabled", out var en))
                    {
                        if (comp is Behaviour b) b.m_Enabled = en.GetBoolean();
                        else comp.GetType().GetProperty("enabled")?.SetValue(comp, en.GetBoolean());
                    }
                    if (c.TryGetProperty("fields", out var f)) todo.Add((comp, f));
                }
                foreach (var c in go.m_Components.ToArray())
                    foreach (RequireComponent rc in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                        foreach (var rt in new[] { rc.m_Type0, rc.m_Type1 })
                            if (rt != null && !rt.IsAbstract && go.GetComponent(rt) == null) Engine.AddComponent(go, rt, false);
            }
            if (el.TryGetProperty("children", out var children))
                foreach (var ch in children.EnumerateArray()) BuildNode(ch, go.m_Transform, todo);
            return go;
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_Types.TryGetValue(name, out var t)) return t;
            var asms = new List<Assembly>(s_GameAssemblies);
            asms.Add(typeof(Object).Assembly);
            asms.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (var a in asms)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (var x in types)
                    if (x != null && (x.Name == name || x.FullName == name) && !x.IsGenericTypeDefinition && typeof(Object).IsAssignableFrom(x))
                        return s_Types[name] = x;
            }
            return null;
        }

        static void SetFields(object target, JsonElement fields, GameObject root)
        {
            var type = target.GetType();
            foreach (var prop in fields.EnumerateObject())
            {
                var f = Serial.Field(type, prop.Name);
                if (f != null) { f.SetValue(target, Convert(prop.Value, f.FieldType, root)); continue; }
                var pi = type.GetProperty(prop.Name, BindingFlags.Public | BindingFlags.Instance);
                if (pi != null && pi.CanWrite) { pi.SetValue(target, Convert(prop.Value, pi.PropertyType, root)); continue; }
                Debug.LogWarning("Resources: " + type.Name + " has no serialized field or settable property '" + prop.Name + "'.");
            }
        }

        static object Convert(JsonElement e, Type t, GameObject root)
        {
            var k = e.ValueKind;
            if (k == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return k == JsonValueKind.True || (k == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) return k == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
                return System.Convert.ChangeType(k == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (k == JsonValueKind.Object && e.TryGetProperty("ref", out var r)) return Ref(r.GetString(), t, root);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (k != JsonValueKind.String) { Debug.LogWarning("Resources: expected an asset path for a " + t.Name + " field, got " + e.GetRawText()); return null; }
                string path = e.GetString();
                bool art = !(t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t));
                if (!art || Index().ContainsKey(Key(path)))
                {
                    var o = Load(path, t);
                    if (o == null && !art) Debug.LogWarning("Resources: no " + t.Name + " asset at '" + path + "'.");
                    if (o != null || !art) return o;
                }
                if (t.IsAbstract) { Debug.LogWarning("Resources: can't make a placeholder of abstract " + t.Name); return null; }
                // A field of any type other than Object, GameObject, a Component or a
                // ScriptableObject whose path has no JSON file gets one shared instance per type
                // and path, named after the path, where Unity would leave a missing reference as
                // null.
                if (!s_Placeholders.TryGetValue((t, path), out var ph))
                { ph = (Object)Activator.CreateInstance(t, true); ph.m_Name = path; s_Placeholders[(t, path)] = ph; }
                return ph;
            }
            if (k != JsonValueKind.Object && k != JsonValueKind.Array && Implicit(e, t, out var conv)) return conv;
            if (t.IsArray || Serial.IsList(t))
            {
                if (k != JsonValueKind.Array) { Debug.LogWarning("Resources: expected an array for " + t.Name); return null; }
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var x in e.EnumerateArray()) items.Add(Convert(x, et, root));
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            if (k == JsonValueKind.Object) { var inst = Serial.New(t); SetFields(inst, e, root); return inst; }
            Debug.LogWarning("Resources: can't convert " + e.GetRawText() + " to " + t.Name);
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        static bool Implicit(JsonElement e, Type t, out object result)
        {
            result = null;
            var k = e.ValueKind;
            var order = k == JsonValueKind.String ? new[] { typeof(string) }
                : k == JsonValueKind.Number ? new[] { typeof(int), typeof(float), typeof(double), typeof(long) }
                : new[] { typeof(bool) };
            foreach (var pt in order)
            {
                var m = t.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static, null, new[] { pt }, null);
                if (m == null || m.ReturnType != t) continue;
                if (pt == typeof(int) && !e.TryGetInt32(out _)) continue;
                object arg = pt == typeof(string) ? e.GetString() : pt == typeof(bool) ? e.GetBoolean()
                    : System.Convert.ChangeType(e.GetDouble(), pt, CultureInfo.InvariantCulture);
                result = m.Invoke(null, new[] { arg });
                return true;
            }
            return false;
        }

        static object Ref(string path, Type t, GameObject root)
        {
            if (root == null) { Debug.LogWarning("Resources: {\"ref\"} is only valid inside a prefab."); return null; }
            var tr = string.IsNullOrEmpty(path) ? root.m_Transform : root.m_Transform.Find(path);
            if (tr == null) { Debug.LogWarning("Resources: no child '" + path + "' in prefab " + root.name); return null; }
            if (t == typeof(GameObject) || t == typeof(Object)) return tr.gameObject;
            if (t.IsInstanceOfType(tr)) return tr;
            var c = tr.gameObject.GetComponent(t);
            if (c == null) Debug.LogWarning("Resources: no " + t.Name + " on '" + path + "' in prefab " + root.name);
            return c;
        }
    }
}
