// Stands in for the Unity engine: the objects alive in the scene, waking them, putting them to sleep and destroying them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Scene
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> doomed = new List<Object>();

        public static void Register(GameObject go)
        {
            objects.Add(go);
        }

        public static void Register(Component component)
        {
            if (component is MonoBehaviour mb) behaviours.Add(mb);
        }

        public static List<GameObject> Objects()
        {
            objects.RemoveAll(o => o.destroyed);
            return new List<GameObject>(objects);
        }

        public static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in Objects())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) yield return go;
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // The object and its descendants that are active in the hierarchy, parents before children.
        public static List<GameObject> ActiveTree(GameObject root)
        {
            var list = new List<GameObject>();
            if (root.activeInHierarchy) AddActive(root, list);
            return list;
        }

        private static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf) return;
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) AddActive(child.gameObject, list);
        }

        private static void AddAll(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) AddAll(child.gameObject, list);
        }

        // Wires, wakes and enables every script of the active part of the tree that has not been yet.
        public static void Wake(GameObject root)
        {
            if (!root.live || root.destroyed || !root.activeInHierarchy) return;
            bool wiredAny = true;
            while (wiredAny)
            {
                wiredAny = false;
                foreach (GameObject go in ActiveTree(root))
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && !mb.wired)
                        {
                            mb.wired = true;
                            Wiring.Fill(mb);
                            wiredAny = true;
                        }
                    }
                }
            }
            foreach (GameObject go in ActiveTree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy) continue;
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        mb.awaking = true;
                        Messages.Send(mb, "Awake");
                        mb.awaking = false;
                    }
                    // A script that adds a component in its Awake is enabled once its Awake is over.
                    if (mb.enabledFlag && !mb.enableSent && !mb.awaking && !mb.destroyed && go.activeInHierarchy)
                    {
                        mb.enableSent = true;
                        Messages.Send(mb, "OnEnable");
                    }
                }
            }
        }

        // Disables the scripts of the objects, among those given, that are no longer active; their coroutines stop.
        public static void Sleep(List<GameObject> wereActive, bool all = false)
        {
            if (wereActive == null) return;
            foreach (GameObject go in wereActive)
            {
                if (!all && go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    Coroutines.StopAll(mb);
                    if (mb.enableSent)
                    {
                        mb.enableSent = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
        }

        public static void DestroyLater(Object obj)
        {
            doomed.Add(obj);
        }

        // Destroys what Destroy was asked for during the frame; done at the end of each frame.
        public static void DestroyDue()
        {
            while (doomed.Count > 0)
            {
                Object obj = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(obj);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        public static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                AddAll(go, tree);
                if (go.live)
                {
                    Sleep(ActiveTree(go), true);
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            if (c is MonoBehaviour mb && mb.awoken) Messages.Send(mb, "OnDestroy");
                        }
                    }
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
            }
            else if (obj is Component component)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
                    return;
                }
                if (component is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    if (mb.enableSent)
                    {
                        mb.enableSent = false;
                        Messages.Send(mb, "OnDisable");
                    }
                    if (mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // Destroys every live object; with keepLoaded, those kept by DontDestroyOnLoad stay.
        public static void DestroyAll(bool keepLoaded)
        {
            foreach (GameObject go in Objects())
            {
                if (go.destroyed || go.transform.parent != null) continue;
                if (keepLoaded && go.keptOnLoad) continue;
                DestroyNow(go);
            }
        }

        public static void Clear()
        {
            DestroyAll(false);
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
        }
    }
}
