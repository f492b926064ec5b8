// Stands in for the Unity engine: sends a message (Awake, Update, OnTriggerEnter2D, ...) to a script by its method's name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, bool), MethodInfo> found = new Dictionary<(Type, string, bool), MethodInfo>();

        public static bool Send(MonoBehaviour target, string message)
        {
            return Send(target, message, null, false);
        }

        // Calls the named method of the script, with the argument when one is given; false when it has none.
        public static bool Send(MonoBehaviour target, string message, object argument, bool hasArgument)
        {
            MethodInfo method = (hasArgument ? Find(target.GetType(), message, true) : null) ?? Find(target.GetType(), message, false);
            if (method == null) return false;
            object[] args = method.GetParameters().Length == 1 ? new[] { argument } : null;
            object result = Invoke(target, method, args);
            if (result is System.Collections.IEnumerator routine && target.gameObject.activeInHierarchy)
            {
                target.StartCoroutine(routine);
            }
            return true;
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo Find(Type type, string message, bool withArgument)
        {
            var key = (type, message, withArgument);
            if (found.TryGetValue(key, out MethodInfo method)) return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == message && !m.IsGenericMethodDefinition && m.GetParameters().Length == (withArgument ? 1 : 0))
                    {
                        method = m;
                        break;
                    }
                }
            }
            found[key] = method;
            return method;
        }
    }
}
