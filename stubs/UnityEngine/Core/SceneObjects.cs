// Stand-in plumbing for the engine's scene (UnityEngine): the registry of live GameObjects and behaviours.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class SceneObjects
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<GameObject> assets = new List<GameObject>();
        // Behaviours in creation order, for the per-frame messages.
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        [ThreadStatic] static int creatingAssets;

        internal static bool CreatingAssets => creatingAssets > 0;

        // Objects made inside this scope are assets: not in the scene, never updated, no messages.
        internal static T AsAsset<T>(Func<T> make)
        {
            creatingAssets++;
            try { return make(); }
            finally { creatingAssets--; }
        }

        // Objects made inside this scope are scene objects, even when an asset is being built.
        internal static T AsScene<T>(Func<T> make)
        {
            int saved = creatingAssets;
            creatingAssets = 0;
            try { return make(); }
            finally { creatingAssets = saved; }
        }

        // Every live GameObject of the scene (not assets), active or not.
        internal static IEnumerable<GameObject> All
        {
            get
            {
                var snapshot = gameObjects.ToArray();
                foreach (var go in snapshot) if (!go.destroyed) yield return go;
            }
        }
        internal static IEnumerable<GameObject> Assets => assets.Where(a => !a.destroyed).ToArray();

        internal static void Register(GameObject go) => (go.isAsset ? assets : gameObjects).Add(go);
        internal static void Unregister(GameObject go) { gameObjects.Remove(go); assets.Remove(go); }

        // Components (or GameObjects) of a type on scene objects; inactive objects only when asked.
        internal static IEnumerable<Object> Find(Type type, bool includeInactive, bool sorted, bool includeAssets = false)
        {
            var list = new List<Object>();
            IEnumerable<GameObject> source = includeAssets ? All.Concat(Assets) : All;
            foreach (var go in source)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            if (sorted) list.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            return list;
        }
    }
}
