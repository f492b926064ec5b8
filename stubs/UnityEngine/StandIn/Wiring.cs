// Stands in for the Unity engine: hands a script the wiring its prefab would have given it. Each serialized
// reference to a component or game object that nothing set gets a blank child object carrying it (a sprite
// renderer with a blank sprite), or, when the field's name ends in "Prefab", a blank prefab that stays out of the
// scene until instantiated; a material, which is art, is a blank one; null arrays and lists become empty;
// serializable plain objects (UnityEvent, ...) are created, and those already there, alone or in an array or list,
// are wired the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Wiring
    {
        private const int MaxPlaceholderDepth = 6;
        private const int MaxNesting = 7;

        // References a prefab leaves empty on purpose.
        private static readonly HashSet<(object, string)> empty = new HashSet<(object, string)>();

        public static void LeaveEmpty(object target, string field)
        {
            empty.Add((target, field));
        }

        public static void Fill(MonoBehaviour mb)
        {
            Fill(mb, mb.GetType(), mb.gameObject, 0);
        }

        // Wires every script of a prefab as it is loaded, blank children included.
        public static void FillTree(GameObject root)
        {
            bool wiredAny = true;
            while (wiredAny)
            {
                wiredAny = false;
                foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (mb.wired) continue;
                    mb.wired = true;
                    Fill(mb);
                    wiredAny = true;
                }
            }
        }

        private static void Fill(object target, Type type, GameObject owner, int nesting)
        {
            foreach (FieldInfo field in SerializedFields(type))
            {
                Type ft = field.FieldType;
                object value = field.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (value as Object != null || empty.Contains((target, field.Name))) continue;
                    Object blank = Placeholder(ft, field.Name, owner);
                    if (blank != null) field.SetValue(target, blank);
                }
                else if (value != null)
                {
                    if (value is IList items && nesting < MaxNesting)
                    {
                        foreach (object item in items)
                        {
                            if (item != null && IsSerializableClass(item.GetType())) Fill(item, item.GetType(), owner, nesting + 1);
                        }
                    }
                    else if (IsSerializableClass(ft) && nesting < MaxNesting) Fill(value, ft, owner, nesting + 1);
                }
                else if (ft.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (IsSerializableClass(ft) && nesting < MaxNesting)
                {
                    object created = Activator.CreateInstance(ft, true);
                    Fill(created, ft, owner, nesting + 1);
                    field.SetValue(target, created);
                }
            }
        }

        private static Object Placeholder(Type type, string name, GameObject owner)
        {
            if (type == typeof(Material)) return new Material(name);
            bool isObject = type == typeof(GameObject);
            if (!isObject && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface
                || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)))
            {
                return null;
            }
            int depth = 0;
            for (Transform t = owner.transform; t != null && t.gameObject.placeholder; t = t.parent)
            {
                depth++;
                if (!isObject && t.gameObject.GetComponent(type) != null) return null;
            }
            if (depth >= MaxPlaceholderDepth) return null;
            bool rect = owner.transform is RectTransform || type == typeof(RectTransform);
            if (name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase))
            {
                // A prefab to instantiate: a blank one, kept out of the scene like a loaded prefab.
                var prefab = new GameObject(name, false, rect);
                if (isObject) return prefab;
                Component inPrefab = prefab.AddComponentQuietly(type);
                if (inPrefab is SpriteRenderer prefabRenderer) prefabRenderer.sprite = new Sprite(name);
                return inPrefab;
            }
            var child = new GameObject(name, owner.live, rect);
            child.placeholder = true;
            if (owner.live) Scene.Register(child);
            child.transform.Reparent(owner.transform, false);
            if (isObject) return child;
            Component added = child.AddComponentQuietly(type);
            if (added is SpriteRenderer renderer) renderer.sprite = new Sprite(name);
            return added;
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        // The fields Unity would serialize: public or [SerializeField], neither static, readonly nor [NonSerialized],
        // declared by the game's own types (the engine's own components keep their state themselves).
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(type.GetGenericArguments()[0]);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsValueType) return type.Assembly == typeof(Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false);
            return IsSerializableClass(type) || (type.IsClass && type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false));
        }
    }
}
