// Stand-in for the engine's Resources (UnityEngine): no editor assets exist here, so a missing prefab is a
// blank unit-cube asset named after the path (one per path, logged once); other types get a blank instance.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var type = systemTypeInstance ?? typeof(Object);
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            var key = (path, prefab ? typeof(GameObject) : type);
            if (!loaded.TryGetValue(key, out var asset) || Object.IsNull(asset))
            {
                // Unity's Resources.Load gives null for a path with no asset, but this stub builds
                // a placeholder asset instead and gives null only when none can be made.
                asset = prefab ? MakePrefab(path) : MakeBlank(type, path);
                if (asset == null) return null;
                loaded[key] = asset;
            }
            if (!prefab || type == typeof(GameObject) || type == typeof(Object)) return asset;
            var go = (GameObject)asset;
            return go.GetComponent(type) ?? (type.IsAbstract ? null : SceneObjects.AsAsset(() => go.AddComponent(type)));
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => SceneObjects.Find(typeof(T), true, false, true).Cast<T>().ToArray();

        static GameObject MakePrefab(string path)
        {
            string name = path.Replace('\\', '/').Split('/').Last();
            Debug.LogWarning($"Resources.Load: no asset '{path}' exists in the stand-in; a blank cube placeholder is used.");
            return SceneObjects.AsAsset(() =>
            {
                var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
                go.name = name;
                return go;
            });
        }

        static Object MakeBlank(Type type, string path)
        {
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            try
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = path.Replace('\\', '/').Split('/').Last();
                return o;
            }
            catch (Exception) { return null; }
        }
    }
}
