using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.World
{
    /// <summary>
    /// The pieces of one loaded world: its floor, walls and shapes, and the header lines of the
    /// file it came from so that saving it writes them back.
    /// </summary>
    public class WorldContainer
    {
        public GameObject floor { get; private set; }
        public readonly List<Wall> walls = new List<Wall>();
        public readonly List<Shape> shapes = new List<Shape>();

        /// <summary>
        /// The header lines of the loaded world file, or null when the world was not read from one.
        /// </summary>
        public List<string> SourceHeaderLines { get; set; }

        public void SetFloor(GameObject floor)
        {
            this.floor = floor;
        }

        public void AddWall(Wall wall)
        {
            walls.Add(wall);
        }

        /// <summary>
        /// Removes the world's pieces from the scene.
        /// </summary>
        public void Destroy()
        {
            if (floor != null) Object.Destroy(floor);
            foreach (Wall wall in walls)
            {
                if (wall != null) Object.Destroy(wall.gameObject);
            }
            foreach (Shape shape in shapes)
            {
                if (shape != null) Object.Destroy(shape.gameObject);
            }
            walls.Clear();
            shapes.Clear();
        }

        /// <summary>
        /// A world of only a square floor, size metres across.
        /// </summary>
        public static WorldContainer CreateFlatWorld(float size)
        {
            WorldContainer container = new WorldContainer();
            container.SetFloor(CreateFloor(size, size));
            return container;
        }

        /// <summary>
        /// A grid floor from the origin to (width, 0, depth) in metres, with a grid cell per metre.
        /// </summary>
        public static GameObject CreateFloor(float width, float depth)
        {
            GameObject floor = GameObject.CreatePrimitive(PrimitiveType.Plane);
            floor.name = "floor";
            // A plane is 10 units across, so a tenth of the size makes it width by depth.
            floor.transform.localScale = new Vector3(width * 0.1f, 1f, depth * 0.1f);
            floor.transform.position = new Vector3(width / 2f, 0f, depth / 2f);
            Material floorMat = new Material(WorldManager.Instance.GridMaterial);
            floorMat.SetFloat("_CellsX", width);
            floorMat.SetFloat("_CellsY", depth);
            floor.GetComponent<Renderer>().material = floorMat;
            return floor;
        }
    }
}
