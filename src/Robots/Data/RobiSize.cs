/*
 * Small vector DTOs: an x/y/z triple used for positions, rotations, sizes and angles, and a
 * height/width pair for image sizes.
 */
using Newtonsoft.Json;

namespace EyeSim.Robots.Data
{
    public sealed class Vec3DTO
    {
        [JsonProperty("x")]
        public float X{ get; set; }
        [JsonProperty("y")]
        public float Y{ get; set; }
        [JsonProperty("z")]
        public float Z{ get; set; }

    }

    public sealed class Vec2SizeDTO
    {
        [JsonProperty("height")]
        public float Height{ get; set; }
        [JsonProperty("width")]
        public float Width{ get; set; }
    }
}
