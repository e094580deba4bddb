/*
 * JSON shape of a robot's mass: its weight in kilograms and a centre-of-mass vector.
 */
using Newtonsoft.Json;

namespace EyeSim.Robots.Data
{
    public sealed class MassDTO
    {
        [JsonProperty("kg")]
        public float Kg{ get; set; }

        [JsonProperty("centreOfMass")]
        public Vec3DTO CentreOfMass { get; set; }
    }
}
