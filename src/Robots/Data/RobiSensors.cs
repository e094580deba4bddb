/*
 * Sensor entries in a robot file: a shared base with id, name, pose and type, and camera, PSD and
 * lidar subclasses.
 */
using Newtonsoft.Json;

namespace EyeSim.Robots.Data
{
    public abstract class SensorDTO
    {
        [JsonProperty("id")]
        public int Id{ get; set; }
        [JsonProperty("name")]
        public string Name{ get; set; }
        [JsonProperty("position")]
        public Vec3DTO Position{ get; set; }
        [JsonProperty("rotation")]
        public Vec3DTO Rotation{ get; set; }
        [JsonProperty("type")]
        public string Type{ get; set; }
    }

    public sealed class CameraSensorDTO : SensorDTO
    {
        /// <summary>
        /// Camera settings are nullable, so values missing from the JSON stay null, whereas missing
        /// lidar fields read as 0.
        /// </summary>
        [JsonProperty("panAngle")]
        public float? PanAngle{ get; set; }
        [JsonProperty("tiltAngle")]
        public float? TiltAngle{ get; set; }
        [JsonProperty("imageSize")]
        public Vec2SizeDTO ImageSize{ get; set; }
        [JsonProperty("fisheye")]
        public bool? Fisheye{ get; set; }
    }

    /// <summary>
    /// Adds no fields; only the class chosen from the type value marks a sensor as PSD.
    /// </summary>
    public sealed class PsdSensorDTO : SensorDTO
    {
    }

    public sealed class LidarSensorDTO : SensorDTO
    {
        [JsonProperty("angularRange")]
        public float AngularRange{ get; set; }
        [JsonProperty("tiltAngle")]
        public float TiltAngle{ get; set; }
        [JsonProperty("numberOfDatapoints")]
        public int NumberOfDatapoints{ get; set; }
    }
}
