// Stands in for the Unity engine: Instantiate's copy of an object, its children, its components and their
// serialized values; references inside the copied tree point at the copies, and a copied script keeps the wiring
// of the one it copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CopyAsset();

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            // A copy made under a UI object is a UI object, with a RectTransform, as UI prefabs are.
            GameObject copy = CopyTree(source, map, pairs, parent is RectTransform);
            copy.name = source.name + "(Clone)";
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);

            if (parent != null) copy.transform.Reparent(parent, worldPositionStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            MakeLive(copy);
            Scene.Wake(copy);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, bool rect = false)
        {
            var copy = new GameObject(source.name, false, rect || source.transform is RectTransform);
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.placeholder = source.placeholder;
            copy.transform.CopyLocalValues(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is MonoBehaviour wired) ((MonoBehaviour)cc).wired = wired.wired;
                copy.Attach(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                GameObject childCopy = CopyTree(child.gameObject, map, pairs);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void MakeLive(GameObject go)
        {
            go.live = true;
            Scene.Register(go);
            foreach (Component c in go.components) Scene.Register(c);
            foreach (Transform child in go.transform.children) MakeLive(child.gameObject);
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
            Type engineType = from.GetType();
            while (engineType.Assembly != typeof(Object).Assembly) engineType = engineType.BaseType;
            foreach (FieldInfo f in Wiring.SerializedFields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
            CopyAllFields(from, to, engineType, typeof(MonoBehaviour), map);
        }

        // The engine's own components: every field but their events' listeners, which Unity does not copy.
        private static void CopyAllFields(object from, object to, Type type, Type stop, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != stop && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !f.FieldType.IsValueType) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
            }
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            // A null reference field stays null here, whereas Unity's serializer fills a null
            // field of a serializable class with a new instance in the copy.
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(Copy(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                // Recording the copy before its fields makes a plain object shared by two fields
                // stay one shared copy; Unity's serializer gives each field its own copy.
                map[value] = copy;
                foreach (FieldInfo f in Wiring.SerializedFields(type)) f.SetValue(copy, Copy(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
    }
}
