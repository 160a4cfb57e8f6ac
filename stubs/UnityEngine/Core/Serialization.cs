// Stand-in engine serialization (internal): which fields Unity serializes, deep copies for Instantiate, and the Instantiate cloner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serial
    {
        const BindingFlags Decl = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public and [SerializeField] instance fields of serializable types, base classes first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var levels = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                var level = new List<FieldInfo>();
                // Auto-property backing fields are left out even when marked [field:
                // SerializeField], unlike Unity, which serializes them.
                foreach (var f in t.GetFields(Decl))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !f.IsDefined(typeof(CompilerGeneratedAttribute), false) && IsSerializable(f.FieldType))
                        level.Add(f);
                levels.InsertRange(0, level);
            }
            return s_Fields[type] = levels.ToArray();
        }

        internal static FieldInfo Field(Type type, string name)
        {
            foreach (var f in Fields(type)) if (f.Name == name) return f;
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Decl);
                if (f != null && !f.IsStatic && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
            }
            return null;
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsElement(Type e) => !e.IsArray && !IsList(e) && IsSerializable(e);
        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            // Interface- and abstract-typed fields are never serialized here, even with
            // [SerializeReference], which Unity honours.
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters || t == typeof(object)) return false;
            // Any struct counts as serializable in this stub, whereas Unity serializes a custom
            // struct only when it is marked [Serializable].
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>As the engine's serializer does for a new object: null serialized strings, arrays, lists and serializable classes become empty ones.</summary>
        internal static void FillNulls(object target, int depth)
        {
            // Nested serializable classes are filled only down to depth 7 here, which is shallower
            // than Unity's serialization depth limit of 10.
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t) || !t.IsValueType) { var v = New(t); if (!IsList(t)) FillNulls(v, depth + 1); f.SetValue(target, v); }
            }
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Deep copy as Instantiate does: Objects re-pointed through map, arrays/lists/[Serializable] copied.</summary>
        internal static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) r.Add(Copy(x, map, depth + 1));
                return r;
            }
            if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            var n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var src = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                var root = CloneTree(src, map);
                root.m_Name = src.name + "(Clone)";
                foreach (var kv in map) if (kv.Key is Component) Serial.CopyFields(kv.Key, kv.Value, map, 0);
                Transform rt = root.m_Transform, st = src.m_Transform;
                if (parent != null) { rt.m_Parent = parent; parent.m_Children.Add(rt); }
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
                else if (parent == null || worldStays) { rt.position = st.position; rt.rotation = st.rotation; }
                var scene = parent != null ? parent.gameObject.m_Scene : Engine.TargetScene();
                if (scene != null)
                {
                    if (parent == null) Engine.SetScene(root, scene); else Engine.SetSceneTree(root, scene);
                    if (!Engine.Held(root)) Engine.ActivateTree(root);
                }
                return original is GameObject ? root : map[original];
            }
            var copy = original is ScriptableObject ? ScriptableObject.Raw(original.GetType()) : (Object)Serial.New(original.GetType());
            Serial.CopyFields(original, copy, new Dictionary<Object, Object> { { original, copy } }, 0);
            copy.m_Name = original.name + "(Clone)";
            if (copy is ScriptableObject so) ScriptableObject.Wake(so);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, null, src.m_Transform is RectTransform) { m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer };
            map[src] = go; map[src.m_Transform] = go.m_Transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = Engine.NewComponent(c.GetType(), go);
                go.m_Components.Add(n); map[c] = n;
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                var cc = CloneTree(ch.gameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform; go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
