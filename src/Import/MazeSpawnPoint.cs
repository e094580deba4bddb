using UnityEngine;

namespace EyeSim.Import
{
    /// <summary>
    /// A lettered cell of a maze: the letter and the cell centre on the floor (engine metres).
    /// </summary>
    public struct MazeSpawnPoint
    {
        public char Label { get; set; }
        public Vector3 Position { get; set; }
    }
}
