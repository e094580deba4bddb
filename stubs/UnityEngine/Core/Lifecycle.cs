// Stand-in plumbing for the engine's object lifecycle (UnityEngine): component creation, activation,
// Awake/OnEnable/OnDisable/OnDestroy, and deferred destruction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        [ThreadStatic] internal static GameObject ConstructingOwner;
        static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();

        // Creates a component instance whose constructor already sees its GameObject.
        internal static Component Construct(Type type, GameObject owner)
        {
            var prev = ConstructingOwner;
            ConstructingOwner = owner;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.owner = owner;
                return c;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally { ConstructingOwner = prev; }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (Object.IsNull(go)) throw new MissingReferenceException("The GameObject has been destroyed.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError($"AddComponent: can't add a component of type {type?.FullName ?? "null"}.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transformComponent is RectTransform)) return ReplaceTransform(go);
                return type.IsInstanceOfType(go.transformComponent) ? go.transformComponent : null;
            }
            if (Attribute.IsDefined(type, typeof(DisallowMultipleComponent), true))
            {
                foreach (var existing in go.components)
                    if (!existing.destroyed && SameDisallowRoot(existing.GetType(), type))
                    {
                        Debug.LogError($"Can't add component '{type.Name}' to {go.name} because such a component is already added to the game object!");
                        return null;
                    }
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t);

            var c = Construct(type, go);
            go.components.Add(c);
            if (c is Behaviour b) SceneObjects.behaviours.Add(b);
            if (go.activeState)
            {
                Awaken(c);
                if (c is Behaviour bh) RefreshEnabled(bh);
            }
            return c;
        }

        static bool SameDisallowRoot(Type existing, Type added)
        {
            for (var t = added; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.IsDefined(typeof(DisallowMultipleComponent), false) && t.IsAssignableFrom(existing)) return true;
            return false;
        }

        // AddComponent<RectTransform> swaps the plain Transform for a RectTransform, keeping pose and hierarchy.
        static Component ReplaceTransform(GameObject go)
        {
            var old = go.transformComponent;
            var rt = (RectTransform)Construct(typeof(RectTransform), go);
            rt.m_localPosition = old.m_localPosition;
            rt.m_localRotation = old.m_localRotation;
            rt.m_localScale = old.m_localScale;
            rt.hasChanged = true;
            var p = old.parentTransform;
            if (p != null) { int i = p.children.IndexOf(old); p.children[i] = rt; }
            rt.parentTransform = p;
            foreach (var child in old.children) { child.parentTransform = rt; rt.children.Add(child); }
            old.children.Clear();
            old.parentTransform = null;
            old.destroyed = true;
            go.components[go.components.IndexOf(old)] = rt;
            go.transformComponent = rt;
            return rt;
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            MessageDispatch.Call(c, "Awake");
        }

        // Sends OnEnable/OnDisable when the behaviour's effective enabled state changed.
        internal static void RefreshEnabled(Behaviour b)
        {
            bool should = !b.destroyed && !b.dying && b.enabledFlag && b.awoken && b.owner != null && b.owner.activeState;
            if (should == b.enabledState) return;
            b.enabledState = should;
            MessageDispatch.Call(b, should ? "OnEnable" : "OnDisable");
        }

        // Brings the lifecycle of go's subtree in line with activeInHierarchy: Awake for never-awoken
        // components (all before any OnEnable), OnEnable/OnDisable, coroutines stopped on deactivation.
        internal static void RefreshActive(GameObject go)
        {
            if (Object.IsNull(go)) return;
            var changed = new List<GameObject>();
            Collect(go.transformComponent, changed);
            if (changed.Count == 0) return;
            foreach (var g in changed)
            {
                if (g.activeState) continue;
                foreach (var c in g.components.ToArray()) if (c is Behaviour b) RefreshEnabled(b);
                Coroutines.StopAllOn(g);
            }
            foreach (var g in changed)
                if (g.activeState)
                    foreach (var c in g.components.ToArray()) if (g.activeState) Awaken(c);
            foreach (var g in changed)
                if (g.activeState)
                    foreach (var c in g.components.ToArray()) if (c is Behaviour b) RefreshEnabled(b);
        }

        static void Collect(Transform t, List<GameObject> changed)
        {
            var g = t.gameObject;
            bool now = g.activeInHierarchy && !g.dying;
            if (now != g.activeState) { g.activeState = now; changed.Add(g); }
            foreach (var child in t.children.ToArray()) Collect(child, changed);
        }

        // go and its descendants in pre-order; inactive subtrees are skipped unless asked for.
        internal static IEnumerable<GameObject> Hierarchy(GameObject go, bool includeInactive)
        {
            var result = new List<GameObject>();
            Walk(go.transformComponent, includeInactive, result);
            return result;
        }
        static void Walk(Transform t, bool includeInactive, List<GameObject> result)
        {
            var g = t.gameObject;
            if (!includeInactive && !(g.isAsset ? g.activeSelf : g.activeInHierarchy)) return;
            result.Add(g);
            foreach (var c in t.children) Walk(c, includeInactive, result);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            pendingDestroys.Add((obj, Time.timeAsDouble + Math.Max(0f, t)));
        }

        // Runs the deferred destroys that are due (end of frame).
        internal static void FlushDestroys()
        {
            if (pendingDestroys.Count == 0) return;
            double now = Time.timeAsDouble;
            var due = pendingDestroys.Where(p => p.due <= now + 1e-5).ToList();
            pendingDestroys.RemoveAll(p => p.due <= now + 1e-5);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            // There is no asset check here, so an object built while SceneObjects.CreatingAssets
            // was set is destroyed like any other, while Unity refuses to destroy assets unless
            // DestroyImmediate is given allowDestroyingAssets.
            if (Object.IsNull(obj) || obj.dying) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c: DestroyComponent(c); break;
                default:
                    obj.dying = true;
                    obj.destroyed = true;
                    obj.OnStandInDestroyed();
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = Hierarchy(go, true);
            foreach (var g in all) { g.dying = true; foreach (var c in g.components) c.dying = true; }
            foreach (var g in all)
            {
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.enabledState) { b.enabledState = false; MessageDispatch.Call(b, "OnDisable"); }
                Coroutines.StopAllOn(g);
            }
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c.awoken) MessageDispatch.Call(c, "OnDestroy");
            var t = go.transformComponent;
            t.parentTransform?.children.Remove(t);
            t.parentTransform = null;
            foreach (var g in all)
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
                g.activeState = false;
                SceneObjects.Unregister(g);
            }
        }

        static void DestroyComponent(Component c)
        {
            c.dying = true;
            if (c is Behaviour b && b.enabledState) { b.enabledState = false; MessageDispatch.Call(b, "OnDisable"); }
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (c.awoken) MessageDispatch.Call(c, "OnDestroy");
            c.destroyed = true;
            c.owner?.components.Remove(c);
        }

        // Destroys every scene object (end of Run).
        internal static void DestroyAll()
        {
            foreach (var go in SceneObjects.All.ToArray())
                if (!go.destroyed && go.transformComponent.parentTransform == null) DestroyNow(go);
            pendingDestroys.Clear();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }
}
