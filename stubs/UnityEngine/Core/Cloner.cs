// Stand-in plumbing for the engine's Instantiate (UnityEngine): clones a GameObject hierarchy with its
// components. Scripts get their public and [SerializeField] fields copied (serializable values deep, lists and
// arrays as new ones); the stand-in's own engine components get all their instance fields. References into the
// cloned hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly standIn = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        sealed class RefComparer : IEqualityComparer<object>
        {
            public static readonly RefComparer Instance = new RefComparer();
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null) return CloneLoose(original);

            var map = new Dictionary<object, object>(RefComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var dstRoot = CloneTree(srcRoot.transformComponent, map, pairs);
            dstRoot.name = srcRoot.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyComponent(src, dst, map);

            // Place the root: a given pose is world space; otherwise the original's local pose, relative to the
            // new parent (or its world pose when worldPositionStays).
            var st = srcRoot.transformComponent;
            var dt = dstRoot.transformComponent;
            if (parent != null) { dt.parentTransform = parent; parent.children.Add(dt); }
            if (position.HasValue)
            {
                dt.position = position.Value;
                dt.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent == null)
            {
                dt.position = st.position;
                dt.rotation = st.rotation;
            }
            else if (worldPositionStays)
            {
                dt.position = st.position;
                dt.rotation = st.rotation;
                var ps = parent.lossyScale; var ws = st.lossyScale;
                dt.m_localScale = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
            }
            if (dt is RectTransform rt) rt.Dimensions();
            Lifecycle.RefreshActive(dstRoot);
            return original is GameObject ? dstRoot : (Object)map[original];
        }

        // Creates the GameObjects and components of the subtree (lifecycle held back) and records the mapping.
        static GameObject CloneTree(Transform src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var sg = src.gameObject;
            bool rect = src is RectTransform;
            var dg = SceneObjects.AsScene(() => rect ? new GameObject(sg.name, typeof(RectTransform)) : new GameObject(sg.name));
            dg.activeState = false;
            dg.SetSelfActiveRaw(sg.activeSelf);
            dg.layer = sg.layer;
            dg.tag = sg.tag;
            dg.hideFlags = sg.hideFlags;
            dg.isStatic = sg.isStatic;
            map[sg] = dg;
            map[src] = dg.transformComponent;
            pairs.Add((src, dg.transformComponent));
            foreach (var c in sg.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = Lifecycle.Construct(c.GetType(), dg);
                dg.components.Add(nc);
                if (nc is Behaviour b) SceneObjects.behaviours.Add(b);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.children)
            {
                var cg = CloneTree(child, map, pairs);
                var ct = cg.transformComponent;
                ct.parentTransform = dg.transformComponent;
                dg.transformComponent.children.Add(ct);
            }
            return dg;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Transform st)
            {
                var dt = (Transform)dst;
                dt.m_localPosition = st.m_localPosition;
                dt.m_localRotation = st.m_localRotation;
                dt.m_localScale = st.m_localScale;
                if (st is RectTransform sr && dt is RectTransform dr)
                {
                    dr.m_anchorMin = sr.m_anchorMin; dr.m_anchorMax = sr.m_anchorMax; dr.m_pivot = sr.m_pivot;
                    dr.m_sizeDelta = sr.m_sizeDelta; dr.m_anchoredPosition = sr.m_anchoredPosition;
                }
                return;
            }
            if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == standIn;
                foreach (var f in FieldsOf(t))
                {
                    if (engine) f.SetValue(dst, CopyEngineValue(f.GetValue(src), f.FieldType, map));
                    else if (IsSerialized(f)) f.SetValue(dst, CopySerialized(f.GetValue(src), f.FieldType, map, 0));
                }
            }
        }

        static FieldInfo[] FieldsOf(Type t)
        {
            lock (fieldCache)
            {
                if (!fieldCache.TryGetValue(t, out var fs))
                    fieldCache[t] = fs = t.GetFields(Fields).Where(f => !f.IsLiteral && !(f.IsInitOnly && t.Assembly != standIn)).ToArray();
                return fs;
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false)) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Arrays of arrays and lists of lists count as serializable here and are copied; Unity
            // does not serialize nested collections, so its clone gives them their initialized
            // value.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            // A [Serializable] generic class from the program's own code is not copied here,
            // unlike current Unity, which serializes generic field types.
            if (t.IsGenericType && !t.IsValueType) return t.Assembly == standIn && t.IsDefined(typeof(SerializableAttribute), false);
            if (t.Assembly == standIn) return true;
            // Fields declared with an interface or abstract type from the program's own code are
            // skipped even under [SerializeReference]; Unity serializes such fields by the runtime
            // type of their value and keeps shared references shared, which the deep copy here
            // does not.
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        static object Remap(object o, Dictionary<object, object> map) => o != null && map.TryGetValue(o, out var m) ? m : o;

        // Values of a script's serialized fields: deep for serializable data, remapped for Objects.
        static object CopySerialized(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            // A null value stays null in the clone; Unity's serializer gives a null string field
            // an empty string and a null field of a serializable class a new instance, except
            // under [SerializeReference].
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object) return Remap(v, map);
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == standIn)) return v;
            if (depth > 10) return v;
            if (v is Array a)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopySerialized(a.GetValue(i), et, map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopySerialized(e, et, map, depth + 1));
                return nl;
            }
            if (t.Assembly == standIn && !t.IsValueType) return FreshOrShared(v, t);
            // A serializable class or struct: a new one with its serialized fields copied.
            object copy = t.IsValueType ? v : CreateBlank(t);
            if (copy == null) return v;
            for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (var f in FieldsOf(bt))
                    if (IsSerialized(f)) f.SetValue(copy, CopySerialized(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }

        // Values of the stand-in's own components: shallow, with Objects remapped and collections copied.
        static object CopyEngineValue(object v, Type declared, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object) return Remap(v, map);
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate) return null;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(Remap(e, map));
                return nl;
            }
            return FreshOrShared(v, t);
        }

        // A class instance held by a stand-in type: an event gets a fresh one (runtime listeners are not
        // cloned), serializable data a member-wise copy, anything else (caches) a fresh one when it can be made.
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object FreshOrShared(object v, Type t)
        {
            try
            {
                if (!(v is Events.UnityEventBase) && t.IsDefined(typeof(SerializableAttribute), false)) return memberwiseClone.Invoke(v, null);
                if (t.GetConstructor(Type.EmptyTypes) == null) return v;
                return Activator.CreateInstance(t);
            }
            catch (Exception) { return v; }
        }

        static object CreateBlank(Type t)
        {
            try
            {
                return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (Exception) { return null; }
        }

        // Instantiate of an Object that is neither a GameObject nor a component (a material, a texture...).
        static Object CloneLoose(Object original)
        {
            var t = original.GetType();
            // Every instance field is copied here, serialized or not, with only arrays and lists
            // duplicated; Unity's Instantiate of such an Object goes through serialization, so a
            // ScriptableObject clone keeps only its serialized fields and gets field initializers
            // for the rest.
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(t);
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Fields))
                {
                    if (f.IsLiteral) continue;
                    var v = f.GetValue(original);
                    if (v is Array a) v = a.Clone();
                    else if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                        v = Activator.CreateInstance(v.GetType(), v);
                    f.SetValue(copy, v);
                }
            Object.AssignNewId(copy);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
