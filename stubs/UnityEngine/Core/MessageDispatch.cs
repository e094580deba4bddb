// Stand-in plumbing for the engine's script messages (UnityEngine): methods found by name at any access level,
// the most-derived declaration winning, cached per type; exceptions are logged and the caller goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class MessageDispatch
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<MethodInfo, bool> takesArgs = new Dictionary<MethodInfo, bool>();

        // The method named name taking argCount parameters (or none), most-derived first; null when absent.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var m)) return m;
                m = null;
                for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                {
                    MethodInfo noArgs = null;
                    foreach (var mi in t.GetMethods(Flags))
                    {
                        if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                        int n = mi.GetParameters().Length;
                        if (n == argCount) { m = mi; break; }
                        if (n == 0) noArgs = mi;
                    }
                    m ??= noArgs;
                }
                cache[key] = m;
                if (m != null) takesArgs[m] = m.GetParameters().Length > 0;
                return m;
            }
        }

        // Calls a message on one component; an IEnumerator result runs as a coroutine (as Start may).
        internal static void Call(Object c, string name, params object[] args)
        {
            args ??= Array.Empty<object>();
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            bool withArgs;
            lock (cache) withArgs = takesArgs[m];
            try
            {
                var result = m.Invoke(c, withArgs ? args : null);
                if (result is IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
            catch (Exception e) { Debug.LogException(e, c); }
        }

        // Calls the named message on every enabled behaviour of go (active, enabled and awoken).
        internal static void Send(GameObject go, string message, params object[] args)
        {
            if (Object.IsNull(go)) return;
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && b.enabledState && !b.destroyed) Call(b, message, args);
        }
    }
}
