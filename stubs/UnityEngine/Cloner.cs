// Stand-in for Unity's serializer (UnityEngine): which fields are serialized, Instantiate's deep copy of
// an object tree (references inside the tree remapped to the copy) and the defaults the serializer
// gives new components and ScriptableObjects (empty arrays/lists, new [Serializable] objects, blank
// stand-in widgets and assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

        internal static bool IsStub(Type t) { return t.Assembly == s_stubs; }

        /// <summary>Unity's rule: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            // Unlike Unity, the field's type is not checked, so a public Dictionary field counts
            // as serialized here. CopyValue returns Skip for such a value, so the copy keeps what
            // its own constructor set, and Default leaves the field null.
            return !f.IsStatic && !f.IsInitOnly && !NotSerialized(f) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        /// <summary>Fields the copy carries: serialized ones of game classes; every non-[NonSerialized]
        /// field of stand-in classes (their state lives in private fields). Core engine fields are copied by hand.</summary>
        static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] found;
            if (s_fields.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (IsStub(t) ? (!f.IsStatic && !NotSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) : IsSerialized(f))
                        list.Add(f);
                }
            }
            s_fields[type] = found = list.ToArray();
            return found;
        }

        /// <summary>Serialized fields of a class and its bases (Unity's rule), for data loading.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (IsSerialized(f)) yield return f;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component) srcRoot = ((Component)original).m_gameObject;
            if (srcRoot == null)
            {
                Object copy = (Object)New(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) ScriptableObject.Wake((ScriptableObject)copy);
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var order = new List<GameObject>();
            GameObject root = CloneTree(srcRoot, map, order);
            root.name = srcRoot.name + "(Clone)";
            foreach (GameObject src in map.Keys.OfType<GameObject>().ToArray())
                for (int i = 0; i < src.m_components.Count; i++)
                {
                    Component s = src.m_components[i], d = (Component)map[s];
                    if (s is Transform) continue;
                    CopyFields(s, d, map);
                    if (s is Behaviour) ((Behaviour)d).m_enabled = ((Behaviour)s).m_enabled;
                }

            Transform rt = root.m_transform, st = srcRoot.m_transform;
            if (parent == null || worldSpace) { rt.m_localPosition = st.position; rt.m_localRotation = st.rotation; rt.m_localScale = st.lossyScale; }
            if (parent != null) rt.SetParent(parent, worldSpace);
            if (place) { rt.position = position; rt.rotation = rotation; }

            // Register every object, then wake parents first (or hold back while building).
            foreach (GameObject g in order) EngineLoop.RegisterGameObject(g);
            foreach (GameObject g in order)
                foreach (Component c in g.m_components.ToArray())
                    if (!(c is Transform)) { c.m_pending = false; EngineLoop.RegisterComponent(c); }

            Object result;
            map.TryGetValue(original, out result);
            return result;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> order)
        {
            var t = (Transform)Activator.CreateInstance(src.m_transform.GetType(), true);
            t.CopyFrom(src.m_transform);
            var go = new GameObject(src.name, t);
            go.m_activeSelf = src.m_activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.m_transform] = t;
            order.Add(go);
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                copy.m_pending = true;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                GameObject cc = CloneTree(child.m_gameObject, map, order);
                cc.m_transform.m_parent = t;
                t.m_children.Add(cc.m_transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map, 0);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 10) return Skip;
            if (t.IsArray)
            {
                var a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, depth + 1);
                    if (e != Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map, depth + 1);
                    copy.Add(c == Skip ? null : c);
                }
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = New(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return Skip;
        }

        // ---- serializer defaults ----

        /// <summary>Fills null serialized fields of the game's classes as Unity's serializer would.</summary>
        internal static void ApplyDefaults(Object target)
        {
            for (Type t = target.GetType(); t != null && !IsStub(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (IsSerialized(f) && f.GetValue(target) == null) Default(target, f, target, 0);
        }

        static void Default(object owner, FieldInfo f, Object target, int depth)
        {
            Type t = f.FieldType;
            object value = null;
            if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
            else if (IsList(t)) value = Activator.CreateInstance(t);
            else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                if (depth > 7) return;
                value = Activator.CreateInstance(t);
                foreach (FieldInfo g in SerializedFields(t))
                    if (g.GetValue(value) == null) Default(value, g, target, depth + 1);
            }
            else if (IsStub(t) && typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) value = Blank(t, f.Name, target);
            if (value != null) f.SetValue(owner, value);
        }

        /// <summary>A blank stand-in for a serialized reference: a child object carrying the component, or a new asset.</summary>
        static object Blank(Type t, string fieldName, Object target)
        {
            // In Unity a serialized reference to an Object that was never assigned stays null.
            // Here, on a component, a GameObject or Component field instead gets a new child
            // GameObject named after the field, with the component added. A ScriptableObject or
            // other asset field gets a new blank instance. On an owner that is not a component,
            // scene references stay null.
            Component owner = target as Component;
            bool isScene = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
            if (isScene)
            {
                if (owner == null) return null;
                var child = new GameObject(fieldName);
                child.m_transform.SetParent(owner.transform, false);
                if (t == typeof(GameObject)) return child;
                return EngineLoop.AddComponent(child, t, false);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.Create(t, true);
            var asset = (Object)New(t);
            asset.name = fieldName;
            return asset;
        }
    }
}
