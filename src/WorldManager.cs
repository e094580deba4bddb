using EyeSim.Utils;
using EyeSim.World;
using UnityEngine;

namespace EyeSim
{
    /// <summary>
    /// Holds the scene's current world and creates and removes its walls and shapes.
    /// </summary>
    public class WorldManager : Singleton<WorldManager>
    {
        [Header("World")]
        // Floors get a copy of it, with their grid cell counts set.
        public Material GridMaterial;
        public Wall WallPrefab;

        /// <summary>
        /// The current world's floor collider, for placing objects when nothing else is hit.
        /// </summary>
        public Collider environmentCollider;

        /// <summary>
        /// The current world, or null before one is loaded.
        /// </summary>
        public WorldContainer Environment { get; private set; }

        /// <summary>
        /// Makes the given world the current one; the old world is removed from the scene.
        /// </summary>
        public void SetEnvironment(WorldContainer environment)
        {
            if (Environment != null && Environment != environment) Environment.Destroy();
            Environment = environment;
            environmentCollider = environment.floor != null ? environment.floor.GetComponent<Collider>() : null;
        }

        // A new wall, not yet part of the world (AddWall adds it).
        public Wall InstantiateWall()
        {
            return Instantiate(WallPrefab);
        }

        // A new shape from the prefab, not yet part of the world (AddShape adds it).
        public Shape InstantiateShape(Shape prefab)
        {
            return Instantiate(prefab);
        }

        public void AddWall(Wall wall)
        {
            Environment?.AddWall(wall);
        }

        public void AddShape(Shape shape)
        {
            Environment?.shapes.Add(shape);
        }

        /// <summary>
        /// Removes the wall from the world and the scene; false when the world does not hold it.
        /// </summary>
        public bool DeleteWall(Wall wall)
        {
            if (Environment == null || !Environment.walls.Remove(wall)) return false;
            Destroy(wall.gameObject);
            return true;
        }

        /// <summary>
        /// Removes the shape from the world and the scene; false when the world does not hold it.
        /// </summary>
        public bool DeleteShape(Shape shape)
        {
            if (Environment == null || !Environment.shapes.Remove(shape)) return false;
            Destroy(shape.gameObject);
            return true;
        }
    }
}
