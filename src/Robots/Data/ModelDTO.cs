/*
 * JSON description of a robot's model: a file path together with position and rotation vectors.
 */
using Newtonsoft.Json;

namespace EyeSim.Robots.Data
{
    public sealed class ModelDTO
    {
        [JsonProperty("path")]
        public string Path{ get; set; }
        [JsonProperty("position")]
        public Vec3DTO Position { get; set; }

        [JsonProperty("rotation")]
        public Vec3DTO Rotation{ get; set; }
    }
}
