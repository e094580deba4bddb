/*
 * Collider shapes in a robot file. The base is abstract, so JSON can only fill the box, sphere or
 * capsule subclass through a converter that selects one from the type value.
 */
using Newtonsoft.Json;

namespace EyeSim.Robots.Data
{
    public abstract class ColliderDTO
    {
        [JsonProperty("type")]
        public string Type{ get; set; }
        [JsonProperty("centre")]
        public Vec3DTO Centre{ get; set; }
    }

    public sealed class BoxColliderDTO : ColliderDTO
    {
        [JsonProperty("size")]
        public Vec3DTO Size{ get; set; }
    }

    public sealed class SphereColliderDTO : ColliderDTO
    {
        [JsonProperty("radius")]
        public float Radius{ get; set; }
    }

    public sealed class CapsuleColliderDTO : ColliderDTO
    {
        [JsonProperty("radius")]
        public float Radius{ get; set; }
        [JsonProperty("height")]
        public float Height{ get; set; }
        [JsonProperty("axis")]
        public string Axis{ get; set; }
    }
}
