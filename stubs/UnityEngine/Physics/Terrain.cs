// Stand-in for the engine's Terrain (UnityEngine): a terrain with no heightmap, so its surface is flat at its
// own origin.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        /// Height of the surface at the world position, relative to the terrain's origin (0 without a heightmap).
        public float SampleHeight(Vector3 worldPosition) => 0f;
    }
}
