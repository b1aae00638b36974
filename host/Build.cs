using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the editor does when it lays out a scene or a prefab: creates objects with their
    /// components and wires the serialized references between them.
    /// </summary>
    public static class Build
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A new object under parent (or at the root) with the given components.</summary>
        public static GameObject Object(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) {
                go.transform.SetParent(parent, false);
            }
            foreach (Type type in components) {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>A new object carrying T; returns the component.</summary>
        public static T Add<T>(string name, Transform parent) where T : Component
        {
            return Object(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>Sets a serialized field by name, searching the class and its bases.</summary>
        public static void Set(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType) {
                FieldInfo info = type.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (info != null) {
                    info.SetValue(target, Convert(value, info.FieldType));
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Reads a serialized field by name, searching the class and its bases.</summary>
        public static T Get<T>(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType) {
                FieldInfo info = type.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (info != null) {
                    return (T)info.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        static object Convert(object value, Type type)
        {
            // An array field given a list of elements, such as a screen's panels.
            var list = value as IList;
            if (type.IsArray && list != null && !(value is Array && value.GetType() == type)) {
                Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; ++i) {
                    array.SetValue(list[i], i);
                }
                return array;
            }
            // A component field given its object, or an object field given a component.
            var go = value as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) {
                return go.GetComponent(type);
            }
            var component = value as Component;
            if (component != null && type == typeof(GameObject)) {
                return component.gameObject;
            }
            return value;
        }
    }
}
