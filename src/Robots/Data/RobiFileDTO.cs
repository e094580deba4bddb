/*
 * Root object of a robot JSON file. Colliders, Drive and Sensors have abstract element types, so
 * Json.NET needs a polymorphic converter to fill them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EyeSim.Robots.Data
{
    public sealed class RobiFileDTO
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("mass")]
        public MassDTO Mass { get; set; }

        [JsonProperty("model")]
        public ModelDTO Model { get; set; }

        [JsonProperty("colliders")]
        public List<ColliderDTO> Colliders { get; set; }

        /// <summary>
        /// Nullable, so a file with no buoyancy leaves this null rather than 0.
        /// </summary>
        [JsonProperty("buoyancy")]
        public float? Buoyancy { get; set; }

        [JsonProperty("drive")]
        public DriveDTO Drive { get; set; }

        [JsonProperty("sensors")]
        public List<SensorDTO> Sensors { get; set; }
    }
}
